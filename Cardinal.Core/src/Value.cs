using System.Globalization;
using System.Text;

namespace Cardinal.Core;

/// <summary>
/// A value that breaks the strict rules of the encoding, naming the
/// rule broken.
/// </summary>
public sealed class Malformed(string rule) : Exception(rule)
{
    /// <summary>
    /// The constructor hands the rule token in as the exception message, so Rule reads back that
    /// same token, such as "too_deep".
    /// </summary>
    public string Rule => Message;
}

/// <summary>
/// A protocol-canonical value: the diet this exchange signs and
/// seals over, written with a compact varint header per value.
///
/// The diet, as it holds: integers from -2^60 to 2^60 - 1; text;
/// bytes; arrays and integer-keyed records without duplicate keys.
/// Any other type is refused on the way in and cannot be made on
/// the way out.
/// 
/// Decoding is strict: one encoding per value, keys in ascending
/// order, UTF-8 checked, varints in their shortest form. The bytes
/// the exchange signs over are the bytes it decodes, never a
/// re-encoding.
/// 
/// Rendered into the record's text form as a declared diagnostic
/// notation, which is what the conformance vectors are written down
/// in.
/// </summary>
public abstract class Value
{
    /// <summary>
    /// throwOnInvalidBytes makes a bad sequence raise DecoderFallbackException instead of becoming
    /// U+FFFD, which Read turns into invalid_utf8.
    /// </summary>
    static readonly UTF8Encoding Strict = new(false, throwOnInvalidBytes: true);

    /// The deepest an array or a record may nest. These values are
    /// readable at the cards of people not yet met, deep and wide.
    public const int MaxDepth = 32;

    /// An integer runs from -2^60 to 2^60 - 1.
    public const long Min = -(1L << 60);
    /// <summary>
    /// The bound leaves room for the 3 type bits: (2^60 - 1) &lt;&lt; 3 = 2^63 - 8 still fits in 63
    /// bits, which is nine 7-bit varint bytes, the most ReadVarint takes. Negatives mirror it,
    /// since -1 - Min = 2^60 - 1.
    /// </summary>
    public const long Max = (1L << 60) - 1;

    public static Value Of(long n) => new Int(n);
    /// <summary>
    /// A bool is written as the integer 0 or 1 and decodes back as an Int.
    /// </summary>
    public static Value Of(bool b) => new Int(b ? 1 : 0);
    public static Value Of(string s) => new Text(s);
    public static Value Of(byte[] b) => new Bytes(b);

    public byte[] Encode()
    {
        using var stream = new MemoryStream();
        Write(stream);
        return stream.ToArray();
    }

    /// <summary>
    /// Little-endian 7-bit groups with the high bit meaning "more follows". For example, 300 is
    /// written as AC 02.
    /// </summary>
    static void Varint(Stream to, ulong v)
    {
        while (v >= 0x80)
        {
            to.WriteByte((byte)(v | 0x80));
            v >>= 7;
        }
        to.WriteByte((byte)v);
    }

    /// <summary>
    /// The type sits in the low 3 bits and the count or number above it. For example, a 5-byte text
    /// gets (5 &lt;&lt; 3) | 3 = 43, a single byte 2B.
    /// </summary>
    static void Header(Stream to, ulong n, uint type) => Varint(to, (n << 3) | type);

    private void Write(Stream to)
    {
        switch (this)
        {
            case Int { N: >= 0 } x:
                Header(to, (ulong)x.N, 0);
                break;

            case Int x:
                // Storing -1 - N maps -1 to 0, so no magnitude is wasted and every negative has
                // exactly one form. For example, -5 becomes (4 << 3) | 1 = 33. It cannot overflow,
                // because N >= Min.
                Header(to, (ulong)(-1 - x.N), 1);
                break;

            case Bytes x:
                Header(to, (ulong)x.B.Length, 2);
                to.Write(x.B);
                break;

            case Text x:
                var utf8 = Encoding.UTF8.GetBytes(x.S);
                // The length is the UTF-8 byte count, not the char count: "é" is one char but two
                // bytes.
                Header(to, (ulong)utf8.Length, 3);
                to.Write(utf8);
                break;

            case List x:
                Header(to, (ulong)x.Items.Count, 4);
                foreach (var item in x.Items)
                    item.Write(to);
                break;

            case Record x:
                // Each key is a bare varint with no header of its own. SortedDictionary enumerates
                // keys ascending, which is the order Read demands.
                Header(to, (ulong)x.Count, 5);
                foreach (var (key, value) in x.Fields)
                {
                    Varint(to, key);
                    value.Write(to);
                }
                break;
        }
    }

    /// <summary>
    /// Decodes one value, strictly: the whole input must be exactly
    /// one value in the exchange's diet. Everything else is a
    /// Malformed naming the rule broken, nothing of which leaks to
    /// the reader of a wire.
    /// </summary>
    public static Value Decode(ReadOnlySpan<byte> input)
    {
        var at = 0;
        var value = Read(input, ref at, 0);
        // Leftover bytes are refused, so one byte string decodes to exactly one value, and signed
        // bytes cannot carry an unread tail.
        if (at != input.Length)
            throw new Malformed("trailing_bytes");
        return value;
    }

    static ulong ReadVarint(ReadOnlySpan<byte> s, ref int at)
    {
        var n = 0UL;
        // Nine bytes of 7 bits hold 63 bits, enough for the largest header; a tenth byte is
        // refused.
        for (var k = 0; k < 9; k++)
        {
            if (at >= s.Length)
                throw new Malformed("unexpected_end");
            var b = s[at++];
            n |= (ulong)(b & 0x7F) << (7 * k);
            if ((b & 0x80) == 0)
            {
                // A final zero byte after the first adds nothing. Refusing it makes the shortest
                // form the only one, so 80 00 is never a second spelling of zero.
                if (b == 0 && k > 0)
                    throw new Malformed("non_minimal_varint");
                return n;
            }
        }
        throw new Malformed("varint_too_long");
    }

    static Value Read(ReadOnlySpan<byte> s, ref int at, int depth)
    {
        var head = ReadVarint(s, ref at);
        var arg = head >> 3;
        // This is measured after the header, so it counts only the bytes a length or count can
        // still use.
        var remaining = (ulong)(s.Length - at);

        switch ((int)(head & 7))
        {
            case 0:
                // A 63-bit head leaves arg at most 2^60 - 1, so this and the negative case always
                // land inside Int's range.
                return new Int((long)arg);

            case 1:
                return new Int(-1 - (long)arg);

            case 2 or 3:
                // Checked before slicing, so an overlong length is Malformed, not a slicing
                // exception. The int casts hold because arg <= remaining.
                if (arg > remaining)
                    throw new Malformed("length_exceeds_input");
                var span = s.Slice(at, (int)arg);
                at += (int)arg;
                if ((head & 7) == 2)
                    return new Bytes(span.ToArray());
                try { return new Text(Strict.GetString(span)); }
                catch (DecoderFallbackException) { throw new Malformed("invalid_utf8"); }

            case 4:
                // The root is depth 0, so at most 32 nested containers are read before this
                // refuses.
                if (depth >= MaxDepth)
                    throw new Malformed("too_deep");
                // Every item takes at least one byte, so a count above the bytes left can never be
                // met. This also bounds the capacity allocated before any item is read.
                if (arg > remaining)
                    throw new Malformed("length_exceeds_input");
                var items = new List<Value>((int)arg);
                for (var i = 0UL; i < arg; i++)
                    items.Add(Read(s, ref at, depth + 1));
                return new List(items);

            case 5:
                if (depth >= MaxDepth)
                    throw new Malformed("too_deep");
                if (arg > remaining)
                    throw new Malformed("length_exceeds_input");
                var record = new Record();
                ulong? previous = null;
                for (var i = 0UL; i < arg; i++)
                {
                    var key = ReadVarint(s, ref at);
                    // Keys must rise strictly: an equal key is a duplicate, a smaller one is out
                    // of order. Because of that, the assignment below never overwrites.
                    if (previous is { } p && key <= p)
                        throw new Malformed(key == p ? "duplicate_key" : "unsorted_keys");
                    previous = key;
                    record[key] = Read(s, ref at, depth + 1);
                }
                return record;

            default:
                // Type values 6 and 7 are reserved.
                throw new Malformed("reserved_type");
        }
    }

    /// <summary>
    /// The diet's diagnostic notation: h'…' bytes, text in quotes,
    /// integers in decimal, lists in brackets, records in braces with
    /// the keys as literals. The form the conformance vectors are
    /// written down in.
    /// </summary>
    public string Render() => this switch
    {
        Int x => x.N.ToString(System.Globalization.CultureInfo.InvariantCulture),
        Bytes x => "h'" + Convert.ToHexStringLower(x.B) + "'",
        Text x => Quote(x.S),
        List x => $"[{string.Join(", ", x.Items.Select(i => i.Render()))}]",
        Record x => $"{{{string.Join(", ", x.Fields.Select(f => $"{f.Key}: {f.Value.Render()}"))}}}",
        _ => ""
    };

    static string Quote(string s)
    {
        var sb = new StringBuilder("\"");
        foreach (var c in s.EnumerateRunes())
        {
            switch (c.Value)
            {
                case 0x22: sb.Append("\\\""); break;
                case 0x5C: sb.Append("\\\\"); break;
                case 0x0A: sb.Append("\\n"); break;
                case < 0x20 or (>= 0x7F and <= 0x9F):
                    sb.Append("\\u{").Append(c.Value.ToString("x", CultureInfo.InvariantCulture)).Append('}');
                    break;
                default:
                    sb.Append(c.ToString());
                    break;
            }
        }
        return sb.Append('"').ToString();
    }

    protected Value() { }

    public sealed class Int : Value
    {
        public Int(long n)
        {
            // Out-of-range numbers from Of(long) or With raise ArgumentOutOfRangeException, not
            // Malformed. Every Int that exists therefore fits a header.
            if (n is < Min or > Max)
                throw new ArgumentOutOfRangeException(nameof(n), "an integer lies from -2^60 to 2^60 - 1");
            N = n;
        }

        public long N { get; }
    }

    public sealed class Bytes(byte[] b) : Value
    {
        public byte[] B { get; } = b;
    }

    public sealed class Text(string s) : Value
    {
        public string S { get; } = s;
    }

    public sealed class List(IReadOnlyList<Value> items) : Value
    {
        public IReadOnlyList<Value> Items { get; } = items;
    }

    public sealed class Record : Value
    {
        /// Keys kept ascending, which is the order they are encoded in
        /// and the constancy a vector's bytes depend on.
        readonly SortedDictionary<ulong, Value> fields = [];

        public IEnumerable<KeyValuePair<ulong, Value>> Fields => fields;
        public int Count => fields.Count;

        public Value? this[ulong key]
        {
            get => fields.GetValueOrDefault(key);
            set
            {
                // Setting null removes the key, so a record never holds a null value and Count is
                // exactly the fields written.
                if (value is null) fields.Remove(key);
                else fields[key] = value;
            }
        }

        /// <summary>
        /// This overwrites any existing value for the key and returns the same record, so calls
        /// chain and mutate in place.
        /// </summary>
        public Record With(ulong key, Value value) { fields[key] = value; return this; }
        public Record With(ulong key, long n) => With(key, new Int(n));
        public Record With(ulong key, byte[] b) => With(key, new Bytes(b));
        public Record With(ulong key, string s) => With(key, new Text(s));

        /// The field as an unsigned number of the diet, none if absent
        /// or of the wrong kind, the absence the record's own rules speak.

        public long? Uint(ulong key) => this[key] is Int { N: >= 0 } n ? n.N : null;
    }
}
