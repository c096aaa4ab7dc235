using System.Runtime.InteropServices;

namespace Cardinal.Windows;

// Whether the computer runs on mains power or its battery.
public static class Power
{
    [StructLayout(LayoutKind.Sequential)]
    struct Status
    {
        public byte Line, BatteryFlag, BatteryPercent, Saver;
        public int BatteryLife, BatteryFullLife;
    }

    [DllImport("kernel32.dll")]
    static extern bool GetSystemPowerStatus(out Status status);

    /// <summary>
    /// Null when Windows does not know (its line status is 255).
    /// </summary>
    public static bool? PluggedIn() =>
        GetSystemPowerStatus(out var s) && s.Line <= 1 ? s.Line == 1 : null;
}
