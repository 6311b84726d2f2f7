/*
 * Declares InternetGetConnectedState, which reports whether the machine is online and fills flags
 * describing the connection type.
 */
using System.Runtime.InteropServices;

namespace Yaulw.Win32
{
    public static class Wininet
    {
        [DllImport("wininet", CharSet = CharSet.Auto)]
        public static extern bool InternetGetConnectedState(ref Definitions.ConnectionStatusEnum flags, int dw);
    }
}
