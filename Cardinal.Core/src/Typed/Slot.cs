namespace Cardinal.Core.Typed;

// One field's value: a number's N is its value; every other value's
// N is 0 and its O the value itself. Has reads O alone.
internal readonly struct Slot
{
    /// <summary>
    /// A sentinel for O, so a number slot reads as present even when N is 0. A default slot has O
    /// null and counts as absent.
    /// </summary>
    private static readonly object Number = new();

    internal readonly long N;
    internal readonly object O;

    private Slot(long n, object o) { N = n; O = o; }

    internal bool Has => O is not null;
    internal long? OptN => O is null ? null : N;
    /// <summary>
    /// Reads N alone: an absent slot reads as false.
    /// </summary>
    internal bool Bool => N != 0;
    internal bool? OptBool => O is null ? null : N != 0;

    internal static Slot Of(long n) => new(n, Number);
    internal static Slot Of(long? n) => n is { } v ? new(v, Number) : default;
    internal static Slot Of(bool b) => new(b ? 1 : 0, Number);
    internal static Slot Of(bool? b) => b is { } v ? Of(v) : default;
    /// <summary>
    /// A null object gives the absent default slot, not a present one.
    /// </summary>
    internal static Slot Of(object? o) => o is null ? default : new(0, o);
}

// Reconstructs one record: v[i] is field i's slot, in the desc's order.
internal abstract class Maker
{
    internal abstract WireRecord Make(int id, Slot[] v);
}

internal sealed class DoneMaker : Maker
{
    internal static readonly DoneMaker One = new();
    internal override WireRecord Make(int id, Slot[] v) => Done.One;
}
