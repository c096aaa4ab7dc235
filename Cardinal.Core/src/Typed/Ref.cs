/*
 * Defines three closed value families: references, message kinds and scalars. Each base has a
 * private constructor, so only its nested sealed classes can derive from it. Every case compares
 * by content: strings ordinally, byte arrays element by element, and numbers by value. Its hash
 * agrees with that equality. Text prints through Show.Text, byte arrays as lowercase hex in h'...'
 * form, and numbers in the invariant culture.
 */
using System.Globalization;

namespace Cardinal.Core.Typed;

// Ref: a text reference, an id's bytes, or text that is not hex
// together with where it was found.
public abstract class Ref
{
    /// <summary>
    /// Only text and byte references have factories; a NotHex is built through its own constructor.
    /// </summary>
    public static Ref Of(string typed) => new Typed(typed);

    public static Ref Of(byte[] id) => new Id(id);
    private Ref() { }

    public sealed class Typed(string text) : Ref
    {
        public string Text { get; } = text;
        public override bool Equals(object? obj) => obj is Typed t
            && t.Text == Text;
        public override int GetHashCode() => Text.GetHashCode(
            StringComparison.Ordinal);
        public override string ToString() => Show.Text(Text);
    }
    public sealed class Id(byte[] bytes) : Ref
    {
        public byte[] Bytes { get; } = bytes;
        public override bool Equals(object? obj) => obj is Id i
            && i.Bytes.AsSpan().SequenceEqual(Bytes);
        /// <summary>
        /// Hashing by length keeps equal contents in the same bucket, while any two ids of the same
        /// length also share a hash.
        /// </summary>
        public override int GetHashCode() => Bytes.Length;
        /// <summary>
        /// Bytes {0x0A, 0xFF} print as h'0aff'.
        /// </summary>
        public override string ToString() =>
            "h'" + Convert.ToHexStringLower(Bytes) + "'";
    }
    public sealed class NotHex(string held, string at) : Ref
    {
        // The text as held; At names where it was found.
        public string Held { get; } = held;
        public string At { get; } = at;
        /// <summary>
        /// Equality needs both Held and At to match, but the hash and ToString use Held alone, so
        /// two unequal values can print alike.
        /// </summary>
        public override bool Equals(object? obj) => obj is NotHex h
            && h.Held == Held && h.At == At;
        public override int GetHashCode() => Held.GetHashCode(
            StringComparison.Ordinal);
        public override string ToString() => Show.Text(Held);
    }
}

// Kind: a message kind by number or by name.
public abstract class Kind
{
    private Kind() { }
    public sealed class Number(long n) : Kind
    {
        public long N { get; } = n;
        public override bool Equals(object? obj) => obj is Number x
            && x.N == N;
        public override int GetHashCode() => N.GetHashCode();
        public override string ToString() => N.ToString(
            CultureInfo.InvariantCulture);
    }
    /// <summary>
    /// Named compares, hashes and prints exactly like Ref.Id, but a Named and an Id are never equal
    /// to each other.
    /// </summary>
    public sealed class Named(byte[] bytes) : Kind
    {
        public byte[] Bytes { get; } = bytes;
        public override bool Equals(object? obj) => obj is Named n
            && n.Bytes.AsSpan().SequenceEqual(Bytes);
        public override int GetHashCode() => Bytes.Length;
        public override string ToString() =>
            "h'" + Convert.ToHexStringLower(Bytes) + "'";
    }
}

// Scalar: one Value per declared type, below.
public abstract class Scalar
{
    private Scalar() { }
    public sealed class Int(long n) : Scalar
    {
        public long N { get; } = n;
        public override bool Equals(object? obj) => obj is Int i && i.N == N;
        public override int GetHashCode() => N.GetHashCode();
        public override string ToString() => N.ToString(
            CultureInfo.InvariantCulture);
    }
    public sealed class Text(string text) : Scalar
    {
        public string S { get; } = text;
        public override bool Equals(object? obj) => obj is Text t && t.S == S;
        public override int GetHashCode() => S.GetHashCode(
            StringComparison.Ordinal);
        public override string ToString() => Show.Text(S);
    }
}
