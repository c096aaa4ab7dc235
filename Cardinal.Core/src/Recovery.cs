using static Cardinal.Core.Typed.Records;

namespace Cardinal.Core;

/// <summary>
/// What Mail shows while a recovery is in hand: the words, and the state read from a <see cref="RecoverReply"/>.
/// </summary>
public static class Recovery
{
    public const string Lost = "I lost my devices, and my guardians can help";

    /// <summary>What the offer asks for: the invitation a guardian made.</summary>
    public const string AskingHow = "Ask one of your guardians for a recovery invitation. They make it in Cardinal, under People you guard, and send it to you or show it to you. Paste or type it here.";

    /// <summary>Making the invitation in person.</summary>
    public const string Here = "A guardian is here with me…";
    /// <summary>The tip for <see cref="Here"/>, naming where it is made.</summary>
    public const string HereTip = "Invite a guardian beside you from this device";
    /// <summary>How to say them to each other, once there is one to show.</summary>
    public const string ReadHow = "Out loud, face to face or by voice, so they know it is you. Each of them types these five words before agreeing, and again before confirming, after the wait you chose.";
    public const string LostHow = "What they wrote before then is kept. Anything written with them after that is set aside, since someone else may have them now.";
    /// <summary>Said when a recovery is in hand, before this device gives words to one.</summary>
    public const string AnotherHow = "Paste another guardian's recovery invitation, or, if they are here with you, make one for them to take up in Cardinal.";
    /// <summary>Making an invitation here, for a guardian who has come with the device.</summary>
    public const string InviteHere = "Invite a guardian who is here…";
    /// <summary>Said once the screen is showing.</summary>
    public const string HereSays = "They take it up in Cardinal, under New chat, Use an invitation, or by scanning it, and choose whom it is for. Only someone who guards you can use it; anyone else's device tells them so, and sends nothing back.";
    /// <summary>Said once it is known the account is back, so that the old 24 words are not assumed to still hold anything.</summary>
    public const string BackSays = "Your old 24 words no longer work. These are the only way back in if you lose all your devices again. They will not be shown again.";
    /// <summary>Why the devices are paired again rather than recovered. Said once the devices are asked for.</summary>
    public const string PairHow = "The recovery kept none of your old devices, always-on ones included, since nobody could tell which of them someone else might hold. Pair each one you still have again, as a new device, from Your devices. Forget any that was lost.";

    public const string Reaching = "Reaching your guardian's device…";
    public const string AnotherHasIt = "That guardian has your recovery too.";
    public const string NoAccountYet = "It comes back once a guardian who holds it and this device are in touch, so waiting a little may be enough. Going on without it starts you with an empty account, for good: no contacts, conversations or settings come back.";
    /// <summary>Said once changes confirmed with the old 24 words are listed: only the person can tell which of them were theirs.</summary>
    public const string KeptHeading = "These changes were confirmed by your old devices before you lost them. Undo any you don't recognise.";

    /// <summary>When the devices were lost, in milliseconds since the epoch, for the choice made from <see cref="LostWhen"/>.
    /// null when it is unknown.</summary>
    public static long? LostAt(int choice, DateTimeOffset now)
        => (choice switch
        {
            1 => now.AddHours(-1),
            2 => Midnight(now),
            3 => Midnight(now.AddDays(-1)),
            4 => Midnight(now.AddDays(-7)),
            _ => (DateTimeOffset?)null,
        })?.ToUnixTimeSeconds() * 1000;

    /// <summary>
    /// Keeps the offset of d, so midnight is the caller's local one rather than UTC: 15:30 at
    /// +02:00 becomes 00:00 at +02:00 the same day. LostAt therefore gives whole seconds times
    /// 1000, and null for choice 0 or any number outside 1 to 4.
    /// </summary>
    static DateTimeOffset Midnight(DateTimeOffset d) => new(d.Year, d.Month, d.Day, 0, 0, 0, d.Offset);
    /// <summary>The choices <see cref="LostAt"/> is given, in the order they are offered. The first carries no time. Kept here
    /// rather than in each platform, since the order is what the number means and must not differ between them.</summary>
    public static readonly string[] LostWhen =
    [
        "I am not sure, or more than a week ago",
        "Within the last hour",
        "Earlier today",
        "Yesterday",
        "In the last week",
    ];

    /// <summary>The checklist, in the order of things: each step is true as much as it could be, yet a later one may not be yet.</summary>
    public static List<RecoveryStep> Steps(RecoverReply? v)
    {
        // A null reply leaves every count at zero and every flag false, so each step shows its
        // waiting wording.
        var inTouch = v?.Guardians ?? 0;
        var need = v?.Threshold ?? 0;
        var ask = v?.Asked == true;
        var inEffect = v?.InEffect == true;
        var kept = (v?.Held ?? 0) > 0;
        // With no threshold known, a count is shown bare. With one, 2 against 3 reads "2 of the 3
        // needed".
        string Of(long n) => need == 0 ? $"{n}" : $"{n} of the {need} needed";
        // The order is the order things happen in. Agreed is never ticked while the threshold is
        // 0, so an unknown threshold never counts as met. Confirmed and In effect both follow
        // InEffect alone.
        return
        [
            new(inTouch > 0, inTouch == 0
                ? "No guardian is in touch yet. Their device may be away; it can take a moment."
                : $"{inTouch} guardian{(inTouch == 1 ? " is" : "s are")} in touch."),
            new(ask, ask ? "Asked: a guardian's device proposed your recovery." : "Waiting for a guardian's device to propose your recovery."),
            new(need > 0 && (v?.Endorsed ?? 0) >= need, $"Agreed: {Of(v?.Endorsed ?? 0)}."),
            new(inEffect, $"Confirmed, after the wait: {Of(v?.Confirmed ?? 0)}."),
            new(inEffect, inEffect ? "In effect: you are you again, once you finish." : "In effect once enough of them confirm."),
            new(kept, kept ? "Your guardians gave back what they hold of yours, your account among it." : "Your account comes back once a guardian who holds it and this device are in touch."),
        ];
    }

    /// <summary>Whether finishing is offered: once enough of the guardians have confirmed.</summary>
    public static bool Finishing(RecoverReply? v) => v?.InEffect == true;

    /// <summary>Whether the reply lists any lost devices.</summary>
    public static bool AsksWhenLost(RecoverReply? v)
        => v?.LostDevices?.Count > 0;

    /// <summary>Whether something the guardians hold is offered. False before the account is read.</summary>
    public static bool Held(RecoverReply? v)
        => (v?.Held ?? 0) > 0;

    /// <summary>The five words, numbered, one to a row.</summary>
    public static List<string> NewWords(string words)
        => (words ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .Select((w, i) => $"{i + 1}. {w}").ToList();

    /// <summary>The devices to pair again, one per key, with a name where one is remembered.</summary>
    public static List<PairAgain> ToPairAgain(IReadOnlyList<Typed.Records.PairAgain> pair)
        => (pair ?? []).Select(p => new PairAgain(p.Name ?? "A device whose name is not remembered", new Id(p.Key).Hex)).ToList();

    /// <summary>One line for each lost device that has things set aside, saying how many.</summary>
    public static List<string> SetAside(IReadOnlyList<LostDevice> lost)
        => (lost ?? []).Where(l => (l.SetAside ?? 0) > 0).Select(l =>
        {
            // A device without a remembered name is named by its key instead.
            var name = l.Name ?? $"the device {new Id(l.Key)}";
            return $"{l.SetAside} things written with {name} are set aside, not kept, since they may not be yours.";
        }).ToList();

    /// <summary>The changes the old 24 words confirmed, for the screen that offers to undo them. A change without a group
    /// name is shown as a group.</summary>
    public static List<KeptChange> Kept(IReadOnlyList<Typed.Records.KeptChange> kept)
        => (kept ?? []).Where(k => k.To.Length > 0).Select(k => new KeptChange(
            string.IsNullOrEmpty(k.Name) ? "A group" : k.Name,
            new Id(k.To),
            k.Undo,
            k.CanUndo,
            k.Undone is { Length: > 0 } u ? new Id(u) : null,
            GroupChange.From(k))).ToList();
}
