using System;
using System.ComponentModel;
using System.IO;
using Common;

namespace Data.Registry
{
	/// <summary>
	/// One hive of the hivelist key: its registry key, its file and the file's size before and
	/// after compacting.
	/// </summary>
	public class Hive
	{
		private readonly UIntPtr _rootKey;
		private readonly string _subKey;
		private readonly string _fileName;
		private string _compactedFile;

		public string HivePath { get; private set; }
		public long OldHiveSize { get; private set; }
		public long NewHiveSize { get; private set; }

		/// <summary>
		/// hiveKey is a hivelist value name such as \REGISTRY\MACHINE\SOFTWARE (HKEY_LOCAL_MACHINE)
		/// or \REGISTRY\USER\S-1-5-18 (HKEY_USERS); hivePath is its data, the hive's file.
		/// </summary>
		public Hive( string hiveKey, string hivePath )
		{
			string[] parts = hiveKey.Split( new char[] { '\\' }, 4 );

			_rootKey = parts.Length > 2 && parts[2].ToUpper() == "USER" ? PInvoke.HKEY_USERS : PInvoke.HKEY_LOCAL_MACHINE;
			_subKey = parts.Length > 3 ? parts[3] : "";

			HivePath = hivePath;
			// A kernel device path is reached from Win32 through the GLOBALROOT link.
			_fileName = hivePath.StartsWith( @"\Device\", StringComparison.OrdinalIgnoreCase ) ? @"\\?\GLOBALROOT" + hivePath : hivePath;
		}

		/// <summary>
		/// Runs on its own thread and never throws. The key is saved into a new temporary file,
		/// which leaves out the free space of the hive; when that fails the new size is the old.
		/// </summary>
		public void AnalyzeHive()
		{
			try
			{
				OldHiveSize = new FileInfo( _fileName ).Length;
				NewHiveSize = OldHiveSize;

				PInvoke.EnablePrivilege( "SeBackupPrivilege" );

				string file = NewTempFileName();
				IntPtr key = OpenKey();
				int ret;

				try
				{
					ret = PInvoke.RegSaveKey( key, file, IntPtr.Zero );
				}
				finally
				{
					PInvoke.RegCloseKey( key );
				}

				if( ret != 0 )
					throw new Win32Exception( ret );

				_compactedFile = file;
				NewHiveSize = new FileInfo( file ).Length;
			}
			catch( Exception ex )
			{
				CLogger.WriteLog( ELogLevel.Error, String.Format( "Unable to analyze hive {0}.\r\n{1}", HivePath, ex ) );
			}
		}

		/// <summary>
		/// Puts the copy saved by AnalyzeHive in place of the hive at the next start of Windows; the
		/// current hive is kept in the temporary folder.
		/// </summary>
		public void CompactHive()
		{
			if( _compactedFile == null )
				throw new Win32Exception( 2, String.Format( "Hive {0} has no compacted copy.", HivePath ) );

			PInvoke.EnablePrivilege( "SeRestorePrivilege" );

			IntPtr key = OpenKey();
			int ret;

			try
			{
				ret = PInvoke.RegReplaceKey( key, null, _compactedFile, NewTempFileName() );
			}
			finally
			{
				PInvoke.RegCloseKey( key );
			}

			if( ret != 0 )
				throw new Win32Exception( ret );
		}

		private IntPtr OpenKey()
		{
			IntPtr key;
			int ret = PInvoke.RegOpenKeyEx( _rootKey, _subKey, 0, PInvoke.KEY_READ, out key );

			if( ret != 0 )
				throw new Win32Exception( ret );

			return key;
		}

		/// <summary>
		/// RegSaveKey and RegReplaceKey want a file name that does not exist yet.
		/// </summary>
		private static string NewTempFileName()
		{
			string file = Path.GetTempFileName();
			File.Delete( file );
			return file;
		}
	}
}
