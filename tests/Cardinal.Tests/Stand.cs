using Cardinal.Core;
using Cardinal.Stand;

namespace Cardinal.Tests;

/// <summary>
/// The backend's stand-in, serving in this process on a socket for each device named, in a folder
/// of its own; and the steps a person takes on a device before a job begins.
/// </summary>
public sealed class Stand : IAsyncDisposable
{
    readonly CancellationTokenSource stop = new();
    readonly Task serving;
    readonly World world = new();

    public string Folder { get; } = Directory.CreateTempSubdirectory("cardinal-").FullName;

    /// <summary>A device named with a '*' after it ("box*") is always on.</summary>
    public Stand(params string[] devices)
    {
        foreach (var device in devices.Where(d => d.EndsWith('*'))) world.DeviceAt(Socket(device)).AlwaysOn = true;
        serving = Server.ServeAsync(world, devices.Select(Socket).ToList(), stop.Token);
    }

    public string Socket(string device) => Path.Combine(Folder, device.TrimEnd('*') + ".sock");

    /// <summary>A program on this device asks its person something, as the stand-in's --ask gives it.</summary>
    public void Ask(string device, string program, string asks, string what, params string[] spaces) =>
        world.Ask(Socket(device), program, asks, what, spaces);

    /// <summary>The window's model on one device, as the window makes it.</summary>
    public AppModel Model(string device) =>
        new(ServiceLink.At(Socket(device))) { SeenDevicesIn = Folder, HostCardsIn = Folder };

    /// <summary>A device's model with a new identity on it, on the page the window shows first.</summary>
    public async Task<AppModel> Person(string device, string name)
    {
        var m = Model(device);
        await m.RefreshAsync();
        await m.BeginSetupAsync();
        var words = m.RecoveryWords.Select(w => w[(w.IndexOf(' ') + 1)..]).ToList();
        string Asked(string line) => words[int.Parse(line["Word number ".Length..]) - 1];
        m.WordsWritten();
        await m.FinishSetupAsync(name, Asked(m.FirstAsked), Asked(m.SecondAsked));
        return m;
    }

    /// <summary>Another device joins this person's identity by the code it shows.</summary>
    public async Task<AppModel> Join(AppModel admin, string device)
    {
        var joining = Model(device);
        await joining.RefreshAsync();
        await joining.JoinDevicesAsync();
        await admin.AddDeviceAsync(joining.PairingCode);
        await joining.RefreshAsync();
        return joining;
    }

    /// <summary>Ann and Bo, each on a device of their own, contacts of each other.</summary>
    public static async Task<(Stand, AppModel Ann, AppModel Bo)> ContactsAsync()
    {
        var stand = new Stand("ann", "bo");
        var ann = await stand.Person("ann", "Ann");
        var bo = await stand.Person("bo", "Bo");
        await Meet(ann, bo);
        await bo.RefreshAsync();
        return (stand, ann, bo);
    }

    /// <summary>One person invites another, who uses the invitation.</summary>
    public static async Task Meet(AppModel inviting, AppModel invited)
    {
        await inviting.MakeInvitationAsync(false, "");
        await invited.UseInvitationAsync(inviting.Invitation!);
        await inviting.RefreshAsync();
    }

    public async ValueTask DisposeAsync()
    {
        await stop.CancelAsync();
        await serving;
        Directory.Delete(Folder, true);
    }
}
