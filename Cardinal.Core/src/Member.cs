namespace Cardinal.Core;

/// <summary>
/// Removable, Meetable, Left and TakenOut default to false when not passed.
/// </summary>
public sealed record Member(string Name, string? Shown, Id Id, bool You, bool Contact, string Role, bool Introduce,
    bool Removable = false, bool Meetable = false, bool Left = false,
    bool TakenOut = false)
{
    /// <summary>
    /// From never sets this, so it stays false unless an initializer sets it.
    /// </summary>
    public bool CanTakeOut { get; init; }
    public IReadOnlyList<string> RolesOffered { get; init; } = [];
    /// <summary>
    /// A role can be changed only when at least one role is offered; an empty list turns it off.
    /// </summary>
    public bool CanChangeRole => RolesOffered.Count > 0;
    public bool CanMakeAdmin { get; init; }
    public string MakeAdminName => $"Make {Name} an admin";

    /// <summary>How it reaches from here; null when none was sent.</summary>
    public string? Reach { get; init; }

    /// <summary>What they are reached through; null when none was sent.</summary>
    public string? Through { get; init; }

    /// <summary>Whether they reach you, when that is known.</summary>
    public bool? ReachesYou { get; init; }

    /// <summary>The sentence saying how a person reaches someone from here — see
    /// <see cref="Leaving.ReachWords"/>.</summary>
    public string ReachLine => Leaving.ReachWords(this);

    /// <summary>The role's name as the UI presents it.</summary>
    public string RoleLabel => Role switch { "owner" => "Owner", "admin" => "Admin", "reader" => "Reader", _ => "" };
    public string TakeOutName => $"Take {Name} out of the group";
    public string ChangeRoleName => $"Change the role of {Name}";

    /// <summary>
    /// For example, role "admin" gives "Name, Admin". An unknown role has an empty label, so the
    /// result is just the name.
    /// </summary>
    public override string ToString() => RoleLabel.Length > 0 ? $"{Name}, {RoleLabel}" : Name;

    /// <summary>
    /// Every positional and init member takes part. RolesOffered is compared by content, so equal
    /// rows built from separate lists still match.
    /// </summary>
    public bool Equals(Member? o) =>
        o is not null
        && Name == o.Name
        && Shown == o.Shown
        && Id == o.Id
        && You == o.You
        && Contact == o.Contact
        && Role == o.Role
        && Introduce == o.Introduce
        && Removable == o.Removable
        && Meetable == o.Meetable
        && Left == o.Left
        && TakenOut == o.TakenOut
        && CanTakeOut == o.CanTakeOut
        && RolesOffered.SequenceEqual(o.RolesOffered)
        && CanMakeAdmin == o.CanMakeAdmin
        && Reach == o.Reach
        && Through == o.Through
        && ReachesYou == o.ReachesYou;

    /// <summary>
    /// These fields are a subset of those Equals compares, so equal rows always hash alike.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(Name, Id, Role, CanTakeOut, Reach);

    /// <summary>Whoever the row is labelled — a contact's own name, otherwise the shown name, falling back to the name.</summary>
    public string Called => (Contact ? Name : Shown) ?? Name;

    /// <summary>Builds the row from the typed record headquarters sends.</summary>
    public static Member From(Typed.Records.Member m) => new(m.Name, m.Shown, new(m.Id), m.You, m.Contact, m.Role, m.Introduce)
    {
        Left = m.Left,
        TakenOut = m.TakenOut ?? false,
        Reach = m.Reach is { Length: > 0 } r ? r : null,
        Through = m.Through is { Length: > 0 } t ? t : null,
        ReachesYou = m.ReachesYou
    };
}
