using System.Text.Json;

using Cardinal.Core.Typed;
using Records = Cardinal.Core.Typed.Records;

namespace Cardinal.Core;

/// <summary>
/// What a store says it holds, or why it was refused.
/// </summary>
public sealed record Store(string Kind, string WrittenBy = "", string Refusal = "",
    bool Identity = false, long Spaces = 0, long Bytes = 0, long Local = 0)
{
    /// <summary>
    /// Only "other" and "unreadable" count as refused.
    /// </summary>
    public bool Refused => Kind is "other" or "unreadable";

    /// <summary>Refused as another's, and it names "earlier" as who wrote it.</summary>
    public bool Earlier => Kind == "other" && WrittenBy == "earlier";

    /// <summary>Reads what a store said; an empty store when it can't be read.</summary>
    public static Store Said(byte[] said)
    {
        // Only these three failures give the empty store, whose empty Kind is not refused. Any
        // other exception goes to the caller.
        try { return From(Wire.Said<Records.Program.Store>(Descs.P_STORE, said)); }
        catch (Exception e) when (e is ServiceError or Malformed or NotAsDeclared) { return new("", "", "", false, 0, 0, 0); }
    }

    /// <summary>
    /// Bytes counts saved and unsaved together; 100 saved and 20 unsaved give 120. A missing writer
    /// or refusal becomes "".
    /// </summary>
    public static Store From(Records.Program.Store s) => new(
        s.Store_, s.WrittenBy ?? "", s.Refusal ?? "", s.Holds.Identity,
        s.Holds.Spaces, s.Holds.Bytes + s.Holds.UnsavedBytes, s.Holds.Local);
}
