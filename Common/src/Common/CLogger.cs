using System;
using System.IO;
using Data;

namespace Common
{
	public enum ELogLevel
	{
		Error,
		Fatal
	}

	public class CLogger
	{
		/// <summary>
		/// Appends one timestamped line with the level to log.txt in the user's data folder.
		/// </summary>
		public static void WriteLog( ELogLevel level, string message )
		{
			File.AppendAllText( Path.Combine( Config.UserDataFolder, "log.txt" ),
				String.Format( "{0} [{1}] {2}{3}", DateTime.Now.ToString( Config.DateTimeFormat ), level, message, Environment.NewLine ) );
		}
	}
}
