using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Yaulw.Win32
{
    /// <summary>
    /// The running COM objects, as the Running Object Table lists them.
    /// </summary>
    public static class COM
    {
        /// <summary>
        /// One entry of the Running Object Table: its moniker's display name and its object.
        /// </summary>
        public class RunningObject
        {
            public readonly string Name;
            public readonly object Object;

            public RunningObject(string Name, object Object)
            {
                this.Name = Name;
                this.Object = Object;
            }
        }

        /// <summary>
        /// IEnumMoniker under its own IID, fetching one moniker a call into an out parameter, so
        /// that runtimes which don't copy back an [Out] array of interfaces get it too.
        /// </summary>
        [ComImport, Guid("00000102-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IEnumMonikerOne
        {
            [PreserveSig]
            int Next(int celt, out IMoniker rgelt, IntPtr pceltFetched);
            [PreserveSig]
            int Skip(int celt);
            void Reset();
            void Clone(out IEnumMonikerOne ppenum);
        }

        [DllImport("ole32.dll")]
        private static extern int GetRunningObjectTable(int reserved, out IRunningObjectTable prot);
        [DllImport("ole32.dll")]
        private static extern int CreateBindCtx(int reserved, out IBindCtx ppbc);

        /// <summary>
        /// One RunningObject for every entry of the Running Object Table.
        /// </summary>
        public static List<RunningObject> GetRunningObjects()
        {
            List<RunningObject> runningObjects = new List<RunningObject>();
            IRunningObjectTable rot;
            IBindCtx bindCtx;
            if (GetRunningObjectTable(0, out rot) != 0 || CreateBindCtx(0, out bindCtx) != 0)
                return runningObjects;

            IEnumMoniker enumMoniker;
            rot.EnumRunning(out enumMoniker);
            IEnumMonikerOne monikers = (IEnumMonikerOne)enumMoniker;
            monikers.Reset();

            IMoniker moniker;
            while (monikers.Next(1, out moniker, IntPtr.Zero) == 0)
            {
                string displayName;
                object o;
                moniker.GetDisplayName(bindCtx, null, out displayName);
                rot.GetObject(moniker, out o);
                runningObjects.Add(new RunningObject(displayName, o));
            }
            return runningObjects;
        }

        /// <summary>
        /// The running objects keyed by display name, keeping those whose name contains
        /// NameContains; an empty text keeps all.
        /// </summary>
        public static IDictionary<string, object> GetActiveObjects(string NameContains)
        {
            IDictionary<string, object> activeObjects = new Dictionary<string, object>();
            foreach (RunningObject runningObject in GetRunningObjects())
            {
                if (String.IsNullOrEmpty(NameContains) || runningObject.Name.Contains(NameContains))
                    activeObjects[runningObject.Name] = runningObject.Object;
            }
            return activeObjects;
        }
    }
}
