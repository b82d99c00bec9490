/*
 * Holds process-wide settings as static fields: the install folder and per-machine and per-user
 * data folders, fixed web and mail endpoints, and values read from the application config file's
 * appSettings when the class is first used.
 */
using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Data
{
	public class Config
	{
		public static string ApplicationPath = AppDomain.CurrentDomain.BaseDirectory;

		/// <summary>
		/// Static fields initialize in textual order, so ApplicationPath is already set when
		/// SoundPath is combined from it.
		/// </summary>
		public static string SoundPath = Path.Combine( ApplicationPath , "Sound" );

		public static string CommonDataFolder = Application.CommonAppDataPath;
		public static string UserDataFolder = Application.LocalUserAppDataPath;

		public static string BuyNowUrl = "http://www.vendor.example/register/";
		public static string HelpUrl= "http://www.vendor.example/help/";
		public static string SupportUrl = "http://www.vendor.example/support/";
		public static string CompanyUrl = "http://www.vendor.example";
		public static string RegisterUrl = "http://www.vendor.example/register/";
		public static string LiveChatUrl = "http://www.vendor.example/chat/";

		/// <summary>
		/// bool.Parse throws if the key is missing or is not "true" or "false", so one bad config
		/// value fails type initialization, and every later access to Config then throws
		/// TypeInitializationException.
		/// </summary>
		public static bool IsDebug = bool.Parse( ConfigurationSettings.AppSettings["IsDebug"] );
		public static bool EnableFixing = bool.Parse( ConfigurationSettings.AppSettings["EnableFixing"] );

		public static string DateTimeFormat = ConfigurationSettings.AppSettings["DateTimeFormat"];
		public static string TimeSpanFormat = ConfigurationSettings.AppSettings["TimeSpanFormat"];

		/// <summary>
		/// int.Parse likewise throws on a missing or non-numeric key.
		/// </summary>
		public static int CheckForUpdatesAppVersion = int.Parse(ConfigurationSettings.AppSettings["CheckForUpdatesAppVersion"]);
		public static string CheckForUpdatesUrl = ConfigurationSettings.AppSettings["CheckForUpdatesUrl"];

		public static string ScanScheduleTaskNamePrefix = "_scan_schedule_task_";

		public static bool IsFirstRun = false;

        public static string SmtpServer = "smtp.gmail.com";
		public static int SmtpPort = 465;
		public static string SmtpLogin = "sender.account@gmail.com";
		public static string SmtpPassword = "<SMTP_PASSWORD>";
		public static string SmtpFrom = "sender.account@gmail.com";
		public static bool SmtpUseSsl = true;
		public static bool SmtpUseAuthentication = true;

		/// <summary>
		/// When filled with string.Format, the placeholders {0}, {1} and {2} take the application
		/// name, the serial and the CPU id, in that order.
		/// </summary>
		public static string ActivateUrl = "http://www.vendor-services.example/serialusage_register.aspx?applicationname={0}&serial={1}&cpuid={2}";
		public static string BlackListFileUrl = "http://www.vendor-services.example/a.txt";

		public static int TrialPeriod = 14;

		public static int OptionsVersion = int.Parse( ConfigurationSettings.AppSettings[ "OptionsVersion" ] );
	}
}
