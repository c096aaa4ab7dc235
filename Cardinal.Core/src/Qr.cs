using QRCoder;

namespace Cardinal.Core;
// A QR code rendered into what is drawn rather than into text or a picture file,
// so it can be shown and scanned directly.
// It is reported by its size and by which modules are set, without the quiet
// zone, which is added by whoever draws it.
public sealed class Qr
{
    // The quiet zone around the code, as the standard requires. A code with
    // none of it around it is not always refused, which is all the more reason
    // for it to be here and not left to the caller to remember.
    public const int Quiet = 4;

    private readonly bool[] dark;

    private Qr(int width, bool[] dark)
    {
        this.Width = width;
        this.dark = dark;
    }

    public int Width { get; }

    // The code and its quiet zone.
    public int Side => this.Width + Qr.Quiet * 2;

    // Whether a module is set, with (0, 0) at the corner of the code rather
    // than of the quiet zone.
    public bool IsDark(int x, int y)
    {
        // Modules are stored row by row. With width 21, (2, 1) is index 23.
        return this.dark[(y * this.Width) + x];
    }

    // What it is rendered at, with enough error correction to survive being
    // photographed off a screen.
    public static Qr Of(string text)
    {
        // Level M is the library's second of four correction levels.
        var data = QRCodeGenerator.GenerateQrCode(text, QRCodeGenerator.ECCLevel.M);
        var modules = data.ModuleMatrix;
        // The library draws the whole symbol including the quiet zone it wants
        // around it, in its own proportions, which are not a reason for the
        // caller's to be. What is kept is the code proper, 21x21 for a version
        // 1 code and growing four modules a version.
        var width = 17 + (4 * data.Version);
        // This is the library's own margin on each side. A 29-module matrix for a 21-module code
        // gives 4.
        var margin = (modules.Count - width) / 2;
        var dark = new bool[width * width];
        for (var y = 0; y < width; y++)
        {
            for (var x = 0; x < width; x++)
            {
                dark[(y * width) + x] = modules[y + margin][x + margin];
            }
        }
        return new Qr(width, dark);
    }
}
