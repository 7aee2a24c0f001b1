namespace AtsBasicDtmServices.MonitoringParameterGridService
{
    using System;
    using ArchitectureLayer.Services;
    using AtsBasicServicesCommon.Utilities;
    using RENLAVO.SysDev.Architecture;
    using ParametersManager.Architecture;
    using ParametersManager.Valorizations.Attributes;

    /// <summary>
    /// Monitoring paramters service launcher class
    /// </summary>
    public class MonitorParameterServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {
        #region Member Variables

        /// <summary>
        /// Kept so the stop, pause and continue calls can reach the device's asynchronous services
        /// after construction.
        /// </summary>
        private readonly IDeviceBrick _deviceBrick;
        private const string ServiceId = "MonitorParameterServiceLauncher";
        private const string ActiveTabAttributePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveTab";
        private IAttribute _activeTab;
        /// <summary>
        /// Tracks what this launcher has done to the monitoring loop: Idle until a start succeeds,
        /// then Started or Paused. It only changes when the corresponding call reports success.
        /// </summary>
        private AtsBasicEnums.ServiceState _serviceState;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitorParameterServiceLauncher" /> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public MonitorParameterServiceLauncher(IDeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
            // Looks up the active-tab attribute once. If the environment model is missing,
            // _activeTab stays null and subscribing does nothing.
            Initialize();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Override to implement the code to be called at the end of service execution instead of the DurationOver code or ReturnParameter code.
        /// </summary>
        public override void EndExecute()
        {
            // Unsubscribe first, so a tab change arriving during shutdown cannot restart the loop
            // after it has been stopped.
            UnsubscribeActiveTabValueChange();
            StopMonitoringService();
            base.EndExecute();
        }

        /// <summary>
        /// Override to define the implementation to be performed by the service.
        /// </summary>
        /// <param name="arguments">Array of service input parameters.</param>
        /// <returns>The result of the service execution.</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Returns true even when the active-tab attribute was not found, in which case
            // monitoring never starts.
            SubscribeActiveTabValueChange();
            return new object[] {true};
        }

        #endregion

        #region Asynchronous Service Execution Methods

        /// <summary>
        /// Notification method to inform the end of asynchronous service execution.
        /// </summary>
        /// <param name="serviceId">The launched service id.</param>
        /// <param name="serviceOwner">Finished service owner.</param>
        /// <param name="result">Data resulting from the service execution.</param>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner,
            object[] result)
        {
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Init method
        /// </summary>
        private void Initialize()
        {
            var systemDevicePmModelId = "SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
            var environmentPm = _deviceBrick?.Kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(_deviceBrick.Kernel.DomainId + "#" + systemDevicePmModelId);
            _activeTab = environmentPm?.parameterManagerPort?.GetAttribute(ActiveTabAttributePath);
        }

        /// <summary>
        /// Active Tab subscription
        /// </summary>
        private void SubscribeActiveTabValueChange()
        {
            if (_activeTab != null)
            {
                _activeTab.ValueChanged += OnActiveTabValueChanged;
                // Applies the current tab straight away, so monitoring starts at once if the
                // monitoring tab is already open instead of waiting for the next change.
                OnActiveTabValueChanged(default, default);
            }
        }

        /// <summary>
        /// Active Tab value unsubscription
        /// </summary>
        private void UnsubscribeActiveTabValueChange()
        {
            if (_activeTab != null)
            {
                _activeTab.ValueChanged -= OnActiveTabValueChanged;
            }
        }

        /// <summary>
        /// OnActiveTab value change event
        /// </summary>
        /// <param name="sender">IdentificationData- service owner</param>
        /// <param name="attribute">attribute</param>
        private void OnActiveTabValueChanged(object sender, IAttribute attribute)
        {
            // Failures from the service manager are swallowed. _serviceState then keeps its
            // previous value.
            try
            {
                // Exact, case-sensitive match on the tab name. Any other tab pauses the loop, but
                // only if it is running.
                if (string.Equals(_activeTab.AsString(), "MonitoringTabPage"))
                {
                    ManageMonitoringService();
                }
                else if (_serviceState == AtsBasicEnums.ServiceState.Started)
                {
                    PauseMonitoringService();
                }
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Start or continue monitoring service
        /// </summary>
        private void ManageMonitoringService()
        {
            // A paused loop is resumed rather than started again. A Started state falls through
            // both checks and nothing happens.
            if (_serviceState == AtsBasicEnums.ServiceState.Paused)
            {
                ContinueMonitoringService();
                return;
            }

            if (_serviceState == AtsBasicEnums.ServiceState.Idle)
            {
                StartMonitoringService();
            }
        }

        /// <summary>
        /// Start monitoring service
        /// </summary>
        private void StartMonitoringService()
        {
            if (_deviceBrick != null)
            {
                if (_deviceBrick.AsynchronousServiceExists("MonitorParametersService") &&
                    _deviceBrick.ExecuteAsynchronousDeviceService("MonitorParametersService", this, null))
                {
                    _serviceState = AtsBasicEnums.ServiceState.Started;
                }
            }
        }
        /// <summary>
        /// Pause monitoring service
        /// </summary>
        private void PauseMonitoringService()
        {
            if (_deviceBrick != null)
            {
                if (_deviceBrick.AsynchronousServiceExists("MonitorParametersService") &&
                    _deviceBrick.Kernel.ServicesManager.Pause("MonitorParametersService"))
                {
                    _serviceState = AtsBasicEnums.ServiceState.Paused;
                }
            }
        }

        /// <summary>
        /// Continue monitoring service
        /// </summary>
        private void ContinueMonitoringService()
        {
            if (_deviceBrick != null)
            {
                if (_deviceBrick.AsynchronousServiceExists("MonitorParametersService") &&
                    _deviceBrick.Kernel.ServicesManager.Continue("MonitorParametersService"))
                {
                    _serviceState = AtsBasicEnums.ServiceState.Started;
                }
            }
        }

        /// <summary>
        /// Stop monitoring service
        /// </summary>
        private void StopMonitoringService()
        {
            // Not null-guarded, unlike the calls below, so _deviceBrick must be set by this point.
            if (_deviceBrick.AsynchronousServiceExists("MonitorParametersService"))
            {
                // The loop is paused and continued before it is stopped. The state becomes Idle
                // only if the stop reports success.
                _deviceBrick?.Kernel?.ServicesManager?.Pause("MonitorParametersService");
                _deviceBrick?.Kernel?.ServicesManager?.Continue("MonitorParametersService");
                if (_deviceBrick?.StopAsynchronousDeviceService("MonitorParametersService") == true)
                {
                    _serviceState = AtsBasicEnums.ServiceState.Idle;
                }
            }
        }

        #endregion
    }
}
