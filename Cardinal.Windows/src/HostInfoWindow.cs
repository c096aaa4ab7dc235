using Cardinal.Core;

namespace Cardinal.Windows;

// What one hosting keeps, where, and what it lets be seen.
public sealed class HostInfoWindow(Hosting h) : InfoWindow(Hosting.InfoTitle(h),
    new[] { h.Line, h.Devices.Count > 0 ? Hosting.OnDevices(h.Devices) : "", h.QuotaLine, h.WaitingLine,
        h.Sees.Length > 0 ? Hosting.CanSee(h) + ": " + h.Sees : "" }.Where(l => l.Length > 0));
