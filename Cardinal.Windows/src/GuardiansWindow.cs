using System.Windows.Automation;
using System.Windows.Controls;
using Cardinal.Core;

namespace Cardinal.Windows;

// Chooses your guardians from those who accepted, and how long they wait; the first time, with
// your 24 words. A total the service will not take is said here, and the window stays.
public sealed class GuardiansWindow : Dialog
{
    public GuardiansWindow(Guardians.Choosing choosing, List<(string Name, string Note)> able,
        Func<IReadOnlyList<string>, int, int, string, Task<string?>> choose) : base(choosing.Heading)
    {
        Say(choosing.Why);
        var boxes = able.Select(a => (Box: new CheckBox { Content = a.Name + " · " + a.Note, Margin = new(0, 0, 0, 6) }, a.Name)).ToList();
        foreach (var (box, _) in boxes)
            Stack.Children.Add(box);
        Say("How long they wait before anyone can take your place", 4);
        var wait = new ComboBox { ItemsSource = Guardians.Days.Select(d => Guardians.Wait(d * 86400L)).ToList(), SelectedIndex = 2, Margin = new(0, 0, 0, 8) };
        AutomationProperties.SetName(wait, "How long they wait");
        Stack.Children.Add(wait);
        var words = new TextBox { Margin = new(0, 0, 0, 8) };
        if (choosing.AsksWords)
        {
            Say("Your 24 words", 4);
            AutomationProperties.SetName(words, "Your 24 words");
            Stack.Children.Add(words);
        }
        var trouble = Trouble();
        Buttons(choosing.Button, async (_, _) =>
        {
            var chosen = boxes.Where(b => b.Box.IsChecked == true).Select(b => b.Name).ToList();
            if (chosen.Count == 0)
                return;
            // More than half of them must agree.
            if (await choose(chosen, Guardians.Least(chosen.Count), Guardians.Days[Math.Max(0, wait.SelectedIndex)], words.Text) is { } error)
                Tell(trouble, error);
            else
                DialogResult = true;
        });
    }
}
