// Part of the stand-in for Cardinal's backend service (see Program.cs): its store on disk, as much
// of it as the window asks about. What the world holds is kept in memory.
using Cardinal.Core.Typed;

namespace Cardinal.Stand;

public sealed class Home(string folder)
{
    const string Mine = "mine";
    string StoreFile => Path.Combine(folder, "store");
    FileStream? serving;

    /// <summary>What the store holds and who wrote it: "none" when there is none yet.</summary>
    public Records.Program.Store Says()
    {
        var files = Directory.Exists(folder) ? new DirectoryInfo(folder).GetFiles("*", SearchOption.AllDirectories) : [];
        var bytes = files.Sum(f => f.Length);
        var held = new Records.DataHeld(bytes, false, files.Length, bytes, files.Length, false, 0, 0, 0);
        if (!File.Exists(StoreFile)) return new(held, "", "none", "");
        var writer = File.ReadAllText(StoreFile).Trim();
        return writer == Mine ? new(held, "", Mine, "")
            : new(held, "", "other", writer);
    }

    /// <summary>Removes the store; the reason it can't, when it is being served.</summary>
    public string? Clear()
    {
        if (!Directory.Exists(folder)) return null;
        try
        {
            using (new FileStream(Path.Combine(folder, "serving"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None)) { }
        }
        catch (IOException) { return "Cardinal is running, so its data can't be removed now."; }
        Directory.Delete(folder, true);
        return null;
    }

    /// <summary>Takes the store to serve from; why not, when another wrote it or it is served already.</summary>
    public string? Serve()
    {
        Directory.CreateDirectory(folder);
        if (File.Exists(StoreFile) && File.ReadAllText(StoreFile).Trim() != Mine)
            return "The store in " + folder + " was written by another Cardinal.";
        try { serving = new FileStream(Path.Combine(folder, "serving"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None); }
        catch (IOException) { return "Cardinal is already serving from " + folder + "."; }
        File.WriteAllText(StoreFile, Mine);
        return null;
    }
}
