using System.Text.Json;

using Records = Cardinal.Core.Typed.Records;

namespace Cardinal.Core;

/// <summary>
/// A group the new device may be shared with, and whether it is ticked.
///
/// <para>Until a <see cref="Choice"/> is made it is ticked as it is currently shared.</para>
/// </summary>
public sealed class GroupToTick
{
    public GroupToTick(Id id, string name, Reach? reach = null)
    {
        Id = id;
        Name = name;
        // A missing reach becomes Reach.Nothing, so Reach is never null.
        Reach = reach ?? Reach.Nothing;
    }

    public Id Id { get; }

    public string Name { get; }

    public Reach Reach { get; }

    /// <summary>What was chosen, if anything.</summary>
    public bool? Choice { get; set; }

    /// <summary>The group is shared, or waiting to be.</summary>
    public bool Shared => Reach.Shared || Reach.Waiting;

    /// <summary>
    /// Until set, this follows Shared. Setting it records a Choice even when it equals Shared;
    /// Change is then still null.
    /// </summary>
    public bool Ticked
    {
        get => Choice ?? Shared;
        set => Choice = value;
    }

    /// <summary>What to change the sharing to; null when it stays as it is.</summary>
    public bool? Change => Ticked == Shared ? null : Ticked;
}

/// <summary>
/// A second device you don't know — its own name, its own key, and the groups to share it with.
/// </summary>
public sealed record NewDevice(string Name, Id Key, IReadOnlyList<GroupToTick> Groups)
{
    /// <summary>The question asked about this device.</summary>
    public string Asks => Words.ShareWithYourGroups(Name);

    /// <summary>The devices named on a recovery sheet.</summary>
    public static List<(string Name, Id Key)> Listed(Records.RecoverySheetReply sheet)
        => sheet.Hosts.Select(h => (h.Name, new Id(h.Key))).ToList();

    /// <summary>The devices whose key was not seen before; none when nothing was seen yet.</summary>
    public static List<(string Name, Id Key)> New(IReadOnlySet<string>? seen,
        IEnumerable<(string Name, Id Key)> now)
        => seen is null ? new()
            : now.Where(d => !seen.Contains(d.Key.Hex)).ToList();

    /// <summary>
    /// Groups are compared by Id and Shared, in order. Choice and ticks are ignored, so ticking a
    /// box leaves two devices equal.
    /// </summary>
    public bool Equals(NewDevice? other)
        => other is not null && Name == other.Name && Key == other.Key
            && Groups.Select(g => (g.Id, g.Shared))
                .SequenceEqual(other.Groups.Select(g => (g.Id, g.Shared)));

    /// <summary>
    /// Name and Key only, which Equals also compares, so equal devices hash alike.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(Name, Key);
}
