namespace Cardinal.Core;

using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>How a call ended, and at which point.</summary>
public sealed record CallEnded(string How, long? At)
{
    /// <summary>The ending a typed record carries. Null where there is none.</summary>
    public static CallEnded? From(Typed.Records.CallEnded? e) =>
        e is null ? null : new(e.How, e.At);

    /// <summary>Whether the call ended unanswered.</summary>
    public bool Missed => How == "missed";
}

/// <summary>What a call holds for the person on it now: whether it is a group's,
/// the video on offer and taken, the other side's camera, and the lines shown.</summary>
public sealed record CallNow(bool InGroup, bool OffersVideo, bool TheyTakeVideo,
        bool? TheirCamera, string Standing, string Count)
{
    /// <summary>Whether the formats name video.</summary>
    public static bool NamesVideo(IReadOnlyList<byte[]>? formats) =>
        formats is not null && formats.Any(f => f.AsSpan().SequenceEqual(Formats.VideoName));

    /// <summary>Reads a call record into what the screen shows of it.</summary>
    public static CallNow Of(Typed.Records.Call call)
    {
        var state = call.State;
        // Any Group value marks a group call.
        var inGroup = call.Group is not null;
        // People wins; otherwise Linked plus one, so a Linked of 2 gives 3. Null where neither is
        // set.
        int? people = call.People is { } p ? (int)p : call.Linked is { } l ? (int)l + 1 : (int?)null;
        // Offered video is read in every state, for group and one-to-one calls alike.
        var offersVideo = NamesVideo(call.Offered);
        // Only live one-to-one calls; TheyTake is read first, and Taken only where TheyTake is
        // null.
        var theyTakeVideo = state == "live" && !inGroup && NamesVideo(call.TheyTake ?? call.Taken);
        // Null, not false, outside live one-to-one calls.
        bool? theirCamera = state == "live" && !inGroup ? call.Camera : null;
        // A ringing group call shows no standing line; a missing Seconds counts as 0.
        var standing = state == "ringing" && inGroup ? "" : Words.CallLine(state, call.Seconds ?? 0);
        // Empty unless the call is live and the number of people is known.
        var count = state == "live" && people is { } n ? Words.OnTheCall(n) : "";
        return new CallNow(inGroup, offersVideo, theyTakeVideo, theirCamera, standing, count);
    }
}

/// <summary>Someone who could be on a call: name, whether they are on it, whether
/// you may ring them, and their role.</summary>
public sealed record CallPerson(Id Id, string Name, bool OnCall, bool Contact,
        string Role = "member")
{
    /// <summary>Full name, then the role beside it: "Name · Admin".</summary>
    public string Label => Role switch
    {
        "owner" => $"{Name} · Owner",
        "admin" => $"{Name} · Admin",
        "reader" => $"{Name} · Reader",
        _ => Name,
    };

    /// <summary>You may ring them: they are a contact and not on the call.</summary>
    public bool CanRing => !OnCall && Contact;
    /// <summary>What being on the call adds to the name</summary>
    public string Standing => OnCall ? "On the call" : "";
    /// <summary>The label of the button that rings them</summary>
    public string RingName => $"Ring {Name}";
    /// <summary>The row's words: the label, then the standing where there is one.</summary>
    public override string ToString() =>
        Standing.Length > 0 ? $"{Label}, {Standing}" : Label;
}

/// <summary>One row of the call list: either a group or an offer, with the row's name,
/// its line, whether it was missed and how it last ended.</summary>
public sealed record CallRow(Group? Group, Asking? Offer, string Name, string Line,
        bool Missed, CallEnded? Last)
{
    /// <summary>The id of the row's group, else of its offer</summary>
    public Id Id => Group?.Id ?? Offer?.Id ?? Id.None;
    /// <summary>Whether this row is a group asking you to join it</summary>
    public bool IsOffer => Offer is not null;
    /// <summary>Whether it was built from a group</summary>
    public bool IsGroup => Group is not null;
    /// <summary>Whether the row's group is open to a call</summary>
    public bool CanCall => Group?.Open == true;
    /// <summary>The label of the button that calls this row</summary>
    public string CallName => $"Call {Name}";
    /// <summary>The label of the button that opens this row's full conversation</summary>
    public string MoreName => $"More about {Name}";

    /// <summary>The row's group under the row's name, or a new one for the row.</summary>
    public Talk Face => Group is { } g ? g with { Name = Name }
        : new Group(Name, Id, 0, false, false, 0, "", null, null);
    /// <summary>The row's words: its name, then its line, colon between.</summary>
    public override string ToString() => $"{Name}: {Line}";
}
