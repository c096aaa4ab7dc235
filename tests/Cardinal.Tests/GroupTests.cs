/*
 * Checks groups: making one from contacts, joining, roles, removal, leaving and rejoining, handing
 * a group to an admin, and sharing an always-on device with it. MetAsync builds a stand where Ann
 * has met Bo, Cy and Dee, and TeamAsync adds a group Team whose named members each accept their
 * offer through JoinAsync. A group "moves on" when changed: members follow it to an open successor
 * and act on the notes shown there through GroupNoteAsync. Most checks read Note, Members, Waiting
 * and GroupNotes after a RefreshAsync.
 */
using Cardinal.Core;

namespace Cardinal.Tests;

public class GroupTests
{
    // Ann, with Bo, Cy and Dee among her contacts; a laptop and an always-on box wait to be joined.
    internal static async Task<(Stand, AppModel Ann, Dictionary<string, AppModel> Them)> MetAsync()
    {
        // Six device names are set up, but only the people are made here. The laptop and box join
        // Ann later through stand.Join.
        var stand = new Stand("ann", "bo", "cy", "dee", "laptop", "box*");
        var ann = await stand.Person("ann", "Ann");
        var them = new Dictionary<string, AppModel>();
        foreach (var name in new[] { "Bo", "Cy", "Dee" })
        {
            // The stand's device names are the lower-case forms of the shown names.
            them[name] = await stand.Person(name.ToLowerInvariant(), name);
            // Each contact meets Ann before the next is made, so all three are in ann.People on
            // return.
            await Stand.Meet(ann, them[name]);
        }
        return (stand, ann, them);
    }

    // Ann makes the group Team of the ones named.
    static async Task<(Stand, AppModel Ann, Dictionary<string, AppModel> Them)> TeamAsync(params string[] asked)
    {
        var (stand, ann, them) = await MetAsync();
        // The names asked are turned into contact ids. A name not among Ann's contacts is skipped.
        await ann.NewGroupAsync("Team", ann.People.Where(p => asked.Contains(p.Name)).Select(p => p.Id).ToList());
        // Each invited person accepts only after the group exists. The refresh after that lets Ann
        // see who joined.
        foreach (var name in asked) await JoinAsync(them[name]);
        await ann.RefreshAsync();
        return (stand, ann, them);
    }

    static async Task JoinAsync(AppModel m)
    {
        await m.RefreshAsync();
        // This fails if the person has no offer waiting, or more than one.
        var offer = m.Waiting.Single(w => w.IsOffer);
        // The first answer is the one that takes them into the group.
        await m.AnswerAsync(offer, offer.Answers[0]);
    }

    [Fact]
    public async Task A_group_made_from_contacts_is_joined_and_talked_in()
    {
        // TeamAsync with no names already gives Ann an empty Team. The next line makes a second
        // Team with Bo, and that is the one Bo is invited to.
        var (stand, ann, them) = await TeamAsync();
        await using var _ = stand;
        var bo = them["Bo"];
        await ann.NewGroupAsync("Team", [ann.People.Single(p => p.Name == "Bo").Id]);
        // Making a group opens its chat at once.
        Assert.Equal((Page.Chat, "Team"), (ann.Page, ann.Current!.Name));

        await bo.RefreshAsync();
        var offer = bo.Waiting.Single();
        Assert.Equal("Ann invites you to Team.", offer.Text);
        await bo.AnswerAsync(offer, offer.Answers[0]);
        Assert.Equal("Team", bo.Current!.Name);

        await ann.SendAsync("Welcome");
        await bo.RefreshAsync();
        Assert.Equal("Ann: Welcome", $"{bo.Messages.Single().Sender}: {bo.Messages.Single().Text}");
        Assert.Equal(["Ann", "Bo"], bo.Members.Select(m => m.Name).Order());
    }

    [Fact]
    public async Task Members_are_added_made_readers_or_admins_and_taken_out_and_the_group_moves_on()
    {
        var (stand, ann, them) = await TeamAsync("Bo", "Cy");
        await using var _ = stand;
        var (bo, cy, dee) = (them["Bo"], them["Cy"], them["Dee"]);
        // The laptop joins Ann's identity and is used at the end to confirm her moves.
        var laptop = await stand.Join(ann, "laptop");
        ann.Show(Page.Chat, ann.Groups.Single());
        await ann.RefreshAsync();
        // One follows the group where it carries on, to the note there that does this.
        async Task<GroupNote> FollowAsync(AppModel m, NoteAct act)
        {
            // After a move on, the old group closes and only the successor is open. The refresh
            // after Show loads its notes.
            await m.RefreshAsync();
            m.Show(Page.Chat, m.Groups.Single(g => g.Open));
            await m.RefreshAsync();
            return m.GroupNotes.Single(n => n.Act == act);
        }

        // Bo and Cy are already members, so Dee is the only contact who can be added.
        Assert.Equal(["Dee"], (await ann.AddableAsync()).Select(a => a.Name));
        await ann.AddPeopleAsync([ann.People.Single(p => p.Name == "Dee").Id]);
        await JoinAsync(dee);
        await ann.RefreshAsync();

        await ann.ChangeRoleAsync(ann.Members.Single(m => m.Name == "Bo"), "reader");
        Assert.Equal("Bo is now a reader in Team.", ann.Note);
        // Cy writes in Team as it moves on: it is held back where Team carries on, to send again.
        await cy.SendAsync("Hello");
        await ann.MakeAdminAsync(ann.Members.Single(m => m.Name == "Cy"));
        // Removing a member makes the group carry on without them, which the Note states.
        await ann.RemoveAsync(ann.Members.Single(m => m.Name == "Dee"));
        Assert.Equal("Dee is out of Team. It carries on without them.", ann.Note);
        await ann.RefreshAsync();
        Assert.Equal([("Ann", "owner"), ("Bo", "reader"), ("Cy", "admin")], ann.Members.Select(m => (m.Name, m.Role)).Order());

        var again = await FollowAsync(cy, NoteAct.PostAgain);
        Assert.Equal("1 thing you wrote was not carried into Team. Send it again, and everyone in it will see it.", again.Words);
        // Acting on the PostAgain note sends the held message, which Bo then sees in the new
        // group.
        await cy.GroupNoteAsync(again);

        // Bo follows the group where it moved on, sees why, and may only read now; Cy's message is there.
        var note = await FollowAsync(bo, NoteAct.Seen);
        Assert.False(bo.CanWrite);
        Assert.Equal("Cy: Hello", $"{bo.Messages.Single().Sender}: {bo.Messages.Single().Text}");
        Assert.Contains("Ann moved Team on", note.Words);
        await bo.GroupNoteAsync(note);
        // After Bo acts on it, no note with a button is left for him.
        Assert.DoesNotContain(bo.GroupNotes, n => n.HasButton);

        await dee.RefreshAsync();
        // Dee was removed, so the only group on her side is not open.
        Assert.False(dee.Groups.Single().Open);

        // Ann's laptop is asked about the moves made on her other device, and keeps them.
        var ask = await FollowAsync(laptop, NoteAct.Confirm);
        // All three moves made from Ann's main device come to the laptop as one question.
        Assert.Equal("Your ann made Bo a reader in Team. Your ann made Cy an admin in Team. Your ann removed Dee from Team. OK?", ask.Words);
        await laptop.GroupNoteAsync(ask);
        Assert.DoesNotContain(laptop.GroupNotes, n => n.Act == NoteAct.Confirm);
    }

    [Fact]
    public async Task A_member_leaves_and_rejoins_and_the_owner_leaves_it_to_an_admin()
    {
        var (stand, ann, them) = await TeamAsync("Bo", "Cy");
        await using var _ = stand;
        var bo = them["Bo"];
        bo.Show(Page.Chat, bo.Groups.Single());
        await bo.RefreshAsync();

        // A member who is not the owner is only asked to confirm, where the owner must first
        // choose admins.
        await bo.AskLeaveAsync();
        Assert.Equal(LeaveStep.Confirm, bo.LeaveStep);
        await bo.LeaveGroupAsync();
        // Leaving takes Bo off the group's chat, and Rejoins then offers Team back.
        Assert.Equal(Page.Nobody, bo.Page);
        await bo.RefreshAsync();
        await bo.RejoinAsync(bo.Rejoins.Single());
        Assert.Equal("You are back in Team", bo.Note);

        // Ann shares Team on her always-on box, which waits to connect; once it has, it carries
        // messages between Bo and Cy, who are not contacts, and leaving warns of them.
        await stand.Join(ann, "box");
        ann.Show(Page.Chat, ann.Groups.Single());
        // Sharing waits until the box has joined Team, as the Note says.
        await ann.ShareHereAsync(true);
        Assert.Equal("Waiting for your always-on device to be let into Team.", ann.Note);
        var box = stand.Model("box");
        using var closing = new CancellationTokenSource();
        // The box runs in the background until cancelled. The wait below lasts until it has an
        // identity.
        var running = box.RunAsync(closing.Token);
        await StartTests.Until(() => box.Identity.Length > 0);
        await ann.AskLeaveAsync();
        // As owner, Ann is asked to choose who looks after the group before she can leave.
        Assert.Equal(LeaveStep.Choose, ann.LeaveStep);
        await ann.ChoseAdminsAsync([ann.Members.Single(m => m.Name == "Cy")]);
        // The warning step comes because the box has been relaying between Bo and Cy, who are not
        // contacts of each other.
        Assert.Equal(LeaveStep.Warn, ann.LeaveStep);
        Assert.Equal("Your devices have been passing messages between Bo and Cy, and neither has shared an always-on device with Team. "
            + "They may not reach each other once you leave.", Leaving.Warning(ann.LeavingAsk!.RelayedFor, "Team"));
        // anyway: true leaves despite the warning.
        await ann.LeaveGroupAsync(anyway: true);
        Assert.Equal("Cy looks after it now", ann.Note);
        await closing.CancelAsync();
        // Cancelling the token ends RunAsync with OperationCanceledException or a type derived
        // from it, which ThrowsAnyAsync accepts.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => running);
    }

    [Fact]
    public async Task Sharing_here_asks_once_someone_new_is_added()
    {
        var (stand, ann, them) = await TeamAsync("Bo");
        await using var _ = stand;
        ann.Show(Page.Chat, ann.Groups.Single());
        await ann.RefreshAsync();
        // With sharing here on, adding someone makes a question wait for Ann once that person has
        // joined.
        await ann.ShareHereAsync(true);
        await ann.AddPeopleAsync([ann.People.Single(p => p.Name == "Cy").Id]);
        await JoinAsync(them["Cy"]);

        await ann.RefreshAsync();
        var added = ann.Waiting.Single();
        Assert.Equal("Cy was added to Team, and can see what is shared there.", added.Text);
        await ann.AnswerAsync(added, added.Answers[0]);
        // Answering removes the question, so nothing is left waiting.
        Assert.Empty(ann.Waiting);
    }

    [Fact]
    public async Task A_group_without_a_name_or_an_empty_pick_makes_no_change()
    {
        var (stand, ann, _) = await TeamAsync("Bo");
        await using var __ = stand;
        // A blank name makes no group, so Groups still holds only Team.
        await ann.NewGroupAsync(" ", [ann.People[0].Id]);
        ann.Show(Page.Chat, ann.Groups.Single());
        await ann.AddPeopleAsync([]);
        await ann.RefreshAsync();
        Assert.Single(ann.Groups);
        // The empty pick adds no one, leaving Ann and Bo as members.
        Assert.Equal(2, ann.Members.Count);
    }
}
