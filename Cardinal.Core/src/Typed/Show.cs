using System.Collections;
using System.Globalization;
using System.Text;

namespace Cardinal.Core.Typed;

// Equality and the readable form of records, from their desc and slots alone.
internal static class Show
{
    // Slot by slot, each compared as its field's type says.
    internal static bool Same(Desc desc, Slot[] a, Slot[] b)
    {
        var f = desc.Fields;
        for (var i = 0; i < f.Length; i++)
        {
            // A field set in one record and unset in the other makes them differ. Both slot arrays
            // need at least one slot per field.
            if (a[i].Has != b[i].Has || !Same(f[i].Type, a[i].N, a[i].O, b[i].N, b[i].O))
                return false;
        }
        return true;
    }

    static bool Same(FieldType ty, long an, object? a, long bn, object? b)
    {
        // A null object matches only another null.
        if (a is null || b is null) return a is null && b is null;
        switch (ty.Code)
        {
            case Code.Uint or Code.Int or Code.Bool:
                return an == bn;
            case Code.Bytes:
                return ((byte[])a).AsSpan().SequenceEqual((byte[])b);
            case Code.List:
                // List items arrive boxed, so numbers and flags are unboxed and compared by value
                // rather than by reference. Other item types recurse with N as 0.
                var x = ((IEnumerable)a).Cast<object>().ToList();
                var y = ((IEnumerable)b).Cast<object>().ToList();
                return x.Count == y.Count && x.Zip(y).All(p => ty.Item!.Code switch
                {
                    Code.Uint or Code.Int => (long)p.First == (long)p.Second,
                    Code.Bool => (bool)p.First == (bool)p.Second,
                    _ => Same(ty.Item, 0, p.First, 0, p.Second),
                });
            default:
                // Text and the remaining types use the object's own Equals.
                return a.Equals(b);
        }
    }

    // "Name { field: value, … }", absent fields left out.
    internal static string Record(WireRecord r)
    {
        var v = r.Values();
        var f = r.WireDesc.Fields;
        var said = Enumerable.Range(0, f.Length).Where(i => v[i].Has)
            .Select(i => f[i].Name + ": " + Value(f[i].Type, v[i].N, v[i].O));
        // A desc with no fields prints its name alone. With fields but none present the result is
        // "Name {  }".
        return f.Length == 0 ? r.WireName : r.WireName + " { " + string.Join(", ", said) + " }";
    }

    static string Value(FieldType ty, long n, object o) => ty.Code switch
    {
        Code.Uint or Code.Int => n.ToString(CultureInfo.InvariantCulture),
        Code.Bool => n != 0 ? "true" : "false",
        Code.Text => Text((string)o),
        Code.Bytes => "h'" + Convert.ToHexStringLower((byte[])o) + "'",
        Code.List => "[" + string.Join(", ", ((IEnumerable)o).Cast<object>().Select(x => ty.Item!.Code switch
        {
            Code.Uint or Code.Int => Value(ty.Item, (long)x, x),
            Code.Bool => Value(ty.Item, (bool)x ? 1 : 0, x),
            _ => Value(ty.Item, 0, x),
        })) + "]",
        _ => o.ToString() ?? "",
    };

    // A quoted literal: quotes, backslashes and control characters escaped.
    internal static string Text(string s)
    {
        var b = new StringBuilder("\"");
        foreach (var c in s)
        {
            b.Append(c switch
            {
                '"' => "\\\"",
                '\\' => "\\\\",
                '\n' => "\\n",
                '\r' => "\\r",
                '\t' => "\\t",
                < ' ' => $"\\u{(int)c:x4}",
                _ => c.ToString(),
            });
        }
        return b.Append('"').ToString();
    }
}
