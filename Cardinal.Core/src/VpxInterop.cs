using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Cardinal.Core;

/// <summary>
/// Calls the native VP8 helper.
///
/// On a machine where the helper cannot be loaded this simply reports
/// unavailable rather than failing.
/// </summary>
public static partial class Vpx
{
    const string Lib = "cardinal_vpx";

    static readonly Lazy<bool> available = new(() =>
    {
        // Only version 1 counts as available. Other exceptions still propagate.
        try { return cv_version() == 1; }
        catch (Exception e) when (e is DllNotFoundException or EntryPointNotFoundException or BadImageFormatException)
        { return false; }
    }, LazyThreadSafetyMode.ExecutionAndPublication);

    /// <summary>Whether the VP8 helper is present and answers.</summary>
    public static bool Available => available.Value;

    [LibraryImport(Lib)] private static partial int cv_version();

    [LibraryImport(Lib)] internal static partial nint cv_enc_new(
        int width, int height, int fps, int kbps, int keyEvery);

    [LibraryImport(Lib)] internal static unsafe partial int cv_enc_encode(
        nint e, byte* i420, long pts, int forceKey, byte* output, int cap, out int key);

    [LibraryImport(Lib)] internal static partial void cv_enc_free(nint e);

    [LibraryImport(Lib)] internal static partial nint cv_dec_new();

    [LibraryImport(Lib)] internal static unsafe partial int cv_dec_decode(
        nint d, byte* frame, int length, out int width, out int height);

    [LibraryImport(Lib)] internal static unsafe partial int cv_dec_picture(
        nint d, byte* bgra, int cap);

    [LibraryImport(Lib)] internal static partial void cv_dec_free(nint d);

    static Vpx()
    {
        // The helper's directory comes from the environment, so the same
        // build works wherever the file was put. Returning no handle leaves
        // the library "absent" rather than an error.
        NativeLibrary.SetDllImportResolver(typeof(Vpx).Assembly, (name, assembly, path) =>
        {
            if (name != Lib) return IntPtr.Zero;
            var dir = Environment.GetEnvironmentVariable("CARDINAL_VPX");
            if (dir is null || dir.Length == 0) return IntPtr.Zero;
            var file = OperatingSystem.IsWindows() ? "cardinal_vpx.dll" : "libcardinal_vpx.so";
            return NativeLibrary.TryLoad(Path.Combine(dir, file), out var handle) ? handle : IntPtr.Zero;
        });
    }
}

/// <summary>
/// A VP8 encoder for one stream.
/// </summary>
public sealed class Vp8Encoder : IDisposable
{
    nint handle;
    long pts;
    byte[] output = new byte[256 * 1024];

    public int Width { get; }
    public int Height { get; }

    public Vp8Encoder(int width, int height, int fps, int kbps, int keyEvery)
    {
        handle = Vpx.cv_enc_new(width, height, fps, kbps, keyEvery);
        if (handle == nint.Zero) throw new InvalidOperationException("VP8 encoder would not start");
        Width = width;
        Height = height;
    }

    /// <summary>
    /// Encodes one picture. A dropped frame comes back as null, not an error.
    /// </summary>
    public (byte[] Data, bool Key)? Encode(byte[] i420, bool forceKey = false)
    {
        ObjectDisposedException.ThrowIf(handle == nint.Zero, this);
        // I420 is a full-size Y plane plus two quarter-size planes, so 640x480 needs 460,800
        // bytes.
        if (i420.Length < Width * Height * 3 / 2)
            throw new ArgumentException("not a whole I420 picture", nameof(i420));

        int n;
        int isKey;

        while (true)
        {
            unsafe
            {
                fixed (byte* i = i420)
                fixed (byte* o = output)
                    n = Vpx.cv_enc_encode(handle, i, pts, forceKey ? 1 : 0, o, output.Length, out isKey);
            }
            // -1 is failure, 0 a dropped frame, and a positive value the frame length. For
            // example, n = -1002 asks for a 1000-byte buffer, and the same picture is encoded
            // again with the same pts.
            if (n >= -1) break;

            // Below -1 the picture needed more than the buffer; the helper
            // states the size it needs as -n - 2.
            output = new byte[-n - 2];
        }

        // Advanced once per input picture, even when it is dropped or fails.
        pts++;
        if (n < 0) throw new InvalidOperationException("VP8 encoder failed");
        if (n == 0) return null;
        // The range makes a copy, so the next Encode cannot overwrite a returned frame.
        return (output[..n], isKey != 0);
    }

    public void Dispose()
    {
        // Zeroing the handle makes a second Dispose do nothing, and a later Encode throws.
        if (handle != nint.Zero) { Vpx.cv_enc_free(handle); handle = nint.Zero; }
    }
}

/// <summary>
/// A VP8 decoder. It refuses key frames whose stated dimensions are larger
/// than it is meant to decode.
/// </summary>
public sealed class Vp8Decoder : IDisposable
{
    nint handle;

    public const int MostLong = 1280;
    public const int MostShort = 720;

    public Vp8Decoder()
    {
        handle = Vpx.cv_dec_new();
        if (handle == nint.Zero) throw new InvalidOperationException("VP8 decoder would not start");
    }

    /// <summary>Whether a frame's stated dimensions are within what this decodes.</summary>
    public static bool Fits(ReadOnlySpan<byte> frame)
        {
            // Bit 0 of the first byte is set on inter frames. An empty frame reaches the next
            // check and is refused.
            if (frame.Length > 0 && (frame[0] & 0x01) != 0) return true; // inter frame: states no size
            if (frame.Length < 10) return false; // a key too short to say
            // Bytes 6 to 9 of a VP8 key frame hold the width and height as 14-bit little-endian
            // values; the mask drops the two scale bits above them.
            var w = (frame[6] | frame[7] << 8) & 0x3FFF;
            var h = (frame[8] | frame[9] << 8) & 0x3FFF;
            // Both the longer side and the area are capped, so 720x1280 fits but 1000x1000 is
            // refused (1,000,000 > 921,600 pixels).
            return Math.Max(w, h) <= MostLong && (long)w * h <= MostLong * MostShort;
        }

        bool refusing;

        /// <summary>Decodes one frame, or returns null if it cannot be decoded.</summary>
    public Picture? Decode(byte[] frame)
    {
        ObjectDisposedException.ThrowIf(handle == nint.Zero, this);
        if (!Fits(frame))
        {
            // A frame that is too large is refused, and so is every frame
            // after it. The flag is cleared only at a key frame that fits.
            refusing = true;
            return null;
        }
        // Fits returned true, so the frame has at least one byte here. A fitting key frame ends
        // refusal before it is decoded; inter frames stay refused because they depend on the frame
        // that was refused.
        if ((frame[0] & 0x01) == 0) refusing = false;
        if (refusing) return null;

        int ret;
        int width, height;
        unsafe
        {
            fixed (byte* f = frame)
                ret = Vpx.cv_dec_decode(handle, f, frame.Length, out width, out height);
        }

        if (ret != 1) return null;

        // Four bytes per pixel, so 1280x720 needs 3,686,400 bytes.
        var bgra = new byte[width * height * 4];
        unsafe
        {
            fixed (byte* b = bgra)
                if (Vpx.cv_dec_picture(handle, b, bgra.Length) != 0) return null;
        }

        return new Picture(width, height, bgra);
    }

    public void Dispose()
    {
        if (handle != nint.Zero) { Vpx.cv_dec_free(handle); handle = nint.Zero; }
    }
}
