/*
 * Tests the transfer jobs end to end in a fresh temporary folder per test. The constructor points
 * JOBS_CONFIG and LOG_LOCATION into that folder. startJob writes a one-job config whose relative
 * folders resolve against the config's own folder. The tests then poll the disk with eventually
 * until the timer-driven moves or log lines appear. Each test that starts a job calls cleanUp
 * before its final asserts, so no later tick changes the files being checked.
 */
using System;
using System.IO;
using System.Threading;
using com.lorvatra.common.jobs.filestransfer;
using log4net.Appender;
using log4net.Config;
using Xunit;

namespace com.lorvatra.filestransfer
{
	/// <summary>
	/// The jobs as AFTService runs them: JOBS_CONFIG and LOG_LOCATION set, then a FileTransferApplicationMain.
	/// </summary>
	public class FileTransferApplicationMainTests : IDisposable
	{
		#region Class Variables
		private string folder = Path.Combine( Path.GetTempPath(), Path.GetRandomFileName() );
		private string sourceFile;
		private string jobLog;
		#endregion

		#region The Constructor
		public FileTransferApplicationMainTests()
		{
			Directory.CreateDirectory( Path.Combine( folder, "in" ) );
			sourceFile = Path.Combine( folder, "in", "a.txt" );
			FileTransferApplicationMain.JOBS_CONFIG = Path.Combine( folder, "JobsConfig.xml" );
			// The trailing separator is needed because SimpleJobLog appends the job name straight
			// onto LOG_LOCATION, giving folder/logs/Test.log.
			SimpleJobLog.LOG_LOCATION = Path.Combine( folder, "logs" ) + Path.DirectorySeparatorChar;
			jobLog = SimpleJobLog.LOG_LOCATION + "Test.log";
		}
		#endregion

		public void Dispose()
		{
			Directory.Delete( folder, true );
		}

		/// <summary>
		/// writes a jobs config of one job, every second, from source to "out", and starts it.
		/// </summary>
		private static FileTransferApplicationMain startJob( string source )
		{
			// "in" resolves to folder/in and "out" to folder/out, and the job creates "out" on its
			// first tick.
			File.WriteAllText( FileTransferApplicationMain.JOBS_CONFIG, "<Jobs><Job name=\"Test\" source=\"" + source + "\" destination=\"out\" interval=\"1\" /></Jobs>" );
			return new FileTransferApplicationMain();
		}

		private static bool eventually( Func<bool> condition )
		{
			// Polls at most 100 times, 50 ms apart (about 5 s), then checks once more so the
			// result reflects the final state.
			for ( int i = 0; i < 100 && !condition(); i++ )
				Thread.Sleep( 50 );
			return condition();
		}

		[Fact]
		public void jobMovesEachFileIntoDestinationReplacingItAndLogsIt()
		{
			string movedFile = Path.Combine( folder, "out", "a.txt" );
			File.WriteAllText( sourceFile, "first" );
			FileTransferApplicationMain application = startJob( "in" );
			Assert.True( eventually( () => File.Exists( movedFile ) ) );
			File.WriteAllText( sourceFile, "second" );
			// The next one-second tick deletes the earlier a.txt in "out" and moves the new one
			// in, so the log ends with two Moved lines.
			Assert.True( eventually( () => !File.Exists( sourceFile ) ) );
			application.cleanUp();
			Assert.Equal( "second", File.ReadAllText( movedFile ) );
			string[] lines = File.ReadAllLines( jobLog );
			Assert.Equal( 2, lines.Length );
			Assert.All( lines, line => Assert.Contains( "Moved " + sourceFile, line ) );
		}

		[Fact]
		public void noFileMovesAfterCleanUp()
		{
			startJob( "in" ).cleanUp();
			File.WriteAllText( sourceFile, "stays" );
			// 1.5 s is longer than the one-second interval, so a timer still running would have
			// moved the file.
			Thread.Sleep( 1500 );
			Assert.True( File.Exists( sourceFile ) );
		}

		/// <summary>
		/// The first config is malformed XML and the second lacks a destination, so either Load or
		/// Job throws inside the logged try.
		/// </summary>
		[Theory]
		[InlineData( "<Jobs>" )]
		[InlineData( "<Jobs><Job name=\"Test\" source=\"in\" interval=\"1\" /></Jobs>" )]
		public void unusableJobsConfigThrowsAndIsLogged( string jobsConfig )
		{
			MemoryAppender appender = new MemoryAppender();
			BasicConfigurator.Configure( AFTService.logger.Logger.Repository, appender );
			File.WriteAllText( FileTransferApplicationMain.JOBS_CONFIG, jobsConfig );
			Assert.ThrowsAny<Exception>( () => new FileTransferApplicationMain() );
			Assert.Contains( appender.GetEvents(), loggingEvent => "AFTLogger" == loggingEvent.LoggerName && loggingEvent.RenderedMessage.Contains( FileTransferApplicationMain.JOBS_CONFIG ) );
		}

		[Fact]
		public void missingSourceFolderIsALineInTheJobLog()
		{
			FileTransferApplicationMain application = startJob( "missing" );
			// The missing source makes Directory.GetFiles throw, and the job logs its message
			// instead of moving anything.
			Assert.True( eventually( () => File.Exists( jobLog ) ) );
			application.cleanUp();
			Assert.Contains( Path.Combine( folder, "missing" ), File.ReadAllText( jobLog ) );
		}

		[Fact]
		public void startFileIsCreatedNextToTheExecutable()
		{
			string startFile = Path.Combine( Path.GetDirectoryName( typeof( AFTService ).Assembly.Location ), "AFTApp.start" );
			AFTService.createStartFile();
			Assert.True( File.Exists( startFile ) );
			File.Delete( startFile );
		}
	}
}
