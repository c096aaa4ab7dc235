/*
 * Checks guardians: asking contacts, their accepting, choosing them with a threshold and a wait in
 * days, objecting to a change, and recovery of an identity on new devices. AcceptAsync has a
 * guardian accept the one request on Your devices. ChosenAsync runs the whole choosing with no
 * wait. LostAsync gives an unset computer whose person has lost their devices. Many calls return
 * null on success and a reason as text when refused, and the checks then read Note and the
 * Guarding entries.
 */
using Cardinal.Core;

namespace Cardinal.Tests;

public class GuardianTests
{
    /// <summary>The person asked on this device accepts, from Your devices.</summary>
    internal static async Task AcceptAsync(AppModel m)
    {
        m.Show(Page.Devices);
        await m.RefreshAsync();
        // This fails unless exactly one request is waiting on that device.
        await m.AcceptGuardingAsync(m.GuardRequests.Single());
    }

    /// <summary>Ann meets them, asks each, and once they accept chooses them all, with no wait.</summary>
    internal static async Task ChosenAsync(AppModel ann, int threshold, params AppModel[] guardians)
    {
        // Ann must have met each person before they can be asked.
        foreach (var g in guardians) await Stand.Meet(ann, g);
        var names = await ann.TrustedAsync();
        // Every trusted name is asked, and all of them are chosen with the given threshold.
        foreach (var name in names) await ann.AskGuardianAsync(name);
        foreach (var g in guardians) await AcceptAsync(g);
        // A wait of 0 days lets the choice take effect with no delay.
        await ann.ChooseGuardiansAsync(names, threshold, 0, "");
    }

    /// <summary>A computer with no identity, where its person says they lost their devices.</summary>
    internal static async Task<AppModel> LostAsync(Stand stand, string device)
    {
        var m = stand.Model(device);
        // The refresh comes before LostAsync, on a computer that has no identity yet.
        await m.RefreshAsync();
        await m.LostAsync();
        return m;
    }

    [Fact]
    public async Task Guardians_are_asked_from_contacts_chosen_once_they_accept_and_a_change_is_objected_to()
    {
        await using var stand = new Stand("ann", "bo", "cy");
        var ann = await stand.Person("ann", "Ann");
        var (bo, cy) = (await stand.Person("bo", "Bo"), await stand.Person("cy", "Cy"));
        await Stand.Meet(ann, bo);
        await Stand.Meet(ann, cy);
        ann.Show(Page.Settings);
        await ann.RefreshAsync();
        Assert.Equal((Guardians.None, "Choose guardians…"), (ann.GuardiansLine, ann.ChooseButton));
        Assert.Equal(["Bo", "Cy"], await ann.TrustedAsync());

        // Null means the request was sent. A text result is the reason it was not.
        Assert.Null(await ann.AskGuardianAsync("Bo"));
        await ann.RefreshAsync();
        Assert.Equal("Asked, with no answer yet: Bo.", ann.ReadyLine);
        await AcceptAsync(bo);
        Assert.Equal("You accepted. Ann can now choose you as a guardian.", bo.Note);
        Assert.Equal(["You accepted guarding Ann. They have not chosen you yet."], bo.AcceptedGuarding);

        await ann.RefreshAsync();
        Assert.Equal("Accepted, and can be chosen: Bo.", ann.ReadyLine);
        // Only one guardian has accepted, so a threshold of 2 is refused. It must lie from 1 to
        // the number chosen.
        Assert.Equal("Choose how many of them must agree: from 1 to 1.", await ann.ChooseGuardiansAsync(["Bo"], 2, 7, ""));
        Assert.Null(await ann.ChooseGuardiansAsync(["Bo"], 1, 7, ""));
        Assert.Equal(("Your guardians are chosen.", "Bo can give you back who you are, after 7 days."), (ann.Note, ann.GuardiansLine));
        await bo.RefreshAsync();
        // Bo sees Ann's terms: one guardian, threshold 1, a wait of 7 days.
        Assert.Equal("Ann: one of 1 guardians, any 1 of them after 7 days.", bo.Guarding.Single().Line);

        // A change of guardians waits for Bo; Ann says it is not her, so he waits twice as long.
        await ann.AskGuardianAsync("Cy");
        await AcceptAsync(cy);
        await ann.ChooseGuardiansAsync(["Bo", "Cy"], 2, 7, "");
        Assert.Equal("Your guardians are asked to confirm the change.", ann.Note);
        // Ann objects, from her own device, to the change she herself made, keyed by the change's
        // fingerprint.
        await ann.ObjectAsync(ann.OwnChanges.Single().Fingerprint);
        Assert.Equal(Guardians.Objecting, ann.Note);
        Assert.Equal((Guardians.YouObjected, false), (ann.OwnChanges.Single().Objected, ann.OwnChanges.Single().CanObject));
        await bo.RefreshAsync();
        var change = bo.Guarding.Single().Changes.Single();
        // The 7-day wait is doubled to 14 because of the objection.
        Assert.Contains("You can confirm it in 14 days", change.Line);
        Assert.Equal("One of Ann's own devices objected, so the wait is twice as long.", change.Objected);
    }

    [Fact]
    public async Task A_guardian_confirms_a_change_says_whose_recovery_a_code_is_never_confirms_one_and_heeds_the_other()
    {
        await using var stand = new Stand("ann", "bo", "cy", "new", "other");
        var ann = await stand.Person("ann", "Ann");
        var (bo, cy) = (await stand.Person("bo", "Bo"), await stand.Person("cy", "Cy"));
        // Bo is Ann's sole guardian with threshold 1 and no wait, so one confirmation from him is
        // enough.
        await ChosenAsync(ann, 1, bo);

        // Ann adds Cy, and Bo, her guardian, confirms the change.
        await Stand.Meet(ann, cy);
        await ann.AskGuardianAsync("Cy");
        await AcceptAsync(cy);
        await ann.ChooseGuardiansAsync(["Bo", "Cy"], 1, 0, "");
        await bo.RefreshAsync();
        // Bo confirms the change itself. Its fingerprint is taken from his Guarding entry.
        Assert.Null(await bo.HeedAsync(Heed.Change, "Ann", true, "", bo.Guarding.Single().Changes.Single().Fingerprint));
        Assert.Equal("You confirmed Ann's change of guardians.", bo.Note);
        ann.Show(Page.Settings);
        await ann.RefreshAsync();
        Assert.StartsWith("Bo and Cy: any 1 of them can give you back who you are", ann.GuardiansLine);

        // Bo's invitation starts Ann's recovery on her new computer; another computer asks Bo beside it.
        var mine = await LostAsync(stand, "new");
        // Bo's invitation is passed to the new computer, which starts Ann's recovery with it.
        await mine.StartRecoveryAsync((await bo.RecoveryInvitationAsync(bo.Guarding.Single()))!);
        var other = await LostAsync(stand, "other");
        string? whom = null;
        // AskingWhom gives the code of the device that asks Bo, and AcceptForAsync uses it.
        bo.AskingWhom += code => whom = code;
        // The other computer invites Bo beside it, and Bo is asked whose recovery it is.
        await bo.UseInvitationAsync((await other.InviteGuardianHereAsync(true))!);
        Assert.Equal(["Ann"], await bo.GuardedNamesAsync());
        Assert.Null(await bo.AcceptForAsync(whom!, "Ann"));
        Assert.Equal("That is Ann's new device. Their recovery is under People you guard, on Your devices.", bo.Note);
        // With both computers recovering Ann, Bo is cautioned that there are two.
        Assert.StartsWith("2 new devices are recovering Ann.", await bo.CautionAsync("Ann"));

        // He never confirms the other one; he agrees to Ann's own, and confirms it.
        Assert.Null(await bo.NeverAsync("Ann", other.Fingerprint));
        Assert.Equal([$"You said never to confirm the recovery “{other.Fingerprint}”."], bo.Guarding.Single().Never);
        var recovery = bo.Guarding.Single().Recoveries.Single();
        Assert.Equal((Heed.Endorse, $"The new device shows “{mine.Fingerprint}”."), (recovery.Action, recovery.Shows));
        // Endorsing first moves the recovery's action on to Confirm. Confirming then finishes it.
        await bo.HeedAsync(Heed.Endorse, "Ann", true, mine.Fingerprint);
        Assert.Equal("You agreed to Ann's recovery.", bo.Note);
        Assert.Equal(Heed.Confirm, bo.Guarding.Single().Recoveries.Single().Action);
        await bo.HeedAsync(Heed.Confirm, "Ann", true, mine.Fingerprint);
        Assert.Equal(("You confirmed Ann's recovery.", "Ann is back, on their new device."), (bo.Note, bo.Guarding.Single().Recoveries.Single().State));
    }
}
