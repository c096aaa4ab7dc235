/*
 * Holds the app model's bindable state. Each property raises PropertyChanged through Set only when
 * its value changes, and setters that feed a computed property raise that name as well. Do and the
 * clipboard methods catch ServiceError and IOException and put a message in Note instead. RunAsync
 * reads the service's news stream: it refreshes on each live item, and on Gone it calls AwayAsync,
 * which may start the program or show the Refused page. Refreshes are coalesced: one look runs at
 * a time, callers that arrive meanwhile share one further pass, and no caller waits longer than
 * service.Waits.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Cardinal.Core.Typed;
using static Cardinal.Core.Typed.Asks;
using static Cardinal.Core.Typed.Records;

namespace Cardinal.Core;

public sealed partial class AppModel : INotifyPropertyChanged
{
    public ObservableCollection<NewDevice> NewDevices { get; } = [];

    public string? SeenDevicesIn { get; init; }

    public string? HostCardsIn { get; init; }

    public event Action<string, string>? HostOffered;

    public string NotSaved
    {
        get => notSaved;
        private set => Set(ref notSaved, value);
    }
    public ObservableCollection<Member> Members { get; } = [];
    public ObservableCollection<Message> Messages { get; } = [];
    public ObservableCollection<FileEntry> Files { get; } = [];
    public ObservableCollection<Device> Devices { get; } = [];
    public ObservableCollection<MyRecovery> MyRecoveries { get; } = [];
    public ObservableCollection<OwnChange> OwnChanges { get; } = [];
    public ObservableCollection<GuardRequest> GuardRequests { get; } = [];

    public ObservableCollection<string> AcceptedGuarding { get; } = [];

    public ObservableCollection<string> NoLongerGuarding { get; } = [];

    public ObservableCollection<Guarded> Guarding { get; } = [];
    public ObservableCollection<RecoveryStep> RecoverySteps { get; } = [];
    public ObservableCollection<KeptChange> KeptChanges { get; } = [];
    public ObservableCollection<SpaceUsage> SpaceUsages { get; } = [];
    public ObservableCollection<SpaceUsage> ChatUsages { get; } = [];
    public ObservableCollection<SpaceUsage> OtherUsages { get; } = [];
    public string? KeepsHistory
    {
        get => keepsHistory;
        private set => Set(ref keepsHistory, value);
    }

    public string? HistorySaid
    {
        get => historySaid;
        private set => Set(ref historySaid, value);
    }

    public bool CountsHistory
    {
        get => countsHistory;
        private set => Set(ref countsHistory, value);
    }

    public ObservableCollection<string> NewWords { get; } = [];
    public ObservableCollection<PairAgain> PairList { get; } = [];
    public ObservableCollection<string> SetAside { get; } = [];

    public ObservableCollection<string> RecoveryWords { get; } = [];
    /// <summary>
    /// AskingNetwork is computed from Page, so its change is raised on every assignment, even when
    /// Set found Page unchanged.
    /// </summary>
    public Page Page { get => page; private set { Set(ref page, value); PropertyChanged?.Invoke(this, new(nameof(AskingNetwork))); } }
    /// <summary>
    /// Identity is compared by Key and Id, not by reference. Presence is rewritten when the
    /// conversation changes or when the new value is not a disconnected person. Re-setting the same
    /// disconnected person keeps whatever Presence already says, and a null value gives "". The
    /// buttons and ShowsHosts depend on Current, so they are raised here, and the group state is
    /// redrawn.
    /// </summary>
    public Talk? Current { get => current; private set { bool changed = value?.Key != current?.Key || value?.Id != current?.Id; Set(ref current, value); if (changed || value is not Person { Connected: false }) Presence = value?.Header ?? ""; PropertyChanged?.Invoke(this, new(nameof(CallButton))); PropertyChanged?.Invoke(this, new(nameof(SideButton))); PropertyChanged?.Invoke(this, new(nameof(ShowsHosts))); DrawGroupState(); DrawHosting(); } }

    public ObservableCollection<GroupNote> GroupNotes { get; } = [];

    /// <summary>May a message be sent here.</summary>
    public bool CanWrite { get => canWrite; private set => Set(ref canWrite, value); }

    /// <summary>What the cannot-type line says: empty while it may.</summary>
    public string ReaderLine { get => readerLine; private set => Set(ref readerLine, value); }

    /// <summary>
    /// True with no conversation or with a person; only a group that is not open gives false.
    /// </summary>
    public bool CurrentOpen => Current is not Group group || group.Open;

    /// <summary>May people be added: only an open group's admin.</summary>
    public bool CanAddPeople => Current is Group { Admin: true, Open: true };

    public string TakenOutLine { get => takenOutLine; private set => Set(ref takenOutLine, value); }

    /// <summary>
    /// Works out the user's role in the current group. A group's own non-empty Role counts only
    /// while the group is open. Otherwise myRole.Name counts when its Id matches the group.
    /// Example: an open group with Role "reader" gives reading true, CanWrite false and a reader
    /// line; a closed group with that Role gives role "" but CanWrite is still false, because
    /// CurrentOpen is false.
    /// </summary>
    private void DrawGroupState()
    {
        var role = Current is Group group && group.Role is { Length: > 0 }
            ? group.Open ? group.Role : ""
            : Current is Group { Id: var id } && myRole.Id == id ? myRole.Name : "";
        // Notes are replaced in place for any group and cleared for a person or for no
        // conversation.
        if (Current is Group same) Replace(GroupNotes, Succession.Notes(same, role)); else GroupNotes.Clear();
        bool reading = Current is Group { Open: true } && role == "reader";
        CanWrite = CurrentOpen && !reading;
        // Current is a group whenever reading is true, so Name is read from an existing
        // conversation.
        ReaderLine = reading ? Succession.ReaderLine(Current.Name) : "";
        Redraw(nameof(CurrentOpen));
        Redraw(nameof(CanAddPeople));
        Redraw(nameof(CanKeep));
    }

    /// <summary>
    /// ShowsHosts reads HaveAlwaysOn, so it is raised alongside.
    /// </summary>
    public bool HaveAlwaysOn { get => haveAlwaysOn; private set { Set(ref haveAlwaysOn, value); PropertyChanged?.Invoke(this, new(nameof(ShowsHosts))); } }
    public bool ShowsHosts => Current is Person person && person.ShowsHosts(HaveAlwaysOn);

    /// <summary>
    /// AskingNetwork reads Network.Ask, so it is raised with every assignment.
    /// </summary>
    public Network Network { get => network; private set { Set(ref network, value); PropertyChanged?.Invoke(this, new(nameof(AskingNetwork))); } }

    /// <summary>Whether to ask the network question on this screen: while it is asked, when the settings page is not open.</summary>
    public bool AskingNetwork => Network.Ask && Page != Page.Settings;

    public Routers Routers { get => routers; private set => Set(ref routers, value); }
    /// <summary>
    /// ReadMarkersSaid is computed from the same field, so it is raised with every assignment; null
    /// means no choice has been made yet.
    /// </summary>
    public bool? ReadMarkersOn { get => readMarkers; private set { Set(ref readMarkers, value); PropertyChanged?.Invoke(this, new(nameof(ReadMarkersSaid))); } }

    /// <summary>Whether <see cref="ReadMarkersOn" /> has a value.</summary>
    public bool ReadMarkersSaid => readMarkers != null;

    public string? Met { get => met; private set => Set(ref met, value); }

    /// <summary>The chat page's call button's words for the open conversation.</summary>
    public string CallButton => Words.CallButton(Current is Group);

    /// <summary>
    /// A fixed label; it is still raised whenever Current changes.
    /// </summary>
    public string SideButton => "Details";

    public string? Sync { get => sync; private set => Set(ref sync, value); }

    public string? Away { get => away; private set => Set(ref away, value); }

    public string RefusedSays { get => refusedSays; private set => Set(ref refusedSays, value); }
    /// <summary>
    /// Empty means no start-again question is pending; StartAgainAsync does nothing until
    /// AskToStartAgain has filled it.
    /// </summary>
    public string StartAgainAsks { get => startAgainAsks; private set => Set(ref startAgainAsks, value); }
    /// <summary>May Start again be offered at all.</summary>
    public bool CanStartAgain => program != null && refused is { Earlier: true };

    public string? LeftTheGroup { get => leftTheGroup; private set => Set(ref leftTheGroup, value); }

    public string? NoRouteLine { get => noRouteLine; private set => Set(ref noRouteLine, value); }
    public LeaveAsk? LeavingAsk { get => leaving; private set => Set(ref leaving, value); }
    public LeaveStep LeaveStep { get => leaveStep; private set => Set(ref leaveStep, value); }

    public ObservableCollection<Rejoin> Rejoins { get; } = [];

    /// <summary>
    /// Every new note first names nobody; Tell sets NoteOpens only after the words, so its person
    /// survives this reset.
    /// </summary>
    public string? Note { get => note; private set { NoteOpens = Id.None; Set(ref note, value); } }

    /// <summary>The person the note is about: <see cref="Id.None"/> when it names nobody.</summary>
    public Id NoteOpens
    {
        get => noteOpens;
        private set
        {
            // The early return keeps NoteCanOpen from being raised when the person has not
            // changed.
            if (noteOpens == value) return;
            Set(ref noteOpens, value);
            PropertyChanged?.Invoke(this, new(nameof(NoteCanOpen)));
        }
    }

    /// <summary>May the note be pressed: it names a person to go to.</summary>
    public bool NoteCanOpen => !NoteOpens.IsNone;
    /// <summary>The person kept among the talks with this id.</summary>
    public Person? PersonOf(Id who) => who.IsNone ? null : Talks.OfType<Person>().FirstOrDefault(p => p.Id == who);

    /// <summary>Says news in the note, and whom it is about.</summary>
    public void Tell(News news)
    {
        // News without words is ignored entirely, leaving both the note and its person as they
        // were.
        string? said = news.Said;
        if (said == null) return;
        // SayAgain makes the same words raise a change again, so repeated news is still shown.
        SayAgain(said);
        // Only Reached and NewContact news name a person; every other kind leaves NoteOpens at
        // Id.None.
        NoteOpens = news is News.Reached { Who: var who } ? who
            : news is News.NewContact { Who: var met } ? met
            : Id.None;
    }

    public void Say(string words) => Note = words;
    /// <summary>Says again what was just said, even when it is the same words.</summary>
    private void SayAgain(string words)
    {
        // Going through "" first makes Set see a change even when the words equal the current
        // note, so listeners hear it twice, and the empty step also resets NoteOpens.
        Note = "";
        Note = words;
    }

    public string? Copies { get => copies; private set => Set(ref copies, value); }
    public string Path { get => path; private set => Set(ref path, value); }
    public Place Place
    {
        get => place;
        private set
        {
            // The heading is worked out from Path as it stands now, so Path must be set before
            // Place for the title and note to match it. They are recomputed on every assignment,
            // even when Place is unchanged.
            Set(ref place, value);
            var (title, note) = value.Heading(Path);
            FilesTitle = title;
            FilesNote = note;
        }
    }

    public string FilesTitle { get => filesTitle; private set => Set(ref filesTitle, value); }

    public string FilesNote { get => filesNote; private set => Set(ref filesNote, value); }

    /// <summary>
    /// Builds a path under a Cardinal folder in the user's temp directory, for example the temp
    /// directory followed by Cardinal and then what.
    /// </summary>
    private static string Kept(string what) => System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Cardinal", what);

    public string? Invitation { get => invitation; private set => Set(ref invitation, value); }

    public Qr? InvitationQr { get => invitationQr; private set => Set(ref invitationQr, value); }

    /// <summary>
    /// QrButton is computed from showingQr, so it is raised alongside.
    /// </summary>
    public bool ShowingQr { get => showingQr; private set { Set(ref showingQr, value); PropertyChanged?.Invoke(this, new(nameof(QrButton))); } }

    public string QrButton => Words.QrButton(showingQr);

    public string? RefuseAsks { get => refuseAsks; private set => Set(ref refuseAsks, value); }

    public string? AttachedLine { get => attachedLine; private set => Set(ref attachedLine, value); }

    public string? Doing { get => doing; private set => Set(ref doing, value); }

    /// <summary>
    /// Read-only and raises no change from here; whatever updates editing must redraw it.
    /// </summary>
    public Message? Editing => editing;

    /// <summary>
    /// Unlike most properties here, the setter is public, and it still raises a change through Set.
    /// </summary>
    public string? Naming { get => naming; set => Set(ref naming, value); }

    public string? MyName { get => myName; set => Set(ref myName, value); }

    /// <summary>What this computer calls itself in a new pairing.</summary>
    public string DeviceName { get => deviceName; set => Set(ref deviceName, value); }

    public string PairingAt { get => pairingAt; private set => Set(ref pairingAt, value); }

    public string PairingCode { get => pairingCode; private set => Set(ref pairingCode, value); }

    public string PairingPower { get => pairingPower; private set => Set(ref pairingPower, value); }

    public bool BluetoothTooOld { get => bluetoothTooOld; private set => Set(ref bluetoothTooOld, value); }

    public SetupStep Step { get => step; private set => Set(ref step, value); }

    /// <summary>
    /// The stored positions count from zero. wordsAsked {2,7} shows "Word number 3" and "Word number 8";
    /// any other length shows "".
    /// </summary>
    public string FirstAsked => wordsAsked.Length == 2 ? $"Word number {wordsAsked[0] + 1}" : "";
    public string SecondAsked => wordsAsked.Length == 2 ? $"Word number {wordsAsked[1] + 1}" : "";

    public string CallName { get => callName; private set => Set(ref callName, value); }

    public string CallStanding { get => callStanding; private set => Set(ref callStanding, value); }
    /// <summary>
    /// Changing the call state also asks for ShowsAnswer to be redrawn.
    /// </summary>
    public string CallState { get => callState; private set { Set(ref callState, value); Redraw(nameof(ShowsAnswer)); } }
    public string CallCount { get => callCount; private set => Set(ref callCount, value); }

    /// <summary>The open call's conversation is a group: which leave button the call page offers.</summary>
    public bool CallInGroup { get => callInGroup; private set { Set(ref callInGroup, value); PropertyChanged?.Invoke(this, new(nameof(EndButton))); } }

    /// <summary>The call page's leave button's words, by whether the conversation is a group.</summary>
    public string EndButton => Words.EndButton(CallInGroup);

    /// <summary>
    /// A plain auto-property: assigning it raises no PropertyChanged.
    /// </summary>
    public bool VideoHere { get; set; }

    public bool CallHasVideo { get => callHasVideo; private set => Set(ref callHasVideo, value); }

    public bool CallTheyTakeVideo { get => callTheyTakeVideo; private set => Set(ref callTheyTakeVideo, value); }

    /// <summary>
    /// Raises no change notice; a new value is seen only when a listener reads it again.
    /// </summary>
    public bool? CallTheirCamera { get; private set; }

    /// <summary>
    /// Starts as an empty map and is replaced whole rather than edited, without a change notice.
    /// </summary>
    public IReadOnlyDictionary<Id, CallVoice> CallVoices { get; private set; } = new Dictionary<Id, CallVoice>();

    /// <summary>
    /// Starts true until a value is set.
    /// </summary>
    public bool Metered { get; private set; } = true;

    /// <summary>
    /// The setter bypasses Set, so assigning Looking raises no PropertyChanged.
    /// </summary>
    public bool Looking
    {
        get => looking;

        set => looking = value;
    }

    public string Identity { get; private set; } = "";
    public CallReply? LastCall { get; private set; }
    public string? LastCallName { get; private set; }
    public ClipReply? LastClip { get; private set; }

    /// <summary>
    /// Returns the clip text, or null after writing the failure to Note. An IOException is read as
    /// the service not running, and any other exception propagates. Unlike Do, it neither refreshes
    /// nor starts hearing late answers.
    /// </summary>
    public async Task<string?> ClipAsync()
    {
        try
        {
            return (await service.AskAsync(new Clip())).Text;
        }
        catch (ServiceError error)
        {
            Note = error.Message;
        }
        catch (IOException)
        {
            Note = "Cardinal is not running";
        }
        return null;
    }

    public async Task CopyToDevicesAsync(string text)
    {
        try
        {
            // The device count picks the words: 0 says none is online, 1 says your other device,
            // and 3 gives "Copied to your 3 other devices."
            long count = (await service.AskAsync(Asked.ClipCopy(text))).Devices;
            Note = count switch
            {
                0 => "None of your other devices is online.",
                1 => "Copied to your other device.",
                _ => "Copied to your " + count + " other devices.",
            };
        }
        catch (ServiceError error)
        {
            Note = error.Message;
        }
        catch (IOException)
        {
            Note = "Cardinal is not running";
        }
    }

    public event Action? Refreshed;

    /// <summary>The person's talk or the group that is told about.</summary>
    public Talk? TalkOf(string telling) => Talks.FirstOrDefault(t => Telling.IdOf(t) == telling)
        ?? Groups.FirstOrDefault(t => Telling.IdOf(t) == telling);

    /// <summary>Marks one conversation read.</summary>
    public async Task MarkReadAsync(Talk talk)
    {
        // Do's result is ignored, so a refresh follows even on failure. Do has already run one
        // refresh in that case.
        await Do(() => service.AskAsync(MarkRead(talk)));
        await RefreshAsync();
    }

    /// <summary>
    /// Returns whether the value changed. CallerMemberName supplies the calling property's name, so
    /// a setter raises its own name. Equality uses the type's default comparer, so two equal values
    /// raise nothing.
    /// </summary>
    private bool Set<T>(ref T field, T value, [CallerMemberName] string? name = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        PropertyChanged?.Invoke(this, new(name));
        return true;
    }

    /// <summary>Keeps the list the controls showed, moving its entries to where the new list has them.</summary>
    private static void Replace<T>(ObservableCollection<T> list, IReadOnlyList<T> items)
    {
        // Locking on the list itself makes two Replace calls on the same collection run one after
        // the other.
        lock (list) ReplaceInPlace(list, items);
    }

    /// <summary>
    /// Walks the target positions in order. An entry already in place is kept; otherwise the wanted
    /// item is searched for further down and moved up, or inserted when absent, and extra entries
    /// are trimmed from the end. Example: [A,B,C] to [B,C] moves B to 0, giving [B,A,C], then moves
    /// C to 1, giving [B,C,A], and finally trims A. The search starts after i, so entries already
    /// placed are never taken again, even when duplicates exist.
    /// </summary>
    private static void ReplaceInPlace<T>(ObservableCollection<T> list, IReadOnlyList<T> items)
    {
        // Nothing to do when nothing changed.
        if (list.SequenceEqual(items)) return;
        var comparer = EqualityComparer<T>.Default;
        for (int i = 0; i < items.Count; i++)
        {
            if (i < list.Count && comparer.Equals(list[i], items[i])) continue;
            int from = -1;
            for (int j = i + 1; j < list.Count; j++)
            {
                if (comparer.Equals(list[j], items[i])) { from = j; break; }
            }
            if (from >= 0) list.Move(from, i);
            else list.Insert(i, items[i]);
        }
        while (list.Count > items.Count) list.RemoveAt(list.Count - 1);
    }

    /// <summary>
    /// Supplies whether the computer is plugged in; a missing callback or a null answer means
    /// nothing is told.
    /// </summary>
    public Func<bool?>? PluggedIn { get; set; }

    public async Task TellConditionsAsync()
    {
        // A null PluggedIn or a null result returns before anything is asked. Service and IO
        // errors are then swallowed, since telling conditions is best effort.
        if (PluggedIn?.Invoke() is not bool plugged) return;
        try
        {
            await service.AskAsync(Asked.Conditions(plugged));
        }
        catch (ServiceError)
        {
        }
        catch (IOException)
        {
        }
    }

    public async Task RunAsync(CancellationToken ct)
    {
        // Starts false, so the first live news also counts as a return from absence.
        bool wasAlive = false;
        await foreach (var news in service.NewsAsync(ct))
        {
            bool alive = news is not News.Gone;
            // Conditions are told only on the step from gone to alive. The sequence Gone, X, Y
            // tells them once, at X.
            if (alive && !wasAlive) await TellConditionsAsync();
            wasAlive = alive;
            if (alive) await RefreshAsync();
            else await AwayAsync();
        }
    }

    /// <summary>
    /// ChannelTaken still counts as an answer. The listed transport, timeout and service errors
    /// give false, and any other exception propagates.
    /// </summary>
    public async Task<bool> AnswersAsync()
    {
        HearLate();
        try
        {
            await service.AskAsync(new Hello());
            return true;
        }
        catch (ChannelTaken)
        {
            return true;
        }
        catch (Exception error) when (error is IOException or SocketException or TimeoutException or ServiceError)
        {
            return false;
        }
    }

    public async Task AwayAsync()
    {
        // Sync is cleared on every loss, even when the Refused page is kept.
        Sync = "";
        if (Page == Page.Refused) return;
        // The program is checked only when no channel is taken, the program exists but is not
        // running, and AskAgainAfter has passed since the last check.
        if (service.Taken == null && program is { Exists: true, Running: false } && DateTime.UtcNow - askedProgram > AskAgainAfter)
        {
            // The stamp is taken before the await, so a second loss during StoreAsync finds a
            // recent check and does not ask again.
            askedProgram = DateTime.UtcNow;
            var store = await program.StoreAsync();
            if (store.Refused)
            {
                refused = store;
                RefusedSays = Words.Refused(store);
                StartAgainAsks = "";
                // CanStartAgain reads the refused field rather than a property with Set, so its
                // change is raised by hand.
                PropertyChanged?.Invoke(this, new(nameof(CanStartAgain)));
                Page = Page.Refused;
                return;
            }
            program.Start();
        }
        Gone();
    }

    /// <summary>
    /// Two values act as markers: default means never stamped, and DateTime.MaxValue is set by
    /// DrawLate. Gone restamps on either.
    /// </summary>
    public DateTime AwaySince { get; private set; }

    /// <summary>
    /// Offered only when the program exists, no channel is taken and no answer is late; DrawLate
    /// raises it when Late changes.
    /// </summary>
    public bool CanStart => program is { Exists: true } && service.Taken == null && service.Late == 0;

    public async Task StartNowAsync()
    {
        // Sets the last check back as far as it goes, so AwayAsync treats it as old rather than
        // recent.
        askedProgram = DateTime.MinValue;
        AwaySince = DateTime.UtcNow;
        await AwayAsync();
    }

    private void Gone()
    {
        // AwaySince is stamped only on entering Away, so time is counted from the first loss
        // rather than from each retry; the model starts on Away, so its first loss is stamped too,
        // as is a loss after a slow answer.
        if (Page != Page.Away || AwaySince == default || AwaySince == DateTime.MaxValue) AwaySince = DateTime.UtcNow;
        // The Refused page is never replaced by Away here. The Away line shows who has taken the
        // channel, or the starting text when nobody has.
        if (Page != Page.Refused)
        {
            Away = service.Taken ?? "Starting Cardinal…";
            Page = Page.Away;
        }
    }

    /// <summary>
    /// Only fills in the question; StartAgainAsync then needs that text to be non-empty, and
    /// CancelStartAgain clears it so that nothing happens.
    /// </summary>
    public void AskToStartAgain()
    {
        if (CanStartAgain) StartAgainAsks = Words.StartAgainAsks(refused);
    }

    public void CancelStartAgain() => StartAgainAsks = "";

    public async Task StartAgainAsync()
    {
        // The question is cleared before the await, so a second press while ClearAsync runs
        // returns here.
        if (program == null || !CanStartAgain || StartAgainAsks.Length == 0) return;
        StartAgainAsks = "";
        // ClearAsync gives error text or null. On an error, refused stays as it is and the Refused
        // page remains.
        string? error = await program.ClearAsync();
        if (error != null)
        {
            // An error that says the program is already running is shown as a fixed sentence, and
            // any other error is shown as it came.
            Note = Words.SaysAlreadyRunning(error) ? "Cardinal is already running." : error;
            return;
        }
        // On success the refusal is forgotten, setup restarts from its first step and the Away
        // page waits for the started program.
        refused = null;
        PropertyChanged?.Invoke(this, new(nameof(CanStartAgain)));
        RefusedSays = "";
        Note = "";
        Step = SetupStep.Start;
        Away = "Starting Cardinal…";
        Page = Page.Away;
        program.Start();
    }

    public bool CallAside { get => callAside; private set => Set(ref callAside, value); }

    /// <summary>
    /// Does nothing without a call, that is, when CallState is empty.
    /// </summary>
    public void BackToCall()
    {
        if (CallState.Length > 0)
        {
            CallAside = false;
            Page = Page.Call;
        }
    }

    public void Show(Page next, Talk? talk = null)
    {
        // Leaving a live call for another page marks the call as set aside; BackToCall undoes
        // that.
        if (CallState == "live" && next != Page.Call) CallAside = true;
        // A look already past service.Waits is cancelled, while a look still within it is left to
        // finish.
        LeaveLook();
        shownPage = next;
        notFetched.Clear();
        // Setting Current redraws group state and the buttons before the per-page lines below are
        // cleared.
        Current = talk;
        FillNaming();
        Messages.Clear();
        Members.Clear();
        LeftTheGroup = "";
        NoRouteLine = "";
        StopLeaving();
        Met = "";
        RecoveredLine = "";
        UnreadableLine = "";
        RefuseAsks = "";
        StopDoing();
        SendNoFiles();
        // Only the Files page starts again from an empty path; other pages keep Path.
        if (next == Page.Files) Path = "";
        Page = next;
        // The refresh is started without waiting, so Show returns before the new page is filled.
        _ = RefreshAsync();
    }

    /// <summary>
    /// Returns true when the work succeeds. On ServiceError or IOException it writes a note,
    /// refreshes and returns false; any other exception propagates without a refresh.
    /// </summary>
    private async Task<bool> Do(Func<Task> work)
    {
        HearLate();
        try
        {
            await work();
            return true;
        }
        catch (ServiceError error)
        {
            Note = error.Message;
        }
        catch (IOException)
        {
            Note = "Cardinal is not running";
        }
        await RefreshAsync();
        return false;
    }

    /// <summary>
    /// True while a look has run at least service.Waits; both RefreshAsync and LeaveLook read it
    /// under the looks lock.
    /// </summary>
    private bool LookIsLate => isLooking && lookFor.Elapsed >= service.Waits;

    /// <summary>
    /// One look runs at a time. A call made while one runs asks for a single further pass, shared
    /// by every caller until that pass starts. If the running look has passed service.Waits, the call
    /// returns at once and does not wait behind it.
    /// </summary>
    public Task RefreshAsync()
    {
        HearLate();
        lock (looks)
        {
            if (isLooking)
            {
                // Every caller arriving during the same running look gets the same pending pass.
                // Example: while look A runs, B and C both wait on one TaskCompletionSource that
                // completes after a single further look.
                lookAgain ??= new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
                // A look already past Waits makes callers return at once instead of queuing behind
                // it, although the further pass is still recorded.
                return LookIsLate ? Task.CompletedTask : UnlessLateAsync(lookAgain.Task);
            }
            isLooking = true;
            // Each look gets a fresh token and stopwatch, so cancelling or timing one never
            // touches another.
            look = new CancellationTokenSource();
            lookFor = Stopwatch.StartNew();
        }
        return UnlessLateAsync(LookInTurnAsync());
    }

    /// <summary>
    /// Waits at most service.Waits for the look. On timeout the caller goes on while the look keeps
    /// running.
    /// </summary>
    private async Task UnlessLateAsync(Task looked)
    {
        using var done = new CancellationTokenSource();
        // The delay's token is cancelled once the look wins, so the timer does not outlive it.
        if (await Task.WhenAny(looked, Task.Delay(service.Waits, done.Token)) == looked)
        {
            await done.CancelAsync();
            // Awaiting the finished look again rethrows its exception to the caller.
            await looked;
            return;
        }
        // Reading Exception observes a fault from the abandoned look, so it is not reported as
        // unobserved later.
        _ = looked.ContinueWith(t => t.Exception, TaskScheduler.Default);
    }

    private void LeaveLook()
    {
        lock (looks)
        {
            // Only a late look is cancelled. Its cancellation is then swallowed in
            // LookInTurnAsync, which still runs any pending pass.
            if (LookIsLate) look.Cancel();
        }
    }

    /// <summary>
    /// Every ask made through this carries the running look's token, so LeaveLook can cancel them.
    /// </summary>
    private Task<R> LookAskAsync<R>(Args<R> args) where R : WireRecord => service.AskAsync(args, look.Token);

    private async Task LookInTurnAsync()
    {
        try
        {
            await LookAsync();
        }
        catch (OperationCanceledException) when (look.IsCancellationRequested)
        {
        }
        finally
        {
            TaskCompletionSource? again;
            lock (looks)
            {
                again = lookAgain;
                lookAgain = null;
                // isLooking stays true while a further pass is pending, so a caller arriving in
                // the gap joins a new pending pass instead of starting a second look alongside it.
                isLooking = again != null;
                look = new CancellationTokenSource();
                lookFor = Stopwatch.StartNew();
            }
            // The further pass runs without being awaited here; LookForAsync hands its outcome to
            // the callers waiting on the shared source.
            if (again != null) _ = LookForAsync(again);
        }
    }

    private async Task LookForAsync(TaskCompletionSource waiting)
    {
        try
        {
            // A failed pass reaches its waiters through SetException rather than being thrown
            // here.
            await LookInTurnAsync();
            waiting.SetResult();
        }
        catch (Exception error)
        {
            waiting.SetException(error);
        }
    }

    public string StillWaiting { get => stillWaiting; private set => Set(ref stillWaiting, value); }

    /// <summary>
    /// Subscribes DrawLate to service.LateChanged once, on the first refresh, Do or AnswersAsync
    /// call.
    /// </summary>
    private void HearLate()
    {
        if (hearsLate) return;
        hearsLate = true;
        service.LateChanged += DrawLate;
    }

    private void DrawLate()
    {
        // Any late answer shows the waiting line, and it clears when none is left.
        StillWaiting = service.Late > 0 ? "Cardinal has not answered yet. It may still be doing this." : "";
        if (Page == Page.Away && service.Taken == null && StillWaiting.Length > 0)
        {
            // While nobody holds the channel, the Away page shows this waiting line. AwaySince is
            // set to the MaxValue marker so that the next loss restamps it.
            Away = StillWaiting;
            AwaySince = DateTime.MaxValue;
        }
        // CanStart depends on service.Late, which has just changed.
        PropertyChanged?.Invoke(this, new(nameof(CanStart)));
    }

    /// <summary>
    /// Joins the shown page, the conversation's key and id, and the files path with bars. With no
    /// conversation and an empty path it ends in "|:|".
    /// </summary>
    public string Where => $"{shownPage}|{Current?.Key}:{Current?.Id}|{Path}";
}
