using CommonDtmInterfaces;
using ParametersManager.Valorizations.Attributes;

namespace CommonDtmComponent.DeviceFunctionHandlers
{
    /// <summary>Defines the PrmFileTransfer service function handler.</summary>
    public class PrmFileTransferFunctionHandler : BaseDeviceFunctionsHandler
    {
        #region private members
        /// <summary>Reference to the HmiStates.IsFrameSupportsReconcile attribute.</summary>
        private IAttribute _isFrameSupportsRecoil;

        /// <summary>Reference to the HmiStates.TopologyCreated attribute.</summary>
        private IAttribute _isTopologyCreated;

        /// <summary>Reference to the O1CT attribute.</summary>
        private IAttribute _o1Ct;

        /// <summary>Reference to the IM10 attribute.</summary>
        private IAttribute _im10;

        /// <summary>Reference to the base function handler manager.</summary>
        private readonly IBaseFunctionHandlerManager _baseFunctionHandlerManager;

        /// <summary>Name of the parameter file transfer service.</summary>
        private readonly string _prmFileTransferService = "PrmFileTransferService";

        #endregion
        /// <summary>Initializes a new instance of the PrmFileTransferFunctionHandler class.</summary>
        /// <param name="baseFunctionHandlerManager">Function handler manager.</param>
        public PrmFileTransferFunctionHandler(IBaseFunctionHandlerManager baseFunctionHandlerManager)
            : base(baseFunctionHandlerManager)
        {
            // Kept for the attribute lookups and for the show and hide calls on the functions
            // provider.
            _baseFunctionHandlerManager = baseFunctionHandlerManager;
        }
        /// <summary>Initializes the PrmFileTransfer handler.</summary>
        public override void InitializeHandler()
        {
            try
            {
                base.InitializeHandler();
                SetFunctionList(new System.Collections.Generic.List<string> { _prmFileTransferService });
                InitializeObjects();
            }
#pragma warning disable 168
            catch (System.Exception ex)
#pragma warning restore 168
            {
                System.Diagnostics.Debug.WriteLine("PrmFileTransferFunctionHandler.InitializeHandler exception : " + ex.Message);
            }
        }
        /// <summary>Releases the PrmFileTransfer handler.</summary>
        public override void ReleaseHandler()
        {
            try
            {
                if (_isTopologyCreated != null)
                {
                    _isTopologyCreated.ValueChanged -= TopologyCreated;
                }
                if (_isFrameSupportsRecoil != null)
                {
                    _isFrameSupportsRecoil.ValueChanged -= IsFrameSupportsReconcileAttributeValueChanged;
                }
                base.ReleaseHandler();
            }
#pragma warning disable 168
            catch (System.Exception ex)
#pragma warning restore 168
            {
                System.Diagnostics.Debug.WriteLine("PrmFileTransferFunctionHandler.ReleaseHandler exception : " + ex.Message);
            }
        }
        /// <summary>Update the display of the functions as function of the AllowModification mode.</summary>
        /// <param name="isAllowModification"> true if the allow modification mode is set </param>
        public override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            try
            {
                base.UpdateFunctionsOnAllowModification(isAllowModification);
                // With edit permission the device parameters decide whether the transfer function
                // is enabled; without it the function is disabled.
                if (isAllowModification)
                {
                    UpdateOfflineFdrMenu();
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
                System.Diagnostics.Debug.WriteLine("PrmFileTransferFunctionHandler.UpdateFunctionsOnAllowModification exception : " + ex.Message);
            }
        }

        /// <summary>Update visibility of Offline Fdr File menu.</summary>
        private void UpdateOfflineFdrMenu()
        {
            // Both values must be present and match exactly: O1CT equal to "ADV" and IM10 equal to
            // "DHCP". The comparison is case-sensitive.
            if (((_o1Ct != null) && _o1Ct.AsString().Equals("ADV")) && ((_im10 != null) && _im10.AsString().Equals("DHCP")))
            {
                EnableFunctions();
            }
            else
            {
                DisableFunctions();
            }
        }

        /// <summary>Registering for Is Topology Created.</summary>
        private void RegisterForIsTopologyCreated()
        {
            if (_isTopologyCreated != null)
            {
                // Subscription is two-stage: the reconcile attribute is watched only after the
                // topology exists.
                _isTopologyCreated.ValueChanged += TopologyCreated;
                TopologyCreated(this, _isTopologyCreated);
            }
        }

        /// <summary>Topology Created has changed.</summary>
        /// <param name="sender">Attribute Sender.</param>
        /// <param name="attribute">Attribute used.</param>
        private void TopologyCreated(object sender, IAttribute attribute)
        {
            // A non-boolean value, or a value of false, leaves the subscription in place so a
            // later true can still trigger it.
            if ((attribute?.AsObject() is bool) && attribute.AsBoolean())
            {
                // This handler unsubscribes itself so the reconcile registration below happens
                // only once.
                _isTopologyCreated.ValueChanged -= TopologyCreated;
                RegisterForIsFrameSupportsReconcile();
            }
        }

        /// <summary>Registering for Is Frame Supports Reconcile.</summary>
        private void RegisterForIsFrameSupportsReconcile()
        {
            if (_isFrameSupportsRecoil != null)
            {
                _isFrameSupportsRecoil.ValueChanged += IsFrameSupportsReconcileAttributeValueChanged;
                // The current reconcile value is applied right away instead of waiting for its
                // first change.
                SetPrmFileTransferHiddenAttribute(_isFrameSupportsRecoil);
            }
        }

        /// <summary>Is Frame Supports Reconcile Attribute has changed.</summary>
        /// <param name="sender">Attribute Sender.</param>
        /// <param name="attribute">Attribute used.</param>
        private void IsFrameSupportsReconcileAttributeValueChanged(object sender, IAttribute attribute)
        {
            // Later changes to the reconcile value apply only while editing is allowed; without
            // permission they are ignored.
            if ((AllowModificationAttribute != null) && AllowModificationAttribute.AsBoolean())
            {
                SetPrmFileTransferHiddenAttribute(attribute);
            }
        }

        /// <summary>Set Prm File Transfer Hidden attribute.</summary>
        /// <param name="attribute">Attribute used.</param>
        private void SetPrmFileTransferHiddenAttribute(IAttribute attribute)
        {
            // Non-boolean values are ignored, so the current shown or hidden state stays as it is.
            if (attribute?.AsObject() is bool)
            {
                if (attribute.AsBoolean())
                {
                    // Show and hide act on visibility through the functions provider, which is
                    // separate from enabling and disabling.
                    _baseFunctionHandlerManager.GetFunctionsManagerBrick()?.functionsProvider?.ShowFunctions(new[]
                        {
                            _prmFileTransferService
                        });
                }
                else
                {
                    _baseFunctionHandlerManager.GetFunctionsManagerBrick()?.functionsProvider?.HideFunctions(new[]
                        {
                            _prmFileTransferService
                        });
                }
            }
        }
        /// <summary>Initialize the protocol configuration attributes.</summary>
        private void InitializeObjects()
        {
            // The null-conditional operators cover only the brick and its manager; a missing
            // model, configuration or parameter throws, and the catch in InitializeHandler absorbs
            // it.
            _o1Ct = _baseFunctionHandlerManager.GetDtmDeviceBrick()?.ParametersManager?.GetModel("DeviceParameters").GetConfiguration("RAM").GetParameter("O1CT").GetAttribute("Value");
            _im10 = _baseFunctionHandlerManager.GetDtmDeviceBrick()?.ParametersManager?.GetModel("DeviceParameters").GetConfiguration("RAM").GetParameter("IM10").GetAttribute("Value");
            _isFrameSupportsRecoil = GetAttributeFromExtraDataPm("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#IsFrameSupportsReconcile");
            _isTopologyCreated = GetAttributeFromExtraDataPm("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#TopologyCreated");
            // Registration comes last so every attribute is resolved before any callback can run.
            RegisterForIsTopologyCreated();
        }
    }
}
