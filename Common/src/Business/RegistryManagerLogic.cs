using System;
using System.Collections.Generic;
using System.IO;
using Data;
using Data.Registry;
using Microsoft.Win32;

namespace Business
{
	public class RegistryManagerLogic
	{
		/// <summary>
		/// The sections of bad keys, each with its keys as children; keys on the exclusion list and
		/// empty sections are left out.
		/// </summary>
		public static List<BadRegistryKey> Scan()
		{
			List<BadRegistryKey> sections = new List<BadRegistryKey>();
			BadRegistryKey appPaths = new BadRegistryKey( "Application Paths" );

			// An App Paths entry is bad when its default value names a file that is gone.
			using( RegistryKey key = Registry.LocalMachine.OpenSubKey( @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths" ) )
			{
				if( key != null )
				{
					foreach( string name in key.GetSubKeyNames() )
					{
						using( RegistryKey appKey = key.OpenSubKey( name ) )
						{
							string file = appKey.GetValue( "" ) as string;

							if( !String.IsNullOrEmpty( file ) && !File.Exists( Environment.ExpandEnvironmentVariables( file.Trim( '"' ) ) ) && !IsExcluded( appKey.Name ) )
								appPaths.Nodes.Add( new BadRegistryKey( appKey.Name, "" ) );
						}
					}
				}
			}

			if( appPaths.Nodes.Count > 0 )
				sections.Add( appPaths );

			return sections;
		}

		private static bool IsExcluded( string keyPath )
		{
			foreach( RegistryExcludeItem item in Options.Instance.RegistryExcludeArray )
				if( String.Equals( item.RegistryPath, keyPath, StringComparison.OrdinalIgnoreCase ) )
					return true;
			return false;
		}
	}
}
