using Concentus;
using Concentus.Enums;

namespace Cardinal.Core;

/// <summary>
/// A call over the <c>call-media</c> conversation, on its own connection.
///
/// Built on <see cref="Connection"/>: the byte transport and the framing are that
/// file's business, this file's is the record and the listening loop. <see
/// cref="SendAsync"/> speaks a person's voice as small coded audio records, each
/// led by a sequence number. <see cref="ListenAsync(MediaHeard, CancellationToken)"/>
/// is the one loop that demultiplexes the records by who each is from and plays
/// the audio of each voice through its own <see cref="Voice"/>.
/// </summary>
public sealed class CallLine : IAsyncDisposable
{
    public const int Rate = 48000;
    public const int FrameSamples = 960;          // 20 ms of PCM the codec takes

    private readonly Connection stream;
    private readonly bool group;
    private readonly IOpusEncoder encoder;

    /// <summary>
    /// Written big-endian ahead of every audio frame. It starts at 0 and, in the default unchecked
    /// context, wraps to 0 after uint.MaxValue.
    /// </summary>
    private uint seq;
    /// <summary>
    /// One Voice per sender, created the first time that sender's audio arrives and kept for the
    /// life of the call. Only the listening loop adds to it.
    /// </summary>
    private readonly Dictionary<Id, Voice> voices = [];

    // Sends are serialised: every record is written through this one gate.
    private readonly Speaking speaking = new();
    private readonly SemaphoreSlim writing = new(1, 1);

    private CallLine(Connection stream, bool group)
    {
        this.stream = stream;
        this.group = group;
        // Mono, 48 kHz, tuned for speech, so whatever SendAsync is given must be one channel at
        // this rate.
        encoder = OpusCodecFactory.CreateEncoder(Rate, 1, OpusApplication.OPUS_APPLICATION_VOIP);
        encoder.Bitrate = 32000;
    }

    public int Frames => voices.Values.Sum(v => v.Frames);
    public int Lost => voices.Values.Sum(v => v.Lost);
    public int Voices => voices.Count;

    // Open the call-media conversation and turn this connection into a call.
    public static async Task<CallLine> OpenAsync(
        ServiceLink service, bool group = false, CancellationToken ct = default)
        => new(
            await service.StreamAsync<Typed.Done>(new Typed.Asks.CallMedia(), ct),
            group);

    /// <summary>
    /// Send what a person just said. Alone, that is this frame of it; in a party,
    /// what is actually sent is what <see cref="Speaking"/> makes of it. The caller
    /// does not branch on whether it is a party.
    /// </summary>
    public async Task SendAsync(short[] samples, CancellationToken ct = default)
    {
        // Alone, every call sends exactly one frame. In a party Speaking decides, and may send
        // none or several.
        if (!group)
        {
            await SendFrameAsync(samples, ct);
            return;
        }

        foreach (var bit in speaking.Take(samples))
            await SendFrameAsync(bit, ct);
    }

    private async Task SendFrameAsync(short[] samples, CancellationToken ct)
    {
        // Room for one coded frame. At 32 kbit/s a 20 ms frame averages 32000 × 0.02 / 8 = 80
        // bytes, well under 400.
        var bytes = new byte[400];
        // Exactly FrameSamples are coded per call, so samples must hold at least 960.
        var size = encoder.Encode(samples, FrameSamples, bytes, bytes.Length);

        // The sequence number precedes the audio, and is what orders a party's
        // hearing of it.
        var payload = new byte[4 + size];
        // Most significant byte first, so seq 258 goes out as 00 00 01 02. This is the order the
        // listening loop reads it back in.
        payload[0] = (byte)(seq >> 24);
        payload[1] = (byte)(seq >> 16);
        payload[2] = (byte)(seq >> 8);
        payload[3] = (byte)seq;
        Array.Copy(bytes, 0, payload, 4, size);
        // Advanced only after the frame is built, so each frame sent carries its own number.
        seq++;

        await WriteAsync(new Typed.Records.CallMedia.Audio(payload, null), ct);
    }

    /// <summary>
    /// Send one coded video frame. <paramref name="packet"/> is the bitstream the
    /// encoder produced, unaltered, sent in <see cref="Formats.VideoName"/> and
    /// without a size.
    /// </summary>
    public Task SendVideoAsync(byte[] packet, CancellationToken ct = default) =>
        WriteAsync(new Typed.Records.CallMedia.Frame(packet, Formats.VideoName, null, null), ct);

    /// <summary>
    /// What this end of the party has decided to see, and in how many pixels.
    /// </summary>
    public Task SendViewportAsync(int width, int height, CancellationToken ct = default) =>
        WriteAsync(new Typed.Records.CallMedia.Viewport(width, height, null), ct);

    /// <summary>
    /// Send one coded picture at <paramref name="size"/>, in
    /// <see cref="Formats.VideoName"/>.
    /// </summary>
    public Task SendPictureAsync(byte[] packet, int size, CancellationToken ct = default) =>
        WriteAsync(new Typed.Records.CallMedia.Frame(packet, Formats.VideoName, null, size), ct);

    // Static, so that what is built here is what a test builds.
    public static Typed.Records.CallMedia.Camera Camera(bool on) => new(on);

    public Task SendCameraAsync(bool on, CancellationToken ct = default) =>
        WriteAsync(Camera(on), ct);

    public Task SendLevelAsync(Id voice, int level, CancellationToken ct = default) =>
        WriteAsync(new Typed.Records.CallMedia.Level(level, voice.Bytes), ct);

    /// <summary>
    /// Ask <paramref name="voice"/> for a keyframe at <paramref name="size"/>.
    /// </summary>
    public Task SendKeyAsync(Id voice, int size, CancellationToken ct = default) =>
        WriteAsync(new Typed.Records.CallMedia.Key(voice.Bytes, size), ct);

    private async Task WriteAsync(Typed.WireRecord frame, CancellationToken ct)
    {
        // Encoded before taking the gate, so only the write itself is serialised.
        var message = Typed.Wire.EncodeMessage(frame);
        // Waited outside the try. A wait cancelled here throws without having taken the gate, and
        // so must not release it.
        await writing.WaitAsync(ct);
        try { await stream.SendAsync(message, ct); }
        finally { writing.Release(); }
    }

    /// <summary>
    /// Receive every party's audio, decode it, and hand the samples to
    /// <paramref name="play"/> as one continuous stream.
    ///
    /// <paramref name="play"/> is the whole of what this asks of the audio
    /// device: a callback that takes PCM. The callback does not ask whom it is
    /// hearing.
    /// </summary>
    public Task ListenAsync(Action<short[]> play, CancellationToken ct = default) =>
        ListenAsync((_, pcm) => play(pcm), ct);

    // Video is asked for by giving it: a caller that shows pictures passes a
    // callback, one that only plays sound does not.
    public Task ListenAsync(Action<short[]> play, Action<byte[]>? video,
        CancellationToken ct = default, Action<Id, long, long>? viewport = null) =>
        ListenAsync(
            (_, pcm) => play(pcm),
            ct,
            video,
            viewport);

    /// <summary>
    /// <paramref name="heard"/> is handed the samples together with who they are
    /// from; the caller mixes.
    /// </summary>
    public Task ListenAsync(Action<Id, short[]> heard, CancellationToken ct = default,
        Action<byte[]>? video = null,
        Action<Id, long, long>? viewport = null) =>
        ListenAsync(new MediaHeard
        {
            Sound = heard,
            Video = video is null ? null : (_, _, packet) => video(packet),
            Viewport = viewport,
        }, ct);

    /// <summary>
    /// Receive the conversation and hand each record of it to the place it belongs
    /// — what arrived, and who is asking for what — and return when the conversation
    /// ends.
    /// </summary>
    public async Task ListenAsync(MediaHeard to, CancellationToken ct = default)
    {
        // With no Sound callback the audio is still decoded, so Frames and Lost still count it.
        var heard = to.Sound ?? ((_, _) => { });
        var video = to.Video;
        var viewport = to.Viewport;

        // The loop ends when ReceiveAsync returns null, that is, when the conversation ends.
        while (await stream.ReceiveAsync(ct) is { } message)
        {
            // A record that is malformed or not as declared is dropped.
            Typed.WireRecord frame;
            try
            {
                frame = Typed.Wire.Read(message, Typed.Records.CallMedia.Kinds);
            }
            catch (Exception e) when (e is Malformed or Typed.NotAsDeclared)
            {
                continue;
            }

            if (frame is Typed.Records.CallMedia.Viewport view)
            {
                // A viewport that names no sender is reported as Id.None.
                viewport?.Invoke(VoiceOf(view.From), view.Width, view.Height);
                continue;
            }

            if (frame is Typed.Records.CallMedia.Frame videoFrame)
            {
                if (video is null) continue;
                // Frames in any other format are skipped without a callback.
                if (!videoFrame.Format.AsSpan().SequenceEqual(Formats.VideoName)) continue;
                // A size that is missing or outside 0..2 is passed on as 0.
                video(VoiceOf(videoFrame.From), videoFrame.Size is { } s and >= 0 and <= 2 ? (int)videoFrame.Size : 0, videoFrame.Frame_);
                continue;
            }

            if (frame is Typed.Records.CallMedia.Asked asked)
            {
                to.Asked?.Invoke(asked.Small, asked.Large);
                continue;
            }

            // A key that names a sender, or asks for a size outside the scales on
            // offer, is dropped.
            if (frame is Typed.Records.CallMedia.Key k && (k.From is not null || k.Size is not (Faces.Small or Faces.Large))) continue;
            // Only sizes 1 and 2 reach here, so the cast never meets a null.
            if (frame is Typed.Records.CallMedia.Key key) { to.Key?.Invoke((int)key.Size); continue; }

            if (frame is not Typed.Records.CallMedia.Audio audio) continue;

            var payload = audio.Audio_;
            // Anything shorter than 4 bytes cannot hold the sequence number. A payload of exactly
            // 4 passes an empty audio part on.
            if (payload.Length < 4) continue;

            var voice = VoiceOf(audio.From);
            if (!voices.TryGetValue(voice, out var speaker))
            {
                speaker = new Voice(voice.Length > 0);
                voices[voice] = speaker;
            }

            // The sequence number, big-endian, exactly as SendFrameAsync wrote it.
            var n = (uint)payload[0] << 24 | (uint)payload[1] << 16 | (uint)payload[2] << 8 | payload[3];

            // Voice decides how many PCM blocks this frame releases, possibly none. Each one goes
            // to heard in the order it is given.
            foreach (var pcm in speaker.Take(n, payload[4..]))
                heard(voice, pcm);
        }
    }

    /// <summary>
    /// Whose a record is: the <see cref="Id"/> its <c>from</c> bytes name, or
    /// <see cref="Id.None"/> when it names none.
    /// </summary>
    private static Id VoiceOf(byte[]? from) => from is { } bytes ? new Id(bytes) : Id.None;

    public async ValueTask DisposeAsync()
    {
        await stream.DisposeAsync();
        encoder.Dispose();
    }
}
