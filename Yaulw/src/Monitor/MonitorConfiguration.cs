/*
 * Holds the monitor's list of processes and services to watch, in a form XmlSerializer can read
 * and write, together with the runtime state the monitor keeps for each entry. The root class owns
 * one process list and one service list; every add goes through that list's own Add method. Each
 * add checks that the target exists on this machine and is not already listed, and a process must
 * also not appear on the exclusion list in MonitorDataStore. Each ProcessExe and ServiceExe
 * records its recent start and fail times in bounded lists, which the monitor can query over a
 * time window to decide whether to restart. Clone and CompareTo let callers snapshot a
 * configuration and check whether it changed.
 */
namespace Yaulw.Monitor
{
    /// <summary>
    /// The root element is "configuration" in the XML namespace "Monitor", so a file whose root has
    /// another name or namespace will not deserialize into this class.
    /// </summary>
    [System.Xml.Serialization.XmlRoot("configuration", Namespace = "Monitor", IsNullable = false)] public class MonitorConfiguration : System.ICloneable
    {
        #region public data
        /// <summary>
        /// Public fields so XmlSerializer writes them as child elements; the constructor gives them
        /// empty lists, and the properties below read them without a null check.
        /// </summary>
        public MonitoredProcessesW MonitoredProcesses = null;
        public MonitoredServicesW MonitoredServices = null;
        #endregion
        #region constructor and properties
        /// <summary>
        /// Starts both lists empty, so the Has* properties and the StartNFail methods can run on a
        /// new or just-deserialized instance without any further setup.
        /// </summary>
        public MonitorConfiguration()
        {
            MonitoredProcesses = new MonitoredProcessesW();
            MonitoredServices = new MonitoredServicesW();
        }

        /// <summary>
        /// Each of these three reads goes through the ProcessExes/ServiceExes getters, which build
        /// a new array every call, so they are cheap only for short lists.
        /// </summary>
        internal bool ConfiguredHasAny
        {
            get { return MonitoredProcesses.ProcessExes.Length > 0 || MonitoredServices.ServiceExes.Length > 0; }
        }
        internal bool ConfiguredHasAnyProcesses
        {
            get { return MonitoredProcesses.ProcessExes.Length > 0; }
        }
        internal bool ConfiguredHasAnyServices
        {
            get { return MonitoredServices.ServiceExes.Length > 0; }
        }

        #region StartNFail
        /// <summary>
        /// Wipes the recorded start and fail times of every process and service entry. PID and
        /// InErrorState are left as they are.
        /// </summary>
        internal void ClearAllStartNFailTimes()
        {
            MonitoredProcesses.ClearProcessExeStartNFailTimes();
            MonitoredServices.ClearServiceExeStartNFailTimes();
        }

        /// <summary>
        /// Only fail times are checked here; an entry that has start times but no fail times does
        /// not make this true.
        /// </summary>
        internal bool HasAnyStartNFailTimes()
        {
            if (MonitoredProcesses.HasAnyProcessExeStartNFailTimes() || MonitoredServices.HasAnyServiceExeStartNFailTimes()) return true;
            else return false;
        }
        #endregion
        #endregion

        #region IClonable overrides
        /// <summary>
        /// Cloning the lists rather than copying the references means editing the copy cannot add,
        /// remove or change an entry in the original.
        /// </summary>
        public object Clone()
        {
            // Each list is cloned through its own Clone, which copies the entries it holds as well.
            return new MonitorConfiguration { MonitoredProcesses = (MonitoredProcessesW)MonitoredProcesses.Clone(), MonitoredServices = (MonitoredServicesW)MonitoredServices.Clone() };
        }
        #endregion

        #region external MonitoredProcessesW and ProcessExe
        /// <summary>
        /// Wraps an untyped ArrayList of ProcessExe and exposes it as an array so XmlSerializer can
        /// read and write it as repeated "Process" elements.
        /// </summary>
        public class MonitoredProcessesW : System.IComparable, System.ICloneable
        {
            #region get and set
            /// <summary>
            /// Holds only ProcessExe objects; every public path that adds one goes through
            /// AddProcessExe, which does the existence, exclusion and duplicate checks.
            /// </summary>
            private System.Collections.ArrayList m_ArrayList;
            public MonitoredProcessesW()
            {
                m_ArrayList = new System.Collections.ArrayList();
            }
            /// <summary>
            /// this cannot be blank for xml serialization. Use Clear() instead
            /// </summary>
            [System.Xml.Serialization.XmlElement("Process")] public ProcessExe[] ProcessExes
            {
                // Returns a new array, so adding to it or removing from it does not change the
                // list, but the elements are the stored objects, so setting PID or InErrorState on
                // them changes the stored entries.
                get
                {
                    ProcessExe[] arr = new ProcessExe[m_ArrayList.Count];
                    m_ArrayList.CopyTo(arr);
                    return arr;
                }
                // Replacing the list re-runs every entry through AddProcessExe. As a result,
                // entries read from XML whose file is missing, whose name is excluded, or that
                // repeat a path and arguments are silently dropped.
                set
                {
                    // A null array leaves the current list as it is instead of emptying it; Clear
                    // is the way to empty it.
                    if (value == null) return;
                    m_ArrayList.Clear();
                    foreach (ProcessExe p in value) AddProcessExe(p);
                }
            }

            /// <summary>
            /// Matches the full stored path case-insensitively. More than one entry can match
            /// because entries with the same path but different arguments are allowed.
            /// </summary>
            public ProcessExe[] GetProcessExesByProcessExeFileNameNPath(string ProcessExeFileNameNPath)
            {
                System.Collections.Generic.List<ProcessExe> list = new System.Collections.Generic.List<ProcessExe>();
                foreach (ProcessExe p in m_ArrayList)
                {
                    if (System.String.Compare(p.ProcessExeFileNameNPath, ProcessExeFileNameNPath, true) == 0) list.Add(p);
                }
                return list.ToArray();
            }
            /// <summary>
            /// Matches on the bare file name, so "C:\a\app.exe" and "D:\b\APP.exe" both match
            /// "app"; the result can hold entries from different folders.
            /// </summary>
            public ProcessExe[] GetProcessExesByProcessExeFileNameWithoutExtension(string ProcessExeFileNameWithoutExtension)
            {
                System.Collections.Generic.List<ProcessExe> list = new System.Collections.Generic.List<ProcessExe>();
                foreach (ProcessExe p in m_ArrayList)
                {
                    if (System.String.Compare(System.IO.Path.GetFileNameWithoutExtension(p.ProcessExeFileNameNPath), ProcessExeFileNameWithoutExtension, true) == 0) list.Add(p); // ignore case comparison
                }
                return list.ToArray();
            }
            #endregion

            #region public add, isunique, remove, clear
            /// <summary>
            /// Returns true when a new entry was stored, or when an entry with the same path and
            /// arguments already existed and its working directory was changed to the new one. It
            /// returns false for null or pathless input, a missing file, an excluded name, or an
            /// exact duplicate.
            /// </summary>
            public bool AddProcessExe(ProcessExe processExe)
            {
                bool result = false;
                // The object is stored as given; unlike the string overload, its path is not
                // trimmed or passed through GetLongFileNameNPathOrPath.
                if (processExe != null && !System.String.IsNullOrEmpty(processExe.ProcessExeFileNameNPath))
                {
                    // Makes sure the later Trim calls in FoundMatch and CompareTo have a string to
                    // work on even if these were never set.
                    if (processExe.CommandLinePrms == null) processExe.CommandLinePrms = System.String.Empty;
                    if (processExe.WorkingDirectory == null) processExe.WorkingDirectory = System.String.Empty;
                    ProcessExe foundP = null;
                    // The && chain stops early, so foundP is filled only when the file exists and
                    // the name is not excluded. A duplicate of a missing or excluded file
                    // therefore returns false without touching the stored entry.
                    if (ProcessExeFileExistsLocally(processExe) && IsNotExcludedProcessExe(processExe) && IsUniqueProcessExe(processExe, out foundP))
                        result = (m_ArrayList.Add(processExe) >= 0);
                    else if (foundP != null)
                    {
                        // Working directory is not part of an entry's identity. For example,
                        // re-adding "app.exe" with args "-x" and folder "D:\w" over a stored entry
                        // with folder "C:\w" returns true and moves the stored entry to "D:\w".
                        result = (System.String.Compare(foundP.WorkingDirectory, processExe.WorkingDirectory, true) != 0);
                        if (result) foundP.WorkingDirectory = processExe.WorkingDirectory;
                    }
                }
                return result;
            }

            /// <summary>
            /// Same rules as the object overload, but the inputs are trimmed and the path goes
            /// through GetLongFileNameNPathOrPath before the checks, so the stored path is in that
            /// normalized form.
            /// </summary>
            public bool AddProcessExe(string ProcessExeFileNameNPath, string CommandLinePrms, string WorkingDirectory)
            {
                bool result = false;
                if (!System.String.IsNullOrEmpty(ProcessExeFileNameNPath))
                {
                    if (CommandLinePrms == null) CommandLinePrms = System.String.Empty;
                    if (WorkingDirectory == null) WorkingDirectory = System.String.Empty;
                    // A null or empty argument or folder is turned into "" before Trim, so a
                    // missing argument never causes a null dereference here.
                    ProcessExe p = new ProcessExe(Yaulw.Win32.Functions.GetLongFileNameNPathOrPath(ProcessExeFileNameNPath.Trim()), CommandLinePrms.Trim(), WorkingDirectory.Trim());
                    ProcessExe foundP = null;
                    // Unique here means no stored entry has the same path and arguments; the
                    // comparison ignores case and surrounding spaces.
                    if (ProcessExeFileExistsLocally(p) && IsNotExcludedProcessExe(p) && IsUniqueProcessExe(p, out foundP))
                        result = (m_ArrayList.Add(p) >= 0);
                    else if (foundP != null)
                    {
                        result = (System.String.Compare(foundP.WorkingDirectory, p.WorkingDirectory, true) != 0);
                        if (result) foundP.WorkingDirectory = p.WorkingDirectory;
                    }
                }
                return result;
            }

            /// <summary>
            /// Answers what the string overload of AddProcessExe would return for the same input,
            /// without storing anything or changing a working directory.
            /// </summary>
            public bool CanAddProcessExe(string ProcessExeFileNameNPath, string CommandLinePrms, string WorkingDirectory)
            {
                bool result = false;
                if (!System.String.IsNullOrEmpty(ProcessExeFileNameNPath))
                {
                    if (CommandLinePrms == null) CommandLinePrms = System.String.Empty;
                    if (WorkingDirectory == null) WorkingDirectory = System.String.Empty;
                    ProcessExe p = new ProcessExe(Yaulw.Win32.Functions.GetLongFileNameNPathOrPath(ProcessExeFileNameNPath.Trim()), CommandLinePrms.Trim(), WorkingDirectory.Trim());
                    ProcessExe foundP = null;
                    // It also returns true for a duplicate whose working directory differs,
                    // because AddProcessExe would then report success by updating that entry.
                    if (ProcessExeFileExistsLocally(p) && IsNotExcludedProcessExe(p) && IsUniqueProcessExe(p, out foundP))
                        result = true;
                    else if (foundP != null)
                        result = (System.String.Compare(foundP.WorkingDirectory, p.WorkingDirectory, true) != 0);
                }
                return result;
            }

            /// <summary>
            /// Removes only the first entry whose path and arguments match, ignoring case. The path
            /// is trimmed but not normalized, so it must be given in the same form as the stored
            /// entry.
            /// </summary>
            public bool RemoveProcessExe(string ProcessExeFileNameNPath, string CommandLinePrms)
            {
                if (!System.String.IsNullOrEmpty(ProcessExeFileNameNPath))
                {
                    if (CommandLinePrms == null) CommandLinePrms = System.String.Empty;
                    int index = -1;
                    for (int i = 0; i < m_ArrayList.Count; i++)
                    {
                        ProcessExe p = (ProcessExe)m_ArrayList[i];
                        // Trim is called again on each pass, so a null path cannot reach it; the
                        // IsNullOrEmpty check above guards against that.
                        if (p.FoundMatch(ProcessExeFileNameNPath.Trim(), CommandLinePrms.Trim()))
                        {
                            index = i;
                            break;
                        }
                    }
                    if (index != -1)
                    {
                        m_ArrayList.RemoveAt(index);
                        return true;
                    }
                }
                return false;
            }
            /// <summary>
            /// Empties the list without going through the ProcessExes setter, which ignores a null
            /// value.
            /// </summary>
            public void Clear()
            {
                m_ArrayList.Clear();
            }
            #endregion

            #region exposed methods
            /// <summary>
            /// Goes through the ProcessExes copy, but the elements are the stored objects, so their
            /// lists are cleared in place.
            /// </summary>
            public void ClearProcessExeStartNFailTimes()
            {
                foreach (ProcessExe processExe in this.ProcessExes) processExe.ClearStartNFailTimes();
            }
            /// <summary>
            /// Only fail times count here, as in the root's HasAnyStartNFailTimes.
            /// </summary>
            public bool HasAnyProcessExeStartNFailTimes()
            {
                foreach (ProcessExe processExe in this.ProcessExes) if (processExe.LastFailedTimes.Count > 0) return true;
                return false;
            }
            /// <summary>
            /// Resets PID to 0 on every stored entry, which marks each one as not yet matched to a
            /// running process for HasIncompletePidInformation and QueryAllPidInfo; the return
            /// value is always null.
            /// </summary>
            public ProcessExe ClearPidInformation()
            {
                foreach (ProcessExe p in this.ProcessExes)
                {
                    p.PID = 0;
                }
                return null;
            }
            /// <summary>
            /// True as soon as one entry has PID 0, which is its value from construction, from
            /// Clone, and after ClearPidInformation.
            /// </summary>
            public bool HasIncompletePidInformation()
            {
                foreach (ProcessExe p in this.ProcessExes)
                {
                    if (p.PID == 0) return true;
                }
                return false;
            }
            /// <summary>
            /// Collects the PIDs of entries that have one, filtered by two flags. Passing false for
            /// bIncludeErrorStatePids leaves out entries in an error state, and passing false for
            /// bIncludeNonRestartPids leaves out entries with AllowRestart false.
            /// </summary>
            public uint[] QueryAllPidInfo(bool bIncludeErrorStatePids, bool bIncludeNonRestartPids)
            {
                System.Collections.Generic.List<uint> list = new System.Collections.Generic.List<uint>();
                foreach (ProcessExe p in this.ProcessExes)
                {
                    // Entries with PID 0 are never returned, whatever the flags.
                    if (p.PID != 0)
                    {
                        // The four branches cover every flag combination. For example, with
                        // (false, false), an entry that has PID 42, is not in error and allows
                        // restart is returned; the same entry with AllowRestart false is dropped.
                        if (bIncludeErrorStatePids && bIncludeNonRestartPids)
                        {
                            list.Add(p.PID);
                        }
                        else if (bIncludeErrorStatePids == false && bIncludeNonRestartPids)
                        {
                            if (p.InErrorState == false) list.Add(p.PID);
                        }
                        else if (bIncludeErrorStatePids && bIncludeNonRestartPids == false)
                        {
                            if (p.AllowRestart == true) list.Add(p.PID);
                        }
                        else if (bIncludeErrorStatePids == false && bIncludeNonRestartPids == false)
                        {
                            if (p.InErrorState == false && p.AllowRestart == true) list.Add(p.PID);
                        }
                    }
                }
                return list.ToArray();
            }
            /// <summary>
            /// Counts entries flagged InErrorState, whether or not they have a PID.
            /// </summary>
            public uint NumberOfPidsInErrorState()
            {
                uint num = 0;
                foreach (ProcessExe p in this.ProcessExes)
                {
                    if (p.InErrorState) ++num;
                }
                return num;
            }
            /// <summary>
            /// Returns the first entry with that PID or null. Asking for PID 0 returns the first
            /// entry that has no PID yet.
            /// </summary>
            public ProcessExe GetProcessExeForPid(uint PID)
            {
                foreach (ProcessExe p in this.ProcessExes)
                {
                    if (p.PID == PID) return p;
                }
                return null;
            }
            #endregion

            #region private
            #region is UniqueProcessExe
            /// <summary>
            /// Identity is path plus arguments, both trimmed and compared case-insensitively;
            /// foundP lets the caller update the existing entry's working directory.
            /// </summary>
            private bool IsUniqueProcessExe(ProcessExe processExe, out ProcessExe foundP)
            {
                foundP = null;
                foreach (ProcessExe p in m_ArrayList)
                {
                    if (p.FoundMatch(processExe.ProcessExeFileNameNPath, processExe.CommandLinePrms))
                    {
                        foundP = p;
                        return false;
                    }
                }
                return true;
            }
            #endregion

            #region IsNotExcludedProcessExe
            /// <summary>
            /// Compares the file name without its extension, ignoring case, to each name in the
            /// shared exclusion list. With "notepad" listed, "C:\Windows\notepad.exe" is rejected.
            /// </summary>
            private bool IsNotExcludedProcessExe(ProcessExe processExe)
            {
                // A null or empty exclusion list lets every process through.
                if (MonitorDataStore.MonitoredProcessNamesExclusionList != null && MonitorDataStore.MonitoredProcessNamesExclusionList.Count > 0)
                {
                    foreach (string s in MonitorDataStore.MonitoredProcessNamesExclusionList)
                    {
                        if (System.String.Compare(s, System.IO.Path.GetFileNameWithoutExtension(processExe.ProcessExeFileNameNPath), true) == 0)
                            return false;
                    }
                }
                return true;
            }
            #endregion

            /// <summary>
            /// Relative paths are resolved against the current directory by File.Exists, so the
            /// same config can pass or fail depending on where the program runs.
            /// </summary>
            private bool ProcessExeFileExistsLocally(ProcessExe processExe)
            {
                return System.IO.File.Exists(processExe.ProcessExeFileNameNPath);
            }
            #endregion

            #region IComparable overrides
            /// <summary>
            /// Orders lists first by size, with a larger count giving -1. Lists of equal size are
            /// then compared entry by entry after sorting, and if those all match, in stored order,
            /// so the same entries in a different order compare as unequal.
            /// </summary>
            public int CompareTo(object obj)
            {
                if (obj is MonitoredProcessesW)
                {
                    MonitoredProcessesW otherM = (MonitoredProcessesW)obj;
                    int otherCount = otherM.m_ArrayList.Count;
                    int thisCount = this.m_ArrayList.Count;
                    // An empty list ranks after a non-empty one, which fits the count rule below:
                    // fewer entries give 1.
                    if (otherCount == 0 && thisCount != 0) return -1;
                    else if (otherCount == 0 && thisCount == 0) return 0;
                    else if (otherCount != 0 && thisCount == 0) return 1;

                    else if (otherCount < thisCount) return -1;
                    else if (otherCount > thisCount) return 1;
                    else
                    {
                        // Sorting copies keeps the stored order intact for the second pass and for
                        // the ProcessesExes getter; the copies still share the ProcessExe objects.
                        System.Collections.ArrayList otherList = (System.Collections.ArrayList)otherM.m_ArrayList.Clone();
                        System.Collections.ArrayList thisList = (System.Collections.ArrayList)this.m_ArrayList.Clone();
                        otherList.Sort();
                        thisList.Sort();
                        int k = 0;
                        for (int i = 0; i < thisCount; i++)
                        {
                            ProcessExe oP = (ProcessExe)otherList[i];
                            ProcessExe tP = (ProcessExe)thisList[i];
                            k = oP.CompareTo(tP);
                            if (k != 0)
                            {
                                break;
                            }
                        }
                        // Reached only when the sorted lists match. For example, stored [A,B]
                        // against [B,A] sorts to equal, but the first pair here compares A with B
                        // and returns nonzero.
                        if (k == 0)
                        {
                            for (int i = 0; i < otherM.m_ArrayList.Count; i++)
                            {
                                ProcessExe oP = (ProcessExe)otherM.m_ArrayList[i];
                                ProcessExe tP = (ProcessExe)this.m_ArrayList[i];
                                k = oP.CompareTo(tP);
                                if (k != 0)
                                {
                                    break;
                                }
                            }
                        }
                        return k;
                    }
                }
                else
                {
                    throw (new System.ArgumentException("object is not a MonitoredProcessesW"));
                }
            }
            #endregion

            #region IClonable overrides
            /// <summary>
            /// Copies only what ProcessExe.Clone copies, so the new list starts with no PIDs, no
            /// error flags and no recorded times.
            /// </summary>
            public object Clone()
            {
                // Each ProcessExe is cloned too, so a change made through the copy leaves the
                // original's entries as they are.
                MonitoredProcessesW copy = new MonitoredProcessesW();
                foreach (ProcessExe p in m_ArrayList) copy.m_ArrayList.Add(p.Clone());
                return copy;
            }
            #endregion
        }

        /// <summary>
        /// Describes one process to watch. The path, arguments, working directory and AllowRestart
        /// are saved to XML; the PID, error flag and start and fail history exist only at run time.
        /// </summary>
        public class ProcessExe : System.IComparable, System.ICloneable
        {
            #region get and set
            /// <summary>
            /// Process full file name w/ extension and path
            /// </summary>
            private string _ProcessExeFileNameNPath = "";
            /// <summary>
            /// The path is written as the text of the "Process" element; the other settings are
            /// attributes.
            /// </summary>
            [System.Xml.Serialization.XmlText] public string ProcessExeFileNameNPath
            {
                get { return this._ProcessExeFileNameNPath; }
                // Null or empty assignments are ignored, so once a path is set it can be changed
                // but not cleared, and deserializing an empty element leaves it as "".
                set { if (!System.String.IsNullOrEmpty(value)) this._ProcessExeFileNameNPath = value; }
            }
            private string _CommandLinePrms = "";
            [System.Xml.Serialization.XmlAttribute("CommandLinePrms")] public string CommandLinePrms
            {
                // Returns "" while unset, so callers can Trim or compare without a null check. The
                // setter ignores null and empty, so a value cannot be cleared back to "".
                get { if (System.String.IsNullOrEmpty(this._CommandLinePrms)) return ""; else return this._CommandLinePrms; }
                set { if (!System.String.IsNullOrEmpty(value)) this._CommandLinePrms = value; }
            }
            private string _WorkingDirectory;
            [System.Xml.Serialization.XmlAttribute("WorkingDirectory")] public string WorkingDirectory
            {
                get { if (System.String.IsNullOrEmpty(this._WorkingDirectory)) return ""; else return this._WorkingDirectory; }
                set { if (!System.String.IsNullOrEmpty(value)) this._WorkingDirectory = value; }
            }
            /// <summary>
            /// Defaults to true, so an XML entry without the attribute is treated as restartable.
            /// </summary>
            private bool _AllowRestart = true;
            [System.Xml.Serialization.XmlAttribute("AllowRestart")] public bool AllowRestart
            {
                get { return _AllowRestart; }
                set { this._AllowRestart = value; }
            }

            // internal
            internal readonly System.Collections.Generic.List<System.DateTime> LastFailedTimes = new System.Collections.Generic.List<System.DateTime>();
            /// <summary>
            /// Internal, so XmlSerializer leaves these out. The lists are oldest first and capped
            /// by the nMaxCapacity given to AddStartTime and AddFailTime.
            /// </summary>
            internal readonly System.Collections.Generic.List<System.DateTime> LastStartedTimes = new System.Collections.Generic.List<System.DateTime>();
            /// <summary>
            /// Set by the monitor outside this class. It filters QueryAllPidInfo and is counted by
            /// NumberOfPidsInErrorState.
            /// </summary>
            internal bool InErrorState;
            /// <summary>
            /// 0 means no running process has been matched to this entry yet.
            /// </summary>
            internal uint PID;
            #endregion

            #region constructor
            /// <summary>
            /// Needed by XmlSerializer, which then fills the properties through their setters.
            /// </summary>
            public ProcessExe()
            {
                this.PID = 0;
                this.InErrorState = false;
            }
            /// <summary>
            /// Each value is trimmed, and null or empty ones are skipped, leaving the defaults: ""
            /// for the path and arguments, and an unset folder, which reads as "".
            /// </summary>
            public ProcessExe(string ProcessExeFileNameNPath, string CommandLinePrms, string WorkingDirectory)
            {
                if (!System.String.IsNullOrEmpty(ProcessExeFileNameNPath))
                    this.ProcessExeFileNameNPath = ProcessExeFileNameNPath.Trim();
                if (!System.String.IsNullOrEmpty(CommandLinePrms))
                    this.CommandLinePrms = CommandLinePrms.Trim();
                if (!System.String.IsNullOrEmpty(WorkingDirectory))
                    this.WorkingDirectory = WorkingDirectory.Trim();
                this.PID = 0;
                this.InErrorState = false;
            }

            /// <summary>
            /// Lowercased file name without its extension, for example "C:\Apps\MyApp.EXE" gives
            /// "myapp"; it is "" while no path is set.
            /// </summary>
            internal string ProcessName
            {
                get
                {
                    if (!System.String.IsNullOrEmpty(this.ProcessExeFileNameNPath))
                    {
                        string procName = System.IO.Path.GetFileNameWithoutExtension(ProcessExeFileNameNPath); // always use short name instead
                        return procName.ToLower();
                    }
                    return System.String.Empty;
                }
            }
            #endregion

            #region exposed but internal methods
            /// <summary>
            /// Clears both histories so the window counts start from zero.
            /// </summary>
            internal void ClearStartNFailTimes()
            {
                this.LastStartedTimes.Clear();
                this.LastFailedTimes.Clear();
            }
            /// <summary>
            /// The most recently added fail time, or DateTime.MinValue when there is none; MinValue
            /// is why AddFailTime ignores that value.
            /// </summary>
            internal System.DateTime LastFailTime
            {
                get
                {
                    if (this.LastFailedTimes.Count > 0) return System.Linq.Enumerable.Last<System.DateTime>(this.LastFailedTimes);
                    return System.DateTime.MinValue;
                }
            }
            /// <summary>
            /// True when nothing has failed yet or at least ts has passed since the last fail. With
            /// ts of 5 minutes and a fail 2 minutes ago it returns false.
            /// </summary>
            internal bool LastFailTimeTimeoutExceeded(System.TimeSpan ts)
            {
                if (this.LastFailedTimes.Count > 0)
                {
                    System.TimeSpan span = System.DateTime.Now - this.LastFailTime;
                    if (span < ts) return false;
                }
                return true;
            }
            /// <summary>
            /// The most recently added start time, or DateTime.MinValue when none is recorded.
            /// </summary>
            internal System.DateTime LastStartTime
            {
                get
                {
                    if (this.LastStartedTimes.Count > 0) return System.Linq.Enumerable.Last<System.DateTime>(this.LastStartedTimes);
                    return System.DateTime.MinValue;
                }
            }
            /// <summary>
            /// Same rule as LastFailTimeTimeoutExceeded, but measured from the last start time.
            /// </summary>
            internal bool LastStartTimeTimeoutExceeded(System.TimeSpan ts)
            {
                if (this.LastStartedTimes.Count > 0)
                {
                    System.TimeSpan span = System.DateTime.Now - this.LastStartTime;
                    if (span < ts) return false;
                }
                return true;
            }
            /// <summary>
            /// Appends a fail time and drops the oldest ones beyond the cap. With a cap of 3 and
            /// three stored times, adding a fourth gives n = 1 and removes the first.
            /// </summary>
            internal void AddFailTime(System.DateTime dtFail, int nMaxCapacity)
            {
                // MinValue is skipped because it is the "no time" marker returned by LastFailTime.
                if (dtFail != System.DateTime.MinValue)
                {
                    // A cap of 0 or less still keeps the newest time.
                    if (nMaxCapacity < 1) nMaxCapacity = 1;
                    this.LastFailedTimes.Add(dtFail);
                    // n can be above 1 when an earlier call used a larger cap.
                    if (this.LastFailedTimes.Count > nMaxCapacity)
                    {
                        // remove front
                        int n = this.LastFailedTimes.Count - nMaxCapacity;
                        for (int j = 0; j < n; j++) this.LastFailedTimes.RemoveAt(0);
                    }
                }
            }
            /// <summary>
            /// Same capping rules as AddFailTime, applied to the start history.
            /// </summary>
            internal void AddStartTime(System.DateTime dtStart, int nMaxCapacity)
            {
                if (dtStart != System.DateTime.MinValue)
                {
                    if (nMaxCapacity < 1) nMaxCapacity = 1;
                    this.LastStartedTimes.Add(dtStart);
                    if (this.LastStartedTimes.Count > nMaxCapacity)
                    {
                        // remove front
                        int n = this.LastStartedTimes.Count - nMaxCapacity;
                        for (int j = 0; j < n; j++) this.LastStartedTimes.RemoveAt(0);
                    }
                }
            }
            /// <summary>
            /// Counts recorded fails at or after Now minus span. With span 10 minutes and fails 3,
            /// 8 and 15 minutes ago, the count is 2. Times older than the cap allows are already
            /// gone.
            /// </summary>
            internal int GetFailTimesInGivenTimeSpan(System.TimeSpan span)
            {
                if (this.LastFailedTimes.Count == 0) return 0;
                else
                {
                    int count = 0;
                    // Uses local time, so the times stored must be local as well for the window to
                    // be right.
                    System.DateTime dt = System.DateTime.Now - span;
                    foreach (System.DateTime dtItem in this.LastFailedTimes)
                    {
                        if (dtItem >= dt) ++count;
                    }
                    return count;
                }
            }
            /// <summary>
            /// Exceeded means strictly more fails than nMaxTry in the window: with nMaxTry 3, four
            /// fails give true and three give false.
            /// </summary>
            internal bool GetFailTimesInGivenTimeSpanMaxTryExceeded(System.TimeSpan span, uint nMaxTry)
            {
                if (this.LastFailedTimes.Count == 0) return false;
                else
                {
                    int failCount = GetFailTimesInGivenTimeSpan(span);
                    // The int count is compared with the uint limit after both are widened to
                    // long, so a large nMaxTry does not wrap.
                    return failCount > nMaxTry;
                }
            }
            /// <summary>
            /// Same window count as GetFailTimesInGivenTimeSpan, applied to start times.
            /// </summary>
            internal int GetStartTimesInGivenTimeSpan(System.TimeSpan span)
            {
                if (this.LastStartedTimes.Count == 0) return 0;
                else
                {
                    int count = 0;
                    System.DateTime dt = System.DateTime.Now - span;
                    foreach (System.DateTime dtItem in this.LastStartedTimes)
                    {
                        if (dtItem >= dt) ++count;
                    }
                    return count;
                }
            }
            /// <summary>
            /// True only when the starts in the window exceed nMaxTry; an empty history is false.
            /// </summary>
            internal bool GetStartTimesInGivenTimeSpanMaxTryExceeded(System.TimeSpan span, uint nMaxTry)
            {
                if (this.LastStartedTimes.Count == 0) return false;
                else
                {
                    int startCount = GetStartTimesInGivenTimeSpan(span);
                    return startCount > nMaxTry;
                }
            }
            #endregion

            #region miscellanous
            /// <summary>
            /// The identity test used for duplicates and removal: path and arguments equal after
            /// trimming, ignoring case. The working directory and AllowRestart do not matter.
            /// </summary>
            internal bool FoundMatch(string ProcessExeFileNameNPath, string CommandLinePrms)
            {
                if (System.String.Compare(this.ProcessExeFileNameNPath.Trim(), ProcessExeFileNameNPath.Trim(), true) == 0
                    && System.String.Compare(this.CommandLinePrms.Trim(), CommandLinePrms.Trim(), true) == 0)
                {
                    return true;
                }
                return false;
            }
            #endregion

            #region IComparable overrides
            /// <summary>
            /// Orders by path, then arguments, then working directory, all trimmed and
            /// case-insensitive, then AllowRestart. ArrayList.Sort in the list's CompareTo relies
            /// on this.
            /// </summary>
            public int CompareTo(object obj)
            {
                if (obj is ProcessExe)
                {
                    ProcessExe p = (ProcessExe)obj;
                    int result = System.String.Compare(p.ProcessExeFileNameNPath.Trim(), this.ProcessExeFileNameNPath.Trim(), true);
                    if (result == 0) result = System.String.Compare(p.CommandLinePrms.Trim(), this.CommandLinePrms.Trim(), true);
                    if (result == 0) result = System.String.Compare(p.WorkingDirectory.Trim(), this.WorkingDirectory.Trim(), true);
                    // Reached only when all three strings match, so two entries differing only in
                    // AllowRestart are not equal.
                    if (result == 0) result = AllowRestart.CompareTo(p.AllowRestart);
                    return result;
                }
                else
                {
                    throw (new System.ArgumentException("object is not a ProcessExe"));
                }
            }
            #endregion

            #region IClonable overrides
            /// <summary>
            /// Copies the saved settings only. PID, InErrorState and both time lists start fresh in
            /// the copy.
            /// </summary>
            public object Clone()
            {
                return new ProcessExe(this.ProcessExeFileNameNPath, this.CommandLinePrms, this.WorkingDirectory) { AllowRestart = this.AllowRestart };
            }
            #endregion
        }
        #endregion
        #region external MonitoredServicesW and ServiceExe
        /// <summary>
        /// The service counterpart of MonitoredProcessesW, serialized as repeated "Service"
        /// elements. A service's identity is its name alone, with no arguments, folder, PID or
        /// exclusion list.
        /// </summary>
        public class MonitoredServicesW : System.IComparable, System.ICloneable
        {
            #region get and set
            private System.Collections.ArrayList m_ArrayList;
            public MonitoredServicesW()
            {
                m_ArrayList = new System.Collections.ArrayList();
            }
            /// <summary>
            /// this cannot be blank for xml serialization. Use Clear() instead
            /// </summary>
            [System.Xml.Serialization.XmlElement("Service")]
            public ServiceExe[] ServiceExes
            {
                get
                {
                    ServiceExe[] arr = new ServiceExe[m_ArrayList.Count];
                    // As with ProcessExes, the array is new but its elements are the stored
                    // objects.
                    m_ArrayList.CopyTo(arr);
                    return arr;
                }
                set
                {
                    // Null is ignored. Otherwise every entry is re-added through AddServiceExe,
                    // which drops services that do not exist on this machine and repeated names.
                    if (value == null) return;
                    m_ArrayList.Clear();
                    foreach (ServiceExe p in value) AddServiceExe(p);
                }
            }

            /// <summary>
            /// Returns the first entry whose name matches, ignoring case, or null for an empty name
            /// or no match.
            /// </summary>
            public ServiceExe GetServiceExeByServiceName(string Name)
            {
                if (!System.String.IsNullOrEmpty(Name))
                {
                    foreach (ServiceExe s in m_ArrayList)
                    {
                        if (System.String.Compare(s.Name, Name, true) == 0) return s; // ignore case comparison
                    }
                }
                return null;
            }
            #endregion

            #region public add, remove, clear
            /// <summary>
            /// Stores the given object untrimmed when the service exists and its name is not
            /// already listed. Unlike AddProcessExe, a duplicate is never updated and always gives
            /// false.
            /// </summary>
            public bool AddServiceExe(ServiceExe serviceExe)
            {
                bool result = false;
                if (serviceExe != null && !System.String.IsNullOrEmpty(serviceExe.Name))
                {
                    // The existence check runs first, so a duplicate name for a service that is
                    // missing here fails without being compared.
                    if (ServiceExistsLocally(serviceExe) && IsUniqueServiceExe(serviceExe)) result = (m_ArrayList.Add(serviceExe) >= 0);
                }
                return result;
            }
            /// <summary>
            /// The name is trimmed before the checks and before it is stored.
            /// </summary>
            public bool AddServiceExe(string Name)
            {
                bool result = false;
                if (!System.String.IsNullOrEmpty(Name))
                {
                    // A name that is only spaces trims to "" and, because the setter ignores empty
                    // values, leaves Name unset.
                    ServiceExe p = new ServiceExe(Name.Trim());
                    if (ServiceExistsLocally(p) && IsUniqueServiceExe(p)) result = (m_ArrayList.Add(p) >= 0);
                }
                return result;
            }
            /// <summary>
            /// Removes the first entry with that name, ignoring case and surrounding spaces, and
            /// returns whether one was removed.
            /// </summary>
            public bool RemoveServiceExe(string Name)
            {
                if (!System.String.IsNullOrEmpty(Name))
                {
                    int index = -1;
                    for (int i = 0; i < m_ArrayList.Count; i++)
                    {
                        ServiceExe p = (ServiceExe)m_ArrayList[i];
                        // The given name is trimmed both here and inside FoundMatch.
                        if (p.FoundMatch(Name.Trim()))
                        {
                            index = i;
                            break;
                        }
                    }
                    if (index != -1)
                    {
                        m_ArrayList.RemoveAt(index);
                        return true;
                    }
                }
                return false;
            }
            public void Clear()
            {
                m_ArrayList.Clear();
            }
            #endregion

            #region exposed methods
            /// <summary>
            /// Clears the stored entries' histories in place through the copied array.
            /// </summary>
            public void ClearServiceExeStartNFailTimes()
            {
                foreach (ServiceExe serviceExe in this.ServiceExes) serviceExe.ClearStartNFailTimes();
            }
            /// <summary>
            /// Only fail times count; start times alone give false.
            /// </summary>
            public bool HasAnyServiceExeStartNFailTimes()
            {
                foreach (ServiceExe serviceExe in this.ServiceExes) if (serviceExe.LastFailedTimes.Count > 0) return true;
                return false;
            }
            /// <summary>
            /// Same flag rules as QueryAllPidInfo but returns names. An entry is skipped only when
            /// its name is empty, since services have no PID.
            /// </summary>
            public string[] QueryAllServiceInfo(bool bIncludeErrorStateServices, bool bIncludeNonRestartServices)
            {
                System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
                foreach (ServiceExe p in this.ServiceExes)
                {
                    if (!System.String.IsNullOrEmpty(p.Name))
                    {
                        if (bIncludeErrorStateServices && bIncludeNonRestartServices)
                        {
                            list.Add(p.Name);
                        }
                        else if (bIncludeErrorStateServices == false && bIncludeNonRestartServices)
                        {
                            if (p.InErrorState == false) list.Add(p.Name);
                        }
                        else if (bIncludeErrorStateServices && bIncludeNonRestartServices == false)
                        {
                            if (p.AllowRestart == true) list.Add(p.Name);
                        }
                        else if (bIncludeErrorStateServices == false && bIncludeNonRestartServices == false)
                        {
                            if (p.InErrorState == false && p.AllowRestart == true) list.Add(p.Name);
                        }
                    }
                }
                return list.ToArray();
            }
            #endregion

            #region private
            #region is UniqueServiceExe
            /// <summary>
            /// Any stored entry with the same name, ignoring case and surrounding spaces, makes the
            /// new one a duplicate.
            /// </summary>
            private bool IsUniqueServiceExe(ServiceExe serviceExe)
            {
                foreach (ServiceExe p in m_ArrayList)
                {
                    if (p.FoundMatch(serviceExe.Name)) return false;
                }
                return true;
            }
            #endregion

            /// <summary>
            /// Existence is decided by ServiceW.DoesServiceExist, so a configured service that is
            /// not installed on this machine is dropped when the list is loaded.
            /// </summary>
            private bool ServiceExistsLocally(ServiceExe serviceExe)
            {
                return Yaulw.Process.ServiceW.DoesServiceExist(serviceExe.Name);
            }
            #endregion

            #region IComparable overrides
            /// <summary>
            /// Same ordering as MonitoredProcessesW.CompareTo: a larger count gives -1, then sorted
            /// entries are compared, then entries in stored order, so a reordered list counts as
            /// different.
            /// </summary>
            public int CompareTo(object obj)
            {
                if (obj is MonitoredServicesW)
                {
                    MonitoredServicesW otherM = (MonitoredServicesW)obj;
                    int otherCount = otherM.m_ArrayList.Count;
                    int thisCount = this.m_ArrayList.Count;
                    if (otherCount == 0 && thisCount != 0) return -1;
                    else if (otherCount == 0 && thisCount == 0) return 0;
                    else if (otherCount != 0 && thisCount == 0) return 1;

                    else if (otherCount < thisCount) return -1;
                    else if (otherCount > thisCount) return 1;
                    else
                    {
                        System.Collections.ArrayList otherList = (System.Collections.ArrayList)otherM.m_ArrayList.Clone();
                        System.Collections.ArrayList thisList = (System.Collections.ArrayList)this.m_ArrayList.Clone();
                        otherList.Sort();
                        thisList.Sort();
                        int k = 0;
                        for (int i = 0; i < thisCount; i++)
                        {
                            ServiceExe oP = (ServiceExe)otherList[i];
                            ServiceExe tP = (ServiceExe)thisList[i];
                            k = oP.CompareTo(tP);
                            if (k != 0)
                            {
                                break;
                            }
                        }
                        if (k == 0)
                        {
                            for (int i = 0; i < otherM.m_ArrayList.Count; i++)
                            {
                                ServiceExe oP = (ServiceExe)otherM.m_ArrayList[i];
                                ServiceExe tP = (ServiceExe)this.m_ArrayList[i];
                                k = oP.CompareTo(tP);
                                if (k != 0)
                                {
                                    break;
                                }
                            }
                        }
                        return k;
                    }
                }
                else
                {
                    throw (new System.ArgumentException("object is not a MonitoredServicesW"));
                }
            }
            #endregion

            #region IClonable overrides
            /// <summary>
            /// Copies only what ServiceExe.Clone copies, so the new entries have no error flag and
            /// no history.
            /// </summary>
            public object Clone()
            {
                // Each ServiceExe is cloned too, so the copy and the original share no entries.
                MonitoredServicesW copy = new MonitoredServicesW();
                foreach (ServiceExe s in m_ArrayList) copy.m_ArrayList.Add(s.Clone());
                return copy;
            }
            #endregion
        }
        /// <summary>
        /// Describes one service to watch. The name and AllowRestart are saved to XML; the error
        /// flag and the start and fail history exist only at run time.
        /// </summary>
        public class ServiceExe : System.IComparable, System.ICloneable
        {
            #region get and set
            /// <summary>
            /// Service name
            /// </summary>
            private string _Name;
            /// <summary>
            /// The name is the text of the "Service" element; unlike ProcessExe, it stays null
            /// until set, and empty assignments are ignored.
            /// </summary>
            [System.Xml.Serialization.XmlText]
            public string Name
            {
                get { return this._Name; }
                set { if (!System.String.IsNullOrEmpty(value)) this._Name = value; }
            }
            private bool _AllowRestart = true;
            [System.Xml.Serialization.XmlAttribute("AllowRestart")]
            public bool AllowRestart
            {
                get { return _AllowRestart; }
                set { this._AllowRestart = value; }
            }

            // internal
            internal readonly System.Collections.Generic.List<System.DateTime> LastFailedTimes = new System.Collections.Generic.List<System.DateTime>();
            internal readonly System.Collections.Generic.List<System.DateTime> LastStartedTimes = new System.Collections.Generic.List<System.DateTime>();
            /// <summary>
            /// Set outside this class; QueryAllServiceInfo uses it to filter.
            /// </summary>
            internal bool InErrorState;
            #endregion

            #region constructor
            /// <summary>
            /// For XmlSerializer, which sets Name from the element text afterwards.
            /// </summary>
            public ServiceExe()
            {
                this.InErrorState = false;
            }
            /// <summary>
            /// Trims the name; a null or empty name leaves Name null.
            /// </summary>
            public ServiceExe(string Name)
            {
                if (!System.String.IsNullOrEmpty(Name))
                    this.Name = Name.Trim();
                this.InErrorState = false;
            }
            #endregion

            #region miscellanous
            /// <summary>
            /// A null argument never matches. Both names are trimmed and compared without regard to
            /// case.
            /// </summary>
            internal bool FoundMatch(string Name)
            {
                if (Name != null)
                {
                    if (System.String.Compare(this.Name.Trim(), Name.Trim(), true) == 0) return true;
                }
                return false;
            }
            #endregion

            #region exposed but internal methods
            /// <summary>
            /// Clears both histories so the window counts start over.
            /// </summary>
            internal void ClearStartNFailTimes()
            {
                this.LastStartedTimes.Clear();
                this.LastFailedTimes.Clear();
            }
            internal System.DateTime LastFailTime
            {
                get
                {
                    if (this.LastFailedTimes.Count > 0) return System.Linq.Enumerable.Last<System.DateTime>(this.LastFailedTimes);
                    return System.DateTime.MinValue;
                }
            }
            internal bool LastFailTimeTimeoutExceeded(System.TimeSpan ts)
            {
                if (this.LastFailedTimes.Count > 0)
                {
                    System.TimeSpan span = System.DateTime.Now - this.LastFailTime;
                    if (span < ts) return false;
                }
                return true;
            }
            /// <summary>
            /// True only when the fails since Now minus span exceed nMaxTry; with nMaxTry 2, three
            /// recent fails give true.
            /// </summary>
            internal bool GetFailTimesInGivenTimeSpanMaxTryExceeded(System.TimeSpan span, uint nMaxTry)
            {
                if (this.LastFailedTimes.Count == 0) return false;
                else
                {
                    int failCount = GetFailTimesInGivenTimeSpan(span);
                    return failCount > nMaxTry;
                }
            }
            internal System.DateTime LastStartTime
            {
                get
                {
                    if (this.LastStartedTimes.Count > 0) return System.Linq.Enumerable.Last<System.DateTime>(this.LastStartedTimes);
                    return System.DateTime.MinValue;
                }
            }
            internal bool LastStartTimeTimeoutExceeded(System.TimeSpan ts)
            {
                if (this.LastStartedTimes.Count > 0)
                {
                    System.TimeSpan span = System.DateTime.Now - this.LastStartTime;
                    if (span < ts) return false;
                }
                return true;
            }
            internal bool GetStartTimesInGivenTimeSpanMaxTryExceeded(System.TimeSpan span, uint nMaxTry)
            {
                if (this.LastStartedTimes.Count == 0) return false;
                else
                {
                    int startCount = GetStartTimesInGivenTimeSpan(span);
                    return startCount > nMaxTry;
                }
            }
            /// <summary>
            /// Appends a fail time and keeps only the newest nMaxCapacity entries, with a minimum
            /// of one; MinValue is ignored because LastFailTime uses it as "none".
            /// </summary>
            internal void AddFailTime(System.DateTime dtFail, int nMaxCapacity)
            {
                if (dtFail != System.DateTime.MinValue)
                {
                    if (nMaxCapacity < 1) nMaxCapacity = 1;
                    this.LastFailedTimes.Add(dtFail);
                    if (this.LastFailedTimes.Count > nMaxCapacity)
                    {
                        // remove front
                        int n = this.LastFailedTimes.Count - nMaxCapacity;
                        for (int j = 0; j < n; j++) this.LastFailedTimes.RemoveAt(0);
                    }
                }
            }
            internal void AddStartTime(System.DateTime dtStart, int nMaxCapacity)
            {
                if (dtStart != System.DateTime.MinValue)
                {
                    if (nMaxCapacity < 1) nMaxCapacity = 1;
                    this.LastStartedTimes.Add(dtStart);
                    if (this.LastStartedTimes.Count > nMaxCapacity)
                    {
                        // remove front
                        int n = this.LastStartedTimes.Count - nMaxCapacity;
                        for (int j = 0; j < n; j++) this.LastStartedTimes.RemoveAt(0);
                    }
                }
            }
            /// <summary>
            /// Counts fails at or after Now minus span, in local time. With span 1 hour and fails
            /// 10 and 90 minutes ago, the count is 1.
            /// </summary>
            internal int GetFailTimesInGivenTimeSpan(System.TimeSpan span)
            {
                if (this.LastFailedTimes.Count == 0) return 0;
                else
                {
                    int count = 0;
                    System.DateTime dt = System.DateTime.Now - span;
                    foreach (System.DateTime dtItem in this.LastFailedTimes)
                    {
                        if (dtItem >= dt) ++count;
                    }
                    return count;
                }
            }
            /// <summary>
            /// Counts starts at or after Now minus span; an empty history gives 0.
            /// </summary>
            internal int GetStartTimesInGivenTimeSpan(System.TimeSpan span)
            {
                if (this.LastStartedTimes.Count == 0) return 0;
                else
                {
                    int count = 0;
                    System.DateTime dt = System.DateTime.Now - span;
                    foreach (System.DateTime dtItem in this.LastStartedTimes)
                    {
                        if (dtItem >= dt) ++count;
                    }
                    return count;
                }
            }
            #endregion
            #region IComparable overrides
            /// <summary>
            /// Orders by trimmed name ignoring case, then by AllowRestart, so two entries for the
            /// same service with different restart settings are not equal.
            /// </summary>
            public int CompareTo(object obj)
            {
                if (obj is ServiceExe)
                {
                    ServiceExe p = (ServiceExe)obj;
                    int result = System.String.Compare(p.Name.Trim(), this.Name.Trim(), true);
                    if (result == 0)
                    {
                        result = AllowRestart.CompareTo(p.AllowRestart);
                    }
                    return result;
                }
                else
                {
                    throw (new System.ArgumentException("object is not a ServiceExe"));
                }
            }
            #endregion

            #region IClonable overrides
            /// <summary>
            /// Copies the name and AllowRestart only; the constructor trims the name, and the
            /// copy's error flag and histories start empty.
            /// </summary>
            public object Clone()
            {
                return new ServiceExe(this.Name) { AllowRestart = this.AllowRestart };
            }
            #endregion
        }
        #endregion
    }
}
