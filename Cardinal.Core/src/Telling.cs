namespace Cardinal.Core;

// A conversation as the notices see it: the id they keep it under, and what
// changes whenever one of its messages arrives or is read anywhere.
public sealed record Telling(string Id, string Name, bool Group, int Unread, string Seen)
{
    // A person and a group may share an Id, so the kind goes in front: "who:ab12", "group:cd34".
    public static string IdOf(Talk talk) => talk.Key + ":" + talk.Id.Hex;

    public static Telling Of(Talk talk) =>
        new(IdOf(talk), talk.Name, talk is Group, talk.Unread, $"{talk.Unread}|{talk.Time}|{talk.Preview}");
}

// One message as the notices see it; one without text is told by its files.
public sealed record Said(string Id, bool Mine, string? From, string Text, long? Time)
{
    public static Said Of(Typed.Records.Message m) => new(
        Convert.ToHexStringLower(m.Id ?? []), m.Mine, m.From,
        string.IsNullOrEmpty(m.Text) ? string.Join(", ", (m.Attachments ?? []).Select(a => a.Name)) : m.Text,
        m.Time);
}

// What one notification shows: its title, its body, and the key a quiet update is judged by.
public sealed record Shown(string From, string Text, string Key);

public sealed record Notice(NoticeKind Kind, Shown? Shown = null, bool Alert = false)
{
    public static readonly Notice Withdraw = new(NoticeKind.Withdraw);
    public static readonly Notice Leave = new(NoticeKind.Leave);
}

// What to do with one conversation's notification, and the ids now told.
public sealed record Decision(Notice Notice, HashSet<string> Told);

// A call as its notice rings for it: the call's id in hex, the conversation it is in (as
// Telling.IdOf names it), whom it is with, and who called where it is a group's.
public sealed record Ring(string Id, string Conversation, string Name, bool Group, string? Caller)
{
    public static (Ring Rung, string Via)? Of(Typed.Records.Call? call, string? name)
    {
        if (call is null) return null;
        var group = call.Group is { Length: > 0 };
        var conversation = group ? "group:" + new Id(call.Group!).Hex : "who:" + new Id(call.Who ?? []).Hex;
        return (new Ring(new Id(call.Id ?? []).Hex, conversation, name ?? call.Name ?? "", group, CallGroups.Caller(call)), call.State);
    }
}
