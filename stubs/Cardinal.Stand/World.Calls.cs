// Part of the stand-in for Cardinal's backend service (see Program.cs): calls, and the clipboard
// that a person's devices share. A conversation has at most one call going on. It rings on the
// devices of those called until they answer on one of them; what a device on a live call sends on
// its call media reaches the devices of the others on it, marked with the sender's voice.
using Cardinal.Core.Typed;
using static Cardinal.Core.Typed.Records;

namespace Cardinal.Stand;

/// <summary>One person on a call: "calling", "ringing" or "live"; "" once they are off it.</summary>
public sealed class Party(Person who, byte[] voice)
{
    public Person Who { get; } = who;
    public byte[] Voice { get; } = voice;
    public string State { get; set; } = "";
    // The formats they offered or took, by the hashes of their names.
    public List<byte[]> Formats { get; set; } = new();
    public bool? Camera { get; set; }
    // The call-media connections of their devices.
    public List<(Device Device, Link Link)> Media { get; } = new();
}

/// <summary>A call between two contacts, or a group's. The one who called is the first party.</summary>
public sealed class Calling(byte[] id, Band? band)
{
    public byte[] Id { get; } = id;
    public Band? Band { get; } = band;
    public List<Party> Parties { get; } = new();
    // When it went live, and whether anyone answered; how and when it ended, null while it goes on.
    public long Live { get; set; }
    public bool Answered { get; set; }
    public string? How { get; set; }
    public long At { get; set; }
    // The size each party wants of another's pictures, in a group call: 0 none, 1 small, 2 large.
    public Dictionary<(Party Of, Party By), long> Levels { get; } = new();

    public Party? Of(Person p) => Parties.FirstOrDefault(x => x.Who == p);
}

public sealed partial class World
{
    readonly List<Calling> calls = new();
    // What each person last copied, on which device, and when.
    readonly Dictionary<Person, (string Text, Device From, long At)> clips = new();

    WireRecord? AnswerCalls(Device d, WireRecord request, Link link, ref Action<byte[]>? then)
    {
        switch (request)
        {
            case Asks.Call:
                var p = Owner(d);
                // A call that found them busy is the caller's to hear of.
                var ended = calls.LastOrDefault(c => c.How is not null && c.Of(p) is not null && (c.How != "busy" || c.Parties[0].Who == p));
                return new CallReply(CallOf(p) is { } now ? CallTo(p, now, d) : null!, ended is null ? null! : EndedTo(p, ended));
            case Asks.CallStart s:
                return Start(Owner(d), s);
            case Asks.CallAnswer a:
                p = Owner(d);
                var call = CallOf(p) ?? throw new Refused("There is no call to answer.");
                var me = call.Of(p)!;
                if (a.Join == true && call.Band is { } band && band.Offers.RemoveAll(o => o.Who == p) > 0) Join(band, p, a.Reach == true);
                me.Formats = Hashed(a.FormatNames);
                if (me.State == "ringing")
                {
                    foreach (var x in call.Parties.Where(x => x == me || x.State == "calling")) x.State = "live";
                    call.Answered = true;
                    if (call.Live == 0) call.Live = Now;
                }
                changed = true;
                return Done;
            case Asks.CallEnd:
                p = Owner(d);
                if (CallOf(p) is { } leaving) Leave(leaving, leaving.Of(p)!);
                return Done;
            case Asks.CallMedia:
                p = Owner(d);
                call = CallOf(p);
                me = call?.Of(p) is { State: "live" } on ? on : throw new Refused("You are not on a call.");
                me.Media.Add((d, link));
                then = bytes => Relay(call!, me, d, bytes);
                return Done;
            case Asks.ClipCopy c:
                p = Owner(d);
                clips[p] = (c.Text ?? "", d, Now);
                changed = true;
                return new ClipCopyReply(p.Devices.Count(x => x != d && Online(x)));
            case Asks.Clip:
                p = Owner(d);
                // A copy is gone after ten minutes.
                return clips.TryGetValue(p, out var clip) && Now - clip.At < 600_000
                    ? new ClipReply(clip.From.Name, clip.From == d, (Now - clip.At) / 1000, clip.Text)
                    : new ClipReply(null!, null, null, null!);
            default:
                return null;
        }
    }

    /// <summary>The call this person is calling, rung on or live on.</summary>
    Calling? CallOf(Person p) => calls.FirstOrDefault(c => c.How is null && c.Of(p) is { State.Length: > 0 });

    static Party PartyOf(Calling call, Person p)
    {
        if (call.Of(p) is { } had) return had;
        call.Parties.Add(new Party(p, NewId()));
        return call.Parties[^1];
    }

    static List<byte[]> Hashed(IReadOnlyList<string>? formats) => (formats ?? []).Select(Cardinal.Core.Formats.DraftName).ToList();

    /// <summary>
    /// A call to a contact rings them, unless they are on another call. A group's call is joined
    /// where it goes on, else started; it rings those named, else every member and everyone asked
    /// in who is not on a call.
    /// </summary>
    WireRecord Start(Person p, Asks.CallStart s)
    {
        var band = s.Group is null ? null : Band(s.Group);
        var call = CallOf(p);
        if (call is not null && (band is null || call.Band != band)) throw new Refused("You are on a call already. End it first.");
        changed = true;
        if (band is null)
        {
            var them = KnownTo(p, s.Who).Who;
            call = new Calling(NewId(), null);
            call.Parties.Add(new Party(p, NewId()) { State = "calling", Formats = Hashed(s.FormatNames) });
            call.Parties.Add(new Party(them, NewId()) { State = CallOf(them) is null ? "ringing" : "" });
            calls.Add(call);
            if (call.Parties[1].State == "") End(call, "busy");
            return Done;
        }
        Member(p, band);
        call ??= calls.FirstOrDefault(c => c.How is null && c.Band == band);
        if (call is null) calls.Add(call = new Calling(NewId(), band) { Live = Now });
        PartyOf(call, p).State = "live";
        var asked = band.Current.Select(m => m.Who).Concat(band.Offers.Select(o => o.Who))
            .Where(x => x != p && (s.Ring is null || s.Ring.Any(r => x.Id.AsSpan().SequenceEqual(Bytes(r)))));
        foreach (var who in asked.Where(x => CallOf(x) is null).ToList()) PartyOf(call, who).State = "ringing";
        return Done;
    }

    /// <summary>
    /// One leaves a call. A call between two ends with it: declined, missed or ended; a group's
    /// ends once nobody is live on it.
    /// </summary>
    void Leave(Calling call, Party me)
    {
        var was = me.State;
        me.State = "";
        changed = true;
        if (call.Band is null) End(call, was == "ringing" ? "declined" : call.Answered ? "ended" : "missed");
        else if (!call.Parties.Any(x => x.State == "live")) End(call, call.Answered ? "ended" : "missed");
    }

    void End(Calling call, string how)
    {
        (call.How, call.At) = (how, Now);
        foreach (var x in call.Parties) x.State = "";
        // A group keeps its last call for the call list.
        if (call.Band is { } band) band.LastCall = new CallEnded(band.Id, how, call.Id, band.Name, null!, call.At);
    }

    static Party Other(Calling call, Person p) => call.Parties.First(x => x.Who != p);

    /// <summary>The call as one device of this person sees it. Their own voice is among the others' while another of their devices is on it.</summary>
    Records.Call CallTo(Person p, Calling call, Device d)
    {
        var me = call.Of(p)!;
        var b = call.Band;
        var other = b is null ? Other(call, p) : null;
        var voices = call.Parties.Where(x => x.State == "live" && (x != me || x.Media.Any(m => m.Device != d && !m.Link.Closed)))
            .Select(x => new Voice(p.Contacts.ContainsKey(x.Who), x.Who.Id, NameTo(p, x.Who), "", x.Voice, x == me, x.Camera == true)).ToList();
        return new Records.Call(null!, b?.Id!, call.Id, null, b?.Name ?? NameTo(p, other!.Who), call.Parties[0].Formats,
            call.Parties.Count(x => x.State == "live"), "", call.Live == 0 ? null : (Now - call.Live) / 1000, me.State, me.Formats,
            other?.Who.Id!, voices, other?.Formats!, other?.Camera, b is null ? null! : MemberOf(p, b, b.Of(call.Parties[0].Who)!),
            b?.Current.Where(m => m.Role is "owner" or "admin").Select(m => MemberOf(p, b, m)).ToList()!,
            b?.Offers.Any(o => o.Who == p), b is null ? null! : ReachOf(p, b, b.Of(p)), b?.ForCall);
    }

    CallEnded EndedTo(Person p, Calling call) => call.Band is { } b
        ? new CallEnded(b.Id, call.How!, call.Id, b.Name, null!, call.At)
        : new CallEnded(null!, call.How!, call.Id, NameTo(p, Other(call, p).Who), Other(call, p).Who.Id, call.At);

    /// <summary>
    /// What one device on a call sends on its call media: sound, pictures and viewports go to the
    /// others on the call, and to its person's other devices on it, from the sender's voice; a key
    /// or a level asked of one voice goes to that voice alone, a level as the sizes of it that are wanted.
    /// </summary>
    void Relay(Calling call, Party from, Device device, byte[] bytes)
    {
        WireRecord heard;
        try { heard = Wire.Read(bytes, CallMedia.Kinds); }
        catch (Exception e) when (e is Cardinal.Core.Malformed or NotAsDeclared) { return; }
        List<(Link, byte[])> sends = new();
        lock (gate)
        {
            var to = call.Parties.Where(x => x.State == "live").ToList();
            var named = heard switch { CallMedia.Key k => k.From, CallMedia.Level l => l.From, _ => null };
            if (named is not null) to = to.Where(x => x.Voice.AsSpan().SequenceEqual(named)).ToList();
            if (heard is CallMedia.Level level) foreach (var x in to) call.Levels[(x, from)] = level.Level_;
            if (heard is CallMedia.Camera camera) (from.Camera, changed) = (camera.Camera_, true);
            foreach (var x in to)
            {
                WireRecord? said = heard switch
                {
                    CallMedia.Audio a => new CallMedia.Audio(a.Audio_, from.Voice),
                    CallMedia.Frame f => new CallMedia.Frame(f.Frame_, f.Format, from.Voice, f.Size),
                    CallMedia.Viewport v => new CallMedia.Viewport(v.Width, v.Height, from.Voice),
                    CallMedia.Key k => new CallMedia.Key(null!, k.Size),
                    CallMedia.Level => new CallMedia.Asked(call.Levels.Any(l => l.Key.Of == x && l.Value == 1), call.Levels.Any(l => l.Key.Of == x && l.Value == 2)),
                    _ => null,
                };
                if (said is null) continue;
                var message = Wire.EncodeMessage(said);
                sends.AddRange(x.Media.Where(m => m.Device != device && m.Link.Ready && !m.Link.Closed).Select(m => (m.Link, message)));
            }
        }
        Tell();
        foreach (var (link, message) in sends) _ = link.SendAsync(message);
    }
}
