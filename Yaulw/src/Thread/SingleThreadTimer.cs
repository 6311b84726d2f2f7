using System;
using System.Threading;

namespace Yaulw.Thread
{
    /// <summary>
    /// Encompasses a thread-based timer that
    /// runs within a single thread only. Meaning,
    /// the method that is called back will show 
    /// up on the call stack under the same
    /// thread. Normal timers usually run on a
    /// separate thread (an entirely diffeerent
    /// call stack). Usefll when we need to 
    /// manipulate the call stack and add our
    /// method on top of it.
    /// 
    /// </summary>
    public class SingleThreadTimer
    {
        /// <summary>
        /// TimerThread.Args
        /// </summary>
        public class STElapsedEventArgs : EventArgs
        {
            /// <summary>
            /// SignalTime
            /// </summary>
            public DateTime SignalTime { get; private set; }
            /// <summary>
            /// Initializes internal variables with the supplied parameter.
            /// </summary>
            /// <param name="SignalTime"></param>
            public STElapsedEventArgs(DateTime SignalTime)
            {
                this.SignalTime = SignalTime;
            }
        }

        /// <summary>
        /// The delegate for the Elapsed event that can be
        /// passed to the STimer's constructor.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void STElapsedEventHandler(object sender, STElapsedEventArgs e);

        private STElapsedEventHandler _elapsedHandler = null; //'hold' the callback method
        private UInt32 _IntervalMilliseconds = 0; //Wait interval in millisec
        private System.Threading.Thread _thread = null;


        /// <summary>
        /// Initializes the timer and optionally starts it.
        /// </summary>
        /// <param name="ElapsedHandler"></param>
        /// <param name="IntervalMilliseconds"></param>
        /// <param name="StartEnabled"></param>
        public SingleThreadTimer(STElapsedEventHandler ElapsedHandler, UInt32 IntervalMilliseconds, Boolean StartEnabled)
        {
            _elapsedHandler = ElapsedHandler;
            _IntervalMilliseconds = IntervalMilliseconds;

            // A null handler or zero interval is rejected up front; the thread loop relies on the
            // handler being set.
            if ((_elapsedHandler == null) || (_IntervalMilliseconds == 0))
                throw new ArgumentException("Invalid ElapsedHandler or Milliseconds. ElapsedHandler can not be null. Milliseconds can not be 0.");

            if (StartEnabled)
                Start();
        }


        /// <summary>
        /// Sleeps first, then fires, so the first callback comes one interval after Start. The
        /// handler runs on this dedicated thread, not the creating thread, and an exception it
        /// throws ends the thread.
        /// </summary>
        private void STimerThreadMethod()
        {
            while (true)
            {
                if (_IntervalMilliseconds != 0)
                    System.Threading.Thread.Sleep((Int32)_IntervalMilliseconds);

                if (_elapsedHandler != null)
                    _elapsedHandler(this, new STElapsedEventArgs(DateTime.Now));
            }
        }

        /// <summary>
        /// Starts the timer with the current interval.
        /// </summary>
        public Boolean Start()
        {
            // Each Start overload stops any running thread first, so only one timer thread exists
            // at a time.
            Stop();
            return Start(_IntervalMilliseconds);
        }
        /// <summary>
        /// Starts the timer with the given interval.
        /// </summary>
        /// <param name="tsInterval"></param>
        /// <returns></returns>
        public Boolean Start(TimeSpan tsInterval)
        {
            Stop();
            // Fractional milliseconds are truncated by the cast, e.g. 1.9 ms becomes 1 ms; an
            // interval that truncates to 0 keeps the previous interval.
            return Start((UInt32)tsInterval.TotalMilliseconds);
        }
        /// <summary>
        /// Starts the timer with the given interval in milliseconds.
        /// </summary>
        /// <param name="IntervalMiliseconds"></param>
        public Boolean Start(UInt32 IntervalMiliseconds)
        {
            try
            {
                Stop();

                // Zero keeps the current interval instead of replacing it.
                if (IntervalMiliseconds != 0)
                    _IntervalMilliseconds = IntervalMiliseconds;

                if (_thread == null)
                    _thread = TStarter.StartThread(new TStarter.ThreadMethod(this.STimerThreadMethod),
                        "STimer-" + _elapsedHandler.Method.Name,
                        ApartmentState.MTA,
                        false,
                        ThreadPriority.Normal);


                // True only when a thread was created and is running; any exception during start
                // yields false.
                return (_thread != null) && (_thread.IsAlive);
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Stops the timer thread.
        /// </summary>
        public void Stop()
        {
            try
            {
                // Stops the thread with Thread.Abort; the exception this raises inside the handler
                // can surface in its code. The reference is cleared even if Abort throws.
                if (_thread != null)
                    _thread.Abort();
            }
            catch (Exception)
            {
            }
            _thread = null;
        }
    }
}
