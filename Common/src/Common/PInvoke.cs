using System;
using System.Runtime.InteropServices;

namespace Common
{
	/// <summary>
	/// Win32 declarations for saving and replacing hives, restore points, shell execution and
	/// shutdown.
	/// </summary>
	public class PInvoke
	{
		public static readonly UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr( 0x80000002u );
		public static readonly UIntPtr HKEY_USERS = new UIntPtr( 0x80000003u );
		public const int KEY_READ = 0x20019;

		public const int BEGIN_SYSTEM_CHANGE = 100;
		public const int END_SYSTEM_CHANGE = 101;

		public const uint SEE_MASK_INVOKEIDLIST = 0x0000000C;

		private const int TOKEN_ADJUST_PRIVILEGES = 0x20;
		private const int TOKEN_QUERY = 0x8;
		private const int SE_PRIVILEGE_ENABLED = 0x2;

		/// <summary>
		/// Pack = 4 puts Luid at offset 4, right after the count, giving 16 bytes in all; default
		/// packing would align it to 8.
		/// </summary>
		[StructLayout( LayoutKind.Sequential, Pack = 4 )]
		private struct TOKEN_PRIVILEGES
		{
			public int PrivilegeCount;
			/// <summary>
			/// Only one privilege fits inline, so PrivilegeCount must stay 1.
			/// </summary>
			public long Luid;
			public int Attributes;
		}

		[StructLayout( LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1 )]
		public struct RESTOREPOINTINFO
		{
			public int dwEventType;
			public int dwRestorePtType;
			public long llSequenceNumber;
			/// <summary>
			/// An inline buffer of 256 UTF-16 characters, terminator included; longer descriptions
			/// are cut.
			/// </summary>
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 256 )]
			public string szDescription;
		}

		/// <summary>
		/// Pack = 1 puts llSequenceNumber at offset 4, not 8.
		/// </summary>
		[StructLayout( LayoutKind.Sequential, Pack = 1 )]
		public struct STATEMGRSTATUS
		{
			public int nStatus;
			public long llSequenceNumber;
		}

		/// <summary>
		/// Field order and types must follow the native struct. cbSize must be set to
		/// Marshal.SizeOf of this struct before the call.
		/// </summary>
		[StructLayout( LayoutKind.Sequential, CharSet = CharSet.Unicode )]
		public struct SHELLEXECUTEINFO
		{
			public int cbSize;
			public uint fMask;
			public IntPtr hwnd;
			public string lpVerb;
			public string lpFile;
			public string lpParameters;
			public string lpDirectory;
			public int nShow;
			public IntPtr hInstApp;
			public IntPtr lpIDList;
			public string lpClass;
			public IntPtr hkeyClass;
			public uint dwHotKey;
			public IntPtr hIcon;
			public IntPtr hProcess;
		}

		/// <summary>
		/// The Reg functions return a Win32 error code, 0 on success, instead of setting the last
		/// error.
		/// </summary>
		[DllImport( "advapi32.dll", CharSet = CharSet.Unicode )]
		public static extern int RegOpenKeyEx( UIntPtr hKey, string subKey, int options, int samDesired, out IntPtr phkResult );

		[DllImport( "advapi32.dll", CharSet = CharSet.Unicode )]
		public static extern int RegSaveKey( IntPtr hKey, string file, IntPtr securityAttributes );

		[DllImport( "advapi32.dll", CharSet = CharSet.Unicode )]
		public static extern int RegReplaceKey( IntPtr hKey, string subKey, string newFile, string oldFile );

		[DllImport( "advapi32.dll", CharSet = CharSet.Unicode )]
		public static extern int RegCloseKey( IntPtr hKey );

		/// <summary>
		/// SetLastError lets Marshal.GetLastWin32Error read why a call failed.
		/// </summary>
		[DllImport( "advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true )]
		private static extern bool OpenProcessToken( IntPtr processHandle, int desiredAccess, out IntPtr tokenHandle );

		[DllImport( "advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true )]
		private static extern bool LookupPrivilegeValue( string systemName, string name, out long luid );

		[DllImport( "advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true )]
		private static extern bool AdjustTokenPrivileges( IntPtr tokenHandle, bool disableAllPrivileges, ref TOKEN_PRIVILEGES newState, int bufferLength, IntPtr previousState, IntPtr returnLength );

		[DllImport( "srclient.dll", CharSet = CharSet.Unicode )]
		public static extern bool SRSetRestorePoint( ref RESTOREPOINTINFO pRestorePtSpec, out STATEMGRSTATUS pSMgrStatus );

		[DllImport( "shell32.dll", CharSet = CharSet.Unicode )]
		public static extern bool ShellExecuteEx( ref SHELLEXECUTEINFO lpExecInfo );

		/// <summary>
		/// Renamed so the public ExitWindowsEx can enable the privilege before calling it.
		/// </summary>
		[DllImport( "user32.dll", CharSet = CharSet.Unicode, EntryPoint = "ExitWindowsEx" )]
		private static extern bool ExitWindowsExNative( uint flags, uint reason );

		/// <summary>
		/// Enables SeShutdownPrivilege, which Windows asks of a process that restarts it.
		/// </summary>
		public static bool ExitWindowsEx( uint flags, uint reason )
		{
			EnablePrivilege( "SeShutdownPrivilege" );
			return ExitWindowsExNative( flags, reason );
		}

		/// <summary>
		/// Enables the named privilege (SeBackupPrivilege, say) for this process; a call that needs
		/// it fails on its own when it could not be enabled.
		/// </summary>
		public static void EnablePrivilege( string privilege )
		{
			IntPtr token;
			// -1 is the handle Windows gives the current process.
			if( !OpenProcessToken( new IntPtr( -1 ), TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, out token ) )
				return;

			TOKEN_PRIVILEGES tp = new TOKEN_PRIVILEGES();
			tp.PrivilegeCount = 1;
			tp.Attributes = SE_PRIVILEGE_ENABLED;
			// The LUID is written straight into the struct. A zero buffer length and null pointers
			// mean the previous state is not returned.
			if( LookupPrivilegeValue( null, privilege, out tp.Luid ) )
				AdjustTokenPrivileges( token, false, ref tp, 0, IntPtr.Zero, IntPtr.Zero );
		}
	}
}
