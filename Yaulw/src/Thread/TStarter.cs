/*
 * Wraps a parameterless method in a thread, sets its name, apartment, background flag and
 * priority, then starts the thread and returns it.
 */
using System.Threading;

namespace Yaulw.Thread
{
    /// <summary>
    /// Creates, names, sets up and starts a thread in one call.
    /// </summary>
    public static class TStarter
    {
        public delegate void ThreadMethod();

        public static System.Threading.Thread StartThread(ThreadMethod method, string threadName, ApartmentState apartmentState,
                                                          bool bIsBackground, ThreadPriority priority)
        {
            System.Threading.Thread thread = new System.Threading.Thread(new ThreadStart(method));
            thread.Name = threadName;
            // Apartment state can only be set before Start, so this step has to come before the
            // thread is started.
            thread.SetApartmentState(apartmentState);
            thread.IsBackground = bIsBackground;
            thread.Priority = priority;
            thread.Start();
            return thread;
        }
    }
}
