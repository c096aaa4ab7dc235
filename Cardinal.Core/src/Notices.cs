using System.Threading.Tasks;
using Cardinal.Core.Typed;
using static Cardinal.Core.Typed.Asks;
using static Cardinal.Core.Typed.Records;

namespace Cardinal.Core;
// What the desktop application shows as a notification, and what was already
// told. The judgement of what is new is Notify's; this asks the service for
// the messages it needs, hands the outcome to the toasts, and keeps the
// memory of what was told in a file so it survives a restart.
public sealed class Notices
{
    public Notices(ServiceLink service, IToasts toasts, string keptAt)
    {
        this.service = service;
        this.toasts = toasts;
        this.keptAt = keptAt;
        this.seen = new Dictionary<string, string>();
        this.showing = new Dictionary<string, string>();
        this.missed = [];
        // An unreadable file starts empty through Told.Read. Other file errors are not caught
        // here.
        this.told = System.IO.File.Exists(keptAt) ? Told.Read(System.IO.File.ReadAllText(keptAt)) : new Told();
    }

    // What is on the clipboard, told when it is something not told before. One
    // copied on this device is not worth showing back; a notification is a
    // sound and a brief card, and both are too much for something the person
    // just did.
    public void Clip(ClipReply clip)
    {
        // The last reading told is compared raw. It must stay untrimmed, or the same long clip
        // would look new every time.
        var news = Notify.ClipIsNews(clip, this.clipTold);
        if (news == null)
        {
            return;
        }
        var narrowed = (news.GetValueOrDefault().From, news.GetValueOrDefault().Text);
        var shaped = Notify.ClipTold(narrowed.Item1, narrowed.Item2);
        this.toasts.Copied(shaped.From, shaped.Text);
        // The full pair is kept, not the shortened one shown.
        this.clipTold = narrowed;
    }

    private ServiceLink service;
    private IToasts toasts;
    private string keptAt;
    private readonly Dictionary<string, string> seen;
    private readonly Dictionary<string, string> showing;
    private Told told;
    private string identity;
    private (string From, string Text)? clipTold;

    // How a conversation is to be notified, asked by its id: "off" shows
    // nothing, and "quiet" shows without an alert.
    public Func<string, string> Mode { get; set; }

    // The call this device was last ringing for, and the id of the one the
    // toast is ringing for.
    private Ring rang;
    private string ringing;

    // Which call the person declined, kept here because the refusal is
    // delivered locally and the server's own answer is to keep ringing us.
    public string Declined { get; set; }

    // The conversations a missed call was shown for, by id. Cleared when the
    // conversation's notification is withdrawn.
    private readonly HashSet<string> missed;

    public void Forget()
    {
        this.identity = null;
        // What was told and what is showing are kept, so signing back in does not repeat anything.
        this.seen.Clear();
    }

    public void Withdraw(string conversation)
    {
        this.showing.Remove(conversation);
        this.missed.Remove(conversation);
        this.toasts.Withdraw(conversation);
    }

    public async Task LookAsync(string me, IReadOnlyList<Talk> list, string open)
    {
        // Switching account forgets the per-conversation state, so every conversation is looked at
        // again.
        if (this.identity != me)
        {
            this.identity = me;
            this.seen.Clear();
        }
        // When this account was first looked at.
        var priming = !this.told.Primed.TryGetValue(me, out var primedAt);
        if (priming)
        {
            // The first look at this account's conversations: from now on is
            // what is new, and here is nothing told.
            primedAt = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            this.toasts.Clear();
        }
        var changed = priming;

        foreach (var each in list)
        {
            var talk = Telling.Of(each);
            var here = open == talk.Id;
            // Including whether it is open means opening a conversation counts as a change even
            // with no new message.
            var now = $"{talk.Seen}|{here}";

            // What the service says about one conversation changes whenever
            // one of its messages arrives, or is read from some device of
            // this account. That is what decides whether to look, and
            // whether to bother the desktop again.
            if (!this.seen.TryGetValue(talk.Id, out var before) || before != now)
            {
                // The messages that are waiting, rather than the count, because
                // it is their id that decides whether one is told twice. Only
                // when there is anything, since reading a conversation is the
                // loading of its history.
                List<Said> recent = [];
                // With no unread, recent stays empty and Decide withdraws.
                if (talk.Unread > 0)
                {
                    try
                    {
                        var read = await this.service.AskAsync<MessagesReply>(
                            each is Group
                                ? new Messages(null, each.Id.Ref, null, null)
                                : new Messages(each.Id.Ref, null, null, null));
                        recent = read.Messages.Select(Said.Of).ToList();
                    }
                    catch (ServiceError)
                    {
                        // Not a conversation this account can read any longer;
                        // it is looked at again the next time.
                        continue;
                    }
                }
                var toldKey = Told.Key(me, talk.Id);
                var toldBefore = this.told.Of.GetValueOrDefault(toldKey) ?? new HashSet<string>();
                var decided = Notify.Decide(
                    talk, recent, toldBefore, primedAt, here, priming, this.showing.GetValueOrDefault(talk.Id));
                var notice = decided.Notice;
                switch (notice.Kind)
                {
                    case NoticeKind.Withdraw:
                        this.Withdraw(talk.Id);
                        break;
                    case NoticeKind.Show:
                        // When the mode is "off" nothing is shown, but the ids are still recorded
                        // as told below. Turning it back on therefore does not replay them.
                        if (this.Mode?.Invoke(talk.Id) != "off")
                        {
                            this.toasts.Show(
                                talk.Id,
                                notice.Shown,
                                notice.Alert && this.Mode?.Invoke(talk.Id) != "quiet");
                            this.showing[talk.Id] = notice.Shown.Key;
                        }
                        break;
                }
                if (here)
                {
                    // One that is open has just been read here, so any
                    // waiting notification for it is answered.
                    this.Withdraw(talk.Id);
                }
                // The file is written only when a set really changed. An empty set removes the key
                // so no empty entries pile up.
                if (!decided.Told.SetEquals(toldBefore))
                {
                    changed = true;
                    if (decided.Told.Count == 0)
                    {
                        this.told.Of.Remove(toldKey);
                    }
                    else
                    {
                        this.told.Of[toldKey] = [.. decided.Told];
                    }
                }
                // This is updated only after a look succeeded. A ServiceError skips it, so the
                // conversation is retried next time.
                this.seen[talk.Id] = now;
            }
        }
        // A conversation that is no longer in the list at all, because it was
        // left or closed, has its notification withdrawn. Its remembered
        // entries are left alone on purpose: if the conversation comes back
        // with its messages intact, what was already seen should not be
        // announced again.
        var listed = list.Select(Telling.IdOf).ToHashSet();
        // ToList is needed because Withdraw removes from showing while this loops.
        foreach (var gone in this.showing.Keys.Where(k => !listed.Contains(k)).ToList())
        {
            this.Withdraw(gone);
        }
        if (priming)
        {
            // The first look is recorded after the loop. Setting changed to priming ensures the
            // file is written.
            this.told.Primed[me] = primedAt;
        }
        if (changed)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(this.keptAt));
            System.IO.File.WriteAllText(this.keptAt, this.told.Write());
        }
    }

    public void Call(CallReply reply, string name, string open)
    {
        var now = Ring.Of(reply?.Call, name);
        var was = Notify.MissedOrNotOf(rang, now, this.Declined, reply?.Ended);
        this.Called(now, was, open);
    }

    // A call that starts ringing rings, one that stops stops the ringing, and
    // a missed one is shown unless its conversation is open.
    private void Called(
        (Ring Rung, string Via)? now,
        (Ring Ringing, Ring Missed) told,
        string open)
    {
        var (ringing, missed) = told;
        // A call that keeps being reported with the same id rings only once.
        if (ringing != null && this.ringing != ringing.Id)
        {
            this.toasts.Ringing(ringing);
            this.ringing = ringing.Id;
        }
        else if (ringing == null && this.ringing != null)
        {
            this.toasts.StopRinging();
            this.ringing = null;
            // A refusal belongs to the call that stopped. Clearing it keeps a later call from
            // being taken as declined.
            this.Declined = null;
        }
        // After a missed call this becomes null, so the same call is reported missed only once.
        this.rang = ringing;
        // A missed call in the open conversation is not shown, and is not added to missed either.
        if (missed != null && missed.Conversation != open)
        {
            this.toasts.Missed(missed);
            this.missed.Add(missed.Conversation);
        }
    }
}
