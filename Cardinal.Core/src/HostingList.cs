using static Cardinal.Core.Typed.Records;

namespace Cardinal.Core;

/// <summary>
/// Which devices will keep this person's messages for the other(s). Empty with <see cref="WhyNot"/>
/// is the honest answer the daemon gives. A mirror of the record the daemon keeps, with the strings
/// where labels and roles would be.
/// <i>Identity 3.3.</i></summary>
public sealed record HostingList(
        IReadOnlyList<string> Can, IReadOnlyList<Hosting> All, string WhyNot, IReadOnlyList<Hostable>? Able = null)
{
        public const string ThisDevice = "This device";

        /// <summary>This daemon's own devices and whether each will keep the others' messages — <i>4.3</i>.</summary>
        public IReadOnlyList<Hostable> Devices => Able ?? Array.Empty<Hostable>();

        /// <summary>
        /// The live set and the history come from the same reply. Device names that are empty are
        /// dropped, and a missing reason becomes "" after trimming, so WhyNot is never null.
        /// </summary>
        public static HostingList From(HostingReply reply)
        {
                // This is materialised once, so All and History hold the same Hosting instances,
                // and All is only History without the ended rows.
                var history = reply.Hosting.Select(Hosting.From).ToList();
                return new(reply.Can.Where(d => d.Length > 0).ToList(),
                        history.Where(h => !h.IsEnded).ToList(), (reply.WhyNot ?? "").Trim(),
                        Hostable.All(reply.Devices)) { History = history };
        }

        /// <summary>
        /// Every arrangement the daemon knows of, ended ones included — the history's own view (<i>5.7</i>).
        /// <c>All</c> is the live set, which is what records and enforcement read; this is the same record
        /// with the ended rows too, so the history section can show what <c>All</c> has to exclude.
        /// </summary>
        public IReadOnlyList<Hosting> History { get; init; } = Array.Empty<Hosting>();

        /// <summary>
        /// Whether these arrangements came with the times the daemon offered — the signal the view uses
        /// to show them. False against a daemon that predates them, and where there is nothing to show;
        /// the neighbours line then reads as it always has.
        /// </summary>
        public bool Timed => History.Count > 0 && History.All(h => h.OfferedAt.HasValue);

        /// <summary>The arrangement naming <paramref name="who"/> — this one of the household keeping theirs.</summary>
        public Hosting? Hosts(Id who) => All.FirstOrDefault(h => h.Mine && h.Is(who));

        /// <summary>The arrangement naming <paramref name="who"/> on another of your devices' behalf — your messages.</summary>
        public Hosting? HostedBy(Id who) => All.FirstOrDefault(h => !h.Mine && h.Is(who));

        /// <summary>Arrangements offered and not answered, either way — <i>3.3.6</i>.</summary>
        public IEnumerable<Hosting> Offers => All.Where(h => h.IsOffer);

        /// <summary>
        /// This is empty whenever any device can keep messages. Otherwise it uses the daemon's
        /// reason, or a fixed sentence when the daemon gave none.
        /// </summary>
        public string Cannot => Devices.Count > 0 ? "" : WhyNot.Length > 0? WhyNot: "None of your devices can keep messages for anyone now.";

        /// <summary>
        /// "This device, Anna's phone and Anna's Desktop can keep messages for others." — the sentence
        /// the settings gave its People and the daemon section (<i>4.2</i>, <i>5.4</i>). Empty when
        /// nothing can, so a caller can show <see cref="Cannot"/> instead.
        /// </summary>
        public string CanLine => CanLineFor(null);

        /// <summary>
        /// <see cref="CanLine"/>, with the device this one is sitting at written as "This device" whatever
        /// the daemon calls it — the way the People section phrases every device but this one, which it
        /// heads itself. <i>4.3</i> <i>5.4</i>
        /// </summary>
        public string CanLineFor(string? here)
        {
                // With no devices this returns the Cannot text rather than an empty string.
                if (Devices.Count == 0) return Cannot;
                var names = Devices.Select(d => d.Name).ToList();
                // Remove takes only the first matching name. If here is not among the names, the
                // order stays as the daemon sent it. For example, ["Phone", "Desk"] with here
                // "Desk" becomes ["This device", "Phone"].
                if (here is not null && names.Remove(here)) names.Insert(0, ThisDevice);
                return $"{Guardians.AndList(names)} can keep messages for others.";
        }
}
