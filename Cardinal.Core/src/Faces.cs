using System;
using System.Collections.Generic;
using System.Linq;

namespace Cardinal.Core;

// One voice's place in the room, in the container's own units.
public readonly record struct Box(double X, double Y, double W, double H)
{
    public double Right => X + W;
    public double Bottom => Y + H;
}

// A placed voice: its box, the level it is shown at, and whether it is pinned.
public sealed record Tile(Id Voice, Box Box, int Level, bool Pinned);

// The remote Faces laid out for one container: the mode, the placed tiles, and the voices left out.
public sealed record FacesLayout(FacesMode Mode, IReadOnlyList<Tile> Tiles, IReadOnlyList<Id> Hidden)
{
    // What playout is asked to hear: every placed voice at its level, the rest at zero.
    public List<(Id Voice, int Level)> Levels() =>
        Tiles.Select(t => (t.Voice, t.Level)).Concat(Hidden.Select(v => (v, 0))).ToList();

    // The tile with the largest box.
    public Tile? Largest() => Tiles.OrderByDescending(t => t.Box.W * t.Box.H).FirstOrDefault();

    // In a gallery the lowest, then rightmost tile; with a speaker, the first tile.
    public Tile? Corner() => Mode == FacesMode.Grid
        ? Tiles.OrderByDescending(t => t.Box.Bottom).ThenByDescending(t => t.Box.Right).FirstOrDefault()
        : Tiles.FirstOrDefault();
}

// Tracks which voices are present and how much each has spoken recently, and lays them out as tiles.
public sealed class Faces
{
    public const int None = 0;
    public const int Small = 1;
    public const int Large = 2;
    public const int Desktop = 6;
    public const double LargeFrom = 480;
    public const double Gap = 8;
    public static readonly TimeSpan GoneAfter = TimeSpan.FromSeconds(15);

    private const double HalfLife = 3;     // decay: after this it counts as half, after two halves a quarter
    private const double Floor = 0.6;      // share of recent talk that earns the largest box
    private const double KeepFloor = 0.45; // share needed to keep it once held
    private const double Enough = 0.5;     // least recent talk, in seconds, to take or keep the floor

    private sealed class Seen
    {
        public readonly Id Voice;
        public TimeSpan Heard;
        public TimeSpan? Spoke;
        public double TalkAt;     // talk banked here...
        public TimeSpan At;       // ...and when the bank was last set
        public Seen(Id voice, TimeSpan now) { Voice = voice; Heard = now; At = now; }
        /// <summary>
        /// Talk halves every HalfLife seconds since the bank was set: 4 seconds banked 6 seconds
        /// ago counts as 1. A `now` earlier than At is treated as no time passed, so talk never
        /// grows.
        /// </summary>
        public double Talk(TimeSpan now) => TalkAt * Math.Pow(0.5, Math.Max(0, (now - At).TotalSeconds) / HalfLife);
    }

    private readonly List<Seen> seen = new();
    private readonly object guard = new();
    private Id? floor;
    private Id? pinned;

    private Seen Entry(Id voice, TimeSpan now)
    {
        var seen = this.seen.Find(s => s.Voice == voice);
        if (seen == null) { seen = new Seen(voice, now); this.seen.Add(seen); }
        // Heard only moves forward, so a late call with an older time cannot make a voice look
        // gone sooner.
        if (now > seen.Heard) seen.Heard = now;
        return seen;
    }

    // Hearing a voice is what earns it a Face.
    public void Heard(Id voice, TimeSpan now) { lock (guard) { Entry(voice, now); } }

    // A turn adds its length to the voice's decaying talk, banked at the time it ended.
    public void Spoke(Id voice, double seconds, TimeSpan now)
    {
        // The bank is decayed to `now` before the turn is added: 2 seconds banked 3 seconds ago
        // plus a 1.5 second turn banks 2.5.
        lock (guard) { var s = Entry(voice, now); s.TalkAt = s.Talk(now) + seconds; s.At = now; s.Spoke = now; }
    }

    // Pinning a voice makes it the largest; pinning the pinned voice again unpins it and gives the floor back to talk.
    public void Pin(Id voice) { lock (guard) pinned = pinned == voice ? null : voice; }
    public Id? Pinned { get { lock (guard) return pinned; } }

    public List<Id> Present(TimeSpan now) { lock (guard) return PresentLocked(now); }

    private List<Id> PresentLocked(TimeSpan now)
    {
        seen.RemoveAll(s => now - s.Heard >= GoneAfter);
        if (pinned.HasValue && !seen.Exists(s => s.Voice == pinned)) pinned = null;
        if (floor.HasValue && !seen.Exists(s => s.Voice == floor)) floor = null;
        return seen.Select(s => s.Voice).ToList();
    }

    // The voice holding the floor: the holder keeps it while its share of recent talk stays at KeepFloor;
    // otherwise the most talkative voice with at least Floor of the share takes it, or nobody does. Either way
    // the voice needs Enough talk.
    private Id? TheFloor(TimeSpan now)
    {
        var total = seen.Sum(s => s.Talk(now));
        // A holder keeps the floor at a 0.45 share, but a challenger needs 0.6, so two close
        // talkers don't swap the largest box back and forth. With a total of 2.0, a holder with
        // 1.0 stays, while a newcomer would need 1.2.
        var held = seen.Find(s =>
            s.Voice == floor && s.Talk(now) >= Enough && (total > 0 ? s.Talk(now) / total : 0) >= KeepFloor);
        // Above a 0.6 share at most one voice can qualify, so the ordering only matters when
        // nobody does.
        floor = held?.Voice
            ?? seen.Where(s => s.Talk(now) >= Enough && (total > 0 ? s.Talk(now) / total : 0) >= Floor)
                   .OrderByDescending(s => s.Talk(now))
                   .FirstOrDefault()?.Voice;
        return floor;
    }

    // The whole remote Faces, for one container: the pinned voice or the floor leads, then the most recent
    // speakers, and at most `most` are placed.
    public FacesLayout Layout(double w, double h, int most, int ceiling, TimeSpan now)
    {
        lock (guard)
        {
            // Pruning comes first so that pinned, floor and the placed list only name voices still
            // present.
            PresentLocked(now);
            // `??` skips TheFloor while a voice is pinned, so the floor holder is not updated
            // until the pin is released.
            var large = pinned ?? TheFloor(now);
            var placed = seen.Select((s, i) => (s, i))
                .OrderBy(x => x.s.Voice == large ? 0 : 1)
                .ThenByDescending(x => x.s.Spoke ?? TimeSpan.MinValue)
                .ThenBy(x => x.i)
                .Select(x => x.s.Voice)
                .ToList();
            // A negative `most` places nobody, and any `most` above the number present places
            // everyone.
            var count = Math.Clamp(most, 0, placed.Count);
            var mode = large != null && count > 0 && placed[0] == large ? FacesMode.Speaker : FacesMode.Grid;
            var boxes = mode == FacesMode.Speaker ? SpeakerBoxes(w, h, count) : GridBoxes(w, h, count);
            var tiles = new List<Tile>();
            for (var n = 0; n < count; n++)
            {
                var level = mode == FacesMode.Speaker
                    ? (n == 0 ? Large : Small)
                    : (boxes[n].W >= LargeFrom ? Large : Small);
                tiles.Add(new Tile(placed[n], boxes[n], Math.Min(level, ceiling), placed[n] == pinned));
            }
            return new FacesLayout(mode, tiles, placed.Skip(count).ToList());
        }
    }

    // The speaker filmstrip: the speaker takes the top, everyone else a row of 16:9 tiles along the bottom, about
    // a quarter of the height (60 to 200), narrowed to fit the width.
    public static List<Box> SpeakerBoxes(double w, double h, int n)
    {
        if (n <= 0) return new List<Box>();
        if (n == 1) return new List<Box> { new(0, 0, w, h) };
        var cols = n - 1;
        // At h=1000, 240 is clamped to 200, which gives tiles 355.6 wide.
        var strip = Math.Clamp(h * 0.24, 60, 200);
        var width = strip * 16 / 9;
        // When the row would overflow the width, tiles shrink to fit and the strip keeps 16:9. The
        // width never drops below 1.
        if (cols * width + (cols - 1) * Gap > w) { width = Math.Max(1, (w - (cols - 1) * Gap) / cols); strip = width * 9 / 16; }
        var boxes = new List<Box> { new(0, 0, w, Math.Max(1, h - strip - Gap)) };
        var total = cols * width + (cols - 1) * Gap;
        var x = (w - total) / 2;
        for (var i = 0; i < n - 1; i++) boxes.Add(new Box(x + i * (width + Gap), h - strip, width, strip));
        return boxes;
    }

    // Boxes for n tiles in a grid: the column count that gives each tile the largest 16:9 picture wins, and a
    // short last row is centred rather than stretched.
    public static List<Box> GridBoxes(double w, double h, int n)
    {
        if (n <= 0) return new List<Box>();
        // Rows is ceiling division: 5 tiles in 2 columns take 3 rows.
        int Rows(int c) => (n + c - 1) / c;
        (double Width, double Height) Sizes(int c) =>
            ((w - (c - 1) * Gap) / c, (h - (Rows(c) - 1) * Gap) / Rows(c));
        double Area(int c) { var (width, height) = Sizes(c); var side = Math.Min(width, height * 16 / 9); return side * side; }
        var cols = 1;
        // Strict `>` keeps the fewer columns on a tie. At 1280x720 with 4 tiles, 2 columns give a
        // 633-wide picture against 421 for 3, so 2 wins.
        for (var c = 2; c <= n; c++) if (Area(c) > Area(cols)) cols = c;
        var (width, height) = Sizes(cols);
        var rows = Rows(cols);
        var boxes = new List<Box>(n);
        for (var row = 0; row < rows; row++)
        {
            var in_row = Math.Min(n - row * cols, cols);
            var rowWidth = in_row * width + (in_row - 1) * Gap;
            var x = (w - rowWidth) / 2;
            for (var col = 0; col < in_row; col++) boxes.Add(new Box(x + col * (width + Gap), row * (height + Gap), width, height));
        }
        return boxes;
    }

    // Diffs what has been said about the levels against what should be playing now, returning the changes to
    // apply (voices no longer placed are set to zero) and recording the new non-zero levels.
    public static List<(Id Voice, int Level)> ToSay(Dictionary<Id, int> said, IReadOnlyList<(Id Voice, int Level)> now)
    {
        var say = new List<(Id, int)>();
        foreach (var (v, l) in now)
            if (said.GetValueOrDefault(v) != l) say.Add((v, l));
        foreach (var (v, l) in said)
            if (l != 0 && !now.Any(n => n.Voice == v)) say.Add((v, 0));
        // The caller's dictionary is rewritten to hold only non-zero levels.
        said.Clear();
        foreach (var (v, l) in now.Where(n => n.Level != 0)) said[v] = l;
        return say;
    }

    // The size to encode a picture at for a tile: a Large tile gets up to 720x720 pixels of area, any other
    // 240x240, at the container's aspect ratio and never bigger than the container, in even sizes.
    public static (int Width, int Height) EncodedSize(int size, int cw, int ch)
    {
        const double LargeArea = 720 * 720;
        int Even(double x) => Math.Max(2, (int)Math.Floor(x / 2) * 2);   // the encoder takes even sizes
        // The non-Large area is 720²/9, which is 240x240. In a 1280x720 container a Large tile
        // gets 960x540 and any other gets 320x180.
        var area = size == Large ? LargeArea : LargeArea / 3 / 3;
        // Sizes below 2 are raised to 2, which keeps the aspect division finite.
        double w = Math.Max(cw, 2), h = Math.Max(ch, 2), aspect = w / h;
        double cap_w = Math.Sqrt(area * aspect), cap_h = cap_w / aspect;
        if (cap_w > w || cap_h > h) { var s = Math.Min(w / cap_w, h / cap_h); cap_w *= s; cap_h *= s; }
        return (Even(cap_w), Even(cap_h));
    }

    // A sequence gap worth repairing from the history, rather than plain reordering or a stale frame.
    public static bool LostBetween(ushort last, ushort seq) => (ushort)(seq - last) is var d && d > 1 && d < 32768;

    // A w by h picture scaled to fit the room, keeping its shape, centred.
    public static Box Contained(double w, double h, double roomW, double roomH)
    {
        // A 640x480 picture in 1280x720 scales by 1.5 to 960x720 at x=160.
        var scale = Math.Min(roomW / Math.Max(1, w), roomH / Math.Max(1, h));
        var pw = w * scale;
        var ph = h * scale;
        return new Box((roomW - pw) / 2, (roomH - ph) / 2, pw, ph);
    }

    // Where a w by h self-view sits in the bottom-right corner of a box, inset from its edges.
    public static (double X, double Y) SelfViewAt(Box on, double w, double h, double inset = 14) =>
        (Math.Max(0, on.Right - w - inset), Math.Max(0, on.Bottom - h - inset));
}
