using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Yaulw.Other
{
    /// <summary>
    /// no trace level in .net trace sources...disable or enable that's it..?
    /// </summary>
    public static class TraceM
    {
        // disabled by default, has to be enabled explicitly
        public static bool EnableTracing { get; set; }

        //
        // BEGIN STATICS
        //

        // thread specified time trace map..
        static private Dictionary<uint, Stack<DateTime>> s_ThreadTraceBeginTSMap = new Dictionary<uint, Stack<DateTime>>();

        //
        // END STATICS
        //

        
        //
        // BEGIN
        //
        
        static TraceM()
        {
            // Tracing stays off until a caller turns it on.
            EnableTracing = false;
        }
         
        // mark the begin time of a trace on this thread
        public static void TraceBegin()
        {
            // Begins made while tracing is off are not recorded, so an End whose Begin was not
            // recorded writes nothing.
            if (!EnableTracing)
                return;

            // get TLS values quick
            uint threadID = unchecked((uint)System.Threading.Thread.CurrentThread.ManagedThreadId);

            // the map is shared by all threads
            lock (s_ThreadTraceBeginTSMap)
            {
                // create entries..
                if (!s_ThreadTraceBeginTSMap.ContainsKey(threadID))
                    s_ThreadTraceBeginTSMap[threadID] = new Stack<DateTime>();


                // perform masked trace.
                s_ThreadTraceBeginTSMap[threadID].Push(DateTime.Now);
            }
        }

        // write the time taken since the matching TraceBegin on this thread
        public static void TraceEnd(string CustomMessage = "")
        {
            // Begins nest per thread, and each End pairs with the latest open Begin. Example:
            // Begin A, Begin B, End reports B's time, then End reports A's. An End with no open
            // Begin writes nothing.
            if (!EnableTracing)
                return;

            // get TLS values quick
            uint threadID = unchecked((uint)System.Threading.Thread.CurrentThread.ManagedThreadId);

            // look up entries.. (the map is shared by all threads)
            lock (s_ThreadTraceBeginTSMap)
            {
                if (s_ThreadTraceBeginTSMap.ContainsKey(threadID) && s_ThreadTraceBeginTSMap[threadID].Count > 0)
                {
                    // get begintime
                    DateTime dtBegin = s_ThreadTraceBeginTSMap[threadID].Pop();

                    // get difftime
                    TimeSpan dtDiff = (DateTime.Now - dtBegin);

                    // perform masked trace.
                    System.Diagnostics.Trace.WriteLine(CustomMessage + " (Time Taken in ms " + dtDiff.TotalMilliseconds.ToString() + ")");
                }
            }
        }

        //
        // END
        //


    }

}
