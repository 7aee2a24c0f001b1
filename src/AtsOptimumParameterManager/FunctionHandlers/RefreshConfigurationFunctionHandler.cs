/*
 * Enables and disables the RefreshConfiguration function from the modification permission, the
 * synchronization state and the DTM synchronization value. It also disables the function again
 * when its own enabled attribute turns true while the DTM value is SYNC or NOCON. Both base Update
 * overrides pass their flag straight to UpdateRefreshConfigurationFunction, so whichever of them
 * runs last decides the state. The DTM handler and the enabled-attribute handler share
 * _dtmSyncAttribute, which InitializeHandler looks up first.
 */
using System;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace AtsOptimumParameterManager.FunctionHandlers
{
    /// <summary>
    /// function handler for Refresh Configuration function
    /// </summary>
    public class RefreshConfigurationFunctionHandler : DeviceFunctionsHandler
    {
        #region private fields
        /// <summary>
        /// Holds the DtmSynchronized value, which both change handlers read.
        /// </summary>
        private IAttribute _dtmSyncAttribute;
        /// <summary>
        /// Read from the functions-manager brick's own parameters manager, not from the extra-data
        /// one.
        /// </summary>
        private IAttribute _refreshConfigurationAttribute;
        private string RefreshConfiguration = "RefreshConfiguration";
        private string syncValue = "SYNC";
        #endregion private fields

        #region constructor
        /// <summary>
        /// 
        /// </summary>
        /// <param name="pmBrick"></param>
        public RefreshConfigurationFunctionHandler(ParametersManagerBrick pmBrick)
            : base(pmBrick)
        {

        }
        #endregion constructor

        #region Overridden methods
        /// <summary>
        /// intialize the Refresh function.
        /// </summary>
        public override void InitializeHandler()
        {
            try
            {
                base.InitializeHandler();
                // Subscribed before the enabled attribute, so _dtmSyncAttribute is already set
                // when RefreshConfigurationAttributeChange first runs.
                RegisterForDtmSyncAttribute();
                RegisterForRefreshConfigurationAttribute();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public override void ReleaseHandler()
        {
            try
            {
                // Here the base release runs before the two handlers are detached.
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
                UpdateRefreshConfigurationFunction(isAllowModification);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Function to update functions on synchronization attribute value change.
        /// </summary>
        /// <param name="isOnline"></param>
        protected override void UpdateFunctionsOnSynchronization(bool isOnline)
        {
            try
            {
                // A true flag enables the function, so an online state enables refresh here; the
                // DTM handler can still disable it again for SYNC.
                UpdateRefreshConfigurationFunction(isOnline);
            }
            catch (Exception)
            {
            }
        }


        #endregion Overridden methods

        #region private methods
        private void RegisterForRefreshConfigurationAttribute()
        {
            _refreshConfigurationAttribute =
                GetFunctionsManagerBrick()?.parametersManager.GetAttribute("MDL#SystemFunctions|CFG#SystemDeviceFunctions|CFG#RefreshConfiguration|PRM#Status|ATB#enabled");
            if (_refreshConfigurationAttribute != null)
            {
                _refreshConfigurationAttribute.ValueChanged += RefreshConfigurationAttributeChange;
            }
        }
        private void RefreshConfigurationAttributeChange(object sender, IAttribute attribute)
        {
            // Reacts only when the function has just been enabled. With the DTM value SYNC or
            // NOCON it is switched straight back off; for example, enabled while NOCON ends
            // disabled. A false value or a missing DTM attribute changes nothing.
            if (_dtmSyncAttribute != null && attribute.AsBoolean())
            {
                if (_dtmSyncAttribute.AsString().Equals(syncValue) || _dtmSyncAttribute.AsString().Equals("NOCON"))
                {
                    DisableFunctions(RefreshConfiguration);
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
   

        private void DtmSynAttributeValueChanged(object sender, IAttribute attribute)
        {
            // Nothing happens while SynchronizationAttribute is null. With YES, the function is
            // disabled for the DTM value SYNC and enabled for any other value; any other
            // synchronization text disables it.
            if (SynchronizationAttribute != null)
            {
                if (SynchronizationAttribute.AsString().Equals("YES"))
                {
                    if (attribute.AsString().Equals(syncValue))
                    {
                        DisableFunctions(RefreshConfiguration);
                    }
                    else
                    {
                        EnableFunctions(RefreshConfiguration);
                    }
                }
                else
                {
                    DisableFunctions(RefreshConfiguration);
                }
            }
        }

        private void UpdateRefreshConfigurationFunction(bool isEnable)
        {
            if (isEnable)
            {
                EnableFunctions(RefreshConfiguration);
            }
            else
            {
                DisableFunctions(RefreshConfiguration);
            }
        }
        #endregion private methods
    }
}
