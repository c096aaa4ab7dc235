// Part of the stand-in for Cardinal's backend service (see Program.cs): programs' questions and
// approvals. A program on one device asks that device's person, from the stand-in's command line
// (--ask), to use one of the things it offers, to start something new, or to share something; each
// yes becomes an approval that its person sees on all their devices and may revoke.
using Cardinal.Core.Typed;
using static Cardinal.Core.Typed.Records;

namespace Cardinal.Stand;

/// <summary>A question one program asked on one device, with the things it offers by name.</summary>
public sealed record Question(long Id, Device Device, string Program, string Asks, string What, List<(string Name, byte[] Id)> Spaces)
{
    // The program's own name, from the path it runs from.
    public string Name => System.IO.Path.GetFileNameWithoutExtension(Program);
}

/// <summary>What a person allowed a program, and where the program asked.</summary>
public sealed class Allowed(byte[] id, Person person, Question asked, string covers, byte[] space)
{
    public byte[] Id { get; } = id;
    public Person Person { get; } = person;
    public Question Asked { get; } = asked;
    public string Covers { get; } = covers;
    public byte[] Space { get; } = space;
    public bool Revoked { get; set; }
}

public sealed partial class World
{
    readonly List<Question> questions = new();
    readonly List<Allowed> approvals = new();
    // Each thing programs offer or make, by its name.
    readonly Dictionary<string, byte[]> spaces = new();
    long asked;

    /// <summary>
    /// A program on the device served at this socket asks its person: "space", to use one of the
    /// things offered; "new-space", to start what it names; or "share", to share what it names.
    /// </summary>
    public void Ask(string socket, string program, string asks, string what, IReadOnlyList<string> offered)
    {
        lock (gate)
        {
            questions.Add(new Question(++asked, DeviceAt(socket), program, asks, what, offered.Select(s => (s, Space(s))).ToList()));
            changed = true;
        }
        Tell();
    }

    byte[] Space(string name) => spaces.TryGetValue(name, out var id) ? id : spaces[name] = NewId();

    WireRecord? AnswerPrograms(Device d, WireRecord request)
    {
        switch (request)
        {
            case Asks.AppQuestions:
                Owner(d);
                return new AppQuestionsReply(questions.Where(q => q.Device == d).Select(q => new AppQuestion(q.Asks, q.Id, q.Name, q.Program, "", q.What,
                    q.Spaces.Select(s => new AppSpace(s.Name, s.Id)).ToList())).ToList(), false, null);
            case Asks.AppAnswer a:
                return AnswerApp(Owner(d), d, a);
            case Asks.Approvals:
                var p = Owner(d);
                return new ApprovalsReply(approvals.Where(x => x.Person == p).Select(x => new Approval(x.Asked.Asks == "new-space", x.Covers,
                    x.Asked.Device.Name, x.Id, x.Asked.Name, x.Asked.Program, x.Revoked, x.Asked.Device == d, x.Space)).ToList(), false, null);
            case Asks.ApprovalRevoke r:
                p = Owner(d);
                var id = Bytes(r.Id);
                var revoked = approvals.FirstOrDefault(x => x.Person == p && x.Id.AsSpan().SequenceEqual(id)) ?? throw new Refused("There is no such approval.");
                (revoked.Revoked, changed) = (true, true);
                return Done;
            default:
                return null;
        }
    }

    WireRecord AnswerApp(Person p, Device d, Asks.AppAnswer a)
    {
        var q = questions.FirstOrDefault(x => x.Device == d && x.Id == a.Id) ?? throw new Refused("That question is not asked any more.");
        if (a.Yes == true)
        {
            // A space is one of those offered; what is new or shared is the thing the program names.
            var (covers, space) = q.Asks != "space" ? (q.What, Space(q.What))
                : q.Spaces.FirstOrDefault(s => a.Space is Ref.Id picked && s.Id.AsSpan().SequenceEqual(picked.Bytes)) is { Id: not null } s ? s
                : throw new Refused("Pick one of the things it offers.");
            if (q.Asks == "share")
            {
                if ((a.People ?? []).Count == 0) throw new Refused("Choose whom to share it with.");
                foreach (var who in a.People!) KnownTo(p, who);
                if (a.Role is not ("reader" or "writer")) throw new Refused("Say whether they may change it, or only see it.");
            }
            approvals.Add(new Allowed(NewId(), p, q, covers, space));
        }
        questions.Remove(q);
        changed = true;
        return Done;
    }
}
