namespace Cardinal.Core;

/// <summary>
/// One conversation the rail lists: a person or a group, with what its list row shows. The
/// wording of the row and its order in time are here, where any host gets them the same.
/// </summary>
public abstract record Talk(
    string Name,
    Id Id,
    int Unread,
    string Preview,
    long? Time)
{
    public abstract string Key { get; }
    /// <summary>
    /// What the rail groups it under: People or Groups. Not the thread's header, which says
    /// who it is with rather than which group of the rail it belongs to.
    /// </summary>
    public abstract string Header { get; }

    /// <summary>
    /// An empty name shows "?".
    /// </summary>
    public string Initial => Name.Length > 0 ? Name[..1].ToUpperInvariant() : "?";
    public bool HasUnread => Unread > 0;
    public bool IsGroup => this is Group;
    public virtual string PictureFile => null;
    /// <summary>
    /// Null becomes empty. Any whitespace run, newlines included, becomes one space, and ends are
    /// trimmed: "a\n  b " gives "a b".
    /// </summary>
    public static string OneLine(string text) =>
        string.Join(' ', (text ?? "").Split((char[])null!, StringSplitOptions.RemoveEmptyEntries));

    /// <summary>
    /// Sealed so that derived records keep this wording rather than getting a generated ToString.
    /// </summary>
    public sealed override string ToString() =>
        Unread > 0 ? $"{Name}, {UnreadName}: {Preview}" : Name + ": " + Preview;
    public string UnreadName => Unread + " unread";
    public string TimeShort => Time is { } t ? Words.Short(t, DateTime.Now) : "";
    /// <summary>
    /// HueFrom, where set, is used in place of Id.
    /// </summary>
    public int Hue => HueFrom != null ? Words.HueOf(HueFrom) : Words.HueOf(Id);
    /// <summary>
    /// What its blank avatar is coloured from, where the avatar is one: a person by their key,
    /// so it is the one chosen for them.
    /// </summary>
    public string HueFrom { get; init; }
    /// <summary>
    /// What is said of the conversation as a whole, under its name: which contacts it is in, for
    /// a group. Empty for a person.
    /// </summary>
    public virtual string InIt => "";

    /// <summary>
    /// Future times are capped at now, so an entry from a clock running ahead cannot sort above
    /// everything; no time sorts last. The sort is stable, so ties keep people before groups, each
    /// in their given order.
    /// </summary>
    public static List<Talk> Merged(IEnumerable<Talk> people, IEnumerable<Talk> groups, long now) =>
        people.Concat(groups).OrderByDescending(t => t.Time is { } x ? Math.Min(x, now) : long.MinValue).ToList();
}
