/*
 * Tests StateM, which stores values keyed by members of the enum type it is constructed with.
 * Reads are typed and fall back to a default when a key was never set. Dispose disposes stored
 * IDisposable values and blocks further sets.
 */
using System;
using System.Collections.Generic;
using Xunit;
using Yaulw.Other;

public class StateMTests
{
    /// <summary>
    /// Missing is never set, so it is the key used to test the default.
    /// </summary>
    enum Keys { Count, Name, Started, Items, Missing }

    class Resource : IDisposable
    {
        public bool Disposed;
        public void Dispose() { Disposed = true; }
    }

    [Fact]
    public void StoresValuesByEnumKey()
    {
        StateM state = new StateM(typeof(Keys));
        Assert.False(state.HasStates);

        DateTime started = new DateTime(2020, 1, 2, 3, 4, 5);
        List<int> items = new List<int> { 1, 2 };
        Assert.True(state.SetStateValue(Keys.Count, 42));
        Assert.True(state.SetStateValue(Keys.Name, "abc"));
        Assert.True(state.SetStateValue(Keys.Started, started));
        Assert.True(state.SetStateValue(Keys.Items, items));

        Assert.True(state.HasStates);
        Assert.Equal(42, state.GetStateValue(Keys.Count, 0));
        Assert.Equal("abc", state.GetStateValue(Keys.Name, ""));
        Assert.Equal(started, state.GetStateValue(Keys.Started, DateTime.MinValue));
        // Reference values come back as the same instance, not a copy.
        Assert.Same(items, state.GetStateValue<List<int>>(Keys.Items, null));
        Assert.Equal(7, state.GetStateValue(Keys.Missing, 7));
        // Reading a string as an int throws instead of returning the default.
        Assert.ThrowsAny<Exception>(() => state.GetStateValue(Keys.Name, 0));
    }

    [Fact]
    public void DisposeDisposesStoredObjectsAndStopsSets()
    {
        StateM state = new StateM(typeof(Keys));
        Resource resource = new Resource();
        state.SetStateValue(Keys.Items, resource);

        state.Dispose();

        Assert.True(resource.Disposed);
        // After Dispose, sets are refused with false.
        Assert.False(state.SetStateValue(Keys.Count, 1));
        // A type that is not an enum is refused when the StateM is constructed.
        Assert.Throws<ArgumentException>(() => new StateM(typeof(string)));
    }
}
