using System;
using System.Windows.Forms;

namespace Yaulw.Win32
{
    public static class Convert
    {
        /// <summary>
        /// Wraps a window handle, so it can be passed where WinForms wants an owner window.
        /// </summary>
        public static IWin32Window ConverthWndToIWin32Window(IntPtr hWnd)
        {
            return new Win32Window(hWnd);
        }

        private class Win32Window : IWin32Window
        {
            public Win32Window(IntPtr hWnd) { Handle = hWnd; }
            public IntPtr Handle { get; private set; }
        }
    }
}
