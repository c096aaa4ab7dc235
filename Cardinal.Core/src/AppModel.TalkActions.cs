using System.ComponentModel;

namespace Cardinal.Core;

public sealed partial class AppModel : INotifyPropertyChanged
{
    /// <summary>
    /// Open a file as it was: cached one per version, under the "open" folder.
    /// </summary>
    public async Task OpenVersionAsync(string path, string name, long version)
    {
        string here = FileHistory.VersionFile(Kept("open"), path, version, name);
        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(here)!);
        string at = Where;
        // The file is opened only if the view is still where it was when the save was asked; after
        // moving elsewhere during the wait, it is saved but not opened.
        if (await Do(() => service.AskAsync(Asked.Save(path, here, version))) && Where == at)
            Opening?.Invoke(here);
    }

    /// <summary>
    /// Go back to what a file was.
    /// </summary>
    public async Task<bool> RestoreVersionAsync(string path, long version)
    {
        bool ok = await Do(() => service.AskAsync(Asked.Restore(path, version)));
        if (ok) Note = "Restored";
        await RefreshAsync();
        return ok;
    }

    /// <summary>What was deleted here.</summary>
    public async Task<(List<DeletedFile> Files, string? Error)> DeletedAsync(string folder)
    {
        // A ServiceError carries the service's own message; an IOException means the service could
        // not be reached.
        try
        {
            var reply = await service.AskAsync(Asked.Deleted(folder));
            return (reply.Files.Select(DeletedFile.From).ToList(), null);
        }
        catch (ServiceError e) { return ([], e.Message); }
        catch (IOException) { return ([], "Cardinal is not running"); }
    }

    /// <summary>
    /// Put a deleted file back. Its id is sent only when more than one deleted file
    /// has that name.
    /// </summary>
    public async Task<bool> UndeleteAsync(string folder, DeletedFile d, IReadOnlyList<DeletedFile> listed)
    {
        // The id is needed only when the name is ambiguous, so listed must be the list d was
        // picked from.
        string path = Words.Joined(folder, d.Name); Id? id = FileHistory.NeedsId(listed, d.Name) ? d.Id : null;
        var request = Asked.Undelete(path, id); Typed.Records.UndeleteReply? reply = null;
        bool ok = await Do(async () => reply = await service.AskAsync(request));
        // The service may put the file back under another path; the requested path is shown when
        // no reply came.
        if (ok) Note = FileHistory.UndeletedNote(d.Name, reply?.Path ?? path);
        await RefreshAsync();
        return ok;
    }

    public async Task NewFolderAsync(string name)
    {
        // A blank name sends nothing but still refreshes; the name is trimmed.
        if (!string.IsNullOrWhiteSpace(name))
            await Do(() => service.AskAsync(Asked.Mkdir(Words.Joined(Path, name.Trim()))));
        await RefreshAsync();
    }

    /// <summary>
    /// The full path of the folder shared with them, or null when there is none.
    /// </summary>
    public async Task<string?> SharedFolderAsync(Id who)
    {
        // An empty folder lists the top level, where categories are marked. Each category costs
        // one more request, and the first file shared with this person wins.
        var categories = await service.AskAsync(new Typed.Asks.Files("", null, null));
        foreach (var category in categories.Files.Where(f => f.Category is true))
        {
            var folder = category.Name;
            var files = await service.AskAsync(new Typed.Asks.Files(folder, null, null));
            var hit = files.Files.FirstOrDefault(f => f.Who is { } w && who.Is(w));
            if (hit is not null) return Words.Joined(folder, hit.Name);
        }
        return null;
    }

    /// <summary>
    /// Put things from the computer's own files into a person's chat or shared folder.
    ///
    /// With a text, the files go with one message and only folders are copied into the
    /// shared folder; without one, everything is copied there.
    /// </summary>
    public async Task ShareFromDiskAsync(IReadOnlyList<string> given, Id who, string name, string text)
    {
        text = text.Trim();
        var shared = given.Select(Followed).ToList();
        var files = shared.Where(File.Exists).ToList();
        // With no text every followed path is copied, even one that exists neither as file nor
        // folder. With text, only existing files go with the message and only existing folders are
        // copied.
        var copied = text.Length == 0 ? shared.ToList() : shared.Where(Directory.Exists).ToList();

        bool ok = true;
        // Without text no message is sent, even when there are files.
        if (text.Length > 0)
            ok = await Do(() => service.AskAsync(new Typed.Asks.Say(
                who.Ref,
                text,
                null,
                files.ToArray(),
                null)));
        if (ok && copied.Count > 0)
        {
            var to = await SharedFolderAsync(who);
            // Returns without refreshing; a message with text has already been sent by now.
            if (to is null) { Note = "There is no folder shared with them yet."; return; }
            // After the first failed copy the rest are skipped, because "ok &&" stops before
            // asking again.
            foreach (string f in copied) ok = ok && await Do(() => service.AskAsync(Asked.Put(f, to)));
        }
        if (ok) Note = $"Shared with {name}";
        await RefreshAsync();
    }

    /// <summary>
    /// The real place a link points at, or the path itself when it is no link.
    /// </summary>
    public static string Followed(string path)
    {
        try
        {
            // A path that is not a folder is treated as a file, even when nothing exists there.
            // ResolveLinkTarget(true) follows the whole chain of links and gives null for a path
            // that is no link.
            FileSystemInfo item = Directory.Exists(path) ? new DirectoryInfo(path) : new FileInfo(path);
            return item.ResolveLinkTarget(true)?.FullName ?? path;
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException) { return path; }
    }

    /// <summary>Files go into the current folder. Folders do not belong there.</summary>
    public async Task DropAsync(IReadOnlyList<string> paths)
    {
        // A category cannot hold files, and an empty drop leaves Note as it was.
        if (Place.Category || paths.Count == 0) return;
        var folders = paths.Where(Directory.Exists).ToList();
        var files = paths.Where(p => !Directory.Exists(p)).ToList();
        if (files.Count > 0) await AddFilesAsync(files);
        if (folders.Count > 0)
        {
            // Trailing separators are trimmed first, otherwise GetFileName would return an empty
            // name.
            string name = System.IO.Path.GetFileName(folders[0].TrimEnd('\\', '/'));
            string skipped = Words.FolderNotAdded(name);
            // AddFilesAsync has already set Note, so the skipped-folder line is appended to it.
            // Only the first folder is named.
            Note = files.Count > 0 ? Note + ". " + skipped : skipped;
        }
    }

    public async Task AddFilesAsync(IReadOnlyList<string> from)
    {
        int added = 0;
        string one = "";
        foreach (string f in from)
            if (await Do(() => service.AskAsync(Asked.Put(f, Path)))) { added++; one = f; }
        // For example, three files given with two accepted gives "Added 2 files".
        Note = added == 1 ? "Added " + System.IO.Path.GetFileName(one) : $"Added {added} files";
        await RefreshAsync();
    }

    public void UpFolder()
    {
        // Paths use '/'. For example "a/b/c" becomes "a/b", and "a" becomes the top level "".
        int cut = Path.LastIndexOf('/');
        Path = cut < 0 ? "" : Path[..cut];
        LeaveLook(); _ = RefreshAsync();
    }

    /// <summary>Send the current talk and its pending reply. False is the service's own answer.</summary>
    public async Task<bool> SendAsync(string text)
    {
        // "\r\n" is replaced before a lone '\r', otherwise each Windows line break would become
        // two newlines.
        text = text.Replace("\r\n", "\n").Replace('\r', '\n');
        // Nothing to send counts as success, so the caller treats the input as done.
        // Whitespace-only text still goes when files are attached.
        if (Current is null) return true;
        if (string.IsNullOrWhiteSpace(text) && attaching.Count == 0) return true;

        // Taken before StopDoing and SendNoFiles clear them.
        var talk = Current;
        var to = replying;
        var changing = editing;
        var files = attaching.ToArray();
        StopDoing();
        // Cleared before the question goes out, not when the answer comes back: a
        // second send started while this one is still waiting would read the same
        // attachment list and put its files on this message as well.
        SendNoFiles();
        // An edit sends only the new text; the reply target and attached files are not used.
        bool sent = changing is not null
            ? await Do(() => service.AskAsync(Asked.EditMessage(talk, changing.Id, text.Trim())))
            : await Do(() => service.AskAsync(Say(talk, text.Trim(), to?.Id, files)));

        if (sent) await RefreshAsync();
        // A talk switched mid-wait must not get the previous one's files and reply
        // back, which would attach this message's files to whatever came next.
        else if (Shows(talk) && replying is null && editing is null && attaching.Count == 0)
        {
            // Edit and reply never both hold, since StartEdit and StartReply each clear the other.
            if (changing is not null) StartEdit(changing);
            else if (to is not null) StartReply(to);
            foreach (string f in files) AddFile(f);
        }
        return sent;
    }

    /// <summary>
    /// Matched by Key and Id rather than by reference.
    /// </summary>
    private bool Shows(Talk talk) => Current is { } t && t.Key == talk.Key && t.Id == talk.Id;

    public void AddFile(string path)
    {
        attaching.Add(path);
        AttachedLine = "Sending with your message: " + string.Join(", ", attaching.Select(f => System.IO.Path.GetFileName(f)));
    }

    public void SendNoFiles()
    {
        attaching.Clear();
        AttachedLine = "";
    }

    /// <summary>
    /// Save an attached file to disk.
    /// </summary>
    public async Task SaveFileAsync(Attached file, string to)
    {
        if (Current is null) return;
        var request = Asked.SaveAttachment(Current, file.MessageId, file.Index, to);
        if (await Do(() => service.AskAsync(request))) Note = "Saved " + System.IO.Path.GetFileName(to);
    }

    public void StartReply(Message m)
    {
        editing = null;
        replying = m;
        // A preview of at most 60 characters: a 100-character text shows its first 60.
        string shown = m.Text.Length > 60 ? m.Text[..60] : m.Text;
        Doing = "Replying to: " + shown;
    }

    public void StartEdit(Message m)
    {
        replying = null;
        editing = m;
        Doing = "Editing your message";
    }

    public void StopDoing()
    {
        replying = null;
        editing = null;
        Doing = "";
    }

    public async Task ReactAsync(Id message, string text)
    {
        if (Current is null) return;
        // Captured so the request names the talk that was open when the call began.
        var t = Current;
        await Do(() => service.AskAsync(Asked.React(t, message, text)));
        await RefreshAsync();
    }

    public async Task TakeBackAsync(Id message)
    {
        if (Current is null) return;
        var t = Current;
        await Do(() => service.AskAsync(Asked.DeleteMessage(t, message)));
        await RefreshAsync();
    }

    public async Task RenameAsync()
    {
        if (Current is not Person p) return;
        var (who, name) = (p.Id, Naming);
        await Do(() => service.AskAsync(Asked.ContactName(who, name)));
        await RefreshAsync();
    }

    /// <summary>Empty returns to the other person's own name.</summary>
    public async Task ClearNameAsync()
    {
        if (Current is not Person p) return;
        await Do(() => service.AskAsync(Asked.ContactName(p.Id, "")));
        await RefreshAsync();
    }

    public async Task SetPictureAsync(Id who, string path)
    {
        if (await Do(() => service.AskAsync(Asked.ContactPicture(who, path))))
            Note = path.Length == 0 ? "" : "Picture set";
        await RefreshAsync();
    }

    /// <summary>Set a person's picture from an image a message sent you.</summary>
    public async Task PictureFromMessageAsync(Attached a)
    {
        if (Current is not Person p) return;
        var dir = Kept("pictures");
        // The name is built from person, message and attachment index, so the same attachment is
        // saved once and reused on later calls.
        var here = System.IO.Path.Combine(dir, $"{p.Id}-{a.MessageId}-{a.Index}-{LocalFile.Name(a.Name)}");
        if (!File.Exists(here))
        {
            Directory.CreateDirectory(dir);
            var request = Asked.SaveAttachment(p, a.MessageId, a.Index, here);
            // When the save fails the picture is left as it was and nothing is refreshed.
            if (!await Do(() => service.AskAsync(request))) return;
        }
        await SetPictureAsync(p.Id, here);
    }

    public async Task SaveMyNameAsync()
    {
        string n = MyName.Trim();
        // A blank name is not sent and nothing is refreshed.
        if (n.Length == 0) return;
        if (await Do(() => service.AskAsync(Asked.MyName(n)))) Note = "Your name is changed on all your devices.";
        await RefreshAsync();
    }

    public async Task RenameDeviceAsync(Device d, string name)
    {
        var request = Asked.DeviceRename(d.Key, name.Trim());
        await Do(() => service.AskAsync(request));
        await RefreshAsync();
    }

    /// <summary>
    /// Put the chat's name into the Naming field, when it has changed.
    /// </summary>
    private void FillNaming()
    {
        if (Current is not Person) return;
        // Naming is refilled when another chat opens, or when it still holds the name filled last
        // time, so an edit the user has typed into Naming for this chat is kept across refreshes.
        if (named.Item1 != Current.Id || Naming == named.Item2) Naming = Current.Name;
        // Remembers which chat and name were filled, so the next call can tell a user edit from a
        // stale value.
        named = (Current.Id, Current.Name);
    }

    public async Task RegardAsync(string setting)
    {
        if (Current is not Person p) return;
        var who = p.Id;
        await Do(() => service.AskAsync(Asked.ContactSetting(who, setting)));
        await RefreshAsync();
    }

    /// <summary>
    /// Answer the question the service asks about the network.
    /// </summary>
    public async Task AnswerNetworkAsync(bool mine)
    {
        // The question is hidden before the answer is sent, so it stays hidden even if the request
        // fails.
        Network = Network with { Ask = false };
        await Do(() => service.AskAsync(Asked.Network(mine)));
        await RefreshAsync();
        Redraw(nameof(Network));
    }

    private void Redraw(string property) => PropertyChanged?.Invoke(this, new(property));

    public async Task SetRoutersAsync(bool on, bool thisDevice)
    {
        var request = Asked.Router(on, thisDevice);
        await Do(async () => Routers = Core.Routers.From(await service.AskAsync(request)));
        await RefreshAsync();
        Redraw(nameof(Routers));
    }

    public async Task SetReadMarkersAsync(bool on)
    {
        await Do(async () => ReadMarkersOn = (await service.AskAsync(Asked.ReadMarkers(on))).On);
        await RefreshAsync();
        Redraw(nameof(ReadMarkersOn));
    }

    public async Task TellWhereAsync(bool yes)
    {
        if (Current is not Person p) return;
        var (who, name) = (p.Id, p.Name);
        await Do(async () =>
        {
            string? line = Words.NamedLine((await service.AskAsync(Asked.ContactSetting(who, yes ? "name-hosts" : "no-hosts"))).Named, name, null);
            if (line is not null) Note = line;
        });
        await RefreshAsync();
        PropertyChanged?.Invoke(this, new(nameof(Current)));
    }

    /// <summary>Take one device of the person out.</summary>
    public async Task TakeOutAsync(string device)
    {
        if (Current is not Person p) return;
        var (who, name) = (p.Id, p.Name);
        await Do(async () =>
        {
            string? line = Words.NamedLine((await service.AskAsync(Asked.ContactHostOut(who, device))).Named, name, device);
            if (line is not null) Note = line;
        });
        await RefreshAsync();
    }

    /// <summary>
    /// Ask before hiding the open person, leaving what you share with them as it is.
    /// </summary>
    public void AskToRefuse()
    {
        if (Current is Person)
            RefuseAsks = $"This ends everything with {Current.Name} and hides them. They are not told. What you already shared stays shared.";
    }

    public void CancelRefuse() => RefuseAsks = "";

    /// <summary>
    /// Hide the open person, what you shared stays shared. Nothing is said to them.
    /// </summary>
    public async Task RefuseAsync()
    {
        if (Current is not Person) return;
        var (who, name) = (Current.Id, Current.Name);
        if (await Do(async () =>
        {
            var it = await service.AskAsync(Asked.ContactSetting(who, "refuse"));
            stillSees = Asking.StillSees(name, who, it);
        }))
        {
            // Once refused, the chat with them is closed.
            Show(Page.Nobody, null);
            Note = name + " refused. They are not told.";
        }
    }

    /// <summary>
    /// A new group and whoever is picked for it. The group opens once made.
    /// </summary>
    public async Task NewGroupAsync(string name, IReadOnlyList<Id> people)
    {
        if (string.IsNullOrWhiteSpace(name)) return;
        // On failure made stays null and the group list is still refreshed.
        Id? made = null;
        await Do(async () =>
        {
            var reply = await service.AskAsync(Asked.GroupCreate(name.Trim(), people));
            made = new Id(reply.Group);
        });
        await ShowGroupAsync(made);
    }

    private async Task ShowGroupAsync(Id? id)
    {
        await RefreshAsync();
        // The group opens only if it appears in the refreshed list.
        if (Groups.FirstOrDefault(g => g.Id == id) is { } g) Show(Page.Chat, g);
    }

    /// <summary>
    /// The candidates to add to the open group.
    ///
    /// Someone already in the group is left out.
    /// </summary>
    public async Task<List<(string Name, Id Id, string Category)>> AddableAsync()
    {
        var sharable = await SharableAsync();
        var inIt = Members.Select(m => m.Id).ToHashSet();
        return sharable.Where(p => !inIt.Contains(p.Id)).ToList();
    }

    public async Task AddPeopleAsync(IReadOnlyList<Id> people)
    {
        if (Current is not Group g || people.Count == 0) return;
        await Do(() => service.AskAsync(Asked.GroupAdd(g.Id, people)));
        await RefreshAsync();
    }

    public async Task RemoveAsync(Member m)
    {
        if (Current is not Group g) return;
        if (await Do(() => service.AskAsync(Asked.GroupRemove(g.Id, m.Called)))) Note = Succession.TakenOutLine(m.Name, g.Name);
        await RefreshAsync();
    }

    public async Task ChangeRoleAsync(Member m, string role)
    {
        // Choosing the role the member already has sends nothing.
        if (Current is not Group g || role == m.Role) return;
        if (await Do(() => service.AskAsync(Asked.GroupRole(g.Id, m.Called, role)))) Note = Succession.RoleChangedLine(m.Name, role, g.Name);
        await RefreshAsync();
    }

    /// <summary>
    /// Act on a note the group shows: post again, mark a move seen, or confirm a move.
    /// </summary>
    public async Task GroupNoteAsync(GroupNote note)
    {
        if (Current is not Group g) return;
        switch (note.Act)
        {
            case NoteAct.PostAgain:
                await Do(() => service.AskAsync(Asked.PostAgain(g.Id))); break;
            case NoteAct.Seen:
                await Do(() => service.AskAsync(Asked.MovedSeen(g.Id))); break;
            case NoteAct.Confirm:
                await Do(() => service.AskAsync(Asked.ConfirmMove(g.Id, note.Moves, note.MovesTo))); break;
        }
        await RefreshAsync();
    }

    public async Task ShareHereAsync(bool share)
    {
        if (Current is not Group g) return;
        await Do(async () => { var reply = await service.AskAsync(Asked.GroupReach(g.Id, share)); TellIfWaiting(reply, g.Name); });
        await RefreshAsync();
        PropertyChanged?.Invoke(this, new(nameof(Current)));
    }

    public async Task AskLeaveAsync()
    {
        if (Current is not Group g) return;
        LeaveAsk ask;
        // A ServiceError falls back to a plain leave question; other errors are not caught here.
        try { var reply = await service.AskAsync(Asked.GroupLeaving(g.Id)); ask = LeaveAsk.From(reply, g.Id, g.Name); }
        catch (ServiceError) { ask = LeaveAsk.Plain(g.Id, g.Name); }
        await NoteLeavingAsync(g);
        // Choices from an earlier leave are cleared before the new question shows.
        chosenAdmins = [];
        LeavingAsk = ask;
        LeaveStep = Leaving.First(ask);
    }

    public void StopLeaving()
    {
        LeaveNote = "";
        LeavingAsk = null;
        LeaveStep = LeaveStep.None;
        chosenAdmins = [];
    }

    /// <summary>The administrators chosen while leaving.</summary>
    public async Task ChoseAdminsAsync(IReadOnlyList<Member> chosen)
    {
        if (LeavingAsk is not { } ask || chosen.Count == 0) return;
        chosenAdmins = chosen.Select(m => m.Id).ToList();
        // At the Warn step the group is not left yet; leaving waits for the warning to be
        // answered.
        if (Leaving.AfterChoosing(ask) == LeaveStep.Warn) LeaveStep = LeaveStep.Warn;
        else await LeaveGroupAsync();
    }

    /// <summary>
    /// Leave the open group, with the administrators chosen to look after it.
    /// </summary>
    public async Task LeaveGroupAsync(bool anyway = false)
    {
        if (Current is not Group g) return;
        // Chosen administrators are sent only while a leave is being asked and at least one was
        // chosen; otherwise the service gets null.
        List<Id>? by = LeavingAsk is not null && chosenAdmins.Count > 0 ? chosenAdmins : null;
        Typed.Records.GroupLeaveReply? reply = null;
        var request = Asked.GroupLeave(g.Id, by, anyway);
        if (await Do(async () => reply = await service.AskAsync(request)))
        {
            StopLeaving(); chosenAdmins = []; Show(Page.Nobody, null);
            // Empty administrator entries are dropped; no reply gives an empty list.
            string after = Leaving.LookAfterItNow(reply?.Admins.Where(a => a.Length > 0).ToList() ?? []);
            if (after.Length > 0) Note = after;
        }
    }
}
