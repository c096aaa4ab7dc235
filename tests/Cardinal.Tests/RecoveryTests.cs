using Cardinal.Core;

namespace Cardinal.Tests;

public class RecoveryTests
{
    [Fact]
    public async Task A_new_computer_recovers_with_two_guardians_and_the_changes_kept_are_looked_over()
    {
        await using var stand = new Stand("ann", "bo", "cy", "new");
        var ann = await stand.Person("ann", "Ann");
        var (bo, cy) = (await stand.Person("bo", "Bo"), await stand.Person("cy", "Cy"));
        await GuardianTests.ChosenAsync(ann, 2, bo, cy);
        // Before she lost her computer, Ann made Bo a reader in Team.
        await ann.NewGroupAsync("Team", [ann.People.Single(p => p.Name == "Bo").Id]);
        await bo.RefreshAsync();
        await bo.AnswerAsync(bo.Waiting.Single(), bo.Waiting.Single().Answers[0]);
        await ann.RefreshAsync();
        await ann.ChangeRoleAsync(ann.Members.Single(m => m.Name == "Bo"), "reader");
        // Her computer, which she will say she lost within the last hour, has put two files in since, and deleted one.
        await ann.AddFilesAsync([FileTests.OnDisk(stand, "plan.txt", "Monday"), FileTests.OnDisk(stand, "map.png", "")]);
        await FileTests.BrowseAsync(ann);
        await ann.AddFilesAsync([FileTests.OnDisk(stand, "old.txt", "")]);
        await ann.DeleteAsync(ann.Files.Single(f => f.Name == "old.txt"));

        var mine = await GuardianTests.LostAsync(stand, "new");
        bo.Show(Page.Devices);
        await bo.RefreshAsync();
        Assert.True(await mine.StartRecoveryAsync((await bo.RecoveryInvitationAsync(bo.Guarding.Single()))!));
        Assert.Equal((SetupStep.Reading, "1 guardian is in touch."), (mine.Step, mine.RecoverySteps[0].Words));
        // Each step ticks as it happens: Bo's device proposes the recovery as it shows it to him.
        string Ticks() => string.Concat(mine.RecoverySteps.Select(s => s.Mark));
        List<string> ticked = [Ticks()];
        await bo.RefreshAsync();
        await mine.PollRecoveryAsync();
        ticked.Add(Ticks());
        // Cy, here with her, takes up the invitation the new computer makes.
        await cy.UseInvitationAsync((await mine.InviteGuardianHereAsync(false))!);
        Assert.Equal(Guardians.RecoveryOf, cy.Note);
        foreach (var act in new[] { Heed.Endorse, Heed.Confirm })
        {
            foreach (var guardian in new[] { bo, cy })
                Assert.Null(await guardian.HeedAsync(act, "Ann", true, mine.Fingerprint));
            await mine.PollRecoveryAsync();
            ticked.Add(Ticks());
        }
        Assert.Equal(["✓○○○○○", "✓✓○○○○", "✓✓✓○○○", "✓✓✓✓✓✓"], ticked);

        // She is asked when she lost her computer, and what it wrote since is set aside.
        Assert.True(mine.Finishing && mine.RecoveryHeld && mine.AsksWhenLost);
        await mine.FinishRecoveryAsync(Array.IndexOf(Recovery.LostWhen, "Within the last hour"), false);
        Assert.Equal((SetupStep.Back, 12), (mine.Step, mine.NewWords.Count));
        Assert.Equal(["ann"], mine.PairList.Select(p => p.Name));
        Assert.Equal(["2 things written with ann are set aside, not kept, since they may not be yours."], mine.SetAside);
        // The identity is here now, but the new words and the devices to pair again wait for her.
        await mine.RefreshAsync();
        Assert.Equal((Page.Setup, SetupStep.Back), (mine.Page, mine.Step));
        await mine.NewWordsWrittenAsync();
        await mine.RefreshAsync();
        Assert.Equal((Page.Setup, SetupStep.PairAgain), (mine.Page, mine.Step));
        await mine.PairedAgainAsync();
        Assert.Equal((Page.Nobody, ann.Identity), (mine.Page, mine.Identity));
        Assert.Equal(["Bo", "Cy", "Team"], mine.Talks.Select(t => t.Name).Order());
        // What the lost computer wrote and deleted is still listed as hers.
        Assert.Equal([1L], (await mine.VersionsAsync("plan.txt")).Versions.Select(v => v.Version));
        Assert.Equal([("old.txt", true)], (await mine.DeletedAsync("")).Files.Select(f => (f.Name, f.Mine)));

        var kept = mine.KeptChanges.Single();
        Assert.StartsWith("Another of your old devices moved Team on: Bo is now a reader", kept.What);
        await mine.UndoKeptAsync(kept);
        Assert.Equal("Undone: Team moved on again.", mine.KeptChanges.Single().UndoneLine);
        await mine.DismissKeptAsync();
        Assert.Empty(mine.KeptChanges);
        // Bo may write in Team again, and the old computer holds no identity now.
        bo.Show(Page.Chat, bo.Groups.Single());
        await bo.RefreshAsync();
        Assert.True(bo.CanWrite);
        await ann.RefreshAsync();
        Assert.Equal(Page.Setup, ann.Page);
    }

    [Fact]
    public async Task A_blank_or_mistyped_recovery_invitation_is_said_and_the_step_stays()
    {
        await using var stand = new Stand("new");
        var mine = await GuardianTests.LostAsync(stand, "new");

        Assert.False(await mine.StartRecoveryAsync("  "));
        Assert.Equal("", mine.RecoverSaid);
        Assert.False(await mine.StartRecoveryAsync("card-0123456789abcdef"));
        Assert.Equal((SetupStep.Recover, "No recovery invitation has that code. Check that all of it was copied."), (mine.Step, mine.RecoverSaid));
    }
}
