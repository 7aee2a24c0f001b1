using System;
using CommonDtmInterfaces;
using ParametersManager.Valorizations.Attributes;

namespace CommonDtmComponent.DeviceFunctionHandlers
{
    /// <summary>
    ///     Refresh configuration menu function handler
    /// </summary>
    /// <remarks>
    ///     This function handles the refresh of the DTM configuration when synchronized offline
    /// </remarks>
    public class RefreshConfigurationFunctionHandler : BaseDeviceFunctionsHandler
    {
        /// <summary>
        /// Holds the synchronization state string; "SYNC" and "NOCON" are the values that disable
        /// the function.
        /// </summary>
        private IAttribute _dtmSyncAttribute;

        /// <summary>Reference to the Function Handler Manager.</summary>
        private readonly IBaseFunctionHandlerManager _baseFunctionHandlerManager;

        private IAttribute _refreshConfigurationAttribute;
        private readonly string syncValue = "SYNC";

        /// <summary>
        ///     Refresh Configuration function handler constructor.
        /// </summary>
        /// <param name="baseFunctionHandlerManager">Function handler manager.</param>
        public RefreshConfigurationFunctionHandler(IBaseFunctionHandlerManager baseFunctionHandlerManager)
            : base(baseFunctionHandlerManager)
        {
            _baseFunctionHandlerManager = baseFunctionHandlerManager;
        }

        /// <summary>
        /// Initialize the handler of the refresh configuration function.
        /// </summary>
        public override void InitializeHandler()
        {
            try
            {
                base.InitializeHandler();
                SetFunctionList(new System.Collections.Generic.List<string> { "RefreshConfiguration" });
                // Both subscriptions are made after the function list is set, so their callbacks
                // act on this handler's functions.
                RegisterForDtmSyncAttribute();
                RegisterForRefreshConfigurationAttribute();
            }
#pragma warning disable 168
            catch (Exception ex)
#pragma warning restore 168
            {
                System.Diagnostics.Debug.WriteLine("RefreshConfigurationFunctionHandler.InitializeHandler exception: " + ex.Message);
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
                // The base release runs before the events are detached; a throw from it skips both
                // detaches.
                base.ReleaseHandler();
                if (_refreshConfigurationAttribute != null)
                {
                    _refreshConfigurationAttribute.ValueChanged -= RefreshConfigurationAttributeChange;
                }

                if (_dtmSyncAttribute != null)
                {
                    _dtmSyncAttribute.ValueChanged -= DtmSynAttributeValueChanged;
                }
            }
#pragma warning disable 168
            catch (Exception ex)
#pragma warning restore 168
            {
                System.Diagnostics.Debug.WriteLine("RefreshConfigurationFunctionHandler.ReleaseHandler exception: " + ex.Message);
            }
        }

        /// <summary>Update display of functions on Allow Modification property state.</summary>
        /// <param name="isAllowModification">true if device is allow modification; false if it is not.</param>
        public override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            // Both state updates go through one path, so the last event to arrive sets the state,
            // whichever flag it carries.
            UpdateRefreshConfigurationFunction(isAllowModification);
        }

        /// <summary>Update display of functions on Synchronization.</summary>
        /// <param name="isOnline">true if device is online with synchronization; false if it is not.</param>
        public override void UpdateFunctionsOnSynchronization(bool isOnline)
        {
            // Online with synchronization enables the function, which is the reverse of the import
            // and export handler.
            UpdateRefreshConfigurationFunction(isOnline);
        }

        /// <summary>If enabled, display RefreshConfiguration function; if not, hide it.</summary>
        /// <param name="isEnable">
        ///     <b>true</b> if device is in allow modification or online with synchronization ; <b>false</b> if
        ///     it is not.
        /// </param>
        private void UpdateRefreshConfigurationFunction(bool isEnable)
        {
            if (isEnable)
            {
                EnableFunctions();
            }
            else
            {
                DisableFunctions();
            }
        }

        /// <summary>Registering for DTM synchronization attribute.</summary>
        private void RegisterForDtmSyncAttribute()
        {
            _dtmSyncAttribute = GetAttributeFromExtraDataPm(
                "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DtmSynchronized|ATB#value");
            if (_dtmSyncAttribute != null)
            {
                _dtmSyncAttribute.ValueChanged += DtmSynAttributeValueChanged;
            }
        }

        /// <summary>Update Refresh Configuration function depending on DTM synchronization attribute.</summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="attribute">DTM synchronization attribute.</param>
        private void DtmSynAttributeValueChanged(object sender, IAttribute attribute)
        {
            if (SynchronizationAttribute != null)
            {
                // The function is enabled only while synchronized and the DTM state is not "SYNC";
                // it is disabled when not synchronized.
                if (SynchronizationAttribute.AsString().Equals("YES"))
                {
                    // The attribute value must not be null; its AsString result is compared
                    // without a null check.
                    if (attribute.AsString().Equals(syncValue))
                    {
                        DisableFunctions();
                    }
                    else
                    {
                        EnableFunctions();
                    }
                }
                else
                {
                    DisableFunctions();
                }
            }
        }

        /// <summary>Registering for refresh configuration attribute.</summary>
        private void RegisterForRefreshConfigurationAttribute()
        {
            // The null-conditional operator covers only the brick; a null parametersManager on it
            // throws, and the catch in InitializeHandler absorbs it.
            _refreshConfigurationAttribute =
                _baseFunctionHandlerManager.GetFunctionsManagerBrick()
                    ?.parametersManager.GetAttribute("MDL#SystemFunctions|CFG#SystemDeviceFunctions|CFG#RefreshConfiguration|PRM#Status|ATB#enabled");
            if (_refreshConfigurationAttribute != null)
            {
                _refreshConfigurationAttribute.ValueChanged += RefreshConfigurationAttributeChange;
            }
        }

        /// <summary>Update Refresh Configuration function depending on refresh configuration attribute.</summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="attribute">The refresh configuration attribute.</param>
        private void RefreshConfigurationAttributeChange(object sender, IAttribute attribute)
        {
            // This handler only ever disables; a true status while the state is "SYNC" or "NOCON"
            // overrides the enable coming from elsewhere.
            if ((_dtmSyncAttribute != null) && attribute.AsBoolean())
            {
                if (_dtmSyncAttribute.AsString().Equals(syncValue) || _dtmSyncAttribute.AsString().Equals("NOCON"))
                {
                    DisableFunctions();
                }
            }
        }
    }
}
