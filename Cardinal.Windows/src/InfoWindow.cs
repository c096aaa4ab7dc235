/*
 * A plain window that shows the title as a heading, each given line as wrapped text, and a Close
 * button.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;

namespace Cardinal.Windows;

// A plain window that says something.
public class InfoWindow : Window
{
    public InfoWindow(string title, IEnumerable<string> lines)
    {
        Title = title; Width = 440; SizeToContent = SizeToContent.Height;
        ResizeMode = ResizeMode.NoResize; WindowStartupLocation = WindowStartupLocation.CenterScreen;

        var stack = new StackPanel { Margin = new(24, 20, 24, 20) };
        var heading = new TextBlock
        {
            Text = title, FontSize = 20, FontWeight = FontWeights.SemiBold,
            TextWrapping = TextWrapping.Wrap, Margin = new(0, 0, 0, 12),
        };
        // Marks the title as a top-level heading for screen readers.
        AutomationProperties.SetHeadingLevel(heading, AutomationHeadingLevel.Level1);
        stack.Children.Add(heading);
        foreach (var line in lines)
            stack.Children.Add(new TextBlock
            {
                Text = line, TextWrapping = TextWrapping.Wrap, Margin = new(0, 0, 0, 8),
            });

        // Being both the cancel and the default button, Close answers to both Escape and Enter.
        var close = new Button { Content = "Close", IsCancel = true, IsDefault = true, MinWidth = 90,
                                 HorizontalAlignment = HorizontalAlignment.Right, Margin = new(0, 16, 0, 0) };
        // Close is used rather than DialogResult, because setting DialogResult throws on a window
        // opened with Show, so this works whichever way the window is opened.
        close.Click += (_, _) => Close();
        stack.Children.Add(close);
        Content = stack;
        Loaded += (_, _) => Keyboard.Focus(close);
    }
}
