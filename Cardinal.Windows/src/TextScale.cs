using System.IO;
using Windows.UI.ViewManagement;

namespace Cardinal.Windows;

// How large text reads: Windows' own text size, times the size chosen for conversations, which is
// kept in chat-size.txt in the window's folder.
public static class TextScale
{
    /// <summary>
    /// The sizes a conversation can have, smallest first; the stop is a place in this list.
    /// </summary>
    public static readonly double[] Stops = [0.8, 0.9, 1, 1.1, 1.25, 1.5, 1.75, 2];

    public const int Usual = 2;

    static readonly UISettings settings = new();
    static string kept = "";

    public static event Action? Changed;

    public static int Stop { get; private set; } = Usual;

    public static double Chat => Stops[Stop];

    public static double System => settings.TextScaleFactor;

    public static void Start(string folder)
    {
        kept = Path.Combine(folder, "chat-size.txt");
        try
        {
            if (File.Exists(kept) && int.TryParse(File.ReadAllText(kept), out var stop))
                Stop = Math.Clamp(stop, 0, Stops.Length - 1);
        }
        catch (IOException) { }
        // Windows says so off the window's thread.
        settings.TextScaleFactorChanged += (_, _) =>
            global::System.Windows.Application.Current.Dispatcher.BeginInvoke(() => Changed?.Invoke());
    }

    public static void Set(int stop)
    {
        stop = Math.Clamp(stop, 0, Stops.Length - 1);
        if (stop == Stop)
            return;
        Stop = stop;
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(kept)!);
            File.WriteAllText(kept, stop.ToString());
        }
        catch (IOException) { }
        Changed?.Invoke();
    }
}
