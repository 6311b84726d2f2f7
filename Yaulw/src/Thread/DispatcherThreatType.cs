namespace Yaulw.Thread
{
    /// <summary>
    /// Only WPF is defined, so a Dispatcher.Run loop is the only thread kind a caller can pick.
    /// </summary>
    public enum DispatcherThreatType
    {
        WPF,            // WPF type - System.Windows.Threading.Dispatcher.Run()
    }
}
