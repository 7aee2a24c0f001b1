/*
 * Reacts to the system device's TopologyApplied event, which Initialize subscribes to and
 * ReleaseHandler detaches. When the topology is initialized, the handler compares the device's
 * NCD, SCAL and O1CT values with the stored identification values and refreshes identification
 * parameters on a reference change. It disables GP consistency on a mode switch or an option-board
 * change, refreshes identification again, and re-enables consistency. When the topology is not
 * initialized, it only sets the consistency flag. In both cases it runs the
 * "SetCurrentControlParameters" service when registered and sets the TopologyCreated state to
 * true.
 */
using ArchitectureLayer.Services;
using Ats48PlusParameterManager.OperationHandlers;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using System;

namespace Ats48PlusParameterManager
{
    /// <summary>
    /// TopologyHandler handles the  topology management and applies the various topologies.
    /// </summary>
    public class TopologyHandler
    {
        private SystemDeviceBrick _systemDevice;
        private readonly GpHandler _gpHandlerObj;
        private const string SetCurrentControlParameters = "SetCurrentControlParameters";

        public bool IsModifyTopologyInProgress { get; private set; }

        public TopologyHandler(GpHandler gpHandler)
        {
            _gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
        }

        public void Initialize()
        {
            // A system device that is not a SystemDeviceBrick leaves _systemDevice null, so the
            // event is never subscribed and TopologyApplied never runs.
            _systemDevice = _gpHandlerObj.GetSystemDevice() as SystemDeviceBrick;
            if (_systemDevice != null)
            {
                _systemDevice.TopologyApplied += TopologyApplied;
            }
        }

        public void ReleaseHandler()
        {
            if (_systemDevice != null)
            {
                _systemDevice.TopologyApplied -= TopologyApplied;
            }
        }

        /// <summary>
        /// Called when the topology is management activity ends.
        /// </summary>
        private void TopologyApplied()
        {
            if (_systemDevice != null && _systemDevice.IsTopologyInitialized)
            {
                // Reads true only while the initialized-topology branch below is running.
                IsModifyTopologyInProgress = true;
                
                if(IsReferenceChanged())
                {
                    _gpHandlerObj.IdentificationParamHandler.UpdateIdentificationParameters(true);
                }                
                bool optionBoardModified = IsOptionBoardModified();
                // Consistency is disabled on a standard/expert mode switch, or when consistency is
                // on and O1CT differs from its stored value.
                if (_systemDevice.ModeChangingBetweenStandardAndExpert ||
                    (_gpHandlerObj.GpConsistencyHandler.IsGpConsistencyEnable && optionBoardModified))
                {
                    _gpHandlerObj.GpConsistencyHandler.DisableConsistency();
                }

                if(_gpHandlerObj.GetCurrentConfiguration() != null)
                {
                    _gpHandlerObj.IdentificationParamHandler.UpdateIdentificationParameters(false);
                }

                // Whenever consistency is off at this point, including when it was disabled just
                // above, it is turned back on.
                if (!_gpHandlerObj.GpConsistencyHandler.IsGpConsistencyEnable)
                {
                    _gpHandlerObj.GpConsistencyHandler.EnableConsistency();
                }
                IsModifyTopologyInProgress = false;
            }
            else
            {
                // For an uninitialized topology, the flag is set directly without calling
                // EnableConsistency.
                _gpHandlerObj.GpConsistencyHandler.IsGpConsistencyEnable = true;
            }

            // Runs in both branches, and only if the service is registered.
            if (_systemDevice?.Kernel?.ServicesManager?.SynchronousServiceRegistered(SetCurrentControlParameters) == true)
            {
                _systemDevice?.Kernel?.ServicesManager?.ExecuteInternalService(SetCurrentControlParameters);
            }

            var topologyCreated = _gpHandlerObj?.GetExtraDataParameterManagerPort()
                                               ?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#TopologyCreated");
            // TopologyCreated is set to true after every topology event that reaches this point.
            topologyCreated?.ChangeFrom(this, true);
        }      

        private bool IsReferenceChanged()
        {
            bool isReferenceChanged = false;

            // Both NCD and SCAL are always read. A difference in either one marks the reference as
            // changed.
            var ncd = _gpHandlerObj.ParamValueHandler.GetCurrentValue("NCD");
            if (ncd != (long)(ulong)_gpHandlerObj.IdentificationParamHandler.GetValue("Drive_NCD"))
            {
                isReferenceChanged = true;
            }

            var scal = _gpHandlerObj.ParamValueHandler.GetCurrentValue("SCAL");
            if (scal != (long)(ulong)_gpHandlerObj.IdentificationParamHandler.GetValue("Drive_SCAL"))
            {
                isReferenceChanged = true;
            }

            return isReferenceChanged;
        }

        private bool IsOptionBoardModified()
        {
            var optionBoard = _gpHandlerObj.ParamValueHandler.GetCurrentValue("O1CT");
            // The option board counts as modified when the current O1CT differs from the stored
            // "Drive_O1CT" value.
            if (optionBoard != (long)(ulong)_gpHandlerObj.IdentificationParamHandler.GetValue("Drive_O1CT"))
            {
                return true;
            }
            return false;
        }
    }
}
