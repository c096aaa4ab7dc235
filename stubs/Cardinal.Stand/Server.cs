// Part of the stand-in for Cardinal's backend service (see Program.cs): the sockets. Each socket is
// one device's; each connection is read request by request until the client closes it, and a
// stream (a watch or a call's media) stays with the world after its first reply.
using System.Net.Sockets;
using Cardinal.Core;

namespace Cardinal.Stand;

public static class Server
{
    /// <summary>Serves one device on each socket path, in the one world, until cancelled.</summary>
    public static Task ServeAsync(World world, IReadOnlyList<string> paths, CancellationToken ct) =>
        Task.WhenAll(paths.Select(path =>
        {
            File.Delete(path);
            var socket = new Socket(AddressFamily.Unix, SocketType.Seqpacket, ProtocolType.Unspecified);
            socket.Bind(new UnixDomainSocketEndPoint(path));
            socket.Listen(64);
            return AcceptAsync(world, world.DeviceAt(path), socket, ct);
        }));

    static async Task AcceptAsync(World world, Device device, Socket listening, CancellationToken ct)
    {
        using var stop = ct.Register(listening.Dispose);
        while (!ct.IsCancellationRequested)
        {
            Socket socket;
            try { socket = await listening.AcceptAsync(ct); }
            catch (Exception e) when (e is OperationCanceledException or ObjectDisposedException or SocketException) { return; }
            // As the client does, so that a reply as large as a message may be can be sent.
            socket.SendBufferSize = 266240;
            _ = ConnectionAsync(world, device, new Link(Connection.Of(socket)), ct);
        }
    }

    static async Task ConnectionAsync(World world, Device device, Link link, CancellationToken ct)
    {
        try
        {
            while (await link.Connection.ReceiveAsync(ct) is { } message)
            {
                var (reply, then) = world.Answer(device, message, link);
                await link.SendAsync(reply);
                link.Ready = true;
                world.Tell();
                if (then is not null)
                {
                    // A stream: what the client sends on it goes to the world, until it closes.
                    while (await link.Connection.ReceiveAsync(ct) is { } more) then(more);
                    break;
                }
            }
        }
        catch (Exception e) when (e is IOException or SocketException or OperationCanceledException or ObjectDisposedException) { }
        finally
        {
            link.Closed = true;
            world.Left(link);
            await link.Connection.DisposeAsync();
        }
    }
}

/// <summary>One client connection, which the world may write to from any thread.</summary>
public sealed class Link(Connection connection)
{
    readonly SemaphoreSlim one = new(1, 1);
    public Connection Connection { get; } = connection;
    public volatile bool Closed;
    // Set once the first reply is sent: nothing else may go before it.
    public volatile bool Ready;

    public async Task SendAsync(byte[] message)
    {
        await one.WaitAsync();
        try { if (!Closed) await Connection.SendAsync(message); }
        catch (Exception e) when (e is IOException or SocketException or ObjectDisposedException) { Closed = true; }
        finally { one.Release(); }
    }
}
