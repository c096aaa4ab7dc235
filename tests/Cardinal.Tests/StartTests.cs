/*
 * Tests how the window's model finds its backend and what it shows when the backend is missing,
 * refuses, or answers with another version. One test launches the stand program as a real process
 * with its own home folder and polls it until it answers. Others build a ServiceLink on a fake
 * Connection that returns one fixed hello. Until is the polling helper the other test files also
 * use.
 */
using Cardinal.Core;
using Cardinal.Core.Typed;
using Cardinal.Stand;
using Page = Cardinal.Core.Page;

namespace Cardinal.Tests;

public class StartTests
{
    [Fact]
    public async Task A_new_device_reaches_its_backend_and_is_asked_to_set_up()
    {
        await using var stand = new Stand("ann");
        var ann = stand.Model("ann");
        using var closing = new CancellationTokenSource();

        Assert.True(await ann.AnswersAsync());
        // RunAsync keeps going until the token is cancelled; ThrowsAnyAsync also accepts a
        // TaskCanceledException, since it derives from OperationCanceledException.
        var running = ann.RunAsync(closing.Token);
        await Until(() => ann.Page == Page.Setup);

        Assert.Equal(SetupStep.Start, ann.Step);
        await closing.CancelAsync();
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => running);
    }

    [Fact]
    public async Task A_store_an_earlier_Cardinal_wrote_is_started_again_and_the_backend_runs()
    {
        var home = Directory.CreateTempSubdirectory("cardinal-").FullName;
        var socket = Path.Combine(Directory.CreateTempSubdirectory("cardinal-").FullName, "ann.sock");
        File.WriteAllText(Path.Combine(home, "store"), "earlier");
        // The stand program is started from the test output folder with the socket as its
        // argument. CARDINAL_STAND_HOME points it at the home where a file named "store" was just
        // written, and that file makes it refuse.
        var program = new ServiceProgram(Path.Combine(AppContext.BaseDirectory, "Cardinal.Stand"), [socket],
            new Dictionary<string, string> { ["CARDINAL_STAND_HOME"] = home });
        var ann = new AppModel(ServiceLink.At(socket), program);
        try
        {
            Assert.False(await ann.AnswersAsync());
            await ann.AwayAsync();
            Assert.Equal(Page.Refused, ann.Page);
            Assert.Contains("earlier Cardinal", ann.RefusedSays);

            ann.AskToStartAgain();
            Assert.StartsWith("Start again?", ann.StartAgainAsks);
            await ann.StartAgainAsync();
            Assert.Equal((Page.Away, "Starting Cardinal…"), (ann.Page, ann.Away));

            // The model's started backend is polled until it answers, for up to ten seconds.
            await Until(() => ann.AnswersAsync().Result);
            await ann.RefreshAsync();
            Assert.Equal(Page.Setup, ann.Page);
        }
        finally { program.Stop(); }
    }

    [Fact]
    public async Task A_backend_of_another_version_is_named_on_the_away_page()
    {
        var other = new AppModel(new ServiceLink(_ => Task.FromResult<Connection>(new Hello(new Records.HelloReply(5, "0.1.27")))));
        await other.RefreshAsync();
        // The two hellos differ in both fields, and each maps to its own away line: a different
        // version, or an older service.
        Assert.Equal((Page.Away, "Cardinal on this computer is a different version."), (other.Page, other.Away));

        var old = new AppModel(new ServiceLink(_ => Task.FromResult<Connection>(new Hello(new Records.HelloReply(4, "0.1.26")))));
        await old.RefreshAsync();
        Assert.Equal((Page.Away, "Cardinal's service on this computer is older than this window. Update the service."), (old.Page, old.Away));
    }

    [Fact]
    public async Task A_backend_just_found_away_is_given_25_seconds_before_the_window_offers_to_start_it()
    {
        // The socket is named inside a fresh empty folder, so nothing answers on it.
        var ann = new AppModel(ServiceLink.At(Path.Combine(Directory.CreateTempSubdirectory("cardinal-").FullName, "ann.sock")));
        await ann.AwayAsync();
        Assert.Equal((Page.Away, "Starting Cardinal…"), (ann.Page, ann.Away));
        // The window shows Start Cardinal only once DateTime.UtcNow - AwaySince passes 25 seconds.
        Assert.InRange(DateTime.UtcNow - ann.AwaySince, TimeSpan.Zero, TimeSpan.FromSeconds(25));
    }

    /// <summary>
    /// Checks every 20 ms and fails after 500 checks. Only the delays are counted as waiting, not
    /// the time spent in seen.
    /// </summary>
    public static async Task Until(Func<bool> seen)
    {
        for (var waited = 0; !seen(); waited += 20)
        {
            Assert.True(waited < 10000, "it did not come to pass");
            await Task.Delay(20);
        }
    }

    // A backend that answers only Hello, as the one given.
    sealed class Hello(Records.HelloReply hello) : Connection
    {
        public override Task SendAsync(byte[] message, CancellationToken ct = default) => Task.CompletedTask;
        /// <summary>
        /// Whatever was sent, every receive returns the same encoded hello reply.
        /// </summary>
        public override Task<byte[]?> ReceiveAsync(CancellationToken ct = default) => Task.FromResult<byte[]?>(Wire.EncodeReply(hello));
        public override ValueTask DisposeAsync() => ValueTask.CompletedTask;
    }
}
