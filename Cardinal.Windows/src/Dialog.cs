using System.Windows;
using System.Windows.Controls;

namespace Cardinal.Windows;

// What the small windows written after ChooseWindow share: their size and place, a column of
// parts, and a row of buttons to end it.
public abstract class Dialog : Window
{
    protected readonly StackPanel Stack = new() { Margin = new(16) };

    protected Dialog(string title, double width = 420)
    {
        Title = title; Width = width; SizeToContent = SizeToContent.Height;
        ResizeMode = ResizeMode.NoResize; WindowStartupLocation = WindowStartupLocation.CenterScreen;
        Content = Stack;
    }

    /// <summary>
    /// A wrapped line of text, added to the column.
    /// </summary>
    protected TextBlock Say(string text, double below = 8)
    {
        var line = new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, Margin = new(0, 0, 0, below) };
        Stack.Children.Add(line);
        return line;
    }

    /// <summary>
    /// A line kept for what went wrong, hidden until there is something in it.
    /// </summary>
    protected TextBlock Trouble()
    {
        var line = Say("");
        line.Foreground = System.Windows.Media.Brushes.Firebrick;
        line.Visibility = Visibility.Collapsed;
        return line;
    }

    /// <summary>
    /// A scrolling list, a line for what went wrong, and Close under them.
    /// </summary>
    protected (StackPanel List, TextBlock Trouble) Listing()
    {
        var list = new StackPanel();
        Stack.Children.Add(new ScrollViewer { Content = list, MaxHeight = 360, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
        var trouble = Trouble();
        var close = new Button { Content = "Close", IsCancel = true, MinWidth = 90, HorizontalAlignment = HorizontalAlignment.Right };
        close.Click += (_, _) => Close();
        Stack.Children.Add(close);
        return (list, trouble);
    }

    protected static void Tell(TextBlock line, string? text)
    {
        line.Text = text ?? "";
        line.Visibility = string.IsNullOrEmpty(text) ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>
    /// Cancel and the answer, at the end. Without a click of its own the answer closes the window
    /// with a yes, and cancel closes it.
    /// </summary>
    protected Button Buttons(string answer, RoutedEventHandler? click = null, string cancel = "Cancel", RoutedEventHandler? cancelled = null)
    {
        var ok = new Button { Content = answer, IsDefault = true, MinWidth = 90, Margin = new(8, 0, 0, 0) };
        ok.Click += click ?? ((_, _) => DialogResult = true);
        var no = new Button { Content = cancel, IsCancel = true, MinWidth = 90 };
        // Close as well as IsCancel, so a window shown without ShowDialog closes too.
        no.Click += cancelled ?? ((_, _) => Close());
        Stack.Children.Add(new StackPanel
        {
            Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new(0, 12, 0, 0), Children = { no, ok },
        });
        return ok;
    }
}
