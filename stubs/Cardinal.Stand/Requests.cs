// Part of the stand-in for Cardinal's backend service (see Program.cs): reading requests and
// writing error replies, the two halves of the wire that only a backend needs. Each request is
// read with the Core's own schema (Descs) and built as the Core's own Typed.Asks class.
using System.Reflection;
using Cardinal.Core;
using Cardinal.Core.Typed;

namespace Cardinal.Stand;

public static class Requests
{
    // Each request's desc, and the constructor of the class that carries it. Every parameter of a
    // request's constructor has a default, so each class is made once with none to learn its desc.
    static readonly Dictionary<RequestDesc, ConstructorInfo> Makers = typeof(Asks).GetNestedTypes()
        .Where(t => t.IsSubclassOf(typeof(WireRecord)))
        .Select(t => t.GetConstructors()[0])
        .ToDictionary(c => (RequestDesc)((WireRecord)c.Invoke(c.GetParameters().Select(p => p.DefaultValue).ToArray())).WireDesc);

    /// <summary>
    /// The request these bytes hold, or null for a number no request has. Bytes that break the
    /// encoding's rules throw Malformed; values of the wrong type throw NotAsDeclared.
    /// </summary>
    public static WireRecord? Read(ReadOnlySpan<byte> message)
    {
        if (Value.Decode(message) is not Value.Record record || record.Uint(0) is not { } n)
            throw new NotAsDeclared("a request is a record named by key 0");
        var desc = Descs.Requests.FirstOrDefault(q => q.N == n);
        if (desc is null) return null;
        var values = desc.Fields.Select(f => record[(ulong)f.N] is { } v ? Of(desc, f, f.Type, v) : null).ToArray();
        return (WireRecord)Makers[desc].Invoke(values);
    }

    static object Of(Desc desc, FieldDesc f, FieldType type, Value v) => (type.Code, v) switch
    {
        (Code.Text, Value.Text t) => t.S,
        (Code.Bytes, Value.Bytes b) => b.B,
        (Code.Uint or Code.Int, Value.Int i) => i.N,
        (Code.Bool, Value.Int { N: 0 or 1 } i) => i.N == 1,
        (Code.Ref, Value.Text t) => new Ref.Typed(t.S),
        (Code.Ref, Value.Bytes b) => new Ref.Id(b.B),
        (Code.List, Value.List l) => ListOf(desc, f, type.Item!, l.Items),
        _ => throw new NotAsDeclared($"{desc.Name}: {f.Name} should be {type}"),
    };

    static Array ListOf(Desc desc, FieldDesc f, FieldType item, IReadOnlyList<Value> items)
    {
        var list = item.NewArray(items.Count);
        for (var i = 0; i < items.Count; i++) list.SetValue(Of(desc, f, item, items[i]), i);
        return list;
    }

    /// <summary>An error reply: the status, and the backend's own words for what went wrong.</summary>
    public static byte[] Error(long status, string why, long? at = null, byte[]? id = null)
    {
        var e = Descs.ERROR;
        var record = new Value.Record().With(0, status).With(Key(e, "why"), why);
        if (at is { } a) record.With(Key(e, "at"), a);
        if (id is not null) record.With(Key(e, "id"), id);
        return record.Encode();
    }

    static ulong Key(Desc desc, string name) => (ulong)desc.Fields[desc.IndexOf(name)].N;
}
