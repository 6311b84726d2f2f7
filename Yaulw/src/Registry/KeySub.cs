namespace Yaulw.Registry
{
    /// <summary>
    /// Software + Custom value makes one sub key
    /// </summary>
    public enum KeySub
    {
        /// <summary>
        /// Software and Custom are joined to build one subkey path.
        /// </summary>
        Software,
        Custom,
    }
}
