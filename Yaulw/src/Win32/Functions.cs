using System;
using System.Text;
using System.Windows.Forms;

namespace Yaulw.Win32
{
    /// <summary>
    /// Helpers over the Win32 calls: windows, their texts and classes, and long path names.
    /// </summary>
    public static class Functions
    {
        public static IWin32Window GetDestopWindow()
        {
            return Convert.ConverthWndToIWin32Window(User32.GetDesktopWindow());
        }

        public static string GetWindowClassName(IntPtr hWnd)
        {
            StringBuilder sb = new StringBuilder(256);
            User32.GetClassName(hWnd, sb, sb.Capacity);
            return sb.ToString();
        }

        public static string GetWindowText(IntPtr hWnd)
        {
            StringBuilder sb = new StringBuilder(User32.GetWindowTextLength(hWnd) + 1);
            User32.GetWindowText(hWnd, sb, sb.Capacity);
            return sb.ToString();
        }

        public static string GetDlgItemText(IntPtr hWnd, int nIDDlgItem)
        {
            return GetWindowText(User32.GetDlgItem(hWnd, nIDDlgItem));
        }

        /// <summary>
        /// IntPtr.Zero when the process has no top-level window.
        /// </summary>
        public static IntPtr GetFirstTopLevelWindowForProcess(int PID)
        {
            IntPtr hWndFound = IntPtr.Zero;
            User32.EnumWindows(delegate(IntPtr hWnd, IntPtr lParam)
            {
                int windowPID;
                User32.GetWindowThreadProcessId(hWnd, out windowPID);
                if (windowPID == PID)
                    hWndFound = hWnd;
                return (hWndFound == IntPtr.Zero);
            }, IntPtr.Zero);
            return hWndFound;
        }

        /// <summary>
        /// The long form of a path, or the path as given when the long name can't be had.
        /// </summary>
        public static string GetLongFileNameNPathOrPath(string FileNameNPath)
        {
            int size = Kernel32.GetLongPathName(FileNameNPath, null, 0);
            if (size > 0)
            {
                StringBuilder sb = new StringBuilder(size);
                if (Kernel32.GetLongPathName(FileNameNPath, sb, sb.Capacity) > 0)
                    return sb.ToString();
            }
            return FileNameNPath;
        }
    }
}
