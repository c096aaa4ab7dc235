// Part of the stand-in for Cardinal's backend service (see Program.cs): files, and the space they
// and the conversations take. Each person has files of their own at the top; two contacts who
// trust each other share a folder under People, and a group's members share one under Groups.
// Files are held in memory: a file put is read from the client's disk, and one saved is written
// there. Every change of a file keeps a version; what is removed is kept among the deleted until
// history is emptied or outlives how long it is kept. A file put from a device is changed from the
// version that device last took; one changed from an earlier version than its newest keeps both.
using System.Text;
using Cardinal.Core.Typed;
using static Cardinal.Core.Typed.Records;

namespace Cardinal.Stand;

/// <summary>The files and folders of one space, by their path in it, and what was removed from it.</summary>
public sealed class Shelf
{
    public SortedDictionary<string, Item> Items { get; } = new(StringComparer.Ordinal);
    public List<Gone> Deleted { get; } = new();
}

/// <summary>A folder, or a file with each version it has had, the newest last, and the version each device last took.</summary>
public sealed class Item(bool folder)
{
    public bool Folder { get; } = folder;
    public List<Made> Versions { get; } = new();
    public Dictionary<Device, long> Taken { get; } = new();
}

/// <summary>One version of a file, and the version it was changed from where a device changed one; who wrote it stays after the device is lost.</summary>
public sealed record Made(long Number, byte[] Bytes, long Time, Device Device, long? From)
{
    public Person? By { get; } = Device.Person;
}

/// <summary>What was removed from one path, and all that was under it, by their paths below it; who removed it stays after the device is lost.</summary>
public sealed record Gone(byte[] Id, string Path, long Time, Device Device, List<(string Below, Item Item)> Items)
{
    public Person? By { get; } = Device.Person;
}

public sealed partial class World
{
    // Each person's own files, and those of each conversation: two contacts' or a group's.
    readonly Dictionary<object, Shelf> shelves = new();
    // How long a person keeps the history of one space, where it is not what they keep for all.
    readonly Dictionary<(Person, Shelf), string> keeps = new();

    static readonly string[] Categories = ["People", "Groups", "Your devices"];

    WireRecord? AnswerFiles(Device d, WireRecord request)
    {
        switch (request)
        {
            case Asks.Files f:
                var p = Owner(d);
                var (shelf, inner, place) = Where(p, f.Path);
                var listed = shelf is null ? InCategory(p, f.Path!) : Under(shelf, inner).Select(x => FileOf(x.Key, x.Value));
                if (string.IsNullOrEmpty(f.Path))
                    listed = Categories.Select(c => new Records.File(null!, true, true, null, c, null, null, null, null!, null!)).Concat(listed);
                return new FilesReply(listed.ToList(), f.Path ?? "", place, false, null);
            case Asks.Conflicts:
                p = Owner(d);
                var tops = Categories.SelectMany(c => InCategory(p, c).Select(f => Join(c, f.Name))).Prepend("");
                return new ConflictsReply(tops.SelectMany(top => Where(p, top).Shelf!.Items.Where(x => TwoVersions(x.Value))
                    .Select(x => new Conflict([], false, Join(top, x.Key), []))).ToList(), false, null);
            case Asks.Mkdir m:
                (shelf, inner) = Space(Owner(d), m.Path);
                if (Name(inner).Trim().Length == 0) throw new Refused("A folder needs a name.");
                if (shelf.Items.ContainsKey(inner)) throw new Refused($"{Name(inner)} is already there.");
                FolderAt(shelf, Up(inner));
                shelf.Items[inner] = new Item(true);
                changed = true;
                return new MkdirReply(m.Path ?? "");
            case Asks.Put put:
                (shelf, inner) = Space(Owner(d), put.To);
                FolderAt(shelf, inner);
                PutLocal(shelf, inner, put.From ?? "", d);
                changed = true;
                return new PutReply(put.To ?? "");
            case Asks.Save s:
                (shelf, inner) = Space(Owner(d), s.Path);
                var version = VersionOf(At(shelf, inner), s.Version);
                WriteLocal(s.To, version.Bytes);
                At(shelf, inner).Taken[d] = version.Number;
                return new SaveReply(s.To ?? "", version.Bytes.Length);
            case Asks.Copy c:
                (shelf, inner) = Space(Owner(d), c.From);
                var (into, at) = Space(Owner(d), c.To);
                FolderAt(into, at);
                Graft(into, Join(at, Name(inner)), Tree(shelf, inner), d);
                changed = true;
                return new CopyReply(c.To ?? "");
            case Asks.Share s:
                p = Owner(d);
                var them = KnownTo(p, s.Who);
                if (!Shares(p, them)) throw new Refused($"No folder is shared with {NameOf(them)}.");
                var with = ShelfOf(them.Chat);
                foreach (var path in s.Paths ?? [])
                {
                    (shelf, inner) = Space(p, path);
                    Graft(with, Name(inner), Tree(shelf, inner), d);
                }
                if (!string.IsNullOrEmpty(s.Text)) AnswerMessages(d, new Asks.Say(s.Who, s.Text));
                changed = true;
                return new ShareReply(!string.IsNullOrEmpty(s.Text), "");
            case Asks.Move m:
                (shelf, inner) = Space(Owner(d), m.From);
                (into, at) = Space(Owner(d), m.To);
                if (into.Items.ContainsKey(at)) throw new Refused($"{Name(at)} is already there.");
                FolderAt(into, Up(at));
                foreach (var (below, item) in Take(shelf, inner)) into.Items[Join(at, below)] = item;
                changed = true;
                return new MoveReply(m.To ?? "");
            case Asks.Remove r:
                (shelf, inner) = Space(Owner(d), r.Path);
                shelf.Deleted.Add(new Gone(NewId(), inner, Now, d, Take(shelf, inner)));
                changed = true;
                return new RemoveReply(r.Path ?? "");
            case Asks.History h:
                p = Owner(d);
                (shelf, inner) = Space(p, h.Path);
                var file = At(shelf, inner);
                return new HistoryReply(h.Path ?? "", file.Versions.Select(v => new Records.Version(v == file.Versions[^1], v.Device.Name, true,
                    v.Bytes.Length, v.Time, v.Number, v.By == p ? null! : NameTo(p, v.By!))).ToList(), false, null);
            case Asks.Restore r:
                (shelf, inner) = Space(Owner(d), r.Path);
                var number = Store(shelf, inner, VersionOf(At(shelf, inner), r.Version).Bytes, d);
                changed = true;
                return new RestoreReply(r.Path ?? "", number);
            case Asks.Deleted x:
                p = Owner(d);
                (shelf, inner, _) = Where(p, x.Path);
                return new DeletedReply((shelf?.Deleted ?? []).Where(g => Up(g.Path) == inner).Select(g => new DeletedFile(
                    g.By == p ? g.Device.Name : NameTo(p, g.By!), g.Items[0].Item.Folder, g.Id, g.By == p,
                    Name(g.Path), Held(g.Items.Select(i => i.Item), false), g.Time)).ToList(), x.Path ?? "", false, null);
            case Asks.Undelete u:
                return Undelete(Owner(d), u);
            default:
                return AnswerSpace(d, request);
        }
    }

    /// <summary>
    /// Where a path the client names is: the space it is in and the path within it (none for a
    /// category, which only lists), and what kind of place it is.
    /// </summary>
    (Shelf? Shelf, string Inner, Place Place) Where(Person p, string? path)
    {
        var parts = (path ?? "").Split('/', 3);
        var below = parts.Length > 2 ? parts[2] : "";
        if (Categories.Contains(parts[0]))
        {
            if (parts.Length == 1) return (null, "", new Place("category", parts[0], null!, null!));
            if (parts[0] == "People" && p.Contacts.Values.FirstOrDefault(k => Shares(p, k) && NameOf(k) == parts[1]) is { } k)
                return (ShelfOf(k.Chat), below, new Place("shared", NameOf(k), k.Who.Id, null!));
            if (parts[0] == "Groups" && BandsOf(p).FirstOrDefault(b => b.Name == parts[1]) is { } b)
                return (ShelfOf(b), below, new Place("shared", b.Name, null!, b.Id));
            throw new Refused($"There is no folder {parts[1]} in {parts[0]}.");
        }
        return (ShelfOf(p), path ?? "", new Place("not", "", null!, null!));
    }

    (Shelf, string) Space(Person p, string? path) =>
        Where(p, path) is ({ } shelf, var inner, _) ? (shelf, inner) : throw new Refused("Nothing is kept there itself: open a folder in it.");

    Shelf ShelfOf(object whose) => shelves.TryGetValue(whose, out var shelf) ? shelf : shelves[whose] = new Shelf();

    // A folder is shared with a contact only while each trusts the other.
    static bool Shares(Person p, Known k) =>
        !k.Refused && k.Trusted && k.Who.Contacts.TryGetValue(p, out var back) && !back.Refused && back.Trusted;

    // A group's files stay with it when it moves on.
    Shelf ShelfOf(Band b) => bands.FirstOrDefault(x => b.Was is { } was && x.Id.AsSpan().SequenceEqual(was)) is { } earlier
        ? ShelfOf(earlier) : ShelfOf(b.Chat);

    IEnumerable<Band> BandsOf(Person p) => bands.Where(b => b.Ended is null && b.Of(p) is { In: true });

    IEnumerable<Records.File> InCategory(Person p, string category) => category switch
    {
        "People" => p.Contacts.Values.Where(k => Shares(p, k)).Select(k => new Records.File(null!, null, true, null, NameOf(k), null, null, null, k.Who.Id, null!)),
        "Groups" => BandsOf(p).Select(b => new Records.File(null!, null, true, null, b.Name, null, null, null, null!, b.Id)),
        _ => [],
    };

    static Records.File FileOf(string path, Item item) => item.Folder
        ? new(null!, null, true, null, Name(path), null, null, null, null!, null!)
        : new(null!, null, false, null, Name(path), item.Versions[^1].Bytes.Length, item.Versions[^1].Time, item.Versions.Count, null!, null!);

    static IEnumerable<KeyValuePair<string, Item>> Under(Shelf shelf, string folder)
    {
        FolderAt(shelf, folder);
        return shelf.Items.Where(x => Up(x.Key) == folder);
    }

    static string Up(string path) => path.LastIndexOf('/') is var i and >= 0 ? path[..i] : "";

    static string Name(string path) => path[(path.LastIndexOf('/') + 1)..];

    static string Join(string folder, string below) => folder.Length == 0 ? below : below.Length == 0 ? folder : folder + "/" + below;

    static Item At(Shelf shelf, string path) =>
        shelf.Items.TryGetValue(path, out var item) ? item : throw new Refused($"{Name(path)} is not there any more.");

    /// <summary>Refuses a folder that is not there; the top of a space always is.</summary>
    static void FolderAt(Shelf shelf, string path)
    {
        if (path.Length > 0 && !At(shelf, path).Folder) throw new Refused($"{Name(path)} is not a folder.");
    }

    static Made VersionOf(Item file, long? number) => file.Folder ? throw new Refused("A folder has no versions.")
        : number is null ? file.Versions[^1]
        : file.Versions.FirstOrDefault(v => v.Number == number) ?? throw new Refused("That version is not kept any more.");

    /// <summary>
    /// Keeps these bytes as the newest version of the file at the path; its number. A change made on
    /// the device is one from the version it last took.
    /// </summary>
    static long Store(Shelf shelf, string path, byte[] bytes, Device d, bool change = false)
    {
        if (!shelf.Items.TryGetValue(path, out var file)) shelf.Items[path] = file = new Item(false);
        if (file.Folder) throw new Refused($"There is a folder called {Name(path)} already.");
        var number = (file.Versions.LastOrDefault()?.Number ?? 0) + 1;
        file.Versions.Add(new Made(number, bytes, Now, d, change && file.Taken.TryGetValue(d, out var taken) ? taken : null));
        file.Taken[d] = number;
        return number;
    }

    /// <summary>Whether a file's newest version was changed from an earlier one than the version before it, which it keeps beside it.</summary>
    static bool TwoVersions(Item file) => file.Versions is [.., var before, var newest] && newest.From is { } from && from != before.Number;

    /// <summary>Puts a file or folder of the client's disk, with all that is in it, in a folder here.</summary>
    static void PutLocal(Shelf shelf, string folder, string from, Device d)
    {
        var path = Join(folder, System.IO.Path.GetFileName(from.TrimEnd('/', '\\')));
        if (!Directory.Exists(from)) { Store(shelf, path, ReadLocal(from), d, change: true); return; }
        Graft(shelf, path, [("", new Item(true))], d);
        foreach (var inside in Directory.EnumerateFileSystemEntries(from)) PutLocal(shelf, path, inside, d);
    }

    /// <summary>A file or folder and all that is under it, by their paths below it.</summary>
    static List<(string Below, Item Item)> Tree(Shelf shelf, string path)
    {
        At(shelf, path);
        return shelf.Items.Where(x => x.Key == path || x.Key.StartsWith(path + "/"))
            .Select(x => (x.Key[path.Length..].TrimStart('/'), x.Value)).ToList();
    }

    /// <summary>Takes a file or folder out, with all that is under it.</summary>
    static List<(string Below, Item Item)> Take(Shelf shelf, string path)
    {
        var tree = Tree(shelf, path);
        foreach (var (below, _) in tree) shelf.Items.Remove(Join(path, below));
        return tree;
    }

    /// <summary>Copies what a tree holds now to a path: its folders, and each file's newest version.</summary>
    static void Graft(Shelf shelf, string path, List<(string Below, Item Item)> tree, Device d)
    {
        foreach (var (below, item) in tree)
        {
            var to = Join(path, below);
            if (!item.Folder) Store(shelf, to, item.Versions[^1].Bytes, d);
            else if (!shelf.Items.TryGetValue(to, out var had)) shelf.Items[to] = new Item(true);
            else if (!had.Folder) throw new Refused($"There is a file called {Name(to)} already.");
        }
    }

    /// <summary>Puts what was removed back, under a name of its own where the name is taken now.</summary>
    WireRecord Undelete(Person p, Asks.Undelete u)
    {
        var (shelf, inner) = Space(p, u.Path);
        var gone = shelf.Deleted.Where(g => g.Path == inner && (u.Id is null || g.Id.AsSpan().SequenceEqual(Bytes(u.Id)))).ToList();
        if (gone.Count == 0) throw new Refused($"Nothing called {Name(inner)} was deleted here.");
        if (gone.Count > 1) throw new Refused($"More than one {Name(inner)} was deleted here: say which.");
        var (stem, ext) = (System.IO.Path.ChangeExtension(inner, null), System.IO.Path.GetExtension(inner));
        var back = inner;
        for (var n = 1; shelf.Items.ContainsKey(back); n++) back = $"{stem} ({n}){ext}";
        FolderAt(shelf, Up(back));
        foreach (var (below, item) in gone[0].Items) shelf.Items[Join(back, below)] = item;
        shelf.Deleted.Remove(gone[0]);
        changed = true;
        return new UndeleteReply(gone[0].Id, Join(Up(u.Path ?? ""), Name(back)));
    }

    /// <summary>The bytes the files hold: only as they are now, or with every version.</summary>
    static long Held(IEnumerable<Item> items, bool all) =>
        items.Where(i => !i.Folder).Sum(i => all ? i.Versions.Sum(v => (long)v.Bytes.Length) : i.Versions[^1].Bytes.Length);

    WireRecord? AnswerSpace(Device d, WireRecord request)
    {
        switch (request)
        {
            case Asks.SpaceUsage:
                var p = Owner(d);
                return new SpaceUsageReply(Spaces(p).Select(s =>
                {
                    var keep = keeps.GetValueOrDefault((p, s.Shelf), p.Keep);
                    var live = Held(s.Shelf.Items.Values, false);
                    var history = Held(s.Shelf.Items.Values, true) - live + Held(s.Shelf.Deleted.SelectMany(g => g.Items.Select(x => x.Item)), true);
                    var said = s.Chat?.Said.Sum(x => Encoding.UTF8.GetByteCount(x.Text) + x.Files.Sum(f => (long)f.Bytes.Length)) ?? 0;
                    return new Records.SpaceUsage(true, history, DaysOf(keep), live + said, 0, s.Name, keep == "forever" ? "history" : "history-days", s.Id);
                }).ToList(), false, null);
            case Asks.KeepOld k:
                p = Owner(d);
                long? days = null;
                if (k.Keep != "forever") days = long.TryParse(k.Keep, out var n) && n >= 0 ? n : throw new Refused("Give a number of days, or forever.");
                var worded = days is { } count ? Cardinal.Core.HistoryCost.Days(count) : "forever";
                var chosen = SpacesNamed(p, k.Space);
                if (k.Space is null) p.Keep = worded;
                foreach (var s in chosen.Where(s => k.Space is not null || !keeps.ContainsKey((p, s.Shelf))))
                {
                    if (k.Space is not null) keeps[(p, s.Shelf)] = worded;
                    if (days is { } kept) Drop(s.Shelf, Now - kept * 86_400_000);
                }
                changed = true;
                return new KeepOldReply(worded);
            case Asks.HistoryEmpty e:
                var dropped = SpacesNamed(Owner(d), e.Space).Select(s => Drop(s.Shelf, long.MaxValue)).ToList();
                changed = true;
                return new HistoryEmptyReply(dropped.Sum(x => x.Bytes), 0, dropped.Sum(x => x.Objects));
            default:
                return null;
        }
    }

    /// <summary>Each space a person has: their own files, and each conversation's with its files.</summary>
    IEnumerable<(byte[] Id, string Name, Shelf Shelf, Chat? Chat)> Spaces(Person p) =>
        new[] { (p.Id, "files", ShelfOf(p), (Chat?)null) }
            .Concat(p.Contacts.Values.Where(k => !k.Refused).Select(k => (k.Who.Id, NameOf(k), ShelfOf(k.Chat), (Chat?)k.Chat)))
            .Concat(BandsOf(p).Select(b => (b.Id, b.Name, ShelfOf(b), (Chat?)b.Chat)));

    /// <summary>The one space a request names, or all of them where it names none.</summary>
    List<(byte[] Id, string Name, Shelf Shelf, Chat? Chat)> SpacesNamed(Person p, Ref? space) => space is null ? Spaces(p).ToList()
        : [Spaces(p).FirstOrDefault(s => s.Id.AsSpan().SequenceEqual(Bytes(space))) is { Shelf: not null } one ? one : throw new Refused("There is no such space.")];

    static long? DaysOf(string keep) => keep == "forever" ? null : long.Parse(keep.Split(' ')[0]);

    /// <summary>Drops the older versions and what was deleted from before a time; the bytes and how many.</summary>
    static (long Bytes, long Objects) Drop(Shelf shelf, long before)
    {
        long bytes = 0, objects = 0;
        foreach (var file in shelf.Items.Values)
            foreach (var old in file.Versions.SkipLast(1).Where(v => v.Time < before).ToList())
            {
                file.Versions.Remove(old);
                (bytes, objects) = (bytes + old.Bytes.Length, objects + 1);
            }
        foreach (var gone in shelf.Deleted.Where(g => g.Time < before).ToList())
        {
            shelf.Deleted.Remove(gone);
            (bytes, objects) = (bytes + Held(gone.Items.Select(x => x.Item), true), objects + 1);
        }
        return (bytes, objects);
    }
}
