namespace Yaulw.Other
{
    /// <summary>
    /// Enum means Windows OS
    /// </summary>
    public enum OStype
    {
        /// <summary>
        /// Values track the OS major version; WIN_UNKNOWN is -1 so it never collides with a real
        /// release.
        /// </summary>
        WIN_2000 = 4,               // NT4.0 2000
        WIN_2003 = 5,               // SERVER2003 XP
        WIN_VISTA = 6,              // VISTA SERVER2008
        WIN_7 = 7,                  // 7 SERVER2008R2
        WIN_8 = 8,                  // 8 SERVER2012

        WIN_UNKNOWN = -1
    }

}
