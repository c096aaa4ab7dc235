namespace Cardinal.Core;
// One line of the checklist that is shown while an identity is being put back.
// Done is the fact; Words is the line as it is read, written for being read
// rather than for being handled, which is why nothing here is keyed on it.
public sealed record RecoveryStep(bool Done, string Words)
{
    // The tick or the empty circle the line starts with.
    public string Mark => this.Done ? "✓" : "○";

    /// <summary>
    /// Spoken or copied text has no tick, so a finished step says "Done:" in words.
    /// </summary>
    public override string ToString() => this.Done ? "Done: " + this.Words : this.Words;
}

// What is filled in again when coming straight back to pair the device that
// was just unpaired: its name and its key.
public sealed record PairAgain(string Name, string Key)
{
    public override string ToString() => Name + ", " + Key;
}

// A change to a group that can be undone: what it moved to, how to undo it,
// whether that is still possible, what undid it, and the change itself.
public sealed record KeptChange(string Name, Id To, string Undo, bool CanUndo, Id? Undone, GroupChange Change)
{
    // What the line says happened: who did it and on which device, what
    // changed, and when, if that is known.
    public string What
    {
        get
        {
            // Without a device, the line reads "another of your old devices".
            var did = Change?.Device is { } where ? "your " + where : "another of your old devices";
            // A change by you reads as the device alone. By anyone else, it reads "<By>, on your
            // <device>,".
            var by = (Change?.By ?? "You") == "You" ? did : Change.By + ", on " + did + ",";
            // The first letter is raised, turning "your laptop" into "Your laptop". The device
            // phrase is never empty, so index 0 always exists.
            var who = char.ToUpperInvariant(by[0]) + by[1..];
            var action = Change?.What is { Length: > 0 }
                ? $"moved {Name} on: {Change.What}"
                : $"moved {Name} on";
            // The day and month name are written without a year, such as ", on 3 March".
            var when = Change?.At is { } at ? $", on {Words.Moment(at):d MMMM}" : "";
            return $"{who} {action}{when}.";
        }
    }

    // Whether the line offers to undo it: only while it can be and has not
    // been undone already.
    public bool Undoable => this.CanUndo && this.Undone == null;

    // What the line says in place of the control once it has been undone,
    // naming what this one did so the message is clear on its own.
    public string UndoneLine => this.Undone != null ? $"Undone: {Name} moved on again." : "";

    public override string ToString() => What;
}
