/*
 * Checks hosting: a contact's offer to keep messages while they are offline, accepted, ended, made
 * again and declined, and a new always-on device shared with the groups ticked. Ann's box joins
 * her identity through stand.Join before it can keep messages for others. Offers reach the other
 * side as live cards in the chat, and each answer comes back to Ann as a card line.
 */
using Cardinal.Core;

namespace Cardinal.Tests;

public class HostingTests
{
    [Fact]
    public async Task An_offer_to_keep_a_contacts_messages_is_accepted_ended_made_again_and_declined()
    {
        await using var stand = new Stand("ann", "box*", "bo");
        var ann = await stand.Person("ann", "Ann");
        await stand.Join(ann, "box");
        var bo = await stand.Person("bo", "Bo");
        await Stand.Meet(ann, bo);
        ann.Show(Page.Chat, ann.Talks.Single());
        await ann.RefreshAsync();
        // Once the box has joined, Ann can offer hosting, and the line names the box.
        Assert.Equal((true, "box can keep messages for others."), (ann.OffersHost, ann.HostingCanLine));

        var them = ann.Current!.Id;
        // Both quota fields must be whole numbers above 0, so "many" is refused and nothing is
        // offered.
        Assert.False(await ann.OfferHostAsync(them, "Bo", ["box"], "many", "50", false));
        Assert.Equal("Give both as whole numbers above 0.", ann.Note);
        Assert.True(await ann.OfferHostAsync(them, "Bo", ["box"], "256", "50", false));
        Assert.Equal("Offered to keep Bo's messages on box. Bo is told: the names of the devices that keep the messages", ann.Note);

        var told = new List<string>();
        bo.HostOffered += (_, title) => told.Add(title);
        bo.Show(Page.Chat, bo.Talks.Single());
        await bo.RefreshAsync();
        Assert.Equal(["Ann offers to keep your messages while you're offline"], told);
        // The offer is the chat's only live card, and accepting it starts the hosting.
        await bo.AcceptHostCardAsync(bo.Messages.Single(m => m.IsLiveCard).Card!);
        Assert.Equal("Ann keeps your messages now.", bo.Note);
        await ann.RefreshAsync();
        // The two numbers offered appear in the quota line as waiting messages and megabytes a
        // day.
        Assert.Equal(["You keep Bo's messages on box.", "Up to 256 waiting messages, and 50 MB passed on a day."],
            [ann.HostingOfCurrent.Single().Line, ann.HostingOfCurrent.Single().QuotaLine]);

        await bo.EndHostAsync(bo.HostingOfCurrent.Single());
        Assert.Equal("Ann no longer keeps messages with you.", bo.Note);
        await ann.RefreshAsync();
        Assert.Empty(ann.HostingOfCurrent);
        Assert.True(await ann.OfferHostAsync(them, "Bo", ["box"], "100", "10", false));
        await bo.RefreshAsync();
        await bo.DeclineHostCardAsync(bo.Messages.Single(m => m.IsLiveCard).Card!);
        Assert.Equal("Declined Ann's offer.", bo.Note);
        await ann.RefreshAsync();
        // Ending and declining each leave a card in Ann's chat, in that order.
        Assert.Equal(["Bo ended your keeping their messages", "Bo declined"], ann.Messages.Where(m => m.IsCard).Select(m => m.Card!.Line));
    }

    [Fact]
    public async Task A_new_always_on_device_is_shared_with_the_groups_ticked_and_asked_about_once()
    {
        await using var stand = new Stand("ann", "box*");
        var ann = await stand.Person("ann", "Ann");
        // The group is made before the box joins, so it is offered when the box is new.
        await ann.NewGroupAsync("Family", []);
        await stand.Join(ann, "box");

        var card = ann.NewDevices.Single();
        Assert.Equal("box is a new always-on device of yours. Share it with your groups?", card.Asks);
        // Only ticked groups are shared. Family is the only one here.
        card.Groups.Single().Ticked = true;
        await ann.ShareNewDeviceAsync(card, true);
        Assert.Empty(ann.NewDevices);
        Assert.True(ann.Groups.Single().Reach.Shared);
        await ann.RefreshAsync();
        // After sharing, the card is gone and a refresh does not ask again.
        Assert.Empty(ann.NewDevices);
    }
}
