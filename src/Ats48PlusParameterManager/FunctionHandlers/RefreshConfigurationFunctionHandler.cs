/*
 * Manages the refresh configuration function from four sources: allow-modification and
 * synchronization changes (through the base), a DTM synchronization value, and the function's own
 * enabled flag in the functions manager's parameter model. Allow-modification and synchronization
 * changes enable the function on true and disable it on false. The DTM value enables it only while
 * synchronized and not "SYNC". The enabled-flag listener disables it again if it becomes enabled
 * while the DTM value is "SYNC" or "NOCON". Whichever event arrives last decides the state.
 */
using System;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace Ats48PlusParameterManager.FunctionHandlers
{
    public class RefreshConfigurationFunctionHandler : DeviceFunctionsHandler
    {
        private IAttribute _dtmSyncAttribute;
        private IAttribute _refreshConfigurationAttribute;
        /// <summary>
        /// The DTM synchronization value that blocks the refresh function.
        /// </summary>
        string syncValue = "SYNC";
        string RefreshConfiguration = "RefreshConfiguration";
        public RefreshConfigurationFunctionHandler(ParametersManagerBrick pmBrick) : base(pmBrick) { }

        public override void InitializeHandler()
        {
            base.InitializeHandler();
            // DTM sync is registered before the enabled-flag listener, because that listener's
            // handler reads _dtmSyncAttribute.
            RegisterForDtmSyncAttribute();
            RegisterForRefreshConfigurationAttribute();
        }

        public override void ReleaseHandler()
        {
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

        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            UpdateRefreshConfigurationFunction(isAllowModification);
        }

        /// <summary>
        /// Here true means online, while the allow-modification path passes the allow-modification
        /// value; each call reflects only its own state.
        /// </summary>
        protected override void UpdateFunctionsOnSynchronization(bool isOnline)
        {
            UpdateRefreshConfigurationFunction(isOnline);
        }

        void RegisterForRefreshConfigurationAttribute()
        {
            _refreshConfigurationAttribute = GetFunctionsManagerBrick()?.parametersManager.GetAttribute("MDL#SystemFunctions|CFG#SystemDeviceFunctions|CFG#RefreshConfiguration|PRM#Status|ATB#enabled");
            if (_refreshConfigurationAttribute != null)
            {
                _refreshConfigurationAttribute.ValueChanged += RefreshConfigurationAttributeChange;
            }
        }

        /// <summary>
        /// Acts only when the flag turns true. Example: the DTM value is "NOCON" and the function
        /// becomes enabled, so it is disabled at once. A false flag, another DTM value or a missing
        /// DTM attribute changes nothing.
        /// </summary>
        private void RefreshConfigurationAttributeChange(object sender, IAttribute attribute)
        {
            if (_dtmSyncAttribute != null)
            {
                if (attribute.AsBoolean())
                {
                    if(_dtmSyncAttribute.AsString().Equals(syncValue) || _dtmSyncAttribute.AsString().Equals("NOCON"))
                    {
                        DisableFunctions(new[] { RefreshConfiguration });
                    }
                }
            }
        }

        void RegisterForDtmSyncAttribute()
        {
            _dtmSyncAttribute = GetAttributeFromExtraDataPm("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DtmSynchronized|ATB#value");
            if (_dtmSyncAttribute != null)
            {
                _dtmSyncAttribute.ValueChanged += DtmSynAttributeValueChanged;
            }
        }

        private void DtmSynAttributeValueChanged(object sender, IAttribute attribute)
        {
            // When the synchronization attribute is missing, DTM changes are ignored entirely.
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

        void UpdateRefreshConfigurationFunction(bool isEnable)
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
