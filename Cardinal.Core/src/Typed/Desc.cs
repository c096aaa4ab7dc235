using System.Collections.Concurrent;
using System.Text;

namespace Cardinal.Core.Typed;

// One field of a record's wire shape: its tag, its name, its declared
// type, and whether it is optional.
internal sealed record FieldDesc(int N, string Name, FieldType Type, bool Optional);

// One record's schema: its name, its packed layout, and the maker that
// rebuilds a record from its slots.
internal abstract class Desc
{
    /// <summary>
    /// The layout packs two values: the high bits are the text's offset in Descs.Layouts and the
    /// low 16 bits are its length. For example, (40 &lt;&lt; 16) | 12 means 12 bytes at offset 40.
    /// </summary>
    private long layout;
    private Maker maker;
    private int id;
    private FieldDesc[] fields;
    private int[] places;
    internal readonly string Name;

    // Done's only: its layout is 0 and its maker is DoneMaker.
    internal static readonly Desc<Done> Done = new("done", 0, DoneMaker.One, 0);

    protected Desc(string name, long layout, Maker maker, int id)
    { this.layout = layout; this.maker = maker; this.id = id; Name = name; }

    // A zero-length layout is zero fields: a permanent empty table.
    internal FieldDesc[] Fields => fields ??= Parse(layout);
    internal abstract Array NewArray(int count);
    internal abstract Type RecordType { get; }

    // The layout's low 16 bits are the text's length, the rest its
    // offset in the layout image; fields are '|'-separated, each
    // "tag:name:type", a '?' before the type marking it optional.
    private static FieldDesc[] Parse(long packed) =>
        (packed & 0xFFFF) == 0 ? [] : Encoding.UTF8.GetString(Descs.Layouts
            .Slice((int)(packed >> 16), (int)(packed & 0xFFFF)))
            .Split('|')
            .Select(f =>
            {
                // Given "3:size:?int", tagEnd is 1 and nameEnd is 6. The tag is 3, the name is "size", the
                // field is optional, and the type text starts at index 8.
                var tagEnd = f.IndexOf(':');
                var nameEnd = f.IndexOf(':', tagEnd + 1);
                var optional = f[nameEnd + 1] == '?';
                return new FieldDesc(
                    int.Parse(f.AsSpan(0, tagEnd),
                        System.Globalization.CultureInfo.InvariantCulture),
                    f[(tagEnd + 1)..nameEnd],
                    FieldType.Of(f, optional ? nameEnd + 2 : nameEnd + 1), optional);
            }).ToArray();

    // Place's dense table: index+1 by tag, 0 = absent.
    private int[] Places => places ??= MakePlaces();

    private int[] MakePlaces()
    {
        // The table is sized to the largest tag + 1. For tags 1 and 4 it is [0,1,0,0,2], so
        // Place(4) is 1 and Place(2) is -1. With no fields it is [0]. If a tag repeats, its later
        // field wins.
        var at = new int[(Fields.Length == 0 ? 0 : Fields.Max(f => f.N)) + 1];
        for(var i = 0; i < Fields.Length; i++) at[Fields[i].N] = i + 1;
        return at;
    }

    // The field's index by tag, -1 when the tag is unknown.
    internal int Place(ulong key) =>
        key >= (ulong)Places.Length ? -1 : Places[key] - 1;

    /// <summary>
    /// Names compare ordinally. The result is -1 when no field has this name.
    /// </summary>
    internal int IndexOf(string field) =>
        Array.FindIndex(Fields, f => f.Name == field);  // first match

    /// <summary>
    /// v must hold one slot per field, in Fields order.
    /// </summary>
    internal WireRecord Make(Slot[] v) => maker.Make(id, v);
}

// A record schema whose lists hold R.
internal sealed class Desc<R> : Desc where R : WireRecord
{
    public Desc(string name, long layout, Maker maker, int id) :
        base(name, layout, maker, id) { }
    /// <summary>
    /// The array's element type is R, not WireRecord, so it holds only this desc's records.
    /// </summary>
    internal override Array NewArray(int count) => new R[count];
    internal override Type RecordType => typeof(R);
}
