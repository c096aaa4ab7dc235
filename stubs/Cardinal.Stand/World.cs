// Part of the stand-in for Cardinal's backend service (see Program.cs): the one world every device
// of the stand-in shares, and how a request is answered in it. Each area of requests is answered
// in a file of its own; what is not answered there is refused as unknown.
using Cardinal.Core;
using Cardinal.Core.Typed;
using static Cardinal.Core.Typed.Asks;
using static Cardinal.Core.Typed.Records;

namespace Cardinal.Stand;

/// <summary>A refusal, in the status and words the client shows.</summary>
public sealed class Refused(long status, string why) : Exception(why)
{
    public long Status { get; } = status;
}

public sealed partial class World
{
    readonly object gate = new();
    readonly Dictionary<string, Device> devices = new();
    readonly List<(Device Device, Link Link, bool Window)> watching = new();
    long seq;

    /// <summary>The device served on this socket.</summary>
    public Device DeviceAt(string path)
    {
        lock (gate)
        {
            if (!devices.TryGetValue(path, out var device))
                devices[path] = device = new Device(System.IO.Path.GetFileNameWithoutExtension(path));
            return device;
        }
    }

    /// <summary>
    /// The reply to one request from this device, and, for a stream, what to do with each message
    /// the client sends on it afterwards.
    /// </summary>
    public (byte[] Reply, Action<byte[]>? Then) Answer(Device device, byte[] message, Link link)
    {
        Action<byte[]>? then = null;
        byte[] reply;
        try
        {
            var request = Requests.Read(message) ?? throw new Refused(Statuses.UnknownRequest, "That request is not known here.");
            lock (gate) reply = Wire.EncodeReply(Handle(device, request, link, ref then));
        }
        catch (Refused refused) { reply = Requests.Error(refused.Status, refused.Message); }
        catch (Exception e) when (e is Malformed or NotAsDeclared) { reply = Requests.Error(Statuses.Malformed, e.Message); }
        Tell();
        return (reply, then);
    }

    WireRecord Handle(Device d, WireRecord request, Link link, ref Action<byte[]>? then) => request switch
    {
        Hello => new HelloReply(4, "0.1.27"),
        Asks.Watch w => Watch(d, link, w.Window == true),
        _ => throw new Refused(Statuses.UnknownRequest, request.WireName + " is not answered here."),
    };

    WireRecord Watch(Device d, Link link, bool window)
    {
        watching.Add((d, link, window));
        changed = true;
        return Done;
    }

    static readonly WireRecord Done = Desc.Done.Make([]);

    /// <summary>Forgets a connection that has closed.</summary>
    public void Left(Link link)
    {
        lock (gate) watching.RemoveAll(w => w.Link == link);
    }

    // Set by whatever changes the world; each watch hears one Changed for it after the reply.
    bool changed;
    readonly List<(Device To, WireRecord News)> news = new();

    void Tell()
    {
        List<(Link, byte[])> sends = new();
        lock (gate)
        {
            if (changed)
            {
                changed = false;
                var message = Wire.EncodeMessage(new Records.Watch.Changed(++seq));
                sends.AddRange(watching.Select(w => (w.Link, message)));
            }
            foreach (var (to, said) in news)
                sends.AddRange(watching.Where(w => w.Window && w.Device == to).Select(w => (w.Link, Wire.EncodeMessage(said))));
            news.Clear();
        }
        foreach (var (link, message) in sends) _ = link.SendAsync(message);
    }
}

/// <summary>One device: one socket of the stand-in.</summary>
public sealed class Device(string name)
{
    public string Name { get; set; } = name;
    public byte[] Key { get; } = System.Security.Cryptography.RandomNumberGenerator.GetBytes(32);
}
