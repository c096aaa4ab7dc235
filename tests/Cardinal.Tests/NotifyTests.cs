using Cardinal.Core;

namespace Cardinal.Tests;

public class NotifyTests
{
    static readonly Telling Talk = new("who:0a", "Ann", false, 1, "1|5000|hi");

    [Fact]
    public void A_new_message_from_someone_else_alerts_once_and_reading_it_withdraws()
    {
        Said[] mine = [new("01", true, null, "hello", 1000)];
        Said[] theirs = [.. mine, new("02", false, "Ann", "hi", 5000)];
        HashSet<string> none = [];

        // The first look records what is waiting without showing it.
        var first = Notify.Decide(Talk, theirs, none, 2000, false, true, null!);
        Assert.Equal(NoticeKind.Leave, first.Notice.Kind);
        Assert.Equal(["02"], first.Told);

        // Once primed, a message not told before alerts, titled by who said it.
        var told = Notify.Decide(Talk, theirs, none, 2000, false, false, null!);
        Assert.Equal(NoticeKind.Show, told.Notice.Kind);
        Assert.True(told.Notice.Alert);
        Assert.Equal(("Ann", "hi"), (told.Notice.Shown!.From, told.Notice.Shown.Text));

        // The same message again is not news.
        Assert.Equal(NoticeKind.Leave, Notify.Decide(Talk, theirs, told.Told, 2000, false, false, told.Notice.Shown.Key).Notice.Kind);

        // Read, here or anywhere, it is withdrawn.
        var read = Notify.Decide(Talk with { Unread = 0 }, theirs, told.Told, 2000, false, false, told.Notice.Shown.Key);
        Assert.Equal(NoticeKind.Withdraw, read.Notice.Kind);
        Assert.Empty(read.Told);

        // My own message is never among the unread.
        Assert.Equal(NoticeKind.Withdraw, Notify.Decide(Talk, mine, none, 0, false, false, null!).Notice.Kind);
    }
}
