/*
 * Reads the Windows major and minor version once, in the static constructor, and maps the major
 * number onto OStype. Support and desktop-theme checks are answered from that value. Support
 * checks compare OS with a range the caller sets through MinVersionSupported and
 * MaxVersionSupported.
 */
using System;
using System.Windows.Forms;
using System.Windows.Interop;

using Yaulw.Win32;

namespace Yaulw.Other
{
    // i.e. OSInfo.MinVersionSupported = OStype.XP
    public static class OSInfo
    {
        public static int Major { get; private set; }

        public static int Minor { get; private set; }

        public static OStype OS { get; private set; }

        public static OStype MinVersionSupported { get; set; }

        public static OStype MaxVersionSupported { get; set; }

        /// <summary>
        /// True if no supported range is set, or the running OS lies within it
        /// </summary>
        public static bool IsSupportedOS
        {
            get
            {
                // A range applies only when both bounds are set; with either left at WIN_UNKNOWN,
                // every OS counts as supported. The comparison follows the enum's numeric order.
                if (MinVersionSupported != OStype.WIN_UNKNOWN && MaxVersionSupported != OStype.WIN_UNKNOWN)
                    return (OS >= MinVersionSupported) && (OS <= MaxVersionSupported);
                else
                    return true;
            }
        }

        /// <summary>
        /// True if desktop composition is enabled
        /// </summary>
        public static bool IsAero
        {
            get
            {
                // Outside WIN_VISTA to WIN_7 this returns false without calling the API. A
                // negative result code from the call also counts as false.
                if (OS >= OStype.WIN_VISTA && OS <= OStype.WIN_7)
                {
                    bool bIsEnabled = false;
                    if (uxDwm.DwmIsCompositionEnabled(ref bIsEnabled) < 0)
                        return false;
                    else
                        return bIsEnabled;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// True if the application is themed on XP-style systems
        /// </summary>
        public static bool IsXPComposition
        {
            get
            {
                if (OS == OStype.WIN_2003)
                    return uxDwm.IsAppThemed();
                else
                    return false;
            }
        }

        static OSInfo()
        {
            Major = Environment.OSVersion.Version.Major;
            Minor = Environment.OSVersion.Version.Minor;

            try
            {
                // Only the major number is parsed, so OS is the OStype whose value equals Major,
                // and Minor plays no part. Any parse failure gives WIN_UNKNOWN.
                OS = (OStype)Enum.Parse(typeof(OStype), Major.ToString());
            }
            catch (Exception)
            {
                OS = OStype.WIN_UNKNOWN;
            }

            MinVersionSupported = OStype.WIN_UNKNOWN;
            MaxVersionSupported = OStype.WIN_UNKNOWN;
        }
    }
}
