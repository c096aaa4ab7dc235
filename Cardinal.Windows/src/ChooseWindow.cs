/*
 * A dialog that lists people as check boxes, sometimes under a name field, and hands back the
 * ticked people's ids through Chosen and the trimmed name through GroupName once DialogResult is
 * true. Typing in the search field hides boxes whose names don't contain the text, ignoring case,
 * but a ticked box always stays in view. The confirm button is enabled only when a name is filled
 * in, where named asks for one, and at least atLeast boxes are ticked.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using Cardinal.Core;

namespace Cardinal.Windows;

// For a call or a group, where you can search for someone.
public sealed class ChooseWindow : Window
{
    private readonly TextBox name = new();
    private readonly TextBox search = new();
    private readonly StackPanel people = new();
    /// <summary>
    /// Each box is kept with its name and id, so Chosen and the search filter never have to read
    /// the box's Content back.
    /// </summary>
    private readonly List<(CheckBox Box, string Name, Id Id)> boxes = [];

    public string GroupName => name.Text.Trim();

    /// <summary>
    /// Worked out again on each read from the boxes' current state, in the order of the all list.
    /// </summary>
    public List<Id> Chosen => boxes.Where(b => b.Box.IsChecked == true).Select(b => b.Id).ToList();

    public ChooseWindow(string title, string button, bool named, List<(string Name, Id Id, string House)> all, int atLeast = 0)
    {
        Title = title; Width = 380; SizeToContent = SizeToContent.Height;
        ResizeMode = ResizeMode.NoResize; WindowStartupLocation = WindowStartupLocation.CenterScreen;
        AutomationProperties.SetName(name, "Name");
        AutomationProperties.SetName(search, "Find someone");

        // It starts enabled only when neither rule applies, because Can runs only on later events;
        // for example, named false and atLeast 0 leave it enabled for good.
        var ok = new Button { Content = button, IsDefault = true, MinWidth = 90, Margin = new(8, 0, 0, 0),
                              IsEnabled = !named && atLeast == 0 };
        ok.Click += (_, _) => { DialogResult = true; };
        var cancel = new Button { Content = "Cancel", IsCancel = true, MinWidth = 90 };

        // The button asks for both a name, where one is asked for, and enough people ticked.
        void Can() => ok.IsEnabled = (!named || GroupName.Length > 0) && Chosen.Count >= atLeast;
        name.TextChanged += (_, _) => Can();
        foreach (var (Name, Id, _) in all)
        {
            var box = new CheckBox { Content = Name, Margin = new(0, 3, 0, 3) };
            boxes.Add((box, Name, Id));
            people.Children.Add(box);
            // With atLeast 0 the count rule always holds, so ticks need no handler and only name
            // changes call Can.
            if (atLeast > 0)
            {
                box.Checked += (_, _) => Can();
                box.Unchecked += (_, _) => Can();
            }
        }

        search.TextChanged += (_, _) =>
        {
            foreach (var (box, Name, _) in boxes)
                box.Visibility = Name.Contains(search.Text.Trim(), StringComparison.CurrentCultureIgnoreCase)
                              || box.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
        };

        var stack = new StackPanel { Margin = new(16) };
        if (named)
        {
            stack.Children.Add(new TextBlock { Text = "Name", Margin = new(0, 0, 0, 4) });
            stack.Children.Add(name);
            stack.Children.Add(new TextBlock { Text = "Who is in it", Margin = new(0, 12, 0, 4) });
        }
        else
            stack.Children.Add(new TextBlock { Text = "Find someone", Margin = new(0, 0, 0, 4) });
        stack.Children.Add(search);
        stack.Children.Add(new ScrollViewer { Content = people, Height = 220, Margin = new(0, 6, 0, 0),
                                              VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
        stack.Children.Add(new StackPanel
        {
            Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new(0, 12, 0, 0), Children = { cancel, ok },
        });
        Content = stack;
        // Focus goes to whichever field is shown first.
        Loaded += (_, _) => Keyboard.Focus(named ? name : search);
    }
}
