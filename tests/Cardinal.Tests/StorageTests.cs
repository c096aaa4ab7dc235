/*
 * Tests history storage on one device. Files are added and deleted, then the settings page reports
 * usage, takes a keep-history choice for the device or one chat, and empties history after a
 * confirmation. With "v1" (2 bytes) replaced by "v22" (3 bytes), and "12345" (5 bytes) added then
 * deleted, the files count 3 bytes. The history counts 2 + 5 = 7 bytes.
 */
using Cardinal.Core;

namespace Cardinal.Tests;

public class StorageTests
{
    [Fact]
    public async Task History_is_kept_for_a_number_of_days_or_for_good_and_emptied_once_confirmed()
    {
        await using var stand = new Stand("ann", "bo");
        var ann = await stand.Person("ann", "Ann");
        await Stand.Meet(ann, await stand.Person("bo", "Bo"));
        ann.Show(Page.Files);
        await ann.RefreshAsync();
        var plan = Path.Combine(stand.Folder, "plan.txt");
        File.WriteAllText(plan, "v1");
        await ann.AddFilesAsync([plan]);
        File.WriteAllText(plan, "v22");
        await ann.AddFilesAsync([plan]);
        var old = Path.Combine(stand.Folder, "old.txt");
        File.WriteAllText(old, "12345");
        await ann.AddFilesAsync([old]);
        await ann.DeleteAsync(ann.Files.Single(f => f.Name == "old.txt"));

        ann.Show(Page.Settings);
        await ann.RefreshAsync();
        Assert.Equal(["Bo"], ann.ChatUsages.Select(u => u.Name));
        Assert.Equal("Your files: Files 3 bytes, history 7 bytes, log 0 bytes", ann.OtherUsages.Single().ToString());
        // A phrase is refused; the number of days, once trimmed of spaces, is taken.
        Assert.False(await ann.KeepHistoryAsync("a month"));
        Assert.Equal("Give a number of days, like 30.", ann.HistorySaid);
        Assert.True(await ann.KeepHistoryAsync(" 30 "));
        Assert.Equal(("History is kept for 30 days on this device.", "30 days"), (ann.HistorySaid, ann.KeepsHistory));
        Assert.Equal("History kept for 30 days", ann.OtherUsages.Single().Keeps);
        // Passing a chat's usage sets keeping for that chat alone, while the device-wide setting
        // stays at 30 days.
        Assert.True(await ann.KeepHistoryAsync("forever", ann.ChatUsages.Single()));
        Assert.Equal(("All history of Bo is kept on this device.", "All history kept"), (ann.HistorySaid, ann.ChatUsages.Single().Keeps));

        // Passing null asks to empty the history of the whole device rather than of one chat.
        ann.AskEmpty(null);
        Assert.Equal("Empty all history on this device now? It cannot be undone.", ann.EmptyAsked);
        await ann.ConfirmEmptyAsync();
        // The whole 7 bytes of history counted earlier are dropped, and the usage line shows none.
        Assert.Equal("Dropped 7 bytes of history on this device.", ann.HistorySaid);
        Assert.Equal(0, ann.OtherUsages.Single().History);
    }
}
