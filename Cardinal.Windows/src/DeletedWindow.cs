using System.Windows;
using System.Windows.Controls;
using Cardinal.Core;

namespace Cardinal.Windows;

// What was deleted from a folder, newest first as the service lists it: each can be put back.
public sealed class DeletedWindow : Dialog
{
    public DeletedWindow(AppModel model, string folder) : base(FileHistory.DeletedFrom(folder), 460)
    {
        var (list, trouble) = Listing();
        Loaded += async (_, _) =>
        {
            var (deleted, error) = await model.DeletedAsync(folder);
            Tell(trouble, error);
            foreach (var d in deleted)
            {
                var row = new StackPanel { Margin = new(0, 0, 0, 10) };
                row.Children.Add(new TextBlock { Text = d.Name, FontWeight = FontWeights.SemiBold });
                row.Children.Add(new TextBlock { Text = FileHistory.DeletedLine(d, DateTime.Now), Opacity = 0.7 });
                var restore = new Button { Content = "Restore", MinWidth = 80, Margin = new(0, 4, 0, 0), HorizontalAlignment = HorizontalAlignment.Left };
                // Put back, it is in the folder again and no longer among the deleted.
                restore.Click += async (_, _) => { if (await model.UndeleteAsync(folder, d, deleted)) Close(); };
                row.Children.Add(restore);
                list.Children.Add(row);
            }
        };
    }
}
