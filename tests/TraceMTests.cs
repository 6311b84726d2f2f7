/*
 * Captures Trace output through a StringWriter listener to check TraceM timing. TraceBegin records
 * a start only while EnableTracing is on, and each TraceEnd writes a line with the elapsed
 * milliseconds. The listener and the flag are process-wide, so finally removes the listener and
 * turns tracing off.
 */
using System.Diagnostics;
using System.IO;
using Xunit;
using Yaulw.Other;

public class TraceMTests
{
    [Fact]
    public void TraceEndWritesTheTimeOfTheLatestBegin()
    {
        StringWriter output = new StringWriter();
        TextWriterTraceListener listener = new TextWriterTraceListener(output);
        Trace.Listeners.Add(listener);
        try
        {
            TraceM.TraceBegin();        // off: not recorded
            TraceM.EnableTracing = true;
            TraceM.TraceBegin();
            TraceM.TraceBegin();
            TraceM.TraceEnd("inner");
            TraceM.TraceEnd("outer");
            TraceM.EnableTracing = false;
            // Tracing is off, so this end writes nothing.
            TraceM.TraceEnd("off");
            // Flushes the listener so the text reaches the StringWriter before it is read.
            listener.Flush();

            string[] lines = output.ToString().Trim().Split('\n');
            // Only the two ends made while tracing was on produced lines.
            Assert.Equal(2, lines.Length);
            Assert.StartsWith("inner (Time Taken in ms ", lines[0]);
            Assert.StartsWith("outer (Time Taken in ms ", lines[1]);
        }
        finally
        {
            TraceM.EnableTracing = false;
            Trace.Listeners.Remove(listener);
        }
    }
}
