using System.Buffers.Binary;
using Cardinal.Core.Typed;

namespace Cardinal.Core;

/// <summary>
/// An identifier held as its bytes: a transfer, a room, a device, a sent message.
/// Equality and ordering go by the bytes.
///
/// The string form is <see cref="Id.ToString"/>, lower-case hex.</summary>
public readonly struct Id : IEquatable<Id>, IComparable<Id>
{
    /// <summary>
    /// Null in a default Id. Every member treats null the same as no bytes.
    /// </summary>
    readonly byte[]? bytes;

    /// <summary>The bytes themselves, not a copy.</summary>
    public Id(byte[] bytes) => this.bytes = bytes;

    /// <summary>
    /// The default value, with null bytes. It equals an Id made from an empty array.
    /// </summary>
    public static readonly Id None;

    /// <summary>The bytes, <see cref="Array.Empty{T}"/> when none at all.</summary>
    public byte[] Bytes => bytes ?? [];

    /// <summary>The bytes without a copy.</summary>
    public ReadOnlySpan<byte> Span => bytes;

    public int Length => bytes?.Length ?? 0;

    /// <summary>
    /// An empty array counts as none, not only null.
    /// </summary>
    public bool IsNone => Length == 0;

    /// <summary>Lower-case hex, empty when there are no bytes.</summary>
    public string Hex => bytes is { Length: > 0 } b ? Convert.ToHexStringLower(b) : "";

    /// <summary>Hex. Reading it back is <see cref="FromHex"/> or <see cref="TryHex"/>.</summary>
    public override string ToString() => Hex;

    /// <summary>From hex. Empty is <see cref="None"/>.</summary>
    public static Id FromHex(string hex) =>
        hex.Length == 0 ? None : new Id(Convert.FromHexString(hex));

    /// <summary>From hex without throwing; false where the text is not hex.</summary>
    public static bool TryHex(string hex, out Id id)
    {
        // The out value is None on every false return.
        id = None;
        // Null and odd-length text are refused before parsing. Even-length text that is not hex is
        // refused by the caught FormatException.
        if (hex is null || hex.Length % 2 != 0) return false;
        try { id = FromHex(hex); return true; }
        catch (FormatException) { return false; }
    }

    /// <summary>Of the given bytes, or <c>null</c> when there are none.</summary>
    public static Id? Of(byte[]? bytes) =>
        bytes is null ? null : new Id(bytes);

    /// <summary>
    /// The first four bytes as a big-endian number, so the first byte is highest. Bytes 01 02 03 04
    /// 05 read as 0x01020304.
    /// </summary>
    public uint First4
    {
        get
        {
            Span<byte> four = stackalloc byte[4];
            // Copies only the bytes there are, so an Id shorter than four bytes does not throw.
            Span[..Math.Min(4, Length)].CopyTo(four);
            return BinaryPrimitives.ReadUInt32BigEndian(four);
        }
    }

    public bool Is(ReadOnlySpan<byte> other) => Span.SequenceEqual(other);

    /// <summary>
    /// Equality goes by content, so two Ids over different arrays holding the same bytes are equal.
    /// </summary>
    public bool Equals(Id other) => Span.SequenceEqual(other.Span);
    public override bool Equals(object? obj) => obj is Id id && Equals(id);
    /// <summary>
    /// Hashed from the bytes, so equal Ids always hash alike.
    /// </summary>
    public override int GetHashCode() { var h = new HashCode(); h.AddBytes(Span); return h.ToHashCode(); }

    // By the order the bytes come in.
    public int CompareTo(Id other) => Span.SequenceCompareTo(other.Span);

    public static bool operator ==(Id a, Id b) => a.Equals(b);
    public static bool operator !=(Id a, Id b) => !a.Equals(b);

    /// <summary>The same name in the typed addressing type, which describes what a name
    /// names rather than being one.</summary>
    public Ref Ref => Bytes is { Length: > 0 } bytes ? new Ref.Id(bytes) : new Ref.Typed("");
}
