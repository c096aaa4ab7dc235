using System.Windows.Automation;
using System.Windows.Controls;
using Cardinal.Core;

namespace Cardinal.Windows;

// Agrees to or confirms a recovery or a change of guardians for someone you guard: what to
// beware of, that it is understood, and the five words their new device shows them, which they
// read to you.
public sealed class HeedWindow : Dialog
{
    public HeedWindow(Heed act, string who, string caution, Func<string, Task<string>> cautionAsync,
        Func<bool, string, Task<string?>> heed) : base(act.Title(who))
    {
        var beware = Say(caution);
        var understood = new CheckBox { Content = "I understand", Margin = new(0, 0, 0, 8) };
        Stack.Children.Add(understood);
        var words = new TextBox { Margin = new(0, 0, 0, 8) };
        if (act.AsksWords())
        {
            Say("The five words " + who + " reads to you", 4);
            AutomationProperties.SetName(words, "The five words " + who + " reads to you");
            Stack.Children.Add(words);
        }
        var trouble = Trouble();
        var ok = Buttons(act.Go(), async (_, _) =>
        {
            if (await heed(understood.IsChecked == true, words.Text) is { } error)
                Tell(trouble, error);
            else
                DialogResult = true;
        });
        // Only once it is understood, and the words are all there where they are asked.
        void Can() => ok.IsEnabled = Guardians.CanGo(act, understood.IsChecked == true, words.Text);
        understood.Click += (_, _) => Can();
        words.TextChanged += (_, _) => Can();
        Can();
        // A caution not yet known is asked for as the window opens.
        if (caution.Length == 0)
            Loaded += async (_, _) => beware.Text = await cautionAsync(who);
    }
}
