/*
 * Enables or disables the RefreshConfiguration function from four inputs: the allow-modification
 * flag, the online flag, the DtmSynchronized value and the function's own enabled attribute in the
 * system functions model. Both overrides pass their flag straight through, so whichever of
 * modification or synchronization changed last decides the state. The DtmSynchronized handler can
 * enable or disable. The enabled-attribute handler can only disable.
 */
using System;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace AtsBasicParameterManager.FunctionHandlers
{
    public class RefreshConfigurationFunctionHandler : DeviceFunctionsHandler
    {
        /// <summary>
        /// Read from the extra-data parameter manager, and also consulted by
        /// RefreshConfigurationAttributeChange.
        /// </summary>
        private IAttribute _dtmSyncAttribute;
        /// <summary>
        /// Read from the functions manager brick's parameters manager, not from the extra-data
        /// port.
        /// </summary>
        private IAttribute _refreshConfigurationAttribute;
        private string RefreshConfiguration = "RefreshConfiguration";
        private string syncValue = "SYNC";

        public RefreshConfigurationFunctionHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
            
        }

        public override void InitializeHandler()
        {
            try
            {
                base.InitializeHandler();
                RegisterForDtmSyncAttribute();
                RegisterForRefreshConfigurationAttribute();
            }
            catch (Exception ex)
            {
            }
        }
        public override void ReleaseHandler()
        {
            try
            {
                // Here the base release runs before the subscriptions are removed, the reverse of
                // the order in ImportExportFunctionHandler.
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
            catch (Exception ex)
            {
            }
        }
        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            try
            {
                // The allow-modification flag alone decides: true enables and false disables,
                // whatever the synchronization state.
                UpdateRefreshConfigurationFunction(isAllowModification);
            }
            catch(Exception ex) 
            {
            }
        }

        protected override void UpdateFunctionsOnSynchronization(bool isOnline)
        {
            try
            {
                // The online flag becomes the enable flag. Going online enables
                // RefreshConfiguration and going offline disables it, whatever the
                // allow-modification state.
                UpdateRefreshConfigurationFunction(isOnline);
            }
            catch(Exception ex) 
            {
            }
        }
        
        private void RegisterForRefreshConfigurationAttribute()
        {
            _refreshConfigurationAttribute = GetFunctionsManagerBrick()?.parametersManager.GetAttribute("MDL#SystemFunctions|CFG#SystemDeviceFunctions|CFG#RefreshConfiguration|PRM#Status|ATB#enabled");
            if (_refreshConfigurationAttribute != null)
            {
                _refreshConfigurationAttribute.ValueChanged += RefreshConfigurationAttributeChange;
            }
        }
        /// <summary>
        /// Acts only when the enabled attribute becomes true. It then disables the function again
        /// if DtmSynchronized reads "SYNC" or "NOCON". A false value, or any other sync value,
        /// changes nothing.
        /// </summary>
        private void RefreshConfigurationAttributeChange(object sender, IAttribute attribute)
        {
            if (_dtmSyncAttribute != null && attribute.AsBoolean())
            {
                if (_dtmSyncAttribute.AsString().Equals(syncValue) ||_dtmSyncAttribute.AsString().Equals("NOCON"))
                {
                    DisableFunctions(new[] { RefreshConfiguration });
                }
            }
        }
        private void RegisterForDtmSyncAttribute()
        {
            _dtmSyncAttribute = GetAttributeFromExtraDataPm("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DtmSynchronized|ATB#value");
            if (_dtmSyncAttribute != null)
            {
                _dtmSyncAttribute.ValueChanged += DtmSynAttributeValueChanged;
            }
        }
        /// <summary>
        /// With synchronization "YES", a value of "SYNC" disables the function and any other value
        /// enables it. Any other synchronization value disables it, and a null
        /// SynchronizationAttribute leaves it unchanged. For example, "YES" with "NOCON" enables
        /// it, unlike the NOCON check above.
        /// </summary>
        private void DtmSynAttributeValueChanged(object sender, IAttribute attribute)
        {
            if (SynchronizationAttribute != null)
            {
                if (SynchronizationAttribute.AsString().Equals("YES"))
                {
                    if (attribute.AsString().Equals(syncValue))
                    {
                        DisableFunctions(new[] { RefreshConfiguration });
                    }
                    else
                    {
                        EnableFunctions(new[] { RefreshConfiguration });
                    }
                }
                else
                {
                    DisableFunctions(new[] { RefreshConfiguration });
                }
            }
        }
        
        /// <summary>
        /// Shared by both overrides: true enables and false disables.
        /// </summary>
        private void UpdateRefreshConfigurationFunction(bool isEnable)
        {
            if (isEnable)
            {
                EnableFunctions(new[] { RefreshConfiguration });
            }
            else
            {
                DisableFunctions(new[] { RefreshConfiguration });
            }
        }
    }
}
