/*
 * Turns a Qr into a frozen Gray8 bitmap at 96 dpi; as a converter it lets a binding show a Qr,
 * gives UnsetValue for anything else, and refuses to convert back.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Cardinal.Core;

namespace Cardinal.Windows;

// An invitation's code as a picture: one pixel a module, white around it, to be shown large without
// smoothing.
public sealed class QrPicture : IValueConverter
{
    public static ImageSource Of(Qr qr)
    {
        var pixels = new byte[qr.Side * qr.Side];
        for (var y = 0; y < qr.Side; y++)
            for (var x = 0; x < qr.Side; x++)
            {
                int cx = x - Qr.Quiet, cy = y - Qr.Quiet;
                // Shifted by Quiet, module (0,0) lands at pixel (Quiet, Quiet); pixels outside the
                // Width modules are margin and stay white.
                var dark = cx >= 0 && cy >= 0 && cx < qr.Width && cy < qr.Width && qr.IsDark(cx, cy);
                pixels[y * qr.Side + x] = dark ? (byte)0 : (byte)255;
            }
        // Gray8 takes one byte a pixel, so each row's stride is Side bytes.
        var picture = BitmapSource.Create(qr.Side, qr.Side, 96, 96, PixelFormats.Gray8, null, pixels, qr.Side);
        picture.Freeze();
        return picture;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is Qr qr ? Of(qr) : DependencyProperty.UnsetValue;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
