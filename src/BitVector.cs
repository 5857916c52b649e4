/*
 * Declares a serializable bit vector kept in 32-bit words, with a length and four shared preset
 * instances. HighBit is the top bit of one word.
 */
using System;

[Serializable]
internal struct BitVector
{
    private const uint HighBit = 2147483648u;
    private const int WordBits = 32;
    private readonly int length;
    private readonly uint[] words;
    private static readonly BitVector firstPreset;
    private static readonly BitVector secondPreset;
    private static readonly BitVector thirdPreset;
    private static readonly BitVector fourthPreset;
}
