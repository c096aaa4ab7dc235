namespace Cardinal.Core;

/// <summary>
/// Cardinal's record of a change a device made, identified by its fingerprint.
/// </summary>
public sealed record OwnChange(string Fingerprint, string Line, string Objected, bool CanObject)
{
    /// <summary>
    /// Displays as its line instead of the generated record member listing.
    /// </summary>
    public override string ToString() => Line;
}
