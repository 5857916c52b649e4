/*
 * Carries one license result: its status, key, product name, issue and expiry times, version and
 * signature bytes.
 */
using System;

public class LicenseInfo
{
    public LicenseStatus Result;
    public string LicenseKey;
    public string ProductName;
    public DateTime IssuedAt;
    public DateTime ExpiresAt;
    public int Version;
    public byte[] Signature;
}
