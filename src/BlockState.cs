/// <summary>
/// Holds a count, a current 32-bit word, a word array and a finished flag.
/// </summary>
internal struct BlockState
{
    private const int WordBits = 32;
    private int count;
    private uint current;
    private uint[] words;
    private bool finished;
}
