using System.Text;
using System.Text.Json;
using System.Linq;

namespace Cardinal.Core;

/// <summary>
/// One hosting card: somebody this device has an offer or agreement with, and where
/// that stands. A <see cref="Live"/> card is drawn from the service now; a line is what
/// is left of one that ended.
/// </summary>
/// <param name="State"><see cref="CardState.Offered"/> means the offer stands and the
/// other end is still deciding, whichever side made it. The rest are what actually happened.</param>
public sealed record HostCard(
    string Who,
    string Name,
    bool Mine,
    long At,
    CardState State,
    bool Mail,
    bool EndedHere = false)
{
    public const string More = "More info";

    /// <summary>The same person as the service means them.</summary>
    public bool Is(Id who) => Is(who.Hex);

    /// <summary>The same person as this hex name means them. The two names may differ
    /// in length; see <see cref="SameWho"/>.</summary>
    public bool Is(string who) => SameWho(Who, who);

    /// <summary>Whether two hex names are this person at the lengths they come in: one
    /// must begin with the other, ignoring case, and neither may be empty.</summary>
    public static bool SameWho(string a, string b) =>
        a.Length > 0 && b.Length > 0 &&
        (a.StartsWith(b, StringComparison.OrdinalIgnoreCase)
         || b.StartsWith(a, StringComparison.OrdinalIgnoreCase));

    /// <summary>The instant cards are ordered by; the same as <see cref="At"/>.</summary>
    public long PlacedAt => At;

    /// <summary>Whether the service has set this agreement down, so it takes a place
    /// among the messages by <see cref="After"/>.</summary>
    public bool Placed { get; init; }

    /// <summary>The nearest row this one was placed after, hex.</summary>
    public string? After { get; init; }

    /// <summary>Whether the other end took this, or <c>null</c> where that is not known.</summary>
    public bool? WasAccepted { get; init; }

    /// <summary>The service's instant for the state this row carries.</summary>
    public long? StateAt { get; init; }

    /// <summary>Lift every row of the service's history into a card, set down by the
    /// service and carrying the instants it keeps.</summary>
    public static List<HostCard> FromService(HostingList list) =>
        list.History.Select(h => new HostCard(
            h.Who.Hex,
            h.Name,
            h.Mine,
            h.OfferedAt ?? 0,
            h.IsEnded ? h.WasDeclined ? CardState.Declined : CardState.Ended
                      : h.Accepted ? CardState.Accepted : CardState.Offered,
            KeepsMail(h),
            EndedHere: h.IsEnded
                       && h.EndedBy.Length > 0 && !h.Is(h.EndedBy))
        {
            Placed = true,
            After = h.After?.Hex,
            WasAccepted = h.AcceptedAt is not null || (h.Accepted && !h.IsEnded),
            StateAt = h.IsEnded ? h.EndedAt : h.Accepted ? h.AcceptedAt : h.OfferedAt
        }).ToList();

    /// <summary>Whether the offer or agreement still stands.</summary>
    public bool Stands => State is CardState.Accepted or CardState.Offered;

    /// <summary>Whether the card is drawn from the service now; a line otherwise.</summary>
    public bool Live { get; init; }

    /// <summary>Whether this is someone asking.</summary>
    public bool Asks => Live && !Mine && State == CardState.Offered;

    /// <summary>Whether this is only a line.</summary>
    public bool IsLine => !Live;

    /// <summary>Whether the agreement stands.</summary>
    public bool Kept => State == CardState.Accepted;

    /// <summary>The words the card reads, from this device's side.</summary>
    public string Line =>
        Mine
            ? State switch
            {
                CardState.Offered when Mail => $"You offered to keep {Name}'s messages",
                CardState.Offered => $"You offered to pass {Name}'s messages on",
                CardState.Accepted when Mail => $"{Name} accepted",
                CardState.Accepted => $"{Name} accepted",
                CardState.Declined => $"{Name} declined",
                CardState.Ended when WasAccepted is false
                    => $"Your offer to {Name} ended",
                CardState.Ended when EndedHere => $"You stopped keeping {Name}'s messages",
                _ => $"{Name} ended your keeping their messages"
            }
            : State switch
            {
                CardState.Offered when Mail => $"{Name} offers to keep your messages while you're offline.",
                CardState.Offered => $"{Name} offers to pass your messages on while you're offline.",
                CardState.Accepted when Mail => $"{Name} keeps your messages",
                CardState.Accepted => $"{Name} passes your messages on",
                CardState.Declined => $"You declined {Name}'s offer",
                CardState.Ended when WasAccepted == false => $"{Name}'s offer ended",
                CardState.Ended when EndedHere => $"You ended {Name}'s keeping your messages",
                CardState.Ended => $"{Name} stopped keeping your messages",
                _ => $"{Name} ended your keeping their messages"
            };

    /// <summary>When the card's state came about, or "Waiting" for this device's own
    /// live offer that has no answer yet.</summary>
    public string When(DateTime now) =>
        Live && Mine && State == CardState.Offered ? "Waiting"
        : Words.Short(StateAt ?? PlacedAt, now);

    public string AcceptName => $"Accept {Name}'s offer to keep your messages";
    public string DeclineName => $"Decline {Name}'s offer to keep your messages";
    public string MoreName => $"More info about {Name} keeping messages";

    /// <summary>What is told of an offer just made.</summary>
    /// <param name="mail">Whether the offer is to keep the messages while the device
    /// is offline.</param>
    public static string Told(string name, bool mail) =>
        mail ? $"{name} offers to keep your messages while you're offline"
        : $"{name} offers to pass your messages on";

    /// <summary>Whether this agreement reaches as far as keeping messages: one with no
    /// services named does, as does one naming the mailbox.</summary>
    public static bool KeepsMail(Hosting h) =>
        h.Serves.Count == 0 || h.Serves.Any(d => d.Services.Contains("mailbox"));

    /// <summary>Fold the known cards into the rows the service keeps now, returning the
    /// cards as they now stand and the incoming offers that had no card yet.
    ///
    /// A standing card matched by a row takes that row's state, name and sort; a
    /// standing card no row matches any more ends, as declined where it was an offer
    /// and otherwise as ended.</summary>
    public static (List<HostCard> Cards, List<HostCard> New) Fold(
        IReadOnlyList<HostCard> known, HostingList list, long now)
    {
        // Every known card comes back as a line, so nothing stays live from an earlier fold. Only
        // Of marks a card live again. The known list is left unchanged because each card is a
        // copy.
        var cards = known.Select(c => c with { Live = false }).ToList();
        // One flag per card, all false at first. A card added below gets its flag added too, so
        // indices in both lists stay aligned.
        var held = new bool[cards.Count].ToList();
        var arrived = new List<HostCard>();

        foreach (var h in list.All)
        {
            var state = h.Accepted ? CardState.Accepted : CardState.Offered;
            // Only a standing card on the same side can match, so an ended card is never brought
            // back. A row after an end makes a fresh card. Names match by prefix, and the first
            // match wins.
            var i = cards.FindIndex(c => c.Stands && c.Mine == h.Mine && c.Is(h.Who));
            if (i >= 0)
            {
                // Only what the service says of this agreement comes across; the row's
                // place in the talk, the ordering instants and who holds it belong to
                // the offer this card was asked from, which that one answer does not.
                cards[i] = cards[i] with { State = state, Name = h.Name, Mail = KeepsMail(h) };
                // Marks the card as still held by the service, so the sweep below leaves it.
                held[i] = true;
            }
            else
            {
                // A card new to this fold is dated now and is not set down, so Among places it by
                // time.
                var card = new HostCard(h.Who.Hex, h.Name, h.Mine, now, state, KeepsMail(h));
                // Only an incoming offer with no card counts as news. Our own offers and cards
                // already accepted are just recorded.
                if (!card.Mine && card.State == CardState.Offered) arrived.Add(card);
                cards.Add(card);
                // Marked held, so the sweep below does not end a card the service has only just
                // reported.
                held.Add(true);
            }
        }
        for (var i = 0; i < cards.Count; i++)
        {
            var card = cards[i];
            // Cards the service still holds, and cards already ended, are left as they are.
            if (held[i] || !card.Stands) continue;
            // A vanished offer is declined when Mine differs from EndedHere. Our own offer not
            // ended here is declined, and so is theirs ended here. Any other vanished standing
            // card, accepted ones included, is ended.
            var offered = card.State == CardState.Offered
                          && card.Mine != card.EndedHere;
            cards[i] = card with { State = offered ? CardState.Declined : CardState.Ended };
        }
        return (cards, arrived);
    }

    /// <summary>The cards for one person, oldest first. The last one, where it is still
    /// an offer, is the live one.</summary>
    public static List<HostCard> Of(IEnumerable<HostCard> cards, Id who) =>
        Of(cards, who.Hex);

    public static List<HostCard> Of(IEnumerable<HostCard> cards, string who)
    {
        // Names match by prefix, so hex of different lengths still groups together. OrderBy is
        // stable, so cards with equal instants keep their input order.
        var theirs = cards.Where(c => c.Is(who)).OrderBy(c => c.PlacedAt).Select(c => c with { Live = false }).ToList();
        // Only the newest card can be live, and only while it is still an offer. An accepted
        // newest card stays a line.
        if (theirs.Count > 0 && theirs[^1].State == CardState.Offered)
            theirs[^1] = theirs[^1] with { Live = true };
        return theirs;
    }

    /// <summary>Weave a person's cards into the messages already said, without
    /// overwriting any of them.
    ///
    /// Cards the service has not set down go in by their times (<see cref="ByTime"/>).
    /// A card that has been set down goes right after the message named by its
    /// <see cref="After"/>; failing that, before the first message later than it, or at
    /// the end; at the front where it names none. It then follows any set-down cards
    /// already there that are no later than it.</summary>
    public static List<Message> Among(IReadOnlyList<Message> said, IReadOnlyList<HostCard> cards,
        DateTime? now = null)
    {
        // One instant serves every card's When text, so all cards in a call agree.
        var at = now ?? DateTime.Now;
        // Cards not set down are woven in first. Set-down cards are then placed among the result.
        var ordered = ByTime(said, cards.Where(c => !c.Placed).ToList(), at);
        // Set-down cards go in oldest first, so the skip below keeps them ordered by PlacedAt.
        foreach (var c in cards.Where(c => c.Placed).OrderBy(c => c.PlacedAt))
        {
            // A hex After naming a message present puts the card right after it. An After that is
            // not hex, or names no message here, falls back to time. Messages without a time are
            // never counted as later.
            var i = c.After switch
            {
                null => 0,
                var a when
                    Id.TryHex(a, out var afterId)
                    && ordered.FindIndex(x => !x.IsCard && x.Id == afterId) is var p and >= 0
                    => p + 1,
                _ => ordered.FindIndex(x => !x.IsCard && x.Time is { } t && t > c.PlacedAt) is var k and >= 0
                    ? k
                    : ordered.Count
            };
            // Skips only set-down cards no later than this one. Equal instants keep insertion
            // order. A message or an unplaced card stops the skip.
            while (i < ordered.Count && ordered[i].Card is { } x && x.Placed && x.PlacedAt <= c.PlacedAt)
                i++;
            // Inserted, never assigned, so no message or earlier card is lost.
            ordered.Insert(i, AsMessage(c, at));
        }
        return ordered;
    }

    /// <summary>Put cards into a list of messages by their times: each card goes before
    /// the first message later than it, and those left over go at the end.</summary>
    static List<Message> ByTime(IReadOnlyList<Message> said, IReadOnlyList<HostCard> cards, DateTime at)
    {
        var ordered = new List<Message>();
        var unplaced = cards.OrderBy(c => c.PlacedAt).ToList();
        var i = 0;
        foreach (var m in said)
        {
            // A card is placed only at or after the previous card's spot, because the index never
            // goes back. A message with no time never pulls cards before it. A card with the same
            // instant as a message goes after that message.
            while (i < unplaced.Count && m.Time is { } t && t > unplaced[i].PlacedAt)
                ordered.Add(AsMessage(unplaced[i++], at));
            ordered.Add(m);
        }
        // Cards that no message is later than go at the end, oldest first.
        ordered.AddRange(unplaced.Skip(i).Select(c => AsMessage(c, at)));
        return ordered;
    }

    /// <summary>A card shown among a conversation's messages.</summary>
    /// <param name="now">To say when the card's state came about;
    /// <see cref="Words.Short"/>.</param>
    public static Message AsMessage(HostCard c, DateTime now) =>
        new(
            new Id(Encoding.UTF8.GetBytes($"host-card:{c.Who}:{c.Mine}:{c.At}")),
            false,
            "",
            c.PlacedAt,
            null,
            c.When(now))
        { Card = c };

    /// <summary>The list back from what <see cref="Write"/> puts down; empty when it
    /// cannot be read.</summary>
    public static List<HostCard> Read(string text)
    {
        // Only malformed JSON is caught. JSON null gives an empty list too.
        try { return JsonSerializer.Deserialize<List<HostCard>>(text) ?? new(); }
        catch (JsonException) { return new(); }
    }

    /// <summary>The list as indented JSON.</summary>
    public static string Write(IEnumerable<HostCard> cards) =>
        JsonSerializer.Serialize(cards.ToList(), new JsonSerializerOptions { WriteIndented = true });
}
