/*
 * Makes the command panel display and the edit-topology dialog visible once a topology has been
 * created. It does this by watching the TopologyCreated environment attribute and clearing the
 * "hidden" status attribute of each function. Allow-modification and synchronization changes are
 * deliberately ignored through empty overrides.
 */
using System;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace AtsBasicParameterManager.FunctionHandlers
{
    public class ControlPanelFunctionHandler : DeviceFunctionsHandler
    {
        IAttribute _topologyCreatedAttribute;
        IAttribute _commandPanelAttribute;
        IAttribute _modifyTopologyAttribute;
        string CommandPanelDisplay= "CommandPanelDisplay";
        public ControlPanelFunctionHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
            // Both attributes are resolved in the constructor from the functions manager brick;
            // either one may be null, and later uses guard with "?.".
            _commandPanelAttribute = GetFunctionsManagerBrick()?.parametersManager.GetAttribute
            ("MDL#SystemFunctions" +
            "|CFG#SystemDeviceFunctions|CFG#CommandPanelDisplay|PRM#Status|ATB#hidden");

            _modifyTopologyAttribute = GetFunctionsManagerBrick()?.parametersManager.GetAttribute(
                 "MDL#SystemFunctions" +
                 "|CFG#EditTopologyDialog" +
                 "|PRM#Status|ATB#hidden");
        }

        public override void InitializeHandler()
        {
            try
            {
                base.InitializeHandler();
                _topologyCreatedAttribute = GetExtraDataPmBrick()?.parameterManagerPort.GetAttribute(
                    "MDL#Environment|CFG#States" +
                    "|CFG#ApplicativeStates|ATB#TopologyCreated");
                if (_topologyCreatedAttribute != null)
                {
                    _topologyCreatedAttribute.ValueChanged += TopologyCreatedAttribute_ValueChanged;
                    // Called once right after subscribing, so a topology that already exists at
                    // initialization is applied without waiting for a change.
                    TopologyCreatedAttribute_ValueChanged(this, _topologyCreatedAttribute);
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

        /// <summary>
        /// Left empty so that the base class's allow-modification events have no effect on these
        /// functions.
        /// </summary>
        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
        }

        protected override void UpdateFunctionsOnSynchronization(bool isOnline)
        {
        }

        /// <summary>
        /// Only a true value acts, setting both hidden attributes to false. A false value does not
        /// hide them again.
        /// </summary>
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
