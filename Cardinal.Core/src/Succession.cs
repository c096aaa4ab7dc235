using System;
using System.Collections.Generic;
using System.Linq;

namespace Cardinal.Core;

/// <summary>
/// How the down side of succession presents: a group can end, or an admin can take people out. These are the words and the rules,
/// not the screens, so they are the same everywhere they appear and can be tested without one.
/// </summary>
public static class Succession
{
    /// <summary>Send again is the name of sending what was not carried across, on every platform.</summary>
    public const string PostAgain = "Send again";

    /// <summary>The heading shown where a group needs a newer version to follow it.</summary>
    public const string NeedsUpdateHeader = "Update Cardinal to follow it";

    /// <summary>Take out is what an owner or an admin does to a member, and what it is left as when it has happened.</summary>
    public const string TakeOut = "Take out";

    /// <summary>Change is what an owner or an admin does to a member's role, and what a change of their role is left as.</summary>
    public const string Change = "Change";

    /// <summary>What giving someone a lower role does to the group.</summary>
    public const string LowerRoleSays =
        "A lower role moves the group on, as taking someone out does: everyone's devices follow by themselves, and the group "
        + "carries on as it was.";

    /// <summary>Whether a group has <em>ended</em>, as opposed to moved on: what its message says when <see cref="Group.Ended"/> is set.</summary>
    public static bool NeedsUpdate(string? ended) =>
        ended?.Trim().StartsWith("Update to ", StringComparison.Ordinal) ?? false;

    /// <summary>What a role is called; anything that is not one of these is a member.</summary>
    public static string RoleName(string? role) =>
        role switch
        {
            "owner" => "Owner",
            "admin" => "Admin",
            "reader" => "Reader",
            "taken out" => "Taken out",
            _ => "Member",
        };

    /// <summary>"a Member", written the way the other lines write it.</summary>
    public static string ARole(string? role) =>
        role switch
        {
            "admin" => "an admin",
            "owner" => "the owner",
            _ => $"a {RoleName(role).ToLowerInvariant()}",
        };

    /// <summary>The order roles are offered in, with what each is called and what it allows.</summary>
    public static readonly (string Role, string Name, string Says)[] Roles =
    [
        ("reader", "Reader", "Can read, and cannot write"),
        ("member", "Member", "Can read and write"),
        ("admin", "Admin", "Can also add people and rename the group"),
    ];

    /// <summary>
    /// Any role that is not named here ranks as a member, the same fallback RoleName uses.
    /// </summary>
    private static int Rank(string? r) => r switch
    {
        "owner" => 3,
        "admin" => 2,
        "reader" => 0,
        _ => 1,
    };

    /// <summary>
    /// What someone of this role may set another to be, the way the role dialog offers them. An admin may not make anyone an
    /// owner, and no one's role is changed once they are the owner or taken out.
    /// </summary>
    public static List<string> RolesOffered(string? mine, string? theirs)
    {
        if (theirs is "owner" or "taken out")
        {
            return new List<string>();
        }
        // An admin is offered only roles ranked above the member's current one, so an admin can
        // raise a role and never lower one. "owner" is never offered, because Roles does not hold
        // it.
        var offered = mine switch
        {
            "owner" => Roles.Select(r => r.Role).ToList(),
            "admin" => Roles.Select(r => r.Role).Where(r => Rank(r) > Rank(theirs)).ToList(),
            _ => new List<string>(),
        };
        // Nothing is offered when the only choice is the role they already have. All is also true
        // of an empty list. So an owner gets all three roles, and an admin looking at a member
        // gets only "admin".
        return offered.All(r => r == theirs) ? new List<string>() : offered;
    }

    /// <summary>
    /// Whether taking someone out is offered for them.
    /// An owner may take out anyone but another owner, and no one once the group is gone or they already are.
    /// </summary>
    public static bool MayTakeOut(string? mine, string? theirs, bool them) =>
        mine == "owner" && theirs is not ("owner" or "taken out") && !them;

    /// <summary>The title of the dialog that asks this.</summary>
    public static string TakeOutTitle(string who, string group) => $"Take {who} out of {group}?";

    /// <summary>What to know before doing it.</summary>
    public static string TakeOutSays(string who, string group) =>
        $"{group} carries on without {who}, for everyone else. {who} keeps what they already have from it, and will "
        + $"not see anything new. They are told the group ended for them. {CallGroups.ReplacesLine(group)}";

    /// <summary>The line after this has been done, the same words from every device.</summary>
    public static string TakenOutLine(string who, string group) => $"{who} is out of {group}. It carries on without them.";

    public static string RoleTitle(string who, string group) => $"{who}'s role in {group}";

    /// <summary>The question the picker of roles is asked by, when it is not shown where they are tapped.</summary>
    public static string RoleAsks(string who, string group) => $"What may {who} do in {group}?";

    /// <summary>
    /// ARole writes "an admin" and "the owner", so the line reads "X is now a reader in Team."
    /// </summary>
    public static string RoleChangedLine(string who, string role, string group) => $"{who} is now {ARole(role)} in {group}.";

    public static string ReaderLine(string group) => $"You can read {group}, and not write in it.";

    /// <summary>Who of these is no longer a member.</summary>
    public static string TakenOutOf(IReadOnlyList<string> names) => "Taken out: " + string.Join(", ", names);

    /// <summary>"1 thing", or how many there are.</summary>
    private static string Things(long n) => n == 1 ? "1 thing" : $"{n} things";

    public static string MovedLine(Group g)
    {
        if (g.Moved is { } m)
        {
            var byYou = m.By is null or "You";
            var whose = byYou ? "you" : m.By;
            var when = m.At is { } at ? $"On {Words.Moment(at):d MMMM}, " : "";
            // Capitalises whichever word comes first: "On" when there is a date, otherwise the
            // name or "you".
            var said = char.ToUpperInvariant($"{when}{whose} moved {g.Name} on"[0]) + $"{when}{whose} moved {g.Name} on".Substring(1);
            return m.What.Length > 0 ? $"{said}: {m.What}. It carries on here with what it had." : $"{said}. It carries on here with what it had.";
        }

        // This is said when there is a Was but no Moved record, so nothing is known of who made
        // the move or when.
        return $"{g.Name} moved on: its owner took someone out of it, or changed what someone may do there. It carries on here with what it had.";
    }

    /// <summary>
    /// What is asked before a change made on another of your devices is kept: who is in a group is not something one of your devices
    /// gets to decide for the rest.
    /// </summary>
    public static string ConfirmLine(Group g)
    {
        return string.Join(" ", g.ToConfirm.Select(m => MoveSaid(g.Name, m))) + " OK?";
    }

    private static string MoveSaid(string group, GroupChange m)
    {
        var mine = m.Device is { } d ? "your " + d : "another of your devices";
        // By that is null or "You" means it was done from one of your own devices. Anyone else is
        // named along with the device.
        var by = m.By is null or "You" ? mine : m.By + ", on " + mine + ",";
        var who = char.ToUpperInvariant(by[0]) + by.Substring(1);
        var said = new List<string>();
        if (m.TakenOut.Count > 0)
        {
            said.Add("removed " + Guardians.AndList(m.TakenOut) + " from " + group);
        }
        foreach (var (of, name, chose) in m.Roles)
        {
            var whose = of == "You" ? "you" : of;
            // The group is named only in the first clause, so " in group" is added only when no
            // removal came before.
            said.Add($"made {whose} {ARole(chose)}{(said.Count == 0 ? " in " + group : "")}");
        }
        // When there are neither removals nor role changes, the change is only said to have moved
        // the group on.
        return who + " " + (said.Count > 0 ? Guardians.AndList(said) : "moved " + group + " on") + ".";
    }

    /// <summary>Whether this asks before carrying on changes made on another device.</summary>
    public static bool AsksToConfirm(Group g) => g.Open && g.ToConfirm.Count > 0;

    /// <summary>Whether the line that it moved on should be said in a place, rather than left where this is remembered until it is.</summary>
    public static bool ShowsMoved(Group g) => g.Open && (g.Moved is not null || (g.Was is not null && !g.SaysMoved));

    /// <summary>The words shown where a group has ended, so that it can be told apart from an empty one with nothing in it yet.</summary>
    public static string EndedLine(Group g)
    {
        // Trailing full stops are dropped because each sentence adds its own. Ended must not be
        // null; Notes only calls this when it is set.
        var says = g.Ended.Trim().TrimEnd('.');
        return NeedsUpdate(says)
            ? $"{says}. Until then, what was written here stays, to read, and nothing new can be written here."
            : $"{g.Name} has ended: {says}. What was written here until then stays, to read. Nothing new can be written here.";
    }

    /// <summary>The line about what could not be sent after the header moved on.</summary>
    public static string HeldBackLine(Group g)
    {
        var was = g.HeldBack == 1 ? "was" : "were";
        var those = g.HeldBack == 1 ? "it" : "them";
        return
            $"{Things(g.HeldBack)} you wrote {was} not carried into {g.Name}. Send {those} again, and everyone in it "
            + $"will see {those}.";
    }

    public static string NotPostedLine(Group g)
    {
        var was = g.NotPosted == 1 ? "was" : "were";
        var that = g.NotPosted == 1 ? "it" : "them";
        return
            $"{Things(g.NotPosted)} you wrote {was} not carried into {g.Name}, and your role there no longer lets "
            + $"you send {that} again.";
    }

    public static List<string> DidNotStandLines(Group g)
    {
        // Lines for each change take the place of the counted line, and DidNotStand is then not
        // read.
        if (g.DidNotStandChanges.Count > 0)
        {
            return g.DidNotStandChanges.Select(c => c.What.Length > 0
                    ? $"A change you made to who is in {g.Name} did not take ({c.What}): another change was made at the "
                    + $"same time, and that one stands. Look at who is in it now, and make it again if you still want to."
                    : $"A change you made to who is in {g.Name} did not take: another change was made at the same time, and that one stands. Look at who is in it now, and make it again if you still want to.")
                .ToList();
        }
        var n = g.DidNotStand.Count;
        if (n == 0) return [];
        var changes = n == 1 ? "A change you made" : $"{n} changes you made";
        var them = n == 1 ? "it" : "them";
        return
        [
            $"{changes} to who is in {g.Name} did not take: another change was made at the same time, and that one "
            + $"stands. Look at who is in it now, and make {them} again if you still want to."
        ];
    }

    /// <summary>
    /// Everything worth saying about a group, in the order it should be said in, with the one thing that can be done about each of them. Every
    /// platform shows these the same way: the words, what their button does, and that there is a button at all. Whether the button does it is down to
    /// the platform.
    /// </summary>
    public static List<GroupNote> Notes(Group g, string? myRole)
    {
        var notes = new List<GroupNote>();
        // Notes are ordered as follows: ended, then either confirm or moved (never both), then
        // changes that did not take, then held-back messages. The last two groups need the group
        // to be open.
        if (g.Ended is not null)
        {
            notes.Add(new GroupNote(EndedLine(g)));
        }
        if (AsksToConfirm(g))
        {
            // Only changes that carry a group are kept. MovesTo is all or nothing: it is filled
            // only when every kept change has a non-empty To, so when it is not empty it lines up
            // with Moves index by index.
            var moves = g.ToConfirm.Where(m => m.Group.HasValue).ToList();
            notes.Add(new GroupNote(ConfirmLine(g), NoteAct.Confirm)
            {
                Moves = moves.Select(m => m.Group!.Value).ToList(),
                MovesTo = moves.All(m => m.To is { Length: > 0 }) ? moves.Select(m => m.To!.Value).ToList() : [],
            });
        }
        else if (ShowsMoved(g))
        {
            // The line with no record speaks of "its owner" in the third person, so the owner is
            // not shown it. Without a Moved record there is nothing to acknowledge, so it gets no
            // button.
            if (g.Moved is not null || myRole != "owner")
            {
                notes.Add(new GroupNote(MovedLine(g), g.Moved is not null ? NoteAct.Seen : NoteAct.None));
            }
        }
        notes.AddRange(DidNotStandLines(g).Select(l => new GroupNote(l)));
        if (g.NotPosted > 0 && g.Open)
        {
            notes.Add(new GroupNote(NotPostedLine(g)));
        }
        if (g.HeldBack > 0 && g.Open)
        {
            notes.Add(new GroupNote(HeldBackLine(g), NoteAct.PostAgain));
        }
        return notes;
    }

    /// <summary>What this group has moved on to, so that something written in it is still carried into it.</summary>
    public static Id? MovedTo(IEnumerable<Group> groups, Id id)
    {
        var all = groups.ToList();
        // A group that still exists has not moved, so this gives null. Only one step is followed:
        // the first group whose Was is this id.
        return all.Any(g => g.Id == id) ? null : all.FirstOrDefault(g => g.Was == id)?.Id;
    }
}

/// <summary>One thing worth saying about a group, and how, as <see cref="Succession.Notes"/> gives it.</summary>
public sealed record GroupNote(string Words, NoteAct Act = NoteAct.None)
{
    /// <summary>
    /// Set only on the Confirm note. These are the groups whose changes are being confirmed.
    /// </summary>
    public IReadOnlyList<Id> Moves { get; init; } = [];

    public IReadOnlyList<Id> MovesTo { get; init; } = [];

    /// <summary>Whether there is anything to do about this, rather than only something to read.</summary>
    public bool HasButton => Act != NoteAct.None;

    /// <summary>What that button says, or "" where there is no button.</summary>
    public string Button => Act switch
    {
        NoteAct.PostAgain => Succession.PostAgain,
        NoteAct.Seen or NoteAct.Confirm => "OK",
        _ => "",
    };

    /// <summary>What the button is called where it is named, rather than taken as it comes.</summary>
    public string ButtonName => Act switch
    {
        NoteAct.Seen => "OK, seen that it moved on",
        NoteAct.Confirm => "OK, keep how your device moved it on",
        _ => Button,
    };

    /// <summary>
    /// Lists compare by reference in a record's own equality, so this compares Moves and MovesTo by
    /// content. Two notes with the same words, act and moves are then equal even when their lists
    /// are different instances.
    /// </summary>
    public bool Equals(GroupNote? o) =>
        o is not null && Words == o.Words && Act == o.Act && Moves.SequenceEqual(o.Moves) && MovesTo.SequenceEqual(o.MovesTo);

    /// <summary>
    /// This hashes Moves.Count and not the ids themselves. That still holds to Equals, because
    /// equal notes always have lists of equal length.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(Words, Act, Moves.Count);

    public override string ToString() => Words;
}
