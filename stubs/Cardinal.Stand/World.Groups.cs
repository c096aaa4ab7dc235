// Part of the stand-in for Cardinal's backend service (see Program.cs): groups, each with its
// members and their roles as each member sees them, and one conversation that every member sees.
// Taking someone out, or changing what someone may do, moves the group on: it carries on under a
// new id with what it had, and ends for the one taken out; what a member writes to it as it moves
// on is held back for them there, to send again.
using Cardinal.Core.Typed;
using static Cardinal.Core.Typed.Records;

namespace Cardinal.Stand;

/// <summary>One person's place in a group.</summary>
public sealed class Membership(Person who, string role)
{
    public Person Who { get; } = who;
    public string Role { get; set; } = role;
    public bool Left { get; set; }
    public bool TakenOut { get; set; }
    // Whether they share their always-on devices with the group, and who joined since they said.
    public bool Shares { get; set; }
    public List<string> Added { get; } = new();
    // The move they have not yet marked seen.
    public GroupChange? Moved { get; set; }
    // What they wrote to the group as it moved on, held back here; and the moves made on one of
    // their devices that their others are yet to confirm.
    public Chat Held { get; set; } = new();
    public List<(GroupChange Change, Device On)> ToConfirm { get; set; } = new();
    public bool In => !Left && !TakenOut;
}

/// <summary>A group.</summary>
public sealed class Band(byte[] id, string name, bool forCall, Chat chat)
{
    public byte[] Id { get; } = id;
    public string Name { get; set; } = name;
    public bool ForCall { get; set; } = forCall;
    public Chat Chat { get; } = chat;
    public List<Membership> Members { get; } = new();
    // Those asked to join, and who asked them.
    public List<(Person Who, Person From)> Offers { get; } = new();
    public byte[]? Was { get; set; }
    // Why it ended, for those it ended for; null while it goes on.
    public string? Ended { get; set; }
    public CallEnded? LastCall { get; set; }

    public Membership? Of(Person p) => Members.FirstOrDefault(m => m.Who == p);
    public IEnumerable<Membership> Current => Members.Where(m => m.In);
}

public sealed partial class World
{
    readonly List<Band> bands = new();

    WireRecord? AnswerGroups(Device d, WireRecord request)
    {
        switch (request)
        {
            case Asks.Groups:
                var p = Owner(d);
                return new GroupsReply(
                    bands.Where(b => b.Of(p) is { Left: false }).Select(b => GroupOf(d, b)).ToList(),
                    bands.SelectMany(b => b.Offers.Where(o => o.Who == p).Select(o => new Offer(NameTo(p, o.From), b.Id, b.Current.Count(),
                        b.Name, ReachOf(p, b, null), b.ForCall, b.LastCall!))).ToList(),
                    false, null,
                    bands.Where(b => b.Ended is null && b.Of(p) is { Left: true, TakenOut: false }).Select(b => new Rejoin(b.Id, b.Current.Count(), b.Name)).ToList());
            case Asks.GroupCreate c:
                p = Owner(d);
                if (string.IsNullOrWhiteSpace(c.Name)) throw new Refused("A group needs a name.");
                var made = new Band(NewId(), c.Name.Trim(), c.ForCall == true, new Chat());
                made.Members.Add(new Membership(p, "owner"));
                bands.Add(made);
                Offer(p, made, c.People);
                return new GroupCreateReply(made.Id, made.Name);
            case Asks.GroupAdd a:
                var (band, me) = Admin(d, a.Group);
                Offer(me.Who, band, a.People);
                return Done;
            case Asks.GroupJoin j:
                p = Owner(d);
                band = Band(j.Group);
                if (band.Offers.RemoveAll(o => o.Who == p) == 0) throw new Refused($"You are not asked into {band.Name}.");
                Join(band, p, j.Reach == true);
                return new GroupJoinReply(band.Id, band.Name, j.Reach == true, Waiting(band.Of(p)!));
            case Asks.GroupDecline x:
                p = Owner(d);
                band = Band(x.Group);
                band.Offers.RemoveAll(o => o.Who == p);
                changed = true;
                return Done;
            case Asks.GroupMembers m:
                p = Owner(d);
                band = Band(m.Group);
                if (band.Of(p) is null) throw new Refused("You are not in that group.");
                return new GroupMembersReply(band.Id, band.Members.Select(x => MemberOf(p, band, x)).ToList(), band.Name, false, null);
            case Asks.GroupSet s:
                (band, _) = Admin(d, s.Group);
                if (s.Name is { } name && name.Trim().Length > 0) band.Name = name.Trim();
                if (s.ForCall is { } forCall) band.ForCall = forCall;
                changed = true;
                return Done;
            case Asks.GroupReach r:
                p = Owner(d);
                var mine = Member(p, Band(r.Group));
                mine.Shares = r.Share == true;
                mine.Added.Clear();
                changed = true;
                return new GroupReachReply(mine.Shares, Waiting(mine), false);
            case Asks.GroupRemove x:
                (band, me) = Admin(d, x.Group);
                var out_ = Named(me.Who, band, x.Who);
                if (me.Role != "owner" || out_.Role == "owner") throw new Refused("Only the owner takes someone out, and not another owner.");
                var next = MoveOn(band, me.Who, [out_.Who], [], d);
                return new GroupRemoveReply(next.Id, [], band.Id);
            case Asks.GroupRole x:
                (band, me) = Admin(d, x.Group);
                var changing = Named(me.Who, band, x.Who);
                if (!Cardinal.Core.Succession.RolesOffered(me.Role, changing.Role).Contains(x.Role ?? "") && !(x.Role == "admin" && me.Role is "owner" or "admin"))
                    throw new Refused($"You can't make {changing.Who.Name} {x.Role} in {band.Name}.");
                next = MoveOn(band, me.Who, [], [(changing.Who, x.Role!)], d);
                return new GroupRoleReply(next.Id, band.Id);
            case Asks.GroupConnect c:
                p = Owner(d);
                band = Band(c.Group);
                var other = Named(p, band, c.Who).Who;
                other.Introductions.Add(new Introducing(NewId(), p, p, "meet", c.Note, band.Name));
                changed = true;
                return new GroupConnectReply(true);
            case Asks.GroupMovedSeen x:
                Member(Owner(d), Band(x.Group)).Moved = null;
                changed = true;
                return Done;
            case Asks.GroupPostAgain x:
                band = Band(x.Group);
                mine = Member(Owner(d), band);
                Writes(mine.Who, x.Group!);
                var posted = mine.Held.Said.Count;
                band.Chat.Said.AddRange(mine.Held.Said);
                mine.Held.Said.Clear();
                changed = true;
                return new GroupPostAgainReply(posted);
            case Asks.GroupConfirmMove x:
                mine = Member(Owner(d), Band(x.Group));
                var kept = mine.ToConfirm.RemoveAll(c => (x.Moves ?? []).Any(id => id.AsSpan().SequenceEqual(c.Change.Group)));
                changed = true;
                return new GroupConfirmMoveReply(kept);
            case Asks.GroupLeaving l:
                p = Owner(d);
                band = Band(l.Group);
                mine = Member(p, band);
                var admins = band.Current.Where(m => m.Who != p && m.Role is "owner" or "admin").Select(m => NameTo(p, m.Who)).ToList();
                // Those whom only the always-on devices they share here carry messages between.
                var others = band.Current.Select(m => m.Who).Where(x => x != p).ToList();
                var relayed = Carries(mine) ? others.SelectMany((a, i) => others.Skip(i + 1).Where(b => OnlyThrough(p, band, a, b))
                    .Select(b => new RelayedFor(NameTo(p, a), a.Id, NameTo(p, b), b.Id))).ToList() : [];
                return new GroupLeavingReply(admins, mine.Role == "owner" && admins.Count == 0 && band.Current.Count() > 1, band.Id, band.Name, relayed);
            case Asks.GroupLeave l:
                return Leave(Owner(d), Band(l.Group), l.Admins ?? []);
            case Asks.GroupRejoin r:
                p = Owner(d);
                band = Band(r.Group);
                if (band.Of(p) is not { Left: true, TakenOut: false } left || band.Ended is not null) throw new Refused("You can't rejoin that group.");
                left.Left = false;
                changed = true;
                return new GroupRejoinReply(band.Id, band.Name);
            default:
                return null;
        }
    }

    Band Band(Ref? group)
    {
        var id = Bytes(group);
        return bands.FirstOrDefault(b => b.Id.AsSpan().SequenceEqual(id)) ?? throw new Refused("There is no such group.");
    }

    static Membership Member(Person p, Band band) => band.Of(p) is { In: true } m ? m : throw new Refused($"You are not in {band.Name}.");

    /// <summary>The group, and the one asking, who must be allowed to add people to it.</summary>
    (Band, Membership) Admin(Device d, Ref? group)
    {
        var band = Band(group);
        var me = Member(Owner(d), band);
        if (band.Ended is not null) throw new Refused($"{band.Name} has ended.");
        if (me.Role is not ("owner" or "admin")) throw new Refused($"Only the owner and the admins of {band.Name} do that.");
        return (band, me);
    }

    /// <summary>The member a request names by text: as this person calls them, or by their own name.</summary>
    static Membership Named(Person p, Band band, Ref? who)
    {
        var name = who is Ref.Typed t ? t.Text : throw new Refused("Name the member.", Statuses.Malformed);
        return band.Current.FirstOrDefault(m => NameTo(p, m.Who) == name) ?? band.Current.FirstOrDefault(m => m.Who.Name == name)
            ?? throw new Refused($"Nobody called {name} is in {band.Name}.");
    }

    void Offer(Person from, Band band, IReadOnlyList<Ref>? people)
    {
        foreach (var who in people ?? [])
        {
            var them = KnownTo(from, who).Who;
            if (band.Of(them) is { In: true } || band.Offers.Any(o => o.Who == them)) continue;
            band.Offers.Add((them, from));
        }
        changed = true;
    }

    void Join(Band band, Person p, bool shares)
    {
        foreach (var m in band.Current.Where(m => m.Shares)) m.Added.Add(p.Name);
        if (band.Of(p) is { } was) (was.Left, was.TakenOut, was.Role, was.Shares) = (false, false, "member", shares);
        else band.Members.Add(new Membership(p, "member") { Shares = shares });
        changed = true;
    }

    /// <summary>
    /// The group carries on under a new id without those taken out and with the roles changed;
    /// the old one stays, ended, for those taken out. A move made on one of the mover's devices is
    /// put to their others, to confirm.
    /// </summary>
    Band MoveOn(Band band, Person by, List<Person> takenOut, List<(Person Who, string Role)> roles, Device? on = null)
    {
        var chat = new Chat();
        chat.Said.AddRange(band.Chat.Said);
        var next = new Band(NewId(), band.Name, band.ForCall, chat) { Was = band.Id, LastCall = band.LastCall };
        foreach (var m in band.Members.Where(m => !takenOut.Contains(m.Who)))
            next.Members.Add(new Membership(m.Who, roles.FirstOrDefault(r => r.Who == m.Who).Role ?? m.Role)
                { Left = m.Left, TakenOut = m.TakenOut, Shares = m.Shares, Held = m.Held, ToConfirm = m.ToConfirm });
        next.Offers.AddRange(band.Offers);
        foreach (var m in next.Members)
            m.Moved = new GroupChange(Now, m.Who == by ? "You" : NameTo(m.Who, by), band.Id,
                roles.Select(r => new RoleChange(band.Of(r.Who)!.Role, r.Who == m.Who ? "You" : NameTo(m.Who, r.Who), r.Role)).ToList(),
                null, takenOut.Select(t => NameTo(m.Who, t)).ToList(), m.Who == by ? on?.Name ?? "" : "", next.Id);
        if (on is not null && next.Of(by) is { } mover) mover.ToConfirm.Add((mover.Moved!, on));
        moves.Add(new Move(by, Now, band.Id, next, takenOut.Select(t => (t, band.Of(t)!.Role)).ToList(), roles.Select(r => (r.Who, band.Of(r.Who)!.Role, r.Role)).ToList()));
        foreach (var m in band.Members.Where(m => takenOut.Contains(m.Who))) m.TakenOut = true;
        band.Ended = "you were taken out of it";
        band.Members.RemoveAll(m => !takenOut.Contains(m.Who));
        band.Offers.Clear();
        bands.Add(next);
        changed = true;
        return next;
    }

    WireRecord Leave(Person p, Band band, IReadOnlyList<Ref> chosen)
    {
        var mine = Member(p, band);
        var admins = chosen.Select(c => band.Current.FirstOrDefault(m => m.Who != p && m.Who.Id.AsSpan().SequenceEqual(Bytes(c)))).OfType<Membership>().ToList();
        foreach (var m in admins.Where(m => m.Role != "owner")) m.Role = "admin";
        var others = band.Current.Where(m => m.Who != p).ToList();
        if (mine.Role == "owner" && others.Count > 0 && !others.Any(m => m.Role is "owner" or "admin"))
            throw new Refused($"Choose who looks after {band.Name} first.");
        mine.Left = true;
        changed = true;
        return new GroupLeaveReply(admins.Select(m => NameTo(p, m.Who)).ToList());
    }

    Records.Group GroupOf(Device d, Band b)
    {
        var p = Owner(d);
        var m = b.Of(p)!;
        var ended = b.Ended is not null && m.TakenOut ? b.Ended : null;
        return new Records.Group(m.Role is "owner" or "admin", [], [], ended!, b.Id, m.Held.Said.Count, true, Last(p, b.Chat), b.Current.Count(), m.Moved!,
            b.Name, 0, ReachOf(p, b, m), m.Role, Unread(p, b.Chat), b.Was!, [], m.ToConfirm.Where(c => c.On != d).Select(c => c.Change).ToList(), b.ForCall, b.LastCall!);
    }

    /// <summary>
    /// How this person is reached in a group; one not in it yet is asked to share their always-on
    /// devices there where some in it would reach them only through those.
    /// </summary>
    GroupReach ReachOf(Person p, Band b, Membership? m)
    {
        var what = p.Devices.Where(x => x.AlwaysOn).Select(x => x.Name).ToList();
        var who = m is null && what.Count > 0 ? b.Current.Where(x => OnlyThrough(p, b, x.Who, p)).Select(x => NameTo(p, x.Who)).ToList() : [];
        return new(m?.Added.ToList() ?? [], who.Count > 0, false, m is not null, m?.Shares == true, m is not null && Waiting(m), what, who);
    }

    /// <summary>Whether a member's always-on devices carry messages in the group: shared there, and one of them connected.</summary>
    bool Carries(Membership m) => m.Shares && m.Who.Devices.Any(x => x.AlwaysOn && Online(x));

    /// <summary>Whether a member's sharing waits for an always-on device of theirs to connect and take it up.</summary>
    bool Waiting(Membership m) => m.Shares && m.Who.Devices.Any(x => x.AlwaysOn) && !Carries(m);

    /// <summary>
    /// Whether one in a group reaches another only through the always-on devices this person shares
    /// there, or would: they are not contacts, and nobody else's carry messages there.
    /// </summary>
    bool OnlyThrough(Person p, Band b, Person from, Person to) =>
        !from.Contacts.ContainsKey(to) && !b.Current.Any(x => x.Who != p && Carries(x));

    Member MemberOf(Person p, Band b, Membership m)
    {
        var contact = p != m.Who && p.Contacts.TryGetValue(m.Who, out var k) && !k.Refused;
        // Someone not a contact is reached through a member who knows both, where there is one.
        var through = contact || m.Who == p ? null
            : b.Current.Select(x => x.Who).FirstOrDefault(x => x != p && x != m.Who && p.Contacts.ContainsKey(x) && x.Contacts.ContainsKey(m.Who));
        var reach = m.Who == p ? "" : contact ? "contact" : through is not null ? "through" : "none";
        return new Member(contact, m.Who.Id, true, m.Left, NameTo(p, m.Who), contact && p.Contacts[m.Who].Name is not null, "",
            m.TakenOut ? "taken out" : m.Role, m.Who.Name, m.Who.Name, m.TakenOut, m.Who == p, reach, reach != "none",
            through is null ? "" : NameTo(p, through));
    }

    /// <summary>
    /// The group conversation a request names, for one of its members; for one who was in it as it
    /// moved on, what they wrote to it since, held back where it carries on.
    /// </summary>
    (Person, Chat, string) GroupChat(Person p, Ref group)
    {
        var band = Band(group);
        if (Next(band, p) is { } next) return (p, next.Of(p)!.Held, next.Name);
        if (band.Of(p) is null) throw new Refused("You are not in that group.");
        return (p, band.Chat, band.Name);
    }

    /// <summary>Whether this person may write in the group a request names; why not, when they may not.</summary>
    void Writes(Person p, Ref group)
    {
        var band = Band(group);
        band = Next(band, p) ?? band;
        if (band.Ended is not null || band.Of(p) is not { In: true } m) throw new Refused($"Nothing new can be written in {band.Name}.");
        if (m.Role == "reader") throw new Refused(Cardinal.Core.Succession.ReaderLine(band.Name));
    }

    /// <summary>Where a group moved on to, for one who was in it then and is not in what is left of it.</summary>
    Band? Next(Band band, Person p) =>
        band.Of(p) is null ? bands.FirstOrDefault(b => b.Was is { } was && was.AsSpan().SequenceEqual(band.Id) && b.Of(p) is { In: true }) : null;

    /// <summary>The groups where this person shares their always-on devices and the other is a member.</summary>
    IReadOnlyList<GroupShown> SharedWith(Person p, Person other) =>
        bands.Where(b => b.Ended is null && b.Of(p) is { In: true, Shares: true } && b.Of(other) is { In: true })
            .Select(b => new GroupShown(b.Id, b.Name, p.Devices.Where(x => x.AlwaysOn).Select(x => x.Name).ToList())).ToList();
}
