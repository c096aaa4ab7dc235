using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;

namespace Cardinal.Windows;

// The window's own colours for a light or a dark look: the bubbles of the conversation. The rest
// follows the theme.
public static class Tones
{
    /// <summary>
    /// The theme chosen in General, or Windows' own setting for apps while it follows the system.
    /// </summary>
    public static bool Dark() => Application.Current.ThemeMode.Value switch
    {
        "Dark" => true,
        "Light" => false,
        _ => Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize")
            ?.GetValue("AppsUseLightTheme") is 0,
    };

    public static void Apply(bool dark)
    {
        var resources = Application.Current.Resources;
        resources["MineBubbleBrush"] = new SolidColorBrush(dark ? Color.FromRgb(0x1F, 0x4E, 0x79) : Color.FromRgb(0xCF, 0xE4, 0xFA));
        resources["TheirBubbleBrush"] = new SolidColorBrush(dark ? Color.FromRgb(0x3A, 0x3A, 0x3A) : Color.FromRgb(0xF0, 0xF0, 0xF0));
    }
}
