/*
 * Flag and value sets that are passed to or returned by shell association queries and the internet
 * connection state check; the flag enums combine by bitwise OR.
 */
using System;

namespace Yaulw.Win32
{
    public static class Definitions
    {
        /// <summary>
        /// ASSOCF flags for AssocQueryString.
        /// </summary>
        [Flags]
        public enum AssocF
        {
            None = 0x0,
            Init_NoRemapCLSID = 0x1,
            Init_ByExeName = 0x2,
            /// <summary>
            /// Shares 0x2 with Init_ByExeName, so either name sets the same bit and ToString may
            /// print either one.
            /// </summary>
            Open_ByExeName = 0x2,
            Init_DefaultToStar = 0x4,
            Init_DefaultToFolder = 0x8,
            NoUserSettings = 0x10,
            NoTruncate = 0x20,
            Verify = 0x40,
            RemapRunDll = 0x80,
            NoFixUps = 0x100,
            IgnoreBaseClass = 0x200,
        }

        /// <summary>
        /// ASSOCSTR: which string AssocQueryString returns.
        /// </summary>
        public enum AssocStr
        {
            Command = 1,
            /// <summary>
            /// Values count up from Command = 1, so Executable is 2 and ShellExtension is 16;
            /// inserting a member shifts every later value.
            /// </summary>
            Executable,
            FriendlyDocName,
            FriendlyAppName,
            NoOpen,
            ShellNewValue,
            DDECommand,
            DDEIfExec,
            DDEApplication,
            DDETopic,
            InfoTip,
            QuickTip,
            TileInfo,
            ContentType,
            DefaultIcon,
            ShellExtension,
        }

        /// <summary>
        /// Connection flags that InternetGetConnectedState sets.
        /// </summary>
        [Flags]
        public enum ConnectionStatusEnum
        {
            /// <summary>
            /// Several bits can be set at once, e.g. LAN plus CONFIGURED gives 0x42; the 0x8 bit
            /// has no name here.
            /// </summary>
            INTERNET_CONNECTION_MODEM = 0x1,
            INTERNET_CONNECTION_LAN = 0x2,
            INTERNET_CONNECTION_PROXY = 0x4,
            INTERNET_RAS_INSTALLED = 0x10,
            INTERNET_CONNECTION_OFFLINE = 0x20,
            INTERNET_CONNECTION_CONFIGURED = 0x40,
        }
    }
}
