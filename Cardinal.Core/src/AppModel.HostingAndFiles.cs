using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using static Cardinal.Core.Typed.Asks;

namespace Cardinal.Core;

/// What the person is told about, read through the service.
public sealed partial class AppModel : INotifyPropertyChanged
{
    public string Presence { get => presence; private set => this.Set(ref presence, value); }
    public string ReachNowLine { get => reachNowLine; private set => this.Set(ref reachNowLine, value); }
    public string NeighbourLine { get => neighbourLine; private set => this.Set(ref neighbourLine, value); }
    /// <summary>
    /// Every set redraws all hosting parts.
    /// </summary>
    public HostingList? HostingNow { get => hostingNow; private set { this.Set(ref hostingNow, value); DrawHosting(); } }

    public bool ShowsHosting { get => showsHosting; private set => this.Set(ref showsHosting, value); }
    public bool OffersHost { get => offersHost; private set => this.Set(ref offersHost, value); }
    public bool CanHost { get => canHost; private set => this.Set(ref canHost, value); }
    public string HostButtonLine { get => hostButtonLine; private set => this.Set(ref hostButtonLine, value); }
    public string HostUnder { get => hostUnder; private set => this.Set(ref hostUnder, value); }

    /// What the person being looked at keeps for me and what I keep for them.
    public ObservableCollection<Hosting> HostingOfCurrent { get; } = new();

    /// Both ways at once, for the page that shows me where my messages live.
    public ObservableCollection<Hosting> Hostings { get; } = new();
    public bool ShowsHostingList { get => showsHostingList; private set => this.Set(ref showsHostingList, value); }
    public string HostingCanLine { get => hostingCanLine; private set => this.Set(ref hostingCanLine, value); }
    public string HostingNone { get => hostingNone; private set => this.Set(ref hostingNone, value); }

    private void DrawHosting()
    {
        var all = hostingNow;
        ShowsHostingList = all != null;
        Replace(Hostings, all?.All ?? Array.Empty<Hosting>());
        // The empty line shows only for a list that exists and is empty, not for a missing one.
        HostingNone = all is { All.Count: 0 } ? "You keep nobody's messages, and nobody keeps yours." : "";
        HostingCanLine = all?.CanLineFor(Devices.FirstOrDefault(d => d.This)?.Name) ?? "";
        // With no list, or when a group is being looked at, the per-person parts are hidden and
        // emptied.
        if (all is null || Current is not Person p) { ShowsHosting = false; OffersHost = false; Replace(HostingOfCurrent, Array.Empty<Hosting>()); return; }
        var kept = all.Hosts(p.Id);
        var keptBy = all.HostedBy(p.Id);
        // Their keeping of mine comes first. Null entries are dropped, so the list holds zero to
        // two.
        Replace(HostingOfCurrent, new[] { keptBy, kept }.OfType<Hosting>().ToList());
        // Shown for a trusted contact or any existing arrangement either way. Offering needs trust
        // and no keeping by me yet.
        ShowsHosting = p.Trusted || kept != null || keptBy != null;
        OffersHost = p.Trusted && kept == null;
        CanHost = all.Devices.Count > 0;
        HostButtonLine = Hosting.HostButton(p.Name);
        HostUnder = CanHost ? Hosting.Tells(p.Name) : all.Cannot;
    }

    /// Offers to keep someone's messages on the devices listed, both quantities given as whole
    /// numbers. Says true once the offer went through; false with what to do noted when one of
    /// them was not in place.
    public async Task<bool> OfferHostAsync(Id who, string name, IReadOnlyList<string> devices, string envelopes, string relayMb, bool changing)
    {
        var kept = Hosting.Typed(envelopes);
        var relayed = Hosting.Typed(relayMb);
        // The numbers are checked before the devices, and only the first problem is noted.
        if (kept is null || relayed is null) { Note = "Give both as whole numbers above 0."; return false; }
        if (devices.Count == 0) { Note = "Choose at least one device."; return false; }
        var request = Asked.HostOffer(who, devices, kept.Value, relayed.Value);
        var done = await Do(async () =>
        {
            var r = await service.AskAsync(request);
            Note = r.Sees.Length > 0
                ? Hosting.Offered(name, r.Devices, changing) + " " + Hosting.OfferedSees(name, r.Sees)
                : Hosting.Offered(name, r.Devices, changing);
        });
        // The refresh runs whether or not the offer went through.
        await RefreshAsync();
        return done;
    }


    /// The file the cards are kept in for the present identity; none where there is no folder
    /// or no identity to keep them for.
    private string? HostCardsFile() => HostCardsIn is not null && hostCardsWhose is not null
        ? System.IO.Path.Combine(HostCardsIn, "host-cards-" + new string(hostCardsWhose.Where(char.IsAsciiLetterOrDigit).ToArray()) + ".json")
        : null;

    private void KeepHostCards()
    {
        var file = HostCardsFile();
        if (file is null) return;
        // A file that cannot be written leaves the cards held in memory only. The next change
        // tries again.
        try
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file)!);
            File.WriteAllText(file, HostCard.Write(hostCards));
        }
        catch (IOException) { }
        catch (UnauthorizedAccessException) { }
    }

    /// Folds the hosting list into the kept cards, reading them again when the identity changed
    /// and keeping them when they changed, and tells the chat of each contact about a new offer
    /// from them.
    private void FoldHostCards(HostingList list, IReadOnlyList<Talk> talks)
    {
        // The identity is recorded before the file is named, since the name is built from it.
        // Cards of one identity therefore never land in another's file.
        if (hostCardsWhose != whose)
        {
            hostCardsWhose = whose;
            var file = HostCardsFile();
            hostCards = file is not null && File.Exists(file) ? HostCard.Read(File.ReadAllText(file)) : new();
        }
        // Without a time from the service, the kept cards are folded with the local clock. With
        // one, the service's list stands as is. Only offers made to me that are in the default
        // state are told, and not those already kept with the same At, so one offer is told once.
        var (kept, offers) = !list.Timed
            ? HostCard.Fold(hostCards, list, DateTimeOffset.Now.ToUnixTimeMilliseconds())
            : (HostCard.FromService(list), HostCard.FromService(list)
                .Where(c => !c.Mine && c.State == default && !hostCards.Any(k => k.Is(c.Who) && !k.Mine && k.At == c.At)).ToList());
        // The file is written only when the cards differ, so a refresh that changes nothing does
        // not write it.
        if (!kept.SequenceEqual(hostCards)) { hostCards = kept; KeepHostCards(); }
        foreach (var offer in offers)
        {
            var talk = talks.FirstOrDefault(t => t is Person && offer.Is(t.Id));
            if (talk != null) HostOffered?.Invoke(Telling.IdOf(talk), HostCard.Told(offer.Name, offer.Mail));
        }
    }

    /// <summary>
    /// Only offers from others match a card. Without one, the page is just refreshed.
    /// </summary>
    public Task AcceptHostCardAsync(HostCard c)
        => HostingNow?.All.FirstOrDefault(h => !h.Mine && h.Is(c.Who)) is { } h ? AcceptHostAsync(h) : RefreshAsync();

    public Task DeclineHostCardAsync(HostCard c)
        => HostingNow?.All.FirstOrDefault(h => !h.Mine && h.Is(c.Who)) is { } h ? EndHostAsync(h) : RefreshAsync();

    /// <summary>
    /// Matched in the card's own direction.
    /// </summary>
    public Hosting? HostingOfCard(HostCard c) => HostingNow?.All.FirstOrDefault(h => h.Mine == c.Mine && h.Is(c.Who));

    public async Task AcceptHostAsync(Hosting h)
    {
        if (await Do(() => service.AskAsync(Asked.HostAccept(h.Who)))) Note = Hosting.AcceptedLine(h.Name);
        await RefreshAsync();
    }

    /// Ends it where one stands — declines a standing offer, or takes down a kept one.
    public async Task EndHostAsync(Hosting h)
    {
        // The card is marked ended and written before the request goes out. The mark is kept
        // whether or not the request then succeeds.
        hostCards = hostCards.Select(c => c.Stands && c.Is(h.Who) ? c with { EndedHere = true } : c).ToList();
        KeepHostCards();
        if (await Do(() => service.AskAsync(Asked.HostEnd(h.Who)))) Note = h.IsOffer ? Hosting.Declined(h.Name) : Hosting.Ended(h.Name);
        await RefreshAsync();
    }

    private async Task LoadMembersAsync(Group g)
    {
        var read = await this.LookAskAsync(Asked.GroupMembers(g.Id));
        // The page may have moved to another chat while waiting, so a late answer is dropped.
        if (!Shows(g)) return;
        var list = read.Members.Select(Member.From).ToList();
        var left = list.Where(m => m.Left && !m.TakenOut).Select(m => m.Name).ToList();
        LeftTheGroup = left.Count > 0 ? Words.LeftTheGroup(left) : "";
        var takenOut = list.Where(m => m.TakenOut).Select(m => m.Name).ToList();
        TakenOutLine = takenOut.Count > 0 ? Succession.TakenOutOf(takenOut) : "";
        // A closed group gives no role. An open one takes the group's own role, else the role on
        // my member entry that has not left.
        var mine = g.Open ? g.Role.Length > 0 ? g.Role : list.FirstOrDefault(m => m.You && !m.Left)?.Role ?? "" : "";
        myRole = (g.Id, mine);
        DrawGroupState();
        // Members who left or were taken out are not listed. They appear only in the two lines
        // above.
        var drawn = list.Where(m => !m.Left && !m.TakenOut)
            .Select(m => m with
            {
                Removable = false,
                CanTakeOut = Succession.MayTakeOut(mine, m.Role, m.You),
                CanMakeAdmin = CallGroupsHere && CallGroups.MayMakeAdmin(mine, m.Role, m.You),
                RolesOffered = m.You ? new List<string>() : WithoutAdmin(Succession.RolesOffered(mine, m.Role), m.Role, CallGroupsHere && CallGroups.MayMakeAdmin(mine, m.Role, m.You)),
                Meetable = g.Introductions && m.Introduce && !m.Contact && !m.You && m.Shown is { } shown && !askedToMeet.Contains((g.Id, shown)),
            }).ToList();
        Replace(Members, drawn);
        NoRouteLine = string.Join("\n", Leaving.NoRoute(drawn, g.Name));
    }

    /// The roles offered, without admin where making admins is offered apart; none at all when
    /// nothing but their own role would remain.
    private static List<string> WithoutAdmin(List<string> roles, string theirs, bool makeAdmin)
    {
        // Example: roles ["admin", "member"] for someone who is "member" leaves ["member"], only
        // their own role, so nothing is offered.
        if (!makeAdmin) return roles;
        var kept = roles.Where(r => r != "admin").ToList();
        return kept.All(r => r == theirs) ? new() : kept;
    }

    private async Task LoadMetAsync(Id id)
    {
        var read = await this.LookAskAsync(new Contacts());
        if (Current is not Person p || p.Id != id) return;
        var c = read.Contacts.FirstOrDefault(c => id.Is(c.Identity));
        Met = Words.MetOf(c?.Met);
        RecoveredLine = Guardians.RecoveredOf(Current?.Name ?? "", c);
        UnreadableLine = Words.UnreadableOf(c?.Unreadable);
    }

    /// Where the person being looked at stands with the program right now, and who their
    /// neighbour is once there is somebody. Asked of the service each time rather than drawn
    /// from what is known.
    private async Task LoadReachNowAsync(Id id, string name)
    {
        try
        {
            var status = await this.LookAskAsync(Asked.ContactStatus(id));
            if (Current is not Person p || p.Id != id) return;
            ReachNowLine = ReachNow.Line(status);
            NeighbourLine = ReachNow.Neighbour(status, name);
            Presence = ReachNow.Presence(status, Current is Person cp && cp.Connected, DateTime.Now);
        }
        catch (ServiceError)
        {
            if (Current is not Person p || p.Id != id) return;
            // When the service fails, the lines are cleared and the presence falls back to the
            // header.
            ReachNowLine = ""; NeighbourLine = "";
            Presence = Current?.Header ?? "";
        }
    }

    /// The messages of the chat being looked at, read from the service now rather than out of a copy of them.
    private async Task LoadChatAsync(Talk talk)
    {
        var (id, name) = (talk.Id, talk.Name);
        var group = talk is Group;
        var read = await this.LookAskAsync(new Messages(group ? null : id.Ref, group ? id.Ref : null));
        if (!Shows(talk)) return;
        var now = DateTime.Now;
        var said = read.Messages.Select(m => Message.From(m, name, now, group)).ToList();
        // Quotes are looked up only among the messages just read. A reply to one not among them
        // passes null.
        said = said.Select(m => m.ReplyTo is { } at
            ? m with { Quote = Words.ReplyingTo(said.FirstOrDefault(o => o.Id == at), name) } : m).ToList();
        said = said.Select(m => m.Files.Any(f => f.IsPicture)
            ? m with { Attachments = m.Files.Select(f => f.IsPicture ? f with { Picture = PictureOf(talk, f) } : f).ToList() } : m).ToList();
        // Hosting cards are laid among the messages of a person's chat only, never a group's.
        if (talk is Person) said = HostCard.Among(said, HostCard.Of(hostCards, id), now);
        Replace(Messages, Message.Laid(said, now));
        if (talk is Group g) await LoadMembersAsync(g);
        else
        {
            await LoadMetAsync(id);
            await LoadReachNowAsync(id, name);
        }
        // Loading members or contact details awaits again, so the chat is checked once more before
        // being marked read.
        if (talk.Unread > 0 && Looking && Shows(talk))
            await this.LookAskAsync(MarkRead(talk));
    }

    public string UnreadableLine { get => unreadableLine; private set => this.Set(ref unreadableLine, value); }
    public string RecoveredLine { get => recoveredLine; private set => this.Set(ref recoveredLine, value); }

    /// The folder being looked at, read from the service now rather than out of a copy of it.
    private async Task LoadFilesAsync()
    {
        var folder = Path;
        var read = await this.LookAskAsync(new Typed.Asks.Files(folder));
        // Another folder may have been opened while waiting. Its listing must not be overwritten
        // with this one.
        if (folder != Path) return;
        var now = DateTime.Now;
        Replace(Files, read.Files.Select(f => WithThumb(folder, FileEntry.From(f, now))).ToList());
        Place = Cardinal.Core.Place.From(read.Place);
        // Failing to read conflicts only clears this line. The listing above stays.
        try { var conflicts = await this.LookAskAsync(new Typed.Asks.Conflicts()); TwoVersions = Words.TwoVersions(conflicts.Conflicts.Count); }
        catch (ServiceError) { TwoVersions = ""; }
    }

    /// Makes a thumbnail of a file; given by the program.
    public Func<string, bool, string, int, Task<bool>>? MakeThumb { get; set; }

    /// Puts the thumbnail on a file once it has been made; otherwise puts it on the line to be
    /// made, once per run.
    private FileEntry WithThumb(string folder, FileEntry f)
    {
        // Nothing is made without a maker, or for files Thumbs.Drawn turns down.
        if (MakeThumb is null || !Thumbs.Drawn(f, retention)) return f;
        var at = Words.Joined(folder, f.Name);
        var here = System.IO.Path.Combine(Kept("thumbs"), Thumbs.FileName(at, f));
        if (File.Exists(here)) return f with { Thumb = here };
        // The set makes each thumbnail queued at most once per run, even when making it fails. The
        // maker runs without being awaited.
        if (thumbsAsked.Add(here)) { thumbsToMake.Enqueue((folder, f.Name, at, here)); _ = MakeThumbsAsync(); }
        return f;
    }

    /// Makes the thumbnails on the line one at a time: the service saves each stored file to a
    /// place of its own, the program draws it, and the listing is looked at again once any is made.
    private async Task MakeThumbsAsync()
    {
        // One drain at a time; what is queued meanwhile is taken by the drain already running.
        if (makingThumbs || MakeThumb is not { } make) return;
        makingThumbs = true;
        var made = false;
        try
        {
            while (thumbsToMake.TryDequeue(out var thumb))
            {
                var from = System.IO.Path.Combine(Kept("thumbs"), "from-" + LocalFile.Name(thumb.Name));
                try
                {
                    Directory.CreateDirectory(Kept("thumbs"));
                    await service.AskAsync(Asked.Save(thumb.Stored, from));
                    made |= await make(from, Thumbs.IsPdf(thumb.Name), thumb.Thumb, Thumbs.Size);
                }
                // A thumbnail that can't be made is left undrawn; the file is listed all the same.
                catch (Exception e) when (e is IOException or UnauthorizedAccessException or ServiceError) { }
                finally { File.Delete(from); }
            }
        }
        finally { makingThumbs = false; }
        if (made) await RefreshAsync();
    }

    public string TwoVersions { get => twoVersions; private set => this.Set(ref twoVersions, value); }

    /// Where a picture that arrived with a message is kept; asked for once per run, and not
    /// again for one that could not be fetched.
    private string? PictureOf(Talk talk, Attached a)
    {
        var folder = Kept("pictures");
        // The talk, message and index are in the name, so same-named pictures from different
        // messages do not collide.
        var here = System.IO.Path.Combine(folder, $"{talk.Id}-{a.MessageId}-{a.Index}-{LocalFile.Name(a.Name)}");
        if (File.Exists(here)) return here;
        // The first set stops retries of a failed fetch for the rest of the run. The second stops
        // two fetches of the same picture at once.
        if (!notFetched.Contains(here) && fetching.Add(here))
        {
            Directory.CreateDirectory(folder);
            _ = FetchPictureAsync(Asked.SaveAttachment(talk, a.MessageId, a.Index, here), here);
        }
        return null;
    }

    private async Task FetchPictureAsync(SaveAttachment request, string here)
    {
        try { await service.AskAsync(request); }
        catch (Exception e) when (e is ServiceError or IOException) { }
        // Errors are swallowed, so the file being there afterwards is the test of success. Either
        // way it is no longer being fetched.
        fetching.Remove(here);
        if (!File.Exists(here)) { notFetched.Add(here); return; }
        // The refresh draws the chat again, now finding the picture on disk.
        await RefreshAsync();
    }

    /// Goes into a folder; a file is saved by the service to a fresh place of its own and then
    /// handed over to open, unless the page has moved on meanwhile.
    public async Task OpenAsync(FileEntry entry)
    {
        // Entering a folder leaves the current look before reading the new one.
        if (entry.Folder) { Path = Words.Joined(Path, entry.Name); LeaveLook(); await RefreshAsync(); return; }
        // Each open gets a folder of its own, so opening a same-named file again does not write
        // over one still open.
        var folder = System.IO.Path.Combine(Kept("open"), DateTime.Now.Ticks.ToString());
        Directory.CreateDirectory(folder);
        var here = System.IO.Path.Combine(folder, LocalFile.Name(entry.Name));
        // The place is noted before saving. The file is handed over only if the page is still
        // there afterwards.
        var at = Where;
        if (await Do(() => service.AskAsync(Asked.Save(Words.Joined(Path, entry.Name), here))) && Where == at) Opening?.Invoke(here);
    }


    /// Hands a file that is already here over to open.
    public void OpenHere(string file) => Opening?.Invoke(file);

    public void OpenFolder(FileEntry entry) { _ = OpenAsync(entry); }

    /// Has the service save a copy of the file to the place given.
    public async Task SaveAsAsync(FileEntry entry, string to)
    {
        if (await Do(() => service.AskAsync(Asked.Save(Words.Joined(Path, entry.Name), to)))) Note = "Saved " + System.IO.Path.GetFileName(to);
    }
    /// Has the service copy the file into your own files.
    public async Task SaveToMineAsync(FileEntry entry)
    {
        if (await Do(() => service.AskAsync(Asked.CopyToMine(Words.Joined(Path, entry.Name))))) Note = "Saved to your files";
    }

    /// <summary>
    /// Refused contacts are left out. The rest are ordered by category, then by name ignoring case.
    /// </summary>
    public async Task<List<(string Name, Id Id, string Category)>> SharableAsync()
        => (await service.AskAsync(new Contacts())).Contacts.Where(c => !c.Refused)
            .Select(c => (Name: c.Name, Id: new Id(c.Identity), c.Category))
            .OrderBy(c => c.Category).ThenBy(c => c.Name, StringComparer.CurrentCultureIgnoreCase).ToList();

    public async Task ShareAsync(FileEntry entry, Id who, string name, string text)
    {
        if (await Do(() => service.AskAsync(Asked.Share(who, Words.Joined(Path, entry.Name), text.Trim())))) Note = "Shared with " + name;
        await RefreshAsync();
    }

    public async Task RenameAsync(FileEntry entry, string to)
    {
        // A blank or unchanged name sends nothing but still refreshes.
        if (!string.IsNullOrWhiteSpace(to) && to.Trim() != entry.Name)
            await Do(() => service.AskAsync(Asked.Move(Words.Joined(Path, entry.Name), Words.Joined(Path, to.Trim()))));
        await RefreshAsync();
    }

    public async Task DeleteAsync(FileEntry entry)
    {
        await Do(() => service.AskAsync(Asked.Remove(Words.Joined(Path, entry.Name))));
        await RefreshAsync();
    }

    public async Task<(List<FileVersion> Versions, string? Cannot)> VersionsAsync(string path)
    {
        // A service error returns its message. Any IO failure is taken to mean the service is not
        // running.
        try
        {
            var read = await service.AskAsync(Asked.History(path));
            return (FileHistory.Shown(read.Versions.Select(FileVersion.From)), null);
        }
        catch (ServiceError e) { return (new(), e.Message); }
        catch (IOException) { return (new(), "Cardinal is not running"); }
    }

}
