using System;
using System.IO;

namespace com.lorvatra.filestransfer
{
	/// <summary>
	/// The jobs' logs: one file a job, LOG_LOCATION + job name + ".log", one timestamped line a message.
	/// </summary>
	public class SimpleJobLog
	{
		#region Class Variables
		public static string LOG_LOCATION;
		#endregion

		/// <summary>
		/// appends the message to the job's log, making the log folder when missing.
		/// </summary>
		public static void log( string jobName, string message )
		{
			Directory.CreateDirectory( LOG_LOCATION );
			// The path is plain concatenation, so LOG_LOCATION must end with a separator:
			// "C:\logs\" and job A give C:\logs\A.log.
			File.AppendAllText( LOG_LOCATION + jobName + ".log", DateTime.Now.ToString( "yyyy-MM-dd HH:mm:ss" ) + " " + message + Environment.NewLine );
		}
	}
}
