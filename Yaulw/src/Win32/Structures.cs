/*
 * Sequential-layout structures that Win32 calls fill or read, so field order and sizes must match
 * the native layouts.
 */
using System;
using System.Runtime.InteropServices;

namespace Yaulw.Win32.Structures
{
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        /// <summary>
        /// Width is right minus left, e.g. left 10 and right 110 give 100.
        /// </summary>
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    /// <summary>
    /// Filled by QueryServiceStatusEx with InfoLevel 0 (SC_STATUS_PROCESS_INFO).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SERVICE_STATUS_PROCESS
    {
        /// <summary>
        /// Nine four-byte fields, 36 bytes in all, which is the size to pass as the buffer length.
        /// </summary>
        public int dwServiceType;
        public int dwCurrentState;
        public int dwControlsAccepted;
        public int dwWin32ExitCode;
        public int dwServiceSpecificExitCode;
        public int dwCheckPoint;
        public int dwWaitHint;
        public int dwProcessId;
        public int dwServiceFlags;
    }

    /// <summary>
    /// SHELLEXECUTEINFO; cbSize must be set to Marshal.SizeOf of this structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ShellExecuteInfo
    {
        public int cbSize;
        public uint fMask;
        public IntPtr hwnd;
        public string lpVerb;
        public string lpFile;
        public string lpParameters;
        public string lpDirectory;
        public int nShow;
        public IntPtr hInstApp;
        public IntPtr lpIDList;
        public string lpClass;
        public IntPtr hkeyClass;
        public uint dwHotKey;
        public IntPtr hIcon;
        /// <summary>
        /// The call fills this only when fMask asks for the process handle; the caller then owns
        /// that handle and must close it.
        /// </summary>
        public IntPtr hProcess;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct WSAData
    {
        public short wVersion;
        public short wHighVersion;
        /// <summary>
        /// ByValTStr reads a fixed in-line character buffer of this length and cuts the string at
        /// its first null.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 257)]
        public string szDescription;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
        public string szSystemStatus;
        public short iMaxSockets;
        public short iMaxUdpDg;
        public IntPtr lpVendorInfo;
    }

    /// <summary>
    /// fd_set: a count and up to 64 socket handles.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FileDescriptorSet
    {
        /// <summary>
        /// Count says how many of the leading Array entries are in use; Array must hold all 64
        /// elements when marshaled.
        /// </summary>
        public int Count;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public IntPtr[] Array;
    }

    /// <summary>
    /// timeval: seconds and microseconds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TimeValue
    {
        /// <summary>
        /// A time of 1.5 seconds is Seconds 1 and Microseconds 500000; Microseconds stays below one
        /// million.
        /// </summary>
        public int Seconds;
        public int Microseconds;
    }
}
