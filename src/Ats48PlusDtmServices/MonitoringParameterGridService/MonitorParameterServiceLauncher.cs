using ArchitectureLayer.Services;
using ATS48PlusServicesCommon.Utilities;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using System;

namespace Ats48PlusDtmServices.MonitoringParameterGridService
{
    /// <summary>
    ///The monitor parameter services launcher is used to launch the Monitor Parameters Service for the configuration tool.<br />
    ///The launcher takes no arguments and returns true if the service was successfully launched, false otherwise
    /// </summary>
    public class MonitorParameterServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {
        #region private fields

        private readonly IDeviceBrick _deviceBrick;
        private const string ServiceId = "MonitorParameterServiceLauncher";
        private IAttribute _activeTab;
        private Ats48PlusEnums.ServiceState _serviceState;

        #endregion

        public MonitorParameterServiceLauncher(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
            // Resolved once at construction; if the active tab attribute is missing then, the
            // launcher never reacts to tab changes.
            Initialize();
        }

        /// <summary>
        /// Method called once when the service is stopped.
        /// </summary>
        public override void EndExecute()
        {
            UnsubscribeActiveTabValueChange();
            StopMonitoringService();
            base.EndExecute();
        }

        /// <summary>
        /// Performs the specific treatment of the service.
        /// </summary>
        /// <param name="arguments">List of parameters of service.</param>
        /// <returns>
        /// The number of returned parameter depends of specific service.
        /// [0] : return always true.
        /// </returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            SubscribeActiveTabValueChange();
            var returnValues = new object[] { true };
            return returnValues;
        }


        /// <summary>
        /// Notifies the asynchronous service execution finished. This is the callback which is called by the kernel when the service has
        ///  finished its execution.
        /// </summary>
        /// <param name="serviceId">The service id.</param>
        /// <param name="serviceOwner">The service owner.</param>
        /// <param name="result">The result of the service execution.</param>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result)
        {
        }

        private void Initialize()
        {
            var path = "SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

            //Active Tab parameter
            const string activeTabPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveTab";

            // The element id is the kernel domain id joined to the path with "#".
            var parametersManagerBrick = _deviceBrick?.Kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(_deviceBrick.Kernel.DomainId + "#" + path);
            _activeTab = parametersManagerBrick?.parameterManagerPort?.GetAttribute(activeTabPath);
        }

        /// <summary>
        /// Subscribe the event for active tab value changed.
        /// </summary>
        private void SubscribeActiveTabValueChange()
        {
            if (_activeTab != null)
            {
                _activeTab.ValueChanged += OnActiveTabValueChanged;
                // Called immediately so a launcher started while the monitoring tab is already
                // open starts the service without waiting for a change.
                OnActiveTabValueChanged(null, null);
            }
        }

        /// <summary>
        /// Unsubscribe the event for active tab value changed.
        /// </summary>
        private void UnsubscribeActiveTabValueChange()
        {
            if (_activeTab != null)
            {
                _activeTab.ValueChanged -= OnActiveTabValueChanged;
            }
        }

        /// <summary>
        /// Calls when active tab value changed.
        /// </summary>
        /// <param name="sender">Active tab parameter</param>
        /// <param name="attribute">IAttribute of Active Tab</param>
        private void OnActiveTabValueChanged(object sender, IAttribute attribute)
        {
            try
            {
                //Check whether the active tab is monitoring tab Page
                if (string.Equals(_activeTab.AsString(), Ats48PlusParameterEnums.ActivePageEnumValues.MonitoringTabPage.ToString()))
                {
                    ManageMonitoringService();
                }
                else if (_serviceState == Ats48PlusEnums.ServiceState.Started)
                {
                    // Leaving the tab only pauses the service, so returning resumes it instead of
                    // starting a new one.
                    PauseMonitoringService();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The method that manage monitoring service based on the service state.
        /// </summary>
        private void ManageMonitoringService()
        {
            //If the service is paused, continue the service
            if (_serviceState == Ats48PlusEnums.ServiceState.Paused)
            {
                ContinueMonitoringService();
            }
            //If the service is not started, start the service
            else if (_serviceState == Ats48PlusEnums.ServiceState.NotStarted)
            {
                StartMonitoringService();
            }
        }

        /// <summary>
        /// Method to start the service.
        /// </summary>
        private void StartMonitoringService()
        {
            if (_deviceBrick?.AsynchronousServiceExists("MonitorParametersService") == true)
            {
                // The state changes only when the kernel accepts the launch, so a failed start is
                // retried on the next tab change.
                if (_deviceBrick.ExecuteAsynchronousDeviceService("MonitorParametersService", this))
                {
                    _serviceState = Ats48PlusEnums.ServiceState.Started;
                }
            }
        }

        /// <summary>
        /// Method to pause the service.
        /// </summary>
        private void PauseMonitoringService()
        {
            if (_deviceBrick?.AsynchronousServiceExists("MonitorParametersService") == true)
            {
                if (_deviceBrick.Kernel.ServicesManager.Pause("MonitorParametersService"))
                {
                    _serviceState = Ats48PlusEnums.ServiceState.Paused;
                }
            }
            
        }

        /// <summary>
        /// Method to continue the paused service.
        /// </summary>
        private void ContinueMonitoringService()
        {
            if (_deviceBrick?.AsynchronousServiceExists("MonitorParametersService") == true)
            {
                if (_deviceBrick.Kernel.ServicesManager.Continue("MonitorParametersService"))
                {
                    _serviceState = Ats48PlusEnums.ServiceState.Started;
                }
            }
        }

        /// <summary>
        /// Service to stop the service.
        /// </summary>
        private void StopMonitoringService()
        {
            // Not null-conditional, unlike the calls below, so a null device brick throws here.
            if (_deviceBrick.AsynchronousServiceExists("MonitorParametersService"))
            {
                // Pause then Continue leaves the service running whether or not it was paused
                // before it is stopped.
                _deviceBrick?.Kernel?.ServicesManager?.Pause("MonitorParametersService");
                _deviceBrick?.Kernel?.ServicesManager?.Continue("MonitorParametersService");

                if (_deviceBrick?.StopAsynchronousDeviceService("MonitorParametersService") == true)
                {
                    _serviceState = Ats48PlusEnums.ServiceState.NotStarted;
                }
            }
        }
    }
}
