using System.IO;
using System.Windows;
using Microsoft.Win32;
using Forms = System.Windows.Forms;

namespace Cardinal.Windows;

// The notice area's icon, which opens the window and quits Cardinal; starting at login; and the
// entry in Explorer's "Send to".
public static class Tray
{
    const string Run = @"Software\Microsoft\Windows\CurrentVersion\Run";

    static string SendTo => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.SendTo), "Cardinal.lnk");

    public static bool OpensAtLogin => Registry.CurrentUser.OpenSubKey(Run)?.GetValue("Cardinal") is string;

    public static bool InSendTo => File.Exists(SendTo);

    public static void Start(MainWindow window)
    {
        var icon = new Forms.NotifyIcon
        {
            Icon = System.Drawing.Icon.ExtractAssociatedIcon(Environment.ProcessPath!), Text = "Cardinal", Visible = true,
            ContextMenuStrip = new Forms.ContextMenuStrip(),
        };
        icon.ContextMenuStrip.Items.Add("Open Cardinal", null, (_, _) => Open(window));
        icon.ContextMenuStrip.Items.Add("Quit Cardinal", null, (_, _) => window.Quit());
        icon.MouseClick += (_, e) => { if (e.Button == Forms.MouseButtons.Left) Open(window); };
        // Otherwise the icon stays in the notice area after Cardinal has gone, until pointed at.
        window.Closed += (_, _) => icon.Dispose();
    }

    public static void Open(Window window)
    {
        window.Show();
        if (window.WindowState == WindowState.Minimized)
            window.WindowState = WindowState.Normal;
        window.Activate();
    }

    // Started at login, the window waits in the notice area.
    public static void SetOpensAtLogin(bool on)
    {
        using var key = Registry.CurrentUser.CreateSubKey(Run);
        if (on)
            key.SetValue("Cardinal", $"\"{Environment.ProcessPath}\" --hidden");
        else
            key.DeleteValue("Cardinal", false);
    }

    // A shortcut to this program in the Send to folder; Explorer starts it with the files.
    public static void SetInSendTo(bool on)
    {
        if (!on)
        {
            File.Delete(SendTo);
            return;
        }
        dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell")!)!;
        var link = shell.CreateShortcut(SendTo);
        link.TargetPath = Environment.ProcessPath;
        link.Save();
    }
}
