using System.Globalization;
using Cardinal.Core.Typed;

namespace Cardinal.Core;

public sealed record Hosting(
    Id Who,
    string Name,
    bool Mine,
    bool Accepted,
    IReadOnlyList<string> Devices,
    long? Envelopes,
    long? RelayBytes,
    long? Waiting,
    string Sees,
    IReadOnlyList<Hostable>? Serving = null)
{
    /// What the host keeps and hands on when nothing is chosen.
    public const long DefaultEnvelopes = 256L;
    /// <summary>
    /// This is in decimal megabytes, like Quota, which rounds RelayBytes up: 50,000,001 bytes gives
    /// 51.
    /// </summary>
    public const long DefaultRelayMb = 50L;

    public const string HostingWhy =
        "Your always-on devices can keep messages for people you trust while their own devices are offline.";
    public const string NoneHosted = "You keep nobody's messages, and nobody keeps yours.";

    public const string Accept = "Accept";
    public const string Decline = "Decline";
    public const string Change = "Change…";
    public const string End = "End hosting";
    public const string Offer = "Offer";
    public const string Save = "Save";

    public const string EnvelopesField = "Waiting messages, at most";
    public const string RelayField = "MB passed on a day, at most";
    public const string Numbers = "Give both as whole numbers above 0.";
    public const string PickOne = "Choose at least one device.";

    /// <summary>
    /// A null Serving reads as empty, so Equals and callers never see null.
    /// </summary>
    public IReadOnlyList<Hostable> Serves => Serving ?? Array.Empty<Hostable>();

    public long? OfferedAt { get; init; }
    public long? AcceptedAt { get; init; }
    public long? EndedAt { get; init; }
    /// <summary>
    /// Null when the core sends an empty key.
    /// </summary>
    public Id? After { get; init; }
    /// <summary>
    /// Id.None, never null, when the core sends an empty key.
    /// </summary>
    public Id EndedBy { get; init; }
    public bool IsEnded { get; init; }
    public bool WasDeclined { get; init; }

    /// Builds the row from what the core tells it (`hosting_list`).
    public static Hosting From(Records.Hosting h) => new(
            new Id(h.Who),
            h.Name,
            h.Mine,
            h.Accepted,
            h.Devices.Where(d => d.Length > 0).ToList(),
            h.Envelopes,
            h.RelayBytes,
            h.Waiting,
            h.Sees,
            Hostable.All(h.Serving))
        {
            OfferedAt = h.OfferedAt,
            AcceptedAt = h.AcceptedAt,
            EndedAt = h.EndedAt,
            After = h.After.Length > 0 ? new Id(h.After) : null,
            EndedBy = h.EndedBy.Length > 0 ? new Id(h.EndedBy) : Id.None,
            IsEnded = h.Ended,
            WasDeclined = h.Declined,
        };

    /// <summary>
    /// Lists are compared item by item, not by reference. OfferedAt, AcceptedAt, EndedAt, After,
    /// EndedBy, IsEnded and WasDeclined are left out, so two rows that differ only in those compare
    /// equal.
    /// </summary>
    public bool Equals(Hosting? o) => o is not null
        && Who == o.Who
        && Name == o.Name
        && Mine == o.Mine
        && Accepted == o.Accepted
        && Devices.SequenceEqual(o.Devices)
        && Envelopes == o.Envelopes
        && RelayBytes == o.RelayBytes
        && Waiting == o.Waiting
        && Sees == o.Sees
        && Serves.SequenceEqual(o.Serves);

    /// <summary>
    /// Uses only fields that Equals also compares, so equal rows always hash alike. The lists are
    /// left out because their own hash goes by reference.
    /// </summary>
    public override int GetHashCode()
        => HashCode.Combine(Who, Mine, Accepted, Envelopes, RelayBytes, Waiting);

    /// Either key, as `who=` get it.
    public bool Is(Id who) =>
        !who.IsNone && !Who.IsNone && (Who.Span.StartsWith(who.Span) || who.Span.StartsWith(Who.Span));

    public bool Is(string who) => HostCard.SameWho(Who.Hex, who);

    /// <summary>
    /// Mine false means the other side keeps your messages. Unaccepted, that is an offer waiting
    /// for your answer.
    /// </summary>
    public bool IsOffer => !Mine && !Accepted;

    /// `Ana keeps your messages while you're offline.` / `You keep Ana's
    /// messages on Laptop.`
    public string Line
    {
        get
        {
            // With no devices the " on …" clause is dropped rather than left dangling.
            var onDevices = Devices.Count == 0 ? "" : " on " + Guardians.AndList(Devices);
            return Mine switch
            {
                true when Accepted => $"You keep {Name}'s messages{onDevices}.",
                true => $"You offered to keep {Name}'s messages{onDevices}. They have not answered yet.",
                false when Accepted => $"{Name} keeps your messages while you're offline.",
                _ => $"{Name} offers to keep your messages while you're offline.",
            };
        }
    }

    /// `Up to 256 waiting messages, and 50 MB passed on a day.`
    public string QuotaLine
    {
        get
        {
            // Only exactly 1 is singular, so 0 reads "0 waiting messages".
            var kept = Envelopes is { } e ? $"{e} waiting message{(e == 1 ? "" : "s")}" : null;
            var passed = RelayBytes is { } b ? Megabytes(b) + " passed on a day" : null;
            // A missing limit is left out of the sentence. With both missing the line is "", not
            // "Up to.".
            return (kept, passed) switch
            {
                ({ } a, { } c) => $"Up to {a}, and {c}.",
                ({ } a, null) => $"Up to {a}.",
                (null, { } c) => $"Up to {c}.",
                _ => "",
            };
        }
    }

    /// `2 messages wait for Ana on this device.` Blank when the core did
    /// not look.
    public string WaitingLine => Waiting switch
    {
        { } w when w == 0 => $"Nothing waits for {Name} on this device.",
        { } w when w == 1 => $"1 message waits for {Name} on this device.",
        { } w => $"{w} messages wait for {Name} on this device.",
        _ => "",
    };

    /// Only on a card not yet answered: what keeping the messages shows
    /// `who` about you, said where the offer is made, so nobody agrees to
    /// more than they read.
    public string SeesLine => IsOffer ? Sees : "";

    /// <summary>
    /// Only the side whose devices keep the messages can change devices or limits.
    /// </summary>
    public bool CanChange => Mine;

    public string AcceptName => $"Accept {Name}'s offer to keep your messages";
    public string DeclineName => $"Decline {Name}'s offer to keep your messages";
    public string ChangeName => $"Change keeping {Name}'s messages";
    public string EndName => $"End hosting with {Name}";

    /// The limits as two numbers: the envelopes kept waiting and the
    /// megabytes relayed a day, rounded up.
    public (long Envelopes, long Mb) Quota => (Envelopes ?? DefaultEnvelopes, RelayBytes is { } b ? (b + 999_999L) / 1_000_000L : DefaultRelayMb);

    /// <summary>
    /// The wording follows which side keeps the messages, as in EndSays.
    /// </summary>
    public string EndTitle => Mine ? $"Stop keeping {Name}'s messages?" : $"Stop {Name} keeping your messages?";

    /// What stopping says to hear it coming.
    public string EndSays => Mine
        ? $"Your devices stop keeping messages for {Name} and passing them on. What waits for {Name} stays a week. " +
            $"To keep {Name}'s messages again, you offer again."
        : $"{Name}'s devices stop keeping messages for you and passing them on. " +
            $"To have them kept by {Name} again, they offer again.";

    /// `50 MB`, `1.5 GB` -- whole megabytes up to a gigabyte.
    public static string Megabytes(long bytes)
    {
        // Megabytes are decimal, 1,000,000 bytes each. 1,500,000,000 bytes gives "1.5 GB". The GB
        // test runs on the unrounded value, so 999,600,000 bytes shows as "1000 MB". Math.Round
        // rounds halves to even, so 2.5 MB shows as "2 MB".
        var mb = bytes / 1_000_000.0;
        return mb >= 1000
            ? Math.Round(mb / 1000, 1).ToString(CultureInfo.InvariantCulture) + " GB"
            : $"{Math.Round(mb)} MB";
    }

    /// The whole number a number box holds, or null when it holds nothing
    /// usable -- above 0.
    public static long? Typed(string text)
        => long.TryParse(text.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out var n) && n > 0 ? n : null;

    public static string HostButton(string name) => "Offer to keep " + name + "'s messages…";

    public static string Tells(string name) => name + "'s trusted contacts will learn where these devices are.";

    public static string InfoTitle(Hosting h) => h.Mine ? "Keeping " + h.Name + "'s messages" : h.Name + " keeping your messages";

    public static string CanSee(Hosting h) => h.Mine ? "What your devices can see" : "What " + h.Name + " can see";

    public static string OnDevices(IReadOnlyList<string> devices) => "On " + Guardians.AndList(devices);

    public static string On(string name) => "Which of your always-on devices keep " + name + "'s messages:";

    public static string OfferedSees(string name, string sees) => name + " is told: " + sees;

    public static string Offered(string name, IReadOnlyList<string> on, bool changing)
    {
        var onDevices = on.Count == 0 ? "" : " on " + Guardians.AndList(on);
        // changing words an edit to an existing arrangement. Otherwise the text reports a fresh
        // offer.
        return changing
            ? "Keeping " + name + "'s messages" + onDevices + ", as changed."
            : "Offered to keep " + name + "'s messages" + onDevices + ".";
    }

    public static string AcceptedLine(string name) => name + " keeps your messages now.";

    public static string Declined(string name) => "Declined " + name + "'s offer.";

    public static string Ended(string name) => name + " no longer keeps messages with you.";
}

/// One kind of thing your devices can give someone who keeps your messages.
public sealed record Hostable(string Name, bool Outside, string Sees, IReadOnlyList<string> Services)
{
    public const string FromOutside = "Reachable from outside";
    public const string SessionsOnly = "Only through its own sessions";

    public bool Equals(Hostable? o) => o is not null
        && Name == o.Name
        && Outside == o.Outside
        && Sees == o.Sees
        && Services.SequenceEqual(o.Services);

    /// <summary>
    /// Services is left out because a list hashes by reference. Equals compares it by items.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(Name, Outside, Sees);

    /// <summary>
    /// Empty service names are dropped, as empty device names are in Hosting.From.
    /// </summary>
    public static Hostable From(Records.Hostable d) =>
        new(d.Name, d.Outside, d.Sees, d.Services.Where(s => s.Length > 0).ToList());

    public static List<Hostable> All(IReadOnlyList<Records.Hostable> list) => list.Select(From).ToList();

    /// `Reachable from outside`.
    public string ReachLine => Outside ? FromOutside : SessionsOnly;

    /// `Gives a mailbox and introductions.`, or "" when it gives no service.
    public string ServicesLine
    {
        get
        {
            // The core's "mailbox" and "rendezvous" become readable wording. Any other service
            // name is shown as it comes.
            var named = Services.Select(s => s switch
                {
                    "mailbox" => "a mailbox",
                    "rendezvous" => "introductions",
                    _ => s,
                })
                .ToList();
            // An empty result is what About and Line test for, to drop the services part.
            return named.Count == 0 ? "" : "Gives " + Guardians.AndList(named) + ".";
        }
    }

    /// Reach first, what it gives after.
    public string About => ServicesLine.Length == 0 ? ReachLine : $"{ReachLine}. {ServicesLine}";

    /// `Desktop: reachable from outside; gives a mailbox and
    /// introductions.` for the info sheet.
    public string Line
    {
        get
        {
            // The reach is lowercased because it follows the name mid-sentence.
            var about = ReachLine.ToLowerInvariant();
            var services = ServicesLine;
            // Only the first letter of the services is lowered. ServicesLine already ends in a
            // period, so none is added. Indexing is reached only when the text is non-empty.
            return services.Length == 0 ? $"{Name}: {about}." : $"{Name}: {about}; {char.ToLowerInvariant(services[0])}{services[1..]}";
        }
    }
}
