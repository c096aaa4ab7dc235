// Part of the stand-in for Cardinal's backend service (see Program.cs): the one world every device
// of the stand-in shares, and how a request is answered in it. Each area of requests is answered
// in a file of its own; a request that no area answers is refused as unknown.
using System.Security.Cryptography;
using Cardinal.Core;
using Cardinal.Core.Typed;
using static Cardinal.Core.Typed.Records;

namespace Cardinal.Stand;

/// <summary>A refusal, in the status and words the client shows.</summary>
public sealed class Refused(string why, long status = Statuses.Failed) : Exception(why)
{
    public long Status { get; } = status;
}

public sealed partial class World
{
    readonly object gate = new();
    readonly Dictionary<string, Device> devices = new();
    readonly List<Person> people = new();
    readonly List<(Device Device, Link Link, bool Window)> watching = new();
    readonly List<(Person To, WireRecord News)> news = new();
    // Set by whatever changes the world; every watch hears one Changed for it after the reply.
    bool changed;
    long seq;

    /// <summary>The device served on this socket, named after it.</summary>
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
            var request = Requests.Read(message) ?? throw new Refused("That request is not known here.", Statuses.UnknownRequest);
            lock (gate) reply = Wire.EncodeReply(Handle(device, request, link, ref then));
        }
        catch (Refused refused) { reply = Requests.Error(refused.Status, refused.Message); }
        catch (Exception e) when (e is Malformed or NotAsDeclared) { reply = Requests.Error(Statuses.Malformed, e.Message); }
        return (reply, then);
    }

    WireRecord Handle(Device d, WireRecord request, Link link, ref Action<byte[]>? then) => request switch
    {
        Asks.Hello => new HelloReply(4, "0.1.27"),
        Asks.Watch w => Watch(d, link, w.Window == true),
        _ => AnswerSetup(d, request) ?? AnswerGuardians(d, request) ?? AnswerPrograms(d, request) ?? AnswerContacts(d, request) ?? AnswerMessages(d, request)
            ?? AnswerGroups(d, request) ?? AnswerCalls(d, request, link, ref then)
            ?? AnswerFiles(d, request) ?? AnswerHosting(d, request)
            ?? throw new Refused(request.WireName + " is not answered here.", Statuses.UnknownRequest),
    };

    WireRecord Watch(Device d, Link link, bool window)
    {
        watching.Add((d, link, window));
        // The first Changed tells the new watcher to look.
        changed = true;
        return Done;
    }

    static readonly WireRecord Done = Desc.Done.Make([]);

    /// <summary>Forgets a connection that has closed.</summary>
    public void Left(Link link)
    {
        lock (gate)
        {
            if (watching.RemoveAll(w => w.Link == link) > 0) changed = true;
        }
        Tell();
    }

    /// <summary>Whether the device holds a watch: whether it is online for the others.</summary>
    bool Online(Device d) => watching.Any(w => w.Device == d && !w.Link.Closed);

    bool Online(Person p) => p.Devices.Any(Online);

    /// <summary>Sends what has changed to those watching, once each has had its own reply.</summary>
    public void Tell()
    {
        List<(Link, byte[])> sends = new();
        lock (gate)
        {
            if (changed)
            {
                changed = false;
                var message = Wire.EncodeMessage(new Records.Watch.Changed(++seq));
                sends.AddRange(watching.Where(w => w.Link.Ready).Select(w => (w.Link, message)));
            }
            foreach (var (to, said) in news)
                sends.AddRange(watching.Where(w => w.Link.Ready && w.Window && w.Device.Person == to).Select(w => (w.Link, Wire.EncodeMessage(said))));
            news.Clear();
        }
        foreach (var (link, message) in sends) _ = link.SendAsync(message);
    }

    /// <summary>The person of this device; a device not set up yet is refused.</summary>
    static Person Owner(Device d) => d.Person ?? throw new Refused("This device has no identity yet. Set it up first.");

    static byte[] NewId(int length = 16) => RandomNumberGenerator.GetBytes(length);

    static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

    static byte[] Bytes(Ref? r) => r is Ref.Id id ? id.Bytes : throw new Refused("That should name something by its id.", Statuses.Malformed);
}

/// <summary>One device: one socket of the stand-in.</summary>
public sealed class Device(string name)
{
    public string Name { get; set; } = name;
    public byte[] Key { get; } = RandomNumberGenerator.GetBytes(32);
    public Person? Person { get; set; }
    public string Power { get; set; } = "admin";
    // While setting up: the recovery words shown, and the two positions asked back.
    public string[] Words { get; set; } = [];
    public long[] Asked { get; set; } = [];
    // While waiting to be joined to an identity: the code it shows.
    public string? PairCode { get; set; }
    public bool? PluggedIn { get; set; }
    public bool? NetworkMine { get; set; }
    public bool RouterOn { get; set; }
    public bool RouterHere { get; set; }
    public bool ReadMarkers { get; set; } = true;
    // An always-on device keeps messages for its person's contacts and groups.
    public bool AlwaysOn { get; set; }
}

/// <summary>One identity, with the devices that hold it and what it knows of others.</summary>
public sealed class Person(byte[] id, string name, string[] words)
{
    public byte[] Id { get; } = id;
    public string Name { get; set; } = name;
    public string[] Words { get; } = words;
    public List<Device> Devices { get; } = new();
    public Dictionary<Person, Known> Contacts { get; } = new();
    public List<Invited> Invitations { get; } = new();
    public List<Introducing> Introductions { get; } = new();
    // How long history is kept: "forever", or a number of days.
    public string Keep { get; set; } = "forever";
}
