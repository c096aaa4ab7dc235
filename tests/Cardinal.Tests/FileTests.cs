/*
 * Checks the files page against two contacts set up by Stand.ContactsAsync: browsing, adding,
 * dropping, saving, renaming, sharing, versions, deletion and sending files from disk. OnDisk
 * writes real files under the stand's folder so they can be handed to AddFilesAsync, DropAsync and
 * ShareFromDiskAsync. BrowseAsync puts a model on the files page and walks down into folders by
 * name. Each check reads the model's Files list, its Note, or a file on disk whose path came from
 * the Opening event or a save. Each test disposes its stand through await using, after all the
 * models are done with it.
 */
using Cardinal.Core;

namespace Cardinal.Tests;

public class FileTests
{
    // A file on this computer's disk.
    internal static string OnDisk(Stand stand, string name, string text)
    {
        // The "disk" subfolder keeps source files apart from the rest of the stand's folder. A
        // name may hold a folder part, as "rome/day1.txt", so the directory comes from the full
        // path and not from "disk" alone.
        var path = Path.Combine(stand.Folder, "disk", name);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        // WriteAllText replaces any earlier text, so writing the same name again gives a new
        // version of that file, as with plan.txt and notes.txt below.
        File.WriteAllText(path, text);
        return path;
    }

    // Opens the files page and the folders named, one inside the other, as a double-click does.
    internal static async Task BrowseAsync(AppModel m, params string[] folders)
    {
        // The page is shown and refreshed before Files is read. Single fails the test if a folder
        // named is missing or appears twice.
        m.Show(Page.Files);
        await m.RefreshAsync();
        foreach (var folder in folders) await m.OpenAsync(m.Files.Single(f => f.Name == folder));
    }

    [Fact]
    public async Task Files_shared_with_a_contact_are_browsed_and_opened_on_their_side()
    {
        // The stand is disposed when the test ends, so both models can be used up to the last
        // assert.
        var (stand, ann, bo) = await Stand.ContactsAsync();
        await using var _ = stand;
        await BrowseAsync(ann, "People", "Bo");
        // Ann is inside People/Bo, so both files land in the folder she shares with Bo.
        await ann.AddFilesAsync([OnDisk(stand, "plan.txt", "Monday"), OnDisk(stand, "map.png", "not really a picture")]);

        // The stub copies the file itself as its thumbnail and reports success, so the thumbnail's
        // text is the file's text, as checked a few lines down.
        bo.MakeThumb = (from, pdf, to, size) => { File.Copy(from, to, true); return Task.FromResult(true); };
        await BrowseAsync(bo);
        Assert.Equal(["People", "Groups", "Your devices"], bo.Files.Select(f => f.Name));
        Assert.Equal(("Files", "Your Cardinal folder, the same on every device you own"), (bo.FilesTitle, bo.FilesNote));
        // Files[0] at the top is People, and inside it Ann is Bo's only entry.
        await bo.OpenAsync(bo.Files[0]);
        await bo.OpenAsync(bo.Files.Single());
        Assert.Equal(("Ann", "Shared with Ann: you both see what is here"), (bo.FilesTitle, bo.FilesNote));
        // map.png comes first, although plan.txt was added first.
        Assert.Equal(["map.png", "plan.txt"], bo.Files.Select(f => f.Name));
        // Thumbnails come later than the list, so this polls until the first entry has one.
        await StartTests.Until(() => bo.Files[0].HasThumb);
        Assert.Equal("not really a picture", File.ReadAllText(bo.Files[0].Thumb!));

        string? opened = null;
        // Opening hands over the path of the copy that was opened, so its text can be read back.
        bo.Opening += file => opened = file;
        await bo.OpenAsync(bo.Files[1]);
        Assert.Equal("Monday", File.ReadAllText(opened!));

        // Changed on both sides from the one Bo opened, the file keeps both until one is chosen.
        await ann.AddFilesAsync([OnDisk(stand, "plan.txt", "Tuesday")]);
        await bo.AddFilesAsync([OnDisk(stand, "plan.txt", "Monday, at ten")]);
        Assert.Equal("1 file has two versions. Open it to choose.", bo.TwoVersions);
        // The path is taken from Bo's files root. A true result is the one this check expects
        // after choosing version 2.
        Assert.True(await bo.RestoreVersionAsync("People/Ann/plan.txt", 2));
        Assert.Equal("", bo.TwoVersions);

        // A file taken away since the list was drawn is not opened, and the list catches up.
        opened = null;
        // Ann's model is still inside People/Bo from the earlier browse, so her list holds the
        // shared plan.txt.
        await ann.DeleteAsync(ann.Files.Single(f => f.Name == "plan.txt"));
        // Bo's list still shows plan.txt at index 1 from before the deletion.
        await bo.OpenAsync(bo.Files[1]);
        Assert.Equal(("plan.txt is not there any more.", null), (bo.Note, opened));
        Assert.Equal(["map.png"], bo.Files.Select(f => f.Name));
        // UpFolder goes up one level, from Ann to People, and the refresh makes that show.
        bo.UpFolder();
        await bo.RefreshAsync();
        Assert.Equal("People", bo.FilesTitle);
    }

    [Fact]
    public async Task Files_and_a_folder_are_added_and_a_folder_with_no_name_or_a_drop_on_a_category_adds_nothing()
    {
        // Only Ann is used here, so Bo's model is discarded.
        var (stand, ann, _) = await Stand.ContactsAsync();
        await using var __ = stand;
        await BrowseAsync(ann);
        await ann.AddFilesAsync([OnDisk(stand, "a.txt", "a"), OnDisk(stand, "b.txt", "b")]);
        Assert.Equal("Added 2 files", ann.Note);
        // The name is trimmed to "Trips". A name of spaces only makes no folder, as the next
        // assert shows.
        await ann.NewFolderAsync(" Trips ");
        await ann.NewFolderAsync("  ");
        // The three categories come first, then the new folder, then the files.
        Assert.Equal(["People", "Groups", "Your devices", "Trips", "a.txt", "b.txt"], ann.Files.Select(f => f.Name));

        await ann.OpenAsync(ann.Files.Single(f => f.Name == "Trips"));
        OnDisk(stand, "rome/day1.txt", "Forum");
        // The drop mixes a file and a folder. The file is added and the folder is left out with
        // advice in the Note.
        await ann.DropAsync([OnDisk(stand, "c.txt", "c"), Path.Combine(stand.Folder, "disk", "rome")]);
        Assert.Equal("Added c.txt. Folders are not added: open rome and drop the files in it", ann.Note);
        Assert.Equal(["c.txt"], ann.Files.Select(f => f.Name));

        await BrowseAsync(ann, "People");
        // People is a category, so a file dropped there is not added and only Bo is listed.
        await ann.DropAsync([OnDisk(stand, "d.txt", "d")]);
        Assert.Equal(["Bo"], ann.Files.Select(f => f.Name));
    }

    [Fact]
    public async Task A_file_is_saved_as_saved_to_your_files_shared_renamed_and_deleted()
    {
        var (stand, ann, bo) = await Stand.ContactsAsync();
        await using var _ = stand;
        // Bo adds menu.txt to the folder he shares with Ann, so Ann sees it under People/Bo.
        await BrowseAsync(bo, "People", "Ann");
        await bo.AddFilesAsync([OnDisk(stand, "menu.txt", "soup")]);
        await BrowseAsync(ann, "People", "Bo");
        var menu = ann.Files.Single();

        var copy = Path.Combine(stand.Folder, "saved", "menu.txt");
        // SaveAsAsync writes the file to a chosen path outside Cardinal's folders.
        await ann.SaveAsAsync(menu, copy);
        Assert.Equal(("Saved menu.txt", "soup"), (ann.Note, File.ReadAllText(copy)));
        // SaveToMineAsync copies it into Ann's own files, where it shows at the top level after
        // the next browse.
        await ann.SaveToMineAsync(menu);
        Assert.Equal("Saved to your files", ann.Note);

        await BrowseAsync(ann);
        menu = ann.Files.Single(f => f.Name == "menu.txt");
        // A blank name and the same name leave the file as it is. The padded name is trimmed, so
        // only one rename takes effect.
        await ann.RenameAsync(menu, "  ");
        await ann.RenameAsync(menu, menu.Name);
        await ann.RenameAsync(menu, " lunch.txt ");
        // After the rename, lunch.txt is the only entry that is not a category.
        var lunch = ann.Files.Single(f => !f.Category);
        Assert.Equal("lunch.txt", lunch.Name);
        // The message is trimmed too. Bo's chat later shows "For Friday".
        await ann.ShareAsync(lunch, ann.People.Single().Id, "Bo", " For Friday ");
        Assert.Equal("Shared with Bo", ann.Note);
        await ann.DeleteAsync(lunch);
        Assert.DoesNotContain(ann.Files, f => f.Name == "lunch.txt");

        await bo.RefreshAsync();
        // Bo now sees both files in the shared folder: menu.txt, which he added, and lunch.txt,
        // which Ann shared.
        Assert.Equal(["lunch.txt", "menu.txt"], bo.Files.Select(f => f.Name));
        bo.Show(Page.Chat, bo.Talks.Single());
        await bo.RefreshAsync();
        Assert.Equal("For Friday", bo.Messages.Single().Text);
    }

    [Fact]
    public async Task Versions_are_listed_opened_and_restored_and_a_deleted_file_comes_back()
    {
        var (stand, ann, _) = await Stand.ContactsAsync();
        await using var __ = stand;
        await BrowseAsync(ann);
        // The same path is added twice with different text, making versions 1 and 2 of notes.txt.
        var notes = OnDisk(stand, "notes.txt", "first");
        await ann.AddFilesAsync([notes]);
        File.WriteAllText(notes, "second");
        await ann.AddFilesAsync([notes]);

        var (versions, cannot) = await ann.VersionsAsync("notes.txt");
        Assert.Null(cannot);
        // Versions are listed newest first.
        Assert.Equal([2L, 1L], versions.Select(v => v.Version));
        Assert.EndsWith("Now", FileHistory.VersionTitle(versions[0], DateTime.Now));
        Assert.StartsWith("From ann", FileHistory.VersionLine(versions[0]));
        string? opened = null;
        ann.Opening += file => opened = file;
        // Version 1 is opened twice, and the assert checks that the second time gives the same
        // path as the first.
        await ann.OpenVersionAsync("notes.txt", "notes.txt", 1);
        var first = opened;
        await ann.OpenVersionAsync("notes.txt", "notes.txt", 1);
        Assert.Equal((first, "first"), (opened, File.ReadAllText(opened!)));
        // Restoring version 1 adds a new version 3 rather than removing version 2.
        Assert.True(await ann.RestoreVersionAsync("notes.txt", 1));
        Assert.Equal("Restored", ann.Note);
        Assert.Equal([3L, 2L, 1L], (await ann.VersionsAsync("notes.txt")).Versions.Select(v => v.Version));

        // Two files of one name deleted: the one picked is the one put back.
        await ann.DeleteAsync(ann.Files.Single(f => f.Name == "notes.txt"));
        // The second notes.txt has different text, so the two deleted files can be told apart
        // after the undelete.
        File.WriteAllText(notes, "another");
        await ann.AddFilesAsync([notes]);
        await ann.DeleteAsync(ann.Files.Single(f => f.Name == "notes.txt"));
        // The empty string is the top folder of Ann's files. Error is null when the listing works.
        var (deleted, error) = await ann.DeletedAsync("");
        Assert.Null(error);
        Assert.Equal(2, deleted.Count(d => d.Name == "notes.txt" && d.Mine));
        // deleted[0] is the notes.txt put back. Reading "first" below shows it is the earlier of
        // the two deleted.
        Assert.True(await ann.UndeleteAsync("", deleted[0], deleted));
        Assert.Equal("Restored notes.txt", ann.Note);
        await ann.OpenAsync(ann.Files.Single(f => f.Name == "notes.txt"));
        Assert.Equal("first", File.ReadAllText(opened!));
    }

    [Fact]
    public async Task Files_sent_to_Cardinal_go_to_the_folder_shared_with_the_one_picked_or_with_a_message()
    {
        var (stand, ann, bo) = await Stand.ContactsAsync();
        await using var _ = stand;
        // SharableAsync lists whom Ann can share with. Bo is the only one here, and his name and
        // id are kept for each call below.
        var (name, id, _) = (await ann.SharableAsync()).Single();
        // An empty message sends no chat message. The file goes into the folder shared with Bo.
        await ann.ShareFromDiskAsync([OnDisk(stand, "song.mp3", "la")], id, name, "");
        Assert.Equal("Shared with Bo", ann.Note);
        OnDisk(stand, "trip/rome.txt", "Forum");
        // With a message, the file goes with that message in the chat, while the folder trip goes
        // into the shared folder with its contents.
        await ann.ShareFromDiskAsync([OnDisk(stand, "ticket.pdf", "seat 4"), Path.Combine(stand.Folder, "disk", "trip")], id, name, "For the trip");

        await BrowseAsync(bo, "People", "Ann");
        // ticket.pdf went with the message, so only song.mp3 and trip are in the folder.
        Assert.Equal(["song.mp3", "trip"], bo.Files.Select(f => f.Name));
        await bo.OpenAsync(bo.Files[1]);
        Assert.Equal(["rome.txt"], bo.Files.Select(f => f.Name));
        bo.Show(Page.Chat, bo.Talks.Single());
        await bo.RefreshAsync();
        Assert.Equal(("For the trip", "ticket.pdf"), (bo.Messages.Single().Text, bo.Messages.Single().Files.Single().Name));

        // Nothing is shared with someone reached for hosting only.
        ann.Show(Page.Chat, ann.Talks.Single());
        // RegardAsync("hosts-only") changes how Ann treats Bo, after which sharing with him finds
        // no folder.
        await ann.RegardAsync("hosts-only");
        await ann.ShareFromDiskAsync([OnDisk(stand, "more.txt", "hi")], id, name, "");
        Assert.Equal("There is no folder shared with them yet.", ann.Note);
    }
}
