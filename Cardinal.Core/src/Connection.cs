using System.IO;
using System.IO.Pipes;
using System.Net.Sockets;
using Cardinal.Core.Typed;

namespace Cardinal.Core;

/// <summary>
/// A connection to the service, over a message pipe or a sequenced-packet socket. Transport
/// only: the requests and replies on it are the session's, in libcardinal.
/// </summary>
public abstract class Connection : IAsyncDisposable
{
    /// <summary>
    /// How long a request waits on its answer before it is counted as late. <c>Waits</c> is
    /// this unless set otherwise.
    /// </summary>
    public static readonly TimeSpan Patience = TimeSpan.FromSeconds(30);

    internal TimeSpan Waits { get; set; } = Patience;

    /// <summary>
    /// Told: true when a wait it started passes without an answer coming, and false when the
    /// answer comes.
    /// </summary>
    internal Action<bool>? OnLate { get; set; }

    public abstract Task SendAsync(byte[] message, CancellationToken ct = default);
    public abstract Task<byte[]?> ReceiveAsync(CancellationToken ct = default);
    public abstract ValueTask DisposeAsync();

    /// <summary>
    /// Every exchange that reports true to OnLate reports false exactly once afterwards, in the
    /// finally. This holds whether the answer comes, fails or is cancelled, so a count kept from
    /// OnLate returns to where it was.
    /// </summary>
    private async Task<byte[]> ExchangeAsync(byte[] message, CancellationToken ct)
    {
        var exchange = AnswerAsync(message, ct);
        // Cancelled once the answer wins, so the delay's timer does not outlive a prompt exchange.
        using var answered = new CancellationTokenSource();
        // WhenAny never throws; a failed exchange surfaces only where it is awaited below.
        if (await Task.WhenAny(exchange, Task.Delay(Waits, answered.Token)) == exchange)
        {
            await answered.CancelAsync();
            return await exchange;
        }

        OnLate?.Invoke(true);
        try
        {
            return await exchange;
        }
        finally
        {
            OnLate?.Invoke(false);
        }
    }

    private async Task<byte[]> AnswerAsync(byte[] message, CancellationToken ct)
    {
        await SendAsync(message, ct);
        // A null receive means the service closed the connection before answering.
        return await ReceiveAsync(ct) ?? throw new ServiceError("no answer");
    }

    public static Connection Of(PipeStream pipe) => new Pipe(pipe);

    public static Connection Of(Socket socket) => new Seqpacket(socket);

    private sealed class Pipe : Connection
    {
        private PipeStream stream;
        private readonly byte[] buffer = new byte[65536];

        public Pipe(PipeStream pipe)
        {
            stream = pipe;
        }

        public override async Task SendAsync(byte[] message, CancellationToken ct = default)
        {
            await stream.WriteAsync(message.AsMemory(), ct);
            await stream.FlushAsync(ct);
        }

        public override async Task<byte[]?> ReceiveAsync(CancellationToken ct = default)
        {
            using var all = new MemoryStream();
            do
            {
                // One message may span several reads of this buffer, and IsMessageComplete marks
                // its last part.
                int read = await stream.ReadAsync(buffer.AsMemory(), ct);
                if (read == 0)
                {
                    return null;
                }

                all.Write(buffer, 0, read);
                // Checked after each read. Four full reads make 262144 bytes and pass, but one
                // byte more ends the read with an error and leaves the rest of that message
                // unread.
                if (all.Length > Wire.MaxMessage)
                {
                    throw Rejected();
                }
            } while (!stream.IsMessageComplete);

            return all.ToArray();
        }

        public override ValueTask DisposeAsync()
        {
            return stream.DisposeAsync();
        }
    }

    private sealed class Seqpacket : Connection
    {
        private Socket socket;

        // One byte past the most a message may be, so a read that fills it is proof of one
        // byte too many.
        private readonly byte[] buffer = new byte[Wire.MaxMessage + 1];

        public Seqpacket(Socket socket)
        {
            this.socket = socket;
        }

        public override async Task SendAsync(byte[] message, CancellationToken ct = default)
        {
            await socket.SendAsync(message.AsMemory(), SocketFlags.None, ct);
        }

        public override async Task<byte[]?> ReceiveAsync(CancellationToken ct = default)
        {
            int read = await socket.ReceiveAsync(buffer.AsMemory(), SocketFlags.None, ct);
            if (read == 0)
            {
                return null;
            }

            if (read > Wire.MaxMessage)
            {
                throw Rejected();
            }

            // The range copies, so the shared buffer is free for the next receive.
            return buffer[..read];
        }

        public override ValueTask DisposeAsync()
        {
            socket.Dispose();
            return ValueTask.CompletedTask;
        }
    }

    private static IOException Rejected()
    {
        return new IOException("The service sent a message larger than a message may be.");
    }

    /// <summary>
    /// Sends one typed request and reads its reply as the record the request declares.
    /// </summary>
    public async Task<R> AskAsync<R>(Args<R> args, CancellationToken ct = default)
        where R : WireRecord
    {
        byte[] request;
        try
        {
            request = Wire.Encode(args);
        }
        catch (ArgumentException failed)
        {
            // A request that cannot be encoded fails as a ServiceError, the same type as a refused
            // one.
            throw new ServiceError(failed.Message + ".");
        }

        // This is the limit the receiving side keeps, checked before anything is sent.
        if (request.Length > Wire.MaxMessage)
        {
            throw new ServiceError("That is too much to send at once.");
        }

        byte[] reply = await ExchangeAsync(request, ct);
        return Read(args, reply);
    }

    /// <summary>
    /// A request of a type not named at compile time; the answer comes back decoded as its
    /// record, not as bytes.
    /// </summary>
    public async Task<WireRecord> AskAnyAsync(
        WireRecord args,
        CancellationToken ct = default
    )
    {
        byte[] request;
        try
        {
            request = Wire.EncodeRequest(args);
        }
        catch (ArgumentException failed)
        {
            throw new ServiceError(failed.Message + ".");
        }

        if (request.Length > Wire.MaxMessage)
        {
            throw new ServiceError("That is too much to send at once.");
        }

        byte[] reply = await ExchangeAsync(request, ct);
        return ReadAny(args, reply);
    }

    internal static WireRecord ReadAny(WireRecord args, byte[] reply)
    {
        try
        {
            return Wire.ReplyOf(args, reply);
        }
        catch (Malformed bad)
        {
            throw new ServiceError($"The answer to {args.WireName} was not one record ({bad.Rule}).");
        }
        catch (NotAsDeclared bad)
        {
            throw new ServiceError($"The answer to {args.WireName} could not be read: {bad.Message}.");
        }
    }

    internal static R Read<R>(Args<R> args, byte[] reply)
        where R : WireRecord
    {
        try
        {
            // Both decode failures become a ServiceError that names the request.
            return Wire.Reply(args, reply);
        }
        catch (Malformed bad)
        {
            throw new ServiceError($"The answer to {args.RequestName} was not one record ({bad.Rule}).");
        }
        catch (NotAsDeclared bad)
        {
            throw new ServiceError($"The answer to {args.RequestName} could not be read: {bad.Message}.");
        }
    }
}
