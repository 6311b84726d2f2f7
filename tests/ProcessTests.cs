/*
 * Starts real /bin/sleep and /bin/sh processes to test building start info, PStarter's record of
 * the processes it started, killing by PID, and ProcessW lookups. PStarter's record and ProcessW's
 * cache are static and shared across tests. For that reason the tracking test cleans up its record
 * and the lookup test clears the cache.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;
using Yaulw.Process;

public class ProcessTests
{
    const string Sleep = "/bin/sleep";

    [Fact]
    public void CreatesStartInfoForExistingFiles()
    {
        ProcessStartInfo info = PStartInfo.CreateProcess(Sleep, "5", "/tmp");
        // The given working directory comes back with a trailing separator.
        Assert.Equal("/tmp/", info.WorkingDirectory);
        Assert.Equal("5", info.Arguments);
        Assert.True(info.UseShellExecute);

        // An empty working directory falls back to the executable's own folder, /bin.
        Assert.Equal("/bin", PStartInfo.CreateProcess(Sleep, "", "", true, ProcessWindowStyle.Hidden, false).WorkingDirectory);
        // A file that doesn't exist gives null instead of start info.
        Assert.Null(PStartInfo.CreateProcess(Sleep + ".missing"));
        Assert.Null(PStartInfo.CreateCMDScriptProcess(""));
    }

    [Fact]
    public void StartsTracksAndKillsItsProcesses()
    {
        ProcessStartInfo info = PStartInfo.CreateProcess(Sleep, "30", "", false, ProcessWindowStyle.Normal, false);
        uint pid = PStarter.StartProcess(info, false, true);
        Assert.NotEqual(0u, pid);
        Assert.Equal(0u, PStarter.StartProcess(info, false, true));   // unique: already running

        // Looking up an executable ignores case.
        Assert.True(PStarter.ContainsProcessExe(Sleep.ToUpper()));
        Assert.Equal(pid, PStarter.GetFirstPIDForProcessExe(Sleep));
        Assert.Equal(new[] { pid }, PStarter.GetPIDsForProcessExe(Sleep));
        Assert.Contains(pid, PStarter.AllStartedProcessIDs());

        // Mono still finds a process by PID after it ended, once it was opened and not disposed,
        // so KillProcess answers false here: the kill itself is checked
        PStarter.KillProcess(pid, true, 1, true, 1);
        Assert.DoesNotContain(pid, ProcessW.AllRunningPids());

        // Passing the PIDs still running drops every recorded PID that has ended, which includes
        // the killed sleep.
        PStarter.PerformGeneralCleanupOfAllStartedProcessIDs(ProcessW.AllRunningPids().ToArray());
        Assert.DoesNotContain(pid, PStarter.AllStartedProcessIDs());
        Assert.False(PStarter.ContainsProcessExe(Sleep));
    }

    [Fact]
    public void KillsOnlyProcessesItStartedWhenAsked()
    {
        // a sleep that is not this process's child; its shell waits for it
        Process shell = Process.Start(new ProcessStartInfo("/bin/sh", "-c 'sleep 30 & echo $!; wait'") { UseShellExecute = false, RedirectStandardOutput = true });
        uint pid = uint.Parse(shell.StandardOutput.ReadLine());

        // With true as the second argument the kill is refused for a PID that PStarter didn't
        // start, and the sleep keeps running.
        Assert.False(PStarter.KillProcess(pid, true, 0, false, 0));
        Assert.Contains(pid, ProcessW.AllRunningPids());
        // With false the same PID is killed.
        PStarter.KillProcess(pid, false, 1, false, 0);
        Assert.DoesNotContain(pid, ProcessW.AllRunningPids());
        Assert.False(PStarter.KillProcess(0, false, 0, false, 0));
    }

    [Fact]
    public void FindsRunningProcesses()
    {
        using (Process sleeper = Process.Start(Sleep, "30"))
        {
            try
            {
                Process p;
                Assert.True(ProcessW.GetProcessById(sleeper.Id, out p));
                Assert.Contains(sleeper.Id, ProcessW.AllRunningProcessesOf("sleep", true).Select(x => x.Id));
                // Passing true to AllRunningProcessesOf stores the result in the cache under the
                // name.
                Assert.Contains("sleep", ProcessW.ProcessObjsGetterCache.Keys);
                Assert.Contains((uint)sleeper.Id, ProcessW.AllRunningPids());
                Assert.Empty(ProcessW.AllRunningProcessesOf(""));
            }
            finally
            {
                sleeper.Kill();
                // Clears the static cache so later tests don't see this run's processes.
                ProcessW.ClearProcessObjsGetterCache();
            }
        }
        Process none;
        Assert.False(ProcessW.GetProcessById(-1, out none));
        // When no process has the name, the call answers true.
        Assert.True(ProcessW.IsTheOnlyProcessRunning("no-such-process-name"));
        // The comparer trims and ignores case in both the paths and the parameters.
        Assert.True(ProcessW.ProcessFileExeNCommandLineParamsComparer_FoundMatch(" /bin/A ", "x ", "/bin/a", " X"));
        Assert.False(ProcessW.ProcessFileExeNCommandLineParamsComparer_FoundMatch("/bin/a", "x", "/bin/a", "y"));
    }
}
