/*
 * Runs the automatic file transfer as a hidden tray application with Start, Stop, Configure and
 * Exit menu items. Main refuses to start while the Windows service "AutomaticFileTransferService"
 * is in any state other than Stopped, and lets only one copy run by holding the named mutex
 * "AFTMutex". The constructor points the jobs config and log paths at the assembly's folder, then
 * starts transfers at once. A non-null fileTransferApplication means "running". While the
 * configure form is visible, Start, Stop and Exit do nothing. An empty "AFTApp.start" file exists
 * next to the assembly from launch until Exit or an unhandled UI-thread exception.
 */
using System;
using System.Drawing;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;
using com.lorvatra.filestransfer;
using com.lorvatra.common.jobs.filestransfer;
using log4net;
using System.ServiceProcess;
using System.IO;
using System.Reflection;

[assembly: log4net.Config.XmlConfigurator()]

namespace com.lorvatra.common.jobs.filestransfer
{
	/// <summary>
	/// Tray application hosting the automatic file transfer jobs.
	/// </summary>
	public class AFTService : System.Windows.Forms.Form
	{
		#region Class Variables
		private System.Windows.Forms.NotifyIcon AFTTrayIcon;
		private System.Windows.Forms.ContextMenu AFTContextMenu;
		private System.Windows.Forms.MenuItem StartMenuItem;
		private System.Windows.Forms.MenuItem StopMenuItem;
		private System.Windows.Forms.MenuItem ConfigureMenuItem;
		private System.Windows.Forms.MenuItem ExitMenuItem;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Kept and reused across shows; its Visible flag is what blocks Start, Stop and Exit.
		/// </summary>
		private System.Windows.Forms.Form configureForm;
		/// <summary>
		/// Null means stopped: Start creates it, and Stop cleans it up and sets it back to null.
		/// </summary>
		private FileTransferApplicationMain fileTransferApplication;		
		public static readonly ILog logger = LogManager.GetLogger("AFTLogger");
		/// <summary>
		/// Kept in a static field so the mutex stays referenced while Application.Run is active.
		/// </summary>
		private static System.Threading.Mutex mutex;
		#endregion

		#region The Constructor
		public AFTService()
		{
			MessageBox.Show("Starting AFT application.");
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			string applicationLocation = this.GetType().Assembly.Location;
			string applicationFolder = Path.GetDirectoryName( applicationLocation );
			// These static paths must be set before ConfigureForm is built, because its
			// constructor copies JOBS_CONFIG into its text box.
			FileTransferApplicationMain.JOBS_CONFIG = Path.Combine( applicationFolder, "JobsConfig.xml" );
			SimpleJobLog.LOG_LOCATION = Path.Combine( applicationFolder, "logs" ) + Path.DirectorySeparatorChar;
			configureForm = new ConfigureForm();			
			// Begins in the running state without waiting for the user to click Start.
			StartMenuItem_Click( null, null );
		}		
		#endregion
	
		#region The Destructor
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof (AFTService));
			this.AFTTrayIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.AFTContextMenu = new System.Windows.Forms.ContextMenu();
			this.StartMenuItem = new System.Windows.Forms.MenuItem();
			this.StopMenuItem = new System.Windows.Forms.MenuItem();
			this.ConfigureMenuItem = new System.Windows.Forms.MenuItem();
			this.ExitMenuItem = new System.Windows.Forms.MenuItem();
			// 
			// AFTTrayIcon
			// 
			this.AFTTrayIcon.ContextMenu = this.AFTContextMenu;
			this.AFTTrayIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("AFTTrayIcon.Icon")));
			this.AFTTrayIcon.Text = "AFT Service";
			this.AFTTrayIcon.Visible = true;
			// 
			// AFTContextMenu
			// 
			this.AFTContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.StartMenuItem,
            this.StopMenuItem,
            this.ConfigureMenuItem,
            this.ExitMenuItem});
			this.AFTContextMenu.Popup += new System.EventHandler(this.AFTContextMenu_Popup);
			// 
			// StartMenuItem
			// 
			this.StartMenuItem.Index = 0;
			this.StartMenuItem.RadioCheck = true;
			this.StartMenuItem.ShowShortcut = false;
			this.StartMenuItem.Text = "Start";
			this.StartMenuItem.Click += new System.EventHandler(this.StartMenuItem_Click);
			// 
			// StopMenuItem
			// 
			this.StopMenuItem.Checked = true;
			this.StopMenuItem.Index = 1;
			this.StopMenuItem.RadioCheck = true;
			this.StopMenuItem.ShowShortcut = false;
			this.StopMenuItem.Text = "Stop";
			this.StopMenuItem.Click += new System.EventHandler(this.StopMenuItem_Click);
			// 
			// ConfigureMenuItem
			// 
			this.ConfigureMenuItem.Index = 2;
			this.ConfigureMenuItem.Text = "Configure";
			this.ConfigureMenuItem.Click += new System.EventHandler(this.Configure_Click);
			// 
			// ExitMenuItem
			// 
			this.ExitMenuItem.Index = 3;
			this.ExitMenuItem.Text = "Exit";
			this.ExitMenuItem.Click += new System.EventHandler(this.ExitMenuItem_Click);
			// 
			// AFTService
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(0, 120);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AFTService";
			this.ShowInTaskbar = false;
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.Load += new System.EventHandler(this.AFTService_Load);
		}
		#endregion

		private void StartMenuItem_Click(object sender, System.EventArgs e)
		{
			if ( configureForm.Visible )
				return;
			try
			{
				// Creates an instance only when none exists, so a second Start does nothing beyond
				// refreshing the menu checks and icon.
				if ( null == fileTransferApplication )
				{
					fileTransferApplication = new FileTransferApplicationMain();
				}			
				StopMenuItem.Checked = false;
				StartMenuItem.Checked = true;
				// Loads "connect.ico" as an embedded resource found by this type's namespace.
				AFTTrayIcon.Icon = new System.Drawing.Icon( this.GetType(), "connect.ico" );
			}
			catch ( Exception ex )
			{
				MessageBox.Show( "Unable to start the service.  Please refer the AFT.log in the application folder.", "Automatic File Transfer Service" );
				MessageBox.Show( ex.ToString(), "Automatic File Transfer Service" );
			}
		}

		private void StopMenuItem_Click(object sender, System.EventArgs e)
		{
			if ( configureForm.Visible )
				return;

			if ( null != fileTransferApplication )
			{
				// Cleans up before dropping the reference, so the next Start builds a fresh
				// instance.
				fileTransferApplication.cleanUp();
				fileTransferApplication = null;
			}
			StopMenuItem.Checked = true;
			StartMenuItem.Checked = false;
			AFTTrayIcon.Icon = new System.Drawing.Icon( this.GetType(), "disconnect.ico" );
		}

		private void ExitMenuItem_Click(object sender, System.EventArgs e)
		{
			if ( configureForm.Visible )
				return;

			// Calls Stop first, so running transfers are cleaned up before the start file is
			// removed and the logger shut down.
			this.StopMenuItem_Click( sender, e );
			deleteStartFile();
			LogManager.Shutdown();
			AFTTrayIcon.Visible = false;
			System.Windows.Forms.Application.Exit();
		}

		[STAThread]
		public static void Main( string[] args )
		{
			ServiceController service = new ServiceController("AutomaticFileTransferService");
			bool serviceRunning;
			try
			{
				// Any status other than Stopped, such as StartPending or Paused, counts as
				// running.
				serviceRunning = ServiceControllerStatus.Stopped != service.Status;
			}
			catch ( InvalidOperationException )
			{
				// Thrown when the service is not installed on the machine; this is treated as not
				// running.
				serviceRunning = false;
			}
			if ( serviceRunning )
			{
				MessageBox.Show("AFT is already running in Windows Service mode.\nTo run AFT in Application mode please stop the service from 'Control Panel->Administrative Tools->Services' and try again.", "Automatic File Transfer Service", MessageBoxButtons.OK);
				service.Close();
				return;
			}

			//create a mutex to prevent the start of multiple AFT applications in the system.
			//If another AFT app is running close this application.
			bool ownsMutex = false;
			// With initialOwner true, ownsMutex is false if another process already created
			// "AFTMutex"; in that case Main falls through and the process ends without a window.
			mutex = new Mutex( true, "AFTMutex", out ownsMutex );

			if ( ownsMutex )
			{
				Application.ThreadException += new System.Threading.ThreadExceptionEventHandler( Application_ThreadException );
				createStartFile();
				Application.Run( new AFTService() );
			}
		}		
		
		private void Configure_Click(object sender, System.EventArgs e)
		{
			if ( configureForm.IsDisposed )
				configureForm = new ConfigureForm();
			if ( !configureForm.Visible )
				configureForm.Show();
		}

		private void AFTContextMenu_Popup(object sender, System.EventArgs e)
		{
		}

		private void AFTService_Load(object sender, System.EventArgs e)
		{
			this.Hide();
		}

		private static void Application_ThreadException( object sender, ThreadExceptionEventArgs e)
		{
			// Unlike Exit, this path does not call cleanUp on the running transfer application.
			LogManager.Shutdown();
			deleteStartFile();
			Application.Exit();
		}
		
		/// <summary>
		/// creates a start file for the application.  This file helps to restart the application in c# if it dies.
		/// </summary>
		public static void createStartFile()
		{
			string applicationLocation = Assembly.GetAssembly(typeof(AFTService)).Location; 	
			string applicationFolder = Path.GetDirectoryName( applicationLocation );
			string startFileLoc = Path.Combine( applicationFolder, "AFTApp.start" );
			FileInfo fileInfo = new FileInfo( startFileLoc );
			// Create truncates an existing file, so the result is always an empty file.
			FileStream fs = fileInfo.Create();
			fs.Close();
			fs = null;
			fileInfo = null;
		}

		/// <summary>
		/// removes the application start file.  This will prevent the restart of the application in c#.
		/// </summary>
		private static void deleteStartFile()
		{
			string applicationLocation = Assembly.GetAssembly(typeof(AFTService)).Location; 	
			string applicationFolder = Path.GetDirectoryName( applicationLocation );
			string startFileLoc = Path.Combine( applicationFolder, "AFTApp.start" );
			FileInfo fileInfo = new FileInfo( startFileLoc );
			// FileInfo.Delete does not throw when the file is absent, so calling this twice is
			// harmless.
			fileInfo.Delete();
			fileInfo = null;
		}
	}
}
