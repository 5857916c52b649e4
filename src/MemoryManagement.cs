using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

public class MemoryManagement
{
    /// <summary>
    /// Returns nonzero on success. SetLastError keeps the Win32 error for
    /// Marshal.GetLastWin32Error.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
    private static extern int SetProcessWorkingSetSize(IntPtr process, int minimumWorkingSetSize, int maximumWorkingSetSize);

    /// <summary>
    /// Trims the working set of this process: -1, -1 asks the system to page out what it can.
    /// </summary>
    public static void FlushMemory()
    {
        SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
    }
}
