/*
 * Turns typed records into bytes and back, and supports paging for requests whose replies come in
 * parts. Encoding first measures a record's exact size, then writes into an array of that size.
 * Each value is a varint head: the low three bits give the wire type (0 uint, 1 negative int, 2
 * bytes, 3 text, 4 list, 5 record) and the rest give the number or length. Decoding walks a span
 * with the In reader, which checks varints, key order and lengths, fills a field array per nesting
 * depth and hands it to the declaration's Make. Replies, stream messages and requests all begin
 * with key 0: a reply's status, or a message's or request's number. The paging helpers read and
 * rewrite argument and reply values by the field positions the request declares.
 */
using System.Globalization;
using System.Text;

namespace Cardinal.Core.Typed;

/// <summary>Canonical binary encoding of typed values.
///
/// A message is a record, each field an explicit key with a type tag. Integers are
/// varints, signed ones zigzag. Decoding is strict: the keys must be sorted and
/// distinct, every varint minimal, lengths within the bytes at hand. Anything else
/// is <see cref="Malformed"/>.</summary>
public static class Wire
{
    /// <summary>The largest message.</summary>
    public const int MaxMessage = 262_144;

    /// <summary>This client's interface version.</summary>
    public const long InterfaceVersion = 4;
    /// <summary>
    /// Unsigned values are kept to 60 bits and signed ones to 61. A value shifted left three bits
    /// for its head then still fits in 63 bits, the most that In's nine-byte varint can carry.
    /// </summary>
    const long MaxInt = (1L << 60) - 1;
    const long MinInt = -(1L << 60);
    static readonly UTF8Encoding Utf8 = new(false);
    /// <summary>
    /// These field types let a ref, kind or scalar have its inner value measured as the plain text,
    /// bytes or uint it is written as.
    /// </summary>
    static readonly FieldType TextType = FieldType.Of("T");
    static readonly FieldType BytesType = FieldType.Of("B");
    static readonly FieldType UintType = FieldType.Of("U");
    /// <summary>
    /// Throws on invalid bytes, so decoding can report invalid_utf8 instead of substituting
    /// characters.
    /// </summary>
    static readonly UTF8Encoding Strict = new(false, true);

    /// <summary>These argument bytes for this one request.</summary>
    public static byte[] Encode<R>(Args<R> args) where R : WireRecord => Write(args.WireDesc, args.Values(), args.Request.N);

    /// <summary>As <see cref="Encode{R}"/>, for a caller holding the arguments without their type.
    /// Anything that is not a request's arguments is refused.</summary>
    public static byte[] EncodeRequest(WireRecord args)
    {
        // The request's number becomes key 0 of the record, and any other description is refused
        // before anything is measured.
        if (args.WireDesc is not RequestDesc request)
        {
            throw new ArgumentException(args.WireName + " is not a request's arguments");
        }
        return Write(request, args.Values(), request.N);
    }

    /// <summary>These bytes for a message of a stream. Anything that is not a stream's
    /// message is refused.</summary>
    public static byte[] EncodeMessage(WireRecord message)
    {
        if (message.WireDesc is not MessageDesc desc)
        {
            throw new ArgumentException(message.WireName + " is not a message of a stream");
        }
        return Write(desc, message.Values(), desc.N);
    }

    /// <summary>These reply bytes, with a status of 0.</summary>
    public static byte[] EncodeReply(WireRecord reply) => Write(reply.WireDesc, reply.Values(), 0);

    /// <summary>The sole return of its call. Raises <see cref="ServiceError"/> when the
    /// service says no, and <see cref="NotAsDeclared"/>.</summary>
    public static R Reply<R>(Args<R> args, ReadOnlySpan<byte> message) where R : WireRecord => (R)Reply(args.Request.Reply, message);

    /// <summary>The reply to these request arguments, without their type. Raises
    /// <see cref="ServiceError"/> when the service says no, and <see cref="NotAsDeclared"/>.</summary>
    public static WireRecord ReplyOf(WireRecord request, ReadOnlySpan<byte> message) => request.WireDesc is not RequestDesc q
        ? throw new ArgumentException(request.WireName + " is not a request's arguments")
        : Reply(q.ReplyDesc, message);

    /// <summary>
    /// The result is cast to R, so a Make that builds another type throws InvalidCastException.
    /// </summary>
    internal static R Said<R>(Desc<R> desc, ReadOnlySpan<byte> message) where R : WireRecord => (R)Reply(desc, message);

    internal static WireRecord Reply(Desc desc, ReadOnlySpan<byte> message)
    {
        // A reply starts with key 0 holding the status as a type-0 head. For example, bytes 0x15
        // 0x00 0x00 open a record of two fields whose key 0 carries status 0.
        var i = new In(message);
        var n = i.RecordHeader();
        // n counts key 0 too, so a record of no fields, or one whose first key is not 0, is not a
        // reply.
        if (n == 0 || i.Varint() != 0)
        {
            throw new NotAsDeclared(desc.Name + ": a reply's key 0 is its status");
        }
        var head = i.Varint();
        // The status must be a plain uint head, and its number is the head shifted right by three.
        if ((head & 7) != 0)
        {
            throw new NotAsDeclared(desc.Name + ": a reply's key 0 is its status");
        }
        var status = (long)(head >> 3);
        // On any status but Ok, the remaining fields are read against the shared error record
        // instead of the declared reply. The whole span must be used up before the error is
        // raised.
        if (status != Statuses.Ok)
        {
            var e = Descs.ERROR;
            var v = i.Fields(e, n - 1, 0, 0, 1);
            i.End();
            // The fields why, at and id are found by name, so an error declaration lacking one of
            // them yields an empty slot for it.
            var why = (string)Named(v, e, "why").O;
            throw new ServiceError(Words(status, why))
            {
                Status = status,
                NeedsWords = status == Statuses.NeedsWords,
                NeedsFor = status == Statuses.NeedsFor,
                At = Named(v, e, "at").OptN,
                ItemId = Named(v, e, "id").O as byte[],
            };
        }
        // With first at 2, key 1 is checked and skipped even where the declaration places it;
        // matching starts at key 2.
        var values = i.Fields(desc, n - 1, 0, 0, 2);
        i.End();
        return desc.Make(values);
    }

    /// <summary>The service's own words for a status, else the status's name, else "failed".</summary>
    internal static string Words(long status, string why) => why.Length > 0 ? why : Descs.StatusName(status) ?? "failed";

    /// <summary>Whether a version, three dotted numbers with an optional tag after a hyphen,
    /// is at least 0.1.27. A tag is dot separated segments of ASCII letters, digits and
    /// hyphens; a tagged version counts as before the untagged one of the same numbers.
    /// Anything unreadable is false.</summary>
    public static bool NewEnough(string version)
    {
        string core, tag;
        // Only the first hyphen splits, so a tag may itself hold hyphens, as in 0.1.27-rc-2.
        var i = version.IndexOf('-');
        if (i >= 0)
        {
            core = version[..i];
            tag = version[(i + 1)..];
        }
        else
        {
            core = version;
            tag = null;
        }
        // An empty tag or empty segment, as in 0.1.27- or 0.1.27-rc..1, makes the version
        // unreadable.
        var identifier = tag == null || tag.Split('.').All(
            part => part.Length > 0 && part.All(c => char.IsAsciiLetterOrDigit(c) || c == '-'));
        var mine = Parts(core);
        // The minimum goes through the same parser, so it is held to the same rules as the
        // version.
        var need = Parts("0.1.27");
        if (mine == null || need == null || !identifier)
        {
            return false;
        }
        // Numbers compare left to right and the first that differs decides, so 0.2.0 is new enough
        // and 0.1.26 is not.
        for (var k = 0; k < 3; k++)
        {
            if (mine[k] != need[k])
            {
                return mine[k] > need[k];
            }
        }
        // With equal numbers, 0.1.27 passes and 0.1.27-rc.1 does not, since a tagged version sorts
        // before the untagged one.
        return tag == null;
    }

    /// <summary>
    /// Gives three dot-separated decimal numbers with no sign and no leading zero except a lone 0,
    /// else null; 1.02.3 and 1.2 are both null.
    /// </summary>
    internal static long[] Parts(string v)
    {
        var part = v.Split('.');
        if (part.Length != 3)
        {
            return null;
        }
        var n = new long[3];
        for (var i = 0; i < 3; i++)
        {
            var p = part[i];
            // At most 18 digits keeps the value below 10^18, so long.Parse cannot overflow.
            if (p.Length == 0 || p.Length > 18
                || !p.All(char.IsAsciiDigit)
                || (p.Length > 1 && p[0] == '0'))
            {
                return null;
            }
            n[i] = long.Parse(p, CultureInfo.InvariantCulture);
        }
        return n;
    }

    // The value of the field of that name, or none when the record has no such field.
    static Slot Named(Slot[] v, Desc d, string name)
    {
        var i = d.IndexOf(name);
        return i < 0 ? default : v[i];
    }

    // A message of a kind not among these is null; its bytes are checked and not kept.
    internal static WireRecord Read(ReadOnlySpan<byte> message, MessageDesc[] kinds)
    {
        var i = new In(message);
        var n = i.RecordHeader();
        if (n == 0 || i.Varint() != 0)
        {
            throw new NotAsDeclared("a stream's message is named by key 0");
        }
        var head = i.Varint();
        if ((head & 7) != 0)
        {
            throw new NotAsDeclared("a stream's message is named by key 0");
        }
        // The kind is matched by number among those given, and the first match wins.
        var d = Array.Find(kinds, k => k.N == (long)(head >> 3));
        if (d == null)
        {
            // An unknown kind's fields are still read against Desc.Done from key 1 on, so
            // malformed bytes throw even when the message is dropped.
            i.Fields(Desc.Done, n - 1, 0, 0, 1);
            i.End();
            return null;
        }
        var v = i.Fields(d, n - 1, 0, 0, 1);
        i.End();
        return d.Make(v);
    }

    /// <summary>
    /// Names the request a message carries and checks its fields against that request's
    /// declaration. An unknown number, or a key 0 that is not a uint head, gives null without
    /// reading further.
    /// </summary>
    internal static RequestDesc RequestOf(ReadOnlySpan<byte> message)
    {
        var i = new In(message);
        var n = i.RecordHeader();
        if (n == 0 || i.Varint() != 0)
        {
            throw new NotAsDeclared("a request is named by key 0");
        }
        var head = i.Varint();
        var q = (head & 7) == 0
            ? Descs.Requests.FirstOrDefault(x => x.N == (long)(head >> 3))
            : null;
        if (q == null)
        {
            return null;
        }
        i.Fields(q, n - 1, 0, 0, 1);
        i.End();
        return q;
    }

    internal static WireRecord ReplyTo(RequestDesc q, ReadOnlySpan<byte> message) => Reply(q.ReplyDesc, message);

    internal static bool Paged<R>(Args<R> args) where R : WireRecord
    {
        var r = args.Request;
        // A request is paged only when its paging is not Whole and the caller set none of its
        // OnePage fields; setting any of them makes this false.
        if (r.Page == Page.Whole)
        {
            return false;
        }
        var v = args.Values();
        return !r.OnePage.Any(i => v[i].Has);
    }

    /// <summary>Where to go on from when the service says the page is past the end: an id for
    /// <see cref="Page.Before"/>, a number otherwise; null when there is nowhere to go.</summary>
    internal static object Past<R>(Args<R> args, ServiceError e) where R : WireRecord
    {
        var r = args.Request;
        // Only TooLarge leads anywhere; every other status gives null.
        if (e.Status != Statuses.TooLarge)
        {
            return null;
        }
        var v = args.Values();
        if (r.Page != Page.Before)
        {
            // Only a position the service names at or past the one asked for moves on.
            var after = r.After >= 0 && v[r.After].Has ? v[r.After].N : 0;
            // With after unset, it counts as 0. For example, after 40 with At 57 gives 58, and At
            // 30 gives null. At long.MaxValue also gives null, since adding one would overflow.
            return e.At is { } a && a >= after && a < long.MaxValue ? a + 1 : null;
        }
        // When paging Before, the cursor is an item id, so a reply without one leaves nowhere to
        // go.
        if (e.ItemId == null)
        {
            return null;
        }
        // The same id as the one asked before means there is nothing further back.
        return v[r.Before].O is Ref.Id b && b.Bytes.AsSpan().SequenceEqual(e.ItemId)
            ? null
            : new Ref.Id(e.ItemId);
    }

    /// <summary>These arguments with the cursor put into the page's own parameter.</summary>
    internal static Args<R> From<R>(Args<R> args, object cursor) where R : WireRecord
    {
        var r = args.Request;
        var v = args.Values();
        // A long cursor is stored as a number and anything else, such as a Ref.Id, as an object,
        // in the Before or After parameter by paging direction.
        v[r.Page == Page.Before ? r.Before : r.After] = cursor is long n ? Slot.Of(n) : Slot.Of(cursor);
        return (Args<R>)r.Make(v);
    }

    /// <summary>The cursor of the next page when the service says there is more, else null.</summary>
    internal static object NextOf<R>(Args<R> args, R page) where R : WireRecord
    {
        var r = args.Request;
        var v = page.Values();
        // A next page exists only when the request declares both More and Next, More is true and
        // Next is present.
        if (r.More < 0 || !v[r.More].Bool || r.Next < 0 || !v[r.Next].Has)
        {
            return null;
        }
        // The parameter that receives the cursor decides its form. Bytes become a Ref.Id when that
        // parameter is a ref, and numbers come back through N.
        var t = r.Fields[r.Page == Page.Before ? r.Before : r.After].Type;
        return r.ReplyDesc.Fields[r.Next].Type.Code switch
        {
            Code.Bytes => t.Code == Code.Ref ? new Ref.Id((byte[])v[r.Next].O) : v[r.Next].O,
            Code.Uint or Code.Int => v[r.Next].N,
            _ => v[r.Next].O,
        };
    }

    /// <summary>One more page, joined in front of or after the ones already joined. Whether
    /// any list grew is given back.</summary>
    internal static R Joined<R>(Args<R> args, R had, R page, out bool grew) where R : WireRecord
    {
        var r = args.Request;
        var old = had.Values();
        var add = page.Values();
        grew = false;
        // Paging Before joins only the first list; other paging joins every list.
        foreach (var i in r.Page == Page.Before ? r.Lists.Take(1) : r.Lists)
        {
            if (add[i].O is not Array b)
            {
                continue;
            }
            // grew turns true when any joined list gains at least one item, even if the others
            // stay empty.
            grew |= b.Length > 0;
            var a = old[i].O as Array;
            // The new array takes the element type of the page's array, so a list with no earlier
            // items still gets the right type.
            var n = Array.CreateInstance(b.GetType().GetElementType()!, (a?.Length ?? 0) + b.Length);
            // Before puts the page in front, otherwise behind. Had [3,4] with page [1,2] gives
            // [1,2,3,4] for Before and [3,4,1,2] otherwise.
            var (first, last) = r.Page == Page.Before ? (b, a) : (a, b);
            first?.CopyTo(n, 0);
            last?.CopyTo(n, first?.Length ?? 0);
            old[i] = Slot.Of(n);
        }
        // Fields outside the joined lists keep the values of had.
        return (R)r.ReplyDesc.Make(old);
    }

    /// <summary>The joined reply as a whole: no more to come, and no cursor.</summary>
    internal static R Whole<R>(Args<R> args, R reply) where R : WireRecord
    {
        var r = args.Request;
        var v = reply.Values();
        if (r.More >= 0)
        {
            // An optional More is cleared and a required one is set to false, so the reply still
            // passes MeasureFields' check for required fields.
            v[r.More] = r.ReplyDesc.Fields[r.More].Optional ? default : Slot.Of(false);
        }
        if (r.Next >= 0)
        {
            v[r.Next] = default;
        }
        return (R)r.ReplyDesc.Make(v);
    }

    /// <summary>The bytes a varint of this value takes.</summary>
    static int VarintSize(ulong v)
    {
        // Seven bits fit per byte: 127 takes one byte, while 128 and 300 take two.
        var n = 1;
        while (v >= 0x80)
        {
            v >>= 7;
            n++;
        }
        return n;
    }

    /// <summary>The bytes a head of this number takes, its type in the low three bits.</summary>
    static int HeadSize(ulong n) => VarintSize(n << 3);

    // The length is measured before the bytes are written, and the writer checks the total.
    static byte[] Write(Desc desc, Slot[] values, long kind)
    {
        // Measuring and writing follow the same order and rules. A count that differs raises
        // InvalidOperationException instead of returning a partly filled array.
        var size = MeasureFields(desc, values, kind);
        var o = new Out(new byte[size]);
        WriteFields(ref o, desc, values, kind);
        return o.At == size
            ? o.B
            : throw new InvalidOperationException($"{desc.Name} was measured at {size} bytes and written in {o.At}");
    }

    static ArgumentException Unencodable(Desc desc, FieldDesc f, string why)
        => new(desc.Name + "." + f.Name + " " + why);

    static int MeasureFields(Desc desc, Slot[] values, long kind)
    {
        ulong present = 0;
        var size = 0;
        // A kind at or above 0 adds key 0 and its head; -1 marks a nested record, which has no key
        // 0.
        if (kind >= 0)
        {
            present++;
            size += 1 + HeadSize((ulong)kind);
        }
        var f = desc.Fields;
        for (var i = 0; i < f.Length; i++)
        {
            // An absent optional field costs nothing, while an absent required one refuses the
            // encode.
            if (!values[i].Has)
            {
                if (!f[i].Optional)
                {
                    throw Unencodable(desc, f[i], "is always sent");
                }
                continue;
            }
            present++;
            size += VarintSize((ulong)f[i].N) + Measure(desc, f[i], f[i].Type, values[i].N, values[i].O);
        }
        // Example: kind 3 plus a uint field with key 1 and value 5 costs 5 bytes. That is the head
        // 0x15, key 0, kind head 24, key 1 and value head 40, one byte each.
        return HeadSize(present) + size;
    }

    static int Measure(Desc desc, FieldDesc f, FieldType ty, long n, object o)
    {
        switch (ty.Code)
        {
            case Code.Text:
                {
                    // Text is measured in UTF-8 bytes, not chars, so é is one char but two bytes.
                    var s = Utf8.GetByteCount((string)o);
                    return HeadSize((ulong)s) + s;
                }
            case Code.Bytes:
                // A negative Size allows any length; a fixed Size must match exactly.
                if (ty.Size >= 0 && ((byte[])o).Length != ty.Size)
                {
                    throw Unencodable(desc, f, $"should be {ty.Size} bytes, not {((byte[])o).Length}");
                }
                return HeadSize((ulong)((byte[])o).Length) + ((byte[])o).Length;
            case Code.Uint:
                // Uints outside 0 to MaxInt are refused here, so the writer never meets them.
                if (n is < 0 or > MaxInt)
                {
                    throw Unencodable(desc, f, $"should be below 2^60, not {n}");
                }
                return HeadSize((ulong)n);
            case Code.Int:
                return IntSize(desc, f, n);
            case Code.Bool:
                return 1;
            // A ref is measured as the text or bytes it is written as. A NotHex ref is refused,
            // with its At in the message.
            case Code.Ref:
                return o switch
                {
                    Ref.Typed r => Measure(desc, f, TextType, 0, r.Text),
                    Ref.Id r => Measure(desc, f, BytesType, 0, r.Bytes),
                    Ref.NotHex p => throw new ArgumentException($"{p.At} should be the hex of bytes"),
                    _ => throw Unencodable(desc, f, "should be a ref"),
                };
            case Code.Kind:
                return o switch
                {
                    Kind.Number k => Measure(desc, f, UintType, k.N, k),
                    Kind.Named k => Measure(desc, f, BytesType, 0, k.Bytes),
                    _ => throw Unencodable(desc, f, "should be a kind"),
                };
            case Code.Scalar:
                return o switch
                {
                    Scalar.Int s => IntSize(desc, f, s.N),
                    Scalar.Text s => Measure(desc, f, TextType, 0, s.S),
                    _ => throw Unencodable(desc, f, "should be an int or text"),
                };
            case Code.List:
                {
                    var count = 0;
                    var item = 0;
                    // The list costs its count's head plus each item. Numbers are unboxed as long
                    // and bools cost one byte, while a null item of any other type is refused.
                    foreach (var x in (System.Collections.IEnumerable)o)
                    {
                        count++;
                        item += ty.Item.Code switch
                        {
                            Code.Uint or Code.Int => Measure(desc, f, ty.Item, (long)x, x),
                            Code.Bool => 1,
                            _ => Measure(desc, f, ty.Item, 0, x ?? throw Unencodable(desc, f, "holds nothing")),
                        };
                    }
                    return HeadSize((ulong)count) + item;
                }
            default:
                {
                    // Any other code is a nested record, measured without key 0 but with its own
                    // field-count head.
                    var r = (WireRecord)o;
                    return MeasureFields(r.WireDesc, r.Values(), -1);
                }
        }
    }

    /// <summary>
    /// A negative n is sent as type 1 with -1 - n. So -16 takes one byte and -17 two, since a
    /// head's first byte keeps only four value bits.
    /// </summary>
    static int IntSize(Desc desc, FieldDesc f, long n) =>
        n is < MinInt or > MaxInt
            ? throw Unencodable(desc, f, $"should be within ±2^60, not {n}")
            : n < 0 ? HeadSize((ulong)(-1 - n)) : HeadSize((ulong)n);

    static void WriteFields(ref Out o, Desc desc, Slot[] values, long kind)
    {
        // present counts key 0 and every value that holds something, as MeasureFields counts them.
        ulong present = (ulong)(kind >= 0 ? 1 : 0);
        foreach (var v in values)
        {
            if (v.Has)
            {
                present++;
            }
        }
        // A type-5 head with the field count opens the record. Keys are then written in
        // declaration order, and the decoder refuses any order that is not ascending.
        o.Head(5, present);
        if (kind >= 0)
        {
            o.Varint(0);
            // Key 0 is followed by the kind as a uint head.
            o.Head(0, (ulong)kind);
        }
        var f = desc.Fields;
        for (var i = 0; i < f.Length; i++)
        {
            if (!values[i].Has)
            {
                continue;
            }
            o.Varint((ulong)f[i].N);
            Put(ref o, f[i].Type, values[i].N, values[i].O);
        }
    }

    static void Put(ref Out o, FieldType ty, long n, object v)
    {
        switch (ty.Code)
        {
            case Code.Text:
                o.Text((string)v); break;
            case Code.Bytes:
                o.Bytes((byte[])v); break;
            case Code.Uint:
                o.Head(0, (ulong)n); break;
            case Code.Int:
                o.Int(n); break;
            case Code.Bool:
                // A bool is a type-0 head of 0 or 1, matching the decoder's check.
                o.Head(0, n != 0 ? 1UL : 0); break;
            case Code.Ref:
                // A ref that is not Typed is cast as an Id; Measure has already refused other
                // shapes.
                if (v is Ref.Typed r)
                {
                    o.Text(r.Text);
                }
                else
                {
                    o.Bytes(((Ref.Id)v).Bytes);
                }
                break;
            case Code.Kind:
                if (v is Kind.Number k)
                {
                    o.Head(0, (ulong)k.N);
                }
                else
                {
                    o.Bytes(((Kind.Named)v).Bytes);
                }
                break;
            case Code.Scalar:
                if (v is Scalar.Int s)
                {
                    o.Int(s.N);
                }
                else
                {
                    o.Text(((Scalar.Text)v).S);
                }
                break;
            case Code.List:
                {
                    var count = 0;
                    // The list is enumerated twice: once for the count at its head and once for
                    // its items.
                    foreach (var _ in (System.Collections.IEnumerable)v)
                    {
                        count++;
                    }
                    o.Head(4, (ulong)count);
                    foreach (var x in (System.Collections.IEnumerable)v)
                    {
                        switch (ty.Item.Code)
                        {
                            // Numbers are unboxed as long and bools become 0 or 1 before being
                            // written.
                            case Code.Uint: case Code.Int: Put(ref o, ty.Item, (long)x, x); break;
                            case Code.Bool: Put(ref o, ty.Item, (bool)x ? 1 : 0, x); break;
                            default: Put(ref o, ty.Item, 0, x); break;
                        }
                    }
                    break;
                }
            default:
                {
                    var nested = (WireRecord)v;
                    WriteFields(ref o, nested.WireDesc, nested.Values(), -1);
                    break;
                }
        }
    }

    /// <summary>
    /// Writes into an array sized beforehand. At is the next free index and ends equal to the
    /// length when the measuring was right.
    /// </summary>
    ref struct Out
    {
        public readonly byte[] B;
        public int At;

        public Out(byte[] b) { B = b; }

        /// <summary>
        /// Writes the low seven bits first, with the high bit set on every byte but the last, so
        /// 300 is written 0xAC 0x02.
        /// </summary>
        public void Varint(ulong v)
        {
            while (v >= 0x80)
            {
                B[At++] = (byte)(v | 0x80);
                v >>= 7;
            }
            B[At++] = (byte)v;
        }
        /// <summary>
        /// For example, Head(5, 2) writes 0x15 and Head(3, 4) writes 0x23.
        /// </summary>
        public void Head(uint type, ulong n) => Varint((n << 3) | type);
        public void Bytes(ReadOnlySpan<byte> x) { Head(2, (ulong)x.Length); x.CopyTo(B.AsSpan(At)); At += x.Length; }
        public void Text(string s)
        {
            var n = Utf8.GetByteCount(s);
            Head(3, (ulong)n);
            // GetBytes returns the count it wrote, which matches the GetByteCount used for the
            // head.
            At += Utf8.GetBytes(s, B.AsSpan(At));
        }
        public void Int(long n)
        {
            if (n >= 0)
            {
                Head(0, (ulong)n);
            }
            else
            {
                // A negative value goes as type 1 with -1 - n, so -1 is head 0x01 and -5 is 0x21.
                Head(1, (ulong)(-1 - n));
            }
        }
    }

    /// <summary>
    /// Reads one span from the front; each method advances at and throws Malformed at any break
    /// from the canonical form.
    /// </summary>
    ref struct In
    {
        const int MostReserved = 256; // the most items a list is given room for before it is read

        readonly ReadOnlySpan<byte> b;
        int at;
        Slot[][] buffers; // one per depth: a record's fields never outlive their own return

        public In(ReadOnlySpan<byte> b) { at = 0; this.b = b; }

        readonly int Left => b.Length - at;

        public ulong Varint()
        {
            ulong n = 0;
            // Reads seven bits per byte for at most nine bytes, or 63 bits. A final 0 byte after
            // the first means a shorter form existed, so 0x80 0x00 is refused while a lone 0x00
            // reads as 0.
            for (var shift = 0; shift < 9; shift++)
            {
                if (at >= b.Length)
                {
                    throw new Malformed("unexpected_end");
                }
                var x = b[at++];
                n |= (ulong)(x & 0x7f) << (7 * shift);
                if ((x & 0x80) == 0)
                {
                    if (x == 0 && shift > 0)
                    {
                        throw new Malformed("non_minimal_varint");
                    }
                    return n;
                }
            }
            throw new Malformed("varint_too_long");
        }

        public readonly void End()
        {
            // Used after a top-level record, so any bytes after it are an error.
            if (at != b.Length)
            {
                throw new Malformed("trailing_bytes");
            }
        }

        public ulong RecordHeader()
        {
            var h = Varint();
            if ((h & 7) != 5)
            {
                throw new Malformed("not a record");
            }
            var n = h >> 3;
            // Each field needs at least one byte for its key, so a count above the bytes left
            // cannot be met and is refused at once.
            return n <= (ulong)Left ? n : throw new Malformed("length_exceeds_input");
        }

        ReadOnlySpan<byte> Take(ulong n)
        {
            // The length is checked before slicing, so a length taken from the bytes can never run
            // past the end, and the int cast stays within the span.
            if (n > (ulong)Left)
            {
                throw new Malformed("length_exceeds_input");
            }
            var all = b.Slice(at, (int)n);
            at += (int)n;
            return all;
        }

        // Strict: invalid bytes are Malformed, not replaced characters.
        string Text(ulong n)
        {
            var all = Take(n);
            try
            {
                return Wire.Strict.GetString(all);
            }
            catch (DecoderFallbackException)
            {
                throw new Malformed("invalid_utf8");
            }
        }

        // A value not in the declaration: checked to be canonical, sorted and distinct
        // keys included, and passed over; nothing is kept from it.
        void Skip(int depth)
        {
            var head = Varint();
            var n = head >> 3;
            switch ((int)(head & 7))
            {
                // Types 0 and 1 carry their value in the head, so nothing follows them.
                case 0: case 1:
                    return;
                case 2:
                    Take(n);
                    return;
                case 3:
                    Text(n);
                    return;
                case 4:
                    // Lists and records are walked item by item up to the depth limit, so an
                    // undeclared value cannot hide bad bytes.
                    if (depth >= Value.MaxDepth)
                    {
                        throw new Malformed("too_deep");
                    }
                    if (n > (ulong)Left)
                    {
                        throw new Malformed("length_exceeds_input");
                    }
                    for (ulong i = 0; i < n; i++)
                    {
                        Skip(depth + 1);
                    }
                    return;
                case 5:
                    {
                        if (depth >= Value.MaxDepth)
                        {
                            throw new Malformed("too_deep");
                        }
                        if (n > (ulong)Left)
                        {
                            throw new Malformed("length_exceeds_input");
                        }
                        // Keys inside a skipped record must still strictly ascend.
                        ulong? last = null;
                        for (ulong i = 0; i < n; i++)
                        {
                            var k = Varint();
                            if (last is { } l)
                            {
                                if (k <= l)
                                {
                                    throw new Malformed(k == l ? "duplicate_key" : "unsorted_keys");
                                }
                            }
                            last = k;
                            Skip(depth + 1);
                        }
                        return;
                    }
                default:
                    throw new Malformed("reserved_type");
            }
        }

        Slot[] Buffer(int depth, int size)
        {
            // Grown geometrically, and reused at the same depth.
            if ((buffers ??= new Slot[4][]) is { } stack && depth >= stack.Length)
            {
                // Example: with four levels, depth 5 grows the stack to 8 and depth 20 grows it to
                // 21.
                Array.Resize(ref buffers, Math.Max(depth + 1, stack.Length * 2));
            }
            var buffer = buffers[depth];
            if (buffer == null || buffer.Length < size)
            {
                // At least eight slots are made, so small records at one depth share an array.
                buffer = buffers[depth] = new Slot[Math.Max(size, 8)];
            }
            else
            {
                // A reused buffer is cleared over its first size slots, so a value left by an
                // earlier record at this depth does not appear present.
                Array.Clear(buffer, 0, size);
            }
            return buffer;
        }

        // Keys must follow last; keys below first and keys the record does not declare
        // are skipped. Every field that is not optional must be there.
        public Slot[] Fields(Desc desc, ulong count, int depth, ulong? last, ulong first)
        {
            var f = desc.Fields;
            // The result is this depth's buffer, which the next Fields at the same depth clears
            // and overwrites. The callers here pass it to Make at once.
            var values = Buffer(depth, f.Length);
            for (ulong i = 0; i < count; i++)
            {
                var n = Varint();
                // A null last lets the first key be anything; callers that have already read key 0
                // pass 0.
                if (last is { } l)
                {
                    if (n <= l)
                    {
                        throw new Malformed(n == l ? "duplicate_key" : "unsorted_keys");
                    }
                }
                last = n;
                // Place maps a key to its field index, negative when undeclared, and keys below
                // first are skipped regardless.
                var j = n >= first ? desc.Place(n) : -1;
                if (j < 0)
                {
                    Skip(depth + 1);
                    continue;
                }
                values[j] = Read(desc, f[j], f[j].Type, depth + 1);
            }
            // A required field still missing after every key is NotAsDeclared rather than
            // Malformed, since the bytes themselves are well formed.
            for (var j = 0; j < f.Length; j++)
            {
                if (!values[j].Has && !f[j].Optional)
                {
                    throw new NotAsDeclared(desc.Name + ": " + f[j].Name + " is always sent, and is not there");
                }
            }
            return values;
        }

        // A longer array with the same items first.
        static Array Grown(FieldType item, Array had, int size)
        {
            var grown = item.NewArray(size);
            Array.Copy(had, grown, had.Length);
            return grown;
        }

        static NotAsDeclared Wrong(Desc desc, FieldDesc f, string what)
            => new NotAsDeclared(desc.Name + ": " + f.Name + " should be " + what);

        // One value of the field's type; a wire type that does not fit it is NotAsDeclared.
        Slot Read(Desc desc, FieldDesc f, FieldType ty, int depth)
        {
            var head = Varint();
            var type = (int)(head & 7);
            var n = head >> 3;
            // The field's declared code decides which wire types are accepted.
            switch (ty.Code)
            {
                case Code.Text:
                    if (type != 3)
                    {
                        throw Wrong(desc, f, "text");
                    }
                    return Slot.Of(Text(n));
                case Code.Bytes:
                    if (type != 2)
                    {
                        throw Wrong(desc, f, "bytes");
                    }
                    // A negative Size accepts any length, while a fixed one must match the head's
                    // length.
                    if (ty.Size >= 0 && (long)n != ty.Size)
                    {
                        throw Wrong(desc, f, $"{ty.Size} bytes, not {n}");
                    }
                    return Slot.Of(Take(n).ToArray());
                case Code.Uint:
                    if (type != 0)
                    {
                        throw Wrong(desc, f, "a uint");
                    }
                    return Slot.Of((long)n);
                case Code.Int:
                    // An int accepts type 0 and type 1, the latter decoded as -1 - n. Since n has
                    // at most 63 bits, the cast to long is never negative.
                    return type switch
                    {
                        0 => Slot.Of((long)n),
                        1 => Slot.Of(-1 - (long)n),
                        _ => throw Wrong(desc, f, "an int"),
                    };
                case Code.Bool:
                    // Only a head of 0 or 1 is a bool, so 2 is refused.
                    if (type != 0 || n > 1)
                    {
                        throw Wrong(desc, f, "0 or 1");
                    }
                    return Slot.Of(n == 1);
                case Code.Ref:
                    return type switch
                    {
                        2 => Slot.Of(new Ref.Id(Take(n).ToArray())),
                        3 => Slot.Of(new Ref.Typed(Text(n))),
                        _ => throw Wrong(desc, f, "text or bytes"),
                    };
                case Code.Kind:
                    return type switch
                    {
                        0 => Slot.Of(new Kind.Number((long)n)),
                        2 => Slot.Of(new Kind.Named(Take(n).ToArray())),
                        _ => throw Wrong(desc, f, "a uint or bytes"),
                    };
                case Code.Scalar:
                    return type switch
                    {
                        0 => Slot.Of(new Scalar.Int((long)n)),
                        1 => Slot.Of(new Scalar.Int(-1 - (long)n)),
                        3 => Slot.Of(new Scalar.Text(Text(n))),
                        _ => throw Wrong(desc, f, "an int or text"),
                    };
                case Code.List:
                    {
                        if (type != 4)
                        {
                            throw Wrong(desc, f, "a list");
                        }
                        if (depth >= Value.MaxDepth)
                        {
                            throw new Malformed("too_deep");
                        }
                        if (n > (ulong)Left)
                        {
                            throw new Malformed("length_exceeds_input");
                        }
                        var item = ty.Item;
                        var count = (int)n;
                        // Room for at most MostReserved items is made up front, so a count read
                        // from the bytes cannot force a large allocation before its items exist.
                        // The array then doubles, capped at count, so 1000 items grow through 256,
                        // 512 and 1000.
                        var list = item.NewArray(Math.Min(count, MostReserved));
                        for (var k = 0; k < count; k++)
                        {
                            if (k == list.Length)
                            {
                                list = Grown(item, list, Math.Min(count, list.Length * 2));
                            }
                            // Each item is stored by the array type NewArray gave: N for a long[],
                            // Bool for a bool[], O for an object[].
                            switch (list)
                            {
                                case long[] a:
                                    a[k] = Read(desc, f, item, depth + 1).N;
                                    break;
                                case bool[] a:
                                    a[k] = Read(desc, f, item, depth + 1).Bool;
                                    break;
                                case object[] a:
                                    a[k] = Read(desc, f, item, depth + 1).O;
                                    break;
                            }
                        }
                        return Slot.Of(list);
                    }
                default:
                    {
                        if (type != 5)
                        {
                            throw Wrong(desc, f, "a record");
                        }
                        if (depth >= Value.MaxDepth)
                        {
                            throw new Malformed("too_deep");
                        }
                        if (n > (ulong)Left)
                        {
                            throw new Malformed("length_exceeds_input");
                        }
                        var d = ty.Desc;
                        // A nested record's keys start fresh, with last null and first 0, and its
                        // fields fill the buffer of this depth.
                        return Slot.Of(d.Make(Fields(d, n, depth, null, 0)));
                    }
            }
        }
    }
}
