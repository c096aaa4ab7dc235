// Part of the stand-in for Cardinal's backend service (see Program.cs): guardians, guarding and
// recovery. A person asks trusted contacts to guard them, chooses among those who accepted, and
// changes them once their guardians confirm it. A device without an identity recovers one: the
// guardians in touch with it, once a guardian's device proposes it, agree to the five words it
// shows and confirm after the wait; their devices then give back what they hold. Its finish gives
// it the identity and takes it from every old device: those are lost, what they wrote since is set
// aside, and they are to be paired again.
using System.Security.Cryptography;
using Cardinal.Core.Typed;
using static Cardinal.Core.Typed.Records;

namespace Cardinal.Stand;

/// <summary>One person's guardians: whom they asked, who accepted, who guard them now.</summary>
public sealed class Guards
{
    public List<Person> Asked { get; } = new();
    public List<Person> Ready { get; } = new();
    public List<Person> Chosen { get; set; } = new();
    public long Threshold { get; set; }
    // The seconds the guardians wait before they may confirm.
    public long Delay { get; set; }
    // A change of guardians that waits for the guardians to confirm it.
    public Proposal? Change { get; set; }
    // What this person is told, as a guardian, by those who no longer need them.
    public List<NoLongerNeeded> Released { get; } = new();
}

/// <summary>A change of someone's guardians, known by its five words.</summary>
public sealed class Proposal(string fingerprint, List<Person> chosen, long threshold, long delay, long at)
{
    public string Fingerprint { get; } = fingerprint;
    public List<Person> Chosen { get; } = chosen;
    public long Threshold { get; } = threshold;
    public long Delay { get; } = delay;
    public long At { get; } = at;
    public bool Objected { get; set; }
    public HashSet<Person> Confirmed { get; } = new();
}

/// <summary>A recovery, held for the new device that asks for it.</summary>
public sealed class Errand(Device device, string fingerprint)
{
    public Device Device { get; } = device;
    public string Fingerprint { get; } = fingerprint;
    // Whom it recovers, once a guardian's invitation or a guardian here says so.
    public Person? Of { get; set; }
    public List<Person> InTouch { get; } = new();
    public HashSet<Person> Endorsed { get; } = new();
    public HashSet<Person> Confirmed { get; } = new();
    public HashSet<Person> Never { get; } = new();
    // The invitations the new device made for guardians beside it.
    public List<string> Codes { get; } = new();
    // Whether a guardian's device has put it before its guardian, proposing it.
    public bool Proposed { get; set; }
    // When enough guardians had agreed: the wait runs from then.
    public long? Agreed { get; set; }
    public bool Objected { get; set; }
    public bool Finished { get; set; }
    // The guardians whose devices gave back what they hold of the person, once it was in effect.
    public HashSet<Person> GaveBack { get; } = new();
    // The person's devices its finish took, with what was set aside of each.
    public List<LostDevice> Lost { get; } = new();
    // The person's recent moves of groups, which its finish keeps for them to look over.
    public List<Move> Kept { get; } = new();
}

/// <summary>One move of a group on: who made it, what it changed, and where the group went.</summary>
public sealed record Move(Person By, long At, byte[] From, Band To, List<(Person Who, string Role)> TakenOut,
    List<(Person Who, string From, string To)> Roles)
{
    public byte[]? Undone { get; set; }
    public bool Seen { get; set; }
}

public sealed partial class World
{
    readonly Dictionary<Person, Guards> guards = new();
    readonly List<Errand> errands = new();
    readonly List<(string Code, Person Guardian, Person For)> recoveryCodes = new();
    readonly List<Move> moves = new();

    WireRecord? AnswerGuardians(Device d, WireRecord request)
    {
        switch (request)
        {
            case Asks.Guardians:
                return GuardiansOf(Owner(d));
            case Asks.GuardiansAsk a:
                var p = Owner(d);
                var who = Called(p, a.Who);
                if (!p.Contacts[who].Trusted) throw new Refused($"You reach {NameTo(p, who)} through hosts only. Trust them first.");
                if (!GuardsOf(p).Asked.Contains(who) && !GuardsOf(p).Ready.Contains(who)) GuardsOf(p).Asked.Add(who);
                changed = true;
                return new GuardiansAskReply(NameTo(p, who));
            case Asks.GuardiansSet s:
                return Choose(Owner(d), s);
            case Asks.GuardiansObject o:
                p = Owner(d);
                if (GuardsOf(p).Change is { } mine && mine.Fingerprint == o.Fingerprint) mine.Objected = true;
                else if (errands.FirstOrDefault(x => x.Of == p && x.Fingerprint == o.Fingerprint) is { } theirs) theirs.Objected = true;
                else throw new Refused("Nothing your guardians are asked has those words.");
                changed = true;
                return Done;
            case Asks.Guarding:
                return GuardingOf(Owner(d));
            case Asks.GuardingAccept a:
                p = Owner(d);
                who = Called(p, a.Who);
                if (!GuardsOf(who).Asked.Remove(p)) throw new Refused($"{NameTo(p, who)} has not asked you to guard them.");
                GuardsOf(who).Ready.Add(p);
                changed = true;
                return new GuardingAcceptReply(false, NameTo(p, who), null!);
            case Asks.GuardingInvite i:
                p = Owner(d);
                who = Ward(p, i.Who);
                var code = "card-" + Convert.ToHexStringLower(NewId(8));
                recoveryCodes.Add((code, p, who));
                return new GuardingInviteReply(code, NameTo(p, who));
            case Asks.GuardingCaution c:
                p = Owner(d);
                who = Ward(p, c.Who);
                return new GuardingCautionReply(Caution(p, who), NameTo(p, who));
            case Asks.GuardingEndorse e:
                p = Owner(d);
                Heed(p, e.Who, e.Fingerprint, e.Understood, false);
                var g = GuardingOf(p);
                return new GuardingEndorseReply(g.Accepted, g.Asked, g.Guarding, g.NamedInChange, g.NowMs, g.NoLongerNeeded);
            case Asks.GuardingConfirm e:
                p = Owner(d);
                Heed(p, e.Who, e.Fingerprint, e.Understood, true);
                g = GuardingOf(p);
                return new GuardingConfirmReply(g.Accepted, g.Asked, g.Guarding, g.NamedInChange, g.NowMs, g.NoLongerNeeded);
            case Asks.GuardingConfirmChange e:
                p = Owner(d);
                ConfirmChange(p, Ward(p, e.Who), e.Fingerprint, e.Understood);
                g = GuardingOf(p);
                return new GuardingConfirmChangeReply(g.Accepted, g.Asked, g.Guarding, g.NamedInChange, g.NowMs, g.NoLongerNeeded);
            case Asks.GuardingNever n:
                p = Owner(d);
                var never = Recovering(p, Ward(p, n.Who), n.Fingerprint);
                never.Never.Add(p);
                never.Endorsed.Remove(p);
                changed = true;
                g = GuardingOf(p);
                return new GuardingNeverReply(g.Accepted, g.Asked, g.Guarding, g.NamedInChange, g.NowMs, g.NoLongerNeeded);
            case Asks.Accept a when errands.FirstOrDefault(x => x.Codes.Contains(a.Code?.Trim() ?? "")) is { } asking:
                return AcceptRecovery(Owner(d), asking, a.For);
            case Asks.Recover:
                return RecoverOf(d);
            case Asks.RecoverStart s:
                return RecoverStart(d, s.Code);
            case Asks.RecoverInvite:
                var here = Begun(d) ?? throw new Refused("Begin the recovery first.");
                here.Codes.Add("card-" + Convert.ToHexStringLower(NewId(8)));
                return new RecoverInviteReply(here.Codes[^1], here.Fingerprint);
            case Asks.RecoverFinish f:
                return Finish(d, f.LostAt);
            case Asks.RecoverUndo u:
                return Undo(Owner(d), u.To ?? []);
            case Asks.RecoverKeptSeen s:
                p = Owner(d);
                foreach (var m in KeptBy(p).Where(x => (s.To ?? []).Any(t => t.AsSpan().SequenceEqual(x.To.Id)))) m.Seen = true;
                changed = true;
                return new RecoverKeptSeenReply(KeptOf(p));
            default:
                return null;
        }
    }

    Guards GuardsOf(Person p) => guards.TryGetValue(p, out var g) ? g : guards[p] = new Guards();

    /// <summary>The contact a request names by text, as this person calls them.</summary>
    static Person Called(Person p, Ref? who) => who is Ref.Typed t
        ? p.Contacts.Values.FirstOrDefault(k => NameOf(k) == t.Text)?.Who ?? throw new Refused($"You have no contact called {t.Text}.")
        : KnownTo(p, who).Who;

    /// <summary>The one a request names whom this person guards.</summary>
    Person Ward(Person p, Ref? who)
    {
        var them = Called(p, who);
        return GuardsOf(them).Chosen.Contains(p) ? them : throw new Refused($"You don't guard {NameTo(p, them)}.");
    }

    /// <summary>Words drawn at random: recovery words, and the five words a change or a recovery is known by.</summary>
    static string[] Drawn(int count) => Enumerable.Range(0, count).Select(_ => WordList[RandomNumberGenerator.GetInt32(WordList.Length)]).ToArray();

    static string Wait(long seconds) => Cardinal.Core.Guardians.Wait(seconds);

    static long WaitMs(Guards g, bool objected) => g.Delay * 1000 * (objected ? 2 : 1);

    bool InEffect(Errand e) => e.Of is { } p && GuardsOf(p).Threshold > 0 && e.Confirmed.Count >= GuardsOf(p).Threshold;

    WireRecord Choose(Person p, Asks.GuardiansSet s)
    {
        var g = GuardsOf(p);
        var chosen = (s.Who ?? []).Select(w => Called(p, w)).Distinct().ToList();
        if (chosen.FirstOrDefault(x => !g.Ready.Contains(x) && !g.Chosen.Contains(x)) is { } unready)
            throw new Refused($"{NameTo(p, unready)} has not accepted being your guardian yet.");
        if (s.Threshold is not { } threshold || threshold < 1 || threshold > chosen.Count)
            throw new Refused(chosen.Count == 0 ? "Choose at least one guardian." : $"Choose how many of them must agree: from 1 to {chosen.Count}.");
        var change = new Proposal(string.Join(' ', Drawn(5)), chosen, threshold, Math.Max(0, s.Delay ?? 0), Now);
        // Guardians chosen before confirm a change; the first ones are chosen at once.
        var pending = g.Chosen.Count > 0;
        if (pending) g.Change = change;
        else Apply(p, change);
        changed = true;
        return new GuardiansSetReply(change.Delay, Wait(change.Delay), chosen.Select(x => NameTo(p, x)).ToList(), pending, threshold);
    }

    void Apply(Person p, Proposal change)
    {
        var g = GuardsOf(p);
        foreach (var left in g.Chosen.Except(change.Chosen))
            GuardsOf(left).Released.Add(new NoLongerNeeded(Now, p.Id, NameTo(left, p), $"{NameTo(left, p)} no longer needs you as a guardian."));
        (g.Chosen, g.Threshold, g.Delay, g.Change) = (change.Chosen, change.Threshold, change.Delay, null);
        g.Ready.RemoveAll(change.Chosen.Contains);
    }

    void ConfirmChange(Person p, Person them, string? fingerprint, bool? understood)
    {
        var g = GuardsOf(them);
        if (understood != true) throw new Refused("Say first that you understand what this does.");
        var change = g.Change is { } c && c.Fingerprint == fingerprint ? c : throw new Refused($"{NameTo(p, them)} asks no such change now.");
        if (Now < change.At + WaitMs(g, change.Objected)) throw new Refused("The wait is not over yet.");
        change.Confirmed.Add(p);
        if (change.Confirmed.Count >= g.Threshold) Apply(them, change);
        changed = true;
    }

    /// <summary>A guardian agrees to, or confirms, the recovery whose words they typed.</summary>
    void Heed(Person p, Ref? who, string? typed, bool? understood, bool confirm)
    {
        var them = Ward(p, who);
        if (understood != true) throw new Refused("Say first that you understand what this does.");
        var e = Recovering(p, them, typed);
        if (!confirm)
        {
            e.Endorsed.Add(p);
            if (e.Agreed is null && e.Endorsed.Count >= GuardsOf(them).Threshold) e.Agreed = Now;
        }
        else if (e.Agreed is not { } agreed || !e.Endorsed.Contains(p))
            throw new Refused($"Agree first, and wait until enough of {NameTo(p, them)}'s guardians have.");
        else if (Now < agreed + WaitMs(GuardsOf(them), e.Objected))
            throw new Refused("The wait is not over yet.");
        else e.Confirmed.Add(p);
        changed = true;
    }

    /// <summary>The recovery of someone this guardian is in touch with, by the words its new device shows.</summary>
    Errand Recovering(Person p, Person them, string? words) =>
        errands.FirstOrDefault(e => e.Of == them && !e.Finished && e.InTouch.Contains(p) && !e.Never.Contains(p) && Plain(e.Fingerprint) == Plain(words))
        ?? throw new Refused($"Those are not the words {NameTo(p, them)}'s new device shows. Ask them to read them to you again.");

    static string Plain(string? words) =>
        string.Join(' ', new string((words ?? "").Select(c => char.IsLetter(c) ? char.ToLowerInvariant(c) : ' ').ToArray()).Split(' ', StringSplitOptions.RemoveEmptyEntries));

    /// <summary>What a guardian should know before they act for someone now.</summary>
    string Caution(Person p, Person them)
    {
        var name = NameTo(p, them);
        var recovering = errands.Where(e => e.Of == them && !e.Finished && e.InTouch.Contains(p) && !e.Never.Contains(p)).ToList();
        if (recovering.Any(e => e.Objected)) return $"One of {name}'s own devices said a recovery is not them.";
        if (recovering.Count > 1) return $"{recovering.Count} new devices are recovering {name}. Agree only to the one whose words {name} reads to you themselves.";
        return recovering.Count == 0 && GuardsOf(them).Change is { } c && !c.Chosen.Contains(p) ? $"The change leaves you out of {name}'s guardians." : "";
    }

    GuardiansReply GuardiansOf(Person p)
    {
        var g = GuardsOf(p);
        List<string> Names(IEnumerable<Person> people) => people.Select(x => NameTo(p, x)).ToList();
        return new GuardiansReply(Names(g.Asked), g.Change is { } c ? [ChangeOf(p, p, c)] : [], [], g.Chosen.Count > 0, g.Delay, Wait(g.Delay),
            false, g.Chosen.Count, Names(g.Chosen), Names(g.Ready), errands.Where(e => e.Of == p).Select(e => RecoveryOf(p, e)).ToList(), g.Threshold);
    }

    GuardingReply GuardingOf(Person p)
    {
        List<string> Names(Func<Guards, bool> which) => guards.Where(x => which(x.Value)).Select(x => NameTo(p, x.Key)).ToList();
        return new GuardingReply(Names(g => g.Ready.Contains(p)), Names(g => g.Asked.Contains(p)),
            guards.Where(x => x.Value.Chosen.Contains(p)).Select(x => GuardedOf(p, x.Key)).ToList(),
            Names(g => g.Change?.Chosen.Contains(p) == true && !g.Chosen.Contains(p)), Now, GuardsOf(p).Released);
    }

    Records.Guarded GuardedOf(Person p, Person them)
    {
        var g = GuardsOf(them);
        var known = errands.Where(e => e.Of == them && e.InTouch.Contains(p)).ToList();
        return new Records.Guarded(true, g.Change is { } c ? [ChangeOf(p, them, c)] : [], g.Delay, Wait(g.Delay), g.Chosen.Count, 0, them.Id,
            NameTo(p, them), known.Where(e => e.Never.Contains(p)).Select(e => e.Fingerprint).ToList(), null!, null!,
            known.Where(e => !e.Never.Contains(p)).Select(e => Shown(p, e)).ToList(), g.Threshold, 0, "");
    }

    /// <summary>A recovery as a guardian's device shows it: showing it proposes it, and once it is in effect the device gives back what it holds.</summary>
    Recovery Shown(Person p, Errand e)
    {
        if (!e.Proposed) (e.Proposed, changed) = (true, true);
        if (InEffect(e) && e.GaveBack.Add(p)) changed = true;
        return RecoveryOf(p, e);
    }

    Recovery RecoveryOf(Person p, Errand e)
    {
        var g = GuardsOf(e.Of!);
        return new Recovery(Caution(p, e.Of!), e.Agreed + WaitMs(g, e.Objected), e.Confirmed.Count, e.Confirmed.Contains(p), e.Endorsed.Count,
            e.Endorsed.Contains(p), e.Fingerprint, null!, InEffect(e), false, e.Objected, e.Agreed is not null && !InEffect(e));
    }

    GuardianChange ChangeOf(Person p, Person them, Proposal c)
    {
        var g = GuardsOf(them);
        var from = c.At + WaitMs(g, c.Objected);
        return new GuardianChange(Caution(p, them), WaitMs(g, c.Objected) / 1000, Wait(WaitMs(g, c.Objected) / 1000), from, c.Confirmed.Count,
            c.Confirmed.Contains(p), c.Delay, Wait(c.Delay), c.Fingerprint, c.Chosen.Count, null!, false, c.Chosen.Select(x => NameTo(p, x)).ToList(),
            g.Threshold, false, c.Objected, c.Threshold, from);
    }

    /// <summary>The recovery this device without an identity has begun.</summary>
    Errand? Begun(Device d) => errands.LastOrDefault(e => e.Device == d && !e.Finished);

    WireRecord RecoverStart(Device d, string? code)
    {
        if (d.Person is not null) throw new Refused("This device already has an identity.");
        var invited = recoveryCodes.FirstOrDefault(r => r.Code == code?.Trim());
        if (code is not null && invited.Guardian is null)
            throw new Refused("No recovery invitation has that code. Check that all of it was copied.");
        var e = Begun(d);
        if (e is null) errands.Add(e = new Errand(d, string.Join(' ', Drawn(5))));
        if (invited.Guardian is not null)
        {
            if (e.Of is not null && e.Of != invited.For) throw new Refused("That invitation is for someone else's recovery.");
            e.Of = invited.For;
            if (!e.InTouch.Contains(invited.Guardian)) e.InTouch.Add(invited.Guardian);
        }
        changed = true;
        return new RecoverStartReply(e.Fingerprint, e.Of?.Id!);
    }

    /// <summary>A guardian takes up the invitation a new device made: it reaches them once they say, or it knows, whom it recovers.</summary>
    WireRecord AcceptRecovery(Person p, Errand e, Ref? named)
    {
        if (named is not null)
        {
            var them = Ward(p, named);
            if (e.Of is not null && e.Of != them) throw new Refused($"That device is not recovering {NameTo(p, them)}.");
            e.Of = them;
        }
        else if (e.Of is null)
            throw guards.Values.Any(g => g.Chosen.Contains(p))
                ? new Refused("That is a recovery invitation: say whom it is for, since the new device can't tell.", Statuses.NeedsFor)
                : new Refused("That is a recovery invitation, for a guardian. You guard nobody, so nothing is sent back.");
        else if (!GuardsOf(e.Of).Chosen.Contains(p))
            throw new Refused("Only one of their guardians can use that invitation. Nothing is sent back.");
        if (!e.InTouch.Contains(p)) e.InTouch.Add(p);
        changed = true;
        return new AcceptReply(NameTo(p, e.Of), e.Of.Id, null);
    }

    RecoverReply RecoverOf(Device d)
    {
        var e = d.Person is { } p ? errands.LastOrDefault(x => x.Of == p && x.Finished) : Begun(d);
        if (e is null) return new RecoverReply(null, null, null, null!, null, null, null, null!, null, null, [], [], null, null, false, null, null!, [], []);
        long? threshold = e.Of is { } them ? GuardsOf(them).Threshold : null;
        var lost = e.Finished ? e.Lost : (e.Of?.Devices ?? []).Select(x => new LostDevice(x.Key, x.Name, null)).ToList();
        return new RecoverReply(e.Proposed, e.Confirmed.Count, e.Endorsed.Count, e.Fingerprint, e.InTouch.Count, e.GaveBack.Count, null,
            e.Of?.Id!, InEffect(e), null, lost, [], null, threshold, !e.Finished, e.Finished, "", e.Finished ? KeptOf(e.Of!) : [], []);
    }

    /// <summary>Finishes a recovery. Its old devices are lost: what each wrote since they were lost is counted as set aside, all it wrote where that is not known.</summary>
    WireRecord Finish(Device d, long? lostAt)
    {
        var e = Begun(d) ?? throw new Refused("There is no recovery to finish here.");
        if (!InEffect(e)) throw new Refused("Not enough of your guardians have confirmed yet.");
        var p = e.Of!;
        var old = p.Devices.ToList();
        var written = shelves.Values.SelectMany(s => s.Items.Values).SelectMany(i => i.Versions).Where(v => v.Time >= (lostAt ?? 0)).ToList();
        e.Lost.AddRange(old.Select(x => new LostDevice(x.Key, x.Name, written.Count(v => v.Device == x))));
        foreach (var x in old) x.Person = null;
        p.Devices.Clear();
        Join(p, d, "admin");
        e.Finished = true;
        // Moves made in the week before are kept, for the person to undo any they don't know.
        e.Kept.AddRange(moves.Where(m => m.By == p && m.At > Now - 7 * 86400000L));
        return new RecoverFinishReply(true, e.Lost, old.Select(x => new PairAgain(x.Key, x.Name)).ToList(), string.Join(' ', Drawn(12)), []);
    }

    IEnumerable<Move> KeptBy(Person p) => errands.Where(e => e.Of == p && e.Finished).SelectMany(e => e.Kept);

    List<KeptChange> KeptOf(Person p) => KeptBy(p).Where(m => !m.Seen).Select(m => new KeptChange(m.At, "You", m.Undone is null && m.To.Ended is null,
        "", m.From, "", m.To.Name, m.Roles.Select(r => new RoleChange(r.From, NameTo(p, r.Who), r.To)).ToList(),
        m.TakenOut.Select(t => NameTo(p, t.Who)).ToList(), m.To.Id, "Undo", m.Undone!)).ToList();

    /// <summary>Moves the group on again as it was before a kept move: the roles back, and those taken out in again.</summary>
    WireRecord Undo(Person p, byte[] to)
    {
        var m = KeptBy(p).FirstOrDefault(x => x.To.Id.AsSpan().SequenceEqual(to)) ?? throw new Refused("That change is not kept here.");
        if (m.Undone is not null || m.To.Ended is not null) throw new Refused($"{m.To.Name} has moved on since, so that can't be undone.");
        var next = MoveOn(m.To, p, [], m.Roles.Select(r => (r.Who, r.From)).ToList());
        foreach (var (who, role) in m.TakenOut) next.Members.Add(new Membership(who, role));
        m.Undone = next.Id;
        return new RecoverUndoReply(next.Id, KeptOf(p));
    }
}
