/*
 * Tests the process list kept by a monitor configuration, its XML data store and its cloning. Each
 * test instance gets its own temp folder holding an empty tool.exe, because the list refuses
 * executables that don't exist. The data store test writes monitor.xml into that folder, reads it
 * back, then corrupts it. It collects store errors through a callback so the test can assert that
 * there were none. Dispose deletes the folder with everything the tests wrote into it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using Yaulw.Monitor;
using Yaulw.Xml;

public class MonitorTests : IDisposable
{
    /// <summary>
    /// The "N" Guid format keeps the folder name unique for each test instance, so tests never
    /// share files.
    /// </summary>
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "YaulwMonitor" + Guid.NewGuid().ToString("N"));
    private readonly string _exe;

    public MonitorTests()
    {
        Directory.CreateDirectory(_folder);
        _exe = Path.Combine(_folder, "tool.exe");
        // The file only has to exist; its content is never read.
        File.WriteAllText(_exe, "");
    }

    public void Dispose()
    {
        Directory.Delete(_folder, true);
    }

    [Fact]
    public void AddsExistingUniqueProcessExes()
    {
        var processes = new MonitorConfiguration().MonitoredProcesses;

        Assert.True(processes.CanAddProcessExe(_exe, "-a", _folder));
        // The path and parameters are padded with spaces and still accepted, so they are trimmed
        // before being stored or compared.
        Assert.True(processes.AddProcessExe(" " + _exe + " ", " -a ", _folder));
        // Matching ignores case in both the path and the parameters, so this counts as a duplicate
        // and is refused.
        Assert.False(processes.AddProcessExe(_exe.ToUpper(), "-A", _folder));      // same path and parameters
        // The path and parameters are already listed, so this returns true but only moves the
        // existing entry to /other; the count does not grow.
        Assert.True(processes.AddProcessExe(_exe, "-a", "/other"));               // only takes the new folder
        Assert.True(processes.AddProcessExe(_exe, "-b", _folder));
        Assert.False(processes.AddProcessExe(_exe + ".missing", "", _folder));
        Assert.False(processes.CanAddProcessExe(_exe + ".missing", "", _folder));

        // Trace: the list holds (tool.exe, -a, /other) and (tool.exe, -b, _folder), which is two
        // entries.
        Assert.Equal(2, processes.ProcessExes.Length);
        Assert.Equal("/other", processes.ProcessExes[0].WorkingDirectory);
        // Lookup by file name without extension ignores case, so "TOOL" finds both entries;
        // exactly one of them has -b.
        Assert.Single(processes.GetProcessExesByProcessExeFileNameWithoutExtension("TOOL"), p => p.CommandLinePrms == "-b");
        // Removal also matches the parameters without regard to case, which leaves only the -a
        // entry.
        Assert.True(processes.RemoveProcessExe(_exe, "-B"));
        Assert.Single(processes.ProcessExes);
    }

    [Fact]
    public void DataStoreWritesAndReadsTheXmlFile()
    {
        string file = Path.Combine(_folder, "monitor.xml");
        List<Exception> errors = new List<Exception>();
        // The exclusion list is null here, and errors.Add receives any exception the store
        // reports.
        MonitorDataStore store = new MonitorDataStore(file, null, errors.Add);

        // no file yet: an empty configuration is written and read back
        MonitorConfiguration data = store.ReadData(false);
        Assert.Empty(data.MonitoredProcesses.ProcessExes);
        Assert.True(File.Exists(file));

        // AllowRestart is set to false because its default is true (see the clone test), so the
        // value read back proves it was saved.
        data.MonitoredProcesses.AddProcessExe(new MonitorConfiguration.ProcessExe(_exe, "-a", _folder) { AllowRestart = false });
        store.SaveData(data);

        // A fresh store reads the file, so the values must come from disk rather than from the
        // first store's memory.
        MonitorConfiguration.ProcessExe read = new MonitorDataStore(file, null, errors.Add).ReadData(true).MonitoredProcesses.ProcessExes[0];
        Assert.Equal(_exe, read.ProcessExeFileNameNPath);
        Assert.Equal("-a", read.CommandLinePrms);
        Assert.False(read.AllowRestart);

        // an excluded name is dropped when the file is read
        Assert.Empty(new MonitorDataStore(file, new List<string> { "Tool" }, errors.Add).ReadData(true).MonitoredProcesses.ProcessExes);
        Assert.Empty(errors);
        // The empty path is refused when the store is constructed, before any read.
        Assert.Throws<ArgumentException>(() => new MonitorDataStore("", null, null));

        // a file that doesn't parse is replaced by an empty configuration
        File.WriteAllText(file, "not xml");
        Assert.Empty(new MonitorDataStore(file, null, errors.Add).ReadData(false).MonitoredProcesses.ProcessExes);
        // Reading the file directly shows the garbage was overwritten with a valid, empty
        // configuration.
        Assert.Empty(new XSerializer().ReadFromFile<MonitorConfiguration>(file).MonitoredProcesses.ProcessExes);
    }

    [Fact]
    public void ACloneChangesApartFromItsOriginal()
    {
        MonitorConfiguration original = new MonitorConfiguration();
        original.MonitoredProcesses.AddProcessExe(_exe, "-a", _folder);
        MonitorConfiguration clone = (MonitorConfiguration)original.Clone();
        // CompareTo returns 0 when the two process lists match entry for entry.
        Assert.Equal(0, original.MonitoredProcesses.CompareTo(clone.MonitoredProcesses));

        clone.MonitoredProcesses.ProcessExes[0].AllowRestart = false;
        // The path and parameters match, so this only changes the clone's working directory.
        clone.MonitoredProcesses.AddProcessExe(_exe, "-a", "/other");

        Assert.True(original.MonitoredProcesses.ProcessExes[0].AllowRestart);
        Assert.Equal(_folder, original.MonitoredProcesses.ProcessExes[0].WorkingDirectory);
        // The original kept its AllowRestart and its folder, so Clone copies the entries instead
        // of sharing them.
        Assert.NotEqual(0, original.MonitoredProcesses.CompareTo(clone.MonitoredProcesses));
    }
}
