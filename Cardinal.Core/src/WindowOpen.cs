using System.Net.Sockets;

namespace Cardinal.Core;

public sealed partial class WindowOpen
{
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
