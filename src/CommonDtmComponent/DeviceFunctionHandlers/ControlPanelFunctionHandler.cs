/*
 * Sets the hidden status of the command panel and the edit-topology dialog to false once the
 * topology-created state becomes true. The two target attributes are looked up at construction.
 * The topology state is fetched from the extra data model in InitializeHandler, which applies its
 * current value once and then follows changes. A false value changes nothing, so nothing here sets
 * them hidden again.
 */
using CommonDtmInterfaces;
using ParametersManager.Valorizations.Attributes;
using System;

namespace CommonDtmComponent.DeviceFunctionHandlers
{
    public class ControlPanelFunctionHandler : BaseDeviceFunctionsHandler
    {
        private IAttribute _topologyCreatedAttribute;
        private readonly IAttribute _commandPanelAttribute;
        private readonly IAttribute _modifyTopologyAttribute;
        /// <summary>
        /// Own copy of the manager, since the base class keeps its reference private.
        /// ReleaseHandler does not clear this one.
        /// </summary>
        private readonly IBaseFunctionHandlerManager _baseFunctionHandlerManager;
        private const string CommandPanelDisplayStatus = "MDL#SystemFunctions|CFG#SystemDeviceFunctions|CFG#CommandPanelDisplay|PRM#Status|ATB#hidden";
        private const string EditTopologyDialogStatus = "MDL#SystemFunctions|CFG#EditTopologyDialog|PRM#Status|ATB#hidden";
        private const string IsTopologyCreated = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#TopologyCreated";

        public ControlPanelFunctionHandler(IBaseFunctionHandlerManager baseFunctionHandlerManager) : base(baseFunctionHandlerManager)
        {
            _baseFunctionHandlerManager = baseFunctionHandlerManager;
            // Resolved outside any try block, so an exception reaches the constructing manager. A
            // null functions manager brick leaves the attribute null, and later updates skip it.
            _commandPanelAttribute = _baseFunctionHandlerManager.GetFunctionsManagerBrick()?.parametersManager.GetAttribute(CommandPanelDisplayStatus);
            _modifyTopologyAttribute = _baseFunctionHandlerManager.GetFunctionsManagerBrick()?.parametersManager.GetAttribute(EditTopologyDialogStatus);
        }

        public override void InitializeHandler()
        {
            try
            {
                base.InitializeHandler();
                _topologyCreatedAttribute = _baseFunctionHandlerManager.GetExtraDataPmBrick()?.parameterManagerPort.GetAttribute(IsTopologyCreated);
                if (_topologyCreatedAttribute != null)
                {
                    // Applied once directly, so a topology created before subscription still takes
                    // effect.
                    TopologyCreatedAttribute_ValueChanged(this, _topologyCreatedAttribute);
                    _topologyCreatedAttribute.ValueChanged += TopologyCreatedAttribute_ValueChanged;
                }
            }
            catch (Exception)
            {
            }
        }

        public override void ReleaseHandler()
        {
            try
            {
                base.ReleaseHandler();
                if (_topologyCreatedAttribute != null)
                {
                    _topologyCreatedAttribute.ValueChanged -= TopologyCreatedAttribute_ValueChanged;
                }
            }
            catch (Exception)
            {
            }
        }

        private void TopologyCreatedAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            if (attribute.AsBoolean())
            {
                _commandPanelAttribute?.ChangeFrom(this, false);
                _modifyTopologyAttribute?.ChangeFrom(this, false);
            }
        }
    }
}
