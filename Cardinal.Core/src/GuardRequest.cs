namespace Cardinal.Core;

/// <summary>
/// A request to guard the named account, with the line that describes it.
/// </summary>
public sealed record GuardRequest(string Name, string Line)
{
    public string AcceptName => $"Accept guarding {Name}";

    /// <summary>
    /// Displays as its line, not the generated record member listing.
    /// </summary>
    public override string ToString() => Line;
}
