using System.Windows;
using System.Windows.Controls;
using Cardinal.Core;

namespace Cardinal.Windows;

// A file's versions, newest first: each can be opened as it was, or made the file again.
public sealed class VersionsWindow : Dialog
{
    public VersionsWindow(AppModel model, string name, string path) : base("Versions of " + name, 460)
    {
        var (list, trouble) = Listing();
        Loaded += async (_, _) =>
        {
            var (versions, cannot) = await model.VersionsAsync(path);
            Tell(trouble, cannot);
            foreach (var v in FileHistory.Shown(versions))
            {
                var row = new StackPanel { Margin = new(0, 0, 0, 10) };
                row.Children.Add(new TextBlock { Text = FileHistory.VersionTitle(v, DateTime.Now), FontWeight = FontWeights.SemiBold });
                row.Children.Add(new TextBlock { Text = FileHistory.VersionLine(v), Opacity = 0.7 });
                var open = new Button { Content = "Open", MinWidth = 80, Margin = new(0, 4, 8, 0) };
                open.Click += async (_, _) => await model.OpenVersionAsync(path, name, v.Version);
                var restore = new Button { Content = "Restore", MinWidth = 80, Margin = new(0, 4, 0, 0), IsEnabled = !v.Current };
                // Restored, the file has a new newest version, so the list is out of date.
                restore.Click += async (_, _) => { if (await model.RestoreVersionAsync(path, v.Version)) Close(); };
                row.Children.Add(new StackPanel { Orientation = Orientation.Horizontal, Children = { open, restore } });
                list.Children.Add(row);
            }
        };
    }
}
