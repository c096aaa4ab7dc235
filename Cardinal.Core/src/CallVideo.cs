using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Cardinal.Core;

public sealed class CallVideo : IAsyncDisposable
{
    public const int Width = 640;
    public const int Height = 360;
    public const int Fps = 15;
    public const int Kbps = 500;
    public const int KeyEvery = 30;
    public static readonly TimeSpan KeyAskEvery = TimeSpan.FromSeconds(1);
    public static readonly TimeSpan StreamGone = TimeSpan.FromSeconds(5);
    // How long you wait after a small one arrives before a larger copy of that picture is shown,
    // because the larger copy is not ready together.
    public static readonly TimeSpan LargerFirst = TimeSpan.FromMilliseconds(500);
    // How long a picture may go without reaching the hand that takes pictures of yours.
    public static readonly TimeSpan SharingGone = TimeSpan.FromSeconds(2);
    // The longest your own picture may run, in pixels, in either direction.
    public const int MineLongest = 160;
    // The largest side the whole call is cut down to before a call with faces on it sends it.
    public const int GroupWidth = 960;
    public const int GroupHeight = 540;
    // What a group call sends for the small and for the large size.
    public const int SmallKbps = 150;
    public const int LargeKbps = 900;
    private readonly CancellationTokenSource stop = new();
    private readonly Func<byte[], CancellationToken, Task> send;
    // Speak of a choice of video size; null when the room has not been wired to the call,
    // which a test does.
    private readonly Func<int, int, CancellationToken, Task>? say;
    // Say you are taking pictures for this call, or are not, once when you join or when that
    // changes; null where a test does not wire it.
    private readonly Func<bool, CancellationToken, Task>? sayCamera;
    private bool? cameraSaid;
    private long cameraWords;
    // What a group call adds on top: the call, so the rest is not taken for a second call between two,
    // and a stream of yours per bitrate the room hears for.
    private readonly GroupSend? group;
    private readonly Viewports viewports;
    private (int, int)? said;
    private volatile object? reticle;
    private readonly Func<ICamera> openCamera;
    private readonly Task sending;
    private Vp8Decoder? decoder;
    private Vp8Reassembler reassembler = new();
    private Picture? theirs;
    private Picture? mine;
    private string? trouble;
    private volatile bool camera;
    private volatile bool theyTake;
    // Cleared while Cardinal is closed for the whole room, so that the call keeps its microphone and
    // nothing that could be seen: a picture decoded for a window you cannot see is a copy of someone's
    // hand taken for no reason.
    private volatile bool showing;
    // Starts decoding afresh once the window is shown again, because the room has gone on while
    // the window was closed and the last frame is of a moment that is past.
    private volatile bool restart;
    private readonly object hearing = new();
    private readonly Stopwatch clock = Stopwatch.StartNew();
    private readonly Dictionary<Id, TimeSpan> unseen = new();
    private long sent;
    private long shown;
    private long pictures;
    private long cameHidden;
    /// <summary>
    /// Slot 0 is small and slot 1 is large. A 1 means the next frame of that size should be a key.
    /// </summary>
    private readonly int[] keyWanted = new int[2];
    private long keysAsked;
    private long keysMade;
    // Each of somebody else's pictures as it reaches this computer, by the face's size, for a group
    // call. There is one decoder per size per person, so the two sizes of the same face do not
    // take turns on one of them.
    private readonly Dictionary<(Id, int), Incoming> incoming = new();
    // The newest picture each face has arrived as.
    private readonly Dictionary<Id, Picture> newest = new();
    // The size each face was last put up at, and when, for LargerFirst.
    private readonly Dictionary<Id, (int, TimeSpan)> shownSize = new();
    // What each face was last seen doing, for Faces.Layout.
    private readonly Faces faces = new();
    /// <summary>
    /// Replaced whole by Lay and read by the send loop, so it is never changed in place.
    /// </summary>
    private volatile IReadOnlyList<(Id, int)> levels = Array.Empty<(Id, int)>();
    private readonly Dictionary<Id, int> levelsSaid = new();
    // How many of a person's pictures were shown, by size.
    private readonly Dictionary<Id, long[]> shownOf = new();
    private readonly ConcurrentQueue<(Id, int)> keysToAsk = new();
    private readonly long[] sentOf = new long[2];
    private bool decoderFailed;

    public CallVideo(Func<byte[], CancellationToken, Task> send, Func<ICamera> openCamera,
        Func<int, int, CancellationToken, Task>? say = null, Viewports? viewports = null,
        GroupSend? group = null, Func<bool, CancellationToken, Task>? sayCamera = null)
    {
        this.send = send;
        this.sayCamera = sayCamera;
        this.openCamera = openCamera;
        this.say = say;
        this.group = group;
        this.viewports = viewports ?? new Viewports(null);
        sending = Task.Run(SendAsync);
    }

    // Whether this is a call with faces on it, so the rest of Cardinal knows to reach the call the
    // room is in rather than the one between the two it is with.
    public bool Group => group != null;

    public bool Camera { get => camera; set => camera = value; }
    public bool TheyTake { get => theyTake; set => theyTake = value; }
    public long CameHidden => Interlocked.Read(ref cameHidden);

    // Whether the call's picture is decoded and shown at all, which the window is for.
    public bool Showing
    {
        get => showing;
        set
        {
            // Only a change from hidden to shown sets a restart. Setting true twice in a row does
            // not.
            if (value && !showing) restart = true;
            showing = value;
        }
    }

    // The pictures that arrived while the window was closed, whoever they were from, so the call can
    // say that a picture is there to be seen. Sorted so the line does not depend on which arrived first.
    public List<Id> SharingUnseen()
    {
        lock (hearing)
        {
            var now = clock.Elapsed;
            // While the window shows, nothing counts as unseen.
            if (showing) return new List<Id>();
            // Entries are never removed here, only left out once older. For example, one heard 1.5
            // s ago is listed and one heard 2 s ago is not.
            return unseen.Where(kv => now - kv.Value < SharingGone).Select(kv => kv.Key).Order().ToList();
        }
    }

    /// <summary>
    /// Callers hold the hearing lock. This returns false when the picture must not be decoded.
    /// </summary>
    private bool TakeIn(Id from)
    {
        if (!showing)
        {
            // The window is closed: nothing is drawn until Showing turns back on, and then
            // decoding starts afresh, because the picture it had is of the past.
            unseen[from] = clock.Elapsed;
            return false;
        }
        if (restart)
        {
            restart = false;
            unseen.Clear();
            reassembler = new Vp8Reassembler();
            decoder?.Dispose();
            decoder = null;
            foreach (var inc in incoming.Values) inc.Decoder.Dispose();
            incoming.Clear();
            // Cleared too, so a size shown before the window closed does not hold back a smaller
            // one afterwards.
            shownSize.Clear();
        }
        return true;
    }
    public long Sent => Interlocked.Read(ref sent);
    public long CameraWords => Interlocked.Read(ref cameraWords);
    public long Shown => Interlocked.Read(ref shown);
    // How many pictures the camera has been turned into.
    public long Encoded => Interlocked.Read(ref pictures);
    public long SentSmall => Interlocked.Read(ref sentOf[0]);
    public long SentLarge => Interlocked.Read(ref sentOf[1]);
    // Asked for of you, shown instead of you to somebody, and made in answer to one.
    public long KeysAsked => Interlocked.Read(ref keysAsked);
    public long KeysMade => Interlocked.Read(ref keysMade);
    public (bool, bool) Asked => (askedSmall, askedLarge);

    // How many of this person's pictures were shown, small and large.
    public (long, long) ShownOf(Id voice)
    {
        lock (hearing)
            return shownOf.TryGetValue(voice, out var c) ? (c[0], c[1]) : (0, 0);
    }

    // The picture decoded since the last time one was taken, handed out once.
    public Picture? TakeTheirs() => Interlocked.Exchange(ref theirs, null);

    // The picture of yourself, handed out once.
    public Picture? TakeMine() => Interlocked.Exchange(ref mine, null);

    // Everybody's pictures that came since the last time they were taken, of a group call.
    public Dictionary<Id, Picture> TakePictures()
    {
        lock (newest)
        {
            var n = new Dictionary<Id, Picture>(newest);
            newest.Clear();
            return n;
        }
    }

    // The rectangle them and their picture are clipped to when yours is shaped like theirs.
    // Null when there is none.
    public Crop? Reticle => reticle as Crop?;

    // Speaks the picture's size to the room, so it is this the room makes of yours.
    public async Task SayViewportAsync(double width, double height)
    {
        if (say == null) return;
        // The same shape is not said twice in a row, and a size Shape gives nothing for is not
        // said.
        if (Viewports.Shape(width, height) is not { } shape || shape == said) return;
        said = shape;
        try { await say(shape.Item1, shape.Item2, stop.Token); }
        // A call cannot be made just because the picture's size could not be said.
        catch (Exception ex) when (ex is OperationCanceledException or IOException or ObjectDisposedException)
        {
            // Forgotten so that the next call says the shape again. Any other exception reaches
            // the caller.
            said = null;
        }
    }

    // The levels wanted of each face and the key frames asked for, for a group call.
    private async Task SayGroupWordsAsync()
    {
        foreach (var (voice, size) in Faces.ToSay(levelsSaid, levels))
            await group!.Level(voice, size, stop.Token);
        // Asks are queued by whoever receives packets and sent from the send loop, once per tick.
        while (keysToAsk.TryDequeue(out var ask))
        {
            await group!.Key(ask.Item1, ask.Item2, stop.Token);
            Interlocked.Increment(ref keysAsked);
        }
    }

    // Which sizes of yours the room has asked for.
    private volatile bool askedSmall, askedLarge;

    // Takes the camera's latest picture and encodes it every time round, for as long as the
    // camera is on; a group call sends each size of it the room has asked for.
    private async Task SendAsync()
    {
        ICamera? cam = null;
        Vp8Encoder? encoder = null;
        var packetizer = new Vp8Packetizer((uint)Random.Shared.Next());
        var encoders = new Vp8Encoder?[2];
        // Each size has its own packetizer, so the two streams are numbered separately.
        var packetizers = new[] { new Vp8Packetizer((uint)Random.Shared.Next()), new Vp8Packetizer((uint)Random.Shared.Next()) };
        var clock = Stopwatch.StartNew();
        // One tick every 1/15 s, about 67 ms.
        using var tick = new PeriodicTimer(TimeSpan.FromSeconds(1.0 / Fps));
        try
        {
            while (await tick.WaitForNextTickAsync(stop.Token))
            {
                // Read once, so the value said and the value stored in cameraSaid agree.
                var on = camera;
                // Spoken whenever it turns over, and once at the start.
                if (sayCamera != null && on != cameraSaid)
                {
                    await sayCamera(on, stop.Token);
                    // cameraSaid starts null, so the first tick always says whether the camera is
                    // on.
                    cameraSaid = on;
                    Interlocked.Increment(ref cameraWords);
                }
                if (group != null)
                    await SayGroupWordsAsync();
                if (!camera)
                {
                    // Switched off: the camera is let go of rather than left on with nothing taken from it.
                    cam?.Dispose(); cam = null;
                    encoder?.Dispose(); encoder = null;
                    for (var i = 0; i < encoders.Length; i++) { encoders[i]?.Dispose(); encoders[i] = null; }
                    // Cleared so that a picture of you from before the camera went off is not
                    // shown.
                    Volatile.Write(ref mine, null);
                    continue;
                }
                if (cam == null)
                {
                    try { cam = openCamera(); }
                    catch (Exception ex) when (ex is not OperationCanceledException)
                    {
                        // This computer has no camera it can use: a call is not given up for that,
                        // the camera is turned off and the window says why.
                        cam?.Dispose(); cam = null;
                        // Turned off so the next tick releases everything instead of trying to
                        // open the camera again every tick.
                        camera = false;
                        Volatile.Write(ref trouble, "Cardinal cannot use this computer's camera, so they cannot see you.");
                        continue;
                    }
                }
                if (cam.Latest() is { } latest)
                {
                    var now = clock.Elapsed;
                    // A 90 kHz clock, so 2 s after the loop started gives 180000.
                    var stamp = (uint)(now.TotalSeconds * Vp8Packetizer.ClockRate);
                    if (group != null)
                    {
                        await SendPicturesAsync(latest, encoders, packetizers, stamp);
                    }
                    else
                    {
                    var fitted = Pictures.Fit(latest, Width, Height);
                    Volatile.Write(ref mine, Mine(fitted, viewports));
                    reticle = viewports.Reticle(Width, Height);
                    // Made only when there is somebody to send it to.
                    if (!theyTake)
                    {
                        encoder?.Dispose(); encoder = null;
                    }
                    else
                    {
                    try { encoder ??= new Vp8Encoder(Width, Height, Fps, Kbps, KeyEvery); }
                    catch (InvalidOperationException) { Volatile.Write(ref trouble, "Cardinal cannot use this computer's camera, so they cannot see you."); continue; }
                    // Never asked for a key here, so two-person key frames come only from
                    // KeyEvery.
                    if (encoder.Encode(Pictures.ToI420(fitted), false) is { } encoded)
                    {
                        Interlocked.Increment(ref pictures);
                        foreach (var packet in packetizer.Packets(encoded.Data, stamp))
                        {
                            await send(packet, stop.Token);
                            Interlocked.Increment(ref sent);
                        }
                    }
                    }
                    }
                }
            }
        }
        catch (Exception ex) when (ex is OperationCanceledException or IOException or ObjectDisposedException) { }
        finally
        {
            cam?.Dispose();
            encoder?.Dispose();
            foreach (var e in encoders) e?.Dispose();
        }
    }

    // Encodes and sends each size of your picture the room has asked for, for a group call.
    private async Task SendPicturesAsync(Picture picture, Vp8Encoder?[] encoders, Vp8Packetizer[] packetizers, uint stamp)
    {
        var fitted = Pictures.Fit(picture, GroupWidth, GroupHeight);
        Volatile.Write(ref mine, Mine(fitted, viewports));
        reticle = viewports.Reticle(GroupWidth, GroupHeight);
        // The rectangle covers the whole fitted picture.
        var whole = (0, 0, GroupWidth, GroupHeight);
        for (var i = 0; i < 2; i++)
        {
            var size = i + 1;
            if (!(size == Faces.Small ? askedSmall : askedLarge))
            {
                // A size nobody has asked for keeps no encoder running.
                encoders[i]?.Dispose(); encoders[i] = null;
                continue;
            }
            var (w, h) = Faces.EncodedSize(size, whole.Item3, whole.Item4);
            var enc = encoders[i];
            // The encoder is made again whenever EncodedSize gives a different size.
            if (enc == null || enc.Width != w || enc.Height != h)
            {
                encoders[i]?.Dispose(); encoders[i] = null;
                try { encoders[i] = new Vp8Encoder(w, h, Fps, size == Faces.Large ? LargeKbps : SmallKbps, KeyEvery); }
                catch (InvalidOperationException) { Volatile.Write(ref trouble, "Cardinal cannot use this computer's camera, so they cannot see you."); continue; }
                // A pending ask is dropped, since a new encoder's first frame is a key frame
                // anyway.
                Volatile.Write(ref keyWanted[i], 0);
            }
            // Exchange clears the ask, so one HeardKey yields one forced key frame.
            var wantKey = Interlocked.Exchange(ref keyWanted[i], 0) == 1;
            if (encoders[i]!.Encode(Pictures.ToI420(Pictures.Scaled(fitted, whole, w, h)), wantKey) is { } e)
            {
                // Counts only forced key frames, not the ones KeyEvery makes.
                if (wantKey) Interlocked.Increment(ref keysMade);
                Interlocked.Increment(ref pictures);
                foreach (var p in packetizers[i].Packets(e.Data, stamp))
                {
                    await group!.Picture(p, size, stop.Token);
                    Interlocked.Increment(ref sent);
                    Interlocked.Increment(ref sentOf[i]);
                }
            }
        }
    }

    // The copy of your own picture, cut down to the share under the viewports and capped at MineLongest.
    public static Picture Mine(Picture sent, Viewports viewports)
    {
        var (x, y, w, h) = viewports.Union(sent.Width, sent.Height).In(sent.Width, sent.Height);
        var (shrunkW, shrunkH) = Pictures.Within(w, h, MineLongest);
        return Pictures.Scaled(sent, (x, y, w, h), shrunkW, shrunkH);
    }

    public async ValueTask DisposeAsync()
    {
        // The send loop is stopped and awaited first, so it releases the camera and encoders
        // before the decoders are disposed.
        await stop.CancelAsync();
        await sending;
        lock (hearing)
        {
            decoder?.Dispose(); decoder = null;
            foreach (var inc in incoming.Values) inc.Decoder.Dispose();
            incoming.Clear();
        }
    }

    // Somebody's picture as it is reaching this computer, one stream per size, in its own decoder,
    // because the decoder keeps the picture it was last sent a whole for, and the two streams
    // number their pictures separately.
    private sealed class Incoming(Vp8Decoder decoder, TimeSpan now)
    {
        public readonly Vp8Decoder Decoder = decoder;
        public readonly Vp8Reassembler Reassembler = new();
        // The number the last packet of the stream was numbered with, and when a key frame was
        // last asked for, so the rate of it can be kept.
        public ushort? Seq;
        public TimeSpan? KeyAsked;
        public TimeSpan Came = now;
    }
    // Somebody's viewport, heard.
    public void HeardViewport(Id from, long width, long height)
    {
        viewports.Heard(from, width, height);
        if (group != null && from.Length > 0)
            faces.Heard(from, clock.Elapsed);
    }

    // What a face was last doing, kept for the layout.
    public void Spoke(Id voice)
    {
        if (group != null && voice.Length > 0)
            faces.Spoke(voice, 0.02, clock.Elapsed);
    }

    public string? TakeTrouble() => Interlocked.Exchange(ref trouble, null);

    // Asking for one of everybody's own sizes of yours, heard.
    public void HeardAsked(bool small, bool large)
    {
        askedSmall = small; askedLarge = large;
    }

    public void Heard(byte[] packet)
    {
        lock (hearing)
        {
            // Checked under the lock DisposeAsync takes after cancelling, so nothing decodes with
            // a decoder that has been disposed.
            if (stop.IsCancellationRequested) return;
            if (!showing)
            {
                // Counted only. The picture is not decoded or kept.
                Interlocked.Increment(ref cameHidden);
                return;
            }
            // Showing was checked just above, so this only applies a pending restart.
            TakeIn(Id.None);
            foreach (var frame in reassembler.Push(packet))
            {
                // If a decoder cannot be made, the rest of this packet is dropped, and the next
                // packet tries again since decoder is still null.
                try { decoder ??= new Vp8Decoder(); }
                catch (Exception ex) when (ex is InvalidOperationException or DllNotFoundException) { return; }
                if (decoder.Decode(frame.Data) is { } picture)
                {
                    Volatile.Write(ref theirs, picture);
                    Interlocked.Increment(ref shown);
                }
            }
        }
    }

    // One of somebody's pictures, of the size named; anything but a group call is heard of as
    // the call between two.
    public void Heard(Id from, int size, byte[] packet)
    {
        if (group == null)
        {
            Heard(packet);
            return;
        }
        // Empty ids and sizes other than 1 or 2 are dropped.
        if (from.Length > 0 && size is Faces.Small or Faces.Large)
            HeardPicture(from, size, packet);
    }

    // Somebody's picture in a group call, heard.
    private void HeardPicture(Id from, int size, byte[] packet)
    {
        lock (hearing)
        {
            if (stop.IsCancellationRequested) return;
            var now = clock.Elapsed;
            faces.Heard(from, now);
            if (!TakeIn(from)) return;
            // A stream silent for StreamGone loses its decoder. If it comes back, it starts with a
            // new decoder and, since Seq is unset, a key frame ask.
            foreach (var gone in incoming.Where(kv => now - kv.Value.Came >= StreamGone).Select(kv => kv.Key).ToList())
            {
                incoming[gone].Decoder.Dispose();
                incoming.Remove(gone);
            }
            if (!incoming.TryGetValue((from, size), out var inc))
            {
                // Once a decoder could not be made, group pictures are dropped from then on and
                // never retried.
                if (decoderFailed) return;
                try { inc = new Incoming(new Vp8Decoder(), now); }
                catch (Exception ex) when (ex is InvalidOperationException or DllNotFoundException)
                {
                    decoderFailed = true;
                    return;
                }
                incoming[(from, size)] = inc;
            }
            inc.Came = now;
            // Bytes 2 and 3 are read as a big-endian sequence number; a packet under 12 bytes is
            // too short for the full header, so it carries no number.
            ushort? seq = packet.Length < 12 ? null : (ushort)(packet[2] << 8 | packet[3]);
            // The first packet of a stream counts as a loss, so the new decoder gets a key frame
            // asked for. After that, a packet without a number counts as no loss.
            var lost = inc.Seq is { } prev ? seq is { } next && Faces.LostBetween(prev, next) : true;
            // A short packet leaves the last number in place, so the next real one is still
            // compared against it.
            if (seq != null) inc.Seq = seq;
            // At most one key frame is asked per stream per KeyAskEvery, however many packets go
            // missing. For example, losses at 3.2 s and 3.9 s ask once, and a loss at 4.3 s asks
            // again.
            if (lost && (inc.KeyAsked is not { } asked || now - asked >= KeyAskEvery))
            {
                inc.KeyAsked = now;
                keysToAsk.Enqueue((from, size));
            }
            foreach (var frame in inc.Reassembler.Push(packet))
            {
                if (inc.Decoder.Decode(frame.Data) is not { } picture) continue;
                // A smaller copy does not replace a larger one shown a moment ago.
                if (shownSize.TryGetValue(from, out var shownAt) && size < shownAt.Item1 && now - shownAt.Item2 < LargerFirst) continue;
                shownSize[from] = (size, now);
                // TakePictures locks only newest, not hearing, so this map has its own lock.
                lock (newest) newest[from] = picture;
                if (!shownOf.TryGetValue(from, out var counts)) shownOf[from] = counts = new long[2];
                // Size 1 counts in slot 0 and size 2 in slot 1.
                counts[size - 1]++;
                Interlocked.Increment(ref shown);
            }
        }
    }

    // Somebody pinned their own frame: bumped to the front of the order they are shown in.
    public void Pin(Id voice)
    {
        faces.Pin(voice);
    }

    // Who the call is between, and how much of each to show, for the whole window.
    public FacesLayout Lay(double width, double height, int most, bool metered)
    {
        var layout = faces.Layout(width, height, most, metered ? Faces.Small : Faces.Large, clock.Elapsed);
        // Turned away, so there is no picture; the levels are put to nothing rather than kept
        // stale, so what comes when the window shows again is right.
        levels = showing ? layout.Levels() : layout.Levels().Select(l => (l.Item1, 0)).ToList();
        return layout;
    }

    // Somebody's key for your picture, heard: the next one made of the size is a key.
    public void HeardKey(int size)
    {
        // Any other size is ignored.
        if (size is Faces.Small or Faces.Large) Volatile.Write(ref keyWanted[size - 1], 1);
    }
}
