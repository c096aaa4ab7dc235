namespace Cardinal.Core;

/// <summary>
/// This core's own copy of the TypeScript <c>Device</c>, one device this person
/// owns, named, and the note the window sets beside its name.
/// </summary>
/// <param name="Name">
/// Its name: every device this person owns, named, so a listing shows one
/// of those instead of a key.
/// </param>
/// <param name="Note">The note the window sets beside its name.</param>
/// <param name="Seen">Whether it is online or offline.</param>
/// <param name="Key">
/// Tells apart two devices with the same name.
/// </param>
/// <param name="This">Whether this is the device it is read from.</param>
/// <param name="Unreadable">the reason a sweep of this device could not be read, absent when it could</param>
/// <param name="OldSoftware">
/// The warning shown when it runs a version too old to sync with this one,
/// or empty.
/// </param>
public sealed record Device(string Name, string Note, string Seen, Id Key = default, bool This = false,
    string Unreadable = "", string OldSoftware = "")
{
    /// <summary>
    /// This device is always "This device" and "Online", whatever its Power or Online flag says. A
    /// null Online reads as offline.
    /// </summary>
    public static Device From(Typed.Records.Device d) => new(
        d.Name,
        d.This == true ? "This device" :
            d.Power == "admin" || d.Power == "root" ? "Manages your other devices" :
            "One of your devices",
        d.This == true || d.Online == true ? "Online" : "Offline",
        new Id(d.Key),
        d.This == true,
        Words.UnreadableOf(d.Unreadable?.Says),
        d.OldSoftware == true
            ? "Runs an older version, which cannot sync with this one: update it."
            : "");
}
