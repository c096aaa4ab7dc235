using System.Windows;
using System.Windows.Controls;
using Cardinal.Core;

namespace Cardinal.Windows;

// A program's question: to use one of your things, to start something new, or to share. Shown
// beside the window, not over it; closed unanswered, nothing is sent.
public sealed class AppQuestionWindow : Dialog
{
    private readonly ListBox spaces = new() { MaxHeight = 200, Margin = new(0, 0, 0, 8) };
    private readonly List<(CheckBox Box, Id Id)> people = [];
    private readonly ComboBox roles = new() { ItemsSource = Simplified.Roles.Select(r => r.Says).ToList(), Margin = new(0, 4, 0, 8) };

    public AppQuestion Question { get; }

    /// <summary>
    /// The answer: null while there is none.
    /// </summary>
    public bool? Said { get; private set; }

    public Id? Space => (spaces.SelectedItem as AppSpace)?.Space;

    public IReadOnlyList<Id>? People => Question.AsksShare ? people.Where(p => p.Box.IsChecked == true).Select(p => p.Id).ToList() : null;

    public string? Role => Question.AsksShare ? Simplified.Roles[roles.SelectedIndex].Role : null;

    public AppQuestionWindow(AppQuestion q, List<(string Name, Id Id, string House)> sharable) : base(q.Title, 440)
    {
        Question = q;
        Say(q.Title).FontWeight = FontWeights.SemiBold;
        Say(q.AskedBy).Opacity = 0.7;
        if (q.What.Length > 0)
            Say(q.What);
        if (q.AsksSpace)
        {
            Say(Simplified.Which, 4);
            spaces.ItemsSource = q.Spaces;
            Stack.Children.Add(spaces);
        }
        if (q.AsksShare)
        {
            Say(Simplified.ShareWith, 4);
            foreach (var (name, id, _) in sharable)
            {
                var box = new CheckBox { Content = name, Margin = new(0, 0, 0, 4) };
                people.Add((box, id));
                Stack.Children.Add(box);
            }
            roles.SelectedIndex = q.RoleAt;
            Stack.Children.Add(roles);
        }
        var yes = Buttons(q.Yes, (_, _) => Answer(true), Simplified.DontAllow, (_, _) => Answer(false));
        void Can() => yes.IsEnabled = q.CanSayYes(Space, People?.Count ?? 0);
        spaces.SelectionChanged += (_, _) => Can();
        foreach (var (box, _) in people)
            box.Click += (_, _) => Can();
        Can();
    }

    void Answer(bool yes)
    {
        Said ??= yes;
        Close();
    }

    /// <summary>
    /// The question went away: the window closes with no answer.
    /// </summary>
    public void Withdraw() => Close();
}
