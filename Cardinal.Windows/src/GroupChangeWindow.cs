/*
 * A dialog that offers roles from Succession.Roles as radio buttons, sometimes with an editable
 * name, and hands back the answer through Role and Named. The radio whose role equals now starts
 * checked. When roles includes "reader", a note on lower roles is added, with
 * CallGroups.ReplacesLine for the group when group is not empty. OK stores the checked radio's
 * role and sets DialogResult to true.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using Cardinal.Core;

namespace Cardinal.Windows;

// One small window with a choice of role and, when one is given, a name to
// go with it.
public sealed class GroupChangeWindow : Window
{
    /// <summary>
    /// Null until OK is pressed, and still null after OK if no radio is checked.
    /// </summary>
    public string Role { get; private set; }

    private readonly TextBox named;
    /// <summary>
    /// Null when no name was passed in, since the box is then never made.
    /// </summary>
    public string Named => named?.Text.Trim();

    public GroupChangeWindow(string title, string says, string answer,
                             IReadOnlyList<string> roles = null, string now = "",
                             string group = "", string name = null)
    {
        Title = title; Width = 420; SizeToContent = SizeToContent.Height;
        ResizeMode = ResizeMode.NoResize; WindowStartupLocation = WindowStartupLocation.CenterScreen;

        var stack = new StackPanel { Margin = new(16) };
        stack.Children.Add(new TextBlock { Text = title, FontWeight = FontWeights.SemiBold,
                                           TextWrapping = TextWrapping.Wrap, Margin = new(0, 0, 0, 8) });
        // Only a null name leaves out the name field; an empty string still shows one, empty.
        if (name is not null)
        {
            named = new TextBox { Text = name, Margin = new(0, 0, 0, 10) };
            // The given name starts selected, so typing replaces it.
            named.SelectAll();
            AutomationProperties.SetName(named, "Name");
            stack.Children.Add(new TextBlock { Text = "Name", Margin = new(0, 0, 0, 4) });
            stack.Children.Add(named);
        }
        stack.Children.Add(new TextBlock { Text = says, TextWrapping = TextWrapping.Wrap, Margin = new(0, 0, 0, 10) });

        var choices = new List<(RadioButton Choice, string Role)>();
        // Radios follow the order of Succession.Roles, not of roles. Only roles found in both
        // appear, and a null roles list gives no radios.
        foreach (var (role, roleName, roleSays) in Succession.Roles.Where(r => roles is not null && roles.Contains(r.Role)))
        {
            var radio = new RadioButton { Content = roleName + ": " + roleSays, GroupName = "role", IsChecked = role == now,
                                          Margin = new(0, 0, 0, 6) };
            choices.Add((radio, role));
            stack.Children.Add(radio);
        }

        // The null check means a missing roles list shows no note.
        if (roles?.Contains("reader") == true)
            stack.Children.Add(new TextBlock
            {
                Text = group.Length > 0
                    ? "A lower role moves the group on, as taking someone out does: everyone's devices "
                        + "follow by themselves, and the group carries on as it was. " + CallGroups.ReplacesLine(group)
                    : "A lower role moves the group on, as taking someone out does: everyone's devices "
                        + "follow by themselves, and the group carries on as it was.",
                TextWrapping = TextWrapping.Wrap, Opacity = 0.7, FontSize = 12,
                Margin = new(0, 4, 0, 6),
            });

        var ok = new Button { Content = answer, IsDefault = true, MinWidth = 90, Margin = new(8, 0, 0, 0) };
        ok.Click += (_, _) =>
        {
            // When nothing is checked, FirstOrDefault gives the default tuple, whose Role is null.
            Role = choices.FirstOrDefault(c => c.Choice.IsChecked == true).Role;
            DialogResult = true;
        };
        var cancel = new Button { Content = "Cancel", IsCancel = true, MinWidth = 90 };

        stack.Children.Add(new StackPanel
        {
            Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new(0, 8, 0, 0), Children = { cancel, ok },
        });
        Content = stack;
        // The cast lets the name box and the Cancel button share one type for the null-coalescing
        // choice.
        Loaded += (_, _) => Keyboard.Focus(named ?? (IInputElement)cancel);
    }
}
