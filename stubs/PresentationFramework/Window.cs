// Stand-in for the Windows host's WPF PresentationFramework assembly, which Mono lacks. It holds
// only what Yaulw's callers touch at run time under Mono: a Window, and the interop helper that
// gives its handle. A window here is never shown, so it has no handle yet.
using System;

namespace System.Windows
{
    public class Window
    {
    }
}

namespace System.Windows.Interop
{
    public sealed class WindowInteropHelper
    {
        public WindowInteropHelper(Window window)
        {
        }

        public IntPtr Handle
        {
            get { return IntPtr.Zero; }
        }
    }
}
