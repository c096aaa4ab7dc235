using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Cardinal.Core;

namespace Cardinal.Windows;

// The round picture of a person or a group, or its initial on its own colour where there is no
// picture.
public sealed class Avatar : Border
{
    public static readonly DependencyProperty TalkProperty = DependencyProperty.Register(
        nameof(Talk), typeof(Talk), typeof(Avatar), new PropertyMetadata(null, (o, _) => ((Avatar)o).Draw()));

    readonly TextBlock initial = new()
    {
        Foreground = Brushes.White, FontWeight = FontWeights.SemiBold,
        HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center,
    };

    public Talk? Talk
    {
        get => (Talk?)GetValue(TalkProperty);
        set => SetValue(TalkProperty, value);
    }

    public Avatar(double size = 40)
    {
        Width = Height = size;
        CornerRadius = new CornerRadius(size / 2);
        initial.FontSize = size * 0.42;
        Child = initial;
    }

    public Avatar() : this(40) { }

    void Draw()
    {
        initial.Text = Talk?.Initial ?? "";
        // The picture is read as a thumbnail is, whole and without holding the file.
        if (Talk?.PictureFile is { Length: > 0 } file && new ThumbPicture().Convert(file, typeof(ImageSource), null!, null!) is ImageSource picture)
        {
            Background = new ImageBrush(picture) { Stretch = Stretch.UniformToFill };
            initial.Visibility = Visibility.Collapsed;
            return;
        }
        Background = new SolidColorBrush(Shade(Talk?.Hue ?? 0));
        initial.Visibility = Visibility.Visible;
    }

    // The hue at a middling lightness and saturation, so white letters read on every one.
    static Color Shade(int hue)
    {
        const double s = 0.45, l = 0.42;
        byte Part(int n)
        {
            var k = (n + hue / 30.0) % 12;
            return (byte)Math.Round(255 * (l - s * Math.Min(l, 1 - l) * Math.Max(-1, Math.Min(Math.Min(k - 3, 9 - k), 1))));
        }
        return Color.FromRgb(Part(0), Part(8), Part(4));
    }
}
