/*
 * Refreshes the window's state from the local Cardinal service and carries out the history,
 * kept-change and new-device actions that follow from it. LookAsync first checks the service's Api
 * range and version. It then reads the status and either stays on setup or fills the sync,
 * network, talk, call and kept-change fields, plus extra data for the page being shown. Lost
 * connections end in Gone() and service errors become Note. Device keys already seen are
 * remembered per identity, in memory and in a file, so only devices added later are offered for
 * sharing.
 */
using System.ComponentModel;
using Cardinal.Core.Typed;
using static Cardinal.Core.Typed.Records;

namespace Cardinal.Core;

public sealed partial class AppModel : INotifyPropertyChanged
{
    /// <summary>
    /// The hello check comes before any other ask, so a service outside the supported Api range or
    /// too old is never sent a status request. Refreshed fires only if every later ask succeeds,
    /// because any exception jumps to the catches.
    /// </summary>
    private async Task LookAsync()
    {
        try
        {
            var hello = await LookAskAsync<HelloReply>(new Typed.Asks.Hello());
            // A negative Api, or one above int.MaxValue, becomes 0 instead of wrapping in the
            // cast; a reply of -1 is then judged by the range check as 0.
            var api = hello.Api is >= 0 and <= int.MaxValue ? (int) hello.Api : 0;
            if (api is < ServiceLink.Api or > Simplified.Api)
            {
                // A window this old does not know this service: say so, without calling a
                // wire code that window does not understand.
                Away = "Cardinal on this computer is a different version.";
                Page = Page.Away;
                AwaySince = DateTime.MaxValue;
                return;
            }
            if (!ServiceLink.NewEnough(hello.Version))
            {
                Away = "Cardinal's service on this computer is older than this window. Update the service.";
                Page = Page.Away;
                AwaySince = DateTime.MaxValue;
                return;
            }
            var status = await LookAskAsync<StatusReply>(new Typed.Asks.Status(null, null));
            if (status.Identity is null)
            {
                Page = Page.Setup;
                // PairingPower is filled only while the pairing step is up and is emptied on every
                // other step.
                PairingPower = Step == SetupStep.Pairing ? Words.JoinsAsOf(status.Pairing?.Power) : "";
                // A device whose setup was interrupted says it was not written down, and puts an
                // errand back if one is still there.
                if (Step == SetupStep.Start && await RecoverAsync() is { } recovery
                    && (recovery.UnderWay || recovery.Finished == true))
                {
                    // Step is checked again because it may have moved while RecoverAsync was
                    // awaited.
                    if (Step == SetupStep.Start) await LostAsync();
                }
                return;
            }
            // Setup steps that wait on the person are left where they are: a finished recovery
            // gives the identity while its new words and the devices to pair again are shown.
            if (Page == Page.Setup
                && Step is SetupStep.Name or SetupStep.NameTaken or SetupStep.AskSource or SetupStep.Back or SetupStep.PairAgain)
                return;
            Sync = Words.Sync(status);
            NotSaved = Words.NotSaved(status);
            retention = status.Retention;
            Network = Network.From(status.Network);
            Api = api;
            Metered = status.Conditions.Metered;
            await LookForNewDevicesAsync(status.Identity);
            // Only these transient pages are left, either for the page the person last chose or
            // for Nobody. Chat, Files and similar pages stay as they are.
            if (Page is Page.Setup or Page.Away or Page.Pairing or Page.Removing or Page.Refused)
                Page = shownPage ?? Page.Nobody;
            // Talks are loaded before the page switch because LoadUsageAsync, reached for
            // Settings, splits usage by the chat names in Talks.
            await LoadTalksAsync();
            await LoadCallAsync();
            await LoadKeptAsync();
            await LoadAppQuestionsAsync();
            // Only the page in view gets its extra data. Devices and Settings share the device
            // list, name and guardians, and Settings alone adds routers, history, usage,
            // approvals, Bluetooth and read markers.
            switch (shownPage)
            {
                case Page.Chat when Current is not null:
                    await LoadChatAsync(Current);
                    break;
                case Page.Files:
                    await LoadFilesAsync();
                    break;
                case Page.Devices or Page.Settings:
                    var listed = status.Devices.Select(Device.From).ToList();
                    Replace(Devices, listed);
                    var me = (await LookAskAsync<MeReply>(new Typed.Asks.Me(null))).Name;
                    // The typed name is replaced only if it is unchanged since the last load. If
                    // the person has edited MyName, their edit stays, while myNameWas still
                    // follows the service.
                    if (MyName == myNameWas)
                        MyName = me;
                    myNameWas = me;
                    Copies = Words.Copies(status);
                    await LoadGuardiansAsync();
                    if (shownPage != Page.Devices)
                    {
                        Routers = Cardinal.Core.Routers.From(status.Router);
                        KeepsHistory = status.Old.Keep;
                        await LoadUsageAsync();
                        await LoadApprovalsAsync();
                        BluetoothTooOld = status.Bluetooth.TooOld == true;
                        // A service that will not say leaves the question unshown.
                        try { ReadMarkersOn = (await LookAskAsync<ReadMarkersReply>(new Typed.Asks.ReadMarkers(null))).On; }
                        catch (ServiceError) { ReadMarkersOn = null; }
                    }
                    break;
            }
            // Identity is set after all loads, so it changes only on a refresh that reached this
            // point.
            Identity = new Id(status.Identity).Hex;
            Refreshed?.Invoke();
        }
        catch (System.IO.IOException) { Gone(); }
        catch (System.Net.Sockets.SocketException) { Gone(); }
        catch (TimeoutException) { Gone(); }
        // The service's own words.
        catch (ServiceError e) { Note = e.Message; }
    }

    // Asked at most every fifteen seconds.
    private async Task LoadKeptAsync()
    {
        // TickCount64 counts milliseconds. Asked at 100000, a call at 110000 returns, since 10000
        // is under 15000, and one at 116000 asks again. The time is stored before asking, so a
        // failed ask also waits out the interval.
        var now = Environment.TickCount64;
        if (keptAskedAt is { } askedAt && now - askedAt < 15000)
            return;
        keptAskedAt = now;
        RecoverReply? recovered;
        try { recovered = await LookAskAsync<RecoverReply>(new Typed.Asks.Recover()); }
        catch (ServiceError) { recovered = null; }
        // A service that refuses the ask gives a null list to Recovery.Kept, in the same way as a
        // reply with no kept changes.
        Replace(KeptChanges, Recovery.Kept(recovered?.KeptChanges));
    }

    public async Task UndoKeptAsync(KeptChange k)
    {
        // TryAsync gives either a reply or the service's message. On a message the list is left
        // alone, and in both cases a full refresh follows.
        var (undone, said) = await TryAsync<RecoverUndoReply>(Asked.RecoverUndo(k.To));
        if (said is not null)
            Note = said;
        else
            Replace(KeptChanges, Recovery.Kept(undone?.KeptChanges));
        await RefreshAsync();
    }

    public async Task DismissKeptAsync()
    {
        // The list is copied first, so the keys sent match what was shown even if KeptChanges is
        // replaced during the await.
        var kept = KeptChanges.ToList();
        if (kept.Count == 0)
            return;
        var (left, said) = await TryAsync<RecoverKeptSeenReply>(Asked.RecoverKeptSeen(kept.Select(k => k.To)));
        if (said is not null)
            Note = said;
        else
            Replace(KeptChanges, Recovery.Kept(left?.KeptChanges));
    }

    /// <summary>
    /// If the service will not give usage, CountsHistory turns false and all three usage lists are
    /// emptied. On success the whole usage is split into chats and everything else.
    /// </summary>
    private async Task LoadUsageAsync()
    {
        SpaceUsageReply usage;
        try { usage = await LookAskAsync<SpaceUsageReply>(new Typed.Asks.SpaceUsage(null, null)); }
        catch (ServiceError)
        {
            CountsHistory = false;
            SpaceUsages.Clear();
            ChatUsages.Clear();
            OtherUsages.Clear();
            return;
        }
        CountsHistory = true;
        Replace(SpaceUsages, HistoryCost.All([usage]));
        List<string> names;
        // The names are copied under a lock on Talks, so the split works on a fixed list.
        lock (Talks)
            names = Talks.Select(t => t.Name).ToList();
        var (chats, others) = HistoryCost.ByChat(SpaceUsages, names);
        Replace(ChatUsages, chats);
        Replace(OtherUsages, others);
    }

    /// <summary>
    /// Returns false with a message in HistorySaid when the text is not understood or the service
    /// refuses. With no space given, the setting applies to the whole history and KeepsHistory
    /// follows it. A single space leaves KeepsHistory as it was.
    /// </summary>
    public async Task<bool> KeepHistoryAsync(string typed, SpaceUsage? one = null)
    {
        var keep = HistoryCost.Keep(typed);
        if (keep is null)
        {
            HistorySaid = "Give a number of days, like 30.";
            return false;
        }
        var (kept, said) = await TryAsync<KeepOldReply>(Asked.KeepOld(keep, one?.Space));
        if (said is not null)
        {
            HistorySaid = said;
            return false;
        }
        var keeps = kept?.Keep ?? "";
        if (one is null)
            KeepsHistory = keeps;
        // For "forever" no length is passed, so the message speaks of keeping without a limit.
        HistorySaid = HistoryCost.Kept(keep == "forever" ? null : keeps, one?.Name);
        await RefreshAsync();
        return true;
    }

    public string EmptyAsked
    {
        get => emptyAsked;
        private set => Set(ref emptyAsked, value, nameof(EmptyAsked));
    }

    /// <summary>
    /// Emptying takes two steps. This stores the target (null means all history) and shows the
    /// question, and nothing is emptied until ConfirmEmptyAsync.
    /// </summary>
    public void AskEmpty(SpaceUsage? one)
    {
        emptying = one;
        HistorySaid = "";
        EmptyAsked = HistoryCost.Asked(one?.Name);
    }

    public void CancelEmpty() => EmptyAsked = "";

    public async Task ConfirmEmptyAsync()
    {
        // An empty question means nothing is pending, and clearing it before the await makes a
        // second confirm do nothing.
        if (EmptyAsked.Length == 0)
            return;
        EmptyAsked = "";
        await EmptyHistoryAsync(emptying);
    }

    private async Task EmptyHistoryAsync(SpaceUsage? one)
    {
        HistorySaid = "Emptying…";
        var (emptied, said) = await TryAsync<HistoryEmptyReply>(Asked.HistoryEmpty(one?.Space));
        // The service's refusal wins, and otherwise the message reports what was emptied.
        HistorySaid = said ?? HistoryCost.Emptied(emptied, one?.Name);
        await RefreshAsync();
    }

    /// <summary>
    /// Clip is optional and falls back to null. A refusal of the Call ask is not caught here, so it
    /// reaches LookAsync and becomes Note.
    /// </summary>
    private async Task LoadCallAsync()
    {
        try { LastClip = await LookAskAsync<ClipReply>(new Typed.Asks.Clip()); }
        catch (ServiceError) { LastClip = null; }
        LastCall = await LookAskAsync<CallReply>(new Typed.Asks.Call());
        var call = LastCall.Call;
        LastCallName = call?.Name;
        var ended = LastCall.Ended;
        // endedSeen is null until the first look, so an ending that already exists then is never
        // told. If it changes from A to B with How "busy", B's name is shown once.
        var endedId = ended is null ? Id.None : new Id(ended.Id);
        var before = endedSeen;
        endedSeen = endedId;
        // Only an ending that changed since the last look is told.
        if (before is { } seen && seen != endedId && ended?.How == "busy")
            Note = ended.Name + " is on another call.";
        // The old state is read before CallState changes, so CallLive fires once on entering live
        // and once on leaving it.
        var was = CallState;
        if (call is null)
        {
            CallState = "";
            CallCount = "";
            CallHasVideo = false;
            CallTheyTakeVideo = false;
            CallTheirCamera = null;
            CallAside = false;
            NoGroupCall();
            if (Page == Page.Call)
                Page = shownPage ?? Page.Nobody;
            if (was == "live")
                CallLive?.Invoke(false);
            return;
        }
        var state = call.State;
        var name = await DrawGroupCallAsync(call, state);
        LastCallName = name;
        CallName = CallHeading(call, state, name);
        var now = CallNow.Of(call);
        CallInGroup = now.InGroup;
        var video = VideoHere && now.OffersVideo;
        // Video needs a live call. In a group it depends only on this device having video, and one
        // to one it also needs the call to offer video.
        CallHasVideo = state == "live" && (CallInGroup ? VideoHere : video);
        CallTheyTakeVideo = now.TheyTakeVideo;
        CallTheirCamera = now.TheirCamera;
        CallVoices = CallVoice.OfVoices(call.Voices);
        CallState = state;
        CallStanding = now.Standing;
        CallCount = now.Count;
        // The call may stay set aside only while it is live. Any other state brings the call page
        // back.
        if (!CallAside || state != "live")
        {
            CallAside = false;
            Page = Page.Call;
        }
        if (state == "live" && was != "live")
            CallLive?.Invoke(true);
        else if (state != "live" && was == "live")
            CallLive?.Invoke(false);
    }

    /// <summary>
    /// Each list is built in full before any collection is replaced. Groups made for calls are kept
    /// out of Talks and out of offers but stay in Groups. Rejoins with an empty group are dropped.
    /// Waiting lists stillSees first, then offers, added people and introductions.
    /// </summary>
    private async Task LoadTalksAsync()
    {
        var talked = await LookAskAsync<ConversationsReply>(new Typed.Asks.Conversations(null, null));
        var people = talked.Conversations.Select(Person.From).ToList();
        var listed = await LookAskAsync<GroupsReply>(new Typed.Asks.Groups(null, null));
        var groups = listed.Groups.Select(Group.From).ToList();
        var offered = listed.Offers;
        var calls = await NameCallGroupsAsync(groups, offered);
        var offers = offered.Where(o => o.ForCall != true).Select(Asking.Offer);
        var rejoins = listed.Rejoin?.Select(Rejoin.From).Where(r => r.Group.Length > 0).ToList()
            ?? new List<Rejoin>();
        var added = groups.Where(g => g.Reach.Added.Count > 0).Select(Asking.Added);
        var introduced = await LookAskAsync<IntroductionsReply>(new Typed.Asks.Introductions(null, null));
        var introductions = introduced.Introductions.Select(Asking.Introduction);
        HostingList? hosting = null;
        // A service that does not say what it hosts leaves the list empty.
        try { hosting = HostingList.From(await LookAskAsync<HostingReply>(new Typed.Asks.Hosting())); }
        catch (ServiceError) { }
        var talks = Talk.Merged(people, groups.Where(g => !g.ForCall), DateTimeOffset.Now.ToUnixTimeMilliseconds());
        Replace(People, people);
        Replace(Groups, groups);
        Replace(Talks, talks);
        Replace(Rejoins, rejoins);
        Replace(Calls, calls);
        Asking[] still = stillSees is null ? [] : [stillSees];
        Replace(Waiting, still.Concat(offers).Concat(added).Concat(introductions).ToList());
        HostingNow = hosting;
        if (hosting is not null)
            FoldHostCards(hosting, talks);
        // Each new device's group ticks are rebuilt against the fresh group list, keeping the
        // choices already made.
        Replace(NewDevices, NewDevices.Select(d => d with { Groups = Ticks(d, groups) }).ToList());
        if (Current is not null)
        {
            // Groups made for calls are included here, with 0 as the time, so a Current that is a
            // call group can still be found.
            var all = Talk.Merged(people, groups, 0);
            var same = all.FirstOrDefault(t => t.Key == Current.Key && t.Id == Current.Id);
            // A group that was carried over to a new one is followed there.
            if (same is null && Current is Group && Succession.MovedTo(groups, Current.Id) is { } moved)
                same = all.FirstOrDefault(t => t.Key == "group" && t.Id == moved);
            if (same is null)
                Show(Page.Nobody, null);
            else
            {
                Current = same;
                FillNaming();
            }
        }
    }

    /// <summary>
    /// Choices are kept by group Id. A group that is gone drops out and a new group starts with no
    /// choice: ticks for A and B, with groups now B and C, give B with its choice and C with null.
    /// </summary>
    private static List<GroupToTick> Ticks(NewDevice d, IEnumerable<Group> groups)
    {
        var chose = d.Groups.Where(g => g.Choice.HasValue).ToDictionary(g => g.Id, g => g.Choice);
        return groups.Select(g => new GroupToTick(g.Id, g.Name, g.Reach)
        {
            Choice = chose.TryGetValue(g.Id, out var choice) ? choice : null
        }).ToList();
    }

    /// <summary>
    /// One file per identity, named from only the ASCII letters and digits of whose.
    /// </summary>
    private string SeenDevicesFile =>
        System.IO.Path.Combine(SeenDevicesIn ?? "", "always-on-" + new string(whose.Where(char.IsAsciiLetterOrDigit).ToArray()));

    /// <summary>
    /// Returns null when nothing is remembered in memory or on disk for this identity, which
    /// LookForNewDevicesAsync reads as a first look.
    /// </summary>
    private HashSet<string>? SeenDevices()
    {
        if (seenDevices.TryGetValue(whose, out var seen))
            return seen;
        if (SeenDevicesIn is not null && System.IO.File.Exists(SeenDevicesFile))
            return seenDevices[whose] = new HashSet<string>(System.IO.File.ReadAllLines(SeenDevicesFile));
        return null;
    }

    /// <summary>
    /// Keys are added in memory first, and then the whole set is written to the file again.
    /// </summary>
    private void NoteSeen(IEnumerable<string> keys)
    {
        if (!seenDevices.TryGetValue(whose, out var seen))
            seen = seenDevices[whose] = new HashSet<string>();
        seen.UnionWith(keys);
        if (SeenDevicesIn is null)
            return;
        try
        {
            Directory.CreateDirectory(SeenDevicesIn);
            System.IO.File.WriteAllLines(SeenDevicesFile, seen);
        }
        // What cannot be written stays remembered for as long as the window is open.
        catch (Exception e) when (e is IOException or UnauthorizedAccessException) { }
    }

    private async Task LookForNewDevicesAsync(byte[] identity)
    {
        // whose is set first because SeenDevices and NoteSeen key everything by it.
        whose = new Id(identity).Hex;
        List<(string, Id)> listed;
        try { listed = NewDevice.Listed(await LookAskAsync<RecoverySheetReply>(new Typed.Asks.RecoverySheet())); }
        catch (ServiceError) { return; }
        HaveAlwaysOn = listed.Count > 0;
        var seen = SeenDevices();
        if (seen is null)
        {
            // Nothing remembered yet: the devices already there are taken as seen.
            NoteSeen(listed.Select(d => d.Item2.Hex));
            return;
        }
        var had = NewDevices.ToDictionary(d => d.Key);
        // Only devices missing from the seen set are listed. One already in the list keeps its
        // entry, and with it its ticks.
        var fresh = NewDevice.New(seen, listed)
            .Select(d => had.TryGetValue(d.Item2, out var kept) ? kept : new NewDevice(d.Item1, d.Item2, []));
        Replace(NewDevices, fresh.ToList());
    }

    public async Task ShareNewDeviceAsync(NewDevice device, bool share)
    {
        // The device is marked seen before any ask, so it is not offered again even if a group
        // change fails. Declining sends no changes.
        NoteSeen([device.Key.Hex]);
        var changes = share
            ? device.Groups.Where(g => g.Change.HasValue).Select(g => (g.Id, g.Name, g.Change!.Value)).ToList()
            : new List<(Id, string, bool)>();
        Replace(NewDevices, NewDevices.Where(d => d.Key != device.Key).ToList());
        foreach (var (id, name, to) in changes)
            await Do(async () => TellIfWaiting(await service.AskAsync<GroupReachReply>(Asked.GroupReach(id, to)), name));
        await RefreshAsync();
    }

    private void TellIfWaiting(GroupReachReply reply, string group)
    {
        if (reply.Waiting == true)
            Note = Words.WaitingForDevice(group);
    }

    /// <summary>
    /// For a join, the reply's own group name is used when it gives one.
    /// </summary>
    private void TellIfWaiting(WireRecord reply, string group)
    {
        switch (reply)
        {
            case GroupReachReply reach:
                TellIfWaiting(reach, group);
                break;
            case GroupJoinReply { Waiting: true } join:
                Note = Words.WaitingForDevice(join.Name ?? group);
                break;
        }
    }

    /// <summary>
    /// Falls back to "this group" when no group has that Id.
    /// </summary>
    private string GroupName(Id? id) => Groups.FirstOrDefault(g => g.Id == id)?.Name ?? "this group";
}
