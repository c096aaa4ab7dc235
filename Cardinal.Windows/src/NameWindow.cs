using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;

namespace Cardinal.Windows;

// Asks for a name: a new folder's, a file's or a device's.
public sealed class NameWindow : Dialog
{
    private readonly TextBox name = new();

    private NameWindow(string title, string initial, string button) : base(title, 380)
    {
        name.Text = initial;
        // Selected, so typing replaces it outright.
        name.SelectAll();
        AutomationProperties.SetName(name, "Name");
        Say("Name", 4);
        Stack.Children.Add(name);
        Buttons(button);
        Loaded += (_, _) => Keyboard.Focus(name);
    }

    /// <summary>
    /// The name typed, trimmed; null when cancelled.
    /// </summary>
    public static string? Ask(Window owner, string title, string initial, string button)
    {
        var window = new NameWindow(title, initial, button) { Owner = owner };
        return window.ShowDialog() == true ? window.name.Text.Trim() : null;
    }
}
