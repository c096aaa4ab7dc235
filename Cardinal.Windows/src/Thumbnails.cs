using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Windows.Data.Pdf;
using Windows.Storage;
using Windows.Storage.Streams;

namespace Cardinal.Windows;

/// A smaller copy of a picture or a PDF's first page, made once.
public static class Thumbnails
{
	/// Makes a thumbnail whose largest side is at most size pixels, written at to; false when the
	/// file cannot be read or turned into one.
	public static Task<bool> MakeAsync(string from, bool pdf, string to, int size)
		=> Task.Run(async () =>
		{
			try
			{
				// Into a temporary name and in place, so the library never shows half a thumbnail -
				// written fully before it moves.
				var part = to + ".part";
				if (pdf) await PdfPageAsync(from, part, size);
				else Picture(from, part, size);
				File.Move(part, to, overwrite: true);
				return true;
			}
			catch (Exception error) when (error is IOException or UnauthorizedAccessException
				or NotSupportedException or FileFormatException or ArgumentException
				or InvalidOperationException or System.Runtime.InteropServices.COMException)
			{
				// Any failure listed above becomes false; the caller gets no exception.
				return false;
			}
		});

	private static void Picture(string from, string to, int size)
	{
		int width, height;
		using (var stream = File.OpenRead(from))
		{
			// Only the size, without decoding the picture itself.
			var decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.DelayCreation,
				BitmapCacheOption.None);
			var frame = decoder.Frames[0];
			(width, height) = (frame.PixelWidth, frame.PixelHeight);
		}
		var decoded = new BitmapImage();
		decoded.BeginInit();
		// OnLoad decodes the whole file during EndInit and then closes it.
		decoded.CacheOption = BitmapCacheOption.OnLoad;
		decoded.CreateOptions = BitmapCreateOptions.IgnoreColorProfile | BitmapCreateOptions.IgnoreImageCache;
		// Decodes straight to the thumbnail's size, never larger than the picture itself.
		if (width >= height) decoded.DecodePixelWidth = Math.Min(size, width);
		else decoded.DecodePixelHeight = Math.Min(size, height);
		decoded.UriSource = new Uri(from);
		decoded.EndInit();
		decoded.Freeze();
		var encoder = new PngBitmapEncoder();
		encoder.Frames.Add(BitmapFrame.Create(decoded));
		using var destination = File.Create(to);
		encoder.Save(destination);
	}

	/// The first page of a PDF, drawn at the size asked - the largest side, holding the page's own
	/// shape.
	private static async Task PdfPageAsync(string from, string to, int size)
	{
		var document = await PdfDocument.LoadFromFileAsync(await StorageFile.GetFileFromPathAsync(from));
		// An empty PDF throws here and is reported as false.
		if (document.PageCount == 0) throw new InvalidOperationException("a PDF with no pages");
		using var page = document.GetPage(0);
		// A white page behind the drawing, at the size asked along the page's longer side.
		var options = new PdfPageRenderOptions { BackgroundColor = global::Windows.UI.Color.FromArgb(255, 255, 255, 255) };
		// Only one side is set, and the other follows the page. A 612 by 792 page at 256 comes out
		// about 198 by 256.
		if (page.Size.Width >= page.Size.Height) options.DestinationWidth = (uint)size;
		else options.DestinationHeight = (uint)size;
		using var render = new InMemoryRandomAccessStream();
		await page.RenderToStreamAsync(render, options);
		// Rendering leaves the position at the end, so the copy below would read nothing without
		// this seek.
		render.Seek(0);
		using var destination = File.Create(to);
		await render.AsStreamForRead().CopyToAsync(destination);
	}
}

/// Loads a thumbnail from its path for showing, read fully so the file is not held open.
	public sealed class ThumbPicture : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// No picture yet - the slot keeps its placeholder, no error
			if (value is not string path || path.Length <= 0 || !File.Exists(path))
				return DependencyProperty.UnsetValue;
			try
			{
				var image = new BitmapImage();
				image.BeginInit();
				image.CacheOption = BitmapCacheOption.OnLoad;
				// A thumbnail written again is read again, not taken from the cache.
				image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
				image.UriSource = new Uri(path);
				image.EndInit();
				// Freezing makes the image immutable so it can be shared across threads.
				image.Freeze();
				return image;
			}
			catch (Exception error) when (error is IOException or NotSupportedException or UriFormatException
				or FileFormatException)
			{
				return DependencyProperty.UnsetValue;
			}
		}

		/// It never writes back.
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			=> throw new NotSupportedException();
	}
