using System.Text;
using System.Text.Json;
using static Cardinal.Core.Typed.Records;

namespace Cardinal.Core;

/// <summary>One revision of a file, for a list of them.</summary>
public sealed record FileVersion
{
   private readonly long    version;
   private readonly bool    current;
   private readonly string  device;
   private readonly long?   size;
   private readonly long?   time;
   private readonly bool    here;
   private readonly string? by;

   public FileVersion(long Version, bool Current = false, string Device = "", long? Size = null, long? Time = null, bool Here = true, string? By = null)
   {
      version = Version;
      current = Current;
      device  = Device;
      size    = Size;
      time    = Time;
      here    = Here;
      by      = By;
   }

   public  long Version { get => version; init => version = value; }
   public  bool Current { get => current; init => current = value; }
   public  string Device { get => device; init => device = value; }
   public  long? Size { get => size; init => size = value; }
   public  long? Time { get => time; init => time = value; }
   public  bool Here { get => here; init => here = value; }
   public  string? By { get => by; init => by = value; }

   /// <summary>Builds a revision from what the server reported about it.</summary>
   public static FileVersion From(Cardinal.Core.Typed.Records.Version v)
   {
      return new FileVersion(
         v.Version_ ?? 0, v.Current ?? false, v.Device, v.Size, v.Time, v.Here ?? true, v.By);
   }
}

/// <summary>One name this folder no longer has, on your files.</summary>
public sealed record DeletedFile
{
   private readonly Id      id;
   private readonly string  name;
   private readonly bool    folder;
   private readonly long?   time;
   private readonly string? by;
   private readonly bool    mine;
   private readonly long?   size;

   public DeletedFile(Id Id, string Name, bool Folder = false, long? Time = null, string? By = null, bool Mine = false, long? Size = null)
   {
      id     = Id;
      name   = Name;
      folder = Folder;
      time   = Time;
      by     = By;
      mine   = Mine;
      size   = Size;
   }

   public  Id Id { get => id; init => id = value; }
   public  string Name { get => name; init => name = value; }
   public  bool Folder { get => folder; init => folder = value; }
   public  long? Time { get => time; init => time = value; }
   public  string? By { get => by; init => by = value; }
   public  bool Mine { get => mine; init => mine = value; }
   public  long? Size { get => size; init => size = value; }

   /// <summary>Builds a deleted file from what the server reported about it.</summary>
   public static DeletedFile From(Cardinal.Core.Typed.Records.DeletedFile d)
   {
      return new DeletedFile(new Id(d.Id), d.Name, d.Folder, d.Time, d.By, d.Mine ?? false, d.Size);
   }
}

/// <summary>How the history of files reads: their earlier revisions and the names a folder no longer has.</summary>
public static class FileHistory
{
   /// <summary>The name when it was not given one of the ids names carry, or null.</summary>
   public static string? Named(string? name)
   {
      // Blank names count as absent. So does any name of eight or more hex digits in either case,
      // which is taken for an id. For example, "ab12cd34" gives null, while "ab12cd" is kept.
      return string.IsNullOrWhiteSpace(name)                        ? null   :
              (name.Length >= 8 && name.All(Uri.IsHexDigit)          ? null   : name);
   }

   /// <summary>When one revision was made, or — for the current one — the word Now.</summary>
   public static string VersionTitle(FileVersion v, DateTime now)
   {
      var t     = v.Time is { } at ? Words.When(at, now) : "";
      // The current revision always says Now, after its time when that is known. An older revision
      // with no time falls back to its number, e.g. "Version 3".
      return v.Current ? (t.Length == 0 ? "Now" : t + " · Now")
                       : (t.Length == 0 ? $"Version {v.Version}" : t);
   }

   /// <summary>Where one revision came from, and how big it was, under what it is.</summary>
   public static string VersionLine(FileVersion v)
   {
      // A null By means one of your own devices made the revision. Names that look like ids fall
      // back to the generic wording.
      var who = (v.By == null)
                      ? (Named(v.Device) is { } device ? "From " + device : "From one of your devices")
                      : (Named(v.By)     is { } by     ? "By " + by      : "By someone else");
      return v.Size is { } size ? who + " · " + Words.Size(size) : who;
   }

   /// <summary>Every revision given, newest first.</summary>
   public static List<FileVersion> Shown(IEnumerable<FileVersion> versions)
   {
      // OrderByDescending is stable, so revisions with equal numbers keep the order they were
      // given in.
      return versions.OrderByDescending(v => v.Version).ToList();
   }

   /// <summary>Whether an entry has earlier versions at all — never a folder or a category.</summary>
   public static bool OffersVersions(FileEntry e, Place place) => !e.Folder && !e.Category && !place.Category;

   /// <summary>Whether a place keeps what it used to hold at all: never a category.</summary>
   public static bool OffersDeleted(Place place) => !place.Category;

   /// <summary>Who and when, for one thing deleted, as it is written out.</summary>
   public static string DeletedLine(DeletedFile d, DateTime now)
   {
      var when = d.Time is { } at ? Words.When(at, now) : "";
      var by   = Named(d.By);
      // For your own deletions, By is shown as the device it was done on.
      var who  = d.Mine ? (by == null ? "by you" : "by you, on " + by) :
                 by == null ? "by someone else" : "by " + by;
      var line = when.Length > 0 ? "Deleted " + when + " " + who : "Deleted " + who;

      // Folders never show a size, even when one was reported.
      return d.Folder
                   ? line + " · Folder"
                   : d.Size is { } size ? line + " · " + Words.Size(size) : line;
   }

   /// <summary>True when the folder keeps more than one of a name, and the id is what keeps them apart.</summary>
   public static bool NeedsId(IEnumerable<DeletedFile> listed, string name)
   {
      // Names are compared ordinally and case-sensitively, so "A.txt" and "a.txt" do not count as
      // a repeat.
      return listed.Count(d => d.Name == name) > 1;
   }

   /// <summary>Where a thing came back names the way it was kept, when something else had the name by then.</summary>
   public static string UndeletedNote(string name, string restoredPath)
   {
      // Only the last segment of the new path is compared, and a null path counts as empty. For
      // example, "docs/report (1).txt" for "report.txt" gives "Restored as report (1).txt". A
      // trailing slash leaves an empty segment, which gives "Restored report.txt".
      var restoredName = (restoredPath ?? "").Split('/').Last();
      return restoredName.Length == 0 || restoredName == name ? "Restored " + name : "Restored as " + restoredName;
   }

   /// <summary>What was deleted from the last folder of <paramref name="path"/>.</summary>
   public static string DeletedFrom(string path)
   {
      // Empty segments are skipped, so "docs/reports/" gives "reports". An empty path or "/" gives
      // the fallback.
      var folder = path.Split('/').LastOrDefault(p => p.Length > 0);
      return folder == null ? "What was deleted from your files" : "What was deleted from " + folder;
   }

   /// <summary>A path on this device for an old revision of a file, and the same one for every time after.</summary>
   public static string VersionFile(string kept, string path, long version, string name)
   {
      // The folder depends only on the path hash, padded to 16 hex digits, and the version number.
      // So the same revision always maps to the same file. An unusable name becomes "file".
      return System.IO.Path.Combine(kept, $"version-{Fnv(path):x16}-{version}", LocalFile.Name(name) is var n && n.Length > 0 ? n : "file");
   }

   private static ulong Fnv(string path)
   {
      // These are the 64-bit FNV-1a parameters: xor each byte, then multiply. Swapping the two
      // steps or changing a constant moves every stored revision. The multiply relies on unchecked
      // wrap-around.
      const ulong Basis = 14695981039346656037, Prime = 1099511628211;
      var         hash  = Basis;
      // UTF-8 bytes keep the hash the same across runs, unlike string.GetHashCode, which changes
      // per process.
      foreach (var b in System.Text.Encoding.UTF8.GetBytes(path))
         hash = (hash ^ b) * Prime;
      return hash;
   }
}
