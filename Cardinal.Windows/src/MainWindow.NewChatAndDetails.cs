using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Cardinal.Core;
using Page = Cardinal.Core.Page;

namespace Cardinal.Windows;

// New chats, drafts, the call strip, the network question, text size, details, guardians and
// leaving a group.
public partial class MainWindow : Window
{
    /// <summary>
    /// Greys out the button pressed and the others while the work runs, so a second request can't
    /// be made out of one that takes the network's time.
    /// </summary>
    static async Task Busy(Button? pressed, IEnumerable<UIElement> others, Func<Task> work)
    {
        var parts = others.Append(pressed).OfType<UIElement>().ToList();
        foreach (var part in parts)
            part.IsEnabled = false;
        try
        {
            await work();
        }
        finally
        {
            foreach (var part in parts)
                part.IsEnabled = true;
        }
    }

    /// <summary>
    /// A host card's column holds its buttons and, last, its trouble line.
    /// </summary>
    static (IEnumerable<UIElement> Column, TextBlock? Trouble) CardParts(Button? pressed) =>
        (pressed is null ? null : VisualTreeHelper.GetParent(pressed)) is Panel column
            ? (column.Children.OfType<Button>().ToList(), column.Children.OfType<TextBlock>().LastOrDefault())
            : ([], null);

    /// <summary>
    /// The message a context menu was opened on.
    /// </summary>
    static Message? MenuMessage(object sender) =>
        ((sender as MenuItem)?.Parent as ContextMenu)?.PlacementTarget is FrameworkElement { DataContext: Message m } ? m : null;

    // Each chat keeps what was typed in it: the box shows the draft of the chat now open.
    void KeepDraft()
    {
        var now = model.Page == Page.Chat && model.Current is { } talk ? Telling.IdOf(talk) : null;
        if (now == draftOf)
            return;
        // Set first: filling the box below is kept for the chat now open.
        draftOf = now;
        Draft.Text = now is null ? "" : drafts.GetValueOrDefault(now, "");
        Draft.CaretIndex = Draft.Text.Length;
    }

    void OnDraftChanged(object sender, TextChangedEventArgs e)
    {
        if (draftOf != null)
            drafts[draftOf] = Draft.Text;
    }

    void OnBackToCall(object sender, RoutedEventArgs e) => model.BackToCall();

    // The question about this network is asked once: "Not now" sets it aside for good.
    void AskNetworkOnce()
    {
        var key = NetworkKey();
        var ask = model.AskingNetwork && !networksNotNow.Contains(key);
        AsksNetworkHere = ask ? Visibility.Visible : Visibility.Collapsed;
        networkAskedNow = ask ? key : null;
    }

    void OnNetworkNotNow(object sender, RoutedEventArgs e)
    {
        // The network asked about, even if another has come since.
        if (networkAskedNow is null)
            return;
        networksNotNow.Add(networkAskedNow);
        Keep("networks-not-now.txt", networksNotNow);
        AskNetworkOnce();
    }

    // One of the window's own files, written whole; one that cannot be written is let go.
    static void Keep(string name, IEnumerable<string> lines)
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Kept(name))!);
            File.WriteAllLines(Kept(name), lines);
        }
        catch (IOException) { }
    }

    void OnChatNotify(object sender, SelectionChangedEventArgs e)
    {
        // Not while the box is set from what was stored.
        if (drawingNotify || model?.Current is not { } talk || ChatNotify.SelectedIndex < 0)
            return;
        notifyModes[Telling.IdOf(talk)] = new[] { "on", "quiet", "off" }[ChatNotify.SelectedIndex];
        Keep("chat-notifications.txt", notifyModes.Select(m => m.Key + "\t" + m.Value));
    }

    void OnTheme(object sender, SelectionChangedEventArgs e)
    {
        Application.Current.ThemeMode = ThemeChoice.SelectedIndex switch
        {
            1 => ThemeMode.Light, 2 => ThemeMode.Dark, _ => ThemeMode.System,
        };
        Tones.Apply(Tones.Dark());
    }

    // A call placed with video turns the camera on once it is live.
    void CameraIfAsked()
    {
        if (cameraWhenLive && sound?.Video != null)
            CameraButton.IsChecked = true;
        cameraWhenLive = false;
    }

    async void OnVideoCall(object sender, RoutedEventArgs e)
    {
        cameraWhenLive = true;
        await model.CallAsync();
        // A call that did not start does not leave the camera asked for the next one.
        if (model.CallState.Length == 0)
            cameraWhenLive = false;
    }

    // A step larger or smaller (null: the usual size), and the pill that says the size for a while.
    void ChatSize(int? by)
    {
        TextScale.Set(by is { } step ? TextScale.Stop + step : TextScale.Usual);
        SizePill.Visibility = Visibility.Visible;
        pillGoes.Stop();
        pillGoes.Start();
    }

    void OnSizeReset(object sender, RoutedEventArgs e) => ChatSize(null);

    void OnChatSizeSlider(object sender, RoutedPropertyChangedEventArgs<double> e) =>
        TextScale.Set((int)Math.Round(e.NewValue));

    // Ctrl and the wheel size the conversation's text, as Ctrl+plus and Ctrl+minus do.
    void OnConversationWheel(object sender, MouseWheelEventArgs e)
    {
        if (Keyboard.Modifiers != ModifierKeys.Control)
            return;
        e.Handled = true;
        ChatSize(e.Delta > 0 ? 1 : -1);
    }

    // The list scrolls with the chats pane around it, which holds the banner and the calls too.
    void OnChatsWheel(object sender, MouseWheelEventArgs e)
    {
        e.Handled = true;
        ChatsScroller.ScrollToVerticalOffset(ChatsScroller.VerticalOffset - e.Delta);
    }

    void OnNewChat(object sender, RoutedEventArgs e)
    {
        var items = new List<ActionMenu.Item>
        {
            new("Invite someone", () => OnInviteMenu(sender, e), icon: "\uE8FA"),
            new("Use an invitation", () => OnUseMenu(sender, e), icon: "\uE71B"),
            new("New group", () => OnNewGroup(sender, e), icon: "\uE902"),
        };
        // Group calls only where the service has them.
        if (model.CallGroupsHere)
            items.Add(new("New group call", OnNewGroupCall, icon: "\uE717"));
        ActionMenu.Show((UIElement)sender, PlacementMode.Bottom, items, "New chat");
    }

    void OnInviteMenu(object sender, RoutedEventArgs e) => ShowNew(true);

    void OnUseMenu(object sender, RoutedEventArgs e) => ShowNew(false);

    // The new chat page, for making an invitation or for using one.
    void ShowNew(bool invite)
    {
        PeopleList.UnselectAll();
        model.Show(Page.Add);
        InvitePart.Visibility = invite ? Visibility.Visible : Visibility.Collapsed;
        UsePart.Visibility = invite ? Visibility.Collapsed : Visibility.Visible;
        AddTitle = invite ? "Invite someone" : "Use an invitation";
        ShowContent(true);
        Dispatcher.BeginInvoke(() => (invite ? MeantFor : AcceptCode).Focus(), System.Windows.Threading.DispatcherPriority.Loaded);
    }

    void OnAcceptKey(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter)
            return;
        e.Handled = true;
        OnAccept(sender, e);
    }

    // More for the files page: adding files, or a folder, and what was deleted here.
    void OnFilesMore(object sender, RoutedEventArgs e)
    {
        var items = new List<ActionMenu.Item>
        {
            new("Add files…", () => OnAddFiles(sender, e), icon: "\uE8E5"),
            new("New folder…", () => OnNewFolder(sender, e), icon: "\uE8F4"),
        };
        if (FileHistory.OffersDeleted(model.Place))
            items.Add(new("Deleted files…", () => new DeletedWindow(model, model.Path) { Owner = this }.ShowDialog(), icon: "\uE74D"));
        ActionMenu.Show(FilesMore, PlacementMode.Bottom, items, "More for these files");
    }

    // Agreeing to guard the one who asked.
    async void OnAcceptGuarding(object sender, RoutedEventArgs e)
    {
        if ((sender as FrameworkElement)?.Tag is GuardRequest asked)
            await model.AcceptGuardingAsync(asked);
    }

    // The folder you share with them, on the files page.
    async void OnTheirFiles(object sender, RoutedEventArgs e)
    {
        if (model.Current is not Person person)
            return;
        string? folder;
        try
        {
            folder = await model.SharedFolderAsync(person.Id);
        }
        catch (Exception x) when (x is IOException or ServiceError)
        {
            model.Say(x is ServiceError ? x.Message : "Cardinal is not running");
            return;
        }
        if (folder is null)
        {
            model.Say("There is no folder shared with them yet.");
            return;
        }
        PeopleList.UnselectAll();
        model.Show(Page.Files);
        await model.OpenAsync(new FileEntry(folder, true, ""));
    }

    void OnDetailsToggled(object sender, RoutedEventArgs e)
    {
        Lay();
        if (About.IsChecked == true)
            Dispatcher.BeginInvoke(() => DetailsPane.MoveFocus(new TraversalRequest(FocusNavigationDirection.First)),
                System.Windows.Threading.DispatcherPriority.Loaded);
    }

    void OnCloseDetails(object sender, RoutedEventArgs e)
    {
        About.IsChecked = false;
        About.Focus();
    }

    void OnDetailsKey(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Escape)
            return;
        e.Handled = true;
        OnCloseDetails(sender, e);
    }

    async void OnStartCardinal(object sender, RoutedEventArgs e) => await model.StartNowAsync();

    // Asks trusted contacts, one or more, to be your guardians.
    async void OnAskGuardians(object sender, RoutedEventArgs e)
    {
        var trusted = await model.TrustedAsync();
        if (trusted.Count == 0)
        {
            model.Say(Guardians.AddSomeoneFirst);
            return;
        }
        var window = new ChooseWindow("Ask to be your guardian", "Ask", false, Named(trusted), 1) { Owner = this };
        if (window.ShowDialog() != true)
            return;
        foreach (var who in Picked(trusted, window.Chosen))
            await model.AskGuardianAsync(who);
        await model.RefreshAsync();
    }

    // Guardians go by name: each name is given its place in the list as its id.
    static List<(string Name, Id Id, string House)> Named(IEnumerable<string> names) =>
        names.Select((n, i) => (n, new Id(BitConverter.GetBytes(i)), "")).ToList();

    static IEnumerable<string> Picked(List<string> names, List<Id> chosen) =>
        names.Where((n, i) => chosen.Contains(new Id(BitConverter.GetBytes(i))));

    async void OnChooseGuardians(object sender, RoutedEventArgs e)
    {
        var mine = await model.MyGuardiansAsync();
        var able = (mine?.Ready ?? []).Concat(mine?.Names ?? []).Distinct().ToList();
        if (able.Count == 0)
        {
            model.Say(Guardians.None);
            return;
        }
        var window = new GuardiansWindow(Guardians.ChoosingAs(mine), able.Select(n => (n, Guardians.ChooseNote(n, mine))).ToList(),
            model.ChooseGuardiansAsync) { Owner = this };
        window.ShowDialog();
    }

    // Leaving a group, a step at a time: who looks after it, a warning, then yes or no. The
    // parts of the leave panel are tagged with the step they belong to.
    async void OnAskLeave(object sender, RoutedEventArgs e) => await model.AskLeaveAsync();

    void ShowLeave()
    {
        var step = model.LeaveStep;
        LeaveAsk.Visibility = step == LeaveStep.None ? Visibility.Collapsed : Visibility.Visible;
        LeaveButton.Visibility = step == LeaveStep.None ? Visibility.Visible : Visibility.Collapsed;
        if (model.LeavingAsk is not { } ask)
            return;
        foreach (FrameworkElement part in ((Panel)LeaveAsk.Child).Children)
            if (part.Tag is LeaveStep of)
                part.Visibility = of == step ? Visibility.Visible : Visibility.Collapsed;
        WhoLooksAfterText.Text = Leaving.WhoLooksAfter(ask.Name);
        WhoLooksAfterWhy.Text = Leaving.WhoLooksAfterWhy(ask.Name);
        LeaveWarning.Text = Leaving.Warning(ask.RelayedFor, ask.Name);
        LeaveAskText.Text = Leaving.Plain(ask.Name);
        // One tick for each member who may look after it, ahead of the buttons.
        foreach (var old in LeaveChoices.Children.OfType<CheckBox>().ToList())
            LeaveChoices.Children.Remove(old);
        foreach (var (m, i) in Leaving.MayLookAfter(model.Members).Select((m, i) => (m, i)))
            LeaveChoices.Children.Insert(i, new CheckBox { Content = m.Name, Tag = m, Margin = new(0, 0, 0, 6) });
    }

    async void OnChoseAdmins(object sender, RoutedEventArgs e) =>
        await model.ChoseAdminsAsync(LeaveChoices.Children.OfType<CheckBox>()
            .Where(c => c.IsChecked == true).Select(c => (Member)c.Tag).ToList());

    void OnCancelLeave(object sender, RoutedEventArgs e) => model.StopLeaving();

    async void OnLeaveAnyway(object sender, RoutedEventArgs e)
    {
        About.IsChecked = false;
        await model.LeaveGroupAsync(true);
    }
}
