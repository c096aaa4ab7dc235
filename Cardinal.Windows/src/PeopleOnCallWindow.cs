using System.Windows;
using System.Windows.Controls;
using Cardinal.Core;

namespace Cardinal.Windows;

// Who is in a group's call, with a ring for each one not on it, and the way on to adding people.
public sealed class PeopleOnCallWindow : Dialog
{
    /// <summary>
    /// True when it was closed to add people.
    /// </summary>
    public bool Adding { get; private set; }

    public PeopleOnCallWindow(AppModel model, string title, Func<CallPerson, Task> ring) : base(title, 400)
    {
        foreach (var p in model.CallPeople)
        {
            var row = new DockPanel { Margin = new(0, 0, 0, 6) };
            if (p.CanRing)
            {
                var again = new Button { Content = "Ring", MinWidth = 70, Margin = new(8, 0, 0, 0) };
                System.Windows.Automation.AutomationProperties.SetName(again, p.RingName);
                DockPanel.SetDock(again, Dock.Right);
                again.Click += async (_, _) => { again.IsEnabled = false; await ring(p); };
                row.Children.Add(again);
            }
            row.Children.Add(new TextBlock { Text = p.Standing.Length > 0 ? p.Label + " · " + p.Standing : p.Label, VerticalAlignment = VerticalAlignment.Center });
            Stack.Children.Add(row);
        }
        if (model.AddWhy.Length > 0)
            Say(model.AddWhy);
        var add = Buttons("Add people…", (_, _) => { Adding = true; DialogResult = true; }, "Close");
        add.Visibility = model.AddPeopleShown ? Visibility.Visible : Visibility.Collapsed;
        add.IsEnabled = model.AddPeopleEnabled;
    }
}
