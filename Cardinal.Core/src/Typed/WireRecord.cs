namespace Cardinal.Core.Typed;

// The base class for every wire record.
public abstract class WireRecord
{
    // The record's own desc.
    internal readonly Desc WireDesc;

    /// <summary>
    /// Only subclasses in this assembly can derive, and each fixes its desc here.
    /// </summary>
    private protected WireRecord(Desc desc) { WireDesc = desc; }

    // The record's slots, in the desc's field order.
    internal abstract void WireValues(Slot[] v);
    /// <summary>
    /// Each call allocates a fresh array, so Equals builds two per comparison.
    /// </summary>
    internal Slot[] Values() { var v = new Slot[WireDesc.Fields.Length]; WireValues(v); return v; }

    // The schema name: its Desc's Name.
    public string WireName => WireDesc.Name;

    // Equality, hashcode, ToString: the one definitions, from the
    // desc and the slots alone.
    public sealed override bool Equals(object? obj) =>
        obj is WireRecord r && r.WireDesc == WireDesc
            && Show.Same(WireDesc, Values(), r.Values());
    /// <summary>
    /// Every record of one desc hashes alike. This still agrees with Equals, which requires the
    /// same desc.
    /// </summary>
    public sealed override int GetHashCode() => HashCode.Combine(
        WireDesc.Name, WireDesc.Fields.Length);
    public sealed override string ToString() => Show.Record(this);
}
