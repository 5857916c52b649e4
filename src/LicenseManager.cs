/// <summary>
/// Groups a Timing, a Catalog, a LicenseData and a Wrapper behind a shared static Instance.
/// </summary>
public class LicenseManager
{
    private Timing timing;
    private Catalog catalog;
    private LicenseData data;
    private Wrapper wrapper;
    public static readonly LicenseManager Instance;
}
