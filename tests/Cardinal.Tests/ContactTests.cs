/*
 * Exercises contacts: making and using invitations, renaming a contact and setting a picture,
 * telling a contact where one's always-on devices are, lowering and refusing a contact, and
 * introducing two contacts to each other. Each test sets people up on their own sockets of a
 * Stand, drives their AppModel objects and refreshes a model before reading what it shows.
 * Stand.Meet and Stand.ContactsAsync give people who are already contacts.
 */
using Cardinal.Core;

namespace Cardinal.Tests;

public class ContactTests
{
    [Fact]
    public async Task An_invitation_used_on_another_persons_device_makes_them_contacts()
    {
        await using var stand = new Stand("ann", "bo");
        var ann = await stand.Person("ann", "Ann");
        var bo = await stand.Person("bo", "Bo");

        // The last argument is the name Ann will show for whoever uses it, as "Bobby" below
        // proves.
        await ann.MakeInvitationAsync(false, "", "Bobby");
        Assert.NotNull(ann.InvitationQr);
        await bo.UseInvitationAsync(ann.Invitation!);
        Assert.Equal("Connected.", bo.Note);

        await bo.RefreshAsync();
        await ann.RefreshAsync();
        // Bo sees Ann under her own name, while Ann sees Bo under the name she gave the
        // invitation.
        Assert.Equal("Ann", bo.Talks.Single().Name);
        Assert.Equal("Bobby", ann.Talks.Single().Name);
    }

    [Fact]
    public async Task A_mistyped_invitation_says_so_and_the_text_stays()
    {
        await using var stand = new Stand("bo");
        var bo = await stand.Person("bo", "Bo");
        bo.Show(Page.Add);

        await bo.UseInvitationAsync("card-12345");

        // A code that matches no invitation keeps Bo on the Add page with the trouble shown, and
        // no talk is made.
        Assert.Equal(Page.Add, bo.Page);
        Assert.StartsWith("No invitation has that code.", bo.InvitationTrouble);
        Assert.Empty(bo.Talks);
    }

    [Fact]
    public async Task A_contact_is_renamed_given_back_their_own_name_and_a_picture()
    {
        var (stand, ann, _) = await Stand.ContactsAsync();
        await using var __ = stand;
        ann.Show(Page.Chat, ann.Talks.Single());

        ann.Naming = "Bobby";
        await ann.RenameAsync();
        Assert.Equal("Bobby", ann.Current!.Name);
        await ann.ClearNameAsync();
        // Clearing the name gives Bo back the name he chose himself.
        Assert.Equal("Bo", ann.Current!.Name);

        var picture = Path.Combine(stand.Folder, "bo.png");
        // The picture's path is kept as given, and the note confirms it.
        await ann.SetPictureAsync(ann.Current.Id, picture);
        Assert.Equal("Picture set", ann.Note);
        Assert.Equal(picture, ann.Current!.PictureFile);
    }

    [Fact]
    public async Task A_contact_is_told_where_your_always_on_devices_are_reached_through_hosts_only_is_not_called_and_refused_is_hidden()
    {
        await using var stand = new Stand("ann", "box*", "bo");
        var ann = await stand.Person("ann", "Ann");
        await stand.Join(ann, "box");
        await Stand.Meet(ann, await stand.Person("bo", "Bo"));
        ann.Show(Page.Chat, ann.Talks.Single());

        await ann.TellWhereAsync(true);
        // Telling Bo shares box, which then appears by name in the contact's reach.
        Assert.Equal(("Bo is told of box.", true), (ann.Note, ((Person)ann.Current!).Reach.Shared));
        Assert.Equal(["box"], ((Person)ann.Current!).Reach.Named);
        await ann.TakeOutAsync("box");
        Assert.Equal("box no longer keeps messages with Bo. Bo is told of none of your always-on devices.", ann.Note);
        // Taking the only device out leaves none named.
        Assert.Empty(((Person)ann.Current!).Reach.Named);

        await ann.RegardAsync("hosts-only");
        // "hosts-only" makes Bo no longer trusted, so a call is refused with the calls-off note.
        Assert.False(((Person)ann.Current!).Trusted);
        await ann.CallAsync();
        Assert.Equal(Words.CallsOff("Bo"), ann.Note);

        // Refusing first asks, and the question must be shown before RefuseAsync.
        ann.AskToRefuse();
        Assert.StartsWith("This ends everything with Bo", ann.RefuseAsks);
        await ann.RefuseAsync();
        // Ann is left on no page, and her list is empty after a refresh.
        Assert.Equal((Page.Nobody, "Bo refused. They are not told."), (ann.Page, ann.Note));
        await ann.RefreshAsync();
        Assert.Empty(ann.Talks);
    }

    [Fact]
    public async Task Two_contacts_introduced_meet_once_both_say_yes()
    {
        await using var stand = new Stand("ann", "bo", "cy");
        var ann = await stand.Person("ann", "Ann");
        var bo = await stand.Person("bo", "Bo");
        var cy = await stand.Person("cy", "Cy");
        await Stand.Meet(ann, bo);
        await Stand.Meet(ann, cy);
        ann.Show(Page.Chat, ann.Talks.Single(t => t.Name == "Bo"));

        var offered = await ann.IntroducibleAsync();
        Assert.Equal(["Cy"], offered.Select(o => o.Name));
        await ann.IntroduceAsync(offered[0].Id, "You both play chess.");

        await cy.RefreshAsync();
        var meet = cy.Waiting.Single();
        Assert.Equal(("Ann would like you to meet Bo.", "You both play chess."), (meet.Text, meet.Note));
        // Cy says yes first; only then is Bo asked to connect.
        await cy.AnswerAsync(meet, meet.Answers[0]);
        await bo.RefreshAsync();
        var connect = bo.Waiting.Single();
        Assert.Equal("Ann introduced you to Cy, who said yes. Connect?", connect.Text);
        await bo.AnswerAsync(connect, connect.Answers[0]);

        await cy.RefreshAsync();
        Assert.Contains(bo.Talks, t => t.Name == "Cy");
        Assert.Contains(cy.Talks, t => t.Name == "Bo");
        // Both now have a talk with each other, and nothing is left waiting for Bo.
        Assert.Empty(bo.Waiting);
    }
}
