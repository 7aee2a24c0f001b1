/*
 * Passes the parameter-visibility mode flag from the extra-data parameter manager on to the
 * brick's visibility state, and enables the visibility function only while modification is
 * allowed.
 */
using System;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace Ats48PlusParameterManager.FunctionHandlers
{
    public class ParameterVisibilityFunctionHandler : DeviceFunctionsHandler
    {
        private IAttribute _prmVisibilityModeAttribute;
        /// <summary>
        /// The constructor's cast leaves this null when the brick is not an
        /// AtlasParameterManagerBrick; mode changes are then ignored through the null-conditional
        /// call.
        /// </summary>
        private AtlasParameterManagerBrick _parametersManagerBrick;
        public ParameterVisibilityFunctionHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
            _parametersManagerBrick = pmBrick as AtlasParameterManagerBrick;
        }

        public override void InitializeHandler()
        {
            // The base subscriptions are made first. The mode attribute is then looked up and
            // subscribed but not read, so the brick only hears about later changes.
            base.InitializeHandler();
            var extraDataPM = GetExtraDataParameterManagerPort();
            var parameterVisibilityStateAttb = @"MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#ParameterVisibilityState|ATB#ParameterVisibilityModeOn";
            _prmVisibilityModeAttribute = extraDataPM.GetAttribute(parameterVisibilityStateAttb);
            if (_prmVisibilityModeAttribute != null)
            {
                _prmVisibilityModeAttribute.ValueChanged += ParameterVisibilityModeChanged;
            }
        }

        /// <summary>
        /// Unsubscribes and drops its own references before the base removes the shared
        /// subscriptions.
        /// </summary>
        public override void ReleaseHandler()
        {
            if (_prmVisibilityModeAttribute != null)
            {
                _prmVisibilityModeAttribute.ValueChanged -= ParameterVisibilityModeChanged;
            }
            _parametersManagerBrick = null;
            _prmVisibilityModeAttribute = null;
            base.ReleaseHandler();
        }

        /// <summary>
        /// The synchronization state has no effect on the visibility function.
        /// </summary>
        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            try
            {
                string paramVisibiltyFunc = "ParameterVisibilityState";
                if (isAllowModification)
                {
                    EnableFunctions(new[] { paramVisibiltyFunc });
                }
                else
                {
                    DisableFunctions(new[] { paramVisibiltyFunc });
                }
            }
            catch (Exception)
            {
                //No need to handle
            }
        }
        private void ParameterVisibilityModeChanged(object sender, IAttribute attribute)
        {
            // Every change is passed on as a boolean, true and false alike.
            bool attbVal = attribute.AsBoolean();
            _parametersManagerBrick?.UpdateParameterVisibilityState(attbVal);
        }
    }
}
