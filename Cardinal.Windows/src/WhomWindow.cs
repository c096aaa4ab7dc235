/*
 * Shows one radio button for each name and passes the checked name to acceptFor; the window closes
 * only when that returns null, and otherwise shows the returned error and stays open for another
 * try.
 */
using System.Windows.Controls;
using Cardinal.Core;

namespace Cardinal.Windows;

// Says whose new device a guardian's recovery code is for, among those you guard.
public sealed class WhomWindow : Dialog
{
    public WhomWindow(List<string> names, Func<string, Task<string?>> acceptFor) : base("Whose device is this?")
    {
        Say(Guardians.WhomSays);
        var choices = names.Select(n => new RadioButton { Content = n, GroupName = "whom", Margin = new(0, 0, 0, 6) }).ToList();
        foreach (var choice in choices)
            Stack.Children.Add(choice);
        var trouble = Trouble();
        var ok = Buttons("Accept", async (_, _) =>
        {
            if (choices.FirstOrDefault(c => c.IsChecked == true)?.Content is not string who)
                return;
            if (await acceptFor(who) is { } error)
                Tell(trouble, error);
            else
                DialogResult = true;
        });
        // Accept starts disabled, and any choice's Checked event enables it; nothing turns it off
        // again.
        ok.IsEnabled = false;
        foreach (var choice in choices)
            choice.Checked += (_, _) => ok.IsEnabled = true;
    }
}
