/*
 * Declares shell calls for finding the program associated with a file or extension, launching
 * files and resolving special folder paths. AssocQueryString is loaded from Shlwapi.dll, not
 * shell32.dll.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Yaulw.Win32
{
    public static class Shell32
    {
        /// <summary>
        /// pcchOut is in/out: pass the buffer capacity of pszOut in characters, and it comes back
        /// as the length written or the length needed.
        /// </summary>
        [DllImport("Shlwapi.dll")]
        public static extern uint AssocQueryString(Definitions.AssocF flags, Definitions.AssocStr str, string pszAssoc, string pszExtra, [Out] StringBuilder pszOut, [In, Out] ref uint pcchOut);
        [DllImport("shell32.dll")]
        public static extern System.IntPtr FindExecutable(string lfFile, string lpDirectory, [Out] StringBuilder lpResult);
        /// <summary>
        /// The returned IntPtr is a status code, not a handle; values above 32 mean success.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern System.IntPtr ShellExecute(System.IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, int nShowCmd);
        [DllImport("shell32.dll")]
        public static extern bool ShellExecuteEx(ref Structures.ShellExecuteInfo lpExecInfo);
        [DllImport("shell32.dll")]
        public static extern int SHGetFolderPath(System.IntPtr hwndOwner, int nFolder, System.IntPtr hToken, int dwFlags, [Out] StringBuilder pszPath);
    }
}
