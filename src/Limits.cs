/// <summary>
/// Static holder whose only member is the 32-bit word width constant.
/// </summary>
internal static class Limits
{
    private const int WordBits = 32;
}
