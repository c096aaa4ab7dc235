namespace Cardinal.Core;

/// <summary>
/// The words the dialogs say, kept in one place so that the ui and the backend say the same thing.
/// </summary>
public static class Simplified
{
    /// <summary>The version of the layout this build speaks.</summary>
    public const int Api = 4;

    /// <summary>The optional field for whom an invitation is meant.</summary>
    public const string MeantFor = "Who is it for? (optional)";

    /// <summary>Added under the field itself.</summary>
    public const string MeantForWhy = "Only you see this. It is the name they get in your list when they use it.";

    /// <summary>What is said of a device whose version cannot sync with this one.</summary>
    public const string OldSoftware = "Runs an older version, which cannot sync with this one: update it.";

    /// <summary>The button that answers a question yes.</summary>
    public const string Allow = "Allow";

    /// <summary>The button that answers yes when what is asked is to share.</summary>
    public const string Share = "Share";

    /// <summary>The button that answers a question no.</summary>
    public const string DontAllow = "Don't allow";

    /// <summary>The heading of a choice of one of someone's things.</summary>
    public const string Which = "Which one?";

    /// <summary>The heading of the people something is shared with.</summary>
    public const string ShareWith = "Share with:";

    /// <summary>What a thing is unnamed under - a thing is allowed to have no name yet.</summary>
    public const string Unnamed = "(unnamed)";

    /// <summary>The heading of the page of programs allowed to use your things.</summary>
    public const string Programs = "Programs";

    /// <summary>Under the Programs heading.</summary>
    public const string ApprovalsWhy = "Programs on your devices you have allowed to see or change something of yours, under what each may see. Revoke one, and it sees nothing more there.";

    /// <summary>Shown when no program has been allowed anything.</summary>
    public const string ApprovalsNone = "You have not allowed any program to see anything of yours.";

    /// <summary>Shown when the backend cannot say which programs are allowed.</summary>
    public const string ApprovalsUnknown = "Cardinal on this computer cannot say which programs may use your things.";

    /// <summary>The heading of approvals that were given before each covered one thing.</summary>
    public const string OldApprovals = "Allowed before a program was given one thing at a time: these cover nothing now";

    /// <summary>The button under one approval.</summary>
    public const string Revoke = "Revoke";

    /// <summary>"Reached <name> again." - what a device that meant to meet someone again says once it has.</summary>
    public static string ReachedAgain(string name) => $"Reached {name} again.";

    /// <summary>
    /// The line naming both whom an invitation was meant for and what they call themselves; null when either is
    /// missing or both are the same name.
    /// </summary>
    public static string? NewContactLine(string? meantFor, string? suggested)
    {
        // Both names are trimmed first, so surrounding spaces never make two names differ.
        string? named = meantFor?.Trim();
        string? theirs = suggested?.Trim();
        // The comparison ignores case under the current culture. For example, " Ann " and "ann"
        // give null; "Ann" and "Bo" give "You meant this for Ann. They call themselves Bo." A
        // missing or blank name on either side also gives null, since there is nothing to set
        // against.
        return string.IsNullOrEmpty(named) || string.IsNullOrEmpty(theirs) || string.Equals(named, theirs, StringComparison.CurrentCultureIgnoreCase)
            ? null
            : $"You meant this for {named}. They call themselves {theirs}.";
    }

    /// <summary>The body of the dialog carrying an invitation, naming whom it is for when that is known.</summary>
    public static string InvitationReady(string? meantFor)
    {
        string? named = meantFor?.Trim();
        // A name that is only spaces trims to length zero and gets the wording without a name, the
        // same as null.
        return named is null || named.Length == 0
            ? "Send it the way you would send a house key: whoever uses it becomes your contact."
            : $"Your invitation for {named} is ready. Send it the way you would send a house key: whoever uses it becomes your contact.";
    }

    /// <summary>
    /// The two roles a contact can be shared with, and what each of them allows.
    /// </summary>
    public static readonly (string Role, string Says)[] Roles = [("reader", "They can see it"), ("writer", "They can see and change it")];
}
