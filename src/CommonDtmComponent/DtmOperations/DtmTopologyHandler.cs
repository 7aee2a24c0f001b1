/*
 * Lets a derived class react when the system device applies a new topology. InitializeHandler
 * subscribes once to the device's TopologyApplied event. Each event raises an in-progress flag,
 * runs the derived OnTopologyApplied, and then sets the Environment model's TopologyCreated
 * attribute to true before clearing the flag.
 */
using CommonDtmInterfaces;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations;

namespace CommonDtmComponent.DtmOperations
{
    /// <summary>
    /// Handles the topology applied event of the system device.
    /// </summary>
    public abstract class DtmTopologyHandler : IDtmTopologyHandler
    {
        #region --- attributes ---

        private IBaseHandlerManager _baseHandlerManager;
        protected SystemDeviceBrick _systemDevice;
        /// <summary>
        /// True only while TopologyApplied is running, so code called from OnTopologyApplied can
        /// tell a topology change is underway.
        /// </summary>
        private bool _isModifyTopologyInProgress;
        private bool _isInitialized;

        #endregion

        #region --- constructor ---

        protected DtmTopologyHandler(IBaseHandlerManager baseHandlerManager)
        {
            _baseHandlerManager = baseHandlerManager;
        }


        #endregion

        #region --- IHandler Implementation ---

        public virtual void InitializeHandler()
        {
            if (!_isInitialized)
            {
                // When the system device is not a SystemDeviceBrick no event is subscribed, yet
                // the handler still counts as initialized.
                _systemDevice = _baseHandlerManager.GetSystemDevice() as SystemDeviceBrick;
                if (_systemDevice != null)
                {
                    _systemDevice.TopologyApplied += new TopologyApplied(TopologyApplied);
                }

                _isInitialized = true;
            }
        }

        public virtual void ReleaseHandler()
        {
            if (_systemDevice != null)
            {
                // Removing a newly built delegate detaches the earlier one, because .NET delegates
                // compare equal when target and method match.
                _systemDevice.TopologyApplied -= new TopologyApplied(TopologyApplied);
            }

            _baseHandlerManager = null;
            _systemDevice = null;
        }

        #endregion

        #region --- IDtmTopologyHandler Implementation ---

        /// <summary>
        /// Accessor to the topology modification flag.
        /// </summary>
        public bool IsModifyTopologyInProgress
        {
            get { return _isModifyTopologyInProgress; }
        }

        /// <summary>
        /// Handler for the onTopology changed.
        /// </summary>
        public abstract void OnTopologyApplied();

        #endregion

        #region --- private methods ---

        /// <summary>
        /// Method to process the topologyApplied event.
        /// </summary>
        private void TopologyApplied()
        {
            _isModifyTopologyInProgress = true;

            this.OnTopologyApplied();

            // Set after the derived handler so the flag marks a topology whose processing has
            // finished.
            _baseHandlerManager?.GetExtraDataParameterManagerPort()?.
                GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#TopologyCreated")?.
                ChangeFrom(this, true);
            _isModifyTopologyInProgress = false;
        }
        #endregion
    }
}
