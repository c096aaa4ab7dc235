namespace Cardinal.Windows;

// One part of the settings, as its list shows it; the key names its panel.
public sealed record RailEntry(string Key, string Label)
{
    public static IReadOnlyList<RailEntry> SettingsParts { get; } =
    [
        new("Profile", "Profile"),
        new("Devices", "Devices"),
        new("Conversations", "Conversations"),
        new("Recovery", "Recovery"),
        new("Storage", "Storage"),
        new("Helping", "Keeping messages for others"),
        new("Network", "Network"),
        new("Programs", "Programs"),
        new("General", "General"),
        new("AboutCardinal", "About Cardinal"),
    ];

    /// <summary>
    /// What the list shows of it.
    /// </summary>
    public override string ToString() => Label;
}
