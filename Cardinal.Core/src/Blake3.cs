/*
 * Hashes an input of at most one 1024-byte chunk with BLAKE3. Hash cuts the input into 64-byte
 * blocks, zero-pads the last one, and passes each block to Compress with the chaining value from
 * the block before. Compress fills the 16-word state `last` in place: seven rounds of G over
 * columns and then diagonals, permuting the message words between rounds. The first eight words of
 * the final state form the 32-byte hash.
 */
namespace Cardinal.Core;
using System;

/// <summary>The BLAKE3 hash, over inputs of at most one chunk.</summary>
public static class Blake3
{
    const uint ChunkStart = 1;
    const uint ChunkEnd = 2;
    const uint Root = 8;

    /// <summary>The 32-byte BLAKE3 hash of one chunk (at most 1024 bytes).</summary>
    public static byte[] Hash(ReadOnlySpan<byte> input)
    {
        if (input.Length > 1024)
            throw new ArgumentException("only one chunk (1024 bytes) is hashed here", nameof(input));
        var cv = (uint[])Iv.Clone();
        // Empty input still yields one block, of length 0. For example, 100 bytes give (100+63)/64
        // = 2 blocks, the second holding 36 bytes.
        var blocks = Math.Max(1, (input.Length + 63) / 64);
        var last = new uint[16];
        for (var b = 0; b < blocks; b++)
        {
            var block = new byte[64];
            var piece = input.Slice(b * 64, Math.Min(64, input.Length - b * 64));
            piece.CopyTo(block);
            var words = new uint[16];
            for (var i = 0; i < 16; i++) words[i] = BitConverter.ToUInt32(block, 4 * i);
            // A lone block carries all three flags, 1|2|8 = 11, and only the final block gets the
            // root flag.
            var flags = (b == 0 ? ChunkStart : 0) | (b == blocks - 1 ? (ChunkEnd | Root) : 0);
            Compress(cv, words, (uint)piece.Length, flags, last);
            Array.Copy(last, cv, 8);
        }
        var output = new byte[32];
        for (var i = 0; i < 8; i++) BitConverter.TryWriteBytes(output.AsSpan(4 * i), last[i]);
        return output;
    }

    static readonly uint[] Iv = [0x6A09E667, 0xBB67AE85, 0x3C6EF372, 0xA54FF53A,
        0x510E527F, 0x9B05688C, 0x1F83D9AB, 0x5BE0CD19];
    static readonly int[] Permutation = [2, 6, 3, 10, 7, 0, 4, 13, 1, 11, 12, 5, 9, 14, 15, 8];

    static void Compress(uint[] cv, uint[] m, uint length, uint flags, uint[] s)
    {
        Array.Copy(cv, s, 8);
        Array.Copy(Iv, 0, s, 8, 4);
        // Words 12 and 13 hold the chunk counter, always zero for the single chunk, and word 14
        // holds the block's byte count.
        s[12] = 0; s[13] = 0; s[14] = length; s[15] = flags;
        var block = (uint[])m.Clone();
        for (var round = 0; round < 7; round++)
        {
            G(s, 0, 4, 8, 12, block[0], block[1]);
            G(s, 1, 5, 9, 13, block[2], block[3]);
            G(s, 2, 6, 10, 14, block[4], block[5]);
            G(s, 3, 7, 11, 15, block[6], block[7]);
            G(s, 0, 5, 10, 15, block[8], block[9]);
            G(s, 1, 6, 11, 12, block[10], block[11]);
            G(s, 2, 7, 8, 13, block[12], block[13]);
            G(s, 3, 4, 9, 14, block[14], block[15]);
            var next = new uint[16];
            for (var i = 0; i < 16; i++) next[i] = block[Permutation[i]];
            block = next;
        }
        // Folding the two halves together leaves the new chaining value in words 0 to 7.
        for (var i = 0; i < 8; i++) { s[i] ^= s[i + 8]; s[i + 8] ^= cv[i]; }
    }

    static void G(uint[] s, int a, int b, int c, int d, uint x, uint y)
    {
        s[a] += s[b] + x; s[d] = uint.RotateRight(s[d] ^ s[a], 16); s[c] += s[d]; s[b] = uint.RotateRight(s[b] ^ s[c], 12);
        s[a] += s[b] + y; s[d] = uint.RotateRight(s[d] ^ s[a], 8); s[c] += s[d]; s[b] = uint.RotateRight(s[b] ^ s[c], 7);
    }
}
