using System.Text.Json;
using Cardinal.Core.Typed;
using Records = Cardinal.Core.Typed.Records;

namespace Cardinal.Core;


/// <summary>
/// A card that asks the client something, with the answers it can give.
///
/// <para>Each answer is what to send if it is taken; <see cref="Yes"/> is the words of the first
/// one. An invitation may carry a question and a few lines of detail about the group.</para>
/// </summary>
public sealed record Asking(string Kind, Id Id, string Text, string Note,
    IReadOnlyList<Answer> Answers,
    string Question = "",
    string Group = "",
    IReadOnlyList<string>? Info = null)
{
    /// <summary>An invitation to join a group.</summary>
    public bool IsOffer => Kind == "offer";

    /// <summary>The detail of an invitation, one line each.</summary>
    public IReadOnlyList<string> MoreInfo => Info ?? [];

    /// <summary>There's something to open.</summary>
    public bool HasMoreInfo => MoreInfo.Count > 0;

    /// <summary>The title of that detail — the group being asked about.</summary>
    public string MoreTitle { get => Words.InvitedTo(Group); }

    /// <summary>The name of the button that shows the detail of an invitation.</summary>
    public string MoreName => "More info about the invitation to " + Group;

    /// <summary>The words of the first answer.</summary>
    public string Yes => Answers[0].Words;

    /// <summary>An invitation read off the wire.</summary>
    public static Asking Offer(Records.Offer o)
        => Offer(new Id(o.Group), o.Name, Reach.From(o.Reach), o.From, o.Members);

    /// <summary>An invitation built from the pieces.</summary>
    internal static Asking Offer(Id id, string name, Reach reach, string from, long? members)
    {
        // The one decline answer, put last in both lists.
        var decline = Answer.Of("No thanks", Asked.GroupDecline(id));
        // The join answer must come first, since Yes reads the words of the first answer. When the
        // reach asks, joining splits into sharing and not sharing, so there are three answers
        // instead of two.
        var answers = reach.Ask
            ? new[]
            {
                Answer.First("Join and share it", Asked.GroupJoin(id, true)),
                Answer.Of("Join without sharing it", Asked.GroupJoin(id, false)),
                decline,
            }
            : new[] { Answer.First("Join", Asked.GroupJoin(id)), decline };
        // The question is only set when the reach asks; otherwise it stays empty.
        return new Asking("offer", id,
            Words.Offered(from, name),
            null,
            answers,
            reach.Ask ? Words.NotConnected(reach.Who, reach.What) : "",
            name,
            Words.GroupInfo(from, name, members));
    }

    /// <summary>
    /// The card for a contact that the listed groups still share with, suggesting to stop sharing
    /// it there; null when there are no such groups.
    /// </summary>
    public static Asking? StillSees(string who, Id id, Records.ContactReply reply)
        => StillSees(who, id,
            (from g in reply.Reach ?? [] select (new Id(g.Group), g.Name)).ToList());

    /// <summary>Built from the pieces.</summary>
    internal static Asking? StillSees(string who, Id id, List<(Id group, string name)> groups)
    {
        // With no groups left there is nothing to suggest, so no card is made.
        if (groups.Count == 0) return null;
        // One stop-sharing request per group, all given to the first answer; keeping sharing sends
        // nothing.
        var reach = groups.Select(g => Asked.GroupReach(g.group, false));
        return new Asking("refused", id,
            Words.StillSees(who, groups.Select(g => g.name)), null,
            [
                Answer.All("Stop sharing it there", reach) with { Suggested = true },
                new Answer("Keep sharing it",
                    Array.Empty<Cardinal.Core.Typed.WireRecord>(), false),
            ]);
    }

    /// <summary>
    /// The card for a group whose reach has grown: who was added and can see it, and whether to
    /// keep sharing it.
    /// </summary>
    public static Asking Added(Group g)
        => new("added", g.Id,
            string.Join("\n", g.Reach.Added.Select(name => Words.WasAddedAndCanSee(name, g.Name))),
            null,
            [
                Answer.First("Keep sharing it", Asked.GroupReach(g.Id, true)),
                Answer.Of("Stop sharing it", Asked.GroupReach(g.Id, false)),
            ]);

    /// <summary>A delivered introduction.</summary>
    public static Asking Introduction(Records.Introduction i)
        => Introduction(i.From, i.Name, i.Note, new Id(i.Id), i.Kind);

    /// <summary>An introduction built from the pieces.</summary>
    internal static Asking Introduction(string from, string name, string note, Id id, string kind)
    {
        // Both kinds of introduction share this decline.
        var decline = Answer.Of("No thanks", Asked.IntroductionDecline(id));
        // Any kind other than "introduced" is shown as a request to meet.
        return kind == "introduced"
            ? new Asking("introduced", id,
                Words.IntroducedWhoSaidYes(from, name), note,
                [Answer.First("Connect", Asked.IntroductionAccept(id)), decline])
            : new Asking("meet", id,
                Words.WouldLikeYouToMeet(from, name), note,
                [Answer.First("Meet", Asked.IntroductionAccept(id)), decline]);
    }

    /// <summary>
    /// Answers are compared item by item and in order; a record would compare the list by
    /// reference. Group and Info are left out, so invitations differing only in their detail are
    /// equal.
    /// </summary>
    public bool Equals(Asking? other)
        => other is not null && Kind == other.Kind && Id == other.Id && Text == other.Text
            && Note == other.Note && Question == other.Question
            && Answers.SequenceEqual(other.Answers);

    /// <summary>
    /// Uses only fields that Equals compares, so equal cards hash alike.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(Kind, Id, Text, Question);
}
