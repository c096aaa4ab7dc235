/*
 * Handles the window's clicks, key presses and drops for calls, naming, network and history
 * settings, hosting, guarded recovery and the file list. Most handlers check what the sender or
 * its DataContext or Tag holds and pass it to the matching async method on `model`. Some first
 * open a dialog, such as a file picker, HostWindow, ShareWindow or HeedWindow, and act on what it
 * returns. The fields `wholePicture` and `keepFor` keep view choices from one call to the next.
 * `Busy` greys the pressed controls while the model's work runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Cardinal.Core;
using Microsoft.Win32;

namespace Cardinal.Windows;

public partial class MainWindow : Window
{
    /// <summary>
    /// Switches their video between showing the whole picture (Uniform, with bars) and filling the
    /// room (UniformToFill, cropped), then tells the video the new viewport. Group video ignores
    /// the toggle.
    /// </summary>
    private async void OnWholePicture(object sender, MouseButtonEventArgs e)
    {
        if (sound?.Video is { Group: true })
            return;
        wholePicture = !wholePicture;
        TheirVideo.Stretch = wholePicture ? Stretch.Uniform : Stretch.UniformToFill;
        await SayViewportAsync();
    }

    private async Task SayViewportAsync()
    {
        // Reports only for a one-to-one video that is showing during a call with video.
        if (sound?.Video is not { Group: false, Showing: true } video
            || !model.CallHasVideo)
            return;
        // In whole-picture mode with a known shape, the picture's own size is reported; otherwise
        // the room's laid-out size. For example, a 640×480 shape in a 1000×500 room reports
        // 640×480 in whole mode and 1000×500 in fill mode.
        if (wholePicture && theirShape is { } shape)
            await video.SayViewportAsync(shape.Width, shape.Height);
        else
            await video.SayViewportAsync(TheirVideoRoom.ActualWidth,
                TheirVideoRoom.ActualHeight);
    }

    /// <summary>
    /// Reuses the caller's bitmap and replaces it through `ref` only when it is missing or the
    /// picture's size changed. Bgra32 has four bytes per pixel, so the stride is Width*4: 2560
    /// bytes for a row 640 wide.
    /// </summary>
    private static void Draw(ref System.Windows.Media.Imaging.WriteableBitmap? bitmap,
        Picture p)
    {
        if (bitmap == null || bitmap.PixelWidth != p.Width
            || bitmap.PixelHeight != p.Height)
            bitmap = new System.Windows.Media.Imaging.WriteableBitmap(
                p.Width, p.Height, 96, 96, PixelFormats.Bgra32, null);
        bitmap.WritePixels(new Int32Rect(0, 0, p.Width, p.Height), p.Bgra, p.Width * 4, 0);
    }

    private async void OnRename(object sender, RoutedEventArgs e) =>
        await model.RenameAsync();

    private async void OnClearName(object sender, RoutedEventArgs e) =>
        await model.ClearNameAsync();

    private async void OnSetPicture(object sender, RoutedEventArgs e)
    {
        if (model.Current is not Person person)
            return;
        // A non-empty CARDINAL_UI_PICK is taken as the picture path and no dialog is shown.
        var path = Environment.GetEnvironmentVariable("CARDINAL_UI_PICK");
        if (string.IsNullOrEmpty(path))
        {
            var open = new OpenFileDialog
            {
                Title = "A picture for " + person.Name,
                Filter = "Pictures|*.jpg;*.jpeg;*.png;*.gif;*.webp;*.bmp|All files|*.*"
            };
            // ShowDialog returns false or null when the dialog is cancelled or closed, and then
            // nothing changes.
            if (open.ShowDialog(this) != true)
                return;
            path = open.FileName;
        }
        await model.SetPictureAsync(person.Id, path);
    }

    private async void OnClearPicture(object sender, RoutedEventArgs e)
    {
        // An empty path clears the current person's picture.
        if (model.Current is Person person)
            await model.SetPictureAsync(person.Id, "");
    }

    private async void OnSaveMyName(object sender, RoutedEventArgs e) =>
        await Busy((Button)sender, [], () => model.SaveMyNameAsync());

    private async void OnMyNameKey(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            // Marking Enter handled stops it from going on to other handlers once the name is
            // being saved.
            e.Handled = true;
            await model.SaveMyNameAsync();
        }
    }

    private async void OnNamingKey(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            e.Handled = true;
            await model.RenameAsync();
        }
    }

    private async void OnDirect(object sender, RoutedEventArgs e) =>
        await model.RegardAsync("trust");

    private async void OnNetworkNo(object sender, RoutedEventArgs e) =>
        await model.AnswerNetworkAsync(false);

    private async void OnNetworkYes(object sender, RoutedEventArgs e) =>
        await model.AnswerNetworkAsync(true);

    /// <summary>
    /// True only for a CheckBox that is ticked; an unticked or indeterminate box, or any other
    /// sender, gives false.
    /// </summary>
    private static bool Ticked(object sender) => (sender as CheckBox)?.IsChecked == true;

    private async void OnMyNetwork(object sender, RoutedEventArgs e) =>
        await model.AnswerNetworkAsync(Ticked(sender));

    /// <summary>
    /// The second argument tells the model which box changed: false for asking routers, true for
    /// this device asking.
    /// </summary>
    private async void OnAskRouters(object sender, RoutedEventArgs e) =>
        await model.SetRoutersAsync(Ticked(sender), false);

    private async void OnThisDeviceAsks(object sender, RoutedEventArgs e) =>
        await model.SetRoutersAsync(Ticked(sender), true);

    private async void OnReadMarkers(object sender, RoutedEventArgs e) =>
        await model.SetReadMarkersAsync(Ticked(sender));

    private async void OnUndoKept(object sender, RoutedEventArgs e)
    {
        // The pressed element's DataContext is the kept change its row shows.
        if (sender is FrameworkElement { DataContext: KeptChange change })
            await model.UndoKeptAsync(change);
    }

    private async void OnDismissKept(object sender, RoutedEventArgs e) =>
        await model.DismissKeptAsync();

    /// <summary>
    /// The typed day count is passed as raw text. KeptFor() is null when the choice is everything.
    /// </summary>
    private async void OnKeepHistory(object sender, RoutedEventArgs e) =>
        await model.KeepHistoryAsync(KeepDays.Text, KeptFor());

    private async void OnKeepAllHistory(object sender, RoutedEventArgs e) =>
        await model.KeepHistoryAsync("forever", KeptFor());

    /// <summary>
    /// Null when no conversation is chosen or the chosen one is no longer among the usages.
    /// </summary>
    private SpaceUsage? KeptFor() => model.ChatUsages.FirstOrDefault(u => u.Space == keepFor);

    // One radio per conversation plus everything, remade only when the list
    // of them changes, and then its one chosen.
    private void ShowKeepFor()
    {
        // Reads back the ids the current radios carry, with Id.None for the Everything radio.
        var shown = KeepFor.Children.OfType<RadioButton>()
            .Select(r => r.Tag is Id id ? id : Id.None)
            .ToList();
        var wanted = model.ChatUsages.Select(u => u.Space).Prepend(Id.None).ToList();
        // If the chosen conversation has left the usages, the choice falls back to everything.
        if (KeptFor() is null)
            keepFor = null;
        // The list is rebuilt only when the ids or their order differ, so unchanged radios are not
        // torn down on each call.
        if (!shown.SequenceEqual(wanted))
        {
            KeepFor.Children.Clear();
            KeepFor.Children.Add(new TextBlock
            {
                Text = "For", VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 10, 6)
            });
            foreach (var (space, name) in model.ChatUsages
                .Select(u => (u.Space, u.Name))
                .Prepend((Id.None, "Everything")))
            {
                var button = new RadioButton
                {
                    Content = name, Tag = space, GroupName = "KeepFor",
                    Margin = new Thickness(0, 0, 14, 6)
                };
                AutomationProperties.SetName(button,
                    space.Length == 0 ? "Keep history for everything" : "Keep history for " + name);
                // Choosing the Everything radio stores null, which KeptFor() and the model treat
                // as all history.
                button.Checked += (_, _) => keepFor = space.IsNone ? null : space;
                KeepFor.Children.Add(button);
            }
        }
        // Ticks only the radio matching `keepFor`. With usages A and B and B chosen, B is ticked;
        // if B goes away, Everything is ticked.
        foreach (var button in KeepFor.Children.OfType<RadioButton>())
        {
            var space = button.Tag is Id id ? id : Id.None;
            button.IsChecked = space == (keepFor ?? Id.None);
        }
    }

    private void OnEmptySpace(object sender, RoutedEventArgs e)
    {
        // Emptying works in two steps: AskEmpty names one conversation, or null for all, then
        // OnEmptyYes or OnEmptyCancel finishes it.
        if (sender is FrameworkElement { DataContext: SpaceUsage usage })
            model.AskEmpty(usage);
    }

    private void OnEmptyAll(object sender, RoutedEventArgs e) => model.AskEmpty(null);

    private async void OnEmptyYes(object sender, RoutedEventArgs e) =>
        await model.ConfirmEmptyAsync();

    private void OnEmptyCancel(object sender, RoutedEventArgs e) => model.CancelEmpty();

    private async void OnTellWhere(object sender, RoutedEventArgs e) =>
        await model.TellWhereAsync(Ticked(sender));

    private async void OnTakeOut(object sender, RoutedEventArgs e)
    {
        // The button's Tag holds the path to take out.
        if (sender is Button { Tag: string path })
            await model.TakeOutAsync(path);
    }

    private async void OnHostsOnly(object sender, RoutedEventArgs e) =>
        await model.RegardAsync("hosts-only");

    private async void OnHost(object sender, RoutedEventArgs e)
    {
        // Needs a current person and a hosting list to offer; with no standing hosting this is a
        // new offer.
        if (model.Current is not Person person || model.HostingNow is not { } prompt)
            return;
        await OfferHost(person.Id, person.Name, prompt, null);
    }

    /// <summary>
    /// Shows the host dialog until the user cancels or the model accepts the offer. After a failed
    /// offer, a new dialog is built from the old one and the model's note, so the choices return
    /// with the reason. A non-null standing marks the offer as a change to existing hosting.
    /// </summary>
    private async Task OfferHost(Id who, string name, HostingList list, Hosting? standing)
    {
        var dialog = new HostWindow(name, list.Devices, standing, null, "") { Owner = this };
        while (dialog.ShowDialog() == true)
        {
            if (await model.OfferHostAsync(who, name, dialog.Chosen, dialog.Envelopes,
                dialog.RelayMb, standing is not null))
                return;
            dialog = new HostWindow(name, list.Devices, standing, dialog, model.Note) { Owner = this };
        }
    }

    private async void OnCardAccept(object sender, RoutedEventArgs e)
    {
        if (sender is Button { Tag: HostCard card })
            await AnswerCard(sender as Button, () => model.AcceptHostCardAsync(card),
                Hosting.AcceptedLine(card.Name));
    }

    private async void OnCardDecline(object sender, RoutedEventArgs e)
    {
        if (sender is Button { Tag: HostCard card })
            await AnswerCard(sender as Button, () => model.DeclineHostCardAsync(card),
                Hosting.Declined(card.Name));
    }

    private async Task AnswerCard(Button? pressed, Func<Task> work, string done)
    {
        // Finds the controls in the card's column and its trouble text, and hides any earlier
        // trouble before trying again.
        var (column, trouble) = CardParts(pressed);
        if (trouble != null)
            trouble.Visibility = Visibility.Collapsed;
        // The other controls in the column are greyed while the work runs, so the card can't be
        // answered twice.
        await Busy(pressed, column.Where(o => o != pressed), work);
        // The model's note appears as trouble only when it is non-empty and differs from the
        // expected line. Accepting a card for "Ana" expects Hosting.AcceptedLine("Ana"); any other
        // note is shown.
        if (model.Note != done && trouble != null && model.Note.Length > 0)
        {
            trouble.Text = Words.AsSentence(model.Note);
            trouble.Visibility = Visibility.Visible;
        }
    }

    private void OnCardMore(object sender, RoutedEventArgs e)
    {
        // Opens details only when the model has hosting information for this card.
        if ((sender as FrameworkElement)?.Tag is HostCard card && model.HostingOfCard(card) is { } info)
            new HostInfoWindow(info) { Owner = this }.ShowDialog();
    }

    /// <summary>
    /// Refusing asks first; the user then cancels with OnCancelRefuse or confirms with OnRefuse.
    /// </summary>
    private void OnAskRefuse(object sender, RoutedEventArgs e) =>
        model.AskToRefuse();

    private void OnCancelRefuse(object sender, RoutedEventArgs e) =>
        model.CancelRefuse();

    private async void OnRefuse(object sender, RoutedEventArgs e) =>
        await model.RefuseAsync();

    private async void OnFile(object sender, MouseButtonEventArgs e)
    {
        // Opens only when a file entry is selected, so a double-click on empty space does nothing.
        if (sender is ListBox { SelectedItem: FileEntry entry })
            await model.OpenAsync(entry);
    }

    private async void OnFileKey(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter && sender is ListBox { SelectedItem: FileEntry entry })
            await model.OpenAsync(entry);
    }

    private void OnOpening(string file)
    {
        try
        {
            // Shell execute hands the file to whatever program the system links to it. Only
            // Win32Exception, raised when nothing can open the file, is turned into a message.
            Process.Start(new ProcessStartInfo(file) { UseShellExecute = true });
        }
        catch (Win32Exception)
        {
            MessageBox.Show(this, "Nothing on this computer opens " + Path.GetFileName(file) + ".",
                "Cardinal");
        }
    }

    private void OnPicture(object sender, MouseButtonEventArgs e)
    {
        // Reacts only to attachments that have a picture path.
        if (sender is FrameworkElement { DataContext: Attached { Picture: { } path } })
            model.OpenHere(path);
    }

    private void OnFileMenu(object sender, RoutedEventArgs e)
    {
        // The menu depends on the entry. Folders get no Open or Save as, Save to my files needs a
        // shared place, and Versions appears only when FileHistory allows it. Share, Rename and
        // Delete are offered for every entry.
        if (sender is not Button { DataContext: FileEntry f } button)
            return;
        var items = new List<ActionMenu.Item>();
        void Add(string label, Action act) => items.Add(new ActionMenu.Item(label, act));
        if (!f.Folder)
        {
            Add("Open", () => model.OpenAsync(f));
            Add("Save as…", () =>
            {
                var to = new SaveFileDialog { FileName = f.Name };
                if (to.ShowDialog(this) == true)
                    _ = model.SaveAsAsync(f, to.FileName);
            });
        }
        if (model.Place.Shared)
            Add("Save to my files", () => model.SaveToMineAsync(f));
        Add("Share with…", async () =>
        {
            var share = new ShareWindow("Share " + f.Name, "Share", await model.SharableAsync()) { Owner = this };
            // Shares only when the dialog is confirmed and a recipient was chosen.
            if (share.ShowDialog() == true && share.Chosen is (var name, var id))
                await model.ShareAsync(f, id, name, share.Message);
        });
        if (FileHistory.OffersVersions(f, model.Place))
        {
            // The versions path joins the folder shown now with the entry's name.
            var path = Words.Joined(model.Path, f.Name);
            Add("Versions…",
                () => new VersionsWindow(model, f.Name, path) { Owner = this }.ShowDialog());
        }
        Add("Rename", () =>
        {
            if (NameWindow.Ask(this, "Rename " + f.Name, f.Name, "Rename") is { } to)
                _ = model.RenameAsync(f, to);
        });
        Add("Delete", () => model.DeleteAsync(f));
        ActionMenu.Show(button, PlacementMode.Bottom, items,
            "What to do with " + f.Name);
    }

    private void OnFilesDragOver(object sender, DragEventArgs e)
    {
        // Copy is offered only for dropped files and only when the current place is not a
        // category. Handled makes WPF use this effect.
        e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop) && !model.Place.Category
            ? DragDropEffects.Copy : DragDropEffects.None;
        e.Handled = true;
    }

    private async void OnFilesDrop(object sender, DragEventArgs e)
    {
        e.Handled = true;
        // Drops that carry no file paths, or an empty list, are ignored.
        if (e.Data.GetData(DataFormats.FileDrop) is not string[] paths || paths.Length == 0)
            return;
        e.Effects = DragDropEffects.Copy;
        await model.DropAsync(paths);
    }

    private async void OnAddFiles(object sender, RoutedEventArgs e)
    {
        // Several files can be picked at once and all are passed together.
        var open = new OpenFileDialog { Multiselect = true };
        if (open.ShowDialog(this) == true)
            await model.AddFilesAsync(open.FileNames);
    }

    private async void OnNewFolder(object sender, RoutedEventArgs e)
    {
        // NameWindow gives null when cancelled, and then no folder is made.
        var name = NameWindow.Ask(this, "New folder", "", "Make");
        if (name != null)
            await model.NewFolderAsync(name);
    }

    private void OnUp(object sender, RoutedEventArgs e) => model.UpFolder();

    private async void OnAddDevice(object sender, RoutedEventArgs e)
    {
        // Greyed out from the moment it's pressed, so a second request can't be
        // made out of something that takes the network's time to answer.
        await Busy(AddDeviceButton, [DeviceCode], () =>
            model.AddDeviceAsync(DeviceCode.Text, DeviceAt.Text,
                DeviceAdmin.IsChecked == true));
        // The fields are cleared once the model's call returns, whatever its outcome.
        DeviceCode.Clear();
        DeviceAt.Clear();
        DeviceAdmin.IsChecked = false;
    }

    private void OnHeed(object sender, RoutedEventArgs e)
    {
        // A recovery that has no action offers nothing to heed. The window gets the model's
        // caution loader and a callback that passes back the understood flag and the typed text,
        // with an empty fingerprint.
        if ((sender as FrameworkElement)?.Tag is GuardedRecovery recovery
            && recovery.Action is { } action)
            new HeedWindow(action, recovery.Who, recovery.Caution,
                    model.CautionAsync,
                    (understood, typed) => model.HeedAsync(action, recovery.Who, understood, typed, ""))
                { Owner = this }.ShowDialog();
    }

    private void OnConfirmChange(object sender, RoutedEventArgs e)
    {
        // A change is confirmed the same way, but with Heed.Change and the change's fingerprint.
        if ((sender as FrameworkElement)?.Tag is GuardedChange change)
            new HeedWindow(Heed.Change, change.Who, change.Caution,
                    model.CautionAsync, (understood, typed) =>
                        model.HeedAsync(Heed.Change, change.Who, understood, typed,
                            change.Fingerprint))
                { Owner = this }.ShowDialog();
    }

    private void OnNever(object sender, RoutedEventArgs e)
    {
        // The window calls NeverAsync for this recovery's person and fingerprint only if the user
        // goes ahead.
        if ((sender as FrameworkElement)?.Tag is GuardedRecovery recovery)
            new NeverWindow(recovery.Who, recovery.Fingerprint,
                () => model.NeverAsync(recovery.Who, recovery.Fingerprint)) { Owner = this }
                .ShowDialog();
    }

    /// <summary>
    /// Loads the guarded names before showing the window; the chosen person is accepted for the
    /// given code.
    /// </summary>
    private async void OnAskingWhom(string code) =>
        new WhomWindow(await model.GuardedNamesAsync(),
            who => model.AcceptForAsync(code, who)) { Owner = this }.ShowDialog();

    private async void OnLost(object sender, RoutedEventArgs e)
    {
        await model.LostAsync();
    }

    private void OnRecoverBack(object sender, RoutedEventArgs e) =>
        model.RecoverBack();

    private async void OnRecoverStart(object sender, RoutedEventArgs e)
    {
        // The invitation is cleared only when recovery starts, so text that failed stays in the
        // box to be edited.
        if (await model.StartRecoveryAsync(RecoverInvitation.Text))
            RecoverInvitation.Clear();
    }

    private void OnRecoverInvitationKey(object sender, KeyEventArgs e)
    {
        // Enter reuses the start handler and passes the key event as its routed event.
        if (e.Key == Key.Enter)
            OnRecoverStart(sender, e);
    }
}
