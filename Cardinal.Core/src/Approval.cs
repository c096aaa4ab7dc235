using static Cardinal.Core.Typed.Records;

namespace Cardinal.Core;

/// <summary>
/// One thing a program has been allowed to use of yours and how: which program, what it may see or change, on which
/// device it was given, and whether it has been revoked.
/// </summary>
public sealed record Approval(Id Id, string Name, string Program, string Covers, Id? Space, bool Change, string? Device, bool ThisDevice, bool Revoked)
{
    /// <summary>Built from the record, with a name for an unnamed program and no device for a blank one.</summary>
    public static Approval From(Typed.Records.Approval a) => new(
        new Id(a.Id),
        string.IsNullOrWhiteSpace(a.Name) ? "A program" : a.Name.Trim(),
        a.Program,
        a.Covers,
        a.Space is { } s ? new Id(s) : null,
        a.Change,
        string.IsNullOrWhiteSpace(a.Device) ? null : a.Device,
        a.ThisDevice,
        a.Revoked);

    /// <summary>"May see it" / "May see and change it", which thing, and where it was given.</summary>
    public string Line
    {
        get
        {
            // With no Space, Change is ignored and the line says it covers nothing.
            string what = Space is null ? "Covers nothing" : Change ? "May see and change it" : "May see it";
            // ThisDevice wins over a named device; only with neither is the device left unnamed.
            string where = ThisDevice ? "on this device" : Device is not null ? "on " + Device : "on another of your devices";
            // After "Revoked: " the first letter is lowered, as in "Revoked: may see it, on this
            // device"; what is never empty, so what[0] always exists.
            return (Revoked ? "Revoked: " + char.ToLowerInvariant(what[0]) + what[1..] : what) + ", " + where;
        }
    }

    /// <summary>Only an approval not yet revoked can be revoked.</summary>
    public bool CanRevoke => !Revoked;

    /// <summary>"Revoke X" - the name of the command that revokes this approval.</summary>
    public string RevokeName => "Revoke " + Name;
}
