/*
 * Tests that SingleThreadTimer calls back on its own named thread. Also tests WindowManager's
 * bookkeeping of window objects by key, through Pages. Pages exposes the protected add and delete
 * calls and stubs out the show, hide and close members.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;
using Xunit;
using Yaulw.Other;
using Yaulw.Thread;

public class ThreadTests
{
    [Fact]
    public void SingleThreadTimerCallsBackOnItsOwnThread()
    {
        List<string> threadNames = new List<string>();
        ManualResetEvent twice = new ManualResetEvent(false);
        SingleThreadTimer timer = null;
        timer = new SingleThreadTimer((sender, e) =>
        {
            lock (threadNames)
            {
                threadNames.Add(Thread.CurrentThread.Name);
                if (threadNames.Count == 2)
                    twice.Set();
            }
        }, 20, true);
        try
        {
            // Waits at most five seconds for the second callback to arrive.
            Assert.True(twice.WaitOne(5000));
        }
        finally
        {
            // Stopping in finally ends the timer's thread even when the wait times out.
            timer.Stop();
        }
        // Every callback ran on a thread whose name starts with "STimer-", not on the test thread.
        Assert.All(threadNames, name => Assert.StartsWith("STimer-", name));
        Assert.NotEqual(Thread.CurrentThread.Name, threadNames[0]);
        // A zero second argument is refused with ArgumentException.
        Assert.Throws<ArgumentException>(() => new SingleThreadTimer((sender, e) => { }, 0, false));
    }

    enum Windows { Main, Tool, Unmanaged }

    class Page : IDisposable
    {
        public bool Disposed;
        public void Dispose() { Disposed = true; }
    }

    /// <summary>A caller's window manager: the library leaves showing windows to it.</summary>
    class Pages : WindowManager
    {
        /// <summary>
        /// Uses the test thread's dispatcher.
        /// </summary>
        public Pages(WindowType[] types) : base(Dispatcher.CurrentDispatcher, types, true) { }
        /// <summary>
        /// CreateInstance builds an object of the type registered for the key.
        /// </summary>
        public bool Add(Enum key) { return AddObject(key, CreateInstance(key)); }
        public bool Delete(Enum key) { return DeleteObject(key); }
        public override object ShowWindow(Enum windowKey, WindowAttributes attributes, object tag) { return null; }
        public override object ShowDialog(Enum windowKey, WindowAttributes attributes, object tag) { return null; }
        public override bool HideWindow(Enum windowKey) { return false; }
        public override bool CloseWindow(Enum windowKey) { return false; }
        public override bool RunAction(Enum windowKey, DelegateCollection.Bool_Param1_Window_Func action) { return false; }
        public override void Dispose() { ClearAllObjects(); }
    }

    [Fact]
    public void WindowManagerKeepsWindowsByKey()
    {
        // Main is registered as in the singleton test below and already has one object after
        // construction; Tool starts empty and accepts several objects.
        Pages pages = new Pages(new[] { new WindowType(typeof(Page), Windows.Main, true, true), new WindowType(typeof(Page), Windows.Tool, false, false) });

        Page main = (Page)Assert.Single(pages.GetAllWindowObjectsForWindow(Windows.Main));
        Assert.Empty(pages.GetAllWindowObjectsForWindow(Windows.Tool));
        // A key that was never registered gives null, not an empty array.
        Assert.Null(pages.GetAllWindowObjectsForWindow(Windows.Unmanaged));

        // Main already holds its one object, so a second add is refused.
        Assert.False(pages.Add(Windows.Main));      // singleton
        Assert.True(pages.Add(Windows.Tool));
        Assert.True(pages.Add(Windows.Tool));
        Assert.False(pages.Add(Windows.Unmanaged));
        Assert.Equal(2, pages.GetAllWindowObjectsForWindow(Windows.Tool).Length);

        Assert.True(pages.Delete(Windows.Main));
        // Deleting an object disposes it.
        Assert.True(main.Disposed);
        Assert.False(pages.Delete(Windows.Main));

        // An empty list of window types is refused.
        Assert.Throws<ArgumentException>(() => new Pages(new WindowType[0]));
    }
}
