namespace Cardinal.Core;

/// <summary>
/// A change to a group, read from the typed wire record or from a kept change, in a form a pane
/// can show.
/// </summary>
public sealed record GroupChange {
    public GroupChange(
        System.Collections.Generic.IReadOnlyList<string> TakenOut,
        System.Collections.Generic.IReadOnlyList<(string Name, string From, string To)> Roles,
        string By = null, System.Nullable<long> At = null, System.Nullable<Id> Group = null,
        string Device = null, System.Nullable<Id> To = null)
    { this.TakenOut = TakenOut; this.Roles = Roles; this.By = By;
        this.At = At; this.Group = Group; this.Device = Device; this.To = To; }

    /// <summary>Who was taken out of the group.</summary>
    public System.Collections.Generic.IReadOnlyList<string> TakenOut { get; init; }

    /// <summary>Who now is whom, as (Name, From, To).</summary>
    public System.Collections.Generic.IReadOnlyList<(string Name, string From, string To)> Roles {
        get; init;
    }

    /// <summary>Who made this change, or nothing when it is not known.</summary>
    public string By { get; init; }

    /// <summary>When it was made, or nothing when it is not known.</summary>
    public System.Nullable<long> At { get; init; }

    /// <summary>The group this changed, or nothing when it changed none.</summary>
    public System.Nullable<Id> Group { get; init; }

    /// <summary>The device this changed, or nothing when it changed none.</summary>
    public string Device { get; init; }

    /// <summary>Who the device was moved to, or nothing when it was not moved.</summary>
    public System.Nullable<Id> To { get; init; }

    public static GroupChange From(Cardinal.Core.Typed.Records.GroupChange c) {
        // A missing typed record gives no change rather than throwing.
        if (c is null) return null;
        // Empty names are dropped so the summary never lists a blank.
        var taken = c.TakenOut.Where(t => t.Length > 0).ToList();
        var roles = c.Roles.Select(r => (r.Name, r.From, r.To)).ToList();
        // An empty device name counts as no device.
        return new GroupChange(taken, roles, c.By, c.At, Id.Of(c.Group),
            c.Device is { Length: > 0 } d ? d : null, Id.Of(c.To));
    }

    public static GroupChange From(Cardinal.Core.Typed.Records.KeptChange k) {
        // Same cleaning as the typed path, but Group and To are always set here.
        var taken = k.TakenOut.Where(t => t.Length > 0).ToList();
        var roles = k.Roles.Select(r => (r.Name, r.From, r.To)).ToList();
        return new GroupChange(taken, roles, k.By, k.At, new Id(k.Group),
            k.Device is { Length: > 0 } d ? d : null, new Id(k.To));
    }

    /// <summary>What was changed, in one line a person reads.</summary>
    public string What {
        get {
            var parts = new System.Collections.Generic.List<string>();
            // "was" for exactly one name, "were" for two or more.
            if (TakenOut.Count > 0)
                parts.Add(Guardians.AndList(TakenOut) + " " + (TakenOut.Count == 1 ? "was" : "were")
                    + " taken out");
            // An entry named "You" reads in the second person.
            parts.AddRange(Roles.Select(r => r.Name == "You"
                ? "you are now " + Succession.ARole(r.To)
                : r.Name + " is now " + Succession.ARole(r.To)));
            return Guardians.AndList(parts);
        }
    }

    /// <summary>
    /// Lists compare element by element; To takes part here though the hash leaves it out, which
    /// keeps equal values hashing alike.
    /// </summary>
    public bool Equals(GroupChange? o) => o != null
        && System.Linq.Enumerable.SequenceEqual(TakenOut, o.TakenOut)
        && System.Linq.Enumerable.SequenceEqual(Roles, o.Roles)
        && By == o.By && At == o.At && Group == o.Group && Device == o.Device && To == o.To;

    public override int GetHashCode() =>
        System.HashCode.Combine(TakenOut.Count, Roles.Count, By, At, Group, Device);
}
