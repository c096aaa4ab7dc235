/*
 * Checks chat: unread counts and read markers, files sent with a message, replies, edits,
 * reactions, taking back, and refused sends. TwoAsync opens each contact's chat with the other, so
 * SendAsync on one and RefreshAsync on the other carry a message across. The stand is disposed by
 * each test through await using.
 */
using Cardinal.Core;

namespace Cardinal.Tests;

public class MessageTests
{
    internal static async Task<(Stand, AppModel Ann, AppModel Bo)> TwoAsync()
    {
        var (stand, ann, bo) = await Stand.ContactsAsync();
        // Each has a single chat, the one with the other contact.
        ann.Show(Page.Chat, ann.Talks.Single());
        bo.Show(Page.Chat, bo.Talks.Single());
        return (stand, ann, bo);
    }

    [Fact]
    public async Task A_chat_with_news_is_listed_unread_and_opening_it_reads_it()
    {
        var (stand, ann, bo) = await TwoAsync();
        await using var _ = stand;
        // Bo leaves the chat, so Ann's message counts as unread for him.
        bo.Show(Page.Nobody);
        await ann.SendAsync("Are you coming?");

        await bo.RefreshAsync();
        var chat = bo.Talks.Single();
        Assert.Equal((1, "Are you coming?"), (chat.Unread, chat.Preview));
        bo.Show(Page.Chat, chat);
        await bo.RefreshAsync();
        Assert.Equal(["Are you coming?"], bo.Messages.Select(m => m.Text));

        await ann.RefreshAsync();
        // Bo opening the chat marks it read, which Ann sees on refresh.
        Assert.Equal("read", ann.Messages.Single().State);
        await bo.RefreshAsync();
        Assert.Equal(0, bo.Talks.Single().Unread);

        // With read markers off, what Bo reads is not shown as read.
        await bo.SetReadMarkersAsync(false);
        Assert.False(bo.ReadMarkersOn);
        await ann.SendAsync("Hello?");
        await bo.RefreshAsync();
        await ann.RefreshAsync();
        // With markers off, the first message stays read and the new one only sent.
        Assert.Equal(["read", "sent"], ann.Messages.Select(m => m.State));
    }

    [Fact]
    public async Task A_message_goes_with_a_file_as_a_reply_and_is_edited()
    {
        var (stand, ann, bo) = await TwoAsync();
        await using var _ = stand;
        var list = Path.Combine(stand.Folder, "list.txt");
        File.WriteAllText(list, "milk, eggs");

        // AddFile attaches the file to the next message sent.
        ann.AddFile(list);
        Assert.Equal("Sending with your message: list.txt", ann.AttachedLine);
        await ann.SendAsync("The list");
        await bo.RefreshAsync();
        var sent = bo.Messages.Single();
        Assert.Equal(["list.txt"], sent.Files.Select(f => f.Name));
        var saved = Path.Combine(stand.Folder, "saved", "list.txt");
        // SaveFileAsync writes the received file to the path given, so its text can be compared.
        await bo.SaveFileAsync(sent.Files[0], saved);
        Assert.Equal(("Saved list.txt", "milk, eggs"), (bo.Note, File.ReadAllText(saved)));

        // StartReply makes the next send a reply, quoting Ann's message as "You: The list" on her
        // side.
        bo.StartReply(sent);
        await bo.SendAsync("Got it");
        await ann.RefreshAsync();
        Assert.Equal("Bo: Got it", $"{ann.Messages[1].Sender}: {ann.Messages[1].Text}");
        Assert.Equal("You: The list", ann.Messages[1].Quote);

        // StartEdit makes the next send replace the first message, which Bo then sees marked
        // Edited.
        ann.StartEdit(ann.Messages[0]);
        await ann.SendAsync("The list, with bread");
        await bo.RefreshAsync();
        Assert.Equal(("The list, with bread", true), (bo.Messages[0].Text, bo.Messages[0].Edited));
    }

    [Fact]
    public async Task A_reaction_shows_on_both_sides_and_a_message_taken_back_is_gone_for_both()
    {
        var (stand, ann, bo) = await TwoAsync();
        await using var _ = stand;
        await ann.SendAsync("Lunch?");
        await ann.SendAsync("At noon");
        await bo.RefreshAsync();

        await bo.ReactAsync(bo.Messages[0].Id, "👍");
        await ann.RefreshAsync();
        Assert.Equal("👍", ann.Messages[0].Shown.Single().Label);
        // An empty reaction removes Bo's reaction.
        await bo.ReactAsync(bo.Messages[0].Id, "");
        Assert.Empty(bo.Messages[0].Shown);

        // Taking back the second message removes it from Bo's list too.
        await ann.TakeBackAsync(ann.Messages[1].Id);
        await bo.RefreshAsync();
        Assert.Equal(["Lunch?"], bo.Messages.Select(m => m.Text));
    }

    [Fact]
    public async Task Nothing_to_send_sends_nothing_and_only_the_writer_may_change_a_message()
    {
        var (stand, ann, bo) = await TwoAsync();
        await using var _ = stand;
        // Text of only whitespace sends nothing, yet the call still returns true.
        Assert.True(await ann.SendAsync("  \r\n "));
        await ann.SendAsync("Mine");
        await bo.RefreshAsync();

        bo.StartEdit(bo.Messages.Single());
        // Bo starts editing Ann's message. The send is refused with false and the text stays
        // unchanged.
        Assert.False(await bo.SendAsync("Not yours"));
        Assert.Equal("Only its writer can change a message.", bo.Note);
        Assert.Equal("Mine", bo.Messages.Single().Text);
    }
}
