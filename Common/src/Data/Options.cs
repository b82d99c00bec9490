using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Common;
using Data.Registry;

namespace Data
{
	public class Options
	{
		private static Options _instance;

		public List<RegistryExcludeItem> RegistryExcludeArray = new List<RegistryExcludeItem>();
		public DiskCleanerSettings DiskCleanerSettings = new DiskCleanerSettings();

		/// <summary>
		/// Read once from options.xml in the user's data folder; defaults when it is missing or
		/// unreadable.
		/// </summary>
		public static Options Instance
		{
			get
			{
				if( _instance == null )
					_instance = Load();
				return _instance;
			}
		}

		private static string FileName
		{
			get { return Path.Combine( Config.UserDataFolder, "options.xml" ); }
		}

		private static Options Load()
		{
			Options options = new Options();

			if( File.Exists( FileName ) )
			{
				try
				{
					using( FileStream stream = File.OpenRead( FileName ) )
						options = (Options)new XmlSerializer( typeof( Options ) ).Deserialize( stream );
				}
				catch( Exception ex )
				{
					CLogger.WriteLog( ELogLevel.Error, String.Format( "Options could not be read, defaults are used.\r\n{0}", ex ) );
				}
			}

			// The drives are not stored: every fixed drive is offered, checked, at each start.
			foreach( DriveInfo drive in DriveInfo.GetDrives() )
			{
				if( drive.DriveType == DriveType.Fixed )
				{
					ListViewItem item = new ListViewItem( drive.Name );
					item.Checked = true;
					item.Tag = drive;
					options.DiskCleanerSettings.diskDrives.Add( item );
				}
			}

			return options;
		}

		public void Save()
		{
			using( FileStream stream = File.Create( FileName ) )
				new XmlSerializer( typeof( Options ) ).Serialize( stream, this );
		}
	}

	public class DiskCleanerSettings
	{
		[XmlIgnore]
		public List<ListViewItem> diskDrives = new List<ListViewItem>();

		public bool autoClean;

		/// <summary>
		/// 0 deletes the files, 1 sends them to the Recycle Bin, 2 moves them to moveFolder.
		/// </summary>
		public int removeMode;

		public string moveFolder = Path.Combine( Config.UserDataFolder, "Removed Files" );
	}
}
