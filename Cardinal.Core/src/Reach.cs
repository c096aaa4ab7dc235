namespace Cardinal.Core;

/// <summary>What was tried and who was tried (whether the person answered), as far as what
/// someone agreed to share. The reach adapters turn the typed records headquarters sends into
/// that meaning.</summary>
public sealed record Reach(bool Shared, bool Ask, IReadOnlyList<string> Who,
                           IReadOnlyList<string> What, IReadOnlyList<string> Added,
                           bool Waiting = false, bool SaidNo = false,
                           IReadOnlyList<string>? NamedNow = null)
{
    /// <summary>Nothing found and nothing agreed — the shape of an item nothing reaches.</summary>
    public static readonly Reach Nothing = new(false, false, [], [], []);

    /// <summary>
    /// A null record maps to Nothing, so callers never have to handle a missing reach.
    /// </summary>
    public static Reach From(Typed.Records.GroupReach? r) => r is null
        ? Nothing
        : new(r.Shared, r.Ask, r.Who, r.What, r.Added, r.Waiting, r.SaidNo);

    /// <summary>
    /// Contact records carry no Ask, Who, What or Added, so those are always false or empty here.
    /// </summary>
    public static Reach From(Typed.Records.ContactReach r) =>
        new(r.Shared, false, [], [], [], r.Waiting, r.SaidNo, r.Named);

    /// <summary>
    /// A null NamedNow reads as empty, so equality treats null and empty as the same.
    /// </summary>
    public IReadOnlyList<string> Named => NamedNow ?? [];

    /// <summary>
    /// The lists are compared by content and in order, not by reference, so two records built from
    /// equal lists are equal.
    /// </summary>
    public bool Equals(Reach? other) =>
        other is not null
        && Shared == other.Shared
        && Ask == other.Ask
        && Who.SequenceEqual(other.Who)
        && What.SequenceEqual(other.What)
        && Added.SequenceEqual(other.Added)
        && Waiting == other.Waiting
        && SaidNo == other.SaidNo
        && Named.SequenceEqual(other.Named);

    /// <summary>
    /// This uses only the flags and list counts, so equal values always hash alike; lists of the
    /// same length but different contents share a hash.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(Shared, Ask, Who.Count, What.Count, Added.Count);
}
