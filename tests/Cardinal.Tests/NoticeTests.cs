/*
 * Tests what a device tells its person outside the open chat. The first test drives Notices by
 * hand. Each look refreshes Ann's model and passes her talks to Notices, which reports to a
 * recorder of IToasts calls and keeps its state in a file under the stand's folder. The second
 * test has WindowOpen listen on Ann's socket while the window counts as open. It then hands the
 * news it hears back to Ann's model, which turns it into a note.
 */
using Cardinal.Core;

namespace Cardinal.Tests;

public class NoticeTests
{
    [Fact]
    public async Task A_new_message_is_toasted_once_and_reading_it_withdraws_it()
    {
        await using var stand = new Stand("ann", "bo");
        var ann = await stand.Person("ann", "Ann");
        var bo = await stand.Person("bo", "Bo");
        await Stand.Meet(ann, bo);
        await bo.RefreshAsync();
        bo.Show(Page.Chat, bo.Talks.Single());
        var toasts = new Toasted();
        var notices = new Notices(ServiceLink.At(stand.Socket("ann")), toasts, Path.Combine(stand.Folder, "notices.json"));
        async Task LookAsync()
        {
            await ann.RefreshAsync();
            await notices.LookAsync(ann.Identity, [.. ann.Talks], null!);
        }

        // This first look happens before any message is waiting, so the toast that follows comes
        // from the message Bo sends afterwards.
        await LookAsync();
        await bo.SendAsync("Are you there?");
        await LookAsync();
        // Looking a second time with nothing new checks that a message is toasted once: exactly
        // one "show" entry is expected.
        await LookAsync();
        var chat = Telling.IdOf(ann.Talks.Single());
        Assert.Equal([$"show {chat} Bo: Are you there? alert"], toasts.Said.Where(s => s.StartsWith("show")));

        // Quiet for this chat: the next one is shown without an alert; off: not at all.
        notices.Mode = _ => "quiet";
        await bo.SendAsync("Hello?");
        await LookAsync();
        notices.Mode = _ => "off";
        await bo.SendAsync("Anyone?");
        await LookAsync();
        // The quiet look's text carries a second line counting the unread messages and has no "
        // alert" suffix. The look made under "off" adds no entry, so the quiet toast is still the
        // last one.
        Assert.Equal($"show {chat} Bo: Hello?\n2 new messages", toasts.Said[^1]);

        await ann.MarkReadAsync(ann.Talks.Single());
        await LookAsync();
        Assert.Equal($"withdraw {chat}", toasts.Said[^1]);
    }

    [Fact]
    public async Task The_open_window_hears_a_new_contact_and_says_so()
    {
        await using var stand = new Stand("ann", "bo");
        var ann = await stand.Person("ann", "Ann");
        var bo = await stand.Person("bo", "Bo");
        var open = new WindowOpen(ServiceLink.At(stand.Socket("ann")));
        var heard = new TaskCompletionSource<News>();
        // The handler ignores every other kind of news, and TrySetResult lets a second NewContact
        // pass without throwing.
        open.Told += news => { if (news is News.NewContact) heard.TrySetResult(news); };
        open.Opened();
        await StartTests.Until(() => ann.Talks.Count == 0 && open.IsOpen);
        await Task.Delay(200);

        await ann.MakeInvitationAsync(false, "", "Bobby");
        await bo.UseInvitationAsync(ann.Invitation!);
        // WaitAsync fails the test after ten seconds instead of letting it hang if the news never
        // comes.
        ann.Tell(await heard.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        open.Closed();

        // The note sets the name Ann gave the invitation against the name Bo chose for himself,
        // and opens on Bo's identity.
        Assert.Equal("You meant this for Bobby. They call themselves Bo.", ann.Note);
        Assert.Equal(bo.Identity, ann.NoteOpens.Hex);
    }

    // What the toasts were told, in order.
    internal sealed class Toasted : IToasts
    {
        public List<string> Said { get; } = [];
        /// <summary>
        /// Each entry starts with the call's name, so a test can pick out one kind by its prefix,
        /// as the first test does with "show".
        /// </summary>
        public void Show(string conversation, Shown shown, bool alert) => Said.Add($"show {conversation} {shown.From}: {shown.Text}{(alert ? " alert" : "")}");
        public void Withdraw(string conversation) => Said.Add($"withdraw {conversation}");
        public void Ringing(Ring ring) => Said.Add($"ringing {ring.Name}");
        public void StopRinging() => Said.Add("stop ringing");
        public void Missed(Ring ring) => Said.Add($"missed {ring.Name}");
        public void Copied(string title, string body) => Said.Add($"copied {title}: {body}");
        public void Clear() { }
    }
}
