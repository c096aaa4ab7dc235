using System.Text.Json;
using Cardinal.Core.Typed;
using static Cardinal.Core.Typed.Records;

namespace Cardinal.Core;
// What the desktop app shows as a notification, and what it remembers so the
// same messages are not shown again. Pure: it takes what it knows and returns
// what to do, and never touches the screen, the disk or the network.
//
// One notification per conversation, Telegram-style. A new message alerts;
// reading the conversation, or a second client of this account reading it,
// quietly withdraws it. What it remembers is per account, and is only ever
// empty before the app has looked at that account's conversations for the
// first time, so news that arrived while Cardinal was closed alerts once and
// is not repeated on the next start.
public static class Notify
{
    // The unread messages: the last of those not sent by me, as many as the
    // unread count says.
    public static List<Said> UnreadOf(IReadOnlyList<Said> messages, int unread)
    {
        // The unread count is the account's, so only messages from others can be among the unread.
        var theirs = messages.Where(m => !m.Mine).ToList();
        var count = Math.Min(unread, theirs.Count);
        // This keeps the tail. With five of theirs and an unread count of 2, three are skipped and
        // the last two kept. A count above what was loaded keeps them all, and zero or less keeps
        // none.
        return theirs.Skip(theirs.Count - count).ToList();
    }

    // Who it is from, then what it said. The bubble's timestamp is deliberately
    // not here, because knowing when something was said does not help when
    // deciding whether to read it.
    public static Shown ShownOf(Telling talk, IReadOnlyList<Said> waiting)
    {
        // There is nothing to show. Decide leaves the notification as it is in this case.
        if (waiting.Count == 0)
        {
            return null;
        }
        var newest = waiting[waiting.Count - 1];
        // A one-to-one conversation is always titled by its own name, whoever sent it. A group is
        // titled "Sender in Group", or "Someone in Group" when the sender is unknown.
        var from = string.IsNullOrEmpty(newest.From)
            ? (talk.Group ? "Someone in " + talk.Name : talk.Name)
            : (talk.Group ? newest.From + " in " + talk.Name : talk.Name);
        // With three waiting, this is the newest text, then "3 new messages" on its own line.
        var text = waiting.Count > 1
            ? $"{newest.Text}\n{waiting.Count} new messages"
            : newest.Text;
        // The key changes when the newest id, the title or the body does. Decide compares it with
        // what is showing to decide on a quiet update.
        return new Shown(from, text, $"{newest.Id}|{from}|{text}");
    }

    public static Decision Decide(
        Telling talk,
        IReadOnlyList<Said> messages,
        IReadOnlySet<string> told,
        long primedAt,
        bool open,
        bool priming,
        string showing)
    {
        var unread = UnreadOf(messages, talk.Unread);
        if (unread.Count == 0)
        {
            // Reading it here, or on another device of mine, withdraws it.
            return new Decision(Notice.Withdraw, new HashSet<string>());
        }
        // The told set is replaced by the ids still unread rather than added to, so ids that were
        // read drop out and it never grows past the unread.
        var waiting = unread.Select(m => m.Id).ToHashSet();
        if (open)
        {
            // This device is reading it. The server's unread count is about the
            // account, not this window, so without this a second device that
            // was offline for a day has nothing viewed and alerts for every
            // one of them on the way up.
            return new Decision(Notice.Withdraw, waiting);
        }
        // An alert for a message not told before and not older than the first
        // look, then a quiet change of content when what is shown changes.
        var anyNew = unread.Any(m => !told.Contains(m.Id) && !(m.Time.GetValueOrDefault(long.MaxValue) < primedAt));
        var shown = ShownOf(talk, unread);
        Notice notice;
        if (priming || shown == null)
        {
            // The first look is recorded, not shown, so opening Cardinal does
            // not repeat the day's messages.
            notice = Notice.Leave;
        }
        else if (anyNew)
        {
            notice = new Notice(NoticeKind.Show, shown, Alert: true);
        }
        else if (showing != null && showing != shown.Key)
        {
            notice = new Notice(NoticeKind.Show, shown, Alert: false);
        }
        else
        {
            notice = Notice.Leave;
        }
        // The waiting ids are returned even with Leave, so the first look records everything as
        // told.
        return new Decision(notice, waiting);
    }

    // What Cardinal tells you about a call, in words a person hears rather
    // than the states the protocol has: a cancel, a decline and a timeout are
    // all just the call not being answered.
    public static string RingingLine(string name) => name + " is calling";
    public static string MissedCallLine(string name) => "Missed call from " + name;

    // What a copied item says when it arrives: the first non-empty line, and at
    // most 80 characters. The toast is small, and dragging the whole of what
    // was copied into it would bury the one thing it is for, which is knowing
    // something new is on the clipboard.
    public static (string From, string Text) ClipTold(string from, string text)
    {
        // Trim also strips a trailing '\r', so text with Windows line ends splits cleanly. Blank
        // lines are dropped.
        var lines = text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
        // Text with no visible line gives an empty body.
        var first = lines.FirstOrDefault() ?? "";
        var cut = first.Length > 80 ? first.Substring(0, 80) : first;
        // A 100-character first line becomes 80 characters and "…". A short first line followed by
        // more lines also gets "…".
        if (first.Length > 80 || lines.Count > 1)
        {
            cut += "…";
        }
        return ("Copied on " + from, cut);
    }

    // Whether this reading of the clipboard is something not shown before.
    // One copied on this device, or the one told last time, is not news, and
    // showing that back is noise.
    public static (string From, string Text)? ClipIsNews(ClipReply clip, (string From, string Text)? told)
    {
        return ClipIsNews(clip?.Text, clip?.From, clip?.Here, told);
    }

    internal static (string From, string Text)? ClipIsNews(
        string text, string from, bool? here, (string From, string Text)? told)
    {
        // An unknown origin (null) counts as this device. Only an explicit false is treated as
        // copied elsewhere.
        if (text == null || from == null || here != false)
        {
            return null;
        }
        // The same sender and text as last time is a repeat of the same reading.
        if (told.HasValue && told.GetValueOrDefault().From == from && told.GetValueOrDefault().Text == text)
        {
            return null;
        }
        return (from, text);
    }

    // The one place the "was it answered" rule is written down. A call that
    // this device was ringing for and is no longer was missed, unless another
    // device of this account took it live, it ended in some way other than
    // going unanswered, or it was declined here.
    public static (Ring Ringing, Ring Missed) MissedOrNotOf(Ring rang, (Ring Rung, string Via)? now, string declined, Records.CallEnded ended)
    {
        // The ended call's id is turned into text here so it can be compared with rang.Id below.
        return MissedOrNot(rang, now, declined, ended != null ? new Id(ended.Id).Hex : null, ended?.How);
    }

    internal static (Ring Ringing, Ring Missed) MissedOrNot(
        Ring rang, (Ring Rung, string Via)? now, string declined, string endedId, string endedHow)
    {
        // A call that is ringing now is never reported as missed, whatever was ringing before.
        if (now.HasValue && now.GetValueOrDefault().Via == "ringing")
        {
            return (now.GetValueOrDefault().Rung, null);
        }
        // Nothing was ringing last time, so nothing can have been missed.
        if (rang == null)
        {
            return (null, null);
        }
        var rungByOther = now.HasValue
            && now.GetValueOrDefault().Via == "live"
            && now.GetValueOrDefault().Rung.Id == rang.Id;
        var declinedHere = endedId == rang.Id && endedHow != null && endedHow != "missed";
        if (rungByOther || declinedHere || declined == rang.Id)
        {
            return (null, null);
        }
        return (null, rang);
    }
}
