using static Cardinal.Core.Typed.Records;

namespace Cardinal.Core;

/// <summary>The wording for how long history is kept on this device and for
/// emptying it, in one place so that every screen says it alike.
/// </summary>
public static class HistoryCost
{
    /// <summary>The period, in days, that is suggested.</summary>
    public const long Suggested = 30;

    public const string Why =
        "Old versions of files, and what was deleted, stay for a while so that " +
        "they can be restored. After that they are dropped from this device. " +
        "A chat can keep its own period; everything else keeps this device's.";

    public const string EverySpace = "Everything";
    public const string NoChats =
        "No chat keeps anything on this device yet.";

    public const string EmptyHow =
        "Empty now drops every old version this device keeps, at once. It " +
        "cannot be undone. Your other devices and the people you share with " +
        "keep their own copies.";

    public const string EmptyAll = "Empty now, on this device";
    public const string EmptyOne = "Empty now";
    public const string YesEmpty = "Yes, empty it";

    /// <summary>This device's spaces whose name is one of the chats, and those
    /// left over, both in the order they were given.</summary>
    public static (List<SpaceUsage> InOrder, List<SpaceUsage> Others) ByChat(
        IEnumerable<SpaceUsage> all, IEnumerable<string> chats)
    {
        // A set, so a chat listed twice counts once; matching is exact and case-sensitive.
        var names = chats.ToHashSet();
        // Read once into a list so both passes see the same spaces; each space lands in exactly
        // one of the two.
        var shown = all.ToList();
        return (shown.Where(u => names.Contains(u.Name)).ToList(),
                shown.Where(u => !names.Contains(u.Name)).ToList());
    }

    /// <summary>
    /// A null space means every space on this device.
    /// </summary>
    public static string Asked(string? space) => space is null
        ? "Empty all history on this device now? It cannot be undone."
        : $"Empty the history of {space} on this device now? It cannot be undone.";

    /// <summary>A number of days, in words: "1 day", "7 days".</summary>
    public static string Days(long n) => n == 1 ? "1 day" : $"{n} days";

    /// <summary>What the person typed as a period, in the backend's words:
    /// "forever" for all history, or a number of days; null where it is
    /// neither, blank included.</summary>
    public static string? Keep(string typed)
    {
        // Trimmed and lowered with the invariant culture, so " Forever " and "ALL" still mean
        // forever.
        var word   = typed.Trim().ToLowerInvariant();
        var forever = word is "forever" or "always" or "all";
        if (forever) return "forever";
        // Negatives, blanks, decimals and values past long's range give null. The number is
        // written back as parsed, so "007" becomes "7" and "0" stays "0".
        return long.TryParse(word, out var days) && days >= 0 ? $"{days}" : null;
    }

    /// <summary>Where it stands once a change is made.</summary>
    public static string Kept(string? period, string? space) => space is null
        ? period is null ? "All history is kept on this device."
                         : $"History is kept for {period} on this device."
        : period is null ? $"All history of {space} is kept on this device."
                         : $"History of {space} is kept for {period} on this device.";

    public static string Emptied(HistoryEmptyReply r, string? space) =>
        Emptied(r.Objects, r.Bytes, space);

    /// <summary>How much history was dropped, or that nothing was.</summary>
    internal static string Emptied(long n, long bytes, string? space)
    {
        var where = space is null ? "on this device" : $"from {space} on this device";
        // The count alone decides: with zero objects, the bytes are never shown.
        return n == 0 ? $"Nothing to drop {where}."
                      : $"Dropped {Words.Size(bytes)} of history {where}.";
    }

    /// <summary>Every space on this device that has an id.</summary>
    public static List<SpaceUsage> All(IEnumerable<SpaceUsageReply> pages) =>
        pages.SelectMany(p => p.Spaces).Select(SpaceUsage.From)
             .Where(u => u.Space.Length > 0).ToList();
}
