using System.Text;

namespace Cardinal.Core;

/// <summary>The names of the draft formats, and the framing of VP8 video.</summary>
public static class Formats
{
    /// <summary>The name a draft format carries: a hash of its short name.</summary>
    public static byte[] DraftName(string shortName) => Blake3.Hash(Encoding.UTF8.GetBytes("cardinal draft format: " + shortName));
    /// <summary><see cref="DraftName"/>, as the lower-case hex the draft names are given in.</summary>
    public static string Draft(string shortName) => Convert.ToHexStringLower(DraftName(shortName));

    /// <summary>An audio draft's draft format.</summary>
    public const string Voice = "voice 1";
    /// <summary>A video draft's draft format: the sender's frames, VP8.</summary>
    public const string Video = "video vp8 1";

    /// <summary>The draft name of <see cref="Video"/>.</summary>
    public static readonly byte[] VideoName = DraftName(Video);
    /// <summary><see cref="VideoName"/> as the lower-case hex draft names are carried in.</summary>
    public static readonly string VideoHex = Draft(Video);
}

/// <summary>One VP8 frame: the codec's own output, one whole frame a unit, and <see cref="Key"/> whether it is a key frame.</summary>
/// <param name="Timestamp">The sender's own clock, ticking with the frames rather than the wall.</param>
public sealed record Vp8Frame(uint Timestamp, bool Key, byte[] Data);

/// <summary>Carries VP8 frames over RTP as RFC 7741 describes. No encoder sits here: what needs doing is the framing, which
/// is the same bytes on every platform and so worth writing once.</summary>
public sealed class Vp8Packetizer
{
    /// <summary>The payload type VP8 is sent under.</summary>
    public const int PayloadType = 96;
    /// <summary>RTP's video clock, 90 kHz.</summary>
    public const int ClockRate = 90000;
    /// <summary>The most bytes in one packet, the 12-byte RTP header and the four-byte VP8 one included.</summary>
    public const int MostBytes = 1000;
    const int Header = 12, Descriptor = 4;

    ushort seq;
    /// <summary>Next picture id, the 15-bit one RFC 7741 numbers pictures by.</summary>
    ushort picture;
    public uint Ssrc { get; }

    public Vp8Packetizer(uint ssrc)
    {
        Ssrc = ssrc;
        // Both counters start at a random point. The picture id is drawn below 32768 so it fits
        // its 15 bits.
        seq = (ushort)Random.Shared.Next(65536);
        picture = (ushort)Random.Shared.Next(32768);
    }

    /// <summary>The packets carrying <paramref name="frame"/>, in order: each at most <see cref="MostBytes"/>, the first and
    /// last flagged so, and every one of the frame's carrying its <c>timestamp</c>.</summary>
    public List<byte[]> Packets(byte[] frame, uint timestamp)
    {
        // 1000 - 12 - 4 leaves 984 payload bytes, so a 2000-byte frame goes as 984, 984 and 32.
        var room = MostBytes - Header - Descriptor;
        var packets = new List<byte[]>();
        // The loop runs at least once, so an empty frame still yields one 16-byte packet, flagged
        // both first and last.
        for (var at = 0; ;)
        {
            var take = Math.Min(room, frame.Length - at);
            var last = at + take == frame.Length;
            var p = new byte[Header + Descriptor + take];
            // Version 2, with no padding, extension or CSRCs. Parse reads the header this way.
            p[0] = 0x80;
            // The marker bit is set on the frame's last packet only.
            p[1] = (byte)((last ? 0x80 : 0) | PayloadType);
            p[2] = (byte)(seq >> 8); p[3] = (byte)seq;
            p[4] = (byte)(timestamp >> 24); p[5] = (byte)(timestamp >> 16); p[6] = (byte)(timestamp >> 8); p[7] = (byte)timestamp;
            p[8] = (byte)(Ssrc >> 24); p[9] = (byte)(Ssrc >> 16); p[10] = (byte)(Ssrc >> 8); p[11] = (byte)Ssrc;
            // X is always set, S only on the first packet. The partition index is left 0, which is
            // what the reassembler takes as a frame start.
            p[Header] = (byte)(0x80 | (at == 0 ? 0x10 : 0));
            p[13] = 0x80;
            // M marks the picture id as 15 bits. Its high 7 bits go here, since shift binds
            // tighter than or.
            p[14] = (byte)(0x80 | picture >> 8);
            p[15] = (byte)picture;
            Array.Copy(frame, at, p, Header + Descriptor, take);
            packets.Add(p);
            // Wraps from 65535 to 0, as RTP sequence numbers do.
            seq++;
            at += take;
            if (at == frame.Length)
                break;
        }
        // Advances once per frame, not per packet, and wraps within 15 bits.
        picture = (ushort)((picture + 1) & 0x7FFF);
        return packets;
    }
}

/// <summary>Takes RTP apart into frames again, in order and without repeats, tolerating what the network does to packets in
/// flight and giving up on a frame that loses part. The counterpart of <see cref="Vp8Packetizer"/>.
///
/// A frame is every packet carrying one timestamp: the packetizer flags the ends, and packets that were reordered are found by
/// their numbers. A frame whose packets never all arrive is passed over, and what follows waits for a key frame.</summary>
public sealed class Vp8Reassembler
{
    sealed record Part(uint Timestamp, bool Start, bool Marker, byte[] Data);

    /// <summary>The packets there are, in sequence-number order.</summary>
    readonly SortedDictionary<long, Part> held = new();
    /// <summary>How many packets past what was last given a gap is waited on before it is taken as lost.</summary>
    public const int Reorder = 24;
    /// <summary>How far a sequence number may jump from the newest held before the stream is taken as starting again.</summary>
    const int Far = 3000;
    /// <summary>
    /// Sequence numbers widened to 64 bits, so order holds across the 16-bit wrap.
    /// </summary>
    long? highest, givenTo;
    uint? ssrc;

    /// <summary>How many times a gap in the frames made this wait for a key frame.</summary>
    public int Lost { get; private set; }

    public List<Vp8Frame> Push(ReadOnlySpan<byte> packet)
    {
        var got = new List<Vp8Frame>();
        // Packets too short, of another version or of another payload type yield nothing.
        if (!Parse(packet, out var rawSeq, out var source, out var part))
            return got;
        // A new SSRC is a new stream. Everything held is dropped, and a key frame is awaited.
        if (ssrc != source)
        {
            Reset();
            ssrc = source;
        }
        long seq;
        if (highest is { } top)
        {
            // d is the 16-bit sequence number's signed distance from the newest: newest 65535 and
            // rawSeq 2 give d = 3, so seq becomes 65538.
            var d = (short)(ushort)(rawSeq - (ushort)top);
            seq = top + d;
            // A jump over 3000 either way is taken as a restart, with numbering begun from the raw
            // number.
            if (Math.Abs((int)d) > Far)
            {
                Reset();
                ssrc = source;
                seq = rawSeq;
            }
        }
        else seq = rawSeq;
        // Packets at or before what was already handed over are late or repeated, and are dropped.
        // A repeat of one still held replaces it.
        if (givenTo is { } old && seq <= old)
            return got;
        held[seq] = part!;
        if (highest is not { } n || seq > n)
            highest = seq;
        // One packet may complete several frames, so all that are ready are taken.
        for (Vp8Frame? frame; (frame = Next()) != null; got.Add(frame)) { }
        // Bounds memory at 1024 held packets, dropping the oldest first.
        while (held.Count > 1024)
            held.Remove(held.Keys.First());
        return got;
    }

    void Reset() { held.Clear(); highest = null; givenTo = null; needKey = true; }

    /// <summary>The oldest frame that can be taken whole, in order and without repeats. A frame after a gap waits while the
    /// packets held reach less than <see cref="Reorder"/> past what was given, unless it is a key frame with nothing held
    /// before it; after a loss, frames are passed over until a key frame.</summary>
    Vp8Frame? Next()
    {
        for (;;)
        {
            var found = FirstWhole();
            if (found is null)
                return null;
            var (seq, end, frame) = found.Value;
            // Before anything has been given, every frame counts as after a gap.
            var gap = givenTo is { } g ? g + 1 != seq : true;
            var before = held.Keys.First() < seq;
            var from = givenTo is { } old ? old : held.Keys.First() - 1;
            // For example, with 100 given and a frame starting at 103, it waits until the highest
            // held reaches 124.
            if (gap && (before || !frame.Key)
                && highest is { } n && n - from < Reorder)
                return null;
            // The first frame after a reset is not counted as a loss, nor is a gap met while a key
            // frame is already awaited.
            if (gap && givenTo != null && !needKey)
            {
                Lost++;
                needKey = true;
            }
            // Older packets that never made a whole frame go too.
            foreach (var k in held.Keys.Where(k => k <= end).ToList())
                held.Remove(k);
            givenTo = end;
            // A non-key frame after a loss is discarded here, and the loop tries the next.
            if (!needKey || frame.Key)
            {
                needKey = false;
                return frame;
            }
        }
    }

    /// <summary>The oldest frame whose packets are all held, as its first and last sequence numbers and the bytes. Whether to
    /// take it as is another question: see <see cref="Next"/>.</summary>
    (long, long, Vp8Frame)? FirstWhole()
    {
        long? started = null;
        long run = 0;
        foreach (var (seq, part) in held)
        {
            if (part.Start)
            {
                started = seq;
                run = seq;
            }
            // A run breaks on a missing number or a changed timestamp. It restarts only at a
            // packet flagged as a start.
            if (started == null || seq != run || part.Timestamp != held[started.Value].Timestamp)
            {
                started = null;
                continue;
            }
            run = seq + 1;
            if (!part.Marker)
                continue;
            var got = new List<byte[]>();
            for (var s = started.Value; s <= seq; s++)
                got.Add(held[s].Data);
            var data = got.SelectMany(x => x).ToArray();
            // In VP8's own header, bit 0 of the first byte is clear on a key frame. An empty frame
            // is never taken as one.
            var key = data.Length > 0 && (data[0] & 1) == 0;
            return (started.Value, seq, new Vp8Frame(part.Timestamp, key, data));
        }
        return null;
    }

    /// <summary>True until a key frame is handed over: no frame may be predicted on one that was not decoded, nor on one of
    /// another stream.</summary>
    bool needKey = true;

    /// <summary>The packet's number in the stream's own sequence, the bytes a frame is taken from, and whether its frame ends
    /// with it.</summary>
    static bool Parse(ReadOnlySpan<byte> p, out ushort seq, out uint ssrc, out Part? part)
    {
        seq = 0; ssrc = 0; part = null;
        // 13 bytes is the RTP header plus one descriptor byte.
        if (p.Length < 13 || p[0] >> 6 != 2 || (p[1] & 0x7F) != Vp8Packetizer.PayloadType)
            return false;
        var end = p.Length;
        // With padding set, the last byte counts the padding bytes to drop.
        if ((p[0] & 0x20) != 0)
            end -= p[^1];
        // Skips any CSRCs, 4 bytes each.
        var at = 12 + 4 * (p[0] & 0xF);
        if ((p[0] & 0x10) != 0)
        {
            if (at + 4 > end)
                return false;
            // The extension header is 4 bytes, then its length in 32-bit words.
            at += 4 + 4 * (p[at + 2] << 8 | p[at + 3]);
        }
        if (at >= end)
            return false;
        var descriptor = p[at];
        // Only the start of partition 0 starts a frame.
        var start = (descriptor & 0x10) != 0 && (descriptor & 7) == 0;
        at++;
        if ((descriptor & 0x80) != 0)
        {
            if (at >= end)
                return false;
            var ext = p[at];
            at++;
            if ((ext & 0x80) != 0)
            {
                if (at >= end)
                    return false;
                // The picture id is 2 bytes when its own top bit is set, otherwise 1.
                at += (p[at] & 0x80) != 0 ? 2 : 1;
            }
            if ((ext & 0x40) != 0) at++;
            // T and K share one byte.
            if ((ext & 0x30) != 0) at++;
        }
        // Equal is allowed, giving an empty payload.
        if (at > end)
            return false;
        seq = (ushort)(p[2] << 8 | p[3]);
        var ts = (uint)p[4] << 24 | (uint)p[5] << 16 | (uint)p[6] << 8 | p[7];
        ssrc = (uint)p[8] << 24 | (uint)p[9] << 16 | (uint)p[10] << 8 | p[11];
        part = new Part(ts, start, (p[1] & 0x80) != 0, p[at..end].ToArray());
        return true;
    }
}
