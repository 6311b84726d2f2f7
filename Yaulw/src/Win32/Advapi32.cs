/*
 * Declares QueryServiceStatusEx, which fills a SERVICE_STATUS_PROCESS structure for an already
 * opened service handle.
 */
using System.Runtime.InteropServices;

namespace Yaulw.Win32
{
    public static class Advapi32
    {
        [DllImport("Advapi32.dll")]
        public static extern bool QueryServiceStatusEx(System.IntPtr hService, int InfoLevel, ref Structures.SERVICE_STATUS_PROCESS lpBuffer, int cbBufSize, out int pcbBytesNeeded);
    }
}
