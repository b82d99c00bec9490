using System.Collections.Generic;
using Data.UninstallManager;
using Microsoft.Win32;

namespace Business.UninstallManager
{
	/// <summary>
	/// Reads the installed programs from the Uninstall keys.
	/// </summary>
	public class UninstallManagerLogic
	{
		private const string UninstallKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

		/// <summary>
		/// Every program of the machine's Uninstall key, then of the user's.
		/// </summary>
		public static List<ProgramInfo> List()
		{
			List<ProgramInfo> programs = new List<ProgramInfo>();

			// Machine entries come first. Each ProgramInfo keeps its root, so it is removed from
			// the same root.
			foreach( RegistryKey root in new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser } )
			{
				using( RegistryKey uninstallKey = root.OpenSubKey( UninstallKeyPath ) )
				{
					if( uninstallKey == null )
						continue;

					foreach( string key in uninstallKey.GetSubKeyNames() )
						programs.Add( new ProgramInfo( root, UninstallKeyPath, key ) );
				}
			}

			return programs;
		}
	}
}
