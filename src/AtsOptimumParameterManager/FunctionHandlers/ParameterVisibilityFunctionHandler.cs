/*
 * Shows, hides, enables and disables the SetParameterVisibilityMode and ParameterVisibilityState
 * functions, and passes the parameter-visibility mode on to the Atlas parameter-manager brick.
 * InitializeHandler subscribes to three extra-data attributes: the visibility mode, the active tab
 * and the last removed tab. Activating the services tab shows the mode function, and removing that
 * tab switches the mode off and hides the function. Each mode change is forwarded through
 * UpdateParameterVisibilityState, and ReleaseHandler removes the three subscriptions.
 */
using System;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace AtsOptimumParameterManager.FunctionHandlers
{
    /// <summary>
    /// 
    /// </summary>
    public class ParameterVisibilityFunctionHandler : DeviceFunctionsHandler
    {
        #region private fields

        private IAttribute _prmVisibilityModeAttribute;
        /// <summary>
        /// Null when the brick passed to the constructor is not an AtlasParameterManagerBrick; mode
        /// changes are then not forwarded.
        /// </summary>
        private AtlasParameterManagerBrick _parametersManagerBrick;
        private IAttribute _activeTab;
        private IAttribute _lastRemovedAttb;
        private const string setParameterVisibilityMode = "SetParameterVisibilityMode";
        private const string servicesTabPage = "ServicesTabPage";
      
        #endregion private fields

        #region constructor

        /// <summary>
        /// 
        /// </summary>
        /// <param name="pmBrick"></param>
        public ParameterVisibilityFunctionHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
            _parametersManagerBrick = pmBrick as AtlasParameterManagerBrick;
        }


        #endregion constructor

        #region Overridden methods

        /// <summary>
        /// Initializes the parameter visibility menu functions.
        /// </summary>
        public override void InitializeHandler()
        {
            try
            {
                base.InitializeHandler();
                // Each attribute is looked up and subscribed separately, so a missing one leaves
                // the other two working.
                _prmVisibilityModeAttribute = GetExtraDataParameterManagerPort()?.GetAttribute("MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#ParameterVisibilityState|ATB#ParameterVisibilityModeOn");

                if (_prmVisibilityModeAttribute != null)
                {
                    _prmVisibilityModeAttribute.ValueChanged += ParameterVisibilityModeChanged;
                }

                _activeTab = GetExtraDataParameterManagerPort()?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveTab");
                if (_activeTab != null)
                {
                    _activeTab.ValueChanged += ActiveTabValueChanged;
                }

                _lastRemovedAttb =  GetExtraDataParameterManagerPort()?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#LastRemovedTab");

                if (_lastRemovedAttb != null)
                {
                    _lastRemovedAttb.ValueChanged += LastRemoveTabChanged;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Releases the functions of ParameterVisibility handler.
        /// </summary>
        public override void ReleaseHandler()
        {
            try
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

                // Only these two references are cleared; _activeTab and _lastRemovedAttb stay set
                // after their handlers are detached.
                _parametersManagerBrick = null;
                _prmVisibilityModeAttribute = null;
                base.ReleaseHandler();            
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Function to update functions on  allow modification value change.
        /// </summary>
        /// <param name="isAllowModification"></param>
        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            try
            {
                // The allow-modification state switches only ParameterVisibilityState;
                // SetParameterVisibilityMode is shown and hidden by the tab handlers.
                string parameterVisibilityState = "ParameterVisibilityState";
                if (isAllowModification)
                {
                    EnableFunctions(parameterVisibilityState);
                }
                else
                {
                    DisableFunctions(parameterVisibilityState);
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion Overridden methods

        #region private methods

        private void ParameterVisibilityModeChanged(object sender, IAttribute attribute)
        {
            // There is no try block here, so an exception from AsBoolean or from the brick
            // propagates to the code that raised ValueChanged.
            var isParameterVisibilityMode = attribute.AsBoolean();
            _parametersManagerBrick?.UpdateParameterVisibilityState(isParameterVisibilityMode);
        }

        private void ActiveTabValueChanged(object sender, IAttribute attribute)
        {
            try
            {
                // Only the services tab shows the function; switching to any other tab leaves its
                // visibility unchanged. A null attribute makes the comparison null, which is not
                // true, so nothing happens.
                if (attribute?.AsString().Equals(servicesTabPage) == true)
                    {
                        ShowFunctions(setParameterVisibilityMode);
                    }
              
            }
            catch (Exception)
            {
            }
        }

        private void LastRemoveTabChanged(object sender, IAttribute attribute)
        {
            try
            {
                if (attribute?.AsString().Equals(servicesTabPage) == true)
                {
                    if (_prmVisibilityModeAttribute != null)
                    {
                        // The mode is switched off before the function is hidden, so the mode is
                        // already off by the time the function disappears.
                        _prmVisibilityModeAttribute.ChangeFrom(this, false, true);
                    }
                    HideFunctions(setParameterVisibilityMode);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion private methods
    }
}
