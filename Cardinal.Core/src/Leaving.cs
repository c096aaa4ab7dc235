namespace Cardinal.Core;

public sealed record RelayedFor(string A, Id AId, string B, Id BId);

public sealed record LeaveAsk(
    Id Group,
    string Name,
    IReadOnlyList<string> Admins,
    bool ChooseAdmin,
    IReadOnlyList<RelayedFor> RelayedFor)
{
    /// <summary>
    /// An empty group or name in the reply falls back to the caller's, and empty admin names are
    /// dropped.
    /// </summary>
    public static LeaveAsk From(Typed.Records.GroupLeavingReply r, Id group, string name) => new(
        r.Group.Length > 0 ? new Id(r.Group) : group,
        r.Name.Length > 0 ? r.Name : name,
        r.Admins.Where(a => a.Length > 0).ToList(),
        r.ChooseAdmin,
        r.RelayedFor.Select(p => new RelayedFor(p.A, new Id(p.AId), p.B, new Id(p.BId))).ToList());
    /// <summary>
    /// With no admin to choose and no pairs, First gives Confirm.
    /// </summary>
    public static LeaveAsk Plain(Id group, string name) => new(group, name, Array.Empty<string>(), false, Array.Empty<RelayedFor>());
    /// <summary>
    /// Decides whether a Warn step follows in First and AfterChoosing.
    /// </summary>
    public bool Warns => RelayedFor.Count > 0;
    /// <summary>
    /// A record's own equality would compare the lists by reference; this compares their contents,
    /// in order.
    /// </summary>
    public bool Equals(LeaveAsk o) => o != null && Group == o.Group && Name == o.Name
        && Admins.SequenceEqual(o.Admins) && ChooseAdmin == o.ChooseAdmin
        && RelayedFor.SequenceEqual(o.RelayedFor);
    /// <summary>
    /// Admins and the RelayedFor contents are left out, but equal asks still hash alike, since
    /// equal lists have equal counts.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(Group, Name, ChooseAdmin, RelayedFor.Count);
}

public sealed record Rejoin(Id Group, string Name, long Members)
{
    public static Rejoin From(Typed.Records.Rejoin r) => new(new Id(r.Group), r.Name, r.Members);
    public string Line => Words.People((int)Members);
    public string RejoinName => "Rejoin " + Name;
}

/// <summary>
/// The wording of leaving a group. Every word of it lives here, where any host can test it; an
/// upper app only renders it.
/// </summary>
public static class Leaving
{
    public const string GroupsYouLeft = "Groups you left";
    public const string RejoinButton = "Rejoin";

    public const string LeaveAnyway = "Leave anyway";
    public const string Continue = "Continue";

    public static string WhoLooksAfter(string group) => "Who looks after " + group + "?";
    public static string WhoLooksAfterWhy(string group) =>
        "You own " + group + ". Once you leave, nobody in it can add anyone, you included. "
        + "Whoever you choose becomes its admin.";

    public static string Plain(string group) =>
        "Leave " + group + "? The others will see that you left, and you will no longer get its messages.";

    public static string Warning(IReadOnlyList<RelayedFor> pairs, string group)
    {
        // With no pairs there is no warning, and the text is empty.
        if (pairs.Count == 0) return "";
        // Two pairs give "X and Y, and between Z and W".
        var betweenWhom = string.Join(", and between ", pairs.Select(p => p.A + " and " + p.B));
        var they = pairs.Count == 1 ? "neither has" : "none of them has";
        var who = pairs.Count == 1 ? "They may not reach each other" : "Some may not reach each other";
        return $"Your devices have been passing messages between {betweenWhom}, and {they} shared an always-on device "
             + $"with {group}. {who} once you leave.";
    }

    /// <summary>
    /// Who looks after a group now, once ownership has been handed over. Said after the leaving:
    /// by then the group already has them for its admin.
    /// </summary>
    public static string LookAfterItNow(IReadOnlyList<string> admins) =>
        admins.Count == 0 ? "" : Guardians.AndList(admins) + " " + (admins.Count == 1 ? "looks" : "look") + " after it now";

    /// <summary>
    /// Who may look after a group when its owner leaves: the ones still in it, other than you.
    /// </summary>
    public static IReadOnlyList<Member> MayLookAfter(IEnumerable<Member> members) =>
        members.Where(m => !m.You && !m.Left && !m.TakenOut).ToList();

    /// <summary>
    /// The first of the asks to put to someone leaving a group: choosing who looks after it, where
    /// one is to be chosen; otherwise the warning, where there is one; otherwise a plain confirmation.
    /// </summary>
    public static LeaveStep First(LeaveAsk ask) =>
        !ask.ChooseAdmin ? (ask.Warns ? LeaveStep.Warn : LeaveStep.Confirm) : LeaveStep.Choose;

    /// <summary>
    /// What remains after the member has chosen who looks after the group: the warning, where the
    /// group has one; nothing, where it does not.
    /// </summary>
    public static LeaveStep AfterChoosing(LeaveAsk ask) => ask.Warns ? LeaveStep.Warn : LeaveStep.None;


    /// <summary>
    /// How one other member is reached, said in words. Empty for yourself, for a member already
    /// gone, and where how they are reached is not known.
    /// </summary>
    public static string ReachWords(Member m)
    {
        // An unknown Reach, or an unlisted one through the default arm, yields an empty string.
        if (m.You || m.Left || m.TakenOut || m.Reach == null) return "";
        string how = m.Reach switch
        {
            "contact" => "Reached directly",
            "host" => "Reached through their always-on device",
            "through" => "Reached through " + (string.IsNullOrEmpty(m.Through) ? "someone in the group" : m.Through),
            "none" => "Can't be reached: nobody in the group connects you",
            _ => "",
        };
        // Only an explicit false adds this; null means not known. "none" already says there is no
        // connection either way.
        return how.Length > 0 && m.ReachesYou == false && m.Reach != "none"
            ? how + "; they can't reach you"
            : how;
    }

    /// <summary>
    /// The lines said of the members whom nobody in the group connects with you, either way.
    /// Empty where everyone can still reach everyone.
    /// </summary>
    public static IReadOnlyList<string> NoRoute(IEnumerable<Member> members, string group) =>
        members.Where(m => !m.You && !m.Left && !m.TakenOut)
            .Select(m => m.Reach == "none"
                ? $"You can't reach {m.Name} right now: nobody in {group} connects you."
                : m.ReachesYou == false && m.Reach != "none"
                    ? $"{m.Name} can't reach you right now: nobody in {group} connects you."
                    : "")
            .Where(l => l.Length > 0).ToList();
}
