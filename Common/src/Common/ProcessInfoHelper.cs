/*
 * Sorts a process path into Other (null or empty), System (under the Windows folder), Application,
 * or Malware when its file name matches an entry in the DataContext malware list.
 */
using System;
using System.IO;
using Data;

namespace Common
{
	public class ProcessInfoHelper
	{
		public static ProcessInfoTypeEnum GetProcessInfoTypeEnum( string path )
		{
			if( string.IsNullOrEmpty( path ) )
				return ProcessInfoTypeEnum.Other;

			ProcessInfoTypeEnum processType = path.ToLower().StartsWith( "c:\\window" ) ? ProcessInfoTypeEnum.System : ProcessInfoTypeEnum.Application;

			string fileName = Path.GetFileName( path );

			// The malware check runs last, so it overrides the System or Application result.
			if( IsUnwanted( fileName ) )
				processType = ProcessInfoTypeEnum.Malware;

			return processType;
		}

		private static bool IsUnwanted( string fileName )
		{
			foreach( string unwantedProcess in DataContext.MalwareProcesses )
				if( fileName.ToLower() == unwantedProcess.ToLower() )
					return true;
			return false;
		}
	}
}
