/*
 * Connects a device view panel to the kernel's system device and to two parameter models: the
 * function model and the extra data model. InitializePresenter finds each one by adding a fixed
 * path to kernel.DomainId. It then subscribes to attribute changes and pushes the current values
 * to the HMI. Finally it runs the help footprint service. The change handlers turn each new value
 * into an HMIEventMessage for this panel. TreatCurrentRequest answers topology state queries and
 * carries out SetInfoRqst commands. ReleasePresenter removes every handler that initialization
 * attached.
 */
using System;
using RENLAVO.SysDev.Architecture;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using UIMessagesLibrary.UISpecificMessages;

namespace GUIDeviceLibrary.DeviceView
{
    /// <summary>
    /// Holds the device and attribute references in fields so that the change handlers, request
    /// handling and ReleasePresenter can reach them after InitializePresenter has resolved them.
    /// </summary>
    public class DeviceViewBusinessPresenter : FunctionalBusinessPresenter
    {        
        #region Consts

        /// <summary>
        /// Path suffix added to kernel.DomainId to find the brick whose port holds the DtmMode,
        /// DtmGuiVisible and CloseApplication attributes.
        /// </summary>
        private const string _EXTRA_DATA_PARAMETERS_MANAGER_PROVIDER_PATH =
                "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

        /// <summary>
        /// DtmModeAttrValueChanged maps DIRECT_MODE to false and BLOCKED_MODE to true for
        /// ActionAreaVisibilityStatus. Any other string also gives false.
        /// </summary>
        private const string _DTM_DIRECT_MODE         = "DIRECT_MODE";
        private const string _DTM_BLOCKED_MODE        = "BLOCKED_MODE";
        private const string _DTM_MODE_ATTR_PATH      = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DtmMode";
        private const string _DTM_VIEW_VISIBILITY_ATTR_PATH = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DtmGuiVisible";
        private const string _CLOSE_APPLICATION_ATTR_PATH = "MDL#ExtraDataPM|CFG#ActionArea|ATB#CloseApplication";

        /// <summary>
        /// Read from the function parameter model. The two booleans are forwarded as
        /// CommandPanelHidden and CommandPanelChecked events, both at start-up and on each change.
        /// </summary>
        private const string _COMMANDPANEL_STATE_HIDDEN =
            "MDL#SystemFunctions|CFG#CommandPanelDisplay|PRM#Status|ATB#hidden";

        private const string _COMMANDPANEL_STATE_CHECKED =
            "MDL#SystemFunctions|CFG#CommandPanelDisplay|PRM#Status|ATB#checked";

        private const string _SYSTEM_DEVICE_MODULE = "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";

        private const string _FUNCETION_MODULE = "#FunctionModule#FunctionModule.CD.ParameterModel";

        /// <summary>
        /// Service id that SetHelpFileFootPrint checks, initialises, executes and ends.
        /// </summary>
        private const string ServiceId = "SetHelpFileFootPrintData";

        #endregion

        #region variables

        private ISystemDevice _systemDevice;
        private IParametersManagerPort _functionsPM;
        private IParametersManagerPort _extraDataParameterModel;
        private IAttribute _commandDisplayFunctionHiddenAttribute;
        private IAttribute _oscilloscopeFunctionHiddenAttribute;
        private IAttribute _commandPanelShowHideAttribute;
        private IAttribute _dtmModeAttr;
        private IAttribute _dtmviewVisibilityAttr;
        private IAttribute _closeApplicationAttr;
        #endregion

        #region public methods

        /// <summary>
        /// Only a topology state request gets a response object. GetAttributeValueRequest and
        /// SetInfoRqst both return null, as do a null request and any other request type.
        /// </summary>
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            UiResponseMessage response = null;
            if (request != null)
            {
                if (request is GetTopologyInitializationStateRequest)
                {
                    response = GetTopologyInitializationState();
                }
                else if (request is GetAttributeValueRequest)
                {
                    response = GetAttributeValue(request);
                }
                else if (request is SetInfoRqst)
                {
                    var value = request as SetInfoRqst;

                    // Unknown InfoId values are ignored. For ChangeVisibility, Value must be a
                    // bool because SetDeviceViewVisibility casts it.
                    switch (value.InfoId)
                    {
                        case "ShowFunction":
                            ShowFunction(value.Value);
                            break;
                        case "HideFunction":
                            HideFunction(value.Value);
                            break;
                        case "ChangeVisibility":
                            SetDeviceViewVisibility(value.Value);
                            break;
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Returns false for an empty panelId or when the kernel or DomainId is missing. If the
        /// function model or either command panel attribute is missing, it returns false at once,
        /// and TopologyApplied and the help footprint are then skipped. A missing system device
        /// leaves the result false but still runs the help footprint.
        /// </summary>
        public override bool InitializePresenter(string panelId)
        {
            var result = false;

            if (!string.IsNullOrEmpty(panelId))
            {
                this.panelId = panelId;

                if (kernel != null && !string.IsNullOrEmpty(kernel.DomainId))
                {
                    _systemDevice =
                            (ISystemDevice) kernel.ElementsProvider.GetElement < DeviceBrick >(kernel.DomainId + _SYSTEM_DEVICE_MODULE);

                    if (_systemDevice != null)
                    {
                        _functionsPM =
                                kernel.ElementsProvider.GetElement < ParametersManagerBrick >(kernel.DomainId + _FUNCETION_MODULE)
                                        .parameterManagerPort;

                        if (_functionsPM != null)
                        {
                            _commandDisplayFunctionHiddenAttribute = _functionsPM.GetAttribute(_COMMANDPANEL_STATE_HIDDEN);

                            if (_commandDisplayFunctionHiddenAttribute != null)
                            {
                                _commandDisplayFunctionHiddenAttribute.ValueChanged += CommandDisplayFunctionHiddenAttributeValueChanged;
                                // The result becomes true only here. The later steps can keep it
                                // true or set it to false, but never set it back to true.
                                result = true;
                            }
                            else
                                return false;

                            _commandPanelShowHideAttribute = _functionsPM.GetAttribute(_COMMANDPANEL_STATE_CHECKED);

                            if (_commandPanelShowHideAttribute != null)
                            {
                                _commandPanelShowHideAttribute.ValueChanged += CommandPanelShowHideAttributeValueChanged;
                                // result && true keeps the value set above. The missing-attribute
                                // case has already returned.
                                result = result && true;
                            }
                            else
                                return false;

                            // Sends the current checked and hidden states so the HMI starts in
                            // step before any ValueChanged fires.
                            if (result)
                            {
                                NotifyHMIEventOccured(new UiEventMessage[]
                                                      {
                                                          new HMIEventMessage(panelId,
                                                                              "CommandPanelChecked",
                                                                              _commandPanelShowHideAttribute.AsBoolean())
                                                      }, true);

                                NotifyHMIEventOccured(new UiEventMessage[]
                                                      {
                                                          new HMIEventMessage(panelId,
                                                                              "CommandPanelHidden",
                                                                              _commandDisplayFunctionHiddenAttribute.AsBoolean())
                                                      }, true);
                            }
                        }
                        else
                            return false;

                        _extraDataParameterModel =
                                kernel.ElementsProvider.GetElement < ParametersManagerBrick >(kernel.DomainId +
                                                                                              _EXTRA_DATA_PARAMETERS_MANAGER_PROVIDER_PATH)
                                        .parameterManagerPort;

                        if (_extraDataParameterModel != null)
                        {
                            _dtmModeAttr = _extraDataParameterModel.GetAttribute(_DTM_MODE_ATTR_PATH);
                            _closeApplicationAttr = _extraDataParameterModel.GetAttribute(_CLOSE_APPLICATION_ATTR_PATH);
                            // The visibility attribute is not part of the success check below. If
                            // it is null, SetDeviceViewVisibility does nothing.
                            _dtmviewVisibilityAttr = _extraDataParameterModel.GetAttribute(_DTM_VIEW_VISIBILITY_ATTR_PATH);
                            if (_dtmModeAttr != null && _closeApplicationAttr != null)
                            {
                                _dtmModeAttr.ValueChanged += DtmModeAttrValueChanged;
                                _closeApplicationAttr.ValueChanged += CloseApplicationAttrValueChanged;
                                // Calls the handler directly to send the initial
                                // ActionAreaVisibilityStatus from the current DtmMode value.
                                DtmModeAttrValueChanged(this, _dtmModeAttr);
                                result = result && true;
                            }
                            else
                            {
                                // A missing DtmMode or CloseApplication attribute makes the result
                                // false but does not stop the TopologyApplied subscription below.
                                result = false;
                            }
                        }
                        else
                        {
                            result = false;
                        }

                        // Subscribed whenever the system device and function model steps
                        // succeeded, even if the extra data step failed.
                        _systemDevice.TopologyApplied += _systemDevice_TopologyApplied;
                    }
                    // Runs whenever kernel and DomainId are present, even when the system device
                    // was not found.
                    SetHelpFileFootPrint();
                }
            }

            return result;
        }

        /// <summary>
        /// Runs the service only if it is registered and InitInternalService succeeds. It then
        /// calls Execute and End in that order. Nothing is returned, and a failed step leaves no
        /// trace.
        /// </summary>
        private void SetHelpFileFootPrint()
        {
            //Call the service SetHelpFileFootPrintData
            if (kernel != null)
            {
                if (kernel.ServicesManager.SynchronousServiceRegistered(ServiceId))
                {
                    if (kernel.ServicesManager.InitInternalService(ServiceId))
                    {
                        kernel.ServicesManager.ExecuteInternalService(ServiceId);

                        kernel.ServicesManager.EndInternalService(ServiceId);
                    }
                }
            }
        }

        /// <summary>
        /// Once the topology has been applied, the device view is marked visible through the
        /// DtmGuiVisible attribute.
        /// </summary>
        private void _systemDevice_TopologyApplied()
        {
            SetDeviceViewVisibility(true);
        }

        /// <summary>
        /// Acts only when the system device is a SystemDeviceBrick. value is converted with
        /// ToString, so it must not be null.
        /// </summary>
        private void ShowFunction(object value)
        {
            if (_systemDevice is SystemDeviceBrick)
            {
                (_systemDevice as SystemDeviceBrick).functionManager.ShowFunctions(value.ToString());
            }
        }

        private void HideFunction(object value)
        {
            if (_systemDevice is SystemDeviceBrick)
            {
                (_systemDevice as SystemDeviceBrick).functionManager.HideFunctions(value.ToString());
            }
        }

        /// <summary>
        /// value is cast directly to bool, so a null or non-bool value throws. Nothing happens when
        /// the visibility attribute was not found.
        /// </summary>
        private void SetDeviceViewVisibility(object value)
        {
            if (_dtmviewVisibilityAttr != null)
            {
                var isVisible = (bool)value;
                _dtmviewVisibilityAttr.ChangeFrom(this, isVisible);
            }      
        }

        /// <summary>
        /// Reacts only when the attribute turns true. It sends CloseApplication, then unsubscribes
        /// before resetting the attribute to false, so the reset does not call this handler again.
        /// After that, later changes are not forwarded unless InitializePresenter subscribes again.
        /// </summary>
        private void CloseApplicationAttrValueChanged(object sender, IAttribute attribute)
        {
            if (attribute != null && attribute.AsBoolean())
            {
                bool value = attribute.AsBoolean();
                UiEventMessage[] notifyHMIEvents =
                {
                    new HMIEventMessage(panelId,
                                        "CloseApplication",
                                        value)
                };

                NotifyHMIEventOccured(notifyHMIEvents, true);

                _closeApplicationAttr.ValueChanged -= CloseApplicationAttrValueChanged;
                _closeApplicationAttr.ChangeFrom(this, false);
            }
        }

        /// <summary>
        /// Always sends an event. A null attribute or a string other than the two known modes gives
        /// false. For example, BLOCKED_MODE sends ActionAreaVisibilityStatus with true.
        /// </summary>
        private void DtmModeAttrValueChanged(object sender, IAttribute attribute)
        {
            bool value = false;

            if (attribute != null)
            {
                if (attribute.AsString() == _DTM_DIRECT_MODE)
                {
                    value = false;
                }
                else if (attribute.AsString() == _DTM_BLOCKED_MODE)
                {
                    value = true;
                }
            }

            UiEventMessage[] notifyHMIEvents =
            {
                new HMIEventMessage(panelId,
                                    "ActionAreaVisibilityStatus",
                                    value)
            };

            NotifyHMIEventOccured(notifyHMIEvents, true);
        }

        /// <summary>
        /// attribute is dereferenced without a check, so the caller must pass the changed
        /// attribute.
        /// </summary>
        private void CommandPanelShowHideAttributeValueChanged(object sender, IAttribute attribute)
        {
            NotifyHMIEventOccured(new UiEventMessage[]
                                  {
                                      new HMIEventMessage(panelId,
                                                          "CommandPanelChecked",
                                                          attribute.AsBoolean())
                                  }, true);
        }

        private void CommandDisplayFunctionHiddenAttributeValueChanged(object sender, IAttribute attribute)
        {
            NotifyHMIEventOccured(new UiEventMessage[]
                                  {
                                      new HMIEventMessage(panelId,
                                                          "CommandPanelHidden",
                                                          attribute.AsBoolean())
                                  }, true);
        }

        /// <summary>
        /// Removes the handlers added in InitializePresenter and always returns true. Fields that
        /// were never resolved are skipped by their null checks.
        /// </summary>
        public override bool ReleasePresenter()
        {
            if (_systemDevice != null)
            {
                _systemDevice.TopologyApplied -= _systemDevice_TopologyApplied;
            }

            // Once cleared, GetTopologyInitializationState reports false.
            _systemDevice = null;

            if (_commandDisplayFunctionHiddenAttribute != null)
            {
                _commandDisplayFunctionHiddenAttribute.ValueChanged -= CommandDisplayFunctionHiddenAttributeValueChanged;
            }

            if (_commandPanelShowHideAttribute != null)
            {
                _commandPanelShowHideAttribute.ValueChanged -= CommandPanelShowHideAttributeValueChanged;
            }

            if (_oscilloscopeFunctionHiddenAttribute != null)
            {
                _oscilloscopeFunctionHiddenAttribute.ChangeFrom(this, false);
            }

            if (_dtmModeAttr != null)
            {
                _dtmModeAttr.ValueChanged -= DtmModeAttrValueChanged;
            }

            if (_closeApplicationAttr != null)
            {
                _closeApplicationAttr.ValueChanged -= CloseApplicationAttrValueChanged;
            }

            return true;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Always returns null, so GetAttributeValueRequest gets no response.
        /// </summary>
        private UiResponseMessage GetAttributeValue(UiRequestMessage request)
        {
            return null;
        }

        /// <summary>
        /// Defaults IsInitialized to false when no system device was resolved.
        /// </summary>
        private UiResponseMessage GetTopologyInitializationState()
        {
            var response = new GetTopologyInitializationStateResponse(panelId) {IsInitialized = false};
            if (_systemDevice != null)
            {
                response.IsInitialized = _systemDevice.IsTopologyInitialized;
            }

            return response;
        }

        #endregion
    }
}
