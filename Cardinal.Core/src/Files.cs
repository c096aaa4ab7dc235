namespace Cardinal.Core;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using static Cardinal.Core.Typed.Records;

// The three models, and the pure rules that shape a listing.

/// <summary>
/// This core's own copy of the TypeScript <c>FileEntry</c>, one page of a
/// listing as the window shows it.
/// </summary>
///
/// <param name="Name">This entry's name, the one folder short of the listing's path.</param>
/// <param name="Folder">Whether this entry is a folder.</param>
/// <param name="Facts">the entry's size and age, set out in words</param>
/// <param name="Category">Whether this entry is one of the three categories, People, Groups and your devices.</param>
/// <param name="Who">The person this folder is shared with, or null for anything else.</param>
/// <param name="Group">The group this folder is shared with, or null when it is not.</param>
/// <param name="Size">The size in bytes, none for a folder.</param>
/// <param name="Time">When it last changed, in milliseconds since 1 January 1970, UTC.</param>
/// <param name="Thumb">the relative path of this entry's thumbnail</param>
public sealed record FileEntry(
    string Name,
    bool Folder,
    // the entry's size and age, set out in words
    string Facts,
    bool Category = false,
    Id? Who = null,
    Id? Group = null,
    long? Size = null,
    long? Time = null,
    // the relative path of this entry's thumbnail
    string? Thumb = null)
{
    /// <summary>
    /// Whether there is a thumbnail.
    /// </summary>
    public bool HasThumb => Thumb != null;
    /// <summary>
    /// Whether the icon stands for the entry: when no thumbnail does.
    /// </summary>
    public bool ShowsIcon => Thumb == null;

    /// <summary>
    /// The icon this entry shows: one for a category or a group's folder, one
    /// for a folder shared with a person, one for a folder and one for a file.
    /// </summary>
    public string Icon =>
        this.Category == true || this.Group != null ? "\uE716" :
        Who != null ? "\uE77B" :
        Folder == true ? "\uE8B7" :
        "\uE8A5";

    /// <summary>
    /// The words a row is read by: the name, the kind out of what it is
    /// shared with, and what sits in a cell, like every other screen's.
    /// </summary>
    public override string ToString()
    {
        // The order decides a mixed entry: a category wins over a group, and a group wins over a
        // person, the same order Icon uses.
        var kind =
            Category == true ? "folder of people" :
            this.Group != null ? "group's folder" :
            Who != null ? "shared folder" :
            Folder == true ? "folder" :
            "file";
        // With no facts, as for every folder, the row ends at the kind and has no trailing comma.
        return Facts.Length > 0 ? $"{Name}, {kind}, {Facts}" : $"{Name}, {kind}";
    }

    // Whether this entry is a plain file or folder: none of the three shared
    // kinds.
    public bool Plain => Category != true && Who == null && Group == null;

    /// <summary>
    /// What a listing shows of one file, a folder advertising the people and
    /// the groups it is shared with.
    /// </summary>
    /// <param name="now">
    /// The clock at which this is being seen, which a page of files is being
    /// mapped at.
    /// </param>
    public static FileEntry From(File f, DateTime now)
    {
        // Facts are gathered for files only, so a folder's Facts is always empty.
        var facts = new List<string>();
        if (!f.Folder)
        {
            // A missing size is left out rather than shown as zero.
            if (f.Size is long size)
            {
                facts.Add(Words.Size(size));
            }
        }

        if (!f.Folder)
        {
            if (f.Time is long time)
            {
                facts.Add(Words.When(time, now));
            }
        }

        // Thumb is left null here, so the entry shows its icon until a thumbnail is set. A null
        // Category counts as false.
        return new FileEntry(
            f.Name,
            f.Folder,
            string.Join(" · ", facts),
            f.Category ?? false,
            Id.Of(f.Who),
            Id.Of(f.Group),
            f.Size,
            f.Time);
    }
}

/// <summary>
/// What stands between a name the user gave and the name it takes as a file
/// on this device.
/// </summary>
public static class LocalFile
{
    /// <summary>
    /// The name a file of this one takes on this device: the last part of the
    /// path, with control characters and those some operating systems refuse
    /// replaced by an underscore, trailing spaces and dots trimmed, a name a
    /// device reserves given an underscore in front, or a <c>file</c>
    /// standing for a name that turned to nothing once the rest was removed.
    /// </summary>
    public static string Name(string name)
    {
        // Backslashes are turned into slashes first, so a path in either style keeps only its last
        // part: "dir\\con.txt" becomes "con.txt". Characters below a space and the seven listed
        // are each replaced by one underscore, and only then are trailing spaces and dots trimmed.
        var fileName = new string(name
            .Replace('\\', '/')
            .Split('/')[^1]
            .Select(c => c < ' ' || "<>:\"|?*".Contains(c) ? '_' : c)
            .ToArray())
            .TrimEnd(' ', '.');
        // A name ending in a slash, or made only of dots and spaces, such as "a/" or "...", is
        // empty by now and takes "file".
        if (fileName.Length == 0) return "file";
        // Only the text before the first dot is checked, lower-cased, so "COM1.tar.gz" becomes
        // "_COM1.tar.gz". A name starting with a dot checks an empty part and is kept as it is.
        return Taken.Contains(fileName.Split('.')[0].ToLowerInvariant())
            ? $"_{fileName}"
            : fileName;
    }

    /// <summary>
    /// Names reserved for devices, which a file here takes only behind an
    /// underscore.
    /// </summary>
    private static readonly string[] Taken = [.. new List<string>(["con", "prn", "aux", "nul"]).Concat(
        from n in Enumerable.Range(1, 9) from w in new[] { $"com{n}", $"lpt{n}" } select w)];
}

/// <summary>
/// Which entries of a listing get a thumbnail, and the name one is stored
/// under.
/// </summary>
public static class Thumbs
{
    // a thumbnail is drawn to this many pixels across, whichever retention
    public const int Size = 96;
    /// <summary>
    /// A file bigger than this is not decoded: <c>ImageSource</c> reads the
    /// whole file first and sizes the finished image afterwards, so a file
    /// asleep in an online folder would be read in full just to be drawn
    /// this small.
    /// </summary>
    public const long AtMost = 50000000L;
    /// <summary>
    /// Under on-demand retention only pictures no bigger than this are drawn.
    /// </summary>
    public const long OnDemandAtMost = 16777216L;

    static string Extension(string name)
    {
        // Only the part after the last dot counts: "x.tar.gz" gives "gz". No dot, or a trailing
        // dot, gives "", which matches no picture and not "pdf".
        var i = name.LastIndexOf('.');
        return i >= 0 ? name[(i + 1)..].ToLowerInvariant() : "";
    }

    public static bool IsPicture(string name) => Pictures.Contains(Extension(name));
    public static bool IsPdf(string name) => Extension(name) == "pdf";

    /// <summary>
    /// Whether this is one a listing is asked to draw, so a listing asks for
    /// no other, and no other is ever drawn.
    /// </summary>
    public static bool Drawn(FileEntry f, string retention) =>
        f.Folder != true && f.Category != true &&
        f.Who == null && f.Group == null &&
        (IsPicture(f.Name) || IsPdf(f.Name)) &&
        f.Size.GetValueOrDefault() is var size && size <= AtMost &&
        (retention != "on-demand" || (IsPicture(f.Name) && size <= OnDemandAtMost));

    /// <summary>
    /// The name a thumbnail of this file is stored under, unique enough to
    /// take its place for the file it was drawn from: the path, the size and
    /// the write time.
    /// </summary>
    public static string FileName(string path, FileEntry f)
    {
        // The hex of the first 8 hash bytes gives 16 digits. A null size or time prints as nothing
        // ("a/b.png||"). A change to the size or the write time gives a new name, so a thumbnail
        // of the older file is not picked up again.
        var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes($"{path}|{f.Size}|{f.Time}")), 0, 8);
        return $"file-{hash.ToLowerInvariant()}.png";
    }

    /// <summary>
    /// These must stay lower-case, since Extension lower-cases what it compares against them.
    /// </summary>
    static readonly string[] Pictures =
        ["jpg", "jpeg", "png", "gif", "bmp", "tif", "tiff", "webp", "heic"];
}

/// <summary>
/// A place in the filesystem this device presents, named the way
/// <c>classifyFilesystemPath</c> names it and carrying the thing the path
/// says: the person a shared folder is for, or the group one is for. Exactly
/// one of <see cref="Who"/> and <see cref="Group"/> is set when <see cref="Kind"/>
/// is <c>shared</c>, and <see cref="Name"/> is the readable name to print for
/// either.
/// </summary>
/// <param name="Kind">"category", "shared" or "not"</param>
/// <param name="Who">The id each one is for, or absent when the path is no such folder.</param>
/// <param name="Name">
/// The readable name to print for either: the person's or the group's.
/// </param>
/// <param name="Group">The id each one is for, or absent when the path is no such folder.</param>
public sealed record Place(string Kind = "", Id? Who = null, string? Name = null, Id? Group = null)
{
    public const string Groups = "Groups";

    /// <summary>
    /// Whether this is somebody's shared folder, with them or with a group.
    /// </summary>
    public bool Shared => Kind == "shared";
    /// <summary>
    /// Whatever this is a shared folder with, both of its kinds saying who
    /// it is for the same way: the person's name, or everyone in the group's.
    /// </summary>
    public string? With =>
        Shared ? (Group == null ? Name : $"everyone in {Name}") : null;
    /// <summary>
    /// Whether this is one of the three places a device always has, People,
    /// Groups and your devices.
    /// </summary>
    public bool Category => Kind == "category";

    public static Place From(Typed.Records.Place p) => new(
        p.Kind, Id.Of(p.Who), p.Name, Id.Of(p.Group));

    /// <summary>
    /// What a window bearing this path says of it: its name, and what it
    /// is.
    /// </summary>
    public (string, string) Heading(string path)
    {
        // The last non-empty segment is used, so "People/" names "People". An empty path or "/"
        // has none and gets the root heading.
        var name = path.Split('/').LastOrDefault(p => p.Length > 0);
        if (name == null)
            return ("Files", "Your Cardinal folder, the same on every device you own");
        switch (Kind)
        {
            case "category":
                // Only a path named Groups gets the groups wording. Every other category gets the
                // people wording.
                return (name, name == Groups
                    ? "A folder for each group you're in"
                    : "A folder for each person you know, shared with them");
            case "shared":
                // Without a readable Name, the folder's own last segment stands in for it.
                return (name, Group != null
                    ? $"Shared with everyone in {Name ?? name}"
                    : $"Shared with {Name ?? name}: you both see what is here");
            // "not", and any kind not listed, shows the path itself as the second line.
            default:
                return (name, path);
        }
    }
}
