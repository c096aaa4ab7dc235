using System.Runtime.InteropServices.WindowsRuntime;
using Cardinal.Core;
using Windows.Graphics.Imaging;
using Windows.Media.Capture;
using Windows.Media.Capture.Frames;
using Windows.Media.MediaProperties;

namespace Cardinal.Windows;

// This computer's camera, through Windows' own camera API: the newest picture it has taken, near
// the size asked.
public sealed class Camera : ICamera
{
    private readonly MediaCapture capture = new();
    private MediaFrameReader? reader;
    private Picture? latest;

    /// <summary>
    /// Throws when there is no camera to use; the call then goes on without it.
    /// </summary>
    public static ICamera Open(int width, int height)
    {
        var camera = new Camera();
        try
        {
            camera.StartAsync(width, height).GetAwaiter().GetResult();
            return camera;
        }
        catch
        {
            camera.Dispose();
            throw;
        }
    }

    private async Task StartAsync(int width, int height)
    {
        await capture.InitializeAsync(new MediaCaptureInitializationSettings
        {
            StreamingCaptureMode = StreamingCaptureMode.Video,
            MemoryPreference = MediaCaptureMemoryPreference.Cpu,
        });
        var source = capture.FrameSources.Values.FirstOrDefault(s => s.Info.SourceKind == MediaFrameSourceKind.Color)
            ?? throw new InvalidOperationException("no colour camera");
        // The format nearest the size asked; the call fits what comes to its own size.
        if (source.SupportedFormats.OrderBy(f => Math.Abs((int)f.VideoFormat.Width - width) + Math.Abs((int)f.VideoFormat.Height - height))
            .FirstOrDefault() is { } nearest)
            await source.SetFormatAsync(nearest);
        reader = await capture.CreateFrameReaderAsync(source, MediaEncodingSubtypes.Bgra8);
        reader.FrameArrived += OnFrame;
        if (await reader.StartAsync() != MediaFrameReaderStartStatus.Success)
            throw new InvalidOperationException("the camera did not start");
    }

    private void OnFrame(MediaFrameReader sender, MediaFrameArrivedEventArgs args)
    {
        using var frame = sender.TryAcquireLatestFrame();
        if (frame?.VideoMediaFrame?.SoftwareBitmap is not { } taken)
            return;
        using var bitmap = SoftwareBitmap.Convert(taken, BitmapPixelFormat.Bgra8, BitmapAlphaMode.Ignore);
        var bgra = new byte[4 * bitmap.PixelWidth * bitmap.PixelHeight];
        bitmap.CopyToBuffer(bgra.AsBuffer());
        Volatile.Write(ref latest, new Picture(bitmap.PixelWidth, bitmap.PixelHeight, bgra));
    }

    /// <summary>
    /// Null until the first picture.
    /// </summary>
    public Picture Latest() => Volatile.Read(ref latest)!;

    public void Dispose()
    {
        if (reader is not null)
        {
            reader.FrameArrived -= OnFrame;
            reader.StopAsync().AsTask().GetAwaiter().GetResult();
            reader.Dispose();
        }
        capture.Dispose();
    }
}
