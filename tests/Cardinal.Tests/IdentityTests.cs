/*
 * Checks identity setup: a new identity, a second computer joined by its pairing code, renaming a
 * device, changing your name for contacts, and wrong input that changes nothing. Models come from
 * stand.Person for a finished identity or stand.Model for a bare computer, refreshed before use.
 */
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
        // After setup, RecoveryWords is empty.
        Assert.Empty(ann.RecoveryWords);
    }

    [Fact]
    public async Task A_second_computer_joins_the_identity_by_the_code_it_shows()
    {
        await using var stand = new Stand("ann", "laptop");
        var ann = await stand.Person("ann", "Ann");
        var laptop = stand.Model("laptop");
        await laptop.RefreshAsync();

        // The device is named before pairing, and its name comes from the stand.
        await laptop.NameThisDeviceAsync();
        Assert.Equal("laptop", laptop.DeviceName);
        await laptop.JoinDevicesAsync();
        Assert.Equal(SetupStep.Pairing, laptop.Step);
        // The pairing code is trimmed, so spaces around it still match.
        await ann.AddDeviceAsync(" " + laptop.PairingCode + " ");
        Assert.Equal("laptop is added.", ann.Note);

        await laptop.RefreshAsync();
        Assert.Equal((Page.Nobody, ann.Identity), (laptop.Page, laptop.Identity));
        ann.Show(Page.Devices);
        await ann.RefreshAsync();
        // Both of Ann's devices are listed, by name.
        Assert.Equal(["ann", "laptop"], ann.Devices.Select(d => d.Name));
    }

    [Fact]
    public async Task A_device_is_renamed_and_your_name_is_changed_for_everyone()
    {
        await using var stand = new Stand("ann", "bo");
        var ann = await stand.Person("ann", "Ann");
        var bo = await stand.Person("bo", "Bo");
        await Stand.Meet(bo, ann);
        ann.Show(Page.Devices);
        await ann.RefreshAsync();

        // The new device name is trimmed to "Desk".
        await ann.RenameDeviceAsync(ann.Devices[0], " Desk ");
        Assert.Equal("Desk", ann.Devices[0].Name);

        ann.MyName = "Ann Lee";
        await ann.SaveMyNameAsync();
        Assert.Equal("Your name is changed on all your devices.", ann.Note);
        await bo.RefreshAsync();
        // Bo's chat with Ann takes the new name.
        Assert.Equal("Ann Lee", bo.Talks.Single().Name);
    }

    [Fact]
    public async Task Wrong_words_or_a_code_no_device_shows_are_said_and_change_nothing()
    {
        await using var stand = new Stand("ann", "laptop");
        var ann = stand.Model("ann");
        await ann.RefreshAsync();
        await ann.BeginSetupAsync();
        ann.WordsWritten();
        // Words that do not match keep setup on the Check step, with advice in Note.
        await ann.FinishSetupAsync("Ann", "wrong", "words");
        Assert.Equal((Page.Setup, SetupStep.Check), (ann.Page, ann.Step));
        Assert.Equal("Those are not the words asked for. Look at what you wrote down again.", ann.Note);

        ann = await stand.Person("ann", "Ann");
        // A code no device shows adds nothing.
        await ann.AddDeviceAsync("123-456");
        Assert.StartsWith("No device is showing that code.", ann.Note);
    }
}
