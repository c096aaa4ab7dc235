using System.Net.Sockets;
using Cardinal.Core.Typed;

namespace Cardinal.Core;

public sealed class WindowOpen
{
    private ServiceLink service;
    private CancellationTokenSource? open;

    public WindowOpen(ServiceLink service)
    {
        this.service = service;
    }

    /// <summary>Raised with each piece of news while the window is open.</summary>
    public event Action<News>? Told;

    /// <summary>The watching request, with notices asked for.</summary>
    public static Asks.Watch Watch => new Asks.Watch(true);

    public bool IsOpen => open is not null;

    public void Opened()
    {
        // A second Opened while open does nothing, so only one HoldAsync is started per open.
        if (open is not null)
        {
            return;
        }

        open = new CancellationTokenSource();
        _ = HoldAsync(open.Token);
    }

    public void Closed()
    {
        open?.Cancel();
        // After Closed, a later Opened starts afresh with a new token.
        open = null;
    }

    /// <summary>
    /// Holds the watch with notices while the window is open, telling each piece of news as it
    /// comes. A stream that ends or can't be opened is opened again a second later.
    /// </summary>
    private async Task HoldAsync(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            try
            {
                await using var stream = await service.StreamAsync(Watch, ct);
                while (await stream.ReceiveAsync(ct) is { } message)
                {
                    if (News.Of(message) is { } news) Told?.Invoke(news);
                }
            }
            catch (OperationCanceledException) { return; }
            catch (Exception e) when (e is IOException or SocketException or TimeoutException or ServiceError) { }
            try { await Task.Delay(1000, ct); }
            catch (OperationCanceledException) { return; }
        }
    }
}
