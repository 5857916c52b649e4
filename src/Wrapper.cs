/// <summary>
/// Holds a single untyped object value.
/// </summary>
public class Wrapper
{
    private object value;
}
