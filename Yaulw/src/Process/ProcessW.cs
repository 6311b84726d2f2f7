/*
 * Looks up running processes by PID or by name, optionally adding the ProcessName + ".vshost"
 * ones. It also matches a process by its executable path and command-line arguments, read through
 * WMI. FoundExactProcessExeNCommandLinePrmsInRunningProcesses walks a given process array, reads
 * each candidate's command line with GetCommandLineArgumentsForProcessPID, and compares it with
 * ProcessFileExeNCommandLineParamsComparer_FoundMatch. AllRunningProcessesOf can keep its results
 * in a static cache keyed by process name, which lasts until ClearProcessObjsGetterCache is
 * called. Failures in the process and WMI calls are caught and turned into false or empty results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;

namespace Yaulw.Process
{
    using Process = System.Diagnostics.Process;

    #region ProcessW Class...

    /// <summary>
    /// Finding running processes by name or PID, optionally also looking for their ProcessName + ".vshost" counterparts,
    /// and comparing their executables and command lines.
    /// 
    /// If bIgnoreVSHost == false, both ProcessName & ProcessName + ".vshost" are looked for.
    /// </summary>
    public static class ProcessW
    {
        /// <summary>
        /// Non persistent cache of PIDs, it stays the same between calls within the same invokation of the program.
        /// </summary>
        static List<uint> s_RunningProcessesPids = new List<uint>();

        /// <summary>
        /// Maps a process name to the Process objects found on the first cached lookup. Entries are
        /// never refreshed, so exited processes stay listed until ClearProcessObjsGetterCache
        /// empties the dictionary.
        /// </summary>
        static Dictionary<string, List<Process>> s_processGetterCache = new Dictionary<string, List<Process>>();

        public static List<uint> ProcessPidsRunningCache
        {
            get { return s_RunningProcessesPids; }
        }

        /// <summary>
        /// Exposes the live dictionary rather than a copy, so a caller's changes affect later
        /// cached lookups.
        /// </summary>
        public static Dictionary<string, List<Process>> ProcessObjsGetterCache
        {
            get { return s_processGetterCache; }
        }

        public static void ClearProcessObjsGetterCache()
        {
            s_processGetterCache.Clear();
        }

        #region GetProcessById

        /// <summary>
        /// Process.GetProcessById throws when no process has that PID; that becomes false, with p
        /// left null.
        /// </summary>
        public static bool GetProcessById(int PID, out Process p)
        {
            p = null;
            try
            {
                p = Process.GetProcessById(PID);
                return p != null;
            }
            catch (Exception)
            {
                // nothing todo
            }

            return false;
        }

        #endregion

        #region IsTheOnlyProcessRunning

        /// <summary>
        /// Returns true when no process or one process with that name runs, and also for an empty
        /// name, so two running instances give false. Names are given without the .exe extension,
        /// as GetProcessesByName expects.
        /// </summary>
        public static bool IsTheOnlyProcessRunning(string ProcessName, bool bIgnoreVSHost = true)
        {
            if (string.IsNullOrEmpty(ProcessName) == false)
            {
                int countProcesses = Process.GetProcessesByName(ProcessName).Length;
                int countProcessesVshost = bIgnoreVSHost ? 0 : Process.GetProcessesByName(ProcessName + ".vshost").Length;

                int total = countProcesses + countProcessesVshost;

                return ((total == 0) || (total == 1));
            }

            return true;
        }

        #endregion

        #region AllRunningPids

        public static List<uint> AllRunningPids()
        {
            // A one-time snapshot; processes may start or exit right after it is taken.
            Process[] allProcesses = Process.GetProcesses();

            List<uint> PIDs = new List<uint>();

            if (PIDs != null)
            {
                // get the PIDs
                foreach (Process p in allProcesses)
                    PIDs.Add((uint)p.Id);
            }

            return PIDs;
        }

        #endregion

        #region AllRunningProcessesOf

        public static Process[] AllRunningProcessesOf(string ProcessName, bool bUseLookupCache = false, bool bIgnoreVSHost = true)
        {
            if (string.IsNullOrEmpty(ProcessName) == false)
            {
                try
                {
                    // A cached hit returns a new array over the stored list without querying the
                    // system. The key is the name alone, so a later call gets whatever the first
                    // cached call stored, whichever bIgnoreVSHost that call used.
                    if (bUseLookupCache && s_processGetterCache.ContainsKey(ProcessName))
                    {
                        return s_processGetterCache[ProcessName].ToArray();
                    }

                    if (bIgnoreVSHost && bUseLookupCache)
                        bIgnoreVSHost = true;

                    List<Process> PIDs = new List<Process>();

                    Process[] Processes = Process.GetProcessesByName(ProcessName);
                    if (Processes != null && Processes.Length > 0)
                    {
                        foreach (Process p in Processes)
                            PIDs.Add(p);
                    }

                    // With bIgnoreVSHost false, the .vshost processes follow the plain ones in the
                    // result.
                    if (bIgnoreVSHost == false)
                    {
                        Processes = Process.GetProcessesByName(ProcessName + ".vshost");
                        if (Processes != null && Processes.Length > 0)
                        {
                            foreach (Process p in Processes)
                                PIDs.Add(p);
                        }
                    }

                    // Only the first cached lookup for a name stores its list; later ones return
                    // early at the check above.
                    if (bUseLookupCache && s_processGetterCache.ContainsKey(ProcessName) == false)
                    {
                        s_processGetterCache[ProcessName] = new List<Process>();
                        s_processGetterCache[ProcessName].AddRange(PIDs);
                    }

                    return PIDs.ToArray();
                }
                catch (Exception)
                {
                    // nothing todo
                }
            }

            // An empty name or any failure yields an empty array, not null.
            return new Process[0];
        }

        #endregion

        #region GetCommandLineArgumentsForProcessPID

        /// <summary>
        /// Reads the command line of one PID through WMI's Win32_Process class and splits it into a
        /// quoted executable path and the rest. Returns false, with both outs empty, when the query
        /// fails, no record is found, or the command line is empty or does not start with a quote.
        /// </summary>
        public static bool GetCommandLineArgumentsForProcessPID(int ProcessId, out string ProcessFileNameNPath, out string CommandLineParams)
        {
            ProcessFileNameNPath = string.Empty;
            CommandLineParams = string.Empty;

            // hideous code but it is what it is : hope it works acceptable fast in a for loop scenario
            try
            {
                // The PID is an int, so formatting it straight into the WQL text inserts only
                // digits and an optional sign.
                string Query = string.Format("SELECT CommandLine from Win32_Process WHERE ProcessId = {0}", ProcessId);
                // there should only be 1 record
                using (ManagementObjectSearcher query = new ManagementObjectSearcher(Query))
                using (ManagementObjectCollection processList = query.Get())
                if (processList != null && processList.Count > 0)
                {
                    foreach (ManagementObject obj in processList)
                    {
                        if (obj != null)
                        {
                            string CommandLine = string.Empty;
                            if (obj["CommandLine"] != null && string.IsNullOrEmpty(obj["CommandLine"].ToString()) == false)
                                CommandLine = obj["CommandLine"].ToString().Trim();

                            if (string.IsNullOrEmpty(CommandLine) == false)
                            {
                                // ""C:\Program Files\AVG\Firewall\vshost32.exe" a"

                                int indexOfFirst = CommandLine.IndexOf('\"');
                                // Finds the closing quote after the opening one; the value is -1
                                // when there is no opening quote.
                                int indexOfSecond = indexOfFirst >= 0 ? CommandLine.IndexOf('\"', indexOfFirst + 1) : -1;

                                if (indexOfFirst == 0 && indexOfSecond > -1)
                                {
                                    // The path is the text between the two quotes that open the
                                    // line.
                                    ProcessFileNameNPath = Win32.Functions.GetLongFileNameNPathOrPath(CommandLine.Substring(indexOfFirst + 1, indexOfSecond - indexOfFirst - 1));
                                    // Skips the closing quote and the one character after it,
                                    // normally the separating space. Example: "C:\x\a.exe" -p 1
                                    // gives indexOfSecond 11, the path C:\x\a.exe and the
                                    // arguments -p 1. A line ending within one character after the
                                    // quote gives empty arguments.
                                    CommandLineParams = (CommandLine.Length > (indexOfSecond + 2)) ? CommandLine.Substring(indexOfSecond + 2) : string.Empty;

                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        #endregion

        #region FoundExactProcessExeNCommandLinePrmsInRunningProcesses

        /// <summary>
        /// Finds the first process in runningProcesses whose executable path and arguments match
        /// the given ones, returning it and its index. The PID_Hint process, if it is in the array,
        /// is checked first, and each other process then costs one WMI query, in array order. A
        /// negative hint is treated as 0, which means no hint.
        /// </summary>
        public static bool FoundExactProcessExeNCommandLinePrmsInRunningProcesses(Process[] runningProcesses, string ProcessFileNameNPath, string CommandLineParams, int PID_Hint,
                                                                                  out Process process, out int indexFound)
        {
            process = null;
            indexFound = -1;

            try
            {
                if (runningProcesses == null || runningProcesses.Length == 0)
                    return false;

                if (PID_Hint < 0)
                    PID_Hint = 0;

                bool Found = false;

                // first, go for a the PID hint
                if (PID_Hint > 0)
                {
                    for (int iP = 0; iP < runningProcesses.Length; ++iP)
                    {
                        Process p = runningProcesses[iP];
                        if (p != null && p.Id == PID_Hint)
                        {
                            // get the command line to compare
                            string ProcessFileNameNPath_CurrentWalker = string.Empty;
                            string CommandLineParams_CurrentWalker = string.Empty;

                            if (GetCommandLineArgumentsForProcessPID(p.Id, out ProcessFileNameNPath_CurrentWalker, out CommandLineParams_CurrentWalker))
                            {
                                if (ProcessFileExeNCommandLineParamsComparer_FoundMatch(ProcessFileNameNPath_CurrentWalker, CommandLineParams_CurrentWalker,
                                                                                        ProcessFileNameNPath, CommandLineParams))
                                {
                                    Found = true;

                                    process = p;
                                    indexFound = iP;
                                }
                            }

                            // Stops at the hinted PID whether or not it matched; the full scan
                            // below skips that PID, so it is not queried twice.
                            break;
                        }
                    }
                }

                // if we found it, we are done
                if (Found)
                    return Found;

                // go thru any process then
                for (int iP = 0; iP < runningProcesses.Length; ++iP)
                {
                    Process p = runningProcesses[iP];
                    if (p != null && p.Id != PID_Hint)
                    {
                        // get the command line to compare
                        string ProcessFileNameNPath_CurrentWalker = string.Empty;
                        string CommandLineParams_CurrentWalker = string.Empty;

                        if (GetCommandLineArgumentsForProcessPID(p.Id, out ProcessFileNameNPath_CurrentWalker, out CommandLineParams_CurrentWalker))
                        {
                            if (ProcessFileExeNCommandLineParamsComparer_FoundMatch(ProcessFileNameNPath_CurrentWalker, CommandLineParams_CurrentWalker,
                                                                                    ProcessFileNameNPath, CommandLineParams))
                            {
                                Found = true;

                                process = p;
                                indexFound = iP;

                                break;
                            }
                        }
                    }

                }

                return Found;
            }
            catch (Exception)
            {
                // nothing todo
            }

            // Reached when an exception escapes, such as a null path or null arguments failing
            // inside the comparer.
            return false;
        }

        #endregion

        /// <summary>
        /// Compares both values after trimming and ignoring case, so " C:\X\A.EXE" matches
        /// "c:\x\a.exe". Inner spaces count, so "-p  1" does not match "-p 1". Null arguments throw
        /// NullReferenceException at Trim.
        /// </summary>
        public static bool ProcessFileExeNCommandLineParamsComparer_FoundMatch(string ProcessFileNameNPath_Left, string CommandLineParams_Left,
                                                                               string ProcessFileNameNPath_Right, string CommandLineParams_Right)
        {
            if (string.Compare(ProcessFileNameNPath_Left.Trim(), ProcessFileNameNPath_Right.Trim(), true) == 0 &&
                string.Compare(CommandLineParams_Left.Trim(), CommandLineParams_Right.Trim(), true) == 0)
            {
                return true;
            }

            return false;
        }
    }

    #endregion
}
