using Cardinal.Core;

namespace Cardinal.Tests;

public class GroupTests
{
    // Ann, with Bo, Cy and Dee among her contacts.
    internal static async Task<(Stand, AppModel Ann, Dictionary<string, AppModel> Them)> MetAsync()
    {
        var stand = new Stand("ann", "bo", "cy", "dee");
        var ann = await stand.Person("ann", "Ann");
        var them = new Dictionary<string, AppModel>();
        foreach (var name in new[] { "Bo", "Cy", "Dee" })
        {
            them[name] = await stand.Person(name.ToLowerInvariant(), name);
            await Stand.Meet(ann, them[name]);
        }
        return (stand, ann, them);
    }

    // Ann makes the group Team of the ones named.
    static async Task<(Stand, AppModel Ann, Dictionary<string, AppModel> Them)> TeamAsync(params string[] asked)
    {
        var (stand, ann, them) = await MetAsync();
        await ann.NewGroupAsync("Team", ann.People.Where(p => asked.Contains(p.Name)).Select(p => p.Id).ToList());
        foreach (var name in asked) await JoinAsync(them[name]);
        await ann.RefreshAsync();
        return (stand, ann, them);
    }

    static async Task JoinAsync(AppModel m)
    {
        await m.RefreshAsync();
        var offer = m.Waiting.Single(w => w.IsOffer);
        await m.AnswerAsync(offer, offer.Answers[0]);
    }

    [Fact]
    public async Task A_group_made_from_contacts_is_joined_and_talked_in()
    {
        var (stand, ann, them) = await TeamAsync();
        await using var _ = stand;
        var bo = them["Bo"];
        await ann.NewGroupAsync("Team", [ann.People.Single(p => p.Name == "Bo").Id]);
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
        var (bo, dee) = (them["Bo"], them["Dee"]);
        ann.Show(Page.Chat, ann.Groups.Single());
        await ann.RefreshAsync();

        Assert.Equal(["Dee"], (await ann.AddableAsync()).Select(a => a.Name));
        await ann.AddPeopleAsync([ann.People.Single(p => p.Name == "Dee").Id]);
        await JoinAsync(dee);
        await ann.RefreshAsync();

        await ann.ChangeRoleAsync(ann.Members.Single(m => m.Name == "Bo"), "reader");
        Assert.Equal("Bo is now a reader in Team.", ann.Note);
        await ann.MakeAdminAsync(ann.Members.Single(m => m.Name == "Cy"));
        await ann.RemoveAsync(ann.Members.Single(m => m.Name == "Dee"));
        Assert.Equal("Dee is out of Team. It carries on without them.", ann.Note);
        await ann.RefreshAsync();
        Assert.Equal([("Ann", "owner"), ("Bo", "reader"), ("Cy", "admin")], ann.Members.Select(m => (m.Name, m.Role)).Order());

        // Bo follows the group where it moved on, sees why, and may only read now.
        await bo.RefreshAsync();
        bo.Show(Page.Chat, bo.Groups.Single(g => g.Open));
        await bo.RefreshAsync();
        Assert.False(bo.CanWrite);
        var note = bo.GroupNotes.Single(n => n.HasButton);
        Assert.Contains("Ann moved Team on", note.Words);
        await bo.GroupNoteAsync(note);
        Assert.DoesNotContain(bo.GroupNotes, n => n.HasButton);

        await dee.RefreshAsync();
        Assert.False(dee.Groups.Single().Open);
    }

    [Fact]
    public async Task A_member_leaves_and_rejoins_and_the_owner_leaves_it_to_an_admin()
    {
        var (stand, ann, them) = await TeamAsync("Bo", "Cy");
        await using var _ = stand;
        var bo = them["Bo"];
        bo.Show(Page.Chat, bo.Groups.Single());
        await bo.RefreshAsync();

        await bo.AskLeaveAsync();
        Assert.Equal(LeaveStep.Confirm, bo.LeaveStep);
        await bo.LeaveGroupAsync();
        Assert.Equal(Page.Nobody, bo.Page);
        await bo.RefreshAsync();
        await bo.RejoinAsync(bo.Rejoins.Single());
        Assert.Equal("You are back in Team", bo.Note);

        ann.Show(Page.Chat, ann.Groups.Single());
        await ann.RefreshAsync();
        await ann.AskLeaveAsync();
        Assert.Equal(LeaveStep.Choose, ann.LeaveStep);
        await ann.ChoseAdminsAsync([ann.Members.Single(m => m.Name == "Cy")]);
        Assert.Equal("Cy looks after it now", ann.Note);
    }

    [Fact]
    public async Task Sharing_here_asks_once_someone_new_is_added()
    {
        var (stand, ann, them) = await TeamAsync("Bo");
        await using var _ = stand;
        ann.Show(Page.Chat, ann.Groups.Single());
        await ann.RefreshAsync();
        await ann.ShareHereAsync(true);
        await ann.AddPeopleAsync([ann.People.Single(p => p.Name == "Cy").Id]);
        await JoinAsync(them["Cy"]);

        await ann.RefreshAsync();
        var added = ann.Waiting.Single();
        Assert.Equal("Cy was added to Team, and can see what is shared there.", added.Text);
        await ann.AnswerAsync(added, added.Answers[0]);
        Assert.Empty(ann.Waiting);
    }

    [Fact]
    public async Task A_group_without_a_name_or_an_empty_pick_makes_no_change()
    {
        var (stand, ann, _) = await TeamAsync("Bo");
        await using var __ = stand;
        await ann.NewGroupAsync(" ", [ann.People[0].Id]);
        ann.Show(Page.Chat, ann.Groups.Single());
        await ann.AddPeopleAsync([]);
        await ann.RefreshAsync();
        Assert.Single(ann.Groups);
        Assert.Equal(2, ann.Members.Count);
    }
}
