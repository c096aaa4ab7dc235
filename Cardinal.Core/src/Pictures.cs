using System.Runtime.InteropServices;

namespace Cardinal.Core;

/// <summary>Pictures: the shapes the apps show and the bytes the codec takes.</summary>
/// <remarks>
/// Everything between a camera and the codec — framing to a shape, scaling to a
/// box, converting to I420 — is here in Core: tested without a camera or a screen,
/// and done the same way for every platform's camera.
/// </remarks>
public static class Pictures
{
    /// <summary>
    /// A picture scaled to exactly <paramref name="width"/> × <paramref name="height"/>,
    /// from the largest centred block of it with the frame's shape; what falls outside
    /// that block is cut off. A picture that already is that size is the same object.
    /// </summary>
    public static Picture Fit(Picture p, int width, int height)
    {
        // No copy: the caller gets the same Picture back.
        if (p.Width == width && p.Height == height) return p;

        // The centred block with the frame's shape overlapping the picture:
        var w = p.Width;
        var h = p.Height;
        // The shapes are compared by cross-multiplying in long, so large sizes do not overflow.
        // 1920 × 1080 into 640 × 640 keeps a 1080 × 1080 block starting at x 420.
        if ((long)w * height > (long)h * width) w = (int)((long)h * width / height);
        else h = (int)((long)w * height / width);

        return Scaled(p, ((p.Width - w) / 2, (p.Height - h) / 2, w, h), width, height);
    }

    /// <summary>Crop the source rectangle <paramref name="kept"/> to its own size.</summary>
    public static Picture Cut(Picture p, (int X, int Y, int Width, int Height) kept)
    {
        // kept must lie inside p. Buffer.BlockCopy throws when a row runs past the source.
        if (kept is { X: 0, Y: 0 } && kept.Width == p.Width && kept.Height == p.Height) return p;
        var pixels = new byte[kept.Width * kept.Height * 4];
        for (var row = 0; row < kept.Height; row++)
            Buffer.BlockCopy(
                p.Bgra, ((kept.Y + row) * p.Width + kept.X) * 4,
                pixels, row * kept.Width * 4, kept.Width * 4);
        return new Picture(kept.Width, kept.Height, pixels);
    }

    /// <summary>
    /// Scale the source rectangle <paramref name="kept"/> out to <paramref name="width"/> ×
    /// <paramref name="height"/>, by nearest pixel.
    /// </summary>
    public static Picture Scaled(
        Picture p, (int X, int Y, int Width, int Height) kept, int width, int height)
    {
        var (x0, y0, w, h) = kept;
        var pixels = new byte[width * height * 4];
        // Seen as uint, one BGRA pixel moves as one element.
        var source = MemoryMarshal.Cast<byte, uint>(p.Bgra);
        var output = MemoryMarshal.Cast<byte, uint>(pixels);

        // What each column is — hoisted out of the rows it would otherwise be
        // re-worked in.
        var column = new int[width];
        // Mapping rounds down: 1080 source columns into 640 sends column 1 to source 1 and column
        // 2 to source 3.
        for (var x = 0; x < width; x++) column[x] = x0 + (int)((long)x * w / width);
        for (var y = 0; y < height; y++)
        {
            var from = ((y0 + (int)((long)y * h / height)) * p.Width);
            var to = y * width;
            for (var x = 0; x < width; x++)
                output[to + x] = source[from + column[x]];
        }

        return new Picture(width, height, pixels);
    }

    /// <summary>
    /// The "within" measurement for an image of width × height: the longest edge
    /// pinned at <paramref name="longest"/>, the short one scaled by the aspect
    /// (at least 1).
    /// </summary>
    public static (int Width, int Height) Within(int width, int height, int longest) =>
        width < height
            ? (Math.Max(1, (int)Math.Round((double)longest * width / height)), longest)
            : (longest, Math.Max(1, (int)Math.Round((double)longest * height / width)));

    /// <summary>BGRA → I420, BT.601, even dimensions assumed.</summary>
    public static byte[] ToI420(Picture p)
    {
        var w = p.Width;
        var h = p.Height;
        // The chroma planes round up, so an odd side still gets a sample for its last column or
        // row.
        var cw = (w + 1) / 2;
        var ch = (h + 1) / 2;

        var yPlane = new byte[w * h];
        var uPlane = new byte[cw * ch];
        var vPlane = new byte[cw * ch];

        var src = p.Bgra;
        for (var y = 0; y < h; y++)
        for (var x = 0; x < w; x++)
        {
            var i = (y * w + x) * 4;
            var b = src[i + 0];
            var g = src[i + 1];
            var r = src[i + 2];

            // BT.601 limited range. White gives (220 × 255 + 128) >> 8 = 219, plus 16 is 235, and
            // black gives 16.
            yPlane[(y * w) + x] = (byte)((((66 * r + 129 * g + 25 * b + 128) >> 8) + 16));
        }

        for (var y = 0; y < ch; y++)
        for (var x = 0; x < cw; x++)
        {
            // Subsample from the top-left of the 2x2 block.
            var sx = x * 2;
            var sy = y * 2;
            var i = (sy * w + sx) * 4;
            var b = src[i + 0];
            var g = src[i + 1];
            var r = src[i + 2];

            // The shift on int is arithmetic, so negatives round down. Any grey lands on 128,
            // since the coefficients sum to 0.
            uPlane[(y * cw) + x] = (byte)((((-38 * r - 74 * g + 112 * b + 128) >> 8) + 128));
            vPlane[(y * cw) + x] = (byte)((((112 * r - 94 * g - 18 * b + 128) >> 8) + 128));
        }

        // Y, then U, then V, each plane contiguous. 640 × 360 comes to 230,400 + 2 × 57,600 =
        // 345,600 bytes.
        var result = new byte[(w * h) + (cw * ch) + (cw * ch)];
        yPlane.CopyTo(result, 0);
        uPlane.CopyTo(result, w * h);
        vPlane.CopyTo(result, (w * h) + (cw * ch));
        return result;
    }
}
