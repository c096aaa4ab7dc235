using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Threading;
using Microsoft.Win32;
using Cardinal.Core;
using Model = Cardinal.Core.AppModel;

namespace Cardinal.Windows;

public partial class MainWindow : Window {
  static DependencyProperty Prop<T>(string name, T initial) => DependencyProperty.Register(
      name, typeof(T), typeof(MainWindow), new PropertyMetadata(initial));

  public double BubbleMax {
    get => (double)GetValue(BubbleMaxProperty);
    set => SetValue(BubbleMaxProperty, value);
  }
  public Visibility RailLabels {
    get => (Visibility)GetValue(RailLabelsProperty);
    set => SetValue(RailLabelsProperty, value);
  }
  public Visibility BackShown {
    get => (Visibility)GetValue(BackShownProperty);
    set => SetValue(BackShownProperty, value);
  }
  public Visibility VideoShown {
    get => (Visibility)GetValue(VideoShownProperty);
    set => SetValue(VideoShownProperty, value);
  }
  public Visibility PresenceShown {
    get => (Visibility)GetValue(PresenceShownProperty);
    set => SetValue(PresenceShownProperty, value);
  }
  public string NobodyLine {
    get => (string)GetValue(NobodyLineProperty);
    set => SetValue(NobodyLineProperty, value);
  }
  public Visibility AsksNetworkHere {
    get => (Visibility)GetValue(AsksNetworkHereProperty);
    set => SetValue(AsksNetworkHereProperty, value);
  }
  public string SettingsTitle {
    get => (string)GetValue(SettingsTitleProperty);
    set => SetValue(SettingsTitleProperty, value);
  }
  public string ChatSizeLine {
    get => (string)GetValue(ChatSizeLineProperty);
    set => SetValue(ChatSizeLineProperty, value);
  }
  public string VersionLine {
    get => (string)GetValue(VersionLineProperty);
    set => SetValue(VersionLineProperty, value);
  }
  public string AddTitle {
    get => (string)GetValue(AddTitleProperty);
    set => SetValue(AddTitleProperty, value);
  }
  public string EndCallWords {
    get => (string)GetValue(EndCallWordsProperty);
    set => SetValue(EndCallWordsProperty, value);
  }
  public Talk? CallTalk {
    get => (Talk?)GetValue(CallTalkProperty);
    set => SetValue(CallTalkProperty, value);
  }

  // Files kept for this machine, under local application data:
  //   chat-notifications.txt — per chat, "<talk id> <TAB> on, quiet or off".
  //   networks-not-now.txt — the networks set aside, one per line.
  static string Kept(string name) => Path.Combine(
      Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Cardinal window", name);

  void SetUpShell() {
    // Only the folder of Kept matters here; the file name is discarded.
    TextScale.Start(Path.GetDirectoryName(Kept("x"))!);
    Tones.Apply(Tones.Dark());
    TextScale.Changed += OnTextScaled;
    OnTextScaled();
    SystemEvents.UserPreferenceChanged += OnPreferences;
    // SystemEvents is static and would keep a handler on this window alive after closing.
    Closed += (_, _) => SystemEvents.UserPreferenceChanged -= OnPreferences;
    VersionLine = "Version " + (typeof(MainWindow).Assembly.GetName().Version
        is { } v ? $"{v.Major}.{v.Minor}.{v.Build}" : "?");
    SettingsList.ItemsSource = RailEntry.SettingsParts;
    SettingsList.SelectedIndex = 0;
    ShowSettingsPart(RailEntry.SettingsParts[0]);
    // An IOException leaves the set empty, and the window still opens.
    try {
      if (File.Exists(Kept("networks-not-now.txt")))
        networksNotNow.UnionWith(File.ReadAllLines(Kept("networks-not-now.txt"))
            .Where(l => l.Length > 0));
    } catch (IOException) { }
    try {
      // Lines that do not split into exactly two fields are skipped; a later line for the same
      // chat replaces an earlier one.
      if (File.Exists(Kept("chat-notifications.txt")))
        foreach (var part in File.ReadAllLines(Kept("chat-notifications.txt"))
            .Select(l => l.Split('\t')).Where(p => p.Length == 2))
          notifyModes[part[0]] = part[1];
    } catch (IOException) { }
    ThemeChoice.SelectedIndex = Application.Current.ThemeMode.Value switch {
      "Light" => 1, "Dark" => 2, _ => 0 };
    // Opacity 0, rather than Collapsed, keeps the element in the automation tree while it stays
    // unseen, unclickable and out of the tab order.
    announcer = new System.Windows.Controls.TextBlock { Width = 1, Height = 1, Opacity = 0,
        IsHitTestVisible = false, Focusable = false };
    // Polite lets a screen reader finish what it is saying before reading the new text.
    AutomationProperties.SetLiveSetting(announcer, AutomationLiveSetting.Polite);
    Root.Children.Add(announcer);
    SizeChanged += (_, _) => Lay();
    model.PropertyChanged += OnModelChanged;
    model.Messages.CollectionChanged += (_, _) => HearNewest();
    // BeginInvoke runs SyncRail after the collection change has finished.
    model.Talks.CollectionChanged += (_, _) => Dispatcher.BeginInvoke(SyncRail);
    pillGoes.Tick += (_, _) => { pillGoes.Stop(); SizePill.Visibility = Visibility.Collapsed; };
    PreviewKeyDown += OnShortcut;
    // Every two seconds: when the away page has lasted past 25 seconds and a start is
    // possible, the failure line replaces the away text.
    var awayCheck = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
    // For example, with the away page open for 30 seconds and a start possible, the failure line
    // shows.
    awayCheck.Tick += (_, _) => {
      bool gone = model.Page == Page.Away && model.CanStart
          && DateTime.UtcNow - model.AwaySince > TimeSpan.FromSeconds(25);
      StartFailed.Visibility = gone ? Visibility.Visible : Visibility.Collapsed;
      AwayText.Visibility = gone ? Visibility.Collapsed : Visibility.Visible;
    };
    awayCheck.Start();
    Lay();
  }

  void OnPreferences(object sender, UserPreferenceChangedEventArgs e) =>
      Dispatcher.BeginInvoke(() => Tones.Apply(Tones.Dark()), DispatcherPriority.Background);
  void OnTextScaled() {
    // A chat scale of 1.25 shows as "125%".
    ChatSizeLine = $"{Math.Round(TextScale.Chat * 100)}%";
    // The slider is moved only when its whole-number value differs from the stop.
    if ((int)ChatSizeSlider.Value != TextScale.Stop)
      ChatSizeSlider.Value = TextScale.Stop;
    // The presence line is hidden once the combined text scale reaches 2.2.
    MessageList.FontSize = SystemFonts.MessageFontSize * TextScale.System * TextScale.Chat;
    PresenceShown = TextScale.System * TextScale.Chat >= 2.2
        ? Visibility.Collapsed : Visibility.Visible;
    SizeBubbles();
  }

  void OnModelChanged(object? sender, PropertyChangedEventArgs e) {
    switch (e.PropertyName) {
      case nameof(Model.Page):
        // The details panel is closed when leaving the conversation, so it does not come back with
        // the next one.
        if (model.Page != Page.Chat && About.IsChecked == true)
          About.IsChecked = false;
        if (model.Page == Page.Call) DrawCallTalk();
        KeepDraft();
        SyncRail();
        Lay();
        break;
      case nameof(Model.Current):
        KeepDraft();
        // drawingNotify is true only while the box is set from the stored choice, not chosen by
        // the person.
        drawingNotify = true;
        // With no chat open, or no stored choice for it, the box shows the first entry, "on".
        ChatNotify.SelectedIndex = model.Current is { } talk
            ? Array.IndexOf(new[] { "on", "quiet", "off" }, notifyModes.GetValueOrDefault(Telling.IdOf(talk), "on")) : 0;
        drawingNotify = false;
        // Video shows only for an open chat with a person, when video is here.
        VideoShown = model.VideoHere
            && model.Current is Person && model.CurrentOpen
            ? Visibility.Visible : Visibility.Collapsed;
        // A switch rather than an arrival: mark it heard, so going back hears nothing.
        lastHeard = model.Messages.LastOrDefault()?.Id;
        break;
      case nameof(Model.Network):
      case nameof(Model.AskingNetwork):
        AskNetworkOnce();
        break;
      case nameof(Model.CallState):
      case nameof(Model.CallInGroup): {
        // While ringing, the button declines instead of ending.
        EndCallWords = model.CallState == "ringing" ? "Decline" : Words.EndButton(model.CallInGroup);
        // Screen readers read the automation name, so it follows the words.
        AutomationProperties.SetName(EndCallButton, EndCallWords);
        Announce(CallStandingLine);
        break;
      }
      case nameof(Model.CallName):
        if (model.Page == Page.Call) DrawCallTalk();
        break;
      case nameof(Model.CallStanding):
        Announce(CallStandingLine);
        break;
      case nameof(Model.Presence):
        Announce(PresenceLine);
        break;
      case nameof(Model.Note):
        Announce(NoteText);
        break;
      case nameof(Model.LeaveStep):
        ShowLeave();
        break;
    }
    // This runs after every model change, whatever its name.
    NobodyLine = model.Talks.Count == 0
        ? "Your conversations will appear here." : "Choose a chat";
  }

  internal static void Announce(FrameworkElement e) =>
      (UIElementAutomationPeer.FromElement(e) ?? UIElementAutomationPeer.CreatePeerForElement(e))
          ?.RaiseAutomationEvent(AutomationEvents.LiveRegionChanged);

  // The newest message is read out once, on arrival, while the window is active —
  // not one's own, not a card, and not the first one seen.
  void HearNewest() {
    if (model.Messages.LastOrDefault() is not { } m || m.Id == lastHeard) return;
    // The newest message is marked heard even when it is not read out, so it is never read out
    // later.
    var earlier = lastHeard; lastHeard = m.Id;
    // With nothing heard before, this is the first message seen, and it is skipped.
    if (earlier is null || m.Mine || m.IsCard || announcer is null || !IsActive) return;
    announcer.Text = m.ToString();
    Announce(announcer);
  }

  /// <summary>
  /// Router first, then Name, and never null.
  /// </summary>
  string NetworkKey() => model.Network.Router ?? model.Network.Name ?? "";

  // The frame: the rail, the list and the open page side by side, or one pane at a
  // time below OnePaneBelow.
  void Lay() {
    // ActualWidth is 0 until the first layout, so the set Width stands in.
    double width = ActualWidth > 0 ? ActualWidth : Width;
    onePane = width < OnePaneBelow;
    RailLabels = width >= RailLabelsFrom ? Visibility.Visible : Visibility.Collapsed;
    Rail.MinWidth = width >= RailLabelsFrom ? 76 : 52;
    // Files and calls take the whole content width: no list and no back button.
    bool wide = model.Page is Page.Files or Page.Call;
    bool setting = model.Page == Page.Settings;
    ChatsPane.Visibility = setting ? Visibility.Collapsed : Visibility.Visible;
    SettingsPane.Visibility = setting ? Visibility.Visible : Visibility.Collapsed;
    bool rightShown = model.Page is Page.Chat or Page.Files or Page.Add or Page.Call;
    bool showContent = rightShown || (setting && contentShown);
    if (!onePane) {
      // The list takes 28% of the width, between 260 and 360.
      ListPane.Visibility = wide ? Visibility.Collapsed : Visibility.Visible;
      ContentPane.Visibility = Visibility.Visible;
      ListColumn.Width = wide
          ? new GridLength(0) : new GridLength(Math.Clamp(width * 0.28, 260, 360));
      BackShown = Visibility.Collapsed;
    }
    else {
      bool shown = showContent || wide;
      ListPane.Visibility = shown ? Visibility.Collapsed : Visibility.Visible;
      ContentPane.Visibility = shown ? Visibility.Visible : Visibility.Collapsed;
      ListColumn.Width = shown ? new GridLength(0) : new GridLength(1, GridUnitType.Star);
      // Back shows only in the one-pane frame, and only for pages that are not wide.
      BackShown = shown && !wide ? Visibility.Visible : Visibility.Collapsed;
    }
    bool detailsShown = About.IsChecked == true && model.Page == Page.Chat
        && ContentPane.Visibility == Visibility.Visible;
    DetailsPane.Visibility = detailsShown ? Visibility.Visible : Visibility.Collapsed;
    // Beside the conversation from DetailsBesideFrom on; over it, on the right, below that.
    if (width >= DetailsBesideFrom) {
      System.Windows.Controls.Grid.SetColumn(DetailsPane, 3);
      DetailsPane.HorizontalAlignment = HorizontalAlignment.Stretch;
      DetailsPane.Width = 340;
      DetailsPane.ClearValue(BackgroundProperty);
      DetailsPane.Effect = null;
      DetailsColumn.Width = GridLength.Auto;
    }
    else {
      System.Windows.Controls.Grid.SetColumn(DetailsPane, 2);
      DetailsPane.HorizontalAlignment = HorizontalAlignment.Right;
      // For example, width 900 with a 52 rail gives 808, cut to 360; width 350 gives 258, raised
      // to 280.
      DetailsPane.Width = Math.Min(360, Math.Max(280,
          width - Math.Max(Rail.MinWidth, Rail.ActualWidth) - 40));
      // A resource reference follows theme changes, which a copied brush would not.
      DetailsPane.SetResourceReference(BackgroundProperty,
          "SolidBackgroundFillColorBaseBrush");
      DetailsPane.Effect = new System.Windows.Media.Effects.DropShadowEffect {
        BlurRadius = 24, ShadowDepth = 0, Opacity = 0.3 };
      // The overlaid pane sits in column 2, so its own column takes no space.
      DetailsColumn.Width = new GridLength(0);
    }
    SizeBubbles();
  }

  // The bubble width, from the scroller actually on screen less its margins, capped at
  // 720; a larger share of it once the combined text scale passes 1.5.
  void SizeBubbles() {
    // Before layout the scroller is 0 wide, so 600 is assumed; a scroller of 800 gives 768, capped
    // at 720.
    double avail = Math.Min(Scroller.ActualWidth > 0 ? Scroller.ActualWidth - 32 : 600, 720);
    double need = TextScale.System * TextScale.Chat > 1.5 ? 0.88 : 0.8;
    // With 720 available: 576 at scale 1.5 or less, 633.6 above it, and never under 160.
    BubbleMax = Math.Max(160, avail * need);
  }

  void OnConversationSized(object sender, SizeChangedEventArgs e) => SizeBubbles();

  void ShowContent(bool shown) {
    contentShown = shown;
    Lay();
  }

  void OnBack(object sender, RoutedEventArgs e) => GoBack();
  // Back goes to the settings list from a settings part, otherwise to the chat list.
  void GoBack() {
    if (model.Page == Page.Settings) {
      ShowContent(false);
      SettingsList.Focus();
      return;
    }
    KeepDraft();
    PeopleList.UnselectAll();
    model.Show(Page.Nobody, null);
    ShowContent(false);
    PeopleList.Focus();
  }

  // The rail answers only a choice the person makes in it, not one made by SyncRail.
  void OnRail(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
    // UnselectAll below raises SelectionChanged on the other rail; the railing flag makes that
    // call return at once.
    if (railing || sender is not System.Windows.Controls.ListBox list
        || list.SelectedItem is not System.Windows.Controls.ListBoxItem { Tag: string chosen }) return;
    railing = true;
    // Only the rail that was not used lets go; the one used keeps the pick just made.
    (list == RailTop ? RailFoot : RailTop).UnselectAll();
    railing = false;
    switch (chosen) {
      case "Chats": {
        if (model.Page is not (Page.Nobody or Page.Chat or Page.Add))
          PeopleList.UnselectAll();
        if (model.Page is not (Page.Nobody or Page.Chat or Page.Add))
          model.Show(Page.Nobody, null);
        // Content shows when a conversation or a new chat is open, and the list when Chats is.
        ShowContent(model.Page != Page.Nobody);
        break;
      }
      case "Files":
        PeopleList.UnselectAll();
        model.Show(Page.Files, null);
        break;
      case "Settings":
        OpenSettings(null);
        break;
    }
  }
  // One place sets the shown pick in both rails: the rail holding it lights, the other
  // lets go.
  void SyncRail() {
    railing = true;
    // Files lights the second top entry; Devices and Settings light the first foot entry; every other
    // page lights the first top entry.
    object shown = model.Page switch {
      Page.Files => RailTop.Items[1], Page.Devices or Page.Settings => RailFoot.Items[0],
      _ => RailTop.Items[0] };
    if (RailTop.Items.Contains(shown)) { RailFoot.UnselectAll(); RailTop.SelectedItem = shown; }
    else { RailTop.UnselectAll(); RailFoot.SelectedItem = shown; }
    railing = false;
  }

  // Settings opens on the part last chosen, or on the named part when one is given.
  void OpenSettings(string? part) {
    PeopleList.UnselectAll();
    // An unknown part name leaves the last chosen part selected.
    if (part is not null)
      if (RailEntry.SettingsParts.FirstOrDefault(p => p.Key == part) is { } chosen)
        SettingsList.SelectedItem = chosen;
    model.Show(Page.Settings, null);
    RefreshToggles();
    // In a narrow frame the list is shown unless a part was named.
    ShowContent(!onePane || part is not null);
  }

  // Choosing a part shows it, one part at a time.
  void OnSettingsPart(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
    if (SettingsList.SelectedItem is RailEntry picked) {
      ShowSettingsPart(picked);
      // IsLoaded skips the selection made while the shell is set up.
      if (model.Page == Page.Settings && IsLoaded) ShowContent(true);
    }
  }
  void ShowSettingsPart(RailEntry part) {
    SettingsTitle = part.Label;
    // These keys must match RailEntry keys; a part with no panel here hides every panel.
    foreach (var (key, panel) in new[] { ("Profile", (FrameworkElement)PartProfile),
        ("Devices", PartDevices), ("Conversations", PartConversations),
        ("Recovery", PartRecovery), ("Storage", PartStorage), ("Helping", PartHelping), ("Network", PartNetwork),
        ("Programs", PartPrograms), ("General", PartGeneral), ("AboutCardinal", PartAbout) })
      panel.Visibility = key == part.Key ? Visibility.Visible : Visibility.Collapsed;
    settingsPart = part.Key;
    // The toggles reflect state kept outside the window, so they are read again each time.
    if (part.Key == "General") RefreshToggles();
  }

  void RefreshToggles() {
    AtLogin.IsChecked = Tray.OpensAtLogin;
    InSendTo.IsChecked = Tray.InSendTo;
  }
  void OnAtLogin(object sender, RoutedEventArgs e)
      => Tray.SetOpensAtLogin(AtLogin.IsChecked == true);
  void OnInSendTo(object sender, RoutedEventArgs e) {
    try { Tray.SetInSendTo(InSendTo.IsChecked == true); }
    catch (Exception x) { Log.Write($"Send to: {x}"); InSendTo.IsChecked = Tray.InSendTo; }
  }

  async void OnAnotherGuardian(object sender, RoutedEventArgs e) {
    if (await model.AddGuardianAsync(AnotherInvitation.Text))
      AnotherInvitation.Clear();
  }
  void OnGuardianHereFirst(object sender, RoutedEventArgs e) => InviteGuardianHere(true);
  void OnGuardianHere(object sender, RoutedEventArgs e) => InviteGuardianHere(false);
  async void InviteGuardianHere(bool first) {
    string? invitation = await model.InviteGuardianHereAsync(first);
    if (invitation is not null)
      new InvitationWindow("For a guardian here", "For a guardian here with you",
          "They take it up in Cardinal, under New chat, Use an invitation, or by scanning it, and choose whom it is for. Only someone who guards you can use it; anyone else's device tells them so, and sends nothing back.",
          invitation) { Owner = this }.ShowDialog();
  }

  // Finishing a recovery without the account held asks first whether to go on without it.
  async void OnRecoverFinish(object sender, RoutedEventArgs e) {
    bool withoutAccount = false;
    if (!model.RecoveryHeld) {
      // Cancelling or closing the dialog does nothing.
      if (new WithoutAccountWindow { Owner = this }.ShowDialog() != true) return;
      withoutAccount = true;
    }
    // No selection, -1, counts as the first choice.
    await model.FinishRecoveryAsync(Math.Max(0, LostWhen.SelectedIndex), withoutAccount);
  }
  async void OnNewWordsWritten(object sender, RoutedEventArgs e) => await model.NewWordsWrittenAsync();
  async void OnPairedAgain(object sender, RoutedEventArgs e) => await model.PairedAgainAsync();

  async void OnInvite(object sender, RoutedEventArgs e) =>
      await Busy(InviteButton, [MeantFor],
          () => model.MakeInvitationAsync(HostsOnly.IsChecked == true, Address.Text, MeantFor.Text));
  void OnCopy(object sender, RoutedEventArgs e) => Clipboard.SetText(model.Invitation);
  void OnShowQr(object sender, RoutedEventArgs e) {
    model.ToggleQr();
    // Loaded priority lets the code lay out before it is scrolled into view.
    if (model.ShowingQr)
      Dispatcher.BeginInvoke(() => InvitationQr.BringIntoView(), DispatcherPriority.Loaded);
  }

  // A pasted invitation that leaves the page where it was shows why it was not taken.
  async void OnAccept(object sender, RoutedEventArgs e) {
    AcceptError.Visibility = Visibility.Collapsed;
    await Busy(ConnectButton, [AcceptCode],
        () => model.UseInvitationAsync(AcceptCode.Text, "pasted"));
    // Still on the New page means the invitation was not taken; the text stays for correcting.
    if (model.Page == Page.Add) {
      AcceptError.Text = Words.InvitationTrouble(model.InvitationTrouble);
      AcceptError.Visibility = Visibility.Visible;
      AcceptCode.Focus();
      return;
    }
    AcceptCode.Clear();
  }

  async void OnFirstDevice(object sender, RoutedEventArgs e) => await model.BeginSetupAsync();
  void OnWritten(object sender, RoutedEventArgs e) => model.WordsWritten();
  // A note left on the checking step is the reason the words were not accepted.
  async void OnFinish(object sender, RoutedEventArgs e) {
    CheckError.Visibility = Visibility.Collapsed;
    // Emptied first, so a note after finishing is this try's reason, even the same one again.
    model.Say("");
    await model.FinishSetupAsync(PersonName.Text, FirstWord.Text, SecondWord.Text);
    if (model.Page == Page.Setup && model.Step == SetupStep.Check && model.Note.Length > 0) {
      CheckError.Text = Words.AsSentence(model.Note);
      CheckError.Visibility = Visibility.Visible;
    }
  }
  async void OnJoin(object sender, RoutedEventArgs e) => await model.NameThisDeviceAsync();
  async void OnShowCode(object sender, RoutedEventArgs e) => await model.JoinDevicesAsync();

  // Questions from other programs are asked one window at a time; a window whose
  // question was withdrawn closes, and each answer moves on to the next question.
  async void AskPrograms() {
    // An open window is kept while its question is still pending, so repeated calls never stack
    // windows.
    if (asking is not null) {
      if (model.AppQuestions.Contains(asking.Question)) return;
      // The slot is cleared before closing, as the closed window asks the next question itself.
      var withdrawn = asking;
      asking = null;
      withdrawn.Withdraw();
    }
    if (model.AppQuestions.FirstOrDefault() is not { } q) return;
    List<(string, Id, string)> sharable = q.AsksShare ? await model.SharableAsync() : [];
    // The await above gives other calls time to open a window or withdraw this question, so both
    // are checked again before showing it.
    if (asking is not null || !model.AppQuestions.Contains(q)) return;
    // WPF throws when Owner is set to a window that has not been shown, so a hidden main window
    // leaves the question without an owner.
    var shown = new AppQuestionWindow(q, sharable) { Owner = IsVisible ? this : null };
    asking = shown;
    shown.Closed += async (_, _) => {
      // Only this window's own slot is cleared, since a withdrawal or a newer question may already
      // have replaced it.
      if (asking == shown) asking = null;
      // A window closed without an answer sends nothing, but the next question is still asked.
      if (shown.Said is { } said)
        await model.AnswerAppAsync(q, said, shown.Space, shown.People, shown.Role);
      AskPrograms();
    };
    // Show, not ShowDialog, so the main window stays usable while a program waits for its answer.
    shown.Show();
    shown.Activate();
  }
}
