/*
 * Keeps a fixed interval and a list of uint samples, with a four-value step enum and byte-shift
 * and mask constants.
 */
using System.Collections.Generic;

public class Timing
{
    private enum Step
    {
        First = 0,
        Second = 1,
        Third = 2,
        Fourth = 3
    }

    private const int ByteBits = 8;
    private const int UpperShift = 24;
    /// <summary>
    /// Masking with 3 keeps a value in the range 0 to 3, the span of Step.
    /// </summary>
    private const uint StepMask = 3u;
    private readonly int interval;
    private readonly List<uint> samples;
}
