/*
 * Declares Win32 flag values, constants and P/Invoke signatures from kernel32 and ntdll for file
 * mapping, virtual memory, volume information, firmware tables and debugger queries. The class
 * holds no state and no logic of its own. Callers pass raw handles and, under Win32 rules, must
 * close handles from CreateFile and CreateFileMapping with CloseHandle and release views from
 * MapViewOfFile with UnmapViewOfFile. Imports marked SetLastError let callers read
 * Marshal.GetLastWin32Error after a failure, while IsDebuggerPresent, CheckRemoteDebuggerPresent
 * and NtQueryInformationProcess are not marked.
 */
using System;
using System.Runtime.InteropServices;

internal static class Kernel32
{
    /// <summary>
    /// Page protection values for VirtualAlloc, VirtualProtect and CreateFileMapping. Guard is
    /// meant to be combined with another value, not used alone.
    /// </summary>
    [Flags]
    public enum MemoryProtection : uint
    {
        NoAccess = 1,
        ReadOnly = 2,
        ReadWrite = 4,
        WriteCopy = 8,
        Execute = 0x10,
        ExecuteRead = 0x20,
        ExecuteReadWrite = 0x40,
        Guard = 0x100
    }

    /// <summary>
    /// Commit and Reserve can be ORed so that one VirtualAlloc call reserves and commits a region.
    /// </summary>
    [Flags]
    public enum AllocationType : uint
    {
        Commit = 0x1000,
        Reserve = 0x2000
    }

    /// <summary>
    /// Access mask bits for handles. Read is the top bit, which is why its literal needs the u
    /// suffix.
    /// </summary>
    [Flags]
    public enum GenericRights : uint
    {
        Execute = 0x20000000,
        Write = 0x40000000,
        Read = 0x80000000u
    }

    /// <summary>
    /// Desired access for MapViewOfFile. AllAccess sets the low five bits, which include Copy,
    /// Write and Read.
    /// </summary>
    [Flags]
    public enum FileMapAccess : uint
    {
        Copy = 1,
        Write = 2,
        Read = 4,
        AllAccess = 0x1F
    }

    /// <summary>
    /// The same bit as GenericRights.Read, written as an int because CreateFile takes an int. The
    /// bits 0x80000000 read as int.MinValue.
    /// </summary>
    public const int GenericRead = int.MinValue;

    /// <summary>
    /// A creation disposition for CreateFile: the call fails if the file does not already exist.
    /// </summary>
    public const int OpenExisting = 3;

    public const int FileAttributeNormal = 128;

    public const int FileShareRead = 1;

    public const int FileShareWrite = 2;

    /// <summary>
    /// CreateFile reports failure with this value, while CreateFileMapping and MapViewOfFile return
    /// NullHandle instead.
    /// </summary>
    public static readonly IntPtr InvalidHandle = new IntPtr(-1);

    public static readonly IntPtr NullHandle = IntPtr.Zero;

    /// <summary>
    /// The same bits as InvalidHandle. As a process handle, -1 means the current process, the value
    /// GetCurrentProcess returns.
    /// </summary>
    public static readonly IntPtr PseudoProcessHandle = new IntPtr(-1);

    /// <summary>
    /// With CharSet.Auto the marshaller looks up the entry point with an A or W suffix and picks
    /// the wide version on Unicode platforms.
    /// </summary>
    [DllImport("kernel32", CallingConvention = CallingConvention.StdCall, EntryPoint = "CreateFile", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern IntPtr CreateFile(string p0, int p1, int p2, IntPtr p3, int p4, int p5, IntPtr p6);

    /// <summary>
    /// p2 is the page protection, and p3 and p4 are the high and low halves of the maximum size.
    /// Passing zero for both uses the file's current size.
    /// </summary>
    [DllImport("kernel32", CallingConvention = CallingConvention.StdCall, EntryPoint = "CreateFileMapping", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern IntPtr CreateFileMapping(IntPtr p0, IntPtr p1, Kernel32.MemoryProtection p2, int p3, int p4, string p5);

    [DllImport("kernel32", CallingConvention = CallingConvention.StdCall, EntryPoint = "FlushViewOfFile", SetLastError = true)]
    public static extern bool FlushViewOfFile(IntPtr p0, int p1);

    /// <summary>
    /// p2 and p3 are the high and low halves of the file offset, and p4 is the byte count. A count
    /// of zero maps to the end of the mapping.
    /// </summary>
    [DllImport("kernel32", CallingConvention = CallingConvention.StdCall, EntryPoint = "MapViewOfFile", SetLastError = true)]
    public static extern IntPtr MapViewOfFile(IntPtr p0, Kernel32.FileMapAccess p1, int p2, int p3, IntPtr p4);

    [DllImport("kernel32", CallingConvention = CallingConvention.StdCall, EntryPoint = "OpenFileMapping", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern IntPtr OpenFileMapping(int p0, bool p1, string p2);

    [DllImport("kernel32", CallingConvention = CallingConvention.StdCall, EntryPoint = "UnmapViewOfFile", SetLastError = true)]
    public static extern bool UnmapViewOfFile(IntPtr p0);

    [DllImport("kernel32", CallingConvention = CallingConvention.StdCall, EntryPoint = "CloseHandle", SetLastError = true)]
    public static extern bool CloseHandle(IntPtr p0);

    /// <summary>
    /// Returns the low 32 bits of the size. p1 may point to a DWORD that receives the high part, or
    /// be IntPtr.Zero.
    /// </summary>
    [DllImport("kernel32", CallingConvention = CallingConvention.StdCall, EntryPoint = "GetFileSize", SetLastError = true)]
    public static extern uint GetFileSize(IntPtr p0, IntPtr p1);

    [DllImport("kernel32", CallingConvention = CallingConvention.StdCall, EntryPoint = "VirtualAlloc", SetLastError = true)]
    public static extern IntPtr VirtualAlloc(IntPtr p0, UIntPtr p1, Kernel32.AllocationType p2, Kernel32.MemoryProtection p3);

    [DllImport("kernel32", CallingConvention = CallingConvention.StdCall, EntryPoint = "VirtualFree", SetLastError = true)]
    public static extern bool VirtualFree(IntPtr p0, uint p1, uint p2);

    /// <summary>
    /// The previous protection comes back through p3 so it can be restored later.
    /// </summary>
    [DllImport("kernel32", CallingConvention = CallingConvention.StdCall, EntryPoint = "VirtualProtect", SetLastError = true)]
    public static extern bool VirtualProtect(IntPtr p0, UIntPtr p1, Kernel32.MemoryProtection p2, out Kernel32.MemoryProtection p3);

    /// <summary>
    /// p1 and p6 receive the volume name and the file-system name, in buffers sized by p2 and p7.
    /// p3 receives the volume serial number.
    /// </summary>
    [DllImport("kernel32", CallingConvention = CallingConvention.StdCall, EntryPoint = "GetVolumeInformation", SetLastError = true)]
    public static extern bool GetVolumeInformation(string p0, global::System.Text.StringBuilder p1, uint p2, ref uint p3, ref uint p4, ref uint p5, global::System.Text.StringBuilder p6, uint p7);

    [DllImport("kernel32", CallingConvention = CallingConvention.StdCall, EntryPoint = "IsDebuggerPresent")]
    public static extern bool IsDebuggerPresent();

    /// <summary>
    /// p1 says whether the process named by p0 is being debugged. The return value only tells
    /// whether the query itself worked.
    /// </summary>
    [DllImport("kernel32", CallingConvention = CallingConvention.StdCall, EntryPoint = "CheckRemoteDebuggerPresent")]
    public static extern bool CheckRemoteDebuggerPresent(IntPtr p0, out bool p1);

    /// <summary>
    /// p0 is the table provider signature. When called with a zero-size buffer, the function
    /// returns the number of bytes needed.
    /// </summary>
    [DllImport("kernel32", CallingConvention = CallingConvention.StdCall, EntryPoint = "EnumSystemFirmwareTables", SetLastError = true)]
    public static extern uint EnumSystemFirmwareTables(uint p0, IntPtr p1, uint p2);

    [DllImport("kernel32", CallingConvention = CallingConvention.StdCall, EntryPoint = "GetSystemFirmwareTable", SetLastError = true)]
    public static extern uint GetSystemFirmwareTable(uint p0, uint p1, IntPtr p2, uint p3);

    /// <summary>
    /// Returns an NTSTATUS, where zero means success. p1 selects the information class, and p4
    /// receives the number of bytes written.
    /// </summary>
    [DllImport("ntdll", CallingConvention = CallingConvention.StdCall, EntryPoint = "NtQueryInformationProcess")]
    public static extern int NtQueryInformationProcess(IntPtr p0, int p1, IntPtr p2, uint p3, out uint p4);
}
