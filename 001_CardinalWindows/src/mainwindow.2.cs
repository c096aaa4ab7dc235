using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;

namespace Cardinal.Windows;

public partial class MainWindow
{
    internal MainWindow Self;
    internal Grid Root, Main, ListPane, ContentPane, TheirVideoStage, TheirVideoClip, MyVideoClip;
    /// <summary>
    /// The third column has no field; it holds ContentPane.
    /// </summary>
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
    internal PlainItems CallsList, MessageList;
    internal ToggleButton About, ShowCode, Mute, CameraButton;
    internal TextBlock PresenceLine, SizePillText, AcceptError, TheirCameraOff, SharingText, CallStandingLine,
        CallTrouble, OnCallText, NoteText, WhoLooksAfterText, WhoLooksAfterWhy, LeaveWarning, LeaveAskText,
        AwayText, CheckError;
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
    internal Canvas FacesRoom;
    internal Rectangle Reticle;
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
        RailFoot.SelectionChanged += OnRail;
        RailTop = Add(Rail, new ListBox());
        RailTop.SelectionChanged += OnRail;
        AddButton(Rail, OnDismissKept);

        // list
        ListPane = Add(Main, new Grid());
        Grid.SetColumn(ListPane, 1);
        ChatsPane = Add(ListPane, new DockPanel());
        NewChat = AddButton(ChatsPane, OnNewChat);
        Search = Add(ChatsPane, new TextBox());
        Search.TextChanged += OnSearch;
        ChatsScroller = Add(ChatsPane, new ScrollViewer());
        StackPanel chats = new StackPanel();
        ChatsScroller.Content = chats;
        AddButton(chats, OnNetworkNotNow);
        AddButton(chats, OnNetworkYes);
        AddButton(chats, OnNetworkNo);
        AddButton(chats, OnInviteMenu);
        AddButton(chats, OnUseMenu);
        PeopleList = Add(chats, new ListBox());
        PeopleList.SelectionChanged += OnPerson;
        PeopleList.PreviewMouseWheel += OnChatsWheel;
        CallsPart = Add(chats, new StackPanel());
        CallsList = Add(CallsPart, new PlainItems());

        SettingsPane = Add(ListPane, new DockPanel());
        SettingsList = Add(SettingsPane, new ListBox());
        SettingsList.SelectionChanged += OnSettingsPart;

        // content
        ContentPane = Add(Main, new Grid());
        Grid.SetColumn(ContentPane, 2);

        ChatPage = Add(ContentPane, new DockPanel());
        AddButton(ChatPage, OnBack);
        About = Add(ChatPage, new ToggleButton());
        About.Checked += OnDetailsToggled;
        About.Unchecked += OnDetailsToggled;
        AddButton(ChatPage, OnVideoCall);
        AddButton(ChatPage, OnCall);
        PresenceLine = Add(ChatPage, new TextBlock());
        AddButton(ChatPage, OnAttach);
        SendButton = AddButton(ChatPage, OnSend);
        Draft = Add(ChatPage, new TextBox());
        Draft.PreviewKeyDown += OnDraftKey;
        Draft.TextChanged += OnDraftChanged;
        AddButton(ChatPage, OnSendNoFiles);
        AddButton(ChatPage, OnStopDoing);
        Scroller = Add(ChatPage, new ScrollViewer());
        Scroller.ScrollChanged += OnScrolled;
        Scroller.SizeChanged += OnConversationSized;
        Scroller.PreviewMouseWheel += OnConversationWheel;
        MessageList = new PlainItems();
        Scroller.Content = MessageList;
        SizePill = Add(ChatPage, new Border());
        StackPanel pill = new StackPanel();
        SizePill.Child = pill;
        SizePillText = Add(pill, new TextBlock());
        AddButton(pill, OnSizeReset);
        DockPanel files = Add(ChatPage, new DockPanel());
        files.DragEnter += OnFilesDragOver;
        files.DragOver += OnFilesDragOver;
        files.Drop += OnFilesDrop;
        AddButton(files, OnUp);
        FilesMore = AddButton(files, OnFilesMore);
        ListBox fileList = Add(files, new ListBox());
        fileList.MouseDoubleClick += OnFile;
        fileList.KeyDown += OnFileKey;

        // settings
        SettingsPage = Add(ContentPane, new ScrollViewer());
        StackPanel settings = new StackPanel();
        SettingsPage.Content = settings;
        AddButton(settings, OnBack);
        PartProfile = Add(settings, new StackPanel());
        AddButton(PartProfile, OnSaveMyName);
        Add(PartProfile, new TextBox()).KeyDown += OnMyNameKey;
        PartDevices = Add(settings, new StackPanel());
        AddDeviceButton = AddButton(PartDevices, OnAddDevice);
        DeviceCode = Add(PartDevices, new TextBox());
        DeviceAdmin = Add(PartDevices, new CheckBox());
        DeviceAt = new TextBox();
        DeviceAdvanced = Add(PartDevices, new Expander { Content = DeviceAt });
        PartConversations = Add(settings, new StackPanel());
        ChatSizeSlider = Add(PartConversations, new Slider());
        ChatSizeSlider.ValueChanged += OnChatSizeSlider;
        PartRecovery = Add(settings, new StackPanel());
        AddButton(PartRecovery, OnAskGuardians);
        AddButton(PartRecovery, OnChooseGuardians);
        PartStorage = Add(settings, new StackPanel());
        KeepFor = Add(PartStorage, new WrapPanel());
        KeepDays = Add(KeepFor, new TextBox());
        AddButton(KeepFor, OnKeepHistory);
        AddButton(KeepFor, OnKeepAllHistory);
        AddButton(PartStorage, OnEmptyAll);
        AddButton(PartStorage, OnEmptyYes);
        AddButton(PartStorage, OnEmptyCancel);
        PartHelping = Add(settings, new StackPanel());
        PartNetwork = Add(settings, new StackPanel());
        PartPrograms = Add(settings, new StackPanel());
        PartGeneral = Add(settings, new StackPanel());
        AtLogin = Add(PartGeneral, new Choice());
        InSendTo = Add(PartGeneral, new Choice());
        ThemeChoice = Add(PartGeneral, new ComboBox());
        ThemeChoice.SelectionChanged += OnTheme;
        PartAbout = Add(settings, new StackPanel());

        // invite and use
        StackPanel invitations = Add(ContentPane, new StackPanel());
        AddButton(invitations, OnBack);
        InvitePart = Add(invitations, new StackPanel());
        MeantFor = Add(InvitePart, new TextBox());
        InviteButton = AddButton(InvitePart, OnInvite);
        AddButton(InvitePart, OnCopy);
        AddButton(InvitePart, OnShowQr);
        ShowCode = Add(InvitePart, new ToggleButton());
        InvitationQr = Add(InvitePart, new Image());
        HostsOnly = Add(InvitePart, new CheckBox());
        Address = Add(InvitePart, new TextBox());
        UsePart = Add(invitations, new StackPanel());
        ConnectButton = AddButton(UsePart, OnAccept);
        AcceptCode = Add(UsePart, new TextBox());
        AcceptCode.KeyDown += OnAcceptKey;
        AcceptError = Add(UsePart, new TextBlock());

        // call
        CallPage = Add(ContentPane, new StackPanel());
        TheirVideoRoom = Add(CallPage, new Border());
        TheirVideoRoom.MouseLeftButtonUp += OnWholePicture;
        TheirVideoRoom.SizeChanged += OnVideoRoomSized;
        TheirVideoStage = new Grid();
        TheirVideoRoom.Child = TheirVideoStage;
        TheirVideoClip = Add(TheirVideoStage, new Grid());
        TheirAvatar = Add(TheirVideoClip, new Avatar());
        TheirCameraOff = Add(TheirVideoClip, new TextBlock());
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
        SharingShow = AddButton(sharing, OnShowVideo);
        CallAvatar = Add(CallPage, new Avatar());
        CallStandingLine = Add(CallPage, new TextBlock());
        RingLines = Add(CallPage, new StackPanel());
        AddButton(RingLines, OnAnswerSharing);
        AddButton(RingLines, OnAnswerNotSharing);
        CallBarGap = Add(CallPage, new Border());
        CallBar = Add(CallPage, new Border());
        CallButtons = new StackPanel();
        CallBar.Child = CallButtons;
        AddButton(CallButtons, OnAnswer);
        Mute = Add(CallButtons, new ToggleButton());
        Mute.Checked += OnMute;
        Mute.Unchecked += OnMute;
        CameraButton = Add(CallButtons, new ToggleButton());
        CameraButton.Checked += OnCamera;
        CameraButton.Unchecked += OnCamera;
        SpeakerButton = AddButton(CallButtons, OnSpeaker);
        VideoButton = AddButton(CallButtons, OnShowVideo);
        AddPeopleButton = AddButton(CallButtons, OnCallPeople);
        EndCallButton = AddButton(CallButtons, OnEndCall);
        CallTrouble = Add(CallPage, new TextBlock());

        OnCallStrip = Add(ContentPane, new Border());
        StackPanel onCall = new StackPanel();
        OnCallStrip.Child = onCall;
        OnCallText = Add(onCall, new TextBlock());
        AddButton(onCall, OnBackToCall);

        NoteShown = Add(ContentPane, new Border());
        StackPanel note = new StackPanel();
        NoteShown.Child = note;
        AddButton(note, OnNoteOpen);
        NoteText = Add(note, new TextBlock());

        // details
        DetailsPane = Add(Main, new Border());
        Grid.SetColumn(DetailsPane, 3);
        DetailsPane.KeyDown += OnDetailsKey;
        StackPanel details = new StackPanel();
        DetailsPane.Child = details;
        AddButton(details, OnCloseDetails);
        AddButton(details, OnCall);
        AddButton(details, OnVideoCall);
        AddButton(details, OnTheirFiles);
        ChatNotify = Add(details, new ComboBox());
        ChatNotify.SelectionChanged += OnChatNotify;
        AddButton(details, OnRename);
        Add(details, new TextBox()).KeyDown += OnNamingKey;
        AddButton(details, OnClearName);
        AddButton(details, OnSetPicture);
        AddButton(details, OnClearPicture);
        AddButton(details, OnHost);
        AddButton(details, OnIntroduce);
        StackPanel connection = new StackPanel();
        ConnectionPart = Add(details, new Expander { Content = connection });
        Direct = Add(connection, new RadioButton());
        Direct.Click += OnDirect;
        Add(connection, new RadioButton()).Click += OnHostsOnly;
        AddButton(details, OnAskRefuse);
        AddButton(details, OnRefuse);
        AddButton(details, OnCancelRefuse);
        AddButton(details, OnCloseDetails);
        AddButton(details, OnAddPeople);
        AddButton(details, OnKeepGroup);
        LeaveButton = AddButton(details, OnAskLeave);
        LeaveAsk = Add(details, new Border());
        StackPanel leave = new StackPanel();
        LeaveAsk.Child = leave;
        WhoLooksAfterText = Add(leave, new TextBlock());
        WhoLooksAfterWhy = Add(leave, new TextBlock());
        LeaveChoices = Add(leave, new StackPanel());
        ChoseAdmins = AddButton(LeaveChoices, OnChoseAdmins);
        AddButton(LeaveChoices, OnCancelLeave);
        LeaveWarning = Add(leave, new TextBlock());
        AddButton(leave, OnLeaveAnyway);
        AddButton(leave, OnCancelLeave);
        LeaveAskText = Add(leave, new TextBlock());
        AddButton(leave, OnLeaveGroup);
        AddButton(leave, OnCancelLeave);

        // starting
        AwayText = Add(Root, new TextBlock());
        StartFailed = Add(Root, new StackPanel());
        AddButton(StartFailed, OnStartCardinal);
        AddButton(StartFailed, OnAskStartAgain);
        AddButton(StartFailed, OnStartAgain);
        AddButton(StartFailed, OnCancelStartAgain);

        StackPanel first = Add(Root, new StackPanel());
        PersonName = Add(first, new TextBox());
        AddButton(first, OnFirstDevice);
        AddButton(first, OnJoin);
        AddButton(first, OnLost);
        AddButton(first, OnWritten);
        FirstWord = Add(first, new TextBox());
        SecondWord = Add(first, new TextBox());
        CheckError = Add(first, new TextBlock());
        AddButton(first, OnFinish);
        AddButton(first, OnShowCode);
        RecoverInvitation = Add(first, new TextBox());
        RecoverInvitation.KeyDown += OnRecoverInvitationKey;
        AddButton(first, OnRecoverStart);
        AddButton(first, OnGuardianHereFirst);
        AddButton(first, OnRecoverBack);
        LostWhen = Add(first, new ComboBox());
        AddButton(first, OnRecoverFinish);
        AddButton(first, OnAnotherGuardian);
        AnotherInvitation = Add(first, new TextBox());
        AddButton(first, OnGuardianHere);
        AddButton(first, OnNewWordsWritten);
        AddButton(first, OnPairedAgain);
    }

    /// <summary>
    /// Returns the element with its own type so the caller can store it in a typed field in one
    /// step.
    /// </summary>
    static T Add<T>(Panel into, T element) where T : UIElement
    {
        // Children keep call order, which sets DockPanel docking and Grid stacking, so later
        // children are drawn over earlier ones. WPF throws if the element already has a parent.
        into.Children.Add(element);
        return element;
    }

    static Button AddButton(Panel into, RoutedEventHandler click)
    {
        Button button = Add(into, new Button());
        // Several buttons share one handler, such as OnBack, OnCall and OnCancelLeave, so a
        // handler may run for more than one button.
        button.Click += click;
        return button;
    }
}
