// Part of the stand-in for Cardinal's backend service (see Program.cs): this device and its
// identity: status, setting up a new identity, joining devices to one, names and the settings that
// each device keeps for itself.
using System.Security.Cryptography;
using Cardinal.Core.Typed;
using static Cardinal.Core.Typed.Records;

namespace Cardinal.Stand;

public sealed partial class World
{
    // The words recovery words are drawn from.
    static readonly string[] WordList =
    [
        "apple", "river", "stone", "cloud", "maple", "tiger", "lemon", "piano", "candle", "forest",
        "harbor", "meadow", "silver", "window", "garden", "rocket", "pepper", "violet", "anchor", "bridge",
        "castle", "dragon", "falcon", "ginger", "island", "jungle", "kettle", "ladder", "marble", "nectar",
        "orange", "pebble", "quartz", "rabbit", "saddle", "tunnel", "velvet", "walnut", "yellow", "zephyr",
    ];

    WireRecord? AnswerSetup(Device d, WireRecord request)
    {
        switch (request)
        {
            case Asks.Status:
                return Status(d);
            case Asks.Conditions c:
                if (c.PluggedIn is { } plugged && d.PluggedIn != plugged) (d.PluggedIn, changed) = (plugged, true);
                return new ConditionsReply(false, false, d.PluggedIn);
            case Asks.SetupBegin:
                if (d.Person is not null) throw new Refused("This device already has an identity.");
                d.Words = Drawn(12);
                var first = RandomNumberGenerator.GetInt32(12);
                d.Asked = [first, (first + 1 + RandomNumberGenerator.GetInt32(11)) % 12];
                return new SetupBeginReply(d.Asked, d.Words);
            case Asks.SetupFinish f:
                return SetupFinish(d, f);
            case Asks.Me me:
                var p = Owner(d);
                if (me.Name is { } name)
                {
                    if (name.Trim().Length == 0) throw new Refused("A name can't be blank.");
                    (p.Name, changed) = (name.Trim(), true);
                }
                return new MeReply(p.Name, me.Name is not null);
            case Asks.DeviceRename r:
                var renamed = Owner(d).Devices.FirstOrDefault(x => x.Key.AsSpan().SequenceEqual(Bytes(r.Device)))
                    ?? throw new Refused("That is not one of your devices.");
                if (string.IsNullOrWhiteSpace(r.Name)) throw new Refused("A device's name can't be blank.");
                (renamed.Name, changed) = (r.Name.Trim(), true);
                return new DeviceRenameReply(renamed.Key, renamed.Name);
            case Asks.PairShow s:
                if (d.Person is not null) throw new Refused("This device already has an identity.");
                if (s.Device is { } called) d.Name = called;
                d.PairCode ??= $"{RandomNumberGenerator.GetInt32(1000):000}-{RandomNumberGenerator.GetInt32(1000):000}";
                changed = true;
                return new PairShowReply([d.Name], d.PairCode);
            case Asks.PairType t:
                return PairType(d, t);
            case Asks.ReadMarkers m:
                if (m.On is { } on && d.ReadMarkers != on) (d.ReadMarkers, changed) = (on, true);
                return new ReadMarkersReply(d.ReadMarkers);
            case Asks.Network n:
                if (n.Mine is { } mine) (d.NetworkMine, changed) = (mine, true);
                var net = NetworkOf(d);
                return new NetworkReply(net.Answered, net.Ask, net.Known, net.Mine, net.Name, net.Router, net.Routers);
            case Asks.Router r:
                (d.RouterOn, d.RouterHere, changed) = (r.On ?? d.RouterOn, r.ThisDevice ?? false, true);
                var router = RouterOf(d);
                return new RouterReply(router.Error, router.Everywhere, router.External, router.Named, router.Network, router.On, router.Protocol, router.SecondsLeft, router.ThisDevice);
            case Asks.RecoverySheet:
                return new RecoverySheetReply(Owner(d).Devices.Where(x => x.AlwaysOn).Select(x => new Host([x.Name], x.Name, x.Key)).ToList());
            default:
                return null;
        }
    }

    WireRecord SetupFinish(Device d, Asks.SetupFinish f)
    {
        if (d.Person is not null) throw new Refused("This device already has an identity.");
        if (d.Words.Length == 0) throw new Refused("Begin setting up first.");
        if (string.IsNullOrWhiteSpace(f.Name)) throw new Refused("Give your name.");
        var answers = f.Answers ?? [];
        if (answers.Count != 2 || !answers.Select((w, i) => w.Trim().Equals(d.Words[d.Asked[i]], StringComparison.OrdinalIgnoreCase)).All(x => x))
            throw new Refused("Those are not the words asked for. Look at what you wrote down again.", Statuses.NeedsWords);
        var p = new Person(NewId(32), f.Name.Trim(), d.Words);
        people.Add(p);
        Join(p, d, "admin");
        d.Words = [];
        return new SetupFinishReply(d.Name, p.Name);
    }

    void Join(Person p, Device d, string power)
    {
        p.Devices.Add(d);
        (d.Person, d.Power, d.PairCode, changed) = (p, power, null, true);
    }

    WireRecord PairType(Device d, Asks.PairType t)
    {
        var p = Owner(d);
        var code = t.Code?.Trim() ?? "";
        var joining = devices.Values.FirstOrDefault(x => x.Person is null && x.PairCode == code)
            ?? throw new Refused("No device is showing that code. Check it, and that the other device is still showing it.");
        Join(p, joining, t.Admin == true ? "admin" : "member");
        return new PairTypeReply(joining.Name);
    }

    StatusReply Status(Device d)
    {
        var p = d.Person;
        var mine = p?.Devices ?? [d];
        var list = mine.Select(x => new Records.Device("", "", null!, x.Key, x.Name, x == d || Online(x), x.Power, x == d, "", null!, null, null, null)).ToList();
        var pairing = d.PairCode is { } code ? new Pairing("", code, "", "waiting", "member") : null!;
        return new StatusReply(
            new Bluetooth(null, 0, "", "", false, null, "", 0, 0, "", 0, false), 0,
            new Conditions(false, false, d.PluggedIn), 0,
            new Copies(0, mine.Count, mine.Count, [], 0, Now, 0), list, true, "", null,
            p?.Id!, p?.Id!, new Inspection(false, null), [], "", "", "", "", null, d.Name,
            NetworkOf(d), 0, 0, new OldVersions(null, null, p?.Keep ?? "forever", new OnlyHere(0, 0), null), pairing,
            [], false, new Progress(0, 0, 0, 0, "", 0), d.ReadMarkers, false, p?.Keep ?? "forever",
            RouterOf(d), [], 0, false, null, new Redial(false, false, new Sparing(0, 0)), []);
    }

    // The network a device is on: asked about until it is answered.
    static Records.Network NetworkOf(Device d) =>
        new(d.NetworkMine is not null ? true : null, d.NetworkMine is null, true, d.NetworkMine == true, "This network", "", d.RouterOn);

    static Router RouterOf(Device d) => new("", d.RouterOn && !d.RouterHere, "", [], NetworkOf(d), d.RouterOn, "", null, d.RouterOn && d.RouterHere);
}
