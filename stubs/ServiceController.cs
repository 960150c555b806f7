// Stand-in for the Windows Service Control Manager, which machines other than Windows lack: the build compiles
// it in only where the OS isn't Windows, and references the real System.ServiceProcess on Windows. No service
// is installed here, so it answers as Windows does for a service that isn't installed.
using System;

namespace System.ServiceProcess
{
	/// <summary>
	/// Only Stopped here, unlike the real enum, which also has Running.
	/// </summary>
	public enum ServiceControllerStatus
	{
		Stopped
	}

	/// <summary>
	/// A Windows service, by name, that is never installed here.
	/// </summary>
	public class ServiceController
	{
		#region Class Variables
		private string serviceName;
		#endregion

		#region The Constructor
		public ServiceController( string serviceName )
		{
			this.serviceName = serviceName;
		}
		#endregion

		/// <summary>
		/// throws InvalidOperationException, as Windows does for a service that isn't installed.
		/// </summary>
		public ServiceControllerStatus Status
		{
			get
			{
				throw new InvalidOperationException( "Service " + serviceName + " was not found on this computer." );
			}
		}

		public void Close()
		{
		}
	}
}
