namespace Cardinal.Core.Typed;

// A request record, which names its own reply handling through its desc.
public abstract class Args<R> : WireRecord where R : WireRecord
{
    private protected Args(RequestDesc<R> request) : base(request) { }

    // The request's own desc.
    internal RequestDesc<R> Request => (RequestDesc<R>)WireDesc;
    // The desc's own name.
    public string RequestName => WireDesc.Name;
}

// Done: the record of nothing.
public sealed class Done : WireRecord
{
    /// <summary>
    /// The private constructor makes One the only Done. Its desc has no fields, so WireValues
    /// writes nothing.
    /// </summary>
    private Done() : base(Desc.Done) { }
    internal static readonly Done One = new();
    internal override void WireValues(Slot[] v) { }
}

public sealed class NotAsDeclared : Exception
{
    public NotAsDeclared(string why) : base(why) { }
}
