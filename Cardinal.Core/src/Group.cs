/*
 * Models a group conversation as a Talk record with extra state for group succession,
 * confirmations, sharing reach and calls. From converts a typed group record into this record,
 * building the preview line and filling absent lists, role and call flag with empty values. Equals
 * is written out so the list members compare by content through SequenceEqual rather than by
 * reference. GetHashCode hashes a subset of the fields Equals compares, so equal groups still hash
 * alike. The display properties derive header text, people counts and sharing flags from Ended and
 * Reach.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cardinal.Core;

// A group this person is in.
public sealed record Group(
    string Name,
    Id Id,
    int Members,
    bool Admin,
    bool Introductions,
    int Unread,
    string Preview,
    long? Time = null,
    Reach? Told = null
) : Talk(Name, Id, Unread, Preview, Time)
{
    public Id? Was { get; init; }
    public string? Ended { get; init; }
    public long HeldBack { get; init; }
    public long NotPosted { get; init; }
    public GroupChange? Moved { get; init; }
    public bool SaysMoved { get; init; }
    public IReadOnlyList<Id> Confirm { get; init; } = [];
    public IReadOnlyList<GroupChange> ToConfirm { get; init; } = [];
    public IReadOnlyList<Id> DidNotStand { get; init; } = [];
    public IReadOnlyList<GroupChange> DidNotStandChanges { get; init; } = [];
    public string Role { get; init; } = "";
    public bool ForCall { get; init; }
    public CallEnded? LastCall { get; init; }
    public string? Stored { get; init; }
    public bool Said { get; init; }
    /// <summary>
    /// A group counts as open only while Ended is null; any value, even an empty string, closes it.
    /// </summary>
    public bool Open => Ended == null;

    public bool Equals(Group? o)
        => o != null
            && Name == o.Name
            && Id == o.Id
            && Members == o.Members
            && Admin == o.Admin
            && Introductions == o.Introductions
            && Unread == o.Unread
            && Preview == o.Preview
            && Time == o.Time
            && Equals(Told, o.Told)
            && Was == o.Was
            && Ended == o.Ended
            && HeldBack == o.HeldBack
            && NotPosted == o.NotPosted
            && Equals(Moved, o.Moved)
            && SaysMoved == o.SaysMoved
            && Confirm.SequenceEqual(o.Confirm)
            && ToConfirm.SequenceEqual(o.ToConfirm)
            && DidNotStand.SequenceEqual(o.DidNotStand)
            && DidNotStandChanges.SequenceEqual(o.DidNotStandChanges)
            && Role == o.Role
            && ForCall == o.ForCall
            && Equals(LastCall, o.LastCall)
            && Stored == o.Stored
            && Said == o.Said;

    public override int GetHashCode() => HashCode.Combine(Id, Name, Members, Unread, Preview, Ended, HeldBack);

    public override string Key => "group";
    /// <summary>
    /// Succession.NeedsUpdate is checked first, so when it reports true the update notice wins even
    /// over an ended group; otherwise a null Ended shows the people count and any other value shows
    /// "Ended".
    /// </summary>
    public override string Header => !Succession.NeedsUpdate(Ended)
        ? (Ended == null ? Words.People(Members) : "Ended")
        : "Update Cardinal to follow it";
    public override string InIt => Words.People(Members);

    /// <summary>
    /// With no Told reach this falls back to Reach.Nothing, so the sharing flags below never read a
    /// null.
    /// </summary>
    public Reach Reach => Told ?? Cardinal.Core.Reach.Nothing;
    /// <summary>
    /// Sharing is offered only when What holds at least one item; ShowsSharing stays on after
    /// sharing is done or while it is waiting.
    /// </summary>
    public bool CanShare => Reach.What.Count > 0;
    public bool ShowsSharing => CanShare || Reach.Shared || Reach.Waiting;
    public bool SaidYes => Reach.Shared || Reach.Waiting;
    public string WaitingLine => Reach.Waiting ? Words.WaitingForDevice(Name) : "";

    // Built from the typed record straight.
    public static Group From(Cardinal.Core.Typed.Records.Group g)
    {
        var last = g.Last;
        // The sender's name comes with the row, so every preview on this group can say who wrote it.
        var from = last != null && last.Mine ? "You" : last?.From;
        var preview = last == null
            ? "No messages yet"
            : (from) + ": " + OneLine(last.Text);
        // SaysMoved follows the raw Moved field, apart from whether GroupChange.From yields a
        // change; null Confirm, ToConfirm, Role and ForCall become empty, "" and false, and Said
        // marks that a last message exists.
        return new Group(
            g.Name,
            new Id(g.Group_),
            (int)g.Members,
            g.Admin,
            g.Introductions,
            (int)g.Unread,
            preview,
            last?.Time,
            Reach.From(g.Reach)
        ) { Was = Id.Of(g.Was), Ended = g.Ended, HeldBack = g.HeldBack, NotPosted = g.NotPosted, Moved = GroupChange.From(g.Moved), SaysMoved = g.Moved != null, Confirm = g.Confirm?.Select(c => new Id(c)).ToList() ?? [], ToConfirm = g.ToConfirm?.Select(GroupChange.From).OfType<GroupChange>().ToList() ?? [], DidNotStand = g.DidNotStand.Select(d => new Id(d)).ToList(), Role = g.Role ?? "", ForCall = g.ForCall ?? false, LastCall = CallEnded.From(g.LastCall), Said = last != null, DidNotStandChanges = g.DidNotStandChanges.Select(GroupChange.From).OfType<GroupChange>().ToList() };
    }
}
