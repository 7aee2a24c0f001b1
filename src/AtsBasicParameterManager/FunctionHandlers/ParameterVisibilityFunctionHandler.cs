/*
 * Ties three extra-data state attributes to parameter visibility. The visibility-mode flag is
 * forwarded to the Atlas brick. Selecting the services tab shows SetParameterVisibilityMode, and
 * removing that tab hides it and switches the mode off. ParameterVisibilityState follows the
 * allow-modification flag. All three subscriptions are made in InitializeHandler and removed in
 * ReleaseHandler.
 */
using System;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace AtsBasicParameterManager.FunctionHandlers
{
    public class ParameterVisibilityFunctionHandler : DeviceFunctionsHandler
    {
        private IAttribute _prmVisibilityModeAttribute;
        /// <summary>
        /// Null when the supplied brick is not an AtlasParameterManagerBrick. In that case mode
        /// changes are not forwarded anywhere.
        /// </summary>
        private AtlasParameterManagerBrick _parametersManagerBrick;
        private IAttribute _activeTab;
        private IAttribute _lastRemovedAttb;
        private const string setParameterVisibilityMode = "SetParameterVisibilityMode";
        private const string servicesTabPage = "ServicesTabPage";
        
        public ParameterVisibilityFunctionHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
            _parametersManagerBrick = pmBrick as AtlasParameterManagerBrick;
        }
        
        public override void InitializeHandler()
        {
            base.InitializeHandler();
            var paramManagerPort = GetExtraDataParameterManagerPort();
            var atbPath = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#ParameterVisibilityState|ATB#ParameterVisibilityModeOn";
            _prmVisibilityModeAttribute = paramManagerPort?.GetAttribute(atbPath);
            if (_prmVisibilityModeAttribute != null)
            {
                _prmVisibilityModeAttribute.ValueChanged += ParameterVisibilityModeChanged;
            }
            _activeTab = GetExtraDataParameterManagerPort()?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveTab");
            if (_activeTab != null) 
            {
                _activeTab.ValueChanged += ActiveTabValueChanged;
            }

            _lastRemovedAttb = GetExtraDataParameterManagerPort()?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#LastRemovedTab");
            if (_lastRemovedAttb != null)
            {
                _lastRemovedAttb.ValueChanged += LastRemoveTabChanged;
            }
        }
        
        public override void ReleaseHandler()
        {
            if (_prmVisibilityModeAttribute != null)
            {
                _prmVisibilityModeAttribute.ValueChanged -= ParameterVisibilityModeChanged;
            }
            if (_activeTab != null) 
            {
                _activeTab.ValueChanged -= ActiveTabValueChanged;
            }

            if (_lastRemovedAttb != null)
            {
                _lastRemovedAttb.ValueChanged -= LastRemoveTabChanged;
            }
            // Only the brick and the mode attribute are dropped. _activeTab and _lastRemovedAttb
            // keep their references after unsubscribing.
            _parametersManagerBrick = null;
            _prmVisibilityModeAttribute = null;
            base.ReleaseHandler();
        }
        
        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            try
            {
                string function = "ParameterVisibilityState";
                if(isAllowModification)
                {
                    EnableFunctions(new[] { function });
                }
                else
                {
                    DisableFunctions(new[] { function });
                }
            }
            catch (Exception ex)
            {

            }
        }
		
        private void ParameterVisibilityModeChanged(object sender, IAttribute attribute)
        {
            bool isParameterVisibilityModeOn = attribute.AsBoolean();
            // The brick receives the attribute's new value directly. For example, a change to true
            // calls UpdateParameterVisibilityState(true).
            _parametersManagerBrick?.UpdateParameterVisibilityState(isParameterVisibilityModeOn);
        }
        private void ActiveTabValueChanged(object sender, IAttribute attribute)
        {
            try
            {
			
                // The match is exact and case-sensitive. Selecting any other tab leaves the
                // function's visibility unchanged, so it stays shown until the services tab is
                // removed.
                if (attribute?.AsString().Equals(servicesTabPage)==true)
                {
                    ShowFunctions(new[] { setParameterVisibilityMode });
                }
            }
            catch (Exception ex)
            {

            }
		
        }

        private void LastRemoveTabChanged(object sender, IAttribute attribute)
        {
            try
            {
                if (attribute?.AsString().Equals(servicesTabPage)==true)
                {
                    HideFunctions(new[] { setParameterVisibilityMode });
                    // The mode is also reset to false, so visibility mode does not stay on once
                    // the services tab is gone.
                    _prmVisibilityModeAttribute?.ChangeFrom(this, false, true);
                }
            }
            catch (Exception ex)
            {

            }
        }
    }
}
