using Cardinal.Core;

namespace Cardinal.Tests;

public class IdentityTests
{
    [Fact]
    public async Task Setting_up_a_new_identity_opens_the_main_pages()
    {
        await using var stand = new Stand("ann");
        var ann = await stand.Person("ann", "Ann");

        Assert.Equal(Page.Nobody, ann.Page);
        Assert.NotEmpty(ann.Identity);
        Assert.Empty(ann.RecoveryWords);
    }
}
