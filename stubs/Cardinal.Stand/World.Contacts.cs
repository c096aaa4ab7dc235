// Part of the stand-in for Cardinal's backend service (see Program.cs): contacts. An invitation
// made by one person and used by another makes each a contact of the other; introductions pass
// from one contact to another; each person keeps their own name, picture and standing for each.
using Cardinal.Core.Typed;
using static Cardinal.Core.Typed.Records;

namespace Cardinal.Stand;

/// <summary>What one person holds of one of their contacts.</summary>
public sealed class Known(Person who, Chat chat, Met met)
{
    public Person Who { get; } = who;
    public Chat Chat { get; } = chat;
    public Met Met { get; } = met;
    // A name given here; null while they go by their own.
    public string? Name { get; set; }
    public string Picture { get; set; } = "";
    public bool Trusted { get; set; } = true;
    public bool Refused { get; set; }
    // Whether they are told where this person's always-on devices are: null until it is said;
    // and those taken out of what they are told.
    public bool? NamesHosts { get; set; }
    public HashSet<string> HostsOut { get; } = new();
}

public sealed record Invited(string Code, bool HostsOnly, string? MeantFor);

/// <summary>
/// An introduction as one person holds it: "meet" asks whether to meet Whom; "introduced" says Whom
/// said yes, and asks whether to connect.
/// </summary>
public sealed record Introducing(byte[] Id, Person From, Person Whom, string Kind, string? Note, string? Group = null);

public sealed partial class World
{
    WireRecord? AnswerContacts(Device d, WireRecord request)
    {
        switch (request)
        {
            case Asks.Invite i:
                var code = "card-" + Convert.ToHexStringLower(NewId(8));
                Owner(d).Invitations.Add(new Invited(code, i.HostsOnly == true, i.MeantFor));
                return new InviteReply(code);
            case Asks.Accept a:
                return Accept(Owner(d), a);
            case Asks.Contacts c:
                var p = Owner(d);
                return new ContactsReply(p.Contacts.Values.Where(k => c.All == true || !k.Refused).Select(k => ContactOf(p, k)).ToList(), false, null);
            case Asks.Contact c:
                return Contact(Owner(d), c);
            case Asks.ContactStatus s:
                var them = KnownTo(Owner(d), s.Who);
                return new ContactStatusReply(them.Who.Devices.Select(x => new ContactsDevice("", null, null, "", null, false, x.Key, Online(x), null, "",
                        null, null, Online(x) ? "direct" : "", null, "", "", null!, null, null!, false)).ToList(),
                    false, them.Who.Id, null, false, [], 0, "", null, false, null, 0, NameOf(them), new Nearby(false, false), [],
                    them.Name is not null, them.Refused, RouterOf(d), [], them.Who.Name, [], them.Trusted, [], false, null);
            case Asks.Introductions:
                var me = Owner(d);
                return new IntroductionsReply(me.Introductions.Select(x =>
                    new Introduction(x.Group ?? NameTo(me, x.From), x.Group ?? "", x.Id, x.Kind, NameTo(me, x.Whom), x.Note ?? "")).ToList(), false, null);
            case Asks.Introduce i:
                return Introduce(Owner(d), i);
            case Asks.IntroductionAccept ia:
                return IntroductionAccept(Owner(d), Bytes(ia.Id));
            case Asks.IntroductionDecline id:
                me = Owner(d);
                if (me.Introductions.RemoveAll(x => x.Id.AsSpan().SequenceEqual(Bytes(id.Id))) == 0) throw new Refused("There is no such introduction.");
                changed = true;
                return Done;
            default:
                return null;
        }
    }

    /// <summary>What one person calls a contact: the name they gave, else the contact's own.</summary>
    static string NameOf(Known k) => k.Name ?? k.Who.Name;

    /// <summary>One of this person's contacts, named by id; none that is not theirs.</summary>
    static Known KnownTo(Person p, Ref? who)
    {
        var id = Bytes(who);
        return p.Contacts.Values.FirstOrDefault(k => k.Who.Id.AsSpan().SequenceEqual(id))
            ?? throw new Refused("That is not one of your contacts.");
    }

    Contact ContactOf(Person p, Known k) => new("People", Online(k.Who), k.Who.Id, true, k.Met, NameOf(k), false, k.Name is not null,
        k.Picture, "", k.Refused, false, k.Who.Name, k.Trusted, null, null, null, "");

    WireRecord Accept(Person p, Asks.Accept a)
    {
        var code = a.Code?.Trim() ?? "";
        var (from, invited) = people.SelectMany(x => x.Invitations.Select(i => (x, i))).FirstOrDefault(x => x.i.Code == code);
        if (invited is null) throw new Refused("No invitation has that code. Check that all of it was copied.");
        if (from == p) throw new Refused("That invitation is your own.");
        if (p.Contacts.TryGetValue(from, out var had) && !had.Refused)
        {
            news.Add((from, new Records.Watch.Reached(p.Id, NameOf(from.Contacts[p]))));
            return new AcceptReply(NameOf(had), null!, true);
        }
        Meet(from, p, new Met("", "", "invitation", "invited"), new Met(from.Name, "", "invitation", a.Via ?? ""));
        from.Contacts[p].Name = invited.MeantFor;
        from.Contacts[p].Trusted = !invited.HostsOnly;
        news.Add((from, new Records.Watch.NewContact(p.Id, NameOf(from.Contacts[p]), p.Name, invited.MeantFor ?? "")));
        return new AcceptReply(from.Name, null!, false);
    }

    /// <summary>Makes two people contacts of each other, with one conversation between them.</summary>
    void Meet(Person a, Person b, Met aMet, Met bMet)
    {
        var chat = a.Contacts.TryGetValue(b, out var old) ? old.Chat : new Chat();
        a.Contacts[b] = new Known(b, chat, aMet);
        b.Contacts[a] = new Known(a, chat, bMet);
        changed = true;
    }

    WireRecord Contact(Person p, Asks.Contact c)
    {
        var k = KnownTo(p, c.Who);
        string named = null!;
        IReadOnlyList<GroupShown> reach = [];
        if (c.Name is { } name) k.Name = name.Trim().Length == 0 ? null : name.Trim();
        if (c.Picture is { } picture) k.Picture = picture;
        switch (c.Setting)
        {
            case "trust": k.Trusted = true; break;
            case "hosts-only": k.Trusted = false; break;
            case "refuse":
                k.Refused = true;
                reach = SharedWith(p, k.Who);
                break;
            case "name-hosts" or "no-hosts" or "no-host":
                // Telling them again tells them of every always-on device; one is taken out by its name.
                if (c.Setting == "no-host") k.HostsOut.Add(c.Host ?? "");
                else { k.NamesHosts = c.Setting == "name-hosts"; k.HostsOut.Clear(); }
                named = string.Join(", ", HostsNamedTo(p, k));
                break;
            case null: break;
            default: throw new Refused($"\"{c.Setting}\" is not a setting of a contact.");
        }
        changed = true;
        return new ContactReply("People", NameOf(k), k.Name is not null, k.Picture, reach, k.Who.Name, named);
    }

    /// <summary>Which of their always-on devices a person names to a contact.</summary>
    static IEnumerable<string> HostsNamedTo(Person p, Known k) =>
        k.NamesHosts == true ? p.Devices.Where(x => x.AlwaysOn && !k.HostsOut.Contains(x.Name)).Select(x => x.Name) : [];

    WireRecord Introduce(Person p, Asks.Introduce i)
    {
        var who = KnownTo(p, i.Who).Who;
        var to = KnownTo(p, i.To).Who;
        if (who == to) throw new Refused("Introduce someone to someone else.");
        if (to.Contacts.TryGetValue(who, out var already) && !already.Refused) throw new Refused($"{to.Name} already knows {who.Name}.");
        to.Introductions.Add(new Introducing(NewId(), p, who, "meet", i.Note));
        changed = true;
        return Done;
    }

    WireRecord IntroductionAccept(Person p, byte[] id)
    {
        var x = p.Introductions.FirstOrDefault(x => x.Id.AsSpan().SequenceEqual(id)) ?? throw new Refused("There is no such introduction.");
        p.Introductions.Remove(x);
        if (x.Kind == "meet")
            // The one introduced is asked in turn; they meet once both have said yes.
            x.Whom.Introductions.Add(new Introducing(NewId(), x.From, p, "introduced", x.Note, x.Group));
        else
        {
            var met = new Met(x.Group ?? x.From.Name, x.Group ?? "", x.Group is null ? "introduced" : "group", "");
            Meet(p, x.Whom, met, met);
        }
        changed = true;
        return new IntroductionAcceptReply(x.Whom.Name, null!);
    }
}
