/*
 * Turns the replies about this user's own guardians and about the people this device guards into
 * the sentences, button labels and per-item records the screens show. GuardiansReply feeds the
 * own-guardian methods, from Line and Ready through Changes, Mine and the choosing helpers.
 * GuardingReply feeds Asked, Accepted, Guarding and NextWait, and Guarding builds each entry
 * through the private Recovery and Change. Remaining waits are milliseconds measured against a
 * caller's clock or the reply's NowMs, and WaitMs and Wait turn them into rounded-up text. Empty
 * names are dropped through Named, and the class holds no state beyond its constants and Days.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Cardinal.Core.Typed.Records;

namespace Cardinal.Core;

public static class Guardians
{
    public const string None =
        "If you lose every device and your 24 words, people you trust can give you back who you are. Ask a few of " +
        "them, and once they accept, choose them as your guardians.";
    public const string Frozen =
        "Your identity is frozen: it was told two things that cannot both be true, so nothing can change it now. " +
        "Start again with a new identity, and have each of your contacts recognize it in person.";
    public const string YouObjected = "You said it is not you, so your guardians wait twice as long.";
    public const string Objecting = "Your guardians now wait twice as long. Tell them it is not you.";
    public const string AskWhy =
        "Someone you trust, who would know it is really you. They are asked on their own device; once they accept, " +
        "you can choose them. Nobody is told who your other guardians are.";
    public const string AddSomeoneFirst = "Guardians are people you trust. Invite someone first.";
    public const string WhomSays =
        "This is the new device of someone you guard, here with you. Choose who they are. Their device then " +
        "shows five words for them to read to you.";
    public const string RecoveryOf = "That is the new device of someone you guard. Their recovery is under People you guard, on Your devices.";

    /// <summary>
    /// Rounds up into the largest fitting unit, and the exact-day arm comes before the hour arm.
    /// For example, 0 or a negative value gives "1 second", 61 gives "2 minutes", 3600 gives "1
    /// hour", 86400 gives "1 day" rather than "24 hours", 90000 gives "25 hours", and 200000 gives
    /// "3 days".
    /// </summary>
    public static string Wait(long secs)
        => secs switch
        {
            < 60 => Pluralise(Math.Max(1, secs), "second"),
            < 3600 => Pluralise((secs + 59) / 60, "minute"),
            _ when secs % 86400 == 0 => Pluralise(secs / 86400, "day"),
            < 172800 => Pluralise((secs + 3599) / 3600, "hour"),
            _ => Pluralise((secs + 86399) / 86400, "day"),
        };

    /// <summary>
    /// Rounds milliseconds up to whole seconds before formatting: 1 ms becomes "1 second", and 1500
    /// ms becomes 2 seconds.
    /// </summary>
    internal static string WaitMs(long ms) => Wait((ms + 999) / 1000);

    /// <summary>
    /// Joins names with commas and a final "and" without a serial comma: ["A","B","C"] gives "A, B
    /// and C", and two names give "A and B".
    /// </summary>
    public static string AndList(IReadOnlyList<string> names) => names switch
    {
        [] => "",
        [var one] => one,
        _ => string.Join(", ", names.Take(names.Count - 1)) + " and " + names[^1],
    };

    // A named side arriving with an empty name contains nothing to say, so it counts as absent rather than
    // as a person no one recognizes.
    private static List<string> Named(IReadOnlyList<string>? names)
        => names?.Where(s => s.Length > 0).ToList() ?? [];

    // Whether any are chosen, from the count and not the list: guardians chosen by this device before it learned
    // their names arrive with the count, and a zero count is the only thing that means there are none.
    public static bool Chosen(GuardiansReply? mine) => (mine?.Guardians ?? 0) > 0;

    public static string ChooseButton(GuardiansReply? mine) => Chosen(mine) ? "Change guardians…" : "Choose guardians…";

    /// <summary>
    /// A zero or missing count returns None before anything else, which is why mine can be
    /// dereferenced afterwards. If the threshold reaches the count, every guardian is needed; a
    /// single guardian drops the ", all of them," aside. With three unnamed guardians and threshold
    /// 2, the text reads "3 guardians: any 2 of them…".
    /// </summary>
    public static string Line(GuardiansReply? mine)
    {
        var count = mine?.Guardians ?? 0;
        if (count == 0) return None;
        var names = Named(mine!.Names);
        var who = names.Count == 0 ? $"{count} guardians" : AndList(names);
        var when = mine.DelayText;
        var threshold = mine.Threshold;
        return threshold >= count
            ? $"{who}{(count == 1 ? "" : ", all of them,")} can give you back who you are, after {when}."
            : $"{who}: any {threshold} of them can give you back who you are, after {when}.";
    }

    /// <summary>
    /// Accepted names come before asked ones, and an empty string results when neither list has a
    /// non-empty name.
    /// </summary>
    public static string Ready(GuardiansReply? mine)
    {
        var asked = Named(mine?.Asked);
        var ready = Named(mine?.Ready);
        var sections = new List<string>();
        if (ready.Count > 0) sections.Add($"Accepted, and can be chosen: {AndList(ready)}.");
        if (asked.Count > 0) sections.Add($"Asked, with no answer yet: {AndList(asked)}.");
        return string.Join(" ", sections);
    }

    /// <summary>
    /// A change whose WaitsUntilMs is missing or not after nowMs reads as confirmable now. A
    /// missing Needed shows as 0. An objected change carries YouObjected, and its last argument is
    /// true only while the user has not objected.
    /// </summary>
    public static List<OwnChange> Changes(GuardiansReply? mine, long nowMs)
        => (mine?.Changes ?? []).Select(c =>
        {
            var wait = c.WaitsUntilMs is { } at && at > nowMs ? $"They can confirm it in about {WaitMs(at - nowMs)}." : "They can confirm it now.";
            var effect =
                $"A change of your guardians to {AndList(Named(c.Names))}, any {c.Threshold} of them, " +
                $"waits for your guardians: {c.Confirmed} of the {c.Needed.GetValueOrDefault()} needed confirmed. {wait} Until then your guardians stay as they are.";
            return new OwnChange(c.Fingerprint, effect, c.Objected ? YouObjected : null, !c.Objected);
        }).ToList();

    /// <summary>
    /// A recovery already in effect gets only a completion line, with no note and both flags false.
    /// Any other recovery shows the agreed and confirmed counts and its objection state.
    /// </summary>
    public static List<MyRecovery> Mine(GuardiansReply? mine)
    {
        var result = new List<MyRecovery>();
        foreach (var r in mine?.Recoveries ?? Array.Empty<Typed.Records.Recovery>())
        {
            var print = r.Fingerprint;
            if (r.InEffect)
            {
                result.Add(new MyRecovery(print,
                    $"Your guardians gave you back who you are, on the new device that showed “{print}”.",
                    false, null, false));
                continue;
            }
            var note =
                $"Someone asked your guardians to recover who you are, on a new device that shows “{print}”: " +
                $"{r.Endorsed} of them agreed, {r.Confirmed} confirmed. If it is not you, " +
                "say so here, and tell your guardians.";
            result.Add(new MyRecovery(print, note, true, r.Objected ? YouObjected : null, !r.Objected));
        }
        return result;
    }

    /// <summary>
    /// A missing reply counts as not frozen.
    /// </summary>
    public static bool IsFrozen(GuardiansReply? mine) => mine is { Frozen: true };

    public static List<GuardRequest> Asked(GuardingReply? theirs)
        => Named(theirs?.Asked).Select(name => new GuardRequest(name, $"{name} asked you to be their guardian. If they lose every device and their words, you and their other guardians can give them back who they are.")).ToList();

    /// <summary>
    /// Names from both lists are merged, and Distinct keeps the first occurrence in order. Any name
    /// found in NamedInChange gets the change sentence, even when it does not also appear in
    /// Accepted.
    /// </summary>
    public static List<string> Accepted(GuardingReply? theirs)
    {
        var named = Named(theirs?.NamedInChange);
        return Named(theirs?.Accepted).Concat(named).Distinct()
            .Select(name => named.Contains(name)
                ? $"You accepted guarding {name}, and they named you in a change of their guardians, which waits for their guardians now to confirm it."
                : $"You accepted guarding {name}. They have not chosen you yet.")
            .ToList();
    }

    public static List<string> NoLongerNeeded(GuardingReply? theirs)
        => (theirs?.NoLongerNeeded ?? Array.Empty<Typed.Records.NoLongerNeeded>()).Select(n => n.Text).ToList();

    /// <summary>
    /// Every guarded entry uses the same reply clock, with 0 when NowMs is absent, so all waits are
    /// measured from one instant.
    /// </summary>
    public static List<Guarded> Guarding(GuardingReply? theirs)
    {
        var now = theirs?.NowMs ?? 0;
        var result = new List<Guarded>();
        foreach (var g in theirs?.Guarding ?? Array.Empty<Typed.Records.Guarded>())
        {
            // An empty name still yields an entry, shown as "?", instead of being dropped as Named
            // would do.
            var name = g.Name.Length == 0 ? "?" : g.Name;
            var condition = $"{name}: one of {g.Guardians} guardians, any {g.Threshold} of them after {g.DelayText}.";
            string? copy = g.AccountCopy ? $"You hold a sealed copy of {name}'s account, which you cannot read, to give back if they recover." : null;
            var recs = g.Recoveries.Select(r => Recovery(name, g.Threshold, r, now)).ToList();
            var never = Named(g.Never).Select(fp => $"You said never to confirm the recovery “{fp}”.").ToList();
            // A change already in effect is not listed again.
            var changes = g.Changes.Where(c => c.InEffect != true).Select(c => Change(name, c, now)).ToList();
            result.Add(new Guarded(name, condition, copy, recs, g.Warning, never, changes));
        }
        return result;
    }

    /// <summary>
    /// The order of the checks decides the text. An attempt to keep old devices overrides
    /// everything and offers no action. Next comes the case where this device has already
    /// confirmed. Then an endorsed, pending recovery either waits for ConfirmFromMs or, once that
    /// time is missing or past, offers Confirm. A recovery endorsed but not pending only shows
    /// counts, and one not endorsed offers Endorse. Nullable flags are compared with true, so null
    /// counts as false.
    /// </summary>
    private static GuardedRecovery Recovery(string name, long threshold, Typed.Records.Recovery r, long now)
    {
        var print = r.Fingerprint;
        if (r.InEffect)
            return new GuardedRecovery(name, print, "",
                $"{name} is back, on their new device.", null, null, r.Caution, false);
        var endorsed = r.Endorsed;
        var at = r.ConfirmFromMs;
        string text;
        Heed? act = null;
        if (r.KeepsKeys == true)
            text = $"Someone asked to recover {name} keeping some of their old devices. Guardians never agree to that: someone else may be trying to take their identity.";
        else if (r.ConfirmedByMe == true)
            text = $"{name} is recovering on a new device. You confirmed; {r.Confirmed} of the {threshold} needed have.";
        else if (r.EndorsedByMe == true && r.Pending == true && at is { } tc && tc > now)
            text = $"{name} is recovering on a new device, and enough of their guardians agreed. You can confirm in {WaitMs(tc - now)}, after checking with {name} again.";
        else if (r.EndorsedByMe == true && r.Pending == true)
            {
                text = name + " is recovering on a new device, and the wait is over. Confirm it only if it is still them: check with them again.";
                act = Heed.Confirm;
            }
        else if (r.EndorsedByMe == true)
            text = $"{name} is recovering on a new device. You agreed; {endorsed} of the {threshold} needed have.";
        else
            {
                text = $"{name} is recovering on a new device: {endorsed} of the {threshold} needed agreed. Agree only once {name} has read you, themselves, the five words their new device shows.";
                act = Heed.Endorse;
            }
        var dissent = r.Objected ? "One of " + name + "'s own devices said it is not them, so the wait is twice as long." : null;
        return new GuardedRecovery(name, print, $"The new device shows “{print}”.", text, dissent, act, r.Caution, true);
    }

    /// <summary>
    /// Checks this device's own confirmation first, then a future ConfirmFromMs. A missing or past
    /// time makes checkWords true, so the words are asked before confirming.
    /// </summary>
    private static GuardedChange Change(string name, Typed.Records.GuardianChange c, long now)
    {
        var what = $"{name} asked to change their guardians: {c.Guardians} guardians, any {c.Threshold} " +
                   $"of them after {c.DelayText}.";
        string state;
        var checkWords = false;
        if (c.ConfirmedByMe == true)
            state = $"You confirmed; {c.Confirmed} have.";
        else if (c.ConfirmFromMs is { } at && at > now)
            state = $"You can confirm it in {WaitMs(at - now)}, after checking with {name} that they asked.";
        else
            {
                state = "Confirm it once " + name + " tells you they asked for it.";
                checkWords = true;
            }
        var dissent = c.Objected ? "One of " + name + "'s own devices objected, so the wait is twice as long." : null;
        return new GuardedChange(name, c.Fingerprint, what + " " + state, dissent, checkWords, c.Caution);
    }

    /// <summary>
    /// Gives the smallest number of milliseconds until any recovery or change of any guarded person
    /// becomes confirmable. A null time compares as false against now and drops out. Times of
    /// now+5000 and now+2000 give 2000, and no future time gives null.
    /// </summary>
    public static long? NextWait(GuardingReply? theirs)
    {
        var now = theirs?.NowMs ?? 0;
        var times = (theirs?.Guarding ?? Array.Empty<Typed.Records.Guarded>())
            .SelectMany(g => g.Recoveries.Select(r => r.ConfirmFromMs)
                .Concat(g.Changes.Select(c => c.ConfirmFromMs)))
            .Where(t => t > now)
            .Select(t => t!.Value - now)
            .ToList();
        return times.Count == 0 ? null : times.Min();
    }

    /// <summary>
    /// A missing reply or one that is not pending reads as already chosen.
    /// </summary>
    public static string SetSaid(GuardiansSetReply? reply)
        => reply is { Pending: true }
            ? "Your guardians are asked to confirm the change."
            : "Your guardians are chosen.";

    public sealed record Choosing(string Heading, string Why, bool AsksWords, string Button);

    /// <summary>
    /// Chosen being true implies a reply exists, which is why DelayText can be read through mine!.
    /// Only the first choice asks for words.
    /// </summary>
    public static Choosing ChoosingAs(GuardiansReply? mine)
        => Chosen(mine)
            ? new("Change guardians", "Choose who your guardians should be, from those who accepted. Your guardians now confirm the change, after " + mine!.DelayText + "; until then they stay your guardians. Someone you name again accepts again first.", false, "Ask them to confirm")
            : new("Choose guardians", "People you trust who accepted being your guardian. Nobody is told who the others are. More than half of them must agree before anyone can take your place, and only after a wait you choose.", true, "Choose them");

    /// <summary>
    /// The status lists are checked in priority order: accepted, asked, current guardian, then not
    /// asked. A name in several lists gets the first matching label.
    /// </summary>
    public static string ChooseNote(string name, GuardiansReply? mine)
        => Named(mine?.Ready).Contains(name) ? "accepted"
            : Named(mine?.Asked).Contains(name) ? "asked, no answer yet"
            : Named(mine?.Names).Contains(name) ? "your guardian now: kept, they accept again"
            : "not asked yet";

    public static string AskState(string name, GuardiansReply? mine)
        => Named(mine?.Ready).Contains(name) ? "Accepted"
            : Named(mine?.Asked).Contains(name) ? "Asked"
            : "Ask";

    /// <summary>
    /// Any non-letter, including digits and punctuation, splits words: "apple-tree 42 sun" counts
    /// as 3.
    /// </summary>
    public static int TypedWords(string text)
        => new string(text.Select(c => char.IsLetter(c) ? c : ' ').ToArray())
            .Split(' ', StringSplitOptions.RemoveEmptyEntries).Length;

    /// <summary>
    /// Nothing proceeds until understood is set. An action that asks for words also needs exactly
    /// five typed words, no more and no fewer.
    /// </summary>
    public static bool CanGo(Heed act, bool understood, string typed)
        => understood && (!HeedWords.AsksWords(act) || TypedWords(typed) == 5);

    /// <summary>
    /// Day counts in ascending order.
    /// </summary>
    public static readonly int[] Days = [1, 3, 7, 30];

    /// <summary>
    /// Gives a strict majority, capped at the number chosen and never below 1. For example, 0 or 1
    /// gives 1, 2 gives 2, 3 gives 2, 4 gives 3, and 5 gives 3.
    /// </summary>
    public static int Least(int chosen) => Math.Min(chosen / 2 + 1, Math.Max(chosen, 1));

    public static string InvitationSays(string name)
        => "Send " + name + " this invitation, or show it to them. On their new device they choose “I lost my " +
           "devices, and my guardians can help” and paste it. Their device then shows five words, which they read to " +
           "you themselves before you agree.";

    public static string NeverAsks(string name) => "Never confirm this recovery of " + name + "?";

    public static string NeverSays(string name, string print)
        => $"Do this when {name} tells you this one is not theirs, or that they lost that new device and started over. " +
        $"All your devices keep to it, and it cannot be undone. Its five words: “{print}”.";

    public static string RecoveryFor(string name)
        => "That is " + name + "'s new device. Their recovery is under People you guard, on Your devices.";

    /// <summary>
    /// A missing contact passes null, so the result is empty.
    /// </summary>
    public static string RecoveredOf(string name, Contact? contact)
        => Recovered(name, contact?.Recovered, contact?.RecoveredSeen,
            contact?.RecoveredNewGuardians == true, contact?.RecoveredDelay);

    /// <summary>
    /// With no recovery text the result is empty. With no seen time and guardians that are not new,
    /// the stored text follows the name unchanged. The last branch runs only when isNew is false,
    /// and the earlier return guarantees seen is then set. The wait is in seconds and goes through
    /// Wait.
    /// </summary>
    internal static string Recovered(string name, string? recovered, long? seen, bool isNew, long? wait)
    {
        if (!(recovered is { } previous)) return "";
        if (seen is null && !isNew) return name + " " + previous;
        var after = wait is { } w ? ", after " + Wait(w) : "";
        return isNew
            ? $"{name} was recovered by guardians{after}. These guardians were new to this device when the recovery " +
              $"came. Check with {name} another way."
            : $"{name} was recovered by guardians they had chosen by {Words.Moment(seen!.Value):d MMMM yyyy}{after}. " +
              "If in doubt, check with them in person.";
    }

    /// <summary>
    /// Only exactly 1 is singular, so 0 gives "0 days".
    /// </summary>
    private static string Pluralise(long n, string word) => $"{n} {word}{(n == 1 ? "" : "s")}";
}
