/*
 * Tests the encoding between the window and the backend. Requests and replies go through Wire and
 * come back equal, and ServiceLink joins a paged answer into one. An error reply becomes a
 * ServiceError carrying the backend's words, its status and its position. Pages is a fake
 * connection: it decodes each sent request, asks the test for a reply, and queues it for the next
 * receive.
 */
using Cardinal.Core;
using Cardinal.Core.Typed;
using Cardinal.Stand;
using static Cardinal.Core.Typed.Records;

namespace Cardinal.Tests;

public class WireTests
{
    /// <summary>
    /// Each message gets the given id byte and text, a time of 1000 plus the id, one attachment and
    /// one reaction, so messages differ only by id, text and time.
    /// </summary>
    static Records.Message Said(byte id, string text) =>
        new([new Attachment("a.txt", 12, "text/plain")], false, "Ann", [id], false, null!, [new Reaction(2, true, "👍")], null, null!, "sent", text, 1000 + id);

    [Fact]
    public void A_request_and_a_reply_come_back_equal()
    {
        var asked = new Asks.Say(Ref.Of([1, 2, 3]), "hello", Ref.Of("typed"), ["/tmp/a.txt", "/tmp/b.txt"], null);
        Assert.Equal(asked, Requests.Read(Wire.Encode(asked)));

        var reply = new MessagesReply(null!, [Said(1, "one"), Said(2, "two")], "Ann", false, null!);
        // The reply is decoded by the request it answers, which tells Wire what type of reply to
        // read.
        Assert.Equal(reply, Wire.Reply(new Asks.Messages(), Wire.EncodeReply(reply)));
    }

    [Fact]
    public async Task A_paged_answer_is_joined_from_its_pages()
    {
        // The newest page first; the one before it is asked for from its first message.
        var link = new ServiceLink(_ => Task.FromResult<Connection>(new Pages(request => ((Asks.Messages)request).Before switch
        {
            null => new MessagesReply(null!, [Said(3, "three"), Said(4, "four")], "Ann", true, [3]),
            Ref.Id { Bytes: [3] } => new MessagesReply(null!, [Said(1, "one"), Said(2, "two")], "Ann", false, null!),
            var other => throw new InvalidOperationException("asked before " + other),
        })));

        var whole = await link.AskAsync(new Asks.Messages(Ref.Of([9]), null, null, null));

        // The older page comes first, and the joined answer says there is nothing more.
        Assert.Equal(["one", "two", "three", "four"], whole.Messages.Select(m => m.Text));
        Assert.False(whole.More);
        Assert.Null(whole.Next);
    }

    [Fact]
    public void An_error_reply_is_a_ServiceError_in_the_service_words()
    {
        var e = Assert.Throws<ServiceError>(() =>
            Wire.Reply(new Asks.Accept(), Requests.Error(Statuses.NeedsFor, "Say whom this is for.", 7)));
        Assert.Equal("Say whom this is for.", e.Message);
        Assert.True(e.NeedsFor);
        Assert.Equal(7, e.At);
        // With no words of its own, the status is named.
        Assert.Equal("failed", Assert.Throws<ServiceError>(() => Wire.Reply(new Asks.Hello(), Requests.Error(Statuses.Failed, ""))).Message);
    }

    // One connection that answers each request as the test says, one page at a time.
    sealed class Pages(Func<WireRecord, WireRecord> answer) : Connection
    {
        readonly Queue<byte[]> replies = new();
        public override Task SendAsync(byte[] message, CancellationToken ct = default)
        {
            // Answering at send time means a receive only ever follows the send it answers; a
            // receive with nothing queued would throw from Dequeue.
            replies.Enqueue(Wire.EncodeReply(answer(Requests.Read(message)!)));
            return Task.CompletedTask;
        }
        public override Task<byte[]?> ReceiveAsync(CancellationToken ct = default) => Task.FromResult<byte[]?>(replies.Dequeue());
        public override ValueTask DisposeAsync() => ValueTask.CompletedTask;
    }
}
