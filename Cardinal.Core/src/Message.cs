namespace Cardinal.Core;

/// <summary>
/// One line of a chat as the UI shows it.
/// <para>
/// It is a view model — everything a bubble draws is in it — but it is a plain
/// read-only record, so it carries no <c>INotifyPropertyChanged</c>.
/// </para>
/// </summary>
public sealed record Message(
    Id    Id,
    bool  Mine,
    string  Text,
    long?  Time,
    string? State,
    string  Line,
    Id?    ReplyTo = null,
    bool  Edited = false,
    IReadOnlyList<Reactions>? Reactions = null,
    string? Quote = null,
    IReadOnlyList<Attached>? Attachments = null,
    string? Writer = null
) {
    /// <summary>The reactions shown under the bubble, or none.</summary>
    public IReadOnlyList<Reactions> Shown => Reactions ?? [];

    /// <summary>The files a line carries, or none.</summary>
    public IReadOnlyList<Attached> Files => Attachments ?? [];

    /// <summary>
    /// A line with neither text nor files still counts as text, so it shows the empty text.
    /// </summary>
    public bool HasText => Text.Length > 0 || Files.Count == 0;

    public bool HasReactions => Shown.Count > 0;

    /// <summary>The host card this line stands for, if it is one.</summary>
    public HostCard? Card { get; init; }

    public bool IsCard => Card is not null;

    /// <summary>A card that is live.</summary>
    public bool IsLiveCard => (Card)?.Live == true;

    /// <summary>A card that is not live.</summary>
    public bool IsCardLine => (Card)?.Live == false;

    /// <summary>Who said it, as a screen reader speaks it.</summary>
    public string Sender { get; init; } = "";

    /// <summary>
    /// The day heading shown before this message when its day differs from the
    /// day of the messages before it; empty otherwise. <see cref="Laid"/> fills it in.
    /// </summary>
    public string DayBefore { get; init; } = "";

    /// <summary>The first message of a run.</summary>
    public bool StartsRun { get; init; } = true;

    /// <summary>The last message of a run.</summary>
    public bool EndsRun { get; init; } = true;

    /// <summary>
    /// The writer's name, shown only on the first message of a run and only
    /// where there is one (<see cref="Writer"/>).
    /// </summary>
    public string WriterShown => StartsRun ? Writer ?? "" : "";

    /// <summary>
    /// "Edited " appears only when there is a time.
    /// </summary>
    public string Clock => Time is { } time ? (Edited ? "Edited " : "") + Words.Clock(time) : "";

    /// <summary>
    /// "read" gets the glyph doubled. Any state other than "waiting", "read" or null gets the
    /// single glyph.
    /// </summary>
    public string StatusGlyph => Mine
        ? State switch { "waiting" => "\uE823", "read" => "\uE73E\uE73E", null => "", _ => "\uE73E" }
        : "";

    /// <summary>What the state is called where a name is spoken.</summary>
    public string StatusName => Mine && State is not null
        ? State switch { "waiting" => Line.Split(" · ").LastOrDefault() ?? "Waiting", "read" => "Read", _ => "Sent" }
        : "";

    /// <summary>What a screen reads of the state: the words only when there is one to speak.</summary>
    public string StatusWords => State == "waiting" ? StatusName : "";

    /// <summary>
    /// The name falls back from Sender to "You" for my lines, then to Writer. With no text, the
    /// file names are joined by ", ".
    /// </summary>
    public override string ToString() => Card is { } card
        ? card.IsLine ? $"{card.Line}, {Line}" : card.Line
        : $"{(Sender.Length > 0 ? Sender : Mine ? "You" : Writer ?? "")}{(Clock.Length > 0 ? ", " + Clock : "")}: {(HasText ? Text : string.Join(", ", Files.Select(f => f.Name)))}.{(StatusName.Length > 0 ? " " + StatusName + "." : "")}";

    /// <summary>
    /// Lists are compared by content, which record equality would not do. A null list equals an
    /// empty one.
    /// </summary>
    public bool Equals(Message? other) => other is not null
        && Id == other.Id && Mine == other.Mine && Text == other.Text && Line == other.Line
        && ReplyTo == other.ReplyTo && Quote == other.Quote && Writer == other.Writer
        && Shown.SequenceEqual(other.Shown) && Files.SequenceEqual(other.Files)
        && Card == other.Card && DayBefore == other.DayBefore
        && StartsRun == other.StartsRun && EndsRun == other.EndsRun && Sender == other.Sender;

    /// <summary>
    /// Hashes only fields that Equals compares, so equal messages hash alike.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(Id, Text, Line, Quote);

    /// <summary>
    /// The same messages, marked with which start and which end a run of
    /// messages from one sender, and with the day heading before the first
    /// message of each new day.
    /// </summary>
    public static List<Message> Laid(IReadOnlyList<Message> said, DateTime now)
    {
        List<Message> laid = new(said.Count);
        // The date of the last timed message seen. Untimed messages leave it unchanged, so they
        // never cause or reset a heading.
        DateTime? shown = null;
        // The leading "\0" keeps these keys apart from any writer's name. All other-party lines
        // without a writer share one key.
        static string WhoOf(Message p) => p.IsCard ? "\0card" : p.Mine ? "\0me" : p.Writer ?? "\0them";
        // Two lines join a run only when neither is a card, both have a time, they come from the
        // same sender, they are at most 300_000 apart in Time, and they fall on the same date. An
        // untimed line therefore always starts and ends its own run.
        static bool Joins(Message s, Message t) => !s.IsCard && !t.IsCard && WhoOf(s) == WhoOf(t)
            && s.Time is { } u && t.Time is { } v
            && Math.Abs(v - u) <= 300_000
            && Words.Moment(u).Date == Words.Moment(v).Date;
        for (int i = 0; i < said.Count; i++)
        {
            Message message = said[i];
            DateTime? day = message.Time is { } t ? Words.Moment(t).Date : null;
            // The first timed message always gets a heading. After that, a heading appears only
            // when the date changes.
            string dayBefore = day is { } d && (shown == null || d != shown.GetValueOrDefault())
                ? Words.Day(message.Time!.Value, now) : "";
            if (day is not null) shown = day;
            // A run also ends before my next message when its state differs. Every line after a
            // heading starts a new run.
            laid.Add(message with
            {
                DayBefore = dayBefore,
                StartsRun = i == 0 || dayBefore.Length > 0 || !Joins(said[i - 1], message) || said[i - 1].State != message.State && message.Mine,
                EndsRun = i == said.Count - 1 || !Joins(message, said[i + 1]) || said[i + 1].State != message.State && message.Mine
            });
        }
        return laid;
    }

    /// <summary>
    /// One line of a chat, ready to show. <paramref name="name"/> is whoever it
    /// was said to: the person, or the host's own name in a group chat.
    /// </summary>
    public static Message From(Typed.Records.Message m, string name, DateTime now, bool group = false)
    {
        Id id = new(m.Id);
        var reactions = m.Reactions.Select(r => new Reactions(r.Text, (int)r.Count, r.Mine, id)).ToList();
        var attachments = m.Attachments
            .Select((a, i) => new Attached(a.Name, a.Size, i, id, a.Type, InGroup: group)).ToList();
        // My own lines carry no writer, so WriterShown is empty for them.
        var writer = m.Mine ? null : m.From;
        return new Message(id, m.Mine, m.Text, m.Time, m.State,
            Words.MessageLine(m.Time, m.State, name, now, m.Edited), Id.Of(m.ReplyTo), m.Edited, reactions,
            Attachments: attachments, Writer: writer) { Sender = m.Mine ? "You" : writer ?? name };
    }
}

/// <summary>
/// One reaction on a message: its text, how many gave it, and whether one of
/// them was me.
/// </summary>
public sealed record Reactions(
    string Text,
    int    Count,
    bool  Mine,
    Id    MessageId
) {
    /// <summary>
    /// The count shows only above one, e.g. "ok 3" but "ok".
    /// </summary>
    public string Label => Count > 1 ? $"{Text} {Count}" : Text;
}

/// <summary>
/// One file sent in a line of the chat as the UI shows it.
/// </summary>
public sealed record Attached(
    string Name,
    long?  Size,
    int    Index,     // in the message this one was sent in
    Id    MessageId,  // and that message's
    string Kind = "",
    string? Picture = null,
    bool Savable = true,
    bool InGroup = false
) {
    /// <summary>
    /// The file's name, with its size beside it where the size is known.
    /// </summary>
    public string Line => Size is { } size ? $"{Name} · {Words.Size(size)}" : Name;

    /// <summary>Whether the file is an image, by its kind.</summary>
    public bool IsPicture => Kind.StartsWith("image/", StringComparison.Ordinal);

    /// <summary>An image that was not sent in a group chat.</summary>
    public bool CanBeTheirPicture => IsPicture && InGroup is false;
}
