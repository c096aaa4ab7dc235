// Part of the stand-in for Cardinal's backend service (see Program.cs): groups, each with its
// members and their roles, and one conversation that every member sees.
using Cardinal.Core.Typed;
using static Cardinal.Core.Typed.Records;

namespace Cardinal.Stand;

public sealed partial class World
{
    WireRecord? AnswerGroups(Device d, WireRecord request)
    {
        switch (request)
        {
            case Asks.Groups:
                Owner(d);
                return new GroupsReply([], [], false, null, []);
            default:
                return null;
        }
    }

    (Person, Chat, string) GroupChat(Person p, Ref group) => throw new Refused("You are not in that group.");

    /// <summary>The groups where this person shares their always-on devices and the other is a member.</summary>
    IReadOnlyList<GroupShown> SharedWith(Person p, Person other) => [];
}
