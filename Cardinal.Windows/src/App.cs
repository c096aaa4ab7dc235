using System.IO;
using System.IO.Pipes;
using System.Windows;
using Cardinal.Core;
using Microsoft.Toolkit.Uwp.Notifications;

namespace Cardinal.Windows;

// The start: where the service is, the backend program, the theme, and the one window, which
// takes the files Explorer's "Send to" hands over.
public sealed class App : Application
{
    /// <summary>
    /// The service's pipe; CARDINAL_PIPE names another (a path that is not a pipe is a Unix socket).
    /// </summary>
    public static string PipePath { get; } =
        Environment.GetEnvironmentVariable("CARDINAL_PIPE") is { Length: > 0 } pipe ? pipe : @"\\.\pipe\cardinal";

    /// <summary>
    /// The backend program beside the window, or the one CARDINAL_PROGRAM names, told the pipe to
    /// serve; null where there is none, and then nothing is started from here.
    /// </summary>
    public static ServiceProgram? Program { get; } =
        (Environment.GetEnvironmentVariable("CARDINAL_PROGRAM") is { Length: > 0 } named
            ? named : Path.Combine(AppContext.BaseDirectory, "cardinal-service.exe"))
        is var path && File.Exists(path) ? new ServiceProgram(path, [PipePath]) : null;

    // One window for each account on the computer: a second start hands its files to the first.
    static readonly string Here = "cardinal-window-" + Environment.UserName;

    [STAThread]
    public static void Main(string[] args)
    {
        // Send to passes the files, and only they exist on the disk.
        var files = args.Where(a => File.Exists(a) || Directory.Exists(a)).ToList();
        if (HandedOver(files))
            return;
        var app = new App { ThemeMode = ThemeMode.System, ShutdownMode = ShutdownMode.OnMainWindowClose };
        var window = new MainWindow();
        app.MainWindow = window;
        Tray.Start(window);
        // Started at login, or by a toast's button, it stays in the notice area until asked.
        if ((args.Contains("--hidden") || ToastNotificationManagerCompat.WasCurrentProcessToastActivated()) && files.Count == 0)
            window.Begin();
        else
            Open(window, files);
        _ = ListenAsync(window);
        app.Run();
    }

    // Brings the window up, and shares the files when there are some.
    static void Open(MainWindow window, List<string> files)
    {
        Tray.Open(window);
        if (files.Count > 0)
            window.ShareFromDisk(files);
    }

    // True when a window is already running here and has been given the files.
    static bool HandedOver(List<string> files)
    {
        try
        {
            using var pipe = new NamedPipeClientStream(".", Here, PipeDirection.Out, PipeOptions.CurrentUserOnly);
            pipe.Connect(200);
            using var writer = new StreamWriter(pipe);
            writer.Write(string.Join("\n", files));
            return true;
        }
        catch (Exception e) when (e is TimeoutException or IOException)
        {
            return false;
        }
    }

    // Each later start's files, one per line, opened in this window.
    static async Task ListenAsync(MainWindow window)
    {
        while (true)
        {
            try
            {
                await using var pipe = new NamedPipeServerStream(Here, PipeDirection.In, 1,
                    PipeTransmissionMode.Byte, PipeOptions.Asynchronous | PipeOptions.CurrentUserOnly);
                await pipe.WaitForConnectionAsync();
                var said = await new StreamReader(pipe).ReadToEndAsync();
                window.Dispatcher.Invoke(() => Open(window, said.Split('\n', StringSplitOptions.RemoveEmptyEntries).ToList()));
            }
            catch (IOException e)
            {
                Log.Write($"a later start: {e}");
                await Task.Delay(1000);
            }
        }
    }
}
