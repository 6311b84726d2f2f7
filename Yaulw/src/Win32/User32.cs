/*
 * Declarations of user32 calls for window hooks, window enumeration, window text, position and
 * messages, with small enums that hold just the constants callers use; the Functions helpers build
 * on several of them.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Yaulw.Win32
{
    public static class User32
    {
        /// <summary>
        /// Delegates handed to native code must stay referenced, for instance in a field, until the
        /// hook is removed or enumeration ends, or the collector may free them while Windows still
        /// calls them.
        /// </summary>
        public delegate int WindowsHookProc(int code, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// Return true to keep enumerating and false to stop; GetFirstTopLevelWindowForProcess
        /// stops at its first match this way.
        /// </summary>
        public delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        public enum safe_HookType
        {
            WH_CBT = 5,
        }

        public enum safe_Messages : uint
        {
            WM_SETICON = 0x0080,
        }

        [Flags]
        public enum safe_SetWindowPosFlags : uint
        {
            /// <summary>
            /// Combine these for uFlags, e.g. NOSIZE | NOZORDER | NOACTIVATE = 0x15 moves a window
            /// without resizing, reordering or activating it; cast the result to uint for
            /// SetWindowPos.
            /// </summary>
            SWP_NOSIZE = 0x0001,
            SWP_NOZORDER = 0x0004,
            SWP_NOACTIVATE = 0x0010,
        }

        /// <summary>
        /// Returns the hook id, 0 on failure; the id is what UnhookWindowsHookEx and
        /// CallNextHookEx take.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SetWindowsHookEx(safe_HookType idHook, WindowsHookProc lpfn, IntPtr hMod, int dwThreadId);
        [DllImport("user32.dll")]
        public static extern bool UnhookWindowsHookEx(int idHook);
        [DllImport("user32.dll")]
        public static extern int CallNextHookEx(int idHook, int nCode, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll")]
        public static extern IntPtr GetDesktopWindow();
        [DllImport("user32.dll")]
        public static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);
        /// <summary>
        /// Returns the thread id; the process id comes back through the out parameter.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);
        /// <summary>
        /// The length excludes the terminating null, hence the +1 in the GetWindowText helper's
        /// buffer.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int GetWindowTextLength(IntPtr hWnd);
        [DllImport("user32.dll")]
        public static extern IntPtr GetDlgItem(IntPtr hDlg, int nIDDlgItem);
        [DllImport("user32.dll")]
        public static extern IntPtr GetParent(IntPtr hWnd);
        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, out Structures.RECT lpRect);
        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, safe_Messages Msg, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool PostMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll")]
        public static extern bool IsWindow(IntPtr hWnd);
    }
}
