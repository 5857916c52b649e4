/*
 * Declares a mixer over a uint state array, with constants for the round, block and key counts and
 * two marker words.
 */
using System.Runtime.InteropServices;

public class StateMixer
{
    /// <summary>
    /// Overlays one 64-bit word with its two 32-bit halves. On little-endian hardware, low holds
    /// the lower half of wide.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    private struct WordUnion
    {
        [FieldOffset(0)]
        public ulong wide;
        [FieldOffset(0)]
        public uint low;
        [FieldOffset(4)]
        public uint high;
    }

    private const int RoundCount = 15;
    private const int WordsPerBlock = 8;
    private const int KeyCount = 2;
    private const int WordBits = 32;
    private readonly uint[] state;
    private const uint FirstMarker = 0xFACE0001u;
    private const uint SecondMarker = 0xFACE0002u;
}
