/*
 * Reads two object listings from the COM helper class and prints each listing's entry count to the
 * console.
 */
using System.Collections.Generic;
using System.Linq;
using global::Yaulw.Win32;

namespace _app {
	class Program {
		static void Main(string[] args) {
			IDictionary<string, object> mrot = COM.GetActiveObjects("");
			List<COM.RunningObject> rot = COM.GetRunningObjects();

			// Count() here is the LINQ extension method, which the System.Linq import makes
			// available.
			int mrot_count = mrot.Count();
			int rot_count = rot.Count();

			System.Console.WriteLine("Active objects by name: " + mrot_count);
			System.Console.WriteLine("Running objects: " + rot_count);
		}
	}
}
