/*
 * Tests the questions that programs on a device put to its person through the stand's Ask. Ann
 * allows a space question by choosing a space, and allows a share by choosing people and a role.
 * She refuses a third question, and the allowed ones come back as approvals on the settings page.
 * The second test grants an approval on one device, reads it on two, and revokes it from the other
 * device.
 */
using Cardinal.Core;

namespace Cardinal.Tests;

public class ProgramTests
{
    [Fact]
    public async Task A_programs_questions_here_are_allowed_with_a_space_or_people_and_a_role_or_refused()
    {
        await using var stand = new Stand("ann", "bo");
        var ann = await stand.Person("ann", "Ann");
        await Stand.Meet(ann, await stand.Person("bo", "Bo"));
        stand.Ask("ann", "/usr/bin/PhotoBook", "space", "to put your pictures in an album", "Trip", "Home");
        stand.Ask("ann", "/usr/bin/PhotoBook", "share", "Trip photos");
        stand.Ask("ann", "/opt/notes/Notes.exe", "new-space", "a notebook");
        await ann.RefreshAsync();

        var (space, share, notebook) = (ann.AppQuestions[0], ann.AppQuestions[1], ann.AppQuestions[2]);
        // The title names the program by its file name alone, as the Notes.exe question below also
        // shows, while AskedBy keeps the whole path.
        Assert.Equal(("PhotoBook asks to use one of your things", "Asked by /usr/bin/PhotoBook"), (space.Title, space.AskedBy));
        Assert.Equal(["Trip", "Home"], space.Spaces.Select(s => s.Name));
        // With no space chosen, the space question cannot be answered yes.
        Assert.False(space.CanSayYes(null, 0));
        await ann.AnswerAppAsync(space, true, space.Spaces[0].Space);
        Assert.Equal(("PhotoBook asks to share", "Share"), (share.Title, share.Yes));
        // The share is answered with the id of everyone Ann can share with, each given the role
        // "writer".
        await ann.AnswerAppAsync(share, true, null, (await ann.SharableAsync()).Select(p => p.Id).ToList(), "writer");
        Assert.Equal("Notes asks to start something new", notebook.Title);
        await ann.AnswerAppAsync(notebook, false);

        Assert.Empty(ann.AppQuestions);
        ann.Show(Page.Settings);
        await ann.RefreshAsync();
        // Only the two answered yes are listed: the space approval is headed by the space's name
        // and the share by what was shared.
        Assert.Equal(["Trip", "Trip photos"], ann.Approvals.Select(a => a.Heading));
    }

    [Fact]
    public async Task An_approval_shows_on_each_of_your_devices_and_once_revoked_says_so()
    {
        await using var stand = new Stand("ann", "laptop");
        var ann = await stand.Person("ann", "Ann");
        var laptop = await stand.Join(ann, "laptop");
        stand.Ask("ann", "/usr/bin/PhotoBook", "space", "to put your pictures in an album", "Trip");
        await ann.RefreshAsync();
        await ann.AnswerAppAsync(ann.AppQuestions.Single(), true);

        ann.Show(Page.Settings);
        laptop.Show(Page.Settings);
        await ann.RefreshAsync();
        await laptop.RefreshAsync();
        Assert.Equal(Simplified.ApprovalsWhy, ann.ApprovalsLine);
        Assert.Equal(("Trip", "May see it, on this device"), (ann.Approvals.Single().Heading, ann.Approvals.Single().Approvals.Single().Line));
        // The device that gave the approval says "this device"; any other names the giving device,
        // here "ann".
        Assert.Equal("May see it, on ann", laptop.Approvals.Single().Approvals.Single().Line);

        await laptop.RevokeAsync(laptop.Approvals.Single().Approvals.Single());
        await ann.RefreshAsync();
        var revoked = ann.Approvals.Single().Approvals.Single();
        // Revoked from the laptop, the approval is still listed on Ann's device but cannot be
        // revoked again.
        Assert.Equal(("Revoked: may see it, on this device", false), (revoked.Line, revoked.CanRevoke));
    }
}
