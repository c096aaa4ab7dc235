/*
 * Exercises calls end to end: one-to-one voice and video calls, group calls, and copying text to
 * one's other devices. Each test gets people from a shared helper (MessageTests.TwoAsync,
 * GroupTests.MetAsync or a new Stand), drives their AppModel objects, and refreshes a model before
 * asserting on what it shows, since a model's state is read only after RefreshAsync. Media is
 * checked by opening a CallLine on a device's socket and polling with StartTests.Until until
 * enough has arrived. Notices backed by NoticeTests.Toasted record what would be toasted. `await
 * using` disposes the stand once each test ends.
 */
using Cardinal.Core;

namespace Cardinal.Tests;

public class CallTests
{
    // Ann calls Bo from their chat, and Bo answers.
    static async Task<(Stand, AppModel Ann, AppModel Bo)> LiveAsync(bool video)
    {
        var (stand, ann, bo) = await MessageTests.TwoAsync();
        // Set on both before calling, so the call is placed and answered with video; the video
        // test then checks that both sides have it.
        ann.VideoHere = bo.VideoHere = video;
        await ann.CallAsync();
        // Bo's model is refreshed so the ringing call is known before AnswerAsync is used.
        await bo.RefreshAsync();
        await bo.AnswerAsync();
        // Ann refreshes so her model shows the call as answered before a test uses it.
        await ann.RefreshAsync();
        return (stand, ann, bo);
    }

    [Fact]
    public async Task A_call_rings_and_is_declined_missed_or_answered_and_ended()
    {
        var (stand, ann, bo) = await MessageTests.TwoAsync();
        // Disposes the stand when the test ends; it comes out of the tuple, so it is taken into
        // `await using` here.
        await using var _ = stand;
        var toasts = new NoticeTests.Toasted();
        // Bo's notices read his socket and keep their state in a file in the stand's folder.
        var notices = new Notices(ServiceLink.At(stand.Socket("bo")), toasts, Path.Combine(stand.Folder, "notices.json"));
        var live = new List<string>();
        // These handlers record each CallLive event with the person and flag; the final assert
        // expects only the answered call to raise any.
        ann.CallLive += on => live.Add($"Ann {on}");
        bo.CallLive += on => live.Add($"Bo {on}");
        // Each look at Bo's last call is fed to his notices, which is how the list of toasts grows
        // from ring to ring.
        async Task BoLooksAsync()
        {
            await bo.RefreshAsync();
            notices.Call(bo.LastCall!, bo.LastCallName!, null!);
        }

        await ann.CallAsync();
        // "Calling" is what Ann's side shows while the call has not been answered.
        Assert.Equal((Page.Call, "Bo", "Calling"), (ann.Page, ann.CallName, ann.CallStanding));
        await BoLooksAsync();
        Assert.Equal((Page.Call, "Ann", true), (bo.Page, bo.CallName, bo.ShowsAnswer));
        // Ending a call that rings declines it, as the window's end button does.
        notices.Declined = new Id(bo.LastCall!.Call.Id).Hex;
        await bo.EndCallAsync();
        await BoLooksAsync();
        await ann.RefreshAsync();
        // After a decline, Ann's call state is empty, she is back in the chat and the call is
        // recorded as declined.
        Assert.Equal(("", Page.Chat, "declined"), (ann.CallState, ann.Page, ann.LastCall!.Ended.How));

        // Ann gives up before Bo answers: Bo missed it.
        await ann.CallAsync();
        // Second round: Bo sees the ring, Ann ends it, and Bo's next look gives "stop ringing"
        // then "missed Ann".
        await BoLooksAsync();
        await ann.EndCallAsync();
        await BoLooksAsync();

        await ann.CallAsync();
        await BoLooksAsync();
        await bo.AnswerAsync();
        // Called straight after answering, without a refresh, so the ring toast is stopped without
        // any "missed" toast.
        notices.Call(bo.LastCall!, bo.LastCallName!, null!);
        await ann.RefreshAsync();
        // "0:00" is the elapsed time shown just after the call goes live.
        Assert.Equal(("live", "0:00"), (ann.CallState, ann.CallStanding));
        await bo.EndCallAsync();
        await ann.RefreshAsync();
        // Three rounds: declined (ring, stop), missed (ring, stop, missed) and answered (ring,
        // stop), seven entries in all.
        Assert.Equal(["ringing Ann", "stop ringing", "ringing Ann", "stop ringing", "missed Ann", "ringing Ann", "stop ringing"], toasts.Said);
        Assert.Equal(["Bo True", "Ann True", "Bo False", "Ann False"], live);
        Assert.Equal("ended", ann.LastCall!.Ended.How);
    }

    [Fact]
    public async Task What_one_says_on_a_live_call_is_heard_on_the_other_device()
    {
        // Voice only; Ann's model is not needed, only her device's socket.
        var (stand, _, bo) = await LiveAsync(false);
        await using var __ = stand;
        // Ann's device line sends the tone and Bo's line listens.
        await using var said = await CallLine.OpenAsync(ServiceLink.At(stand.Socket("ann")));
        await using var heard = await CallLine.OpenAsync(ServiceLink.At(stand.Socket("bo")));
        var frames = new List<(Id From, short[] Pcm)>();
        // Listening runs in the background; the list is locked because frames are added by the
        // callback while the test reads it.
        _ = heard.ListenAsync((from, pcm) => { lock (frames) frames.Add((from, pcm)); });

        // A 440 Hz tone, 20 ms at a time, as the microphone gives it.
        for (var n = 0; n < 50; n++)
            await said.SendAsync(Enumerable.Range(n * CallLine.FrameSamples, CallLine.FrameSamples)
                .Select(i => (short)(8000 * Math.Sin(2 * Math.PI * 440 * i / CallLine.Rate))).ToArray());
        // Waits for 30 of the 50 frames sent, then copies them under the lock.
        await StartTests.Until(() => { lock (frames) return frames.Count >= 30; });

        (Id From, short[] Pcm)[] got;
        lock (frames) got = [.. frames];
        // The sender id on a frame is mapped to a name through Bo's CallVoices.
        Assert.Equal("Ann", CallVoice.NameOf(bo.CallVoices, got[0].From));
        var last = got[25].Pcm;
        // Frame 25 is well into the tone; its peak must lie around the amplitude 8000 that was
        // sent, between 6000 and 10000.
        Assert.InRange(last.Max(s => Math.Abs((int)s)), 6000, 10000);
        // 440 Hz crosses zero about 17 times in 20 ms.
        Assert.InRange(last.Zip(last.Skip(1)).Count(p => p.First < 0 != p.Second < 0), 15, 19);
    }

    [Fact]
    public async Task A_video_call_shows_each_the_picture_of_the_others_camera()
    {
        // Fails with this message if the native VP8 helper is not present.
        Assert.True(Vpx.Available, "The VP8 helper was not found: it is built from native/cardinal_vpx with libvpx.");
        var (stand, ann, bo) = await LiveAsync(true);
        await using var __ = stand;
        // Both sides send video and each takes the other's.
        Assert.True(ann.CallHasVideo && ann.CallTheyTakeVideo && bo.CallHasVideo && bo.CallTheyTakeVideo);

        // As the window's Sound starts a call's video, with a test camera for the computer's.
        async Task<(CallLine, CallVideo)> SeeAsync(string device, AppModel m)
        {
            var line = await CallLine.OpenAsync(ServiceLink.At(stand.Socket(device)));
            // The CallVideo sends through this line and draws from a 640 by 360 test camera;
            // Showing and Camera on make it both show and send.
            var video = new CallVideo(line.SendVideoAsync, () => new TestCamera(640, 360), line.SendViewportAsync, null, null,
                line.SendCameraAsync) { Showing = true, TheyTake = m.CallTheyTakeVideo, Camera = true };
            // Incoming video and viewport messages are passed to the CallVideo.
            _ = line.ListenAsync(new MediaHeard { Video = video.Heard, Viewport = video.HeardViewport });
            return (line, video);
        }
        var (annLine, annVideo) = await SeeAsync("ann", ann);
        var (boLine, boVideo) = await SeeAsync("bo", bo);
        Picture? annSees = null, boSees = null;
        // The non-short-circuit `&` runs both TakeTheirs calls on every poll, and `??=` keeps the
        // first picture each side gets.
        await StartTests.Until(() => (annSees ??= annVideo.TakeTheirs()) is not null & (boSees ??= boVideo.TakeTheirs()) is not null);
        foreach (var (video, line) in new[] { (annVideo, annLine), (boVideo, boLine) })
        {
            // Each video is disposed before the line it sends through.
            await video.DisposeAsync();
            await line.DisposeAsync();
        }

        foreach (var seen in new[] { annSees!, boSees! })
        {
            // Each picture arrives at the camera's size.
            Assert.Equal((640, 360), (seen.Width, seen.Height));
            // The camera's orange circle, 90 pixels across, is there among its bars.
            var circle = Enumerable.Range(0, seen.Width * seen.Height).Count(i => TestCamera.IsCircle(seen.Bgra[4 * i + 2], seen.Bgra[4 * i + 1], seen.Bgra[4 * i]));
            // A circle 90 pixels across covers about π·45² ≈ 6362 pixels; the range allows for
            // blurred edges.
            Assert.InRange(circle, 4500, 7500);
        }

        // A sender that starts again half the numbers away is a new start: its key frame is shown.
        var restarted = new Vp8Reassembler();
        // Takes the first packet of a one-byte frame.
        var packet = new Vp8Packetizer(7).Packets([0], 1)[0];
        Assert.Single(restarted.Push(packet));
        // The same packet, with the top bit of its third byte flipped, must still give a single
        // frame.
        packet[2] ^= 0x80;
        Assert.Single(restarted.Push(packet));
    }

    [Fact]
    public async Task A_group_call_rings_its_people_takes_in_more_and_is_kept_as_a_group()
    {
        // Gives Ann and the others by name, as people Ann can call.
        var (stand, ann, them) = await GroupTests.MetAsync();
        await using var _ = stand;
        var (bo, cy, dee) = (them["Bo"], them["Cy"], them["Dee"]);
        Id IdOf(string name) => ann.People.Single(p => p.Name == name).Id;
        // Ann is live on her own at first, so the count reads "1 on the call".
        await ann.StartGroupCallAsync([IdOf("Bo"), IdOf("Cy")]);
        Assert.Equal((Page.Call, "live", "1 on the call"), (ann.Page, ann.CallState, ann.CallCount));

        await bo.RefreshAsync();
        // Bo's ring says who looks after the call and shows the joins line.
        Assert.Equal(("Ann", "Looked after by Ann", CallGroups.JoinsLine), (bo.CallName, bo.RingLookedAfter, bo.RingJoins));
        await bo.AnswerAsync();
        await cy.RefreshAsync();
        // Cy ends a call that is still ringing, so Cy declines it.
        await cy.EndCallAsync();
        // Bo steps out, and Ann rings Bo again.
        await bo.EndCallAsync();
        await ann.RefreshAsync();
        // After Bo steps out, only Bo is listed, and only Bo can be rung.
        Assert.Equal(["Bo"], ann.CallPeople.Select(p => p.ToString()));
        await ann.RingAsync(ann.CallPeople.Single(p => p.CanRing));
        await bo.RefreshAsync();
        // Rung again, Bo's ring has no joins line, unlike the first ring.
        Assert.Equal(("ringing", ""), (bo.CallState, bo.RingJoins));
        await bo.AnswerAsync();

        // Bo, not Dee's contact, would reach Dee only through Dee's always-on box: Dee is asked to share it.
        await stand.Join(dee, "box");
        await ann.AddToGroupCallAsync([IdOf("Dee")]);
        await dee.RefreshAsync();
        // Dee is asked a question instead of being shown the answer button.
        Assert.Equal(("Bo can't reach you through box. Share your always-on devices with the group so they can?", false), (dee.RingAsk, dee.ShowsAnswer));
        await dee.AnswerAsync(reach: true);
        await cy.RefreshAsync();
        // Adding Dee does not ring Cy again.
        Assert.Equal("", cy.CallState);
        await ann.RefreshAsync();
        // Ann, Bo and Dee make three.
        Assert.Equal("3 on the call", ann.CallCount);
        Assert.Equal(["Bo, On the call", "Dee, On the call"], ann.CallPeople.Select(p => p.ToString()));

        foreach (var m in new[] { ann, bo, dee }) await m.EndCallAsync();
        await ann.RefreshAsync();
        await cy.RefreshAsync();
        // Cy, who declined, keeps a row saying who added them to which people.
        Assert.Equal("Ann added you to Ann, Bo, Cy.", cy.Calls.Single().Line);
        var row = ann.Calls.Single();
        // Ann's row names the others who took part.
        Assert.Equal("Bo, Dee", row.Name);
        Assert.StartsWith("Ended · ", row.Line);

        ann.Show(Page.Chat, row.Group);
        Assert.True(ann.CanKeep);
        // The name is trimmed, and once it is kept the call row is gone.
        await ann.KeepAsync(" Friends ");
        Assert.Equal("Friends is kept as a group.", ann.Note);
        Assert.Empty(ann.Calls);
        await bo.RefreshAsync();
        // Bo sees the kept group under the new name.
        Assert.Equal("Friends", bo.Talks.Single(t => t is Group).Name);
    }

    [Fact]
    public async Task A_group_call_of_nobody_is_not_made_and_one_on_a_call_is_not_rung()
    {
        var (stand, ann, them) = await GroupTests.MetAsync();
        await using var _ = stand;
        var dee = them["Dee"];
        await ann.StartGroupCallAsync([]);
        // An empty list starts no call and adds no row.
        Assert.Equal(("", 0), (ann.CallState, ann.Calls.Count));

        ann.Show(Page.Chat, ann.Talks.Single(t => t.Name == "Bo"));
        await ann.CallAsync();
        await dee.RefreshAsync();
        dee.Show(Page.Chat, dee.Talks.Single());
        await dee.CallAsync();
        // Dee's call to Ann is refused because Ann is on a call, and Dee's state stays empty.
        Assert.Equal(("", "Ann is on another call."), (dee.CallState, dee.Note));
        await ann.RefreshAsync();
        // Ann's own call to Bo is still calling, untouched by Dee's attempt.
        Assert.Equal(("Bo", "calling"), (ann.CallName, ann.CallState));
    }

    [Fact]
    public async Task A_copy_reaches_your_other_device_online_and_is_copied_there()
    {
        await using var stand = new Stand("ann", "laptop");
        var ann = await stand.Person("ann", "Ann");
        var laptop = stand.Model("laptop");
        await laptop.RefreshAsync();
        // The laptop shows a pairing code, which Ann then types in to add it.
        await laptop.JoinDevicesAsync();
        await ann.AddDeviceAsync(laptop.PairingCode);
        await ann.CopyToDevicesAsync("milk\r\neggs");
        // The first copy is made while the laptop is not running, so no device is online.
        Assert.Equal("None of your other devices is online.", ann.Note);

        using var closing = new CancellationTokenSource();
        // The laptop runs until closing is cancelled; waiting for its identity makes sure it has
        // started before the next copy.
        var running = laptop.RunAsync(closing.Token);
        await StartTests.Until(() => laptop.Identity.Length > 0);
        await ann.CopyToDevicesAsync("bread\r\nbutter");
        Assert.Equal("Copied to your other device.", ann.Note);
        // The text arrives with "\r\n" turned into "\n".
        await StartTests.Until(() => laptop.LastClip?.Text == "bread\nbutter");
        var toasts = new NoticeTests.Toasted();
        var notices = new Notices(ServiceLink.At(stand.Socket("laptop")), toasts, Path.Combine(stand.Folder, "notices.json"));
        notices.Clip(laptop.LastClip!);
        // Given the same clip twice, the notices still toast it only once, as the assert below
        // shows.
        notices.Clip(laptop.LastClip!);
        // Where it was copied, it is not news.
        await ann.RefreshAsync();
        new Notices(ServiceLink.At(stand.Socket("ann")), toasts, Path.Combine(stand.Folder, "ann.json")).Clip(ann.LastClip!);
        // The only toast is the laptop's, with the text cut short after "bread".
        Assert.Equal(["copied Copied on ann: bread…"], toasts.Said);
        Assert.Equal("bread\nbutter", await laptop.ClipAsync());
        await closing.CancelAsync();
        // Cancelling ends RunAsync with an OperationCanceledException.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => running);
    }
}
