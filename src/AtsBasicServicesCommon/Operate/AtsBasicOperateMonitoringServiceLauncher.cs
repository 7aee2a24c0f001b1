using ArchitectureLayer.Services;
using AtsBasicServicesCommon.Utilities;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using System;

namespace AtsBasicServicesCommon.Operate
{
    /// <summary>
    /// This class launches the Operate MonitoringService
    /// </summary>
    public class AtsBasicOperateMonitoringServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {
        #region Private members
        private const string ServiceId = "AtsBasicOperateMonitoringServiceLauncher";
        private const string OperateMonitoringServiceId = "OperateMonitoringService";
        private const string OperateTabId = "OperateTab";

        /// <summary>
        ///   Device brick instance
        /// </summary>
        private readonly IDeviceBrick _deviceBrickInstance;

        /// <summary>
        ///   Active tab attribute
        /// </summary>
        private IAttribute _activeTab;

        /// <summary>
        /// Stores the current state of the monitoring service 
        /// </summary>
        private AtsBasicEnums.ServiceState _serviceState;

        #endregion

        #region Constructors / Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AtsBasicOperateMonitoringServiceLauncher"/> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public AtsBasicOperateMonitoringServiceLauncher(IDeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            _deviceBrickInstance = serviceOwner;
            Initialize();
        }

        #endregion

        #region SynchronousService Overrides

        /// <summary>
        /// Do Execute
        /// </summary>
        /// <param name="arguments">The arguments</param>
        /// <returns>Returns all results</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            SubscribeActiveTabValueChange();
            // Launching monitoring services based on active Tab
            return new object[] { true };
        }

        /// <summary>
        ///   End Execute
        /// </summary>
        public override void EndExecute()
        {
            // Unsubscribing first keeps a tab change from restarting the service while it is being
            // stopped.
            UnsubscribeActiveTabValueChange();
            StopMonitoringService();
            base.EndExecute();
        }

        #endregion

        #region private methods

        /// <summary>
        /// On Active Tab Value Changed
        /// </summary>
        /// <param name="sender">Owner of the value changed attribute</param>
        /// <param name="attribute">Attribute whose value changed</param>
        private void OnActiveTabValueChanged(object sender, IAttribute attribute)
        {
            try
            {
                // Perform task based on active tab.
                if (string.Equals(_activeTab.AsString(), OperateTabId))
                {
                    // Starting operate monitoring service
                    ManageOperateService();
                }
                else if (_serviceState == AtsBasicEnums.ServiceState.Started)
                {
                    // Pausing operate monitoring service
                    PauseMonitoringService();
                }
            }
            catch (Exception)
            {
                //S.E.R
            }
        }

        /// <summary>
        /// Initialize the MonitoringLauncher service
        /// </summary>
        private void Initialize()
        {
            //Get Device bricks
            string modelIdString = "SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
            string activeTabIdentifier = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveTab";

            // Get Parameter bricks from device Bricks
            ParametersManagerBrick pmBrick = _deviceBrickInstance?.Kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(_deviceBrickInstance.Kernel.DomainId + "#" + modelIdString);

            if (pmBrick != null)
            {
                this._activeTab = pmBrick.parameterManagerPort?.GetAttribute(activeTabIdentifier);
            }
        }

        /// <summary>
        /// Subscribe for active tab value change event
        /// </summary>
        private void SubscribeActiveTabValueChange()
        {
            if (_activeTab != null)
            {
                _activeTab.ValueChanged += OnActiveTabValueChanged;
                // Called once directly so a service launched while the Operate tab is already
                // shown starts without waiting for a tab change.
                OnActiveTabValueChanged(null, null);
            }
        }

        /// <summary>
        /// Un subscribe for active tab value change event
        /// </summary>
        private void UnsubscribeActiveTabValueChange()
        {
            if (_activeTab != null)
            {
                _activeTab.ValueChanged -= OnActiveTabValueChanged;
            }
        }

        /// <summary>
        /// Manage the Operate monitoring service
        /// </summary>
        private void ManageOperateService()
        {
            // A Started service is left as is; a stopped one (None) is started again.
            if (this._serviceState == AtsBasicEnums.ServiceState.Paused)
            {
                ContinueMonitoringService();
            }
            else if (this._serviceState == AtsBasicEnums.ServiceState.None)
            {
                StartMonitoringService();
            }
        }

        /// <summary>
        /// Start Operate Monitoring Service
        /// </summary>
        private void StartMonitoringService()
        {
            if (_deviceBrickInstance != null && _deviceBrickInstance.AsynchronousServiceExists(OperateMonitoringServiceId))
            {
                if (_deviceBrickInstance.ExecuteAsynchronousDeviceService(OperateMonitoringServiceId, this, null))
                {
                    this._serviceState = AtsBasicEnums.ServiceState.Started;
                }
            }
        }

        /// <summary>
        /// Continue Operate Monitoring Service.
        /// </summary>
        private void ContinueMonitoringService()
        {
            if (_deviceBrickInstance != null && _deviceBrickInstance.AsynchronousServiceExists(OperateMonitoringServiceId))
            {
                if (_deviceBrickInstance.Kernel.ServicesManager.Continue(OperateMonitoringServiceId))
                {
                    this._serviceState = AtsBasicEnums.ServiceState.Started;
                }
            }
        }

        /// <summary>
        /// Pause Operate Monitoring Service.
        /// </summary>
        private void PauseMonitoringService()
        {
            if (_deviceBrickInstance != null && _deviceBrickInstance.AsynchronousServiceExists(OperateMonitoringServiceId))
            {
                if (_deviceBrickInstance.Kernel.ServicesManager.Pause(OperateMonitoringServiceId))
                {
                    this._serviceState = AtsBasicEnums.ServiceState.Paused;
                }
            }
        }

        /// <summary>
        /// Stop Operate Monitoring Service
        /// </summary>
        private void StopMonitoringService()
        {
            if (_deviceBrickInstance.AsynchronousServiceExists(OperateMonitoringServiceId))
            {
                // Pausing and then resuming before the stop appears intended to wake a paused
                // service so the stop request can be handled.
                _deviceBrickInstance?.Kernel?.ServicesManager?.Pause(OperateMonitoringServiceId);
                _deviceBrickInstance?.Kernel?.ServicesManager?.Continue(OperateMonitoringServiceId);
                if (_deviceBrickInstance?.StopAsynchronousDeviceService(OperateMonitoringServiceId) == true)
                {
                    // The state changes only when the stop succeeds; a failed stop leaves the
                    // previous state.
                    this._serviceState = AtsBasicEnums.ServiceState.Stopped;
                }
            }
        }
        #endregion

        /// <summary>
        /// Asynchronous launched service has finished
        /// the launching service can now extract execution results
        /// </summary>
        /// <param name="serviceId">service identifier</param>
        /// <param name="serviceOwner">the asynchronous service owner</param>
        /// <param name="result">the service execution result</param>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result)
        {
        }
    }
}
