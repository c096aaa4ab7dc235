/*
 * A dialog for picking one person from a searchable list, with an optional message, handed back
 * through Chosen and Message once DialogResult is true. Fill rebuilds the list from all each time
 * the search text changes, and tags every item with that person's name and id. A selection sets
 * Chosen from the tag and enables the share button only while someone is chosen. Message is
 * returned as typed, not trimmed.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using Cardinal.Core;

namespace Cardinal.Windows;

public sealed class ShareWindow : Window
{
    private readonly TextBox search = new();
    private readonly ListBox people = new() { Height = 220 };
    private readonly TextBox message = new();
    /// <summary>
    /// The full list is kept so that each search filters all of it, not the last result.
    /// </summary>
    private readonly List<(string Name, Id Id, string House)> all;

    public (string Name, Id Id)? Chosen { get; private set; }

    public string Message => message.Text;

    public ShareWindow(string title, string button, List<(string Name, Id Id, string House)> all)
    {
        this.all = all;
        Title = title; Width = 380; SizeToContent = SizeToContent.Height;
        ResizeMode = ResizeMode.NoResize; WindowStartupLocation = WindowStartupLocation.CenterScreen;
        AutomationProperties.SetName(search, "Find someone");
        AutomationProperties.SetName(message, "A message, if you like");

        var share = new Button { Content = button, IsDefault = true, MinWidth = 90, Margin = new(8, 0, 0, 0), IsEnabled = false };
        share.Click += (_, _) => { DialogResult = true; };
        var cancel = new Button { Content = "Cancel", IsCancel = true, MinWidth = 90 };

        search.TextChanged += (_, _) => Fill();
        people.SelectionChanged += (_, _) =>
        {
            // The Tag was stored as a (string, Id) tuple; any other selection, or none, leaves
            // Chosen null.
            Chosen = people.SelectedItem is ListBoxItem i && i.Tag is ValueTuple<string, Id> who ? who : null;
            share.IsEnabled = Chosen is not null;
        };

        Content = new StackPanel
        {
            Margin = new(16),
            Children =
            {
                new TextBlock { Text = "Find someone", Margin = new(0, 0, 0, 4) },
                search,
                people,
                new TextBlock { Text = "A message, if you like", Margin = new(0, 10, 0, 4) },
                message,
                new StackPanel
                {
                    Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right,
                    Margin = new(0, 12, 0, 0), Children = { cancel, share },
                },
            },
        };
        // The first Fill fills the list before anything is typed.
        Fill();
        Loaded += (_, _) => Keyboard.Focus(search);
    }

    private void Fill()
    {
        // Clearing the items drops any selection, which through SelectionChanged sets Chosen to
        // null and disables the button.
        people.Items.Clear();
        // Houses are counted over all people, not the filtered ones, so labels don't come and go
        // while typing; houses A, A, B give two, so names are shown with their house.
        var label = all.Select(p => p.House).Distinct().Count() > 1;
        foreach (var p in all.Where(p => p.Name.Contains(search.Text.Trim(), StringComparison.CurrentCultureIgnoreCase)))
            people.Items.Add(new ListBoxItem
            {
                Content = label ? $"{p.Name}  ·  {p.House}" : p.Name,
                Tag = (p.Name, p.Id),
            });
    }
}
