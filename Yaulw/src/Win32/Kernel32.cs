/*
 * Declares kernel32.dll entry points used across the library: attaching to and freeing a console,
 * creating, setting and waiting on events, closing handles, reading and writing INI values, the
 * global atom table, loading libraries and resolving exports, opening processes and reading their
 * ids, DEP policy, and short and long path conversion. Only GetShortPathName and GetLongPathName
 * set SetLastError, so only their failures can be read through Marshal.GetLastWin32Error.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Yaulw.Win32
{
    public static class Kernel32
    {
        [DllImport("kernel32.dll")]
        public static extern bool AttachConsole(int dwProcessId);
        /// <summary>
        /// With no CharSet given, the name is marshaled as ANSI and passed in only.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern System.IntPtr CreateEvent(System.IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, [In] StringBuilder lpName);
        [DllImport("kernel32.dll")]
        public static extern bool CloseHandle(System.IntPtr hHandle);
        [DllImport("kernel32.dll")]
        public static extern bool FreeConsole();
        [DllImport("kernel32.dll")]
        public static extern int GetLastError();
        /// <summary>
        /// At most nSize characters, including the terminator, are written into retVal, so its
        /// capacity must be at least nSize. The return value is the number of characters copied.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder retVal, uint nSize, string lpFileName);
        [DllImport("kernel32.dll")]
        public static extern System.IntPtr GetProcAddress(System.IntPtr hModule, string procname);
        [DllImport("kernel32.dll")]
        public static extern int GetProcessId(System.IntPtr hProcess);
        [DllImport("kernel32.dll")]
        public static extern uint GlobalAddAtom(string lpString);
        /// <summary>
        /// nSize is the buffer length in characters; the return value is the length of the name
        /// copied, or 0 on failure.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern uint GlobalGetAtomName(uint nAtom, [Out] StringBuilder lpBuffer, int nSize);
        [DllImport("kernel32.dll")]
        public static extern uint GlobalDeleteAtom(uint nAtom);
        [DllImport("kernel32.dll")]
        public static extern System.IntPtr LoadLibrary(string dllname);
        [DllImport("kernel32.dll")]
        public static extern System.IntPtr OpenProcess(int dwDesiredAccess, bool bInheritHandle, int dwProcessId);
        [DllImport("kernel32.dll")]
        public static extern bool SetEvent(System.IntPtr hEvent);
        [DllImport("kernel32.dll")]
        public static extern bool SetProcessDEPPolicy(int dwFlags);
        /// <summary>
        /// dwMilliseconds is a uint, so the infinite-wait value 0xFFFFFFFF fits without a cast to a
        /// negative int.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern int WaitForSingleObject(System.IntPtr hHandle, uint dwMilliseconds);
        [DllImport("kernel32.dll")]
        public static extern bool WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);
        /// <summary>
        /// Returns the characters written, excluding the terminator. If shortPathLength is too
        /// small, it returns the required size instead; 0 means failure.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int GetShortPathName(
        string path,
        [Out]
        StringBuilder shortPath,
        int shortPathLength);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int GetLongPathName(string path, [Out] StringBuilder longPath, int longPathLength);
    }
}
