/*
 * Declares Winsock 1.1 calls from wsock32.dll. WSAStartup must succeed before any socket call, and
 * each successful WSAStartup is paired with one WSACleanup. select waits until sockets in the
 * given descriptor sets become readable, writable or report an error. It is overloaded eight
 * times: one overload takes all three sets, and the others take a single set by ref with
 * IntPtr.Zero in the two unused positions. Each variant comes with either a TimeValue timeout or
 * IntPtr.Zero for the timeout, and a zero timeout pointer makes select block until a socket is
 * ready.
 */
using System.Runtime.InteropServices;

namespace Yaulw.Win32
{
    /// <summary>
    /// For WSAStartup, wVersionRequested packs the major version in the low byte and the minor in
    /// the high byte. For example, 1.1 is 0x0101 = 257 and 2.2 is 0x0202 = 514, and a
    /// SocketError.Success result means Winsock started. In select, the first argument is ignored.
    /// The call returns the count of ready sockets, 0 when the timeout expires, or -1 on failure.
    /// Each set passed by ref is rewritten so that it holds only the sockets that became ready.
    /// </summary>
    public static class WSock32
    {
        #region Start
        /// <summary>wsock32.dll WSAStartup method</summary>
        [DllImport("wsock32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern System.Net.Sockets.SocketError WSAStartup([In] short wVersionRequested, out Structures.WSAData lpWSAData);

        /// <summary>wsock32.dll WSACleanup method</summary>
        [DllImport("wsock32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
        public static extern int WSACleanup();
        #endregion

        #region Select with TimeOut

        /// <summary>wsock32.dll select method</summary>
        [DllImport("wsock32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
        public static extern int select([In] int ignoredParameter, [In, Out] ref Structures.FileDescriptorSet readfds, [In, Out] ref Structures.FileDescriptorSet writefds,
            [In, Out] ref Structures.FileDescriptorSet exceptfds, [In] ref Structures.TimeValue timeout);


        /// <summary>wsock32.dll select method</summary>
        [DllImport("wsock32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
        public static extern int select([In] int ignoredParameter, [In, Out] ref Structures.FileDescriptorSet readfds, [In, Out] ref Structures.FileDescriptorSet writefds,
            [In, Out] ref Structures.FileDescriptorSet exceptfds, [In] System.IntPtr nullTimeout);



        /// <summary>wsock32.dll select method</summary>
        [DllImport("wsock32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
        public static extern int select([In] int ignoredParameter, [In, Out] ref Structures.FileDescriptorSet readfds, [In] System.IntPtr ignoredA, [In] System.IntPtr ignoredB,
            [In] ref Structures.TimeValue timeout);


        /// <summary>wsock32.dll select method</summary>
        [DllImport("wsock32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
        public static extern int select([In] int ignoredParameter, [In, Out] ref Structures.FileDescriptorSet readfds, [In] System.IntPtr ignoredA, [In] System.IntPtr ignoredB,
            [In] System.IntPtr nullTimeout);


        /// <summary>wsock32.dll select method</summary>
        [DllImport("wsock32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
        public static extern int select([In] int ignoredParameter, [In] System.IntPtr ignoredA, [In, Out] ref Structures.FileDescriptorSet writefds, [In] System.IntPtr ignoredB,
            [In] ref Structures.TimeValue timeout);


        /// <summary>wsock32.dll select method</summary>
        [DllImport("wsock32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
        public static extern int select([In] int ignoredParameter, [In] System.IntPtr ignoredA, [In, Out] ref Structures.FileDescriptorSet writefds, [In] System.IntPtr ignoredB,
            [In] System.IntPtr nullTimeout);


        /// <summary>wsock32.dll select method</summary>
        [DllImport("wsock32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
        public static extern int select([In] int ignoredParameter, [In] System.IntPtr ignoredA, [In] System.IntPtr ignoredB, [In, Out] ref Structures.FileDescriptorSet exceptfds,
            [In] ref Structures.TimeValue timeout);


        /// <summary>wsock32.dll select method</summary>
        [DllImport("wsock32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
        public static extern int select([In] int ignoredParameter, [In] System.IntPtr ignoredA, [In] System.IntPtr ignoredB, [In, Out] ref Structures.FileDescriptorSet exceptfds,
            [In] System.IntPtr nullTimeout);
        #endregion
    }
}
