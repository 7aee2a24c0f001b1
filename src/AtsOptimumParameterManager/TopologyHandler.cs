/*
 * Reacts to the system device applying a topology by reconciling identification parameters with
 * the drive and refreshing application-state flags. Initialize must run before any event can
 * arrive, and ReleaseHandler detaches the same handler. On an initialised topology, consistency
 * updates are suspended while identification parameters are rewritten, then enabled again.
 * IsModifyTopologyInProgress is true for that span.
 */
using System;
using AtsOptimumParameterManager.OperationHandlers;
using ArchitectureLayer.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace AtsOptimumParameterManager
{
    public class TopologyHandler
    {
        private readonly GpHandler _gpHandlerObj;
        private SystemDeviceBrick _systemDevice;
        public bool IsModifyTopologyInProgress { get; private set; }

        public TopologyHandler(GpHandler gpHandler)
        {
            _gpHandlerObj =
                gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
        }

        public void Initialize()
        {
            // A device that is not a SystemDeviceBrick leaves the field null, so no event is
            // hooked.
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
        private void TopologyApplied()
        {
            if (_systemDevice != null && _gpHandlerObj != null)
            {
                if (_systemDevice.IsTopologyInitialized)
                {
                    IsModifyTopologyInProgress = true;
                    // The reference-only identification update runs before consistency is
                    // disabled.
                    if (IsReferenceChanged())
                    {
                        _gpHandlerObj.IdentificationParamHandler.UpdateIdentificationParameters(onlyReferenceChanged: true);
                    }
                    // Consistency is disabled when it was on or when a switch between standard and
                    // expert mode is under way. EnableConsistency is then called below whenever
                    // the flag reads off.
                    if (_systemDevice.ModeChangingBetweenStandardAndExpert ||
                        _gpHandlerObj.GpConsistencyHandler.IsGpConsistencyEnable)
                    {
                        _gpHandlerObj.GpConsistencyHandler.DisableConsistency();
                    }
                    if (_gpHandlerObj.GetCurrentConfiguration() != null)
                    {
                        //Identification parameter update to Gp by reading GP identififcation parameters
                        _gpHandlerObj.IdentificationParamHandler.UpdateIdentificationParameters(onlyReferenceChanged: false);
                    }
                    if (!_gpHandlerObj.GpConsistencyHandler.IsGpConsistencyEnable)
                    {
                        _gpHandlerObj.GpConsistencyHandler.EnableConsistency();
                    }
                    IsModifyTopologyInProgress = false;
                }
                else
                {
                    // Before topology initialisation the flag is set directly, without calling
                    // EnableConsistency.
                    _gpHandlerObj.GpConsistencyHandler.IsGpConsistencyEnable = true;
                }
                if (_systemDevice.Kernel?.ServicesManager != null
                    && _systemDevice.Kernel.ServicesManager.SynchronousServiceRegistered("SetCurrentControlParameters"))
                {
                    _systemDevice.Kernel.ServicesManager.ExecuteInternalService("SetCurrentControlParameters");
                }
                // The first topology application after opening a saved project consumes
                // OpeningTheSavedProject instead of marking the process parameters as modified;
                // later applications do mark them.
                if (!_gpHandlerObj.OpeningTheSavedProject)
                {
                    IAttribute processParameterModified = _systemDevice.ExtraDataParametersManager.GetAttribute(
                        "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ProcessParameterModified");
                    processParameterModified?
                        .ChangeFrom(this, "true", true);
                }
                else
                {
                    _gpHandlerObj.OpeningTheSavedProject = false;
                }

                IAttribute topologyCreated = _gpHandlerObj.GetExtraDataParameterManagerPort()?.GetAttribute(
                    "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#TopologyCreated");
                // TopologyCreated is set on every application, whether or not the topology is
                // initialised.
                topologyCreated?.ChangeFrom(this, true);
            }
        }
        /// <summary>
        /// True when NCD differs from Drive_NCD or SCAL differs from Drive_SCAL. Both comparisons
        /// always run.
        /// </summary>
        private bool IsReferenceChanged()
        {
            bool result = false;
            if (_gpHandlerObj.ParamValueHandler.GetCurrentValue("NCD") !=
                _gpHandlerObj.IdentificationParamHandler.GetValue("Drive_NCD"))
            {
                result = true;
            }
            if (_gpHandlerObj.ParamValueHandler.GetCurrentValue("SCAL") !=
                _gpHandlerObj.IdentificationParamHandler.GetValue("Drive_SCAL"))
            {
                result = true;
            }
            return result;
        }
    }
}
