/*
 * Ties the lifecycle of the MonitorParametersService to the ActiveTab attribute of the environment
 * model. While that attribute reads "MonitoringTabPage" the service is started or resumed, and
 * when it changes away while the service is running, the service is paused. DoExecute subscribes
 * to the attribute and evaluates its current value at once; EndExecute unsubscribes and stops the
 * service. _serviceState tracks the launcher's view and changes only when a start, pause, continue
 * or stop call reports success.
 */
using System;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace AtsOptimumDtmServices.MonitoringParameterGridService
{
    public class MonitorParameterServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {
        /// <summary>
        /// Launcher-side view of the monitoring service, not a live query of it.
        /// </summary>
        public enum ServiceState
        {
            Stopped = 0,
            Started,
            Paused
        }


        private readonly IDeviceBrick _deviceBrick;
        private IAttribute _activeTab;
        private const string ServiceId = "MonitorParameterServiceLauncher";
        private ServiceState _serviceState;
        private const string MonitoringParametersServiceId = "MonitorParametersService";

        /// <summary>
        /// The ActiveTab attribute is resolved once here. If it cannot be found, subscribing does
        /// nothing and the service is never started.
        /// </summary>
        public MonitorParameterServiceLauncher(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
            Initialize();
        }

        /// <summary>
        /// Unsubscribes before stopping, so a tab change cannot restart the service during the
        /// stop. If an earlier step throws, base.EndExecute is skipped and the exception is
        /// swallowed.
        /// </summary>
        public override void EndExecute()
        {
            try
            {
                UnsubscribeActiveTabValueChange();
                StopMonitoringService();
                base.EndExecute();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Always returns true in slot 0, even when subscribing fails.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            try
            {
                SubscribeActiveTabValueChange();
            }
            catch (Exception)
            {
                // ignored
            }

            return new object[1] { true };
        }

        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner,
            object[] result)
        {
        }

        private void Initialize()
        {
            const string environmentParamManagerPath = "SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
            const string activeTabPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveTab";
            var environmentPm = _deviceBrick?.Kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(_deviceBrick.Kernel.DomainId + "#" + environmentParamManagerPath);
            _activeTab = environmentPm?.parameterManagerPort?.GetAttribute(activeTabPath);
        }

        private void SubscribeActiveTabValueChange()
        {
            if (_activeTab != null)
            {
                _activeTab.ValueChanged += OnActiveTabValueChanged;
                // Called directly once, so launching while the monitoring tab is already shown
                // starts the service without waiting for a change.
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

        private void OnActiveTabValueChanged(object sender, IAttribute attribute)
        {
            try
            {
                // Exact, case-sensitive match. Any other tab pauses the service only when it is
                // Started, so a stopped or paused service stays as it is.
                if (string.Equals(_activeTab.AsString(), "MonitoringTabPage"))
                {
                    ManageMonitoringService();
                }
                else if (_serviceState == ServiceState.Started)
                {
                    PauseMonitoringService();
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Started is left alone, Paused resumes and Stopped starts, so repeated selection of the
        /// monitoring tab never launches the service twice.
        /// </summary>
        private void ManageMonitoringService()
        {
            if (_serviceState == ServiceState.Paused)
            {
                ContinueMonitoringService();
            }
            else if (_serviceState == ServiceState.Stopped)
            {
                StartMonitoringService();
            }
        }

        /// <summary>
        /// This launcher is passed as the callback target; the state becomes Started only when the
        /// launch call returns true.
        /// </summary>
        private void StartMonitoringService()
        {
            if (_deviceBrick != null && _deviceBrick.AsynchronousServiceExists(MonitoringParametersServiceId))
            {
                bool started = _deviceBrick.ExecuteAsynchronousDeviceService(MonitoringParametersServiceId, this);
                if (started) _serviceState = ServiceState.Started;
            }
        }

        private void PauseMonitoringService()
        {
            if (_deviceBrick != null && _deviceBrick.AsynchronousServiceExists(MonitoringParametersServiceId))
            {
                // Pause and Continue go through the kernel's services manager by service id, not
                // through the device brick.
                bool paused = _deviceBrick.Kernel.ServicesManager.Pause(MonitoringParametersServiceId);
                if (paused) _serviceState = ServiceState.Paused;
            }
        }

        private void ContinueMonitoringService()
        {
            if (_deviceBrick != null && _deviceBrick.AsynchronousServiceExists(MonitoringParametersServiceId))
            {
                bool started = _deviceBrick.Kernel.ServicesManager.Continue(MonitoringParametersServiceId);
                if (started) _serviceState = ServiceState.Started;
            }
        }

        private void StopMonitoringService()
        {
            if (_deviceBrick != null && _deviceBrick.AsynchronousServiceExists(MonitoringParametersServiceId))
            {
                //Stop doesn't work if the service is paused, so we make sure it's never paused
                _deviceBrick.Kernel?.ServicesManager?.Pause(MonitoringParametersServiceId);
                _deviceBrick.Kernel?.ServicesManager?.Continue(MonitoringParametersServiceId);

                // The state becomes Stopped only when the stop call returns true; otherwise it
                // keeps its previous value.
                var stopped = _deviceBrick?.StopAsynchronousDeviceService(MonitoringParametersServiceId);
                if (stopped == true) _serviceState = ServiceState.Stopped;
            }
        }
    }
}
