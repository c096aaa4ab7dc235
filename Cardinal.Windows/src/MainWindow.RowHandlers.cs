/*
 * Event handlers for buttons and menu items in list rows. Each one reads the clicked element's
 * Tag, or its DataContext for reactions, and passes the matching row object to an async method on
 * the shared model. If the sender is not a FrameworkElement, or its Tag has another type, the
 * handler does nothing. Some handlers first ask for confirmation or a name in a modal dialog owned
 * by this window.
 */
using System;
using System.Linq;
using System.Media;
using System.Windows;
using Microsoft.Toolkit.Uwp.Notifications;
using Microsoft.Win32;
using Cardinal.Core;

namespace Cardinal.Windows;

public partial class MainWindow : Window
{
    async void OnGroupNote(object sender, RoutedEventArgs args)
    {
        if ((sender as FrameworkElement)?.Tag is GroupNote gn)
            await model.GroupNoteAsync(gn);
    }
    async void OnAcceptHost(object sender, RoutedEventArgs args)
    {
        if ((sender as FrameworkElement)?.Tag is Hosting h)
            await model.AcceptHostAsync(h);
    }
    async void OnOfferHost(object sender, RoutedEventArgs args)
    {
        // Offering also needs the model's current hosting list, so with none active nothing
        // happens.
        if ((sender as FrameworkElement)?.Tag is Hosting hosting && model.HostingNow is HostingList hl)
            await OfferHost(hosting.Who, hosting.Name, hl, hosting);
    }
    async void OnEndHost(object sender, RoutedEventArgs args)
    {
        if ((sender as FrameworkElement)?.Tag is Hosting h)
            await model.EndHostAsync(h);
    }
    async void OnEndGuard(object sender, RoutedEventArgs args)
    {
        // This path asks for confirmation first: only a true dialog result ends hosting, so
        // cancelling or closing the window (false or null) skips the call.
        if ((sender as FrameworkElement)?.Tag is Hosting h && new GroupChangeWindow(h.EndTitle, h.EndSays, "End hosting") { Owner = this }.ShowDialog() is true)
            await model.EndHostAsync(h);
    }
    async void OnObject(object sender, RoutedEventArgs args)
    {
        if ((sender as FrameworkElement)?.Tag is string s)
            await model.ObjectAsync(s);
    }
    async void OnReact(object sender, RoutedEventArgs args)
    {
        // React with the emoji, or with a blank string if this is an emoji I've already added.
        if ((sender as FrameworkElement)?.DataContext is Reactions r)
            await model.ReactAsync(r.MessageId, r.Mine ? "" : r.Text);
    }
    async void OnRecoveryInvitation(object sender, RoutedEventArgs e)
    {
        // The invitation window opens only when the model returns a string, so a null result shows
        // nothing.
        if ((sender as FrameworkElement)?.Tag is Guarded g && await model.RecoveryInvitationAsync(g) is string invitation)
            new InvitationWindow("Recovery invitation", "For " + g.Name + "'s new device", Guardians.InvitationSays(g.Name), invitation) { Owner = this }.ShowDialog();
    }
    async void OnRejoin(object sender, RoutedEventArgs e)
    {
        if ((sender as FrameworkElement)?.Tag is Rejoin rj)
            await model.RejoinAsync(rj);
    }
    async void OnRenameDevice(object sender, RoutedEventArgs e)
    {
        if ((sender as FrameworkElement)?.Tag is Device d)
        {
            var name = NameWindow.Ask(this, "Rename " + d.Name, d.Name, "Rename");
            // Blank names, and names equal to the current one once trimmed, are ignored, but the
            // untrimmed name is what gets passed on.
            if (!string.IsNullOrWhiteSpace(name) && name.Trim() != d.Name)
                await model.RenameDeviceAsync(d, name);
        }
    }
    async void OnRevokeAccess(object sender, RoutedEventArgs e)
    {
        if ((sender as FrameworkElement)?.Tag is Approval a)
            await model.RevokeAsync(a);
    }
    async void OnSetGroupPicture(object sender, RoutedEventArgs e)
    {
        // Takes the first attachment of the menu's message that may serve as their picture and
        // actually has one; with no such attachment, nothing happens.
        if (MenuMessage(sender) is Message m && m.Files.FirstOrDefault(f => f.CanBeTheirPicture && f.Picture != null) is Attached a)
            await model.PictureFromMessageAsync(a);
    }
}
