/// <summary>
/// Lists the outcomes an activation attempt can report, with Ok as zero.
/// </summary>
public enum ActivationResult
{
    Ok = 0,
    NoConnection = 1,
    BadReply = 2,
    Banned = 3,
    Corrupted = 4,
    BadCode = 5,
    AlreadyUsed = 6,
    SerialUnknown = 7,
    Expired = 8,
    NotAvailable = 9
}
