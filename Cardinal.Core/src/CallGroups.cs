using System;
using System.Collections.Generic;
using System.Linq;
using static Cardinal.Core.Typed.Records;

namespace Cardinal.Core;

/// <summary>
/// What a ring on this device puts on screen, worked out from the call as the server tells it.
/// No screen is called, and no state is changed.
/// </summary>
public sealed record GroupRing(string With, string? Admins, string? Joins, string? Ask)
{
    /// <summary>The lines there are, in their order, for whatever shows them.</summary>
    public IReadOnlyList<string> Lines => new[] { With, Admins, Joins, Ask }.OfType<string>().ToList();
}

/// <summary>
/// Group calls on this device: what they are called, who is in them and who may take part, and
/// the wording for them. No screen is called, and no state is changed.
/// </summary>
public static class CallGroups
{
    public const int Api = 3;

    /// <summary>The area a group's calls sit in.</summary>
    public const string Calls = "Calls";

    public const string NewGroupCall = "New group call";
    public const string AddPeople = "Add people";
    public const string AddShort = "Add";
    public const string Ring = "Ring";
    public const string WhoIsInIt = "Who is in it";
    public const string OnTheCall = "On the call";
    public const string KeepGroup = "Keep this group";
    public const string RemoveFromCalls = "Remove from calls";
    public const string MakeAdmin = "Make admin";
    public const string GroupCall = "Group call";
    public const string AnswerSharing = "Answer and share it";
    public const string AnswerNotSharing = "Answer without sharing it";
    public const string Widen = "Start group call";
    public const string AddAndRing = "Add and ring";
    public const string KeepTitle = "Keep this group?";
    public const string Keep = "Keep";
    public const string KeepSays =
        "It is listed with groups from now on, for everyone in it, and is no longer a call's. This cannot be undone.";
    public const string JoinsLine = "Answering adds you to this group.";
    public const string NoCallsHere = "No calls on this device";
    public const string WidenTitle = "Start a group call?";

    /// <summary>The group, or the first names and how many more of it, short by name.</summary>
    public static string Name(IReadOnlyList<string> names) =>
        names.Count <= 4 ? string.Join(", ", names) : $"{string.Join(", ", names.Take(3))} and {names.Count - 3} others";

    /// <summary>Who can be added when they are not in the call, for where that is offered.</summary>
    public static string? Shown(IReadOnlyList<string> others) => others.Count switch
    {
        0 => null,
        <= 3 => string.Join(", ", others),
        _ => $"{string.Join(", ", others.Take(2))} and {others.Count - 2} others"
    };

    /// <summary>Whether someone is still in a group: neither left nor taken out.</summary>
    static bool Still(Member m) => !m.Left && !m.TakenOut;

    /// <summary>The names of everyone in a call but you, for the lines that name them.</summary>
    public static List<string> OthersIn(IEnumerable<Member> members) =>
        members.Where(m => !m.You && Still(m)).Select(m => m.Name).ToList();

    /// <summary>
    /// The group of the given people: the open call group that holds exactly them and you.
    /// </summary>
    public static Id? Find(IEnumerable<(Group Group, IReadOnlyList<Member> Members)> groups, IEnumerable<Id> wanted)
    {
        // Duplicates in wanted collapse and their order does not matter; an empty list matches a
        // group that holds only you.
        var want = wanted.ToHashSet();
        // The first match in the order given wins. You must still be in it, and those who left or
        // were taken out count on neither side. With no match the default pair comes back and the
        // result is null.
        return groups.FirstOrDefault(g =>
            g.Group.ForCall && g.Group.Open &&
            g.Members.Any(m => m.You && Still(m)) &&
            g.Members.Where(m => !m.You && Still(m)).Select(m => m.Id).ToHashSet().SetEquals(want)
        ).Group?.Id;
    }

    /// <summary>
    /// The rows with the latest call first, ties kept in the order the caller has given.
    /// </summary>
    public static List<CallRow> Listed(IEnumerable<CallRow> rows) =>
        rows.Select((r, i) => (r, i)).OrderByDescending(x => x.r.Last?.At ?? long.MinValue).ThenBy(x => x.i).Select(x => x.r).ToList();

    /// <summary>A call that has ended, said for what the column shows of it.</summary>
    public static string EndedHow(string how) => how switch
    {
        "missed" => "Missed",
        "answered_elsewhere" => "Answered on another device",
        "declined_elsewhere" => "Declined on another device",
        "declined" => "Declined",
        "not_answered" => "No answer",
        "they_declined" => "They declined",
        "busy" => "Busy",
        "cancelled" => "Cancelled",
        _ => "Ended"
    };

    /// <summary>
    /// What a group's line in the column says of its last call, and that there is none while it
    /// has never had one.
    /// </summary>
    public static string RowLine(CallEnded? last, DateTime now) =>
        last is null ? NoCallsHere : last.At is { } at ? $"{EndedHow(last.How)} · {Words.Short(at, now)}" : EndedHow(last.How);

    /// <summary>The line for a call offered to you, or missed from them.</summary>
    public static string OfferedLine(string from, CallEnded? last, string shown) =>
        last?.Missed == true ? $"Missed group call from {from}" : $"{from} added you to {shown}.";

    /// <summary>A group's row for the column, from the one group.</summary>
    public static CallRow RowOf(Group g, DateTime now) =>
        new(g, null, g.Name, RowLine(g.LastCall, now), g.LastCall?.Missed == true, g.LastCall);

    /// <summary>A call just ringing in, said of the call there is, before a group there is anything to name yet.</summary>
    public static CallRow RowOf(Cardinal.Core.Typed.Records.Offer offer, string shown) =>
        RowOf(CallEnded.From(offer.LastCall), offer.From, Asking.Offer(offer), shown);

    /// <summary>
    /// The row for an offer, before there is a group to take the name from.
    /// </summary>
    internal static CallRow RowOf(CallEnded? last, string from, Asking asked, string shown)
    {
        // Worked out once, so the asking's text and the row's line always read the same.
        var line = OfferedLine(from, last, shown);
        // The row has no group yet, so shown stands as both its name and the asking's group. Only
        // a last call marked Missed makes the row missed; no last call counts as not missed.
        return new CallRow(null, asked with { Text = line, Group = shown }, shown, line, last?.Missed == true, last);
    }

    /// <summary>A person's name, "you" for your own, or null while there is none.</summary>
    static string? Named(Cardinal.Core.Typed.Records.Member? m) =>
        m is { You: true } ? "you" : m?.Name is { Length: > 0 } name ? name : null;

    /// <summary>Another person's name on a call, or null while there is none or it is your own.</summary>
    public static string? Caller(Cardinal.Core.Typed.Records.Call? call) =>
        call?.Caller is { You: false } caller ? Named(caller) : null;

    /// <summary>Their id for the ringing line, or null while it is none or your own.</summary>
    public static Id? CallerId(Cardinal.Core.Typed.Records.Call? call) => Caller(call) is null ? null : new Id(call!.Caller!.Id);

    /// <summary>One person, or them joined with "and", for the lines this screen writes.</summary>
    public static string And(IReadOnlyList<string> names) =>
        names.Count > 1 ? $"{string.Join(", ", names.Take(names.Count - 1))} and {names[^1]}" : string.Concat(names);

    /// <summary>
    /// What a ringing call shows, from the call and the group's members.
    /// </summary>
    public static GroupRing RingOf(Cardinal.Core.Typed.Records.Call? call, IEnumerable<Member> members)
    {
        // Null when there is no caller, the caller is you or has an empty name; then nobody is
        // left out of the with line as the caller.
        var callerId = CallerId(call);
        return RingOf(callerId, members,
            (call?.Admins ?? Array.Empty<Cardinal.Core.Typed.Records.Member>()).Select(Named).OfType<string>().ToList(),
            call?.Joins ?? false, Reach.From(call?.Reach));
    }

    /// <summary>The same from the caller's id, the admins' names and the call's reach.</summary>
    internal static GroupRing RingOf(Id? callerId, IEnumerable<Member> members, List<string> admins, bool joins, Reach reach)
    {
        // Everyone still in but you and the caller. Example: you, caller A, B and C give "Group
        // call with B and C"; with only you and A it reads "Group call".
        var with = members.Where(m => !m.You && Still(m) && (callerId is not { } c || m.Id != c)).Select(m => m.Name).ToList();
        // Lines drops the nulls, so a missing admin, join or ask line leaves no gap. The ask line
        // needs both joins and reach.Ask.
        return new GroupRing(
            with.Count == 0 ? GroupCall : $"Group call with {And(with)}",
            admins.Count > 0 ? $"Looked after by {And(admins)}" : null,
            joins ? JoinsLine : null,
            joins && reach.Ask ? Words.NotConnected(reach.Who, reach.What) : null);
    }

    /// <summary>Whether the answer has to say what cannot hear and how to get them to.</summary>
    public static bool RingAsks(Cardinal.Core.Typed.Records.Call? call) => call?.Joins == true && (call.Reach?.Ask ?? false);

    /// <summary>Whether someone's role in a group lets them add people to it.</summary>
    public static bool MayAddPeople(string? role) => role is "owner" or "admin";

    /// <summary>Why you cannot add people, naming who can when there is anyone.</summary>
    public static string WhoAddsLine(IReadOnlyList<string> admins) =>
        admins.Count == 0
            ? "Only the people who look after this group can add people."
            : $"Only {And(admins)} can add people.";

    /// <summary>What starting a group call from this one does.</summary>
    public static string WidenSays(string other, IReadOnlyList<string> added) =>
        $"A group call with {And([other, .. added])} is started, and this call ends. " +
        $"Everyone, {other} included, is rung and joins by answering.";

    public static string AddToCallTitle(string group) => $"Add people to {group}?";
    /// <summary>
    /// Example: added A, B and C gives "A, B and C can read what …".
    /// </summary>
    public static string AddToCallSays(IReadOnlyList<string> added, string group) =>
        $"{And(added)} can read what {group} already holds, its messages and files. They are rung into this call.";

    /// <summary>What is said once a group is kept.</summary>
    public static string KeptLine(string name) => $"{name} is kept as a group.";
    public static string MakeAdminTitle(string who) => $"Make {who} an admin?";
    public static string MakeAdminSays(string who, string group) =>
        $"An admin can add people to {group}, and so to its calls. {who} stays an admin unless the group is replaced: " +
        "this cannot be taken back otherwise.";
    public static string ReplacesLine(string group) => $"This replaces {group} for everyone, and a call under way in it ends.";
    /// <summary>
    /// Checked in order, so both true takes the combined wording; with neither there is no line.
    /// </summary>
    public static string? LeavingLine(bool messages, bool files) => (messages, files) switch
    {
        (true, true) => "Its messages and files go with it, on all your devices.",
        (true, _) => "Its messages go with it, on all your devices.",
        (_, true) => "Its files go with it, on all your devices.",
        _ => null
    };

    /// <summary>What a new group should be called when the person has not named it.</summary>
    public static string SuggestedName(Person p)
    {
        // A suggestion of only spaces trims to empty and counts as none.
        var suggested = p.Suggested?.Trim();
        // Without a suggestion your own entry is called "Someone" rather than by name; anyone
        // else's name is used as it stands.
        return suggested?.Length > 0 ? suggested! : (p.Own ? "Someone" : p.Name);
    }

    /// <summary>Whether making this person an admin is something the device asks about, rather than finding it would fail.</summary>
    public static bool MayMakeAdmin(string? mine, string? theirs, bool them) =>
        MayAddPeople(mine) && !them && theirs is not ("owner" or "admin" or "taken out");

    /// <summary>All of them for a call, in the order the group has them in (yours left out, those who have left not there either), and who is on it.</summary>
    public static List<CallPerson> People(IEnumerable<Member> members, Cardinal.Core.Typed.Records.Call? call) =>
        People(members, (call?.Voices ?? Array.Empty<Cardinal.Core.Typed.Records.Voice>()).Select(v => new Id(v.Identity)).ToHashSet());

    /// <summary>The same, from the ids of those on the call.</summary>
    internal static List<CallPerson> People(IEnumerable<Member> members, HashSet<Id> on) =>
        members.Where(m => !m.You && Still(m)).Select(m => new CallPerson(m.Id, m.Name, on.Contains(m.Id), m.Contact, m.Role)).ToList();

    /// <summary>What goes on a device's own notice as a call arrives: its title, and what it is called by the app.</summary>
    public static (string Title, string Category) RingSays(Ring r) =>
        r switch
        {
            { Group: false } => (Notify.RingingLine(r.Name), "Cardinal call"),
            { Caller: { } caller } => (Notify.RingingLine(caller), $"Group call · {r.Name}"),
            _ => (r.Name, GroupCall)
        };

    /// <summary>What goes with a missed call in a notice's last line.</summary>
    public static string MissedLine(Ring r) =>
        r switch { { Group: false } => Notify.MissedCallLine(r.Name), { Caller: { } caller } => $"Missed group call from {caller}", _ => $"Missed group call in {r.Name}" };
}
