using ArchitectureLayer.Services;
using ATS48PlusServicesCommon.Utilities;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using System;
using ParametersManager.Architecture;

namespace ATS48PlusServicesCommon.Operate
{
	/// <summary>
	/// This class represents the service controlling the launching of the Operate
	/// monitoring service
	/// </summary>
	public class ATS48PlusOperateMonitoringServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
	{
		#region Private Members

		private readonly IDeviceBrick _deviceBrickInstance;

		/// <summary>
		/// Defaults to the first enum member; ManageOperateService acts only for Paused or Stopped.
		/// </summary>
		private Ats48PlusEnums.ServiceState _serviceState;

		/// <summary>
		/// Null when the parameters manager brick or the attribute path is not found; then the tab
		/// is never subscribed and monitoring never starts.
		/// </summary>
		private IAttribute _activeTab;

		#region Constants

		private const string ServiceId = nameof(ATS48PlusOperateMonitoringServiceLauncher);

		private const string MonitoringServiceId = "OperateMonitoringService";

		#endregion
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor of the ATS48PlusOperateMonitoringServiceLauncher class.
		/// </summary>
		/// <param name="serviceOwner">The owner of the monitoring service.</param>
		public ATS48PlusOperateMonitoringServiceLauncher(IDeviceBrick serviceOwner) :
												     base(ServiceId, serviceOwner)
		{
			this._deviceBrickInstance = serviceOwner;
			Initialize();
		}
		#endregion

		#region protected Methods
		/// <summary>
		/// Subscribe to the active tab changes
		/// and start to request monitoring parameters 
		/// </summary>
		/// <param name="arguments">Additional parameters</param>
		/// <returns>Determines whether the do execution was successful or not.</returns>
		protected override object[] DoExecute(params object[] arguments)
		{
			// Monitoring itself starts only from the tab handler, not directly from this call.
			SubscribeActiveTabValueChange();
			return new object[] { true };
		}

		/// <summary>
		/// Stop Operate monitoring service
		/// </summary>
		public override void EndExecute()
		{
			// Unsubscribing first keeps a late tab change from starting the service again while it
			// is being stopped.
			UnsubscribeActiveTabValueChange();
			StopMonitoringService();
			base.EndExecute();
		}

		/// <summary>
		/// Handles a change of the ActiveTab attribute
		/// </summary>
		private void OnActiveTabValueChanged(object sender, IAttribute attribute)
		{
			try
			{
				// Any tab other than OperateTab pauses a started service instead of stopping it,
				// so the next return only continues it.
				if (string.Equals(_activeTab.AsString(), "OperateTab"))
				{
					ManageOperateService();
				}
				else if (_serviceState == Ats48PlusEnums.ServiceState.Started)
				{
					PauseMonitoringService();
				}
			}
			catch (Exception )
			{

			}
		}
		#endregion

		#region private methods
		/// <summary>
		/// Initialize Attribute of ActiveTab
		/// </summary>
		private void Initialize()
		{
			string parametersManagerBrickPath = "SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

			string tabAttributePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveTab";

			var parametersManagerBrick = this._deviceBrickInstance?.Kernel?.
				ElementsProvider?.GetElement<ParametersManagerBrick>(
					_deviceBrickInstance.Kernel.DomainId + "#" + parametersManagerBrickPath);

			_activeTab = parametersManagerBrick?.parameterManagerPort?.GetAttribute(tabAttributePath);
		}

		/// <summary>
		/// Subscribe for the Active tab changed
		/// </summary>
		private void SubscribeActiveTabValueChange()
		{
			if (_activeTab != null)
			{
				_activeTab.ValueChanged += OnActiveTabValueChanged;
				// Applies the current tab straight away so monitoring starts if the operate tab is
				// already open.
				OnActiveTabValueChanged(null, null);
			}
		}

		/// <summary>
		/// UnSubscribe for the Active tab changed
		/// </summary>
		private void UnsubscribeActiveTabValueChange()
		{
			if (_activeTab != null)
			{
				_activeTab.ValueChanged -= OnActiveTabValueChanged;
			}
		}

		/// <summary>
		/// Manage Operate monitoring service
		/// </summary>
		private void ManageOperateService()
		{
			if (_serviceState == Ats48PlusEnums.ServiceState.Paused)
			{
				ContinueMonitoringService();
			}
			else if(_serviceState == Ats48PlusEnums.ServiceState.Stopped)
			{
				StartMonitoringService();
			}
		}

		/// <summary>
		/// Start Monitoring service
		/// </summary>
		private void StartMonitoringService()
		{
			if (_deviceBrickInstance != null &&
				_deviceBrickInstance.AsynchronousServiceExists(MonitoringServiceId))
			{
				if (_deviceBrickInstance.
					ExecuteAsynchronousDeviceService(MonitoringServiceId,
													 this, null))
				{
					// State changes only when the launch call succeeds; a failed start stays
					// Stopped and is retried on the next tab change.
					_serviceState = Ats48PlusEnums.ServiceState.Started;
				}
			}
		}

		/// <summary>
		/// Continue Monitoring service
		/// </summary>
		private void ContinueMonitoringService()
		{
			if (_deviceBrickInstance != null &&
				_deviceBrickInstance.AsynchronousServiceExists(MonitoringServiceId))
			{
				_deviceBrickInstance.Kernel.ServicesManager.Continue(MonitoringServiceId);
				_serviceState = Ats48PlusEnums.ServiceState.Started;
			}
		}

		/// <summary>
		/// Pause Monitoring service
		/// </summary>
		private void PauseMonitoringService()
		{
			if (_deviceBrickInstance != null &&
				_deviceBrickInstance.AsynchronousServiceExists(MonitoringServiceId))
			{
				_deviceBrickInstance.Kernel.ServicesManager.Pause(MonitoringServiceId);
				_serviceState = Ats48PlusEnums.ServiceState.Paused;
			}
		}

		/// <summary>
		/// Stop Monitoring service
		/// </summary>
		private void StopMonitoringService()
		{
			if (_deviceBrickInstance.AsynchronousServiceExists(MonitoringServiceId))
			{
				// Pause and Continue are issued before stopping, so a paused service is resumed
				// before it is stopped.
				_deviceBrickInstance?.Kernel?.
					ServicesManager?.
					Pause(MonitoringServiceId);

				_deviceBrickInstance?.Kernel?.
					ServicesManager?.
					Continue(MonitoringServiceId);

				var isStopped = _deviceBrickInstance?.
					StopAsynchronousDeviceService(MonitoringServiceId);

				// isStopped is null when the brick is null and then counts as not stopped.
				if (isStopped == true)
				{
					_serviceState = Ats48PlusEnums.ServiceState.Stopped;
				}
			}
		}
		#endregion

		#region IAsynchronousServiceLauncher Methods

		/// <summary>
		/// Notifies the asynchronous service execution finished.
		/// </summary>
		/// <param name="serviceId">The service identifier.</param>
		/// <param name="serviceOwner">The service owner.</param>
		/// <param name="result">The result.</param>
		public void NotifyAsynchronousServiceExecutionFinished(string serviceId,
															   IServiceOwner serviceOwner, object[] result)
		{

		}

		#endregion
	}
}
