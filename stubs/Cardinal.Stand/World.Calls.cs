// Part of the stand-in for Cardinal's backend service (see Program.cs): calls, and the clipboard
// that a person's devices share.
using Cardinal.Core.Typed;
using static Cardinal.Core.Typed.Records;

namespace Cardinal.Stand;

public sealed partial class World
{
    WireRecord? AnswerCalls(Device d, WireRecord request)
    {
        switch (request)
        {
            case Asks.Call:
                Owner(d);
                return new CallReply(null!, null!);
            default:
                return null;
        }
    }
}
