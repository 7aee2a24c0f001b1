/*
 * Shows or hides the parameter file transfer function according to a frame reconcile support flag,
 * but only after a topology-created flag has become true. The constructor reads four attributes
 * (two device RAM parameter values and the two extra-data flags), so they already exist when
 * InitializeHandler runs. The topology listener fires once: when it sees true, it unsubscribes and
 * starts listening to the reconcile flag. Allow-modification changes only ever disable the
 * function.
 */
using System;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;

namespace Ats48PlusParameterManager.FunctionHandlers
{
    public class PrmFileTransferFunctionHandler : DeviceFunctionsHandler
    {
        private IAttribute _isFramSupportsReconsile;
        private IAttribute _isTopologyCreated;
        private IAttribute _o1ct;
        private IAttribute _im10;
        string prmFileTransferService = "PrmFileTransferService"; 
        public PrmFileTransferFunctionHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
            Initialize();
        }

        public override void InitializeHandler()
        {
            try
            {
                RegisterForIsTopologyCreated();
                // This runs after the topology registration. If that registration throws, the
                // exception is swallowed and the base subscriptions to allow-modification and
                // synchronization are never made.
                base.InitializeHandler();  
            }
            catch (Exception)
            {
                //No need to handle
            }
        }

        public override void ReleaseHandler()
        {
            if (_isTopologyCreated != null)
            {
                _isTopologyCreated.ValueChanged -= _isTopologyCreated_ValueChanged;
            }
            if (_isFramSupportsReconsile != null)
            {
                _isFramSupportsReconsile.ValueChanged -= IsFrameSupportsReconcileAttributeValueChanged;
            }
            base.ReleaseHandler();
        }

        /// <summary>
        /// Disables the function for both values of isAllowModification.
        /// </summary>
        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            try
            {
                DisableFunctions(new[] { prmFileTransferService });
            }
            catch (Exception)
            {
                //No need to handle
            }
        }

        private void UpdateOfflineFdrMenu()
        {
            // Enabled only when O1CT reads "ADV" and IM10 reads "DHCP"; a missing attribute or any
            // other value disables it.
            if (_o1ct != null && _o1ct.AsString().Equals("ADV") && _im10 != null && _im10.AsString().Equals("DHCP"))
            {
                EnableFunctions(new[] { prmFileTransferService });
            }
            else
            {
                DisableFunctions(new[] { prmFileTransferService });
            }
        }
        private void RegisterForIsTopologyCreated()
        {
            if (_isTopologyCreated != null)
            {
                _isTopologyCreated.ValueChanged += _isTopologyCreated_ValueChanged;
                // Called immediately with the current value, so a topology that already exists is
                // handled without waiting for a change.
                _isTopologyCreated_ValueChanged(this, _isTopologyCreated);
            }
        }

        private void _isTopologyCreated_ValueChanged(object sender, IAttribute attribute)
        {
            // Acts only on a real boolean true. Once it sees one, it unsubscribes itself, so later
            // topology changes no longer reach this handler.
            if (attribute?.AsObject() is bool && attribute.AsBoolean())
            {
                _isTopologyCreated.ValueChanged -= _isTopologyCreated_ValueChanged;
                RegisterForIsFrameSupportsReconcile();
            }
        }

        private void RegisterForIsFrameSupportsReconcile()
        {
            if (_isFramSupportsReconsile != null)
            {
                _isFramSupportsReconsile.ValueChanged += IsFrameSupportsReconcileAttributeValueChanged;
                // Applies the current reconcile value at once, without the allow-modification
                // check used for later changes.
                SetPrmFileTransferHiddenAttribute(_isFramSupportsReconsile);
            }
        }


        private void IsFrameSupportsReconcileAttributeValueChanged(object sender, IAttribute attribute)
        {
            // Later reconcile changes are applied only while modification is allowed. Otherwise,
            // or when that attribute is missing, the change is ignored and the current show/hide
            // state stays.
            if (AllowModificationAttribute != null && AllowModificationAttribute.AsBoolean())
            {
                SetPrmFileTransferHiddenAttribute(attribute);
            }
        }

        private void SetPrmFileTransferHiddenAttribute(IAttribute attribute)
        {
            // Null or non-boolean values leave visibility untouched. GetFunctionsManagerBrick is
            // called directly rather than the cached brick, so this works even when reached from
            // InitializeHandler before the base has cached it.
            if (attribute?.AsObject() is bool)
            {
                if (attribute.AsBoolean())
                {
                    GetFunctionsManagerBrick()?.functionsProvider?.ShowFunctions(new[] { prmFileTransferService });
                }
                else
                {
                    GetFunctionsManagerBrick()?.functionsProvider?.HideFunctions(new[] { prmFileTransferService });
                }
            }
        }

        private void Initialize()
        {
            _o1ct = GetDtmDeviceBrick()?.ParametersManager?.GetModel("DeviceParameters")?.GetConfiguration("RAM")?.GetParameter("O1CT")?.GetAttribute("Value");
            _im10 = GetDtmDeviceBrick()?.ParametersManager?.GetModel("DeviceParameters")?.GetConfiguration("RAM")?.GetParameter("IM10")?.GetAttribute("Value");
            _isFramSupportsReconsile = GetAttributeFromExtraDataPm("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#IsFrameSupportsReconcile");
            _isTopologyCreated = GetAttributeFromExtraDataPm("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#TopologyCreated");
        }
    }
}
