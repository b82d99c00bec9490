using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using Common;
using Microsoft.Win32;

namespace Data.UninstallManager
{
	/// <summary>
	/// One program, read from a subkey of an Uninstall key.
	/// </summary>
	public class ProgramInfo
	{
		private readonly RegistryKey _root;
		private readonly string _uninstallKeyPath;
		private readonly string _uninstallString;

		public string Key;
		public string DisplayName;
		public string QuietDisplayName;
		public string Publisher;
		public string DisplayVersion;
		public string InstallLocation;
		public string InstallSource;
		public string Contact;
		public string HelpLink;
		public string URLInfoAbout;
		public string ParentKeyName;
		public int InstallSize;
		/// <summary>In KB.</summary>
		public long EstimatedSize;
		public bool SystemComponent;
		public bool Uninstallable;
		public Icon Icon;

		public ProgramInfo( RegistryKey root, string uninstallKeyPath, string key )
		{
			_root = root;
			_uninstallKeyPath = uninstallKeyPath;
			Key = key;

			using( RegistryKey regKey = root.OpenSubKey( uninstallKeyPath + "\\" + key ) )
			{
				DisplayName = regKey.GetValue( "DisplayName" ) as string;
				QuietDisplayName = regKey.GetValue( "QuietDisplayName" ) as string;
				Publisher = regKey.GetValue( "Publisher" ) as string;
				DisplayVersion = regKey.GetValue( "DisplayVersion" ) as string;
				InstallLocation = regKey.GetValue( "InstallLocation" ) as string;
				InstallSource = regKey.GetValue( "InstallSource" ) as string;
				Contact = regKey.GetValue( "Contact" ) as string;
				HelpLink = regKey.GetValue( "HelpLink" ) as string;
				URLInfoAbout = regKey.GetValue( "URLInfoAbout" ) as string;
				ParentKeyName = regKey.GetValue( "ParentKeyName" ) as string;
				_uninstallString = regKey.GetValue( "UninstallString" ) as string;

				InstallSize = GetDword( regKey, "InstallSize" );
				// The DWORD is read as int. The uint cast keeps values above int.MaxValue from
				// turning negative.
				EstimatedSize = (uint)GetDword( regKey, "EstimatedSize" );
				// Any value other than 1, or none, means not a system component.
				SystemComponent = GetDword( regKey, "SystemComponent" ) == 1;
				// A missing UninstallString or NoRemove = 1 makes the entry not uninstallable.
				Uninstallable = !String.IsNullOrEmpty( _uninstallString ) && GetDword( regKey, "NoRemove" ) != 1;

				// DisplayIcon is a file, maybe quoted, maybe followed by ",index".
				string iconFile = regKey.GetValue( "DisplayIcon" ) as string;
				if( !String.IsNullOrEmpty( iconFile ) )
				{
					// Strips a trailing ",index" (",-5" too) and then the quotes: "\"C:\a.exe\",0"
					// becomes C:\a.exe.
					iconFile = Regex.Replace( iconFile, @",\s*-?\d+$", "" ).Trim( '"' );
					if( File.Exists( iconFile ) )
						Icon = Icon.ExtractAssociatedIcon( iconFile );
				}
			}
		}

		private static int GetDword( RegistryKey key, string name )
		{
			object value = key.GetValue( name );
			// Only REG_DWORD values read as int; strings and QWORDs give 0.
			return value is int ? (int)value : 0;
		}

		/// <summary>
		/// Runs the uninstaller and waits for it; true when it ran and exited with 0.
		/// </summary>
		public bool Uninstall()
		{
			try
			{
				// "C:\a b\u.exe" /x, C:\a b\u.exe /x, or a command that is all file name.
				string command = _uninstallString.Trim();
				string file = command;
				string arguments = "";
				int exe = command.IndexOf( ".exe", StringComparison.OrdinalIgnoreCase );

				// A leading quote wins over the .exe search; the text after the closing quote
				// becomes the arguments.
				if( command.StartsWith( "\"" ) )
				{
					int end = command.IndexOf( '"', 1 );
					file = command.Substring( 1, end - 1 );
					arguments = command.Substring( end + 1 );
				}
				else if( exe >= 0 )
				{
					file = command.Substring( 0, exe + 4 );
					arguments = command.Substring( exe + 4 );
				}

				// Blocks the calling thread until the uninstaller exits.
				using( Process process = Process.Start( file, arguments.Trim() ) )
				{
					process.WaitForExit();
					return process.ExitCode == 0;
				}
			}
			catch( Exception ex )
			{
				CLogger.WriteLog( ELogLevel.Error, String.Format( "Unable to uninstall {0}.\r\n{1}", Key, ex ) );
				return false;
			}
		}

		/// <summary>
		/// Deletes the subkey this program was read from, with its subkeys.
		/// </summary>
		public void RemoveFromRegistry()
		{
			// Uses the root the entry was read from, so a user entry is not looked for under the
			// machine key.
			using( RegistryKey uninstallKey = _root.OpenSubKey( _uninstallKeyPath, true ) )
				uninstallKey.DeleteSubKeyTree( Key );
		}
	}
}
