using System.Diagnostics;
using System;
using System.ServiceProcess;
using System.IO;
using System.Threading;

using Yaulw.Win32;
using Yaulw.Tools;
using Yaulw.Win32.Structures;

//
// Libraries Or Internal
//
using System.Collections.Generic;
using System.Management;

using Microsoft.Win32;

namespace Yaulw.Process
{
    using Process = System.Diagnostics.Process;

    public static class PStarter
    {
        /// <summary>
        /// Windows message that asks a window to close. It is posted after CloseMainWindow so that
        /// a window which is not the main one also gets the request.
        /// </summary>
        private const int WM_CLOSE = 0x0010;

        #region RunDosCommand
        /// <summary>
        /// Run a DOS Command.
        /// </summary>
        /// <param name="DosCommand"></param>
        /// <returns>The result of running the DOS command, if any output</returns>
        public static string RunDosCommand(string DosCommand)
        {
            // The command runs through cmd.exe with "runas" requested. Standard output is
            // redirected, so the whole output is read before waiting for the process to exit.
            ProcessStartInfo p = PStartInfo.CreateCMDDosCommandProcess(DosCommand, true);
            if (p != null)
                p.RedirectStandardOutput = true;

            string retVal = string.Empty;

            if (p != null && System.IO.File.Exists(p.FileName))
            {
                try
                {
                    using (Process process = Process.Start(p))
                    {
                        // The output is read to the end before WaitForExit. Waiting first could
                        // block if the child fills the output pipe.
                        retVal = process.StandardOutput.ReadToEnd();

                        process.WaitForExit();

                        if (string.IsNullOrEmpty(retVal))
                        {
                            retVal = process.StandardOutput.ReadToEnd();
                        }
                    }
                }
                catch (Exception)
                {
                    // do nothing
                }
            }

            return retVal;
        }
        #endregion

        #region StartProcess
        /// <summary>
        /// Method to start a process, pass in what you want to start and you get back
        /// the PID if sucessful or 0 if not sucessful...
        /// </summary>
        public static uint StartProcess(ProcessStartInfo processStart, bool bWait, bool bMustBeUnique)
        {
            if (processStart != null && System.IO.File.Exists(processStart.FileName))
            {
                // A unique process is started only when none of ours runs that executable yet.
                if (bMustBeUnique && ContainsProcessExe(processStart.FileName))
                    return 0;

                try
                {
                    // Get the Process 
                    using (Process process = Process.Start(processStart))
                    {
                        // record it, lowercased as ContainsProcessExe compares it
                        _StartedProcesses[(uint)process.Id] = processStart.FileName.ToLower();

                        // Wait loading to finish  
                        if (bWait)
                            process.WaitForExit();

                        // return 
                        return (uint)process.Id;
                    }
                }
                catch (Exception)
                {
                    // Issue running a process, return 0. 
                    return 0;
                }
            }

            return 0;
        }
        #endregion

        #region KillProcess
        /// <summary>
        /// Kills a process. If required, it first checks that it was started by this library; optionally it first asks its main window to close
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="bMustBeHaveBeenStartedByUs"></param>
        /// <param name="CloseWaitTimeInSeconds">The amount of wait time given for a process to shut down or be on it's way to shut down after invokation of the Close Functions</param>
        /// <param name="bTryClosingMainWindowFirst">This attempts to try to find it's main window and ask it to close, before killing it</param>
        /// <param name="MainWindowCloseWaitTimeInSeconds">The amount of time to wait for a process to respond to closing it's Mainwindow</param>
        /// <returns>returns true if the process was found and was Closed</returns>
        public static bool KillProcess(uint PID, bool bMustBeHaveBeenStartedByUs, uint CloseWaitTimeInSeconds,
                                       bool bTryClosingMainWindowFirst, uint MainWindowCloseWaitTimeInSeconds)
        {
            // PID 0 is never killed. When bMustBeHaveBeenStartedByUs is set, the PID must be a key
            // in _StartedProcesses.
            bool bToBeKilled = (PID > 0);

            // also we should have started this process
            if (bToBeKilled && bMustBeHaveBeenStartedByUs)
                bToBeKilled = _StartedProcesses.ContainsKey(PID);

            // internal / static list has the PID
            if (bToBeKilled)
            {
                Process p = null;

                try
                {
                    p = Process.GetProcessById((int)PID);
                }
                catch (Exception)
                {
                    // noop
                }

                // got the process ?
                if (p != null)
                {
                    // so we should try to close it gracefully
                    if (bTryClosingMainWindowFirst)
                    {
                        // If the process has no main window handle, the search falls back to its
                        // first top-level window.
                        IntPtr Handle = p.MainWindowHandle;
                        if (Handle == IntPtr.Zero)
                        {
                            // at least find it ...
                            Handle = Functions.GetFirstTopLevelWindowForProcess((int)PID);
                        }

                        // asking doesn't mean it will respect it, so fallback to kill later
                        if (Handle != IntPtr.Zero && User32.IsWindow(Handle))
                        {
                            p.CloseMainWindow();

                            // http://support.microsoft.com/default.aspx?scid=kb;en-us;102738
                            User32.PostMessage(Handle, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);

                            // give it a second but waiting won't help, since the window can't close while the process is frozen lol
                            System.Threading.Thread.Sleep(TimeSpan.FromSeconds(MainWindowCloseWaitTimeInSeconds));

                            // this isn't fool proof, and the process might not have listened to that call
                            try
                            {
                                p = null;

                                // refresh our handle, since the call above may have closed the process already!
                                p = Process.GetProcessById((int)PID);
                            }
                            catch (Exception)
                            {
                                // noop
                            }
                        }
                    }

                    // by now everything else has failed
                    try
                    {
                        // Kill runs even after a graceful close attempt, because the process may
                        // still be running after the wait.
                        if (p != null)
                            p.Kill();
                    }
                    catch (Exception)
                    {
                        // noop
                    }

                    // give it a second but waiting won't help, since the window can't close while the process is frozen lol
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(CloseWaitTimeInSeconds));

                    // finally see if the process has any handle on it's process id
                    try
                    {
                        p = null;

                        // refresh our handle, since the call above may have closed the process already!
                        p = Process.GetProcessById((int)PID);
                    }
                    catch (Exception)
                    {
                        // noop
                    }

                    // at least it doesn't exists anymore !!!
                    if (p == null)
                    {
                        return true;
                    }

                }
            }

            return false;
        }
        #endregion

        #region AllStartedProcessIDs

        public static uint[] AllStartedProcessIDs()
        {
            return new List<uint>(_StartedProcesses.Keys).ToArray();
        }

        #endregion

        #region PerformGeneralCleanupOfAllStartedProcessIDs

        /// <summary>
        /// Drops every recorded PID that is not among the currently running ones.
        /// </summary>
        public static void PerformGeneralCleanupOfAllStartedProcessIDs(uint[] currentlyRunningPIDs)
        {
            foreach (uint PID in AllStartedProcessIDs())
            {
                if (Array.IndexOf(currentlyRunningPIDs, PID) == -1)
                    _StartedProcesses.Remove(PID);
            }
        }
        #endregion

        #region ContainsProcessExe
        /// <summary>
        /// Enumerate our internal process store and compare process exe's 
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static bool ContainsProcessExe(string FileName)
        {
            // The lookup is exact on the lowercased name, so it finds only values that were stored
            // in lowercase.
            return _StartedProcesses.ContainsValue(FileName.ToLower());
        }

        /// <summary>
        /// Enumerate our internal process store and compare process exe's and picks the 1st match
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns>0 if error, else pid</returns>
        public static uint GetFirstPIDForProcessExe(string FileName)
        {
            if (ContainsProcessExe(FileName))
            {
                foreach (uint key in _StartedProcesses.Keys)
                {
                    // This comparison ignores case, but entries are reached only after the exact
                    // lowercase match in ContainsProcessExe succeeds.
                    if (string.Compare(_StartedProcesses[key], FileName, true) == 0)
                        return key;
                }
            }

            return 0;
        }

        /// <summary>
        /// Enumerate our internal process store and compare process exe's and picks all the PIDs matching the same Process exe internally
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns>empty if error, else all pids matching</returns>
        public static uint[] GetPIDsForProcessExe(string FileName)
        {
            List<uint> pids = new List<uint>();

            if (ContainsProcessExe(FileName))
            {
                foreach (uint key in _StartedProcesses.Keys)
                {
                    if (string.Compare(_StartedProcesses[key], FileName, true) == 0)
                        pids.Add(key);
                }
            }

            return pids.ToArray();
        }
        #endregion

        #region Private Static Data-Members...

        /// <summary>
        /// Maps a PID to the lowercased executable name of a process started through this class;
        /// StartProcess adds the entries.
        /// </summary>
        static Dictionary<uint, string> _StartedProcesses = new Dictionary<uint, string>();

        #endregion
    }
}
