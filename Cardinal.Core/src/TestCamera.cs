using System.Diagnostics;

namespace Cardinal.Core;

/// <summary>
/// A camera that has nothing to point at: the thing to be pointed at. Colour
/// bars that advance with the clock, and a circle moving through them — so that
/// a received frame tells the two apart.
///
/// Moving is the whole of what matters. A picture that hardly changed would be
/// coded to a handful of bytes and send the same little packet forever, and the
/// pipe would never be exercised. This one changes every frame.
/// </summary>
public sealed class TestCamera : ICamera, IDisposable
{
    private readonly int width, height;
    private readonly Stopwatch clock = Stopwatch.StartNew();

    public TestCamera(int width = 640, int height = 360)
    {
        this.width = width;
        this.height = height;
    }

    public Picture Latest() => At(this.clock.Elapsed.TotalSeconds);

    /// <summary>Is this pixel the circle? Exposed so the receiving test can say.</summary>
    public static bool IsCircle(int r, int g, int b) =>
        r > 200 && g is > 90 and < 190 && b < 80;

    public Picture At(double seconds)
    {
        // BGRA at 4 bytes a pixel, so 640 × 360 is 921,600 bytes a frame.
        var pixels = new byte[this.width * this.height * 4];
        var offset = (int)(seconds * 80); // the bars move 80 px a second
        ReadOnlySpan<(byte b, byte g, byte r)> bars =
        [
            (255, 255, 255), (0, 255, 255), (255, 255, 0), (0, 255, 0),
            (255, 0, 255), (0, 0, 255), (255, 0, 0), (40, 40, 40),
        ];

        // At least 1, so a width under 8 does not divide by zero. At 640 a stripe is 80 px, so the
        // bars move one stripe a second.
        var stripe = Math.Max(1, this.width / bars.Length);
        var diameter = Math.Min(this.width, this.height) / 4;
        // Half of the diameter, so the circle drawn is 90 px across at 640 × 360.
        var radius = diameter / 2.0;

        // The circle orbits, so that a frame a few frames late is a picture of
        // somewhere else and not just a blurry one.
        var turn = seconds * 1.5;
        // An ellipse a third of each side out from the centre, at 1.5 rad/s, about 4.2 s a turn.
        // left and top are the top-left of the circle's box, not its middle.
        var left = (int)(this.width / 2 + (Math.Cos(turn) * this.width / 3)) - diameter / 2;
        var top = (int)(this.height / 2 + (Math.Sin(turn) * this.height / 3)) - diameter / 2;

        for (var y = 0; y < this.height; y++)
        for (var x = 0; x < this.width; x++)
        {
            var color = bars[(((x + offset) / stripe) % bars.Length)];

            var dx = x - left - radius + 0.5;
            var dy = y - top - radius + 0.5;
            var inside = (dx * dx) + (dy * dy) <= radius * radius;

            var i = (y * this.width + x) * 4;
            // Orange passes IsCircle, which no bar does, since every bar's green is 0, 40 or 255.
            pixels[i + 0] = inside ? (byte)0 : color.b;
            pixels[i + 1] = inside ? (byte)140 : color.g;
            pixels[i + 2] = inside ? (byte)255 : color.r;
            pixels[i + 3] = 255;
        }

        return new Picture(this.width, this.height, pixels);
    }

    public void Dispose() { }
}
