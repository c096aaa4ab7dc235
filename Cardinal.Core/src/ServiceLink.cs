using System.IO;
using System.IO.Pipes;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using Cardinal.Core.Typed;

namespace Cardinal.Core;

public sealed class ServiceLink
{
    /// <summary>
    /// This is called once per request, so every request gets a connection of its own.
    /// </summary>
    private Func<CancellationToken, Task<Connection>> open;

    /// <summary>The version of the channel's protocol this client speaks.</summary>
    public const int Api = 2;

    /// <summary>The most pages one paged request collects before it stops.</summary>
    public const int MostPages = 10000;

    // How many of this window's requests are waiting on the service now, set from the thread that
    // sends one and read from the one that shows it.
    private int late;

    public ServiceLink(Func<CancellationToken, Task<Connection>> open)
    {
        this.open = open;
        Waits = Connection.Patience;
    }

    public static bool NewEnough(string version)
    {
        return Wire.NewEnough(version);
    }

    /// <summary>A link that opens each of its connections at the path.</summary>
    public static ServiceLink At(string path)
    {
        return new ServiceLink(ct => OpenAsync(path, ct));
    }

    public static async Task<Connection> OpenAsync(string path, CancellationToken ct)
    {
        const string prefix = @"\\.\pipe\";
        // A path with the pipe prefix names a pipe on this machine; any other path is taken as a
        // Unix socket.
        if (path.StartsWith(prefix, StringComparison.Ordinal))
        {
            string name = path[prefix.Length..];
            var pipe = new NamedPipeClientStream(
                ".",
                name,
                PipeDirection.InOut,
                PipeOptions.Asynchronous
            );
            try
            {
                // Waits up to 2000 ms for the pipe to appear, and a timeout is reported as the
                // service not running.
                await pipe.ConnectAsync(2000, ct);
            }
            catch (TimeoutException)
            {
                pipe.Dispose();
                throw new IOException("Cardinal is not running");
            }
            catch (UnauthorizedAccessException)
            {
                // The channel is there and does not let this window in: a taken endpoint,
                // not a dead one.
                pipe.Dispose();
                throw new ChannelTaken(
                    "Cardinal's channel on this computer is held by a Cardinal "
                        + "started as administrator, or by another account, and does "
                        + "not let this window in. Cardinal will start here once that "
                        + "one stops."
                );
            }

            // The owner check runs only after connecting, and Ours disposes the pipe before it
            // throws. Message mode is what makes IsMessageComplete mark the end of each reply.
            if (OperatingSystem.IsWindows())
            {
                Ours(pipe);
                pipe.ReadMode = PipeTransmissionMode.Message;
            }

            return Connection.Of(pipe);
        }

        var socket = new Socket(
            AddressFamily.Unix,
            SocketType.Seqpacket,
            ProtocolType.IP
        );
        try
        {
            // Default socket buffers are far below one message body; give the socket room
            // for one of the largest messages.
            socket.SendBufferSize = 266240;
            await socket.ConnectAsync(
                new UnixDomainSocketEndPoint(path),
                ct
            );
        }
        catch (SocketException)
        {
            socket.Dispose();
            throw new IOException("Cardinal is not running");
        }
        catch
        {
            socket.Dispose();
            throw;
        }

        return Connection.Of(socket);
    }

    /// <summary>
    /// Lets the connection through only when the channel's owner is this account, or the
    /// administrators group while this account is in it; any other owner is a taken channel.
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    private static void Ours(NamedPipeClientStream pipe)
    {
        // An owner that does not read as a SID leaves owner null, which is refused.
        var owner = pipe.GetAccessControl().GetOwner(typeof(SecurityIdentifier))
            as SecurityIdentifier;
        using var self = WindowsIdentity.GetCurrent();
        // The administrators group passes only when the current token lists it.
        var administrators = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
        bool ours =
            owner is not null
            && (
                owner == self.User
                || (owner == administrators && self.Groups is not null && self.Groups.Contains(administrators))
            );
        if (!ours)
        {
            pipe.Dispose();
            throw new ChannelTaken();
        }
    }

    /// <summary>Sends one typed request on a connection of its own, collecting every page of a paged one.</summary>
    public async Task<R> AskAsync<R>(Args<R> args, CancellationToken ct = default)
        where R : WireRecord
    {
        var channel = await OpenedAsync(ct);
        try
        {
            if (!Wire.Paged(args))
            {
                return await channel.AskAsync(args, ct);
            }

            // A paged answer is collected a page at a time on this one connection, each asked
            // from where the last one was cut, and the cap turns an answer that asks again
            // without bound into an error.
            R? page = null;
            Args<R> asked = args;
            ServiceError? tooLarge = null;
            bool whole = false;
            // Refused pages count toward MostPages as well as answered ones.
            for (int pages = 0; pages < MostPages; pages++)
            {
                R got;
                try
                {
                    got = await channel.AskAsync(asked, ct);
                }
                catch (ServiceError refused) when (Wire.Past(asked, refused) is { } past)
                {
                    // A page the service refused, with the cut to go on from.
                    Interlocked.Increment(ref leftOut);
                    tooLarge = refused;
                    asked = Wire.From(args, past);
                    continue;
                }

                bool grew;
                // The first page has nothing to join, so it counts as grown and asking goes on.
                if (page is null)
                {
                    page = got;
                    grew = true;
                }
                else
                {
                    page = Wire.Joined(args, page, got, out grew);
                }

                var next = Wire.NextOf(args, got);
                // Stops when the service gives no further cut or the join reports the pages did
                // not grow.
                if (next is null || !grew)
                {
                    whole = true;
                    break;
                }

                asked = Wire.From(args, next);
            }

            // page is null only if every request was refused, and then the last refusal is thrown.
            if (page is not null && !whole) throw new ServiceError($"{args.RequestName}: more than {MostPages} pages");
            return page is null ? throw tooLarge ?? new ServiceError(args.RequestName + ": no answer") : Wire.Whole(args, page);
        }
        finally
        {
            // Paged or not, the connection is freed here, after the last page.
            await channel.DisposeAsync();
        }
    }

    public async Task<WireRecord> AskAnyAsync(
        WireRecord args,
        CancellationToken ct = default
    )
    {
        var channel = await OpenedAsync(ct);
        try
        {
            return await channel.AskAnyAsync(args, ct);
        }
        finally
        {
            await channel.DisposeAsync();
        }
    }

    /// <summary>How many pages the service refused and that were skipped.</summary>
    public int LeftOut => leftOut;
    int leftOut;

    /// <summary>How many of this link's requests are waiting past their patience now.</summary>
    public int Late => Volatile.Read(ref late);

    /// <summary>Raised each time <see cref="Late"/> changes.</summary>
    public event Action? LateChanged;

    /// <summary>How long a connection waits on the service before a request counts as late.</summary>
    internal TimeSpan Waits { get; set; }

    /// <summary>The connection to use, with the service's patience and late counting on it.</summary>
    private async Task<Connection> OpenedAsync(CancellationToken ct)
    {
        var channel = await open(ct);
        channel.Waits = Waits;
        // An exchange still waiting past its patience counts, and one that has answered no
        // longer does.
        channel.OnLate = isLate =>
        {
            // Interlocked, since exchanges on several connections change the count at once.
            // LateChanged is raised on whatever thread the exchange continues on.
            Interlocked.Add(ref late, isLate ? 1 : -1);
            LateChanged?.Invoke();
        };
        return channel;
    }

    /// <summary>
    /// Opens a connection on the channel without the patience and late counting. A failure is
    /// the caller's.
    /// </summary>
    internal Task<Connection> Channel(CancellationToken ct) => open(ct);

    // Why the channel was refused as taken at the last open, or null. Cleared on the next open.
    public string? Taken { get; private set; }

    /// <summary>
    /// Opens a connection, sends the request and waits for its reply, and hands the connection
    /// to the caller for what follows on it. A failure to open, or a refused request, is the
    /// caller's error.
    /// </summary>
    public async Task<Connection> StreamAsync<R>(Args<R> args, CancellationToken ct = default)
        where R : WireRecord
    {
        var channel = await OpenedAsync(ct);
        try
        {
            // The reply is awaited only to learn the request was accepted, and its content is
            // dropped.
            await channel.AskAsync(args, ct);
        }
        catch
        {
            // The connection becomes the caller's only once the request succeeds; until then it is
            // freed here.
            await channel.DisposeAsync();
            throw;
        }

        return channel;
    }

    /// <summary>
    /// Every change the service reports, one per message it sends on the watching stream, and
    /// a gone notice each time a connection ends or could not be made. Tries again a second
    /// later, until cancelled.
    /// </summary>
    public async IAsyncEnumerable<News> NewsAsync([EnumeratorCancellation] CancellationToken ct = default)
    {
        while (!ct.IsCancellationRequested)
        {
            Connection? stream = null;
            try
            {
                // Errors outside the filters below, cancellation among them, leave the loop and
                // end the enumeration.
                stream = await StreamAsync(new Asks.Watch(null), ct);
                Taken = null;
            }
            catch (ChannelTaken taken)
            {
                Taken = taken.Message;
                stream = null;
            }
            catch (Exception reason)
                when (reason is IOException
                    or SocketException
                    or TimeoutException
                    or ServiceError)
            {
                // A failed open that does not say the channel is taken is nothing to report.
                Taken = null;
                stream = null;
            }

            if (stream is not null)
            {
                try
                {
                    while (true)
                    {
                        byte[]? reply;
                        try
                        {
                            // Every message counts as one change, and its bytes are not read.
                            reply = await stream.ReceiveAsync(ct);
                        }
                        catch (Exception reason) when (reason is IOException or SocketException)
                        {
                            // A dropped connection ends this stream the same way a clean close
                            // does.
                            reply = null;
                        }

                        if (reply is null)
                        {
                            break;
                        }

                        yield return new News.Changed();
                    }
                }
                finally
                {
                    // This also runs when the consumer stops enumerating early.
                    await stream.DisposeAsync();
                }
            }

            // Gone follows every attempt, whether it connected or not.
            yield return new News.Gone();

            // A cancel during this wait ends the enumeration with an OperationCanceledException,
            // not through the loop test.
            await Task.Delay(1000, ct);
        }
    }
}
