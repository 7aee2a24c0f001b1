using System;
using System.Threading;

using CommonDtmShared.Utilities;
using RENLAVO.SysDev.Architecture;

using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ArchitectureLayer.Services;

namespace CommonDtmServices.Operate
{
    /// <summary>
    /// The <see cref="OperateMonitoringServiceLauncher"/> class.
    /// </summary>
    public class OperateMonitoringServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {
        private const string OperateMonitoringService = "OperateMonitoringService";
        private const string OperateTab = "OperateTab";

        private readonly IDeviceBrick _deviceBrickInstance;
        private IAttribute _activeTab;
        private ServiceState _serviceState;

        private const string serviceId = "OperateMonitoringServiceLauncher";
        private bool isRestartRequested;
        private readonly object _stateLock = new object();

        /// <summary>
        /// Initializes a new instance of <see cref="OperateMonitoringServiceLauncher"/> class.
        /// </summary>
        /// <param name="serviceOwner">Service owner.</param>
        public OperateMonitoringServiceLauncher(IDeviceBrick serviceOwner) : base(serviceId, serviceOwner)
        {
            _deviceBrickInstance = serviceOwner;
            Initialize();
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OperateMonitoringServiceLauncher"/> class.
        /// </summary>
        /// <param name="serviceId">The service identifier.</param>
        /// <param name="serviceOwner">The service owner.</param>
        public OperateMonitoringServiceLauncher(string serviceId, IDeviceBrick serviceOwner) : base(serviceId, serviceOwner)
        {
            _deviceBrickInstance = serviceOwner;
            Initialize();
        }

        /// <summary>
        /// <para>Provides the actual implementation of the service.</para>
        /// <para>Implementation in concrete class is mandatory</para>
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns>
        /// Returns an array of objects as result of execution.(can be null if there is no output required from the service execution)
        /// </returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            SubscribeActiveTabValueChange();
            return new object[] { true };
        }

        /// <summary>
        /// The clean up job that should be done while process end. (or while ending this service task forcefully)
        /// </summary>
        public override void EndExecute()
        {
            UnsubscribeActiveTabValueChange();
            // Unsubscribes before stopping, so a tab change arriving during shutdown cannot start
            // or resume the service again.
            StopMonitoringService();
            base.EndExecute();
        }

        private void OnActiveTabValueChanged(object sender, IAttribute attribute)
        {
            try
            {
                // State and flag change under the lock, as the pause threads read them.
                lock (_stateLock)
                {
                    // The value is read from the attribute field rather than the event argument, so
                    // the call with a null sender and attribute from SubscribeActiveTabValueChange
                    // still sees the current tab.
                    if (string.Equals(_activeTab.AsString(), OperateTab))
                    {
                        ManageOperateService();
                    }
                    else
                    {
                        // Leaving the tab again withdraws an earlier return's restart request.
                        isRestartRequested = false;
                        if (_serviceState == ServiceState.Started)
                        {
                            // Pausing runs on a background thread so the tab change handler returns
                            // without waiting on the services manager; the state becomes Paused only
                            // once that thread's pause succeeds.
                            new Thread(PauseMonitoringService) { IsBackground = true }.Start();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Looks up the ActiveTab attribute of the system device parameter model; if any link in
        /// the chain is null, _activeTab stays null and the subscribe and unsubscribe calls do
        /// nothing.
        /// </summary>
        private void Initialize()
        {
            string parameterRootModel = "SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
            string parameterModel = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveTab";
            ParametersManagerBrick objParManager = _deviceBrickInstance?.Kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(_deviceBrickInstance.Kernel.DomainId + "#" + parameterRootModel);
            _activeTab = objParManager?.parameterManagerPort?.GetAttribute(parameterModel);
        }

        private void SubscribeActiveTabValueChange()
        {
            if (_activeTab != null)
            {
                _activeTab.ValueChanged += OnActiveTabValueChanged;
                // Runs the handler once straight after subscribing, so the service starts at once
                // when the Operate tab is already active and no change event is pending.
                OnActiveTabValueChanged(null, null);
            }
        }

        private void UnsubscribeActiveTabValueChange()
        {
            if (_activeTab != null)
            {
                _activeTab.ValueChanged -= OnActiveTabValueChanged;
            }
        }

        /// <summary>
        /// Manages the operate service Handling.
        /// </summary>
        private void ManageOperateService()
        {
            // A tab change onto Operate flags a restart for any pause still in progress, and
            // resumes or starts the service, depending on what was last recorded.
            isRestartRequested = true;
            switch (_serviceState)
            {
                case ServiceState.Paused:
                    ContinueMonitoringService();
                    break;
                case ServiceState.Notstarted:
                    StartMonitoringService();
                    break;
                case ServiceState.Started:
                    // The service is already running, so nothing is started again; the flag makes
                    // a pause still in progress from an earlier tab switch resume the service at
                    // once.
                    break;
            }
        }

        /// <summary>
        /// Starts the monitoring service.
        /// </summary>
        private void StartMonitoringService()
        {
            if (_deviceBrickInstance != null &&
                _deviceBrickInstance.AsynchronousServiceExists(OperateMonitoringService) &&
                _deviceBrickInstance.ExecuteAsynchronousDeviceService(OperateMonitoringService, this, null))
            {
                _serviceState = ServiceState.Started;
            }
        }

        /// <summary>
        /// Continues the monitoring service.
        /// </summary>
        private void ContinueMonitoringService()
        {
            if (_deviceBrickInstance != null && _deviceBrickInstance.AsynchronousServiceExists(OperateMonitoringService))
            {
                _deviceBrickInstance.Kernel.ServicesManager.Continue(OperateMonitoringService);
                _serviceState = ServiceState.Started;
            }
        }

        /// <summary>
        /// Pauses the monitoring service.
        /// </summary>
        private void PauseMonitoringService()
        {
            if (_deviceBrickInstance != null && _deviceBrickInstance.AsynchronousServiceExists(OperateMonitoringService))
            {
                _deviceBrickInstance.Kernel.ServicesManager.Pause(OperateMonitoringService);
                lock (_stateLock)
                {
                    _serviceState = ServiceState.Paused;
                    // A return to the Operate tab during the pause set this flag, so the service is
                    // resumed instead of staying paused while the user is on the tab. The flag
                    // stays set until the tab is left, so a later pause thread resumes it too.
                    if (isRestartRequested)
                    {
                        ContinueMonitoringService();
                    }
                }
            }
        }

        /// <summary>
        /// Stops the monitoring service.
        /// </summary>
        private void StopMonitoringService()
        {
            // There is no null check on _deviceBrickInstance here, unlike the other helpers, so
            // the later null-conditional calls only cover a null Kernel or ServicesManager.
            if (_deviceBrickInstance.AsynchronousServiceExists(OperateMonitoringService))
            {
                // The service is paused and then continued before the stop, so a paused service is
                // running again when it is stopped.
                _deviceBrickInstance?.Kernel?.ServicesManager?.Pause(OperateMonitoringService);
                _deviceBrickInstance?.Kernel?.ServicesManager?.Continue(OperateMonitoringService);
                if (_deviceBrickInstance?.StopAsynchronousDeviceService(OperateMonitoringService) == true)
                {
                    // The state goes back to Notstarted only when the stop succeeds, so a later
                    // switch to the Operate tab can start the service again.
                    _serviceState = ServiceState.Notstarted;
                }
            }
        }


        /// <summary>
        /// Notifies after asynchronous service execution finished.
        /// </summary>
        /// <param name="serviceId">Service id of this asynchronous service(which was passed while calling).</param>
        /// <param name="serviceOwner">The service owner.</param>
        /// <param name="result">Result of this service execution</param>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, ArchitectureLayer.Services.IServiceOwner serviceOwner, object[] result)
        {
            // No need to perform any action while asynchronous service is completed.
        }
    }
}
