using CommonDtmInterfaces;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmComponent.DeviceFunctionHandlers
{
    /// <summary>
    /// Parameter visibility functions handler.
    /// </summary>
    public class ParameterVisibilityFunctionHandler : BaseDeviceFunctionsHandler
    {
        /// <summary>Reference to the base function handler manager.</summary>
        private readonly IBaseFunctionHandlerManager _baseFunctionHandlerManager;

        /// <summary>Reference to the Parameter Visibility state attribute.</summary>
        private IAttribute _prmVisibilityModeAttribute;

        #region Constructors

        /// <summary>
        ///     Create an instance of the Parameter Visibility functions handler.
        /// </summary>
        /// <param name="baseFunctionHandlerManager">Function handler manager.</param>
        public ParameterVisibilityFunctionHandler(IBaseFunctionHandlerManager baseFunctionHandlerManager)
            : base(baseFunctionHandlerManager)
        {
            // Kept so the parameter manager brick can be fetched when the visibility mode changes
            // later.
            _baseFunctionHandlerManager = baseFunctionHandlerManager;
        }

        #endregion

        /// <summary>
        ///     Initialize the handler of the Parameter Visibility functions.
        /// </summary>
        public override void InitializeHandler()
        {
            try
            {
                base.InitializeHandler();
                SetFunctionList(new System.Collections.Generic.List<string> { "ParameterVisibilityState" });
                // Runs after the function list is set; if the attribute lookup throws, the
                // exception is caught below and the handler stays subscribed to nothing.
                InitializeObjects();
            }
#pragma warning disable 168
            catch (System.Exception ex)
#pragma warning restore 168
            {
                System.Diagnostics.Debug.WriteLine("ParameterVisibilityFunctionHandler.InitializeHandler exception : " + ex.Message);
            }
        }

        /// <summary>
        ///     Release the handler through Detaching events that were not detached yet in the handler and finalize the release
        ///     with the base handler.
        /// </summary>
        public override void ReleaseHandler()
        {
            try
            {
                if (_prmVisibilityModeAttribute != null)
                {
                    // Unsubscribing before the base release keeps the attribute from calling back
                    // into a released handler.
                    _prmVisibilityModeAttribute.ValueChanged -= ParameterVisibilityModeChanged;
                }
                _prmVisibilityModeAttribute = null;
                base.ReleaseHandler();
            }
#pragma warning disable 168
            catch (System.Exception ex)
#pragma warning restore 168
            {
                System.Diagnostics.Debug.WriteLine("ParameterVisibilityFunctionHandler.ReleaseHandler exception : " + ex.Message);
            }
        }

        /// <summary>Update the display of the functions as function of the AllowModification mode.</summary>
        /// <param name="isAllowModification"> true if the allow modification mode is set </param>
        public override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            try
            {
                base.UpdateFunctionsOnAllowModification(isAllowModification);
                if (isAllowModification)
                {
                    // Unlike the other handlers, synchronization has no effect here; only the edit
                    // permission matters.
                    EnableFunctions();
                }
                else
                {
                    DisableFunctions();
                }
            }
#pragma warning disable 168
            catch (System.Exception ex)
#pragma warning restore 168
            {
                System.Diagnostics.Debug.WriteLine("ParameterVisibilityFunctionHandler.UpdateFunctionsOnAllowModification exception : " + ex.Message);
            }
        }

        #region Private methods

        /// <summary>
        ///     Get the IDtmParameterManagerBrick from the function handler manager.
        /// </summary>
        /// <returns>The DTM parameter manager brick, or null if not available.</returns>
        private IDtmParameterManagerBrick GetCurrentDtmParameterManagerBrick()
        {
            return _baseFunctionHandlerManager?.GetParametersManagerBrick() as IDtmParameterManagerBrick;
        }
        /// <summary>
        ///     This is the callback of ParameterVisibilityModeChanged
        /// </summary>
        /// <param name="sender">not used</param>
        /// <param name="attribute">the value is taken from this attribute</param>
        private void ParameterVisibilityModeChanged(object sender, IAttribute attribute)
        {
            IDtmParameterManagerBrick dtmParameterManagerImpl = GetCurrentDtmParameterManagerBrick();
            if (dtmParameterManagerImpl != null)
            {
                // Only bricks that implement the V2 interface can report pending changes; older
                // bricks are always updated at once.
                if ((dtmParameterManagerImpl as IDtmParameterManagerBrickV2)?.HasPendingVisibilityChanges ?? false)
                {
                    // Visibility changes are still pending: the state is not updated now.
                    return;
                }
                // Update visibility state
                bool parameterVisibilityPossible = attribute.AsBoolean();
                // This call is skipped entirely while changes are pending, so that value change is
                // lost; it is not queued for later.
                dtmParameterManagerImpl.UpdateParameterVisibilityState(parameterVisibilityPossible);
            }
        }

        /// <summary>Initialize the protocol configuration attributes.</summary>
        private void InitializeObjects()
        {
            _prmVisibilityModeAttribute = GetAttributeFromExtraDataPm("MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#ParameterVisibilityState|ATB#ParameterVisibilityModeOn");
            if (_prmVisibilityModeAttribute != null)
            {
                _prmVisibilityModeAttribute.ValueChanged += ParameterVisibilityModeChanged;
            }
        }
        #endregion
    }
}
