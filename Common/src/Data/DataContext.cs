using System.Collections.Generic;
using Data.Registry;
using Data.UninstallManager;

namespace Data
{
	public class DataContext
	{
		public static List<Hive> Hives = new List<Hive>();
		public static List<ProgramInfo> ProgramsToUninstall = new List<ProgramInfo>();

		/// <summary>
		/// File names of unwanted processes, compared without case.
		/// </summary>
		public static List<string> MalwareProcesses = new List<string>();
	}
}
