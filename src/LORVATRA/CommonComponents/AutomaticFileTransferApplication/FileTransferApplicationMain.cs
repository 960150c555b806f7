using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Xml;
using log4net;

namespace com.lorvatra.filestransfer
{
	/// <summary>
	/// Runs the file transfer jobs of the jobs config file, each on its own timer.
	/// </summary>
	public class FileTransferApplicationMain
	{
		#region Class Variables
		public static string JOBS_CONFIG;
		private static readonly ILog logger = LogManager.GetLogger( "AFTLogger" );
		private ArrayList jobs = new ArrayList();
		#endregion

		#region The Constructor
		/// <summary>
		/// reads JOBS_CONFIG and starts every job in it.  A config that can't be used is logged and thrown.
		/// </summary>
		public FileTransferApplicationMain()
		{
			// All jobs are parsed before any timer starts, so one bad job means none runs.
			try
			{
				XmlDocument jobsConfig = new XmlDocument();
				jobsConfig.Load( JOBS_CONFIG );
				// Relative folders resolve against the config's folder: C:\jobs\JobsConfig.xml
				// with source "in" gives C:\jobs\in.
				string configFolder = Path.GetDirectoryName( Path.GetFullPath( JOBS_CONFIG ) );
				foreach ( XmlElement jobElement in jobsConfig.SelectNodes( "/Jobs/Job" ) )
				{
					jobs.Add( new Job( jobElement, configFolder ) );
				}
			}
			catch ( Exception ex )
			{
				logger.Error( "Unable to read the jobs config " + JOBS_CONFIG, ex );
				throw;
			}
			foreach ( Job job in jobs )
			{
				// A due time of 0 runs the first transfer at once. Interval is in seconds, so 5
				// gives a 5000 ms period, and 0 runs the job only once.
				job.timer = new Timer( new TimerCallback( job.transfer ), null, 0, job.interval * 1000 );
			}
		}
		#endregion

		/// <summary>
		/// stops every job.  Once it returns no file moves.
		/// </summary>
		public void cleanUp()
		{
			foreach ( Job job in jobs )
			{
				// This is the same monitor transfer uses, so it waits out a running transfer, and
				// stopped turns away callbacks already queued.
				lock ( job )
				{
					job.timer.Dispose();
					job.stopped = true;
				}
			}
		}

		/// <summary>
		/// A job of the jobs config: moves the files of its source folder into its destination folder.
		/// </summary>
		private class Job
		{
			#region Class Variables
			private string name;
			private string source;
			private string destination;
			public int interval;
			public Timer timer;
			public bool stopped;
			#endregion

			#region The Constructor
			public Job( XmlElement jobElement, string configFolder )
			{
				name = jobElement.GetAttribute( "name" );
				source = jobElement.GetAttribute( "source" );
				destination = jobElement.GetAttribute( "destination" );
				// Checked before Path.Combine, which would turn an empty folder into the config
				// folder itself.
				if ( 0 == source.Length || 0 == destination.Length )
					throw new ApplicationException( "The job " + name + " has no source or destination folder." );
				source = Path.Combine( configFolder, source );
				destination = Path.Combine( configFolder, destination );
				interval = Int32.Parse( jobElement.GetAttribute( "interval" ) );
			}
			#endregion

			/// <summary>
			/// moves each file of the source folder into the destination folder and logs it in the job's log.
			/// </summary>
			public void transfer( object state )
			{
				lock ( this )
				{
					if ( stopped )
						return;
					try
					{
						string[] files = Directory.GetFiles( source );
						Directory.CreateDirectory( destination );
						foreach ( string file in files )
						{
							string target = Path.Combine( destination, Path.GetFileName( file ) );
							try
							{
								// File.Move fails when the target exists, so deleting first makes
								// a file of the same name get replaced.
								File.Delete( target );
								File.Move( file, target );
								SimpleJobLog.log( name, "Moved " + file + " to " + target );
							}
							catch ( Exception ex )
							{
								SimpleJobLog.log( name, "Unable to move " + file + ": " + ex.Message );
							}
						}
					}
					catch ( Exception ex )
					{
						SimpleJobLog.log( name, ex.Message );
					}
				}
			}
		}
	}
}
