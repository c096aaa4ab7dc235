using System.Runtime.CompilerServices;

namespace Cardinal.Tests;

// The tests find the VP8 helper where the README's command builds it, unless CARDINAL_VPX names
// another folder.
static class VpxHelper
{
    [ModuleInitializer]
    internal static void Find()
    {
        if (Environment.GetEnvironmentVariable("CARDINAL_VPX") is { Length: > 0 }) return;
        var root = new DirectoryInfo(AppContext.BaseDirectory);
        while (root is not null && !File.Exists(Path.Combine(root.FullName, "Cardinal.slnx"))) root = root.Parent;
        if (root is not null) Environment.SetEnvironmentVariable("CARDINAL_VPX", Path.Combine(root.FullName, "native", "cardinal_vpx", "build"));
    }
}
