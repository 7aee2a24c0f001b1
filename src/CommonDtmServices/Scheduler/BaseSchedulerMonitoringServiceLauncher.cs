/*
 * Starts, resumes and stops a named asynchronous monitoring service according to the application's
 * active node attribute. DoExecute subscribes to changes of that attribute and checks it once
 * immediately. When the value equals SchedulerNode, the service is started or resumed; otherwise a
 * running service is stopped. A private state field records what the launcher last did, and
 * EndExecute unsubscribes and stops the service. Subclasses supply only the monitored service's
 * id.
 */
using System;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;
using ArchitectureLayer.Services;
using CommonDtmShared.Utilities;
using ParametersManager.Architecture;
using CommonDtmShared.Common;

namespace CommonDtmServices.Scheduler
{
    public abstract class BaseSchedulerMonitoringServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {
        #region Private Fields

        /// <summary>
        /// Holds the active node name. It is null when the root device or its extra-data parameters
        /// are missing, and in that case DoExecute subscribes to nothing.
        /// </summary>
        private IAttribute _activeNode;

        private IDeviceBrick _systemDeviceBrick;

        private IDeviceBrick _deviceBrick;

        private readonly IParametersManagerPort _extraDataParametersManagerBrick;

        /// <summary>
        /// State this launcher last set. Only the helper methods below change it, each after the
        /// owner confirms the service exists.
        /// </summary>
        private ServiceState _serviceState;

        /// <summary>
        /// Set when the scheduler node is selected again while the service is executing.
        /// PauseMonitoringService consumes it by resuming right after pausing.
        /// </summary>
        private bool isRestartRequested;

        #endregion

        #region Constant

        private const string ActiveNodePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveNode";
        public const string SchedulerNode = "FunctionsDataSources.TVFunctions.SchedulerBase";

        #endregion

        public BaseSchedulerMonitoringServiceLauncher(string serviceId, IDeviceBrick serviceOwner) : base(serviceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;

            _systemDeviceBrick = _deviceBrick?.GetRootDevice();
            if (_systemDeviceBrick != null)
            {
                _extraDataParametersManagerBrick = _systemDeviceBrick?.ExtraDataParametersManager;
                _activeNode = _extraDataParametersManagerBrick?.GetElement(ActiveNodePath) as IAttribute;
            }
        }

        /// <summary>
        /// Id of the asynchronous service on the owning device that this launcher controls.
        /// </summary>
        protected abstract string MonitoringServiceId
        {
            get;
        }

        #region Public methods
        /// <summary>
        /// Required by IAsynchronousServiceLauncher. A finished service is not tracked here, so
        /// _serviceState is not updated.
        /// </summary>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner owner, object[] result)
        {
            // ignored
        }
        #endregion

        #region Protected Methods

        protected override object[] DoExecute(params object[] arguments)
        {
            try
            {
                if (_activeNode != null)
                {
                    // The handler ignores its arguments and reads _activeNode directly, so it can
                    // also be called with nulls for the initial check.
                    _activeNode.ValueChanged += new IAttributeValueChangedHandler(ActiveNode_ValueChanged);
                    ActiveNode_ValueChanged(null, null); // pour vérifier l'état au lancement du device
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return new object[] { true };
        }


        public override void EndExecute()
        {
            try
            {
                if (_activeNode != null)
                {
                    // Removing a new delegate instance works because delegates compare equal by
                    // target and method, so this detaches the handler added in DoExecute.
                    _activeNode.ValueChanged -= new IAttributeValueChangedHandler(ActiveNode_ValueChanged);
                }
                StopMonitoringService();
            }
            catch (Exception)
            {
                // ignored
            }

            base.EndExecute();
        }

        #endregion

        #region Private Methods

        private void ActiveNode_ValueChanged(object sender, IAttribute attribute)
        {
            // Exact, case-sensitive comparison with SchedulerNode.
            if (string.Equals(_activeNode.AsString(), SchedulerNode))
            {
                ManageMonitoringService();
            }
            else
            {
                // Only a service this launcher marked as executing is stopped; a paused one stays
                // paused.
                if (_serviceState == ServiceState.Executing)
                {
                    StopMonitoringService();
                }
            }
        }

        /// <summary>
        /// Worked cases: Stopped leads to a start, Paused to a continue, and Executing only records
        /// a restart request instead of starting a second instance.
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
            else if (_serviceState == ServiceState.Executing)
            {
                isRestartRequested = true;
            }
        }

        private void PauseMonitoringService()
        {
            if (_deviceBrick != null && _deviceBrick.AsynchronousServiceExists(MonitoringServiceId))
            {
                _deviceBrick.Kernel.ServicesManager.Pause(MonitoringServiceId);
                _serviceState = ServiceState.Paused;

                if (isRestartRequested)
                {
                    ContinueMonitoringService();
                    isRestartRequested = false;
                }
            }
        }

        private void StartMonitoringService()
        {
            // The state becomes Executing only if the owner accepts the launch. This launcher is
            // passed as the IAsynchronousServiceLauncher for the run.
            if (_deviceBrick != null && _deviceBrick.AsynchronousServiceExists(MonitoringServiceId)
                && _deviceBrick.ExecuteAsynchronousDeviceService(MonitoringServiceId, this))
            {
                _serviceState = ServiceState.Executing;
            }
        }

        private void ContinueMonitoringService()
        {
            if (_deviceBrick != null && _deviceBrick.AsynchronousServiceExists(MonitoringServiceId))
            {
                _deviceBrick.Kernel.ServicesManager.Continue(MonitoringServiceId);
                _serviceState = ServiceState.Executing;
            }
        }

        private void StopMonitoringService()
        {
            // If the owner, its kernel or the service is missing, the state is left unchanged.
            if (_deviceBrick != null && _deviceBrick.Kernel != null && _deviceBrick.AsynchronousServiceExists(MonitoringServiceId))
            {
                _deviceBrick.StopAsynchronousDeviceService(MonitoringServiceId); // Dialin-PortableComponent calls kernel in it, that's why we need to check if kernel is null before
                _serviceState = ServiceState.Stopped;
            }
        }

        #endregion
    }
}
