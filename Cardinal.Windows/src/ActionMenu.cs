using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Cardinal.Windows;

// A menu of things to do, opened at the control it is about.
public static class ActionMenu
{
    /// <summary>
    /// One action: its words, what it does, what a screen reader adds, whether it cannot be undone
    /// (said in red), and an icon font's glyph to go before it.
    /// </summary>
    public sealed class Item(string label, Action act, string? help = null, bool danger = false, string icon = "")
    {
        public string Label => label;
        public Action Act => act;
        public string? Help => help;
        public bool Danger => danger;
        public string Icon => icon;
    }

    public static void Show(UIElement target, PlacementMode placement, IReadOnlyList<Item> items, string name)
    {
        var menu = new ContextMenu { PlacementTarget = target, Placement = placement };
        AutomationProperties.SetName(menu, name);
        foreach (var item in items)
        {
            var entry = new MenuItem
            {
                Header = item.Label,
                Icon = new TextBlock { Text = item.Icon, FontFamily = new FontFamily("Segoe Fluent Icons, Segoe MDL2 Assets") },
            };
            if (item.Danger)
                entry.Foreground = Brushes.Firebrick;
            if (item.Help != null)
                AutomationProperties.SetHelpText(entry, item.Help);
            entry.Click += (_, _) => item.Act();
            menu.Items.Add(entry);
        }
        menu.IsOpen = true;
    }
}
