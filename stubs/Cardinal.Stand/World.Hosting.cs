// Part of the stand-in for Cardinal's backend service (see Program.cs): hosting. A person offers
// to keep a trusted contact's messages on their always-on devices; the contact accepts or
// declines, and either ends it. Each offer is kept with how it went, for the cards in their chat.
using Cardinal.Core.Typed;
using static Cardinal.Core.Typed.Records;

namespace Cardinal.Stand;

/// <summary>One person's offer to keep another's messages, and how it went.</summary>
public sealed class Keeping(Person host, Person guest, byte[] after, long offeredAt)
{
    public Person Host { get; } = host;
    public Person Guest { get; } = guest;
    // The message in their conversation the offer came after, where its card goes.
    public byte[] After { get; } = after;
    public long OfferedAt { get; } = offeredAt;
    public IReadOnlyList<string> Devices { get; set; } = [];
    public long Envelopes { get; set; }
    public long RelayMb { get; set; }
    public long? AcceptedAt { get; set; }
    public long? EndedAt { get; set; }
    public Person? EndedBy { get; set; }
    public bool Declined { get; set; }
}

public sealed partial class World
{
    readonly List<Keeping> keepings = new();

    // What the one whose messages are kept is told of it.
    const string Sees = "the names of the devices that keep the messages";

    WireRecord? AnswerHosting(Device d, WireRecord request)
    {
        switch (request)
        {
            case Asks.Hosting:
                var p = Owner(d);
                var able = p.Devices.Where(x => x.AlwaysOn).Select(x => new Hostable(x.Name, false, "", ["mailbox"])).ToList();
                return new HostingReply(able.Select(h => h.Name).ToList(), keepings.Where(k => k.Host == p || k.Guest == p).Select(k => Row(p, k)).ToList(),
                    able.Count > 0 ? "" : "None of your devices is always on.", able);
            case Asks.HostOffer o:
                p = Owner(d);
                var guest = KnownTo(p, o.Who);
                if (!guest.Trusted) throw new Refused($"Offer this only to someone you trust.");
                var on = (o.Devices ?? []).Distinct().ToList();
                if (on.Count == 0 || !on.All(name => p.Devices.Any(x => x.AlwaysOn && x.Name == name)))
                    throw new Refused("Choose at least one of your always-on devices.");
                if (o.Envelopes is not > 0 || o.RelayMb is not > 0) throw new Refused(Cardinal.Core.Hosting.Numbers);
                var keeping = Standing(p, guest.Who);
                if (keeping is null) keepings.Add(keeping = new Keeping(p, guest.Who, guest.Chat.Said.LastOrDefault()?.Id ?? [], Now));
                (keeping.Devices, keeping.Envelopes, keeping.RelayMb, changed) = (on, o.Envelopes.Value, o.RelayMb.Value, true);
                return new HostOfferReply(on, Sees, []);
            case Asks.HostAccept a:
                p = Owner(d);
                var host = KnownTo(p, a.Who);
                keeping = Standing(host.Who, p) is { AcceptedAt: null } offered ? offered : throw new Refused($"{NameOf(host)} has no offer waiting.");
                (keeping.AcceptedAt, changed) = (Now, true);
                return new HostAcceptReply(Sees);
            case Asks.HostEnd e:
                p = Owner(d);
                var other = KnownTo(p, e.Who);
                keeping = Standing(p, other.Who) ?? Standing(other.Who, p) ?? throw new Refused($"Nobody keeps messages for the other between you and {NameOf(other)}.");
                (keeping.EndedAt, keeping.EndedBy, keeping.Declined, changed) = (Now, p, keeping.AcceptedAt is null && keeping.Guest == p, true);
                return new HostEndReply(true);
            default:
                return null;
        }
    }

    Keeping? Standing(Person host, Person guest) => keepings.FirstOrDefault(k => k.Host == host && k.Guest == guest && k.EndedAt is null);

    static Records.Hosting Row(Person p, Keeping k)
    {
        var other = k.Host == p ? k.Guest : k.Host;
        return new(k.AcceptedAt is not null && k.EndedAt is null, k.Devices, k.EndedAt is not null, k.Envelopes, k.Host == p, NameTo(p, other),
            k.RelayMb * 1_000_000, Sees, null, other.Id, [], k.OfferedAt, k.After, k.AcceptedAt, k.EndedAt, k.EndedBy?.Id ?? [], k.Declined);
    }
}
