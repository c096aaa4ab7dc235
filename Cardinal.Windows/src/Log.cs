using System.IO;

namespace Cardinal.Windows;

// What went wrong, for whoever looks into it later: log.txt in the window's folder.
public static class Log
{
    static readonly string At = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Cardinal window", "log.txt");

    public static void Write(string line)
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(At)!);
            lock (At)
                File.AppendAllText(At, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {line}{Environment.NewLine}");
        }
        // A log that cannot be written is not worth stopping for.
        catch (IOException) { }
        catch (UnauthorizedAccessException) { }
    }
}
