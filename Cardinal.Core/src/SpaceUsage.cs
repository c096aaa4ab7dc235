using static Cardinal.Core.Typed.Records;

namespace Cardinal.Core;

/// <summary>What one space on this device costs, kept in your own words.
/// Sizes arrive as bytes from the backend; <see cref="Line"/> reads them in a
/// real unit.
/// <para>
/// A space with no name reads as "A space".
/// </para>
/// </summary>
public sealed record SpaceUsage(Id Space, string Name, long Live, long History,
                                long Log, bool Full, string Retention,
                                long? Days)
{
    /// <summary>
    /// Name is stored in its friendly form, so any later match on Name sees that form and not the
    /// backend's.
    /// </summary>
    public static SpaceUsage From(Typed.Records.SpaceUsage u) => new(
        new Id(u.Space), Friendly(u.Name), u.LiveBytes, u.HistoryBytes,
        u.LogBytes, u.Full, u.Retention, u.HistoryDays);

    /// <summary>
    /// Matching is exact and case-sensitive: only "account" and "files" are reworded, null and ""
    /// read "A space", and any other name stays as it is.
    /// </summary>
    public static string Friendly(string name) => name switch
    {
        null or "" => "A space",
        "account" => "Your contacts and settings",
        "files" => "Your files",
        _ => name
    };

    /// <summary>The size as this device has it, in pieces.</summary>
    public string Line =>
        $"Files {Words.Size(Live)}, history {Words.Size(History)}, log {Words.Size(Log)}";

    /// <summary>
    /// "history-days" with no Days, and any retention not listed here, read as an empty string.
    /// </summary>
    public string Keeps => Retention switch
    {
        "history-days"       when Days is { } d => "History kept for " + HistoryCost.Days(d),
        "history"            => "All history kept",
        "full"               => "No history kept",
        "on-demand"          => "Kept on demand: history is not kept",
        _                    => ""
    };

    /// <summary>Whose side of the amount this is.</summary>
    public string Holds => Full ? "" : "Counted for what this device holds of it.";

    public override string ToString() => Name + ": " + Line;
}
