/*
 * Flags for license check failures. Success is zero, so any set bit means failure and several
 * failures can be ORed together.
 */
using System;

[Flags]
public enum LicenseStatus
{
    Success = 0,
    Corrupted = 1,
    Invalid = 2,
    Blacklisted = 4,
    DateExpired = 8,
    RunningTimeOver = 16,
    BadHwid = 32,
    MaxBuildExpired = 64
}
