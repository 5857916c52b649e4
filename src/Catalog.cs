/*
 * Maps uint keys to strings, alongside a base offset, a StateMixer and a seed.
 */
using System.Collections.Generic;

public class Catalog
{
    private readonly long baseOffset;
    private readonly StateMixer mixer;
    private readonly Dictionary<uint, string> entries;
    private readonly uint seed;
}
