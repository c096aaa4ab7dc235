using static Cardinal.Core.Typed.Asks;
using static Cardinal.Core.Typed.Records;

namespace Cardinal.Core;

/// <summary>
/// One thing a program offers to be picked when it asks to use one of your things: its name and which thing it is.
/// </summary>
public sealed record AppSpace(string Name, Id Space)
{
    /// <summary>
    /// Anything that shows this record through ToString, such as a pick list, shows only its name
    /// and never the Space id.
    /// </summary>
    public override string ToString() => Name;
}

/// <summary>
/// One question a program has asked - to use one of your things (space), to start a new one (new-space) or to
/// share something (share) - with what it offers, and in words everything the dialog shows.
/// </summary>
public sealed record AppQuestion(long Id, string Name, string Program, string Asks, string What, string Role, IReadOnlyList<AppSpace> Spaces)
{
    /// <summary>Built from the question as it arrives, with a name for an unnamed program or thing.</summary>
    public static AppQuestion From(Typed.Records.AppQuestion q) => new(
        q.Id,
        string.IsNullOrWhiteSpace(q.Name) ? "A program" : q.Name.Trim(),
        q.Program,
        q.Asks,
        q.What.Trim(),
        q.Role,
        (q.Spaces ?? []).Select(s => new AppSpace(string.IsNullOrWhiteSpace(s.Name) ? "(unnamed)" : s.Name, new Id(s.Space))).ToList());

    /// <inheritdoc cref="System.Object.Equals(object?)"/>
    public bool Equals(AppQuestion? o) =>
        o is not null && Id == o.Id && Name == o.Name && Program == o.Program && Asks == o.Asks && What == o.What && Role == o.Role
        && Spaces.SequenceEqual(o.Spaces);

    /// <summary>
    /// Spaces is hashed by its count rather than by the list itself. A list's own hash follows its
    /// reference, so two equal questions holding separate but equal lists would otherwise hash
    /// apart. Every field used here is also compared in Equals, so equal questions always share a
    /// hash.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(Id, Asks, What, Spaces.Count);

    /// <summary>What it asks to use is one of the user's things, and which one is theirs to pick.</summary>
    public bool AsksSpace => Asks == "space";

    /// <summary>What it asks is to share something with someone.</summary>
    public bool AsksShare => Asks == "share";

    /// <summary>The heading: "X asks ..." - the message tells the user what the program wants.</summary>
    public string Title => Asks switch
    {
        "space" => $"{Name} asks to use one of your things",
        "new-space" => $"{Name} asks to start something new",
        "share" => $"{Name} asks to share",
        _ => $"{Name} asks",
    };

    /// <summary>The attribution under the heading - which program is asking.</summary>
    public string AskedBy => "Asked by " + Program;

    /// <summary>The button is the answer - never "Yes"/"No".</summary>
    public string Yes => AsksShare ? Simplified.Share : Simplified.Allow;

    /// <summary>
    /// The one thing a yes sends: what was picked when it is one of those offered, else the one thing there is, else none.
    /// </summary>
    public Id? Picked(Id? picked) => picked is { } p && Spaces.Any(s => s.Space == p) ? p : Spaces.Count == 1 ? Spaces[0].Space : null;

    /// <summary>May Allow be said at all right now - a share takes someone to send it to, a space takes one offered thing.</summary>
    public bool CanSayYes(Id? space, int people) => Asks switch
    {
        "space" => Picked(space) is not null,
        "share" => people > 0,
        _ => true,
    };

    /// <summary>Where <see cref="Role"/> is in <see cref="Simplified.Roles"/> - 0 when it is not there.</summary>
    public int RoleAt => Math.Max(0, Array.FindIndex(Simplified.Roles, r => r.Role == Role));

    /// <summary>
    /// The answer in the declared wire layout: the people and the role only for a share that was allowed, the picked
    /// thing only for a space that was allowed.
    /// </summary>
    public AppAnswer Answer(bool yes, Id? space = null, IReadOnlyList<Id>? people = null, string? role = null) => new(
        Id,
        yes,
        yes && AsksShare ? (people ?? []).Select(p => p.Ref).ToArray() : null,
        yes && AsksShare ? role : null,
        yes && AsksSpace && Picked(space) is { } s ? s.Ref : null);
}
