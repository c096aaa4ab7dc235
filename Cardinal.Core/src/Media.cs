using System;
using System.Collections.Generic;
using System.Linq;
using Concentus;

namespace Cardinal.Core;

/// <summary>
/// Puts one caller's numbered packets back in order: a pass-through except while more than
/// <see cref="WaitForLost"/> are held ahead of a gap, when the gap is given up as lost. A jump of
/// more than <see cref="Far"/> starts over, unless it is a few stray old packets.
/// </summary>
public sealed class Jitter
{
    readonly bool spurts;
    const int WaitForLost = 3;
    const uint Far = 50;
    readonly SortedDictionary<uint, byte[]> held = new();
    uint? next;
    (uint Seq, int Count) behind;

    public Jitter(bool spurts = false)
    {
        this.spurts = spurts;
    }

    public List<byte[]?> Push(uint seq, byte[] frame)
    {
        var given = new List<byte[]?>();
        // Distance is larger minus smaller so the unsigned subtraction cannot wrap. A forward jump
        // past Far always starts over.
        if (next is { } at && Math.Max(seq, at) - Math.Min(seq, at) > Far)
        {
            // Example: with next at 100, old packets 10, 11 and 12 are dropped, and 13, the fourth
            // in a row, starts over from 13. A break in the run counts from one again. In spurts
            // mode any far jump starts over at once.
            if (!spurts && seq < at)
            {
                // A run of old packets in a row is taken as the caller starting again.
                behind = behind.Count > 0 && seq == behind.Seq + 1 ? (seq, behind.Count + 1) : (seq, 1);
                if (behind.Count <= WaitForLost)
                    return given;
            }
            held.Clear();
            next = null;
        }
        behind = default;
        var index = next ?? seq;
        // Late or repeated packets below the next one due are dropped.
        if (seq < index)
            return given;
        held[seq] = frame;
        while (true)
        {
            if (held.Remove(index, out var code))
            {
                given.Add(code);
                index++;
            }
            else if (held.Count > WaitForLost)
            {
                // A real gap: skipped whole after a pause in spurts, otherwise one lost frame per packet.
                var first = held.Keys.First();
                // Example: next at 10 with 15 to 18 held goes straight to 15 in spurts mode, but
                // otherwise gives five lost frames for 10 to 14 first. A gap of three or fewer
                // always comes out as lost frames.
                if (spurts && first - index > WaitForLost)
                    index = first;
                else
                {
                    given.Add(null);
                    index++;
                }
            }
            else
                break;
        }
        next = index;
        return given;
    }
}

/// <summary>
/// Turns one caller's numbered arrivals into the run of frames the mixer plays, and counts
/// the frames that were lost and concealed in <see cref="Lost"/>.
/// Owns the decoder for one origin's audio.
/// </summary>
public sealed class Voice
{
    readonly IOpusDecoder decoder;
    readonly Jitter jitter;

    public Voice(bool spurts)
    {
        // 48 kHz mono, so the 960-sample buffer below holds 20 ms.
        decoder = OpusCodecFactory.CreateDecoder(CallLine.Rate, 1);
        jitter = new Jitter(spurts);
    }

    public int Frames { get; private set; }
    public int Lost { get; private set; }

    /// <summary>A missing frame is one that was lost: concealed by the decoder and counted.</summary>
    public List<short[]> Take(uint seq, byte[] packet)
    {
        var blocks = new List<short[]>();
        foreach (var code in jitter.Push(seq, packet))
        {
            var pcm = new short[CallLine.FrameSamples];
            int n;
            try
            {
                // An empty input asks the decoder to conceal the lost frame; false leaves forward
                // error correction unused.
                n = decoder.Decode(code ?? [], pcm, CallLine.FrameSamples, false);
            }
            catch (Exception ex) when (ex is not OutOfMemoryException)
            {
                // A packet that fails to decode is dropped and counted in neither Frames nor Lost.
                continue;
            }
            if (n <= 0) continue;
            // Concealed frames are counted in Lost and in Frames both.
            if (code is null) Lost++;
            Frames++;
            blocks.Add(pcm[..n]);
        }
        return blocks;
    }
}

/// <summary>
/// Keeps a person's speaking mark alight across a pause or a breath, <see cref="Hangover"/>
/// quiet frames, and holds the <see cref="Before"/> frames ahead of its onset so they are
/// given out with it.
/// </summary>
public sealed class Speaking
{
    // Below any talking into anything short of a room, well clear of microphone noise.
    public const double Threshold = 200;
    /// <summary>
    /// Counted in frames, not time: with 960-sample frames at 48 kHz, 300 ms.
    /// </summary>
    public const int Hangover = 15;
    public const int Before = 2;

    int left;
    readonly Queue<short[]> held = new();

    public List<short[]> Take(short[] frame)
    {
        if (Loud(frame))
        {
            left = Hangover;
            // Held frames come out first, in order, ahead of the loud one.
            var taken = held.ToList();
            held.Clear();
            taken.Add(frame);
            return taken;
        }
        if (left > 0)
        {
            left--;
            return [frame];
        }
        // Only the last Before quiet frames are kept; older ones are never given out.
        held.Enqueue(frame);
        if (held.Count > Before)
            held.Dequeue();
        return [];
    }

    public static bool Loud(short[] frame)
    {
        if (frame.Length == 0) return false;
        double sum = 0;
        foreach (var sample in frame)
            sum += (double)sample * sample;
        // Example: every sample at 300 is loud; every sample at 100 is quiet.
        return Math.Sqrt(sum / frame.Length) > Threshold;
    }
}

/// <summary>
/// Many origins' audio mixed into one stream, for one device's speakers. Each origin starts
/// playing once <see cref="Ready"/> of it has arrived, or once a read finds nothing added since
/// the last one, and its queue is bounded at <see cref="MostHeld"/>.
/// </summary>
/// <remarks>
/// Locked, since audio is added as it arrives while the platform's audio thread reads.
/// </remarks>
public sealed class Mixer
{
    public const int Ready = 3840;  // 80 ms
    public const int MostHeld = 14400;  // 300 ms
    const int Watch = 48000;  // how long, in samples, an origin's least queued is watched over.

    // Per origin: what has arrived, not yet played, and whether it has started playing yet.
    readonly Dictionary<Id, Held> voices = [];
    readonly object guard = new();

    sealed class Held
    {
        public readonly Queue<short[]> Frames = new();
        public int Offset, Count;  // into the front of Frames, and what of all of them is unplayed.
        /// <summary>
        /// Added is set by each Add and cleared by each Read.
        /// </summary>
        public bool Playing, Added;
        public int Least = int.MaxValue, Taken;  // of Count over Watch, since it last let go of enough.

        /// <summary>Lets go of up to n samples from the front.</summary>
        public void Drop(int n)
        {
            while (n > 0 && Frames.TryPeek(out var f))
            {
                var used = Math.Min(f.Length - Offset, n);
                Offset += used;
                Count -= used;
                n -= used;
                if (Offset == f.Length) { Frames.Dequeue(); Offset = 0; }
            }
        }
    }

    /// <summary>How much audio is waiting on one origin but has not been played.</summary>
    public int Waiting(Id voice)
    {
        lock (guard) return voices.TryGetValue(voice, out var h) ? h.Count : 0;
    }

    public int Voices
    {
        get
        {
            lock (guard) return voices.Count;
        }
    }

    /// <summary>One origin's audio coming in, queued behind whatever is already to be played.</summary>
    public void Add(Id voice, short[] pcm)
    {
        // An empty add would only set Added and hold a waiting origin back a read.
        if (pcm.Length == 0) return;
        lock (guard)
        {
            if (!voices.TryGetValue(voice, out var h)) voices[voice] = h = new Held();
            h.Frames.Enqueue(pcm);
            h.Count += pcm.Length;
            h.Added = true;
            // Beyond the bound, the oldest frames go.
            while (h.Count > MostHeld)
            {
                var f = h.Frames.Dequeue();
                // The front frame may be partly played, so only its unplayed part comes off Count.
                // Example: fifteen 960-sample frames make 14400 and fit; a sixteenth drops the
                // oldest.
                h.Count -= f.Length - h.Offset;
                h.Offset = 0;
            }
        }
    }

    /// <summary>Every origin is added into one frame together, each held until there is <see cref="Ready"/> of it to play.</summary>
    /// <remarks>An origin short of <see cref="Ready"/> starts anyway once a read finds nothing added to it since the previous read.</remarks>
    public void Read(Span<short> into)
    {
        var n = into.Length;
        lock (guard)
        {
            // Summed in int so several loud origins do not wrap before the clamp below.
            var sum = new int[n];
            foreach (var h in voices.Values)
            {
                // Example: 1920 samples queued and just added waits this read; if nothing arrives
                // before the next read, it starts then.
                if (!h.Playing && h.Count < Ready && (h.Count == 0 || h.Added))
                {
                    h.Added = false;
                    continue;
                }
                h.Playing = true;
                h.Added = false;
                var take = 0;
                // An origin with less than n queued adds only what it has; the rest of the frame
                // gets nothing from it.
                while (take < n && h.Frames.TryPeek(out var f))
                {
                    var used = Math.Min(f.Length - h.Offset, n - take);
                    for (var i = 0; i < used; i++)
                        sum[take + i] += f[h.Offset + i];
                    take += used;
                    h.Offset += used;
                    h.Count -= used;
                    if (h.Offset == f.Length) { h.Frames.Dequeue(); h.Offset = 0; }
                }
                // The least left queued over Watch: what stays more than 100 ms queued all that
                // time is only running late, and is cut back to Ready.
                h.Least = Math.Min(h.Least, h.Count);
                h.Taken += n;
                if (h.Taken >= Watch)
                {
                    // 4800 is 100 ms at 48 kHz. Example: a least of 6000 over the second drops
                    // 2160 from the front; the count was never below the least, so at least Ready
                    // stays.
                    if (h.Least > 4800) h.Drop(h.Least - Ready);
                    h.Least = int.MaxValue;
                    h.Taken = 0;
                }
                // Run dry: held back again until there is enough to play.
                if (h.Count == 0) { h.Playing = false; h.Least = int.MaxValue; h.Taken = 0; }
            }
            for (var i = 0; i < n; i++)
                into[i] = (short)Math.Clamp(sum[i], short.MinValue, short.MaxValue);
        }
    }
}
