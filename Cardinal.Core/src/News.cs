namespace Cardinal.Core;

using System;
using System.Collections.Generic;
using System.Linq;
using static Cardinal.Core.Typed.Records;
using W = Cardinal.Core.Typed.Wire;

/// <summary>
/// The news the service tells while it is watched, as it arrives.
/// The wire may still add kinds the caller must pass over.
/// </summary>
public abstract record News {
    /// <summary>Read one message, or nothing when it cannot be read.</summary>
    public static News? Of(byte[] message) {
        Cardinal.Core.Typed.WireRecord m;
        // Only these two failures mean an unreadable message and give nothing; any other exception
        // reaches the caller.
        try { m = W.Read(message, Watch.Kinds); }
        catch (Exception ex) when (ex is Malformed or Cardinal.Core.Typed.NotAsDeclared) { return null; }
        // Kinds not listed here give nothing, and this never returns Gone.
        return m switch {
            Watch.Changed c => new Changed(),
            Watch.Reached r => new Reached(new Id(r.Identity), r.Name),
            Watch.NewContact n => new NewContact(new Id(n.Identity), n.Name, n.Suggested, n.MeantFor),
            _ => null,
        };
    }

    /// <summary>What this said, as a line a person reads, or nothing where none is said yet.</summary>
    public string? Said => this switch {
        Reached r => Simplified.ReachedAgain(r.Name),
        NewContact c => Simplified.NewContactLine(c.MeantFor, c.Suggested),
        _ => null,
    };

    public sealed record Changed : News;
    public sealed record Gone : News;
    public sealed record Reached(Id Who, string Name) : News;
    public sealed record NewContact(Id Who, string Name, string Suggested, string MeantFor) : News;
}
