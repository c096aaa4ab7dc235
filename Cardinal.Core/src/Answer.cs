using Cardinal.Core.Typed;

namespace Cardinal.Core;

/// <summary>One typed answer — what a screen shows the person to say, and the typed requests it
/// carries, in order.</summary>
public sealed record Answer(string Words, IReadOnlyList<WireRecord> Requests, bool Suggested = false)
{
    /// <summary>
    /// Declaring this explicitly replaces the generated property; it still starts from the
    /// constructor argument.
    /// </summary>
    public IReadOnlyList<WireRecord> Requests { get; init; } = Requests;

    /// <summary>
    /// ToList enumerates the requests once and copies them, so later changes to the source do not
    /// reach the answer.
    /// </summary>
    public static Answer All(string words, IEnumerable<WireRecord> requests)
        => new(words, requests.ToList());

    public static Answer Of(string words, WireRecord request) => new(words, [request]);

    /// <summary>One option marked as the suggested one.</summary>
    public static Answer First(string words, WireRecord request) => Of(words, request) with { Suggested = true };

    /// <summary>The wire name of the first request, or "" when there is none.</summary>
    public string Cmd => Requests.Count > 0 ? Requests[0].WireName : "";

    /// <summary>
    /// Requests must match element by element and in order, using each WireRecord's own equality.
    /// </summary>
    public bool Equals(Answer? o) =>
        o is not null
        && Words == o.Words
        && Suggested == o.Suggested
        && Requests.SequenceEqual(o.Requests);

    /// <summary>
    /// Only the request count is hashed, which stays consistent with the content comparison in
    /// Equals.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(Words, Suggested, Requests.Count);
}
