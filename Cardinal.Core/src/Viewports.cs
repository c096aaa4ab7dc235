using System.Diagnostics;

namespace Cardinal.Core;

/// <summary>
/// How big a frame is as a fraction of the picture it was cropped out of, on each side: 1 is all of it, and what shrinks as it is zoomed in.
/// </summary>
public readonly record struct Crop(double Width, double Height)
{
    /// <summary>All of it.</summary>
    public static readonly Crop Whole = new(1, 1);

    /// <summary>How much of a picture with the aspect <paramref name="s"/> is shown in a view with the aspect <paramref name="r"/>.</summary>
    public static Crop For(double s, double r) =>
        s <= 0 || r <= 0 || !double.IsFinite(s) || !double.IsFinite(r)
            ? Whole : new(Math.Min(1, r / s), Math.Min(1, s / r));

    /// <summary>
    /// A zero height would divide by zero, so it falls back to Whole. A zero width gives aspect 0,
    /// which For(double, double) also turns into Whole.
    /// </summary>
    public static Crop For(int pictureWidth, int pictureHeight, int viewWidth, int viewHeight) =>
        pictureHeight <= 0 || viewHeight <= 0
            ? Whole : For((double)pictureWidth / pictureHeight, (double)viewWidth / viewHeight);

    /// <summary>How much of a picture of this shape any of these devices show.</summary>
    public static Crop Union(IEnumerable<Crop> crops)
    {
        var all = crops.ToList();
        // Keeps the widest and the tallest share separately, so the result can be larger than any
        // one device's crop. An empty list gives Whole.
        return all.Count == 0 ? Whole : new(all.Max(c => c.Width), all.Max(c => c.Height));
    }

    /// <summary>How much there is of a picture of this shape that every one of these devices shows.</summary>
    public static Crop Intersection(IEnumerable<Crop> crops)
    {
        var all = crops.ToList();
        return all.Count == 0 ? Whole : new(all.Min(c => c.Width), all.Min(c => c.Height));
    }

    /// <summary>This as a share of what it is shown within, on each side: so that a picture cut to it is not cut again, and what is taken out is taken out everywhere.</summary>
    public Crop Within(Crop outer) => new(Math.Min(1, Width / outer.Width), Math.Min(1, Height / outer.Height));

    /// <summary>What fits in a raster of that size, and where on each axis it starts: in one platform's pixels, where at least one pixel of each.</summary>
    public (int X, int Y, int Width, int Height) In(int width, int height)
    {
        // Rounds to whole pixels, then keeps at least one pixel and at most all of them.
        // Math.Clamp throws if width or height is below 1. For 1920 wide and Width 0.5625 this
        // gives 1080 pixels, starting at X 420.
        var w = Math.Clamp((int)Math.Round(width * Width), 1, width);
        var h = Math.Clamp((int)Math.Round(height * Height), 1, height);
        // The frame is centred. When the leftover is odd, integer division puts the extra pixel on
        // the right or at the bottom.
        return ((width - w) / 2, (height - h) / 2, w, h);
    }
}

/// <summary>One picture, four bytes a pixel in BGRA order, uncompressed, with no stride beyond the width.</summary>
public sealed record Picture(int Width, int Height, byte[] Bgra);

/// <summary>
/// Keeps the last view size heard from each device, and drops any not heard from for longer than
/// Forgotten.
/// </summary>
public sealed class Viewports
{
    /// <summary>How long a device's view is kept after it was last heard of.</summary>
    public static readonly TimeSpan Forgotten = TimeSpan.FromSeconds(12);

    private readonly Func<TimeSpan> now;
    private readonly Dictionary<Id, (int Width, int Height, TimeSpan At)> seen = [];

    /// <summary>
    /// The clock can be passed in for tests. The default counts from construction and is never
    /// changed by the wall clock.
    /// </summary>
    public Viewports(Func<TimeSpan>? now = null)
    {
        if (now is null)
        {
            var clock = Stopwatch.StartNew();
            now = () => clock.Elapsed;
        }
        this.now = now;
    }

    public void Heard(Id from, long width, long height)
    {
        // Sides outside 1 to 65535 are ignored, and the device's earlier entry stays as it was.
        // This also keeps the cast to int lossless.
        if (width <= 0 || height <= 0 || width > ushort.MaxValue || height > ushort.MaxValue)
        {
            return;
        }
        // Every access to seen is under this lock.
        lock (seen)
        {
            seen[from] = ((int)width, (int)height, now());
        }
    }

    public List<(int Width, int Height)> Current()
    {
        lock (seen)
        {
            var t = now();
            // Stale entries are removed only when read. An entry exactly Forgotten old is kept.
            // ToList is needed because a dictionary cannot be changed while it is being
            // enumerated.
            foreach (var from in seen.Where(kv => t - kv.Value.At > Forgotten).Select(kv => kv.Key).ToList())
            {
                seen.Remove(from);
            }
            return seen.Values.Select(v => (v.Width, v.Height)).ToList();
        }
    }

    private List<Crop> Crops(int width, int height) =>
        Current().Select(v => Crop.For(width, height, v.Width, v.Height)).ToList();

    /// <summary>What fits in a <paramref name="width"/>×<paramref name="height"/> raster of it: the whole of what anyone has seen of a picture of that shape.</summary>
    public Crop Union(int width, int height) => Crop.Union(Crops(width, height));

    public Crop Intersection(int width, int height) => Crop.Intersection(Crops(width, height));

    /// <summary>
    /// The part every device shows, as a share of what any of them shows; null until at least two have been heard from.
    /// </summary>
    public Crop? Reticle(int width, int height) => Crops(width, height) is { Count: >= 2 } all
        ? Crop.Intersection(all).Within(Crop.Union(all)) : null;

    /// <summary>
    /// The shape of a picture, reduced to its smallest whole ratio. Sides of more than 16 bits are shrunk on both axes together first.
    /// </summary>
    public static (int Width, int Height)? Shape(double width, double height)
    {
        if (width < 1 || height < 1 || !double.IsFinite(width) || !double.IsFinite(height))
        {
            return null;
        }
        // Scale never goes below 1, so small sides are never enlarged. For example, 1920×1080
        // keeps scale 1, the Gcd of 120 reduces it to 16×9, and 131070×65535 first halves to
        // 65535×32768.
        var scale = Math.Max(1, Math.Max(width, height) / ushort.MaxValue);
        // Keeps a very thin side at 1 rather than 0. A 0 would make Gcd return the other side and
        // give a ratio like (1, 0).
        var w = Math.Max(1, (int)Math.Round(width / scale));
        var h = Math.Max(1, (int)Math.Round(height / scale));
        var d = Gcd(w, h);
        return (w / d, h / d);
    }

    /// <summary>
    /// Euclid's algorithm. Both sides are at least 1 here, so the result is too, and dividing by it
    /// is always possible.
    /// </summary>
    private static int Gcd(int a, int b)
    {
        while (b != 0)
        {
            (a, b) = (b, a % b);
        }
        return a;
    }
}
