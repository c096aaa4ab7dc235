/*
 * Extends the record schema for requests with a tag, paging settings, two flags and the reply's
 * schema. Comma-separated field names are resolved lazily to field indexes: OnePage against the
 * request's own fields and Lists against the reply's. Each result is cached after its first
 * successful read. A request is never a list element, so NewArray throws.
 */
namespace Cardinal.Core.Typed;

// A request's schema: `lists` names the reply's paged fields and
// `one_page` the request's own, each comma-separated; a name that is
// not a field throws when first read.
internal abstract class RequestDesc : Desc
{
    internal readonly long N;
    internal readonly Page Page;
    internal readonly bool Stream;
    internal readonly bool Own;
    private readonly string lists, onePage;
    private int[] listsAt, onePageAt;

    // The reply's desc, untyped.
    internal abstract Desc ReplyDesc { get; }

    protected RequestDesc(long n, string name, Page page,
        string lists, string onePage, bool stream, bool own, long layout,
        Maker maker, int id) : base(name, layout, maker, id)
    {
        this.lists = lists; this.onePage = onePage;
        N = n; Page = page; Stream = stream; Own = own;
    }

    /// <summary>
    /// Empty entries are dropped, so "" gives an empty array, but spaces are kept, so "after,
    /// limit" looks up " limit" and throws. The throw comes before the cache is assigned, so every
    /// later read throws again.
    /// </summary>
    internal int[] OnePage => onePageAt ??= onePage.Split(',',
        StringSplitOptions.RemoveEmptyEntries).Select(a =>
    {
        var at = IndexOf(a);
        return at >= 0 ? at : throw new InvalidOperationException(
            $"{Name} has no {a}");
    }).ToArray();

    /// <summary>
    /// These scan the fields on each read and give -1 when the schema has no field of that name.
    /// </summary>
    internal int After => IndexOf("after");
    internal int Before => IndexOf("before");
    internal int Limit => IndexOf("limit");

    internal int More => ReplyDesc.IndexOf("more");
    internal int Next => ReplyDesc.IndexOf("next");

    internal int[] Lists => listsAt ??= lists.Split(',',
        StringSplitOptions.RemoveEmptyEntries).Select(l =>
    {
        var at = ReplyDesc.IndexOf(l);
        return at >= 0 ? at : throw new InvalidOperationException(
            $"{Name} pages {l}");
    }).ToArray();

    internal override Array NewArray(int count) =>
        throw new InvalidOperationException(
            "a request is not in a list");
    internal override Type RecordType => typeof(WireRecord);
}

internal sealed class RequestDesc<R> : RequestDesc where R : WireRecord
{
    // The request's reply.
    internal readonly Desc<R> Reply;

    public RequestDesc(long n, string name, Page page,
        string lists, string onePage, Desc<R> reply, bool stream,
        bool own, long layout, Maker maker, int id) :
        base(n, name, page, lists, onePage, stream, own, layout, maker, id) { Reply = reply; }
    internal override Desc ReplyDesc => Reply;
}
