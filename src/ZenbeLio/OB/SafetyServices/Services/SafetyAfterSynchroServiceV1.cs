/*
 * Runs after the device reaches connected mode and ends the safety display update launcher service
 * if the owner device has one registered.
 */
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using System;

namespace ZenbeLio.OB.SafetyServices.Services
{
	/// <summary>
	/// Safety on line after synchroConnected service
	/// </summary>
	internal class SafetyAfterSynchroServiceV1 : SynchronousService
	{
		#region Private Constants

		const string ServiceId = "AfterConnectedMode";
		const string DisplayMonitoringServiceLauncher = "SafetyDisplayMonitoringServiceLauncher";
		const string DisplayUpdateServiceLauncher = "SafetyDisplayUpdateServiceLauncher";

		#endregion Private Constants

		#region Private Fields

		readonly IDeviceBrick _currentDevice;

		#endregion Private Fields

		#region Public Constructors

		public SafetyAfterSynchroServiceV1(IServiceOwner serviceOwner)
			: base(ServiceId, serviceOwner)
		{
			// Null when the owner is not a device brick; DoExecute then does nothing.
			_currentDevice = serviceOwner as IDeviceBrick;
		}

		#endregion Public Constructors

		#region Protected Methods

		protected override object[] DoExecute(params object[] arguments)
		{
			try
			{
				// The existence check stops the code from ending a service that is absent; any
				// exception is swallowed.
				if (_currentDevice != null && _currentDevice.SynchronousServiceExists(DisplayUpdateServiceLauncher))
				{
					_currentDevice.EndSynchronousDeviceService(DisplayUpdateServiceLauncher);
				}
			}
			catch (Exception)
			{
				//Logger not fully available yet in AfterSynchronized services
			}

			// Returns an empty array, never null, whether or not anything was ended.
			return new object[] { };
		}

		#endregion Protected Methods
	}
}
