namespace Yaulw.Registry
{
    /// <summary>
    /// CurrentUser and LocalMachine are main two hKeys
    /// </summary>
    public enum HKEYRoot
    {
        /// <summary>
        /// Member order fixes the underlying values (0, 1, 2), so adding entries in the middle
        /// shifts them.
        /// </summary>
        ClassesRoot,
        CurrentUser,
        LocalMachine,
    }
}
