// Part of the stand-in for Cardinal's backend service (see Program.cs): conversations. A message
// said on one device is in the conversation on every device of everyone in it; files sent with it
// are read from the sender's disk and written where a receiver saves them.
using Cardinal.Core.Typed;
using static Cardinal.Core.Typed.Records;

namespace Cardinal.Stand;

/// <summary>One conversation: between two contacts, or a group's.</summary>
public sealed class Chat
{
    public List<Said> Said { get; } = new();
}

/// <summary>One message, and who has read it: for each reader, whether they show that they have.</summary>
public sealed class Said(byte[] id, Person from, string text, long time, byte[]? replyTo, List<(string Name, string Type, byte[] Bytes)> files)
{
    public byte[] Id { get; } = id;
    public Person From { get; } = from;
    public string Text { get; set; } = text;
    public long Time { get; } = time;
    public byte[]? ReplyTo { get; } = replyTo;
    public List<(string Name, string Type, byte[] Bytes)> Files { get; } = files;
    public Dictionary<Person, string> Reactions { get; } = new();
    public Dictionary<Person, bool> ReadBy { get; } = new();
    public bool Edited { get; set; }
}

public sealed partial class World
{
    WireRecord? AnswerMessages(Device d, WireRecord request)
    {
        switch (request)
        {
            case Asks.Conversations:
                var me = Owner(d);
                return new ConversationsReply(me.Contacts.Values.Where(k => !k.Refused).Select(k => new Conversation(
                    Online(k.Who), k.Who.Id, true, Last(me, k.Chat), NameOf(k), false, k.Name is not null, k.Picture,
                    new ContactReach(HostsNamedTo(me, k).ToList(), k.NamesHosts == false, k.NamesHosts == true, false), false, k.Who.Name, k.Trusted, Unread(me, k.Chat))).ToList(), false, null);
            case Asks.Messages m:
                var (p, chat, name) = ChatOf(d, m.Who, m.Group);
                return new MessagesReply(m.Group is null ? null! : Bytes(m.Group), chat.Said.Select(s => MessageOf(p, s)).ToList(), name, false, null!);
            case Asks.Say s:
                (p, chat, _) = ChatOf(d, s.Who, s.Group);
                if (string.IsNullOrEmpty(s.Text) && (s.Attach ?? []).Count == 0) throw new Refused("There is nothing to send.");
                if (s.Group is not null) Writes(p, s.Group);
                var files = (s.Attach ?? []).Select(path => (System.IO.Path.GetFileName(path), TypeOf(path), ReadLocal(path))).ToList();
                if (s.ReplyTo is not null) Find(chat, s.ReplyTo);
                chat.Said.Add(new Said(NewId(), p, s.Text ?? "", Now, s.ReplyTo is null ? null : Bytes(s.ReplyTo), files) { ReadBy = { [p] = true } });
                changed = true;
                return new SayReply(true);
            case Asks.EditMessage e:
                (p, chat, _) = ChatOf(d, e.Who, e.Group);
                var edited = Mine(p, Find(chat, e.Id));
                (edited.Text, edited.Edited, changed) = (e.Text ?? "", true, true);
                return Done;
            case Asks.DeleteMessage x:
                (p, chat, _) = ChatOf(d, x.Who, x.Group);
                chat.Said.Remove(Mine(p, Find(chat, x.Id)));
                changed = true;
                return Done;
            case Asks.React r:
                (p, chat, _) = ChatOf(d, r.Who, r.Group);
                var reacted = Find(chat, r.Id);
                // No reaction, or the same one again, takes theirs back.
                if (string.IsNullOrEmpty(r.Text) || reacted.Reactions.GetValueOrDefault(p) == r.Text) reacted.Reactions.Remove(p);
                else reacted.Reactions[p] = r.Text;
                changed = true;
                return Done;
            case Asks.MarkRead mr:
                (p, chat, _) = ChatOf(d, mr.Who, mr.Group);
                var unread = chat.Said.Where(s => !s.ReadBy.ContainsKey(p)).ToList();
                foreach (var s in unread) s.ReadBy[p] = d.ReadMarkers;
                changed |= unread.Count > 0;
                return new MarkReadReply(d.ReadMarkers, unread.Count > 0, "");
            case Asks.SaveAttachment a:
                (p, chat, _) = ChatOf(d, a.Who, a.Group);
                var held = Find(chat, a.Id).Files;
                if (a.Index is not { } index || index < 0 || index >= held.Count) throw new Refused("That message has no such file.");
                WriteLocal(a.To, held[(int)index].Bytes);
                return new SaveAttachmentReply(a.To ?? "", held[(int)index].Bytes.Length);
            default:
                return null;
        }
    }

    /// <summary>The conversation a request names, with whoever asks and what it is called.</summary>
    (Person, Chat, string) ChatOf(Device d, Ref? who, Ref? group)
    {
        var p = Owner(d);
        if (group is not null) return GroupChat(p, group);
        var k = KnownTo(p, who);
        return (p, k.Chat, NameOf(k));
    }

    static Said Find(Chat chat, Ref? id)
    {
        var bytes = Bytes(id);
        return chat.Said.FirstOrDefault(s => s.Id.AsSpan().SequenceEqual(bytes)) ?? throw new Refused("That message is not there any more.");
    }

    static Said Mine(Person p, Said s) => s.From == p ? s : throw new Refused("Only its writer can change a message.");

    static long Unread(Person p, Chat chat) => chat.Said.Count(s => !s.ReadBy.ContainsKey(p));

    static LastMessage Last(Person p, Chat chat) =>
        chat.Said.LastOrDefault() is { } s ? new LastMessage(s.From == p ? "" : s.From.Name, s.From == p, s.Text, s.Time) : null!;

    static Message MessageOf(Person p, Said s) => new(
        s.Files.Select(f => new Attachment(f.Name, f.Bytes.Length, f.Type)).ToList(), s.Edited, s.From == p ? "" : NameTo(p, s.From),
        s.Id, s.From == p, "", s.Reactions.GroupBy(r => r.Value).Select(g => new Reaction(g.Count(), g.Any(r => r.Key == p), g.Key)).ToList(),
        null, s.ReplyTo!, s.From != p ? "" : s.ReadBy.Any(r => r.Key != p && r.Value) ? "read" : "sent", s.Text, s.Time);

    /// <summary>What one person calls another: their contact's name, else the other's own.</summary>
    static string NameTo(Person p, Person other) => p.Contacts.TryGetValue(other, out var k) ? NameOf(k) : other.Name;

    static string TypeOf(string path) => System.IO.Path.GetExtension(path).ToLowerInvariant() switch
    {
        ".png" => "image/png",
        ".jpg" or ".jpeg" => "image/jpeg",
        ".gif" => "image/gif",
        ".txt" => "text/plain",
        ".pdf" => "application/pdf",
        _ => "application/octet-stream",
    };

    static byte[] ReadLocal(string path)
    {
        try { return System.IO.File.ReadAllBytes(path); }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException) { throw new Refused($"{System.IO.Path.GetFileName(path)} can't be read."); }
    }

    static void WriteLocal(string? path, byte[] bytes)
    {
        if (string.IsNullOrEmpty(path)) throw new Refused("Say where to save it.");
        try
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path))!);
            System.IO.File.WriteAllBytes(path, bytes);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException) { throw new Refused($"{path} can't be written."); }
    }
}
