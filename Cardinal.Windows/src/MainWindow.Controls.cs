/*
 * Builds the main window's whole control tree in code, keeping the controls that other parts of
 * the window use in fields. InitializeComponent lays out a four-column grid with a rail, a list,
 * content and details. It also adds the away, refused and setup pages, which fill the whole
 * window. Nearly every part's text, items, enabled state or visibility is bound to a path resolved
 * against the window's data context, unless a binding names the window itself as its Source. Small
 * helpers add an element to a panel and bind when it shows, and factory helpers build the data
 * templates that draw each list's items.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Cardinal.Core;
using Page = Cardinal.Core.Page;

namespace Cardinal.Windows;

public partial class MainWindow
{
    internal MainWindow Self;
    /// <summary>
    /// Filled only by InitializeComponent, so every one of these is null until it has run.
    /// </summary>
    internal Grid Root, Main, ListPane, ContentPane, TheirVideoStage, TheirVideoClip, MyVideoClip;
    internal ColumnDefinition RailColumn, ListColumn, DetailsColumn;
    internal DockPanel Rail, ChatsPane, SettingsPane, ChatPage;
    internal ListBox RailFoot, RailTop, PeopleList, SettingsList;
    internal Button NewChat, SendButton, FilesMore, AddDeviceButton, InviteButton, ConnectButton, SharingShow,
        SpeakerButton, VideoButton, AddPeopleButton, EndCallButton, LeaveButton, ChoseAdmins;
    internal TextBox Search, Draft, DeviceCode, DeviceAt, KeepDays, MeantFor, Address, AcceptCode, PersonName,
        FirstWord, SecondWord, RecoverInvitation, AnotherInvitation;
    internal ScrollViewer ChatsScroller, Scroller, SettingsPage;
    internal StackPanel CallsPart, PartProfile, PartDevices, PartConversations, PartRecovery, PartStorage, PartHelping,
        PartNetwork, PartPrograms, PartGeneral, PartAbout, InvitePart, UsePart, CallPage, RingLines, CallButtons,
        LeaveChoices, StartFailed;
    /// <summary>
    /// MessageList is not added to a panel but set as Scroller's content, drawn by MessageRow's
    /// template.
    /// </summary>
    internal PlainItems CallsList, MessageList;
    internal ToggleButton About, ShowCode, Mute, CameraButton;
    internal TextBlock PresenceLine, SizePillText, AcceptError, TheirCameraOff, SharingText, CallStandingLine,
        CallTrouble, OnCallText, NoteText, WhoLooksAfterText, WhoLooksAfterWhy, LeaveWarning, LeaveAskText,
        AwayText, CheckError;
    /// <summary>
    /// SizePill and LeaveAsk start collapsed, while NoteShown starts Hidden, so it keeps its space
    /// in the layout while unseen.
    /// </summary>
    internal Border SizePill, TheirVideoRoom, MyVideoShown, SharingLine, CallBarGap, CallBar, OnCallStrip,
        NoteShown, DetailsPane, LeaveAsk;
    internal CheckBox DeviceAdmin, HostsOnly;
    internal Expander DeviceAdvanced, ConnectionPart;
    internal Slider ChatSizeSlider;
    internal WrapPanel KeepFor;
    internal Choice AtLogin, InSendTo;
    internal ComboBox ThemeChoice, ChatNotify, LostWhen;
    internal Image InvitationQr, TheirVideo, MyVideo;
    internal Avatar TheirAvatar, CallAvatar;
    /// <summary>
    /// Layered in the same grid stage as their video and MyVideoShown, so what it holds is drawn
    /// over the picture.
    /// </summary>
    internal Canvas FacesRoom;
    internal Rectangle Reticle;
    /// <summary>
    /// Checked one way from Current.Trusted; its partner radio has no field and is checked through
    /// the Not converter.
    /// </summary>
    internal RadioButton Direct;

    /// <summary>
    /// Creates the window's controls and hooks each one to its handler.
    /// </summary>
    public void InitializeComponent()
    {
        Self = this;
        Root = new Grid();
        Content = Root;

        Main = Add(Root, new Grid());
        OnPages(Main, false, Page.Away, Page.Refused, Page.Setup);
        RailColumn = new ColumnDefinition();
        ListColumn = new ColumnDefinition();
        DetailsColumn = new ColumnDefinition();
        Main.ColumnDefinitions.Add(RailColumn);
        Main.ColumnDefinitions.Add(ListColumn);
        Main.ColumnDefinitions.Add(new ColumnDefinition());
        Main.ColumnDefinitions.Add(DetailsColumn);

        // rail
        Rail = Add(Main, new DockPanel());
        Grid.SetColumn(Rail, 0);
        RailFoot = Add(Rail, new ListBox());
        DockPanel.SetDock(RailFoot, Dock.Bottom);
        RailFoot.Items.Add(RailItem("Settings", "\uE713"));
        RailFoot.SelectionChanged += OnRail;
        RailTop = Add(Rail, new ListBox());
        DockPanel.SetDock(RailTop, Dock.Top);
        RailTop.Items.Add(RailItem("Chats", "\uE8BD"));
        RailTop.Items.Add(RailItem("Files", "\uE8B7"));
        RailTop.SelectionChanged += OnRail;
        AddButton(Rail, OnDismissKept, "Dismiss");

        // list
        ListPane = Add(Main, new Grid());
        Grid.SetColumn(ListPane, 1);
        ChatsPane = Add(ListPane, new DockPanel());
        NewChat = AddButton(ChatsPane, OnNewChat, "New chat");
        Search = Labelled(ChatsPane, "Search chats", new TextBox());
        Search.TextChanged += OnSearch;
        ChatsScroller = Add(ChatsPane, new ScrollViewer());
        StackPanel chats = new StackPanel();
        ChatsScroller.Content = chats;
        Said(chats, "Sync");
        Said(chats, "NotSaved");
        While(Add(chats, new TextBlock { Text = "This computer's Bluetooth is too old for Cardinal to use.", TextWrapping = TextWrapping.Wrap }), "BluetoothTooOld");
        StackPanel network = Add(chats, new StackPanel());
        network.SetBinding(VisibilityProperty, new Binding(nameof(AsksNetworkHere)) { Source = this });
        Add(network, new TextBlock { Text = "Is this network your own?", TextWrapping = TextWrapping.Wrap });
        AddButton(network, OnNetworkNotNow, "Not now");
        AddButton(network, OnNetworkYes, "Yes");
        AddButton(network, OnNetworkNo, "No");
        AddButton(chats, OnInviteMenu, "Invite someone");
        AddButton(chats, OnUseMenu, "Use an invitation");
        // Waiting requests, each with its answers; an answer's Tag is the request it answers.
        Rows(chats, "Waiting", Each(Text("Text"), Text("Note"),
            Items("Answers", Each(Press(new Binding("Words"), OnAnswerWaiting,
                tag: new Binding("DataContext") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ItemsControl), 1) }))),
            Press("More info…", OnWaitingMore, when: "HasMoreInfo")));
        Rows(chats, "NewDevices", Each(Text("Asks"), Items("Groups", Each(Tick("Name", "Ticked"))),
            Line(Press("Share", OnShareNewDevice), Press("Not now", OnNotNowNewDevice))));
        Rows(chats, "KeptChanges", Each(Text("What"), Text("UndoneLine"), Press("Undo", OnUndoKept, when: "Undoable")));
        PeopleList = Add(chats, new ListBox());
        PeopleList.SetBinding(ItemsControl.ItemsSourceProperty, "Talks");
        PeopleList.ItemTemplate = Each(Line(Face("."), Text(".")));
        PeopleList.SelectionChanged += OnPerson;
        PeopleList.PreviewMouseWheel += OnChatsWheel;
        CallsPart = Add(chats, new StackPanel());
        CallsList = Add(CallsPart, new PlainItems());
        CallsList.SetBinding(ItemsControl.ItemsSourceProperty, "Calls");
        CallsList.ItemTemplate = Each(Line(Face("Face"), Text("Name"), Text("Line")), Line(Press("Open", OnCallRowOpen, when: "IsGroup"),
            Press(new Binding("CallName"), OnCallRowCall, when: "CanCall"), Press("…", OnCallRowMore, when: "IsGroup")));

        SettingsPane = Add(ListPane, new DockPanel());
        SettingsList = Add(SettingsPane, new ListBox());
        SettingsList.SelectionChanged += OnSettingsPart;

        // content
        ContentPane = Add(Main, new Grid());
        Grid.SetColumn(ContentPane, 2);

        ChatPage = Add(ContentPane, new DockPanel());
        OnPages(ChatPage, true, Page.Chat);
        AddButton(ChatPage, OnBack, "Back");
        Add(ChatPage, new TextBlock()).SetBinding(TextBlock.TextProperty, "Current.Name");
        About = Add(ChatPage, new ToggleButton());
        About.SetBinding(ContentControl.ContentProperty, "SideButton");
        About.Checked += OnDetailsToggled;
        About.Unchecked += OnDetailsToggled;
        AddButton(ChatPage, OnVideoCall, "Video call");
        AddButton(ChatPage, OnCall, "Call").SetBinding(ContentControl.ContentProperty, "CallButton");
        PresenceLine = Add(ChatPage, new TextBlock());
        PresenceLine.SetBinding(TextBlock.TextProperty, "Presence");
        foreach (string line in new[] { "Met", "ReachNowLine", "NeighbourLine", "RecoveredLine", "UnreadableLine",
            "LeftTheGroup", "TakenOutLine", "NoRouteLine", "ReaderLine" })
            Said(ChatPage, line);
        AddButton(ChatPage, OnAttach, "Attach…");
        SendButton = AddButton(ChatPage, OnSend, "Send");
        SendButton.SetBinding(IsEnabledProperty, "CanWrite");
        Draft = Labelled(ChatPage, "Message", new TextBox());
        Draft.SetBinding(IsEnabledProperty, "CanWrite");
        Draft.PreviewKeyDown += OnDraftKey;
        Draft.TextChanged += OnDraftChanged;
        Said(ChatPage, "AttachedLine");
        While(AddButton(ChatPage, OnSendNoFiles, "Leave the files out"), "AttachedLine", Filled);
        Said(ChatPage, "Doing");
        While(AddButton(ChatPage, OnStopDoing, "Cancel"), "Doing", Filled);
        Scroller = Add(ChatPage, new ScrollViewer());
        Scroller.ScrollChanged += OnScrolled;
        Scroller.SizeChanged += OnConversationSized;
        Scroller.PreviewMouseWheel += OnConversationWheel;
        MessageList = new PlainItems();
        Scroller.Content = MessageList;
        MessageList.SetBinding(ItemsControl.ItemsSourceProperty, "Messages");
        MessageList.ItemTemplate = MessageRow();
        SizePill = Add(ChatPage, new Border { Visibility = Visibility.Collapsed });
        StackPanel pill = new StackPanel();
        SizePill.Child = pill;
        SizePillText = Add(pill, new TextBlock());
        SizePillText.SetBinding(TextBlock.TextProperty, new Binding(nameof(ChatSizeLine)) { Source = this });
        AddButton(pill, OnSizeReset, "Reset");
        DockPanel files = Add(ContentPane, new DockPanel());
        OnPages(files, true, Page.Files);
        files.DragEnter += OnFilesDragOver;
        files.DragOver += OnFilesDragOver;
        files.Drop += OnFilesDrop;
        AddButton(files, OnUp, "Up");
        FilesMore = AddButton(files, OnFilesMore, "More…");
        Said(files, "FilesTitle");
        Said(files, "FilesNote");
        Said(files, "TwoVersions");
        ListBox fileList = Add(files, new ListBox());
        fileList.SetBinding(ItemsControl.ItemsSourceProperty, "Files");
        fileList.ItemTemplate = Each(Line(Text("Icon"), Text("Name"), Text("Facts"), Press("…", OnFileMenu)));
        fileList.MouseDoubleClick += OnFile;
        fileList.KeyDown += OnFileKey;

        // settings
        SettingsPage = Add(ContentPane, new ScrollViewer());
        OnPages(SettingsPage, true, Page.Settings, Page.Devices);
        StackPanel settings = new StackPanel();
        SettingsPage.Content = settings;
        AddButton(settings, OnBack, "Back");
        PartProfile = Add(settings, new StackPanel());
        AddButton(PartProfile, OnSaveMyName, "Save");
        Labelled(PartProfile, "Your name", new TextBox()).KeyDown += OnMyNameKey;
        ((TextBox)PartProfile.Children[^1]).SetBinding(TextBox.TextProperty, new Binding("MyName") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        PartDevices = Add(settings, new StackPanel());
        AddDeviceButton = AddButton(PartDevices, OnAddDevice, "Add device");
        DeviceCode = Labelled(PartDevices, "The code the new device shows", new TextBox());
        DeviceAdmin = Add(PartDevices, new CheckBox { Content = "It can add and remove your devices too" });
        DeviceAt = new TextBox();
        DeviceAdvanced = Add(PartDevices, new Expander { Header = "Where it is, if it cannot be found", Content = DeviceAt });
        AutomationProperties.SetLabeledBy(DeviceAt, DeviceAdvanced);
        Rows(PartDevices, "Devices", Each(Line(Text("Name"), Text("Note"), Text("Seen"), Press("Rename…", OnRenameDevice))));
        PartConversations = Add(settings, new StackPanel());
        ChatSizeSlider = Labelled(PartConversations, "Text size in chats", new Slider
        {
            Minimum = 0, Maximum = TextScale.Stops.Length - 1, TickFrequency = 1, IsSnapToTickEnabled = true,
        });
        ChatSizeSlider.ValueChanged += OnChatSizeSlider;
        PartRecovery = Add(settings, new StackPanel());
        // Your own guardians, while this identity can be recovered at all.
        StackPanel guardians = While(Add(PartRecovery, new StackPanel()), "HasGuardians");
        Said(guardians, "GuardiansLine");
        Said(guardians, "ReadyLine");
        Said(guardians, "FrozenLine");
        AddButton(guardians, OnAskGuardians, "Ask someone…");
        AddButton(guardians, OnChooseGuardians, "Choose guardians…").SetBinding(ContentControl.ContentProperty, "ChooseButton");
        Rows(guardians, "OwnChanges", Each(Text("Line"), Press("It is not me", OnObject, when: "CanObject", tag: "Fingerprint")));
        Rows(guardians, "MyRecoveries", Each(Text("Line"), Press("It is not me", OnObject, when: "CanObject", tag: "Fingerprint")));
        // Guarding others, while there is anything to do about it.
        StackPanel guarding = While(Add(PartRecovery, new StackPanel()), "GuardsAnyone");
        // Those who ask you to guard them.
        Rows(guarding, "GuardRequests", Each(Line(Text("Line"), Press("Accept", OnAcceptGuarding))));
        Rows(guarding, "AcceptedGuarding", Each(Text(".")));
        Rows(guarding, "NoLongerGuarding", Each(Text(".")));
        // Those you guard: an invitation for each one's new device, and their recoveries and
        // changes to agree to, confirm or refuse.
        Rows(guarding, "Guarding", Each(Text("Line"), Press("Recovery invitation…", OnRecoveryInvitation),
            Items("Recoveries", Each(Text("."), Line(Press(new Binding("Button"), OnHeed, when: "CanAct"), Press("Never…", OnNever)))),
            Items("Changes", Each(Text("Line"), Press(new Binding("Button"), OnConfirmChange)))));
        PartStorage = Add(settings, new StackPanel());
        KeepFor = Add(PartStorage, new WrapPanel());
        // Outside KeepFor, which ShowKeepFor empties and fills with its radios.
        KeepDays = Labelled(PartStorage, "Days to keep history, or forever", new TextBox());
        // The period this device keeps history for, "forever" or a number of days.
        KeepDays.SetBinding(TextBox.TextProperty, new Binding("KeepsHistory") { Mode = BindingMode.OneWay });
        AddButton(PartStorage, OnKeepHistory, "Keep");
        AddButton(PartStorage, OnKeepAllHistory, "Keep everything");
        // What each chat holds here, then the rest, while this device can count it.
        DataTemplate usage = Each(Line(Text("Name"), Text("Line"), Press("Empty…", OnEmptySpace)));
        While(Rows(PartStorage, "ChatUsages", usage), "CountsHistory");
        While(Rows(PartStorage, "OtherUsages", usage), "CountsHistory");
        AddButton(PartStorage, OnEmptyAll, "Empty everything…");
        StackPanel empty = While(Add(PartStorage, new StackPanel()), "EmptyAsked", Filled);
        Shown(empty, "EmptyAsked");
        AddButton(empty, OnEmptyYes, "Empty");
        AddButton(empty, OnEmptyCancel, "Cancel");
        Said(PartStorage, "HistorySaid");
        PartHelping = Add(settings, new StackPanel());
        Said(PartHelping, "HostingCanLine");
        Said(PartHelping, "HostingNone");
        While(Rows(PartHelping, "Hostings", HostingRow()), "ShowsHostingList");
        PartNetwork = Add(settings, new StackPanel());
        Add(PartNetwork, Ticks("This is my own network", "Network.Mine", OnMyNetwork));
        Add(PartNetwork, Ticks("Ask routers to pass on messages", "Routers.On", OnAskRouters));
        Add(PartNetwork, Ticks("This device asks them", "Routers.ThisDevice", OnThisDeviceAsks));
        While(Add(PartNetwork, Ticks("Say when I have read a message", "ReadMarkersOn", OnReadMarkers)), "ReadMarkersSaid");
        PartPrograms = Add(settings, new StackPanel());
        Said(PartPrograms, "ApprovalsLine");
        While(Rows(PartPrograms, "Approvals", Each(Text("Heading"),
            Items("Approvals", Each(Text("Line"), Press(Simplified.Revoke, OnRevokeAccess, when: "CanRevoke"))))), "SimplifiedHere");
        PartGeneral = Add(settings, new StackPanel());
        AtLogin = Add(PartGeneral, new Choice { Content = "Open Cardinal when I sign in" });
        AtLogin.Click += OnAtLogin;
        InSendTo = Add(PartGeneral, new Choice { Content = "Cardinal in Explorer's Send to" });
        InSendTo.Click += OnInSendTo;
        ThemeChoice = Add(PartGeneral, new ComboBox { ItemsSource = new[] { "As Windows is", "Light", "Dark" } });
        ThemeChoice.SelectionChanged += OnTheme;
        PartAbout = Add(settings, new StackPanel());
        Add(PartAbout, new TextBlock()).SetBinding(TextBlock.TextProperty, new Binding(nameof(VersionLine)) { Source = this });

        // invite and use
        StackPanel invitations = Add(ContentPane, new StackPanel());
        OnPages(invitations, true, Page.Add);
        AddButton(invitations, OnBack, "Back");
        InvitePart = Add(invitations, new StackPanel());
        MeantFor = Labelled(InvitePart, Simplified.MeantFor, new TextBox());
        InviteButton = AddButton(InvitePart, OnInvite, "Make an invitation");
        AddButton(InvitePart, OnCopy, "Copy");
        // What to do with an invitation, once there is one.
        While(Shown(InvitePart, "InvitationReadyLine"), "Invitation", Filled);
        AddButton(InvitePart, OnShowQr, "Show the QR code").SetBinding(ContentControl.ContentProperty, "QrButton");
        ShowCode = Add(InvitePart, new ToggleButton { Content = "Show the invitation's text" });
        Shown(InvitePart, "Invitation").SetBinding(VisibilityProperty, new Binding("IsChecked") { Source = ShowCode, Converter = Shows });
        InvitationQr = While(Add(InvitePart, new Image { Width = 240, Height = 240 }), "ShowingQr");
        RenderOptions.SetBitmapScalingMode(InvitationQr, BitmapScalingMode.NearestNeighbor);
        InvitationQr.SetBinding(Image.SourceProperty, new Binding("InvitationQr") { Converter = new QrPicture() });
        HostsOnly = Add(InvitePart, new CheckBox { Content = "They reach me through my always-on devices only" });
        Address = Labelled(InvitePart, "Where they can reach this device (optional)", new TextBox());
        UsePart = Add(invitations, new StackPanel());
        ConnectButton = AddButton(UsePart, OnAccept, "Connect");
        AcceptCode = Labelled(UsePart, "The invitation you were given", new TextBox());
        AcceptCode.KeyDown += OnAcceptKey;
        AcceptError = Add(UsePart, new TextBlock());

        // call
        CallPage = Add(ContentPane, new StackPanel());
        OnPages(CallPage, true, Page.Call);
        TheirVideoRoom = Add(CallPage, new Border());
        TheirVideoRoom.MouseLeftButtonUp += OnWholePicture;
        TheirVideoRoom.SizeChanged += OnVideoRoomSized;
        TheirVideoStage = new Grid();
        TheirVideoRoom.Child = TheirVideoStage;
        TheirVideoClip = Add(TheirVideoStage, new Grid());
        TheirAvatar = Add(TheirVideoClip, new Avatar(96));
        TheirAvatar.SetBinding(Avatar.TalkProperty, new Binding(nameof(CallTalk)) { Source = this });
        TheirCameraOff = Add(TheirVideoClip, new TextBlock());
        TheirAvatar.SetBinding(VisibilityProperty, new Binding("Visibility") { Source = TheirCameraOff });
        TheirVideo = Add(TheirVideoClip, new Image());
        FacesRoom = Add(TheirVideoStage, new Canvas());
        MyVideoShown = Add(TheirVideoStage, new Border());
        MyVideoClip = new Grid();
        MyVideoShown.Child = MyVideoClip;
        MyVideo = Add(MyVideoClip, new Image());
        Reticle = Add(MyVideoClip, new Rectangle());
        SharingLine = Add(TheirVideoStage, new Border());
        StackPanel sharing = new StackPanel();
        SharingLine.Child = sharing;
        SharingText = Add(sharing, new TextBlock());
        SharingShow = AddButton(sharing, OnShowVideo, "Show video");
        CallAvatar = Add(CallPage, new Avatar());
        CallAvatar.SetBinding(Avatar.TalkProperty, new Binding(nameof(CallTalk)) { Source = this });
        Said(CallPage, "CallName");
        CallStandingLine = Add(CallPage, new TextBlock());
        CallStandingLine.SetBinding(TextBlock.TextProperty, "CallStanding");
        Said(CallPage, "CallCount");
        Said(CallPage, "RingWith");
        Said(CallPage, "RingLookedAfter");
        Said(CallPage, "RingJoins");
        RingLines = While(Add(CallPage, new StackPanel()), "RingAsks");
        Shown(RingLines, "RingAsk");
        AddButton(RingLines, OnAnswerSharing, "Answer and share");
        AddButton(RingLines, OnAnswerNotSharing, "Answer without sharing");
        CallBarGap = Add(CallPage, new Border());
        CallBar = Add(CallPage, new Border());
        CallButtons = new StackPanel();
        CallBar.Child = CallButtons;
        While(AddButton(CallButtons, OnAnswer, "Answer"), "ShowsAnswer");
        Mute = Add(CallButtons, new ToggleButton { Content = "Mute" });
        Mute.Checked += OnMute;
        Mute.Unchecked += OnMute;
        CameraButton = Add(CallButtons, new ToggleButton { Content = "Camera" });
        CameraButton.Checked += OnCamera;
        CameraButton.Unchecked += OnCamera;
        SpeakerButton = AddButton(CallButtons, OnSpeaker, "Speaker");
        VideoButton = AddButton(CallButtons, OnShowVideo, "Show video");
        AddPeopleButton = While(AddButton(CallButtons, OnCallPeople, "Add people"), "AddPeopleShown");
        AddPeopleButton.SetBinding(IsEnabledProperty, "AddPeopleEnabled");
        EndCallButton = AddButton(CallButtons, OnEndCall, "End call");
        EndCallButton.SetBinding(ContentControl.ContentProperty, new Binding(nameof(EndCallWords)) { Source = this });
        CallTrouble = Add(CallPage, new TextBlock());

        // While a call goes on under another page, a strip says so and leads back to it.
        OnCallStrip = While(Add(ContentPane, new Border()), "CallAside");
        StackPanel onCall = new StackPanel();
        OnCallStrip.Child = onCall;
        OnCallText = Add(onCall, new TextBlock());
        OnCallText.SetBinding(TextBlock.TextProperty, "CallStanding");
        AddButton(onCall, OnBackToCall, "Back to the call");

        NoteShown = Add(ContentPane, new Border { Visibility = Visibility.Hidden });
        StackPanel note = new StackPanel();
        NoteShown.Child = note;
        AddButton(note, OnNoteOpen, "Open");
        NoteText = Add(note, new TextBlock());
        NoteText.SetBinding(TextBlock.TextProperty, "Note");

        // details
        DetailsPane = Add(Main, new Border());
        Grid.SetColumn(DetailsPane, 3);
        DetailsPane.KeyDown += OnDetailsKey;
        StackPanel details = new StackPanel();
        DetailsPane.Child = details;
        AddButton(details, OnCloseDetails, "Close");
        AddButton(details, OnCall, "Call").SetBinding(ContentControl.ContentProperty, "CallButton");
        AddButton(details, OnVideoCall, "Video call");
        AddButton(details, OnTheirFiles, "Their files");
        ChatNotify = Add(details, new ComboBox { ItemsSource = new[] { "Notify me", "Quietly", "Off" } });
        ChatNotify.SelectionChanged += OnChatNotify;
        AddButton(details, OnRename, "Rename");
        Labelled(details, "What you call them", new TextBox()).KeyDown += OnNamingKey;
        ((TextBox)details.Children[^1]).SetBinding(TextBox.TextProperty, new Binding("Naming") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        AddButton(details, OnClearName, "Clear the name");
        AddButton(details, OnSetPicture, "Set a picture…");
        AddButton(details, OnClearPicture, "Clear the picture");
        // Keeping their messages, and their keeping yours: the offer while it may be made.
        StackPanel hosting = While(Add(details, new StackPanel()), "ShowsHosting");
        StackPanel offer = While(Add(hosting, new StackPanel()), "OffersHost");
        Button host = AddButton(offer, OnHost, "");
        host.SetBinding(ContentControl.ContentProperty, "HostButtonLine");
        host.SetBinding(IsEnabledProperty, "CanHost");
        Said(offer, "HostUnder");
        Rows(hosting, "HostingOfCurrent", HostingRow());
        AddButton(details, OnIntroduce, "Introduce…");
        StackPanel connection = new StackPanel();
        ConnectionPart = Add(details, new Expander { Header = "How they reach you", Content = connection });
        // The contact's reach: directly while they are trusted, else through always-on devices only.
        Direct = Add(connection, new RadioButton { Content = "Directly" });
        Direct.SetBinding(ToggleButton.IsCheckedProperty, new Binding("Current.Trusted") { Mode = BindingMode.OneWay });
        Direct.Click += OnDirect;
        RadioButton throughHosts = Add(connection, new RadioButton { Content = "Through always-on devices only" });
        throughHosts.SetBinding(ToggleButton.IsCheckedProperty, new Binding("Current.Trusted") { Mode = BindingMode.OneWay, Converter = new Not() });
        throughHosts.Click += OnHostsOnly;
        While(Add(connection, Ticks("Tell them where my always-on devices are", "Current.Reach.Shared", OnTellWhere)), "ShowsHosts");
        While(Rows(connection, "Current.Reach.Named", Each(Line(Text("."), Press("Take out", OnTakeOut)))), "ShowsHosts");
        AddButton(details, OnAskRefuse, "Refuse…");
        StackPanel refuse = While(Add(details, new StackPanel()), "RefuseAsks", Filled);
        Shown(refuse, "RefuseAsks");
        AddButton(refuse, OnRefuse, "Refuse");
        AddButton(refuse, OnCancelRefuse, "Cancel");
        AddButton(details, OnCloseDetails, "Close");
        While(AddButton(details, OnAddPeople, "Add people…"), "CanAddPeople");
        While(AddButton(details, OnKeepGroup, "Keep this group…"), "CanKeep");
        Choice shareHere = Add(details, new Choice { Content = "Share this device in the group" });
        shareHere.SetBinding(ToggleButton.IsCheckedProperty, new Binding("Current.Told.Shared") { Mode = BindingMode.OneWay });
        shareHere.Click += OnShareHere;
        Rows(details, "Members", Each(Line(Text("."), Text("ReachLine")), Line(Press("Meet", OnAskToMeet, when: "Meetable"),
            Press("Take out…", OnRemoveMember, when: "CanTakeOut"), Press("Role…", OnChangeRole, when: "CanChangeRole"),
            Press(new Binding("MakeAdminName"), OnMakeAdmin, when: "CanMakeAdmin"))));
        Rows(details, "GroupNotes", Each(Text("Words"), Press(new Binding("Button"), OnGroupNote, when: "HasButton")));
        Rows(details, "Rejoins", Each(Line(Text("Name"), Text("Line"), Press(Leaving.RejoinButton, OnRejoin))));
        LeaveButton = AddButton(details, OnAskLeave, "Leave the group…");
        LeaveAsk = Add(details, new Border { Visibility = Visibility.Collapsed });
        StackPanel leave = new StackPanel();
        LeaveAsk.Child = leave;
        // Each part carries the step it belongs to in its Tag; ShowLeave shows that step's.
        WhoLooksAfterText = Add(leave, new TextBlock { Tag = LeaveStep.Choose });
        WhoLooksAfterWhy = Add(leave, new TextBlock { Tag = LeaveStep.Choose });
        LeaveChoices = Add(leave, new StackPanel { Tag = LeaveStep.Choose });
        ChoseAdmins = AddButton(LeaveChoices, OnChoseAdmins, "Continue");
        AddButton(LeaveChoices, OnCancelLeave, "Cancel");
        LeaveWarning = Add(leave, new TextBlock { Tag = LeaveStep.Warn });
        AddButton(leave, OnLeaveAnyway, "Leave anyway").Tag = LeaveStep.Warn;
        AddButton(leave, OnCancelLeave, "Cancel").Tag = LeaveStep.Warn;
        LeaveAskText = Add(leave, new TextBlock { Tag = LeaveStep.Confirm });
        AddButton(leave, OnLeaveGroup, "Leave").Tag = LeaveStep.Confirm;
        AddButton(leave, OnCancelLeave, "Cancel").Tag = LeaveStep.Confirm;
        Add(leave, new TextBlock()).SetBinding(TextBlock.TextProperty, "LeaveNote");

        // starting
        StackPanel away = Add(Root, new StackPanel());
        OnPages(away, true, Page.Away);
        AwayText = Add(away, new TextBlock());
        AwayText.SetBinding(TextBlock.TextProperty, "Away");
        StartFailed = Add(away, new StackPanel { Visibility = Visibility.Collapsed });
        AddButton(StartFailed, OnStartCardinal, "Start Cardinal");
        // Refused: why, and starting again where it may, asked first.
        StackPanel refused = Add(Root, new StackPanel());
        OnPages(refused, true, Page.Refused);
        Add(refused, new TextBlock()).SetBinding(TextBlock.TextProperty, "RefusedSays");
        Said(refused, "StillWaiting");
        While(AddButton(refused, OnAskStartAgain, "Start again…"), "CanStartAgain");
        StackPanel startAgain = While(Add(refused, new StackPanel()), "StartAgainAsks", Filled);
        Shown(startAgain, "StartAgainAsks");
        AddButton(startAgain, OnStartAgain, "Start again");
        AddButton(startAgain, OnCancelStartAgain, "Cancel");

        StackPanel first = Add(Root, new StackPanel());
        OnPages(first, true, Page.Setup);
        // Each part of setting up shows at its own steps.
        Steps(AddButton(first, OnFirstDevice, "This is my first device"), SetupStep.Start);
        Steps(AddButton(first, OnJoin, "I have another device"), SetupStep.Start);
        Steps(AddButton(first, OnLost, "I lost my devices"), SetupStep.Start);
        Steps(Rows(first, "RecoveryWords", Each(Text("."))), SetupStep.Words);
        Steps(AddButton(first, OnWritten, "I wrote them down"), SetupStep.Words);
        PersonName = Steps(Labelled(first, "Your name", new TextBox()), SetupStep.Check);
        // Each word's box is named by the line that says which word it is.
        TextBlock firstAsked = Steps(Shown(first, "FirstAsked"), SetupStep.Check);
        FirstWord = Steps(Add(first, new TextBox()), SetupStep.Check);
        AutomationProperties.SetLabeledBy(FirstWord, firstAsked);
        TextBlock secondAsked = Steps(Shown(first, "SecondAsked"), SetupStep.Check);
        SecondWord = Steps(Add(first, new TextBox()), SetupStep.Check);
        AutomationProperties.SetLabeledBy(SecondWord, secondAsked);
        CheckError = Add(first, new TextBlock());
        Steps(AddButton(first, OnFinish, "Finish"), SetupStep.Check);
        Steps(Labelled(first, "This device's name", new TextBox()), SetupStep.Device)
            .SetBinding(TextBox.TextProperty, new Binding("DeviceName") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        Steps(AddButton(first, OnShowCode, "Show the code"), SetupStep.Device);
        Steps(Shown(first, "PairingCode"), SetupStep.Pairing);
        Steps(Shown(first, "PairingAt"), SetupStep.Pairing);
        Steps(Shown(first, "PairingPower"), SetupStep.Pairing);
        RecoverInvitation = Steps(Labelled(first, Recovery.AskingHow, new TextBox()), SetupStep.Recover);
        RecoverInvitation.KeyDown += OnRecoverInvitationKey;
        Steps(AddButton(first, OnRecoverStart, "Start"), SetupStep.Recover);
        Steps(AddButton(first, OnGuardianHereFirst, "A guardian is here with me"), SetupStep.Recover);
        Steps(AddButton(first, OnRecoverBack, "Back"), SetupStep.Recover, SetupStep.Reading)
            .SetBinding(IsEnabledProperty, new Binding("RecoveryBusy") { Converter = new Not() });
        Steps(Shown(first, "RecoverSaid"), SetupStep.Recover, SetupStep.Reading);
        // The reading step, greyed while the recovery finishes.
        StackPanel reading = Steps(Add(first, new StackPanel()), SetupStep.Reading);
        reading.SetBinding(IsEnabledProperty, new Binding("RecoveryBusy") { Converter = new Not() });
        Rows(reading, "RecoverySteps", Each(Line(Text("Mark"), Text("Words"))));
        Shown(reading, "Fingerprint");
        LostWhen = While(Labelled(reading, "When did you lose them?", new ComboBox { ItemsSource = Recovery.LostWhen }), "AsksWhenLost");
        AddButton(reading, OnRecoverFinish, "Finish");
        Shown(reading, "FinishSaid");
        // Another guardian, while more of them can still help.
        StackPanel more = While(Add(reading, new StackPanel()), "MoreGuardians");
        AnotherInvitation = Labelled(more, Recovery.AnotherHow, new TextBox());
        AddButton(more, OnAnotherGuardian, "Add this guardian");
        AddButton(more, OnGuardianHere, "A guardian is here");
        Steps(Rows(first, "NewWords", Each(Text("."))), SetupStep.Back);
        Steps(Rows(first, "SetAside", Each(Text("."))), SetupStep.Back);
        Steps(AddButton(first, OnNewWordsWritten, "I wrote them down"), SetupStep.Back);
        Steps(Rows(first, "PairList", Each(Text("."))), SetupStep.PairAgain);
        Steps(AddButton(first, OnPairedAgain, "Done"), SetupStep.PairAgain);
    }

    /// <summary>
    /// Returns the element with its own type, so calls can be assigned or chained to another
    /// helper.
    /// </summary>
    static T Add<T>(Panel into, T element) where T : UIElement
    {
        into.Children.Add(element);
        return element;
    }

    /// <summary>
    /// Maps true to Visible and false or anything else to Collapsed, for the model's flags.
    /// </summary>
    static readonly BooleanToVisibilityConverter Shows = new();

    /// <summary>
    /// Shown while the model's page is one of those given, or, with among false, while it is none
    /// of them.
    /// </summary>
    static void OnPages(FrameworkElement part, bool among, params Page[] pages) =>
        part.SetBinding(VisibilityProperty, new Binding("Page") { Converter = new When(p => pages.Contains((Page)p) == among) });

    /// <summary>
    /// Shown at the setup steps given.
    /// </summary>
    static T Steps<T>(T part, params SetupStep[] steps) where T : FrameworkElement
    {
        // A part given two steps, such as Back at Recover and Reading, shows at either; a null
        // Step collapses it through When.
        part.SetBinding(VisibilityProperty, new Binding("Step") { Converter = new When(s => steps.Contains((SetupStep)s)) });
        return part;
    }

    /// <summary>
    /// A line of what the model says at the path.
    /// </summary>
    static TextBlock Shown(Panel into, string path)
    {
        TextBlock line = Add(into, new TextBlock { TextWrapping = TextWrapping.Wrap });
        // Text is bound one way by default, so the line only shows what the model says.
        line.SetBinding(TextBlock.TextProperty, path);
        return line;
    }

    /// <summary>
    /// A control after the words that say what it is, which a screen reader reads as its name;
    /// the words are shown while the control is.
    /// </summary>
    static T Labelled<T>(Panel into, string words, T control) where T : FrameworkElement
    {
        // The label is added before the control so it sits above or before it in the panel.
        TextBlock label = Add(into, new TextBlock { Text = words, TextWrapping = TextWrapping.Wrap });
        // The label copies the control's Visibility. When While or Steps is later applied to the
        // returned control, the label shows and hides with it.
        label.SetBinding(VisibilityProperty, new Binding(nameof(Visibility)) { Source = control });
        AutomationProperties.SetLabeledBy(control, label);
        // The control is returned, not the label, so bindings added by the caller land on the
        // control.
        return Add(into, control);
    }

    /// <summary>
    /// A line of what the model says at the path, collapsed while it says nothing.
    /// </summary>
    static TextBlock Said(Panel into, string path) => While(Shown(into, path), path, Filled);

    /// <summary>
    /// Shown only while the model's flag at the path is true, or as the converter given says.
    /// </summary>
    static T While<T>(T part, string path, IValueConverter? shows = null) where T : FrameworkElement
    {
        // Without a converter the path must hold a bool; with Filled it holds words, and with When
        // a page or step.
        part.SetBinding(VisibilityProperty, new Binding(path) { Converter = shows ?? Shows });
        return part;
    }

    /// <summary>
    /// A null value is collapsed before the predicate runs, so predicates like the page check can
    /// cast without a null test.
    /// </summary>
    sealed class When(Func<object, bool> shows) : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) =>
            value != null && shows(value) ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Every use is a one-way visibility binding, so nothing converts back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) =>
            throw new NotSupportedException();
    }

    // Shown while the model's words at the path are not empty.
    static readonly When Filled = new(said => said is string { Length: > 0 });

    /// <summary>
    /// The model's flag the other way round: a part greyed, or a choice ticked, while it is false.
    /// </summary>
    sealed class Not : IValueConverter
    {
        /// <summary>
        /// Null counts as not true, so a missing flag gives true. For example, RecoveryBusy being
        /// null leaves Back enabled.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) =>
            value is not true;

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) =>
            throw new NotSupportedException();
    }

    /// <summary>
    /// A list of the model's items at the path, each drawn by the template.
    /// </summary>
    static PlainItems Rows(Panel into, string path, DataTemplate each)
    {
        // Every row is drawn by the one template given; the binding resolves against the panel's
        // inherited data context.
        PlainItems rows = Add(into, new PlainItems { ItemTemplate = each });
        rows.SetBinding(ItemsControl.ItemsSourceProperty, path);
        return rows;
    }

    /// <summary>
    /// One item's template: its parts one under another.
    /// </summary>
    static DataTemplate Each(params FrameworkElementFactory[] parts) =>
        new() { VisualTree = Parts(typeof(StackPanel), parts) };

    /// <summary>
    /// Parts side by side, wrapping when there is no room.
    /// </summary>
    static FrameworkElementFactory Line(params FrameworkElementFactory[] parts) => Parts(typeof(WrapPanel), parts);

    static FrameworkElementFactory Parts(Type panel, FrameworkElementFactory[] parts)
    {
        FrameworkElementFactory holds = new(panel);
        // Each item's stack and each Line get 2 above and 4 below, spacing list rows apart.
        holds.SetValue(MarginProperty, new Thickness(0, 2, 0, 4));
        foreach (FrameworkElementFactory part in parts)
            holds.AppendChild(part);
        return holds;
    }

    /// <summary>
    /// The item's words at the path; "." is the item itself, as its ToString says it.
    /// </summary>
    static FrameworkElementFactory Text(string path)
    {
        FrameworkElementFactory text = new(typeof(TextBlock));
        // The path is resolved against the item, not the window's model, because templates take
        // the item as data context.
        text.SetBinding(TextBlock.TextProperty, new Binding(path));
        text.SetValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap);
        // The right margin of 8 keeps parts apart when a Line puts them side by side.
        text.SetValue(MarginProperty, new Thickness(0, 0, 8, 0));
        return text;
    }

    /// <summary>
    /// A button of an item: its words as given or bound, shown only while the path when names is
    /// true, and the item itself in its Tag unless tag names another path or binding.
    /// </summary>
    static FrameworkElementFactory Press(object words, RoutedEventHandler click, string? when = null, object? tag = null)
    {
        FrameworkElementFactory button = new(typeof(Button));
        // A binding gives words that change with the item, such as a CallName or Button label,
        // while anything else is fixed content.
        if (words is BindingBase said)
            button.SetBinding(ContentControl.ContentProperty, said);
        else
            button.SetValue(ContentControl.ContentProperty, words);
        // A binding as tag is used as given and a string becomes a path on the item. Null binds
        // ".", so a button made with no tag, like Share, carries its item.
        button.SetBinding(TagProperty, tag as BindingBase ?? new Binding(tag as string ?? "."));
        button.SetValue(MarginProperty, new Thickness(0, 0, 6, 0));
        // A factory has no Click event to add to, so the handler is added to every button it
        // makes.
        button.AddHandler(ButtonBase.ClickEvent, click);
        if (when != null)
            button.SetBinding(VisibilityProperty, new Binding(when) { Converter = Shows });
        return button;
    }

    /// <summary>
    /// A tick of an item, kept in step with the item's own value at the path.
    /// </summary>
    static FrameworkElementFactory Tick(string words, string ticked)
    {
        FrameworkElementFactory tick = new(typeof(CheckBox));
        tick.SetBinding(ContentControl.ContentProperty, new Binding(words));
        // Two-way, so ticking writes straight back to the item's own value with no handler.
        tick.SetBinding(ToggleButton.IsCheckedProperty, new Binding(ticked) { Mode = BindingMode.TwoWay });
        return tick;
    }

    /// <summary>
    /// A setting's tick, showing what the model says and telling it a click.
    /// </summary>
    static CheckBox Ticks(string words, string path, RoutedEventHandler click)
    {
        CheckBox tick = new() { Content = words };
        // One way only, so the box shows the model's value and the click handler is left to tell
        // the model.
        tick.SetBinding(ToggleButton.IsCheckedProperty, new Binding(path) { Mode = BindingMode.OneWay });
        tick.Click += click;
        return tick;
    }

    static FrameworkElementFactory Face(string path)
    {
        FrameworkElementFactory face = new(typeof(Avatar));
        // Each face is drawn from the item's value at the path, "." being the item itself.
        face.SetBinding(Avatar.TalkProperty, new Binding(path));
        face.SetValue(MarginProperty, new Thickness(0, 0, 8, 0));
        return face;
    }

    ListBoxItem RailItem(string key, string glyph)
    {
        TextBlock label = new() { Text = key };
        // Bound with no converter, so RailLabels must hold a Visibility, not a bool.
        label.SetBinding(VisibilityProperty, new Binding(nameof(RailLabels)) { Source = this });
        ListBoxItem item = new()
        {
            Tag = key,
            Content = new StackPanel { Children = { new TextBlock { Text = glyph, FontFamily = new FontFamily("Segoe Fluent Icons, Segoe MDL2 Assets"), FontSize = 20 }, label } },
        };
        // Named explicitly, so a screen reader still reads the key while the visible label is
        // collapsed.
        AutomationProperties.SetName(item, key);
        return item;
    }

    // Someone's hosting: an offer to answer, or one to change or end.
    DataTemplate HostingRow() => Each(Text("Line"), Text("QuotaLine"), Text("SeesLine"), Line(
        Press(Hosting.Accept, OnAcceptHost, when: "IsOffer"), Press(Hosting.Decline, OnEndHost, when: "IsOffer"),
        Press(Hosting.Change, OnOfferHost, when: "CanChange"), Press(Hosting.End, OnEndGuard, when: "Accepted")));

    /// <summary>
    /// A message: who wrote it, what it answers, its text, its files, which open when clicked, and
    /// its reactions; a host card's answers and trouble line; and the menu of what to do with it.
    /// </summary>
    DataTemplate MessageRow()
    {
        FrameworkElementFactory file = Text("Line");
        // A handler on the factory, so every file line of every message gets it.
        file.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnPicture));
        // The card's column ends with its trouble line, which CardParts finds.
        FrameworkElementFactory trouble = new(typeof(TextBlock));
        trouble.SetValue(VisibilityProperty, Visibility.Collapsed);
        trouble.SetValue(TextBlock.ForegroundProperty, Brushes.Firebrick);
        FrameworkElementFactory card = Parts(typeof(StackPanel), [Press(Hosting.Accept, OnCardAccept, tag: "Card"),
            Press(Hosting.Decline, OnCardDecline, tag: "Card"), Press(HostCard.More, OnCardMore, tag: "Card"), trouble]);
        // The card's buttons show only while the message holds a live card, and their Tag is the
        // item's Card, not the message.
        card.SetBinding(VisibilityProperty, new Binding("IsLiveCard") { Converter = Shows });
        DataTemplate row = Each(Text("Sender"), Text("Quote"), Text("Text"), Text("Line"),
            Items("Files", Each(file)), Items("Shown", Each(Press(new Binding("Label"), OnReact))), card);
        FrameworkElementFactory bubble = row.VisualTree;
        // Named so the trigger below can set the bubble's brush and alignment from the template.
        bubble.Name = "bubble";
        // BubbleMax is read from the window, not the message, so every bubble shares one width
        // limit.
        bubble.SetBinding(MaxWidthProperty, new Binding(nameof(BubbleMax)) { Source = this });
        bubble.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Left);
        // A resource reference is looked up again when resources change, so a theme switch
        // recolours the bubbles.
        bubble.SetResourceReference(Panel.BackgroundProperty, "TheirBubbleBrush");
        bubble.SetValue(ContextMenuProperty, MessageMenu());
        // Takes keyboard focus, so Shift+F10 or the menu key opens its menu.
        bubble.SetValue(FocusableProperty, true);
        // While Mine is true the bubble moves right with the Mine brush; otherwise the left
        // alignment and Their brush set above stay.
        DataTrigger mine = new() { Binding = new Binding("Mine"), Value = true };
        mine.Setters.Add(new Setter(Panel.BackgroundProperty, new DynamicResourceExtension("MineBubbleBrush"), "bubble"));
        mine.Setters.Add(new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Right, "bubble"));
        row.Triggers.Add(mine);
        return row;
    }

    /// <summary>
    /// One menu for every message, about the one it is opened on (Shift+F10 or the menu key too).
    /// </summary>
    ContextMenu MessageMenu()
    {
        ContextMenu menu = new();
        // A context menu is not in the window's visual tree, so it takes the message from the
        // element it opens on.
        menu.SetBinding(DataContextProperty, new Binding("PlacementTarget.DataContext") { RelativeSource = RelativeSource.Self });
        foreach (string react in new[] { "👍", "❤️", "😂", "😮", "😢" })
            menu.Items.Add(Act(react, OnReactMenu));
        menu.Items.Add(Act("Reply", OnReplyMenu));
        menu.Items.Add(Act("Copy", OnCopyMenu));
        // Edit and Delete for everyone show only on the writer's own messages, through the item's
        // Mine flag.
        menu.Items.Add(Act("Edit", OnEditMenu, "Mine"));
        menu.Items.Add(Act("Delete for everyone…", OnTakeBackMenu, "Mine"));
        menu.Items.Add(Act("Make this their picture", OnSetGroupPicture));
        return menu;
    }

    static MenuItem Act(string words, RoutedEventHandler click, string? when = null)
    {
        MenuItem item = new() { Header = words };
        item.Click += click;
        if (when != null)
            item.SetBinding(VisibilityProperty, new Binding(when) { Converter = Shows });
        return item;
    }

    /// <summary>
    /// The item's own list at the path, each drawn by the template.
    /// </summary>
    static FrameworkElementFactory Items(string path, DataTemplate each)
    {
        // A plain ItemsControl, so an item's inner list has no selection of its own.
        FrameworkElementFactory items = new(typeof(ItemsControl));
        items.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(path));
        items.SetValue(ItemsControl.ItemTemplateProperty, each);
        return items;
    }

    static Button AddButton(Panel into, RoutedEventHandler click, string words)
    {
        // Adds the button to the panel, hooks its click and returns it for further bindings.
        Button button = Add(into, new Button { Content = words });
        button.Click += click;
        return button;
    }
}
