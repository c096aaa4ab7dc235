using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cardinal.Core.Typed;
using static Cardinal.Core.Typed.Asks;
using static Cardinal.Core.Typed.Records;

namespace Cardinal.Core;

/// <summary>The app's model: the people, groups, talks and calls a view reads,
/// filled from the running service.</summary>
public sealed partial class AppModel : INotifyPropertyChanged
{
    ServiceLink service;
    ServiceProgram? program;

    public AppModel(ServiceLink service, ServiceProgram program = null)
    {
        this.service = service;
        this.program = program;
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    public event Action<string>? Opening;
    public event Action<bool>? CallLive;

    // ───────── calls ─────────

    public int Api
    {
        get => api;
        private set
        {
            // The equality check skips redundant redraws. CallGroupsHere and SimplifiedHere are
            // computed from Api, so they must be redrawn whenever Api changes, or the view keeps
            // showing their old values.
            if (api == value) return;
            api = value;
            Redraw(nameof(Api));
            Redraw(nameof(CallGroupsHere));
            Redraw(nameof(SimplifiedHere));
        }
    }
    int api;

    /// <summary>Group calls are drawn from Api 3 on.</summary>
    public bool CallGroupsHere => Api >= CallGroups.Api;

    /// <summary>Every call the service says is open or ringing, one
    /// <see cref="CallRow"/> apiece.</summary>
    public ObservableCollection<CallRow> Calls { get; } = new();

    readonly Dictionary<Id, List<Member>> callMembers = new();
    (Id Group, List<Member> Members)? callGroup;

    public string RingWith { get => ringWith; private set => Set(ref ringWith, value); }
    string ringWith = "";

    public string RingLookedAfter { get => ringLookedAfter; private set => Set(ref ringLookedAfter, value); }
    string ringLookedAfter = "";

    public string RingJoins { get => ringJoins; private set => Set(ref ringJoins, value); }
    string ringJoins = "";

    public string RingAsk { get => ringAsk; private set => Set(ref ringAsk, value); }
    string ringAsk = "";

    /// <summary>
    /// ShowsAnswer reads RingAsks, so a change here has to redraw it too.
    /// </summary>
    public bool RingAsks { get => ringAsks; private set { Set(ref ringAsks, value); Redraw(nameof(ShowsAnswer)); } }
    bool ringAsks;

    public bool CallJoins { get; private set; }

    /// <summary>A ringing call the person answers by joining or declining.</summary>
    public bool ShowsAnswer => CallState == "ringing" && !RingAsks;

    /// <summary>Whether the add-people button shows on a live call.</summary>
    public bool AddPeopleShown { get => addShown; private set => Set(ref addShown, value); }
    bool addShown;

    public bool AddPeopleEnabled { get => addEnabled; private set => Set(ref addEnabled, value); }
    bool addEnabled;

    /// <summary>Why AddPeopleEnabled is false — who can.
    /// <c>""</c> when nobody is shown this, or the person may.</summary>
    public string AddWhy { get => addWhy; private set => Set(ref addWhy, value); }
    string addWhy = "";

    /// <summary>Who is in the live group call, each a row a key can reach.</summary>
    public ObservableCollection<CallPerson> CallPeople { get; } = new();

    public Id? CallGroupId { get; private set; }

    /// <summary>The other person of a pair's call; null when the call is a group's.</summary>
    public Id? CallWith { get; private set; }

    string callShown = "";

    /// <summary>Who is in a group's call.</summary>
    async Task<List<Member>?> MembersOfAsync(Id group)
    {
        // A failed ask yields null rather than throwing, so callers can fall back to an empty
        // member list.
        try
        {
            var r = await LookAskAsync<GroupMembersReply>(Asked.GroupMembers(group));
            return [.. r.Members.Select(Member.From)];
        }
        catch (ServiceError) { return null; }
    }

    /// <summary>
    /// The call rows: one for each call group, named by the others in it, and one for each call
    /// group offered, the latest call first. The members asked for are kept for the call code, and
    /// each call group keeps the name the service holds it under as Stored.
    /// </summary>
    async Task<List<CallRow>> NameCallGroupsAsync(List<Group> groups, IReadOnlyList<Offer> offered)
    {
        var now = DateTime.Now;
        var rows = new List<CallRow>();
        for (var i = 0; i < groups.Count; i++)
        {
            if (!groups[i].ForCall) continue;
            var g = groups[i] with { Stored = groups[i].Name };
            if (await MembersOfAsync(g.Id) is { } members)
            {
                callMembers[g.Id] = members;
                if (CallGroups.OthersIn(members) is { Count: > 0 } others) g = g with { Name = CallGroups.Name(others) };
            }
            groups[i] = g;
            rows.Add(CallGroups.RowOf(g, now));
        }
        rows.AddRange(offered.Where(o => o.ForCall == true).Select(o => CallGroups.RowOf(o, o.Name)));
        return CallGroups.Listed(rows);
    }

    /// <summary>
    /// Clears every piece of call-derived state together, so no ring line, add button or call
    /// person outlives the call it came from.
    /// </summary>
    void NoGroupCall()
    {
        callGroup = null;
        CallGroupId = null;
        CallWith = null;
        CallJoins = false;
        RingWith = RingLookedAfter = RingJoins = RingAsk = "";
        RingAsks = false;
        AddPeopleShown = false;
        AddPeopleEnabled = false;
        AddWhy = "";
        CallPeople.Clear();
    }

    /// <summary>The line on a call's page: a ringing group call says who is
    /// calling; everything else is what the call is named.</summary>
    static string CallHeading(Records.Call call, string state, string shown)
        => state == "ringing" && call.Group is not null
            ? CallGroups.Caller(call) ?? shown : shown;

    async Task<string> DrawGroupCallAsync(Records.Call call, string state)
    {
        var group = Id.Of(call.Group);
        CallGroupId = group;
        // Only a pair's call has a CallWith, taken from call.Who. For a group's call it is null,
        // and the callers rely on that to tell the two apart.
        CallWith = group is null ? new Id(call.Who) : null;
        var members = new List<Member>();
        var shown = call.Name;
        if (group is { } g)
        {
            // The group's own name when one is filed.
            if (Groups.FirstOrDefault(r => r.Id == g) is { } mine) shown = mine.Name;
            // Known members come first from callMembers. Next, a live call on the same group
            // reuses the members it already had, which saves an ask. Only then is the service
            // asked, and a failed ask gives an empty list.
            if (!callMembers.TryGetValue(g, out members))
            {
                members = callGroup is { } previous && previous.Group == g
                          && state == "live"
                    ? previous.Members
                    : await MembersOfAsync(g) ?? [];
            }
            // Kept so AddableToCall can leave out the people already in this call.
            callGroup = (g, members);
            callShown = shown;
        }
        else callGroup = null;
        // Ring lines are filled only for a ringing group call. In every other state they are reset
        // to empty strings.
        var ringing = group is not null && state == "ringing";
        var ring = ringing ? CallGroups.RingOf(call, members) : null;
        RingWith = ring?.With ?? "";
        RingLookedAfter = ring?.Admins ?? "";
        RingJoins = ring?.Joins ?? "";
        RingAsk = ring?.Ask ?? "";
        CallJoins = ringing && call.Joins == true;
        RingAsks = ringing && CallGroups.RingAsks(call);
        // ShowsAnswer also depends on CallState, which may have changed even when RingAsks did
        // not, so it is redrawn here explicitly.
        Redraw(nameof(ShowsAnswer));
        var calling = state == "live" && CallGroupsHere;
        // The person's own role counts only while they have not left. It is "" when they are not
        // among the members.
        var me = members.FirstOrDefault(m => m.You && !m.Left)?.Role ?? "";
        // A pair's call always allows adding people. Only a group's call checks the role.
        var allowed = group == null || CallGroups.MayAddPeople(me);
        AddPeopleShown = calling;
        AddPeopleEnabled = calling && allowed;
        // Why the button is off names who can.
        var admins = call.Admins?.Select(m => m.Name).ToList() ?? [];
        // The reason line appears only when the button shows but is disabled. Otherwise it stays
        // empty.
        AddWhy = calling && !allowed
            ? CallGroups.WhoAddsLine(admins) : "";
        // The rows are filled only for a live group call. Any other state empties them.
        ReplaceInPlace(CallPeople, calling && group != null
            ? CallGroups.People(members, call) : []);
        return shown;
    }

    /// <summary>The groups made as calls whose members are known, in the order
    /// they were made.</summary>
    List<(Group Group, IReadOnlyList<Member> Members)> CallGroupsKnown()
        => [.. Groups.Where(g => g.ForCall && callMembers.ContainsKey(g.Id))
                     .Select(g => (g, (IReadOnlyList<Member>)callMembers[g.Id]))];

    /// <summary>Everyone a call or a group could include: the trusted people,
    /// A–Z. <c>leaveOut</c> names who to leave off; <c>null</c> is no one.</summary>
    public List<(string Name, Id Id, string Context)> Callable(
        IEnumerable<Id>? leaveOut = null)
    {
        // A null leaveOut leaves no one out. The set makes each lookup cheap.
        var leftOut = leaveOut?.ToHashSet() ?? [];
        // Only trusted people are offered, sorted by current culture and ignoring case.
        return [.. People.Where(p => p.Trusted && !leftOut.Contains(p.Id))
                        .OrderBy(p => p.Name, StringComparer.CurrentCultureIgnoreCase)
                        .Select(p => (p.Name, p.Id, "People"))];
    }

    /// <summary>Call a group of people: a known call group of this set is used,
    /// and one is made only when none is.</summary>
    public async Task StartGroupCallAsync(IReadOnlyList<Id> people, bool endFirst = false)
    {
        // An empty set starts nothing and makes no group.
        if (people.Count == 0) return;
        // A known call group with this same set of people is reused instead of making a duplicate.
        var existing = CallGroups.Find(CallGroupsKnown(), people);
        Id group;
        if (existing is { } same) group = same;
        else
        {
            // The new group is named after everyone in it.
            var (me, meFailed) = await TryAsync<MeReply>(new Me());
            // If the person's own name cannot be read, no group is made and the error becomes the
            // note.
            if (meFailed is not null) { Note = meFailed; return; }
            // A missing or empty name, or an unknown id, reads "Someone". For example, the person
            // "Ana" calling Bo and an unknown id gives the list ["Ana", Bo's suggested name,
            // "Someone"].
            var names = new List<string> { me?.Name is { Length: > 0 } n ? n : "Someone" };
            names.AddRange(people.Select(id => People.FirstOrDefault(p => p.Id == id)
                                                     is { } who ? CallGroups.SuggestedName(who)
                                                                : "Someone"));
            var (made, failed) = await TryAsync<GroupCreateReply>(
                Asked.GroupForCall(CallGroups.Name(names), people));
            // The model is refreshed even after a failed create, so the view matches the service.
            if (failed is not null) { Note = failed; await RefreshAsync(); return; }
            group = made is not null ? new Id(made.Group) : Id.None;
        }
        // When the old call has to end first and ending fails, the new call is never started.
        if (endFirst && !await Do(() => service.AskAsync<Done>(new CallEnd()))) return;
        CallAside = false;
        await Do(() => service.AskAsync<Done>(new CallStart(null, group.Ref)));
        await RefreshAsync();
    }

    /// <summary>Who the current call is with, to a pair's call.</summary>
    public Person? CallOther => CallWith is { } w
        ? People.FirstOrDefault(p => p.Id == w) : null;

    /// <summary>What the call is named, as the page reads it.</summary>
    public string CallShown => callShown;

    /// <summary>Everyone the current call could grow to take in: the trusted
    /// people not in it yet, A–Z.</summary>
    public List<(string Name, Id Id, string Context)> AddableToCall()
    {
        // Members who left or were taken out count as not in the call, so they can be offered
        // again.
        IEnumerable<Id> inCall = callGroup?.Members
            .Where(m => !m.Left && !m.TakenOut).Select(m => m.Id) ?? [];
        // A pair's call leaves out only the other person. With no call at all, nobody is left out.
        return Callable(CallWith is { } other ? [other] : inCall);
    }

    /// <summary>Turn a pair's call into a group call with the people added,
    /// ending the pair's call first.</summary>
    public Task WidenCallAsync(IReadOnlyList<Id> added)
        => CallWith is { } other
            ? StartGroupCallAsync([other, .. added], endFirst: true)
            : Task.CompletedTask;

    /// <summary>Add people to the group's call already taking place, and ring them.</summary>
    public async Task AddToGroupCallAsync(IReadOnlyList<Id> people)
    {
        // Nothing happens without a group call or with nobody to add.
        if (CallGroupId is not { } g || people.Count == 0) return;
        // People are rung only once they have been added to the group.
        if (!await Do(() => service.AskAsync<Done>(Asked.GroupAdd(g, people)))) return;
        // The ring is limited to the people just added.
        await Do(() => service.AskAsync<Done>(new CallStart(null, g.Ref,
            ring: [.. people.Select(p => p.Ref)])));
        await RefreshAsync();
    }

    /// <summary>Ring one person of the group's call already under way.</summary>
    public async Task RingAsync(CallPerson who)
    {
        if (CallGroupId is not { } g) return;
        // Rings just this person on the group's existing call.
        await Do(() => service.AskAsync<Done>(new CallStart(null, g.Ref, ring: [who.Id.Ref])));
        await RefreshAsync();
    }

    /// <summary>Call an earlier call's group again, when it is still open.</summary>
    public async Task CallAgainAsync(CallRow row)
    {
        // Only rows whose group is still open can be called again.
        if (row.Group is not { Open: true } g) return;
        CallAside = false;
        await Do(() => service.AskAsync<Done>(new CallStart(null, g.Id.Ref)));
        await RefreshAsync();
    }

    /// <summary>True when the current group is the person's own open call group,
    /// which can be kept under a stored name.</summary>
    public bool CanKeep => CallGroupsHere
        && Current is Group { ForCall: true, Admin: true, Open: true };

    /// <summary>Keep a call group under the name typed, else its stored or
    /// current name.</summary>
    public async Task KeepAsync(string typed)
    {
        // Unlike CanKeep, this checks only ForCall and does not test Admin or Open.
        if (Current is not Group g || !g.ForCall) return;
        // A typed name made only of spaces counts as empty. Then the stored name is used, else the
        // current one. For example, "  Team  " is kept as "Team".
        var name = typed.Trim().Length > 0 ? typed.Trim() : g.Stored ?? g.Name;
        // The note appears only when the keep succeeds. The refresh runs either way.
        if (await Do(() => service.AskAsync<Done>(Asked.KeepForGood(g.Id, name))))
            Note = CallGroups.KeptLine(name);
        await RefreshAsync();
    }

    /// <summary>Make a group's member an admin.</summary>
    public async Task MakeAdminAsync(Member m)
    {
        if (Current is not Group g) return;
        if (await Do(() => service.AskAsync<GroupRoleReply>(Asked.GroupRole(g.Id, m.Called, "admin"))))
            Note = Succession.RoleChangedLine(m.Name, "admin", g.Name);
        await RefreshAsync();
    }

    public string LeaveNote { get => leaveNote; private set => Set(ref leaveNote, value); }
    string leaveNote = "";

    /// <summary>What leaving a call group says before it happens, telling
    /// whether the group still holds files.</summary>
    async Task NoteLeavingAsync(Group g)
    {
        // Only call groups carry a leaving note.
        if (!g.ForCall) { LeaveNote = ""; return; }
        var files = false;
        try
        {
            var usage = HistoryCost.All([await service.AskAsync<SpaceUsageReply>(
                new Typed.Asks.SpaceUsage())]);
            // Files are counted as held when any usage entry for this group still has live
            // content. If the usage ask fails, the group counts as holding none.
            files = usage.Any(u => u.Space == g.Id && u.Live > 0);
        }
        catch (ServiceError) { }
        // A null line from LeavingLine becomes an empty note.
        LeaveNote = CallGroups.LeavingLine(g.Said, files) ?? "";
    }

    public ObservableCollection<Person> People { get; } = new();

    /// <summary>Chats and calls both, told apart by <see cref="Group.ForCall"/>.</summary>
    public ObservableCollection<Group> Groups { get; } = new();

    /// <summary>Groups and people in one place.</summary>
    public ObservableCollection<Talk> Talks { get; } = new();

    /// <summary>People asking for something.</summary>
    public ObservableCollection<Asking> Waiting { get; } = new();

    // ───────── state ─────────

    Page? shownPage;
    Page page = Page.Away;
    Talk? current;
    string sync = "";
    string away = "Starting Cardinal…";
    string note = "";
    string copies = "";
    string path = "";
    string invitation = "";
    Qr? invitationQr;
    bool showingQr;
    string refuseAsks = "";
    string naming = "";
    readonly List<string> attaching = new();
    string attachedLine = "";
    Message? replying;
    Message? editing;
    string doing = "";
    (Id, string) named = (Id.None, "");
    string myName = "";
    string myNameWas = "";
    SetupStep step;
    string pairingCode = "";
    int[] wordsAsked = [];
    string callName = "";
    string callStanding = "";
    string callState = "";
    string callCount = "";
    bool callInGroup;
    string met = "";
    readonly HashSet<(Id, string)> askedToMeet = new();
    bool looking = true;
    Store? refused;
    string leftTheGroup = "";
    string refusedSays = "";
    string startAgainAsks = "";
    DateTime askedProgram = DateTime.MinValue;
    bool haveAlwaysOn;
    Network network = new(false, null, null, false, false, false, false);
    Routers routers = new(false, false, false);
    bool? readMarkers;
    List<HostCard> hostCards = new();
    string? hostCardsWhose;
    readonly Dictionary<string, HashSet<string>> seenDevices = new();
    string whose = "";
    Asking? stillSees;
    string notSaved = "";
    string keepsHistory = "";
    string historySaid = "";
    bool countsHistory;
    (Id Id, string Name) myRole = (Id.None, "");
    bool canWrite = true;
    string readerLine = "";
    string takenOutLine = "";
    string noRouteLine = "";
    LeaveAsk? leaving;
    LeaveStep leaveStep;
    Id noteOpens;
    Place place = new("", null);
    string filesTitle = "Files";
    string filesNote = "";
    readonly HashSet<string> fetching = new();
    readonly HashSet<string> notFetched = new();
    string deviceName = "";
    string pairingAt = "";
    string pairingPower = "";
    bool bluetoothTooOld;
    bool callHasVideo;
    bool callTheyTakeVideo;
    Id? endedSeen;
    bool callAside;
    readonly object looks = new();
    bool isLooking;
    TaskCompletionSource? lookAgain;
    CancellationTokenSource look = new();
    Stopwatch lookFor = new();
    string stillWaiting = "";
    bool hearsLate;
    long? keptAskedAt;
    string emptyAsked = "";
    SpaceUsage? emptying;
    string presence = "";
    string reachNowLine = "";
    string neighbourLine = "";
    HostingList? hostingNow;
    bool showsHosting;
    bool offersHost;
    bool canHost;
    string hostButtonLine = "";
    string hostUnder = "";
    bool showsHostingList;
    string hostingCanLine = "";
    string hostingNone = "";
    string unreadableLine = "";
    string recoveredLine = "";
    string retention = "";
    readonly Queue<(string Folder, string Name, string Stored, string Thumb)> thumbsToMake = new(); // the folder, the file's name, its stored path, the thumbnail's
    readonly HashSet<string> thumbsAsked = new();
    bool makingThumbs;
    string twoVersions = "";
    List<Id> chosenAdmins = [];
    string guardiansLine = "";
    string chooseButton = "Choose guardians…";
    string readyLine = "";
    string frozenLine = "";
    bool guardsAnyone;
    bool hasGuardians;
    string recoverSaid = "";
    string finishSaid = "";
    string fingerprint = "";
    bool finishing;
    bool asksWhenLost;
    bool moreGuardians = true;
    bool recoveryBusy;
    bool recoveryHeld;
    bool recoveryAsking;
    string approvalsLine = "";
    string invitationReadyLine = Simplified.InvitationReady(null);
}
