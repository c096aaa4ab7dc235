/*
 * Adds a message's numeric tag N to the record schema; the generic form fixes the element type, so
 * a list of these messages is allocated as an R array.
 */
namespace Cardinal.Core.Typed;

// A message's schema, keyed by its tag n.
internal abstract class MessageDesc(long n, string name, long layout,
    Maker maker, int id) : Desc(name, layout, maker, id)
{
    internal readonly long N = n;
}

internal sealed class MessageDesc<R> : MessageDesc where R : WireRecord
{
    public MessageDesc(long n, string name, long layout,
        Maker maker, int id) : base(n, name, layout, maker, id) { }
    internal override Array NewArray(int count) => new R[count];
    internal override Type RecordType => typeof(R);
}
