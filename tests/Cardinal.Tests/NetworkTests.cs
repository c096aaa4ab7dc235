/*
 * Checks through the test stand that the network question, the router choices and the read-markers
 * setting answered on one device stay with that device. A second device joined to the same
 * identity still sees the question and its own defaults. An answer that never reaches the backend
 * still hides the question.
 */
using Cardinal.Core;

namespace Cardinal.Tests;

public class NetworkTests
{
    [Fact]
    public async Task The_network_question_routers_and_read_markers_are_answered_for_this_device_only()
    {
        await using var stand = new Stand("ann", "laptop");
        var ann = await stand.Person("ann", "Ann");
        var laptop = await stand.Join(ann, "laptop");
        Assert.True(ann.Network.Ask);
        ann.Show(Page.Settings);
        await ann.RefreshAsync();

        await ann.AnswerNetworkAsync(true);
        Assert.Equal((false, true), (ann.Network.Ask, ann.Network.Mine));
        await ann.SetRoutersAsync(true, false);
        // Asking with (true, false) gives back three values; the third is set by the backend, not
        // passed in.
        Assert.Equal(new Routers(true, false, true), ann.Routers);
        // Unticking "This device asks them" leaves it unticked.
        await ann.SetRoutersAsync(false, true);
        Assert.Equal(new Routers(false, false, false), ann.Routers);
        await ann.SetRoutersAsync(true, true);
        Assert.Equal(new Routers(true, true, false), ann.Routers);
        await ann.SetReadMarkersAsync(false);
        await ann.RefreshAsync();
        Assert.False(ann.ReadMarkersOn);

        laptop.Show(Page.Settings);
        await laptop.RefreshAsync();
        Assert.Equal((true, new Routers(false, false, false), true), (laptop.Network.Ask, laptop.Routers, laptop.ReadMarkersOn));
        // An answer that does not reach Cardinal does not bring the question back.
        File.Delete(stand.Socket("laptop"));
        await laptop.AnswerNetworkAsync(false);
        Assert.Equal(("Cardinal is not running", false), (laptop.Note, laptop.Network.Ask));
    }
}
