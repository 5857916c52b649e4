/// <summary>
/// Holds two version strings as constants, one for Fody and one for Costura.
/// </summary>
internal class ProcessedByFody
{
    internal const string FodyVersion = "6.0.0.0";
    internal const string Costura = "4.1.0.0";
}
