/*
 * Drives drive selection for the topology panel. Initialization loads the firmware reference
 * configuration, builds a TopologyModel with a rule factory over it, resets the model, and sends
 * the device name and control-parameter status to the HMI. Each HMI set request updates one model
 * field, runs the matching rule context and sends the whole model back as an event. In modify
 * mode, the stored drive identification seeds the model. UpdateValueToModel writes the chosen
 * reference, firmware and current back into the temporary parameter.
 */
using System;
using AtsBasicDtmKernelPresenters.ReferenceFilterRules.RuleFactory;
using AtsBasicDtmModel;
using AtsBasicDtmModel.TopologyDataModel;
using RENLAVO.FM.Architecture;
using GUIDeviceLibrary.TopologyPanel2;
using KernelInterfaces.Techno;
using ParametersManager.Valorizations.Attributes;
using RuleEngine;
using UIMessagesLibrary.UISpecificMessages;
using RENLAVO.SysDev.Architecture;
using RENLAVO.FM;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Parameters;

namespace AtsBasicDtmKernelPresenters.TopologyPanel
{
    internal class AtsBasicTopologyBusinessPresenter : TopologyBusinessPresenter
    {
        #region Variable
        /// <summary>
        /// Attribute path for the communication protocol. A non-empty value enables the topology OK
        /// button through CurrentComProtocol_ValueChanged.
        /// </summary>
        private const string CurrentCommProtocol = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentCommProtocol";

        /// <summary>
        /// Cached on the first UpdateDeviceName call, and later written with the model's DeviceName
        /// in UpdateValueToModel.
        /// </summary>
        private IAttribute _attributeDeviceName;

        /// <summary>
        /// Supplies the environment attributes: button state, protocol, device name and control
        /// parameters. _pmBrickObj supplies only the current drive identification.
        /// </summary>
        private ParametersManagerBrick _environmentPm;

        private IAttribute _currentCommProtocolAttribute;
        private FirmwareReferenceInfoCollection _firmwareReferenceCollectionObj;
        private IRuleEngineFactory _ruleEngineInstance;
        /// <summary>
        /// Created once in InitializePresenter. The factory holds this same instance, so the rules
        /// change it and SendInfoToHmi sends it.
        /// </summary>
        private TopologyModel _currentTopologyModel;

        private ParametersManagerBrick _pmBrickObj;

        /// <summary>
        /// Parameter in the current system configuration whose card info attributes
        /// UpdateStructureDataInformation blanks.
        /// </summary>
        private const string driveIdentificationPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification";

        private IParameter driveIdentificationInformation;

        private IAttribute _topologyBtnState;
        /// <summary>
        /// Incremented when initialization prepares modify mode. A positive value makes a written
        /// reference also blank the card info.
        /// </summary>
        private int _isModifyTopologyapplied;

        /// <summary>
        /// Temporary drive identification, read by PrepareForModifyTopology and written by
        /// UpdateValueToModel. The names below are its attributes.
        /// </summary>
        private const string PathTempDriveIdentification = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification";
        private const string SelectedReferencePath = "Drive_Reference";
        private const string SelectedFirmwareVersion = "Drive_Firmware Version";
        private const string SelectedNominalCurrent = "Drive_Nominal Current";
        private const string SelectedDisplayedReferencePath = "Drive_Displayed Reference";
        #endregion

        #region presenter base implementation

        /// <summary>
        /// Returns true only for a non-empty panel id with kernel set and every step completing.
        /// Any exception is caught and the method returns false. The base initialization always
        /// runs first.
        /// </summary>
        public override bool InitializePresenter(string panelID)
        {
            base.InitializePresenter(panelID);
            bool function = false;
            try
            {
                if (!string.IsNullOrEmpty(panelID))
                {
                    panelId = panelID;
                    if (kernel != null)
                    {
                        _environmentPm = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("AtsBasic#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");

                        _pmBrickObj = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("AtsBasic#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel");

                        driveIdentificationInformation = _pmBrickObj.parameterManagerPort.GetElement(driveIdentificationPath) as IParameter;

                        // Order matters: the collection must be loaded before the factory receives
                        // it, and the factory must exist before ExecuteRuleContext, which
                        // otherwise does nothing.
                        LoadFirmwareReferenceCollection();
                        InitializeRulesFactory();
                        // The reset clears the new model and sends it to the HMI, so the panel
                        // starts with empty selections.
                        ExecuteRuleContext("ResetTopologyRuleContext");

                        UpdateDeviceName();
                        UpdateControlParamStatus();

                        // Set button state for topology based on communication parameters
                        if (_environmentPm != null)
                        {
                            _topologyBtnState = _environmentPm.GetElement("MDL#Environment|CFG#ApplicativeStates|PRM#Topology_OK_Button_State|ATB#value") as IAttribute;

                            // The OK button starts disabled until a protocol value change enables
                            // it.
                            _topologyBtnState?.ChangeFrom(this, false);

                            _currentCommProtocolAttribute = _environmentPm.GetElement(CurrentCommProtocol) as IAttribute;
                            if (_currentCommProtocolAttribute != null)
                            {
                                _currentCommProtocolAttribute.ValueChanged += CurrentComProtocol_ValueChanged;
                            }
                        }
                        // Outside creation mode, the stored drive identification is loaded into
                        // the model, and the counter marks modify mode for later card info
                        // blanking.
                        if (!IsCreationModeActivated() && _currentTopologyModel != null)
                        {
                            PrepareForModifyTopology();
                            _isModifyTopologyapplied++;
                        }
                        function = true;
                    }
                }
            }
            catch (Exception)
            {

            }
            return function;
        }

        /// <summary>
        /// Unsubscribes from the protocol attribute so the released presenter gets no further
        /// change events, then releases the base.
        /// </summary>
        public override bool ReleasePresenter()
        {
            if (_currentCommProtocolAttribute != null)
            {
                _currentCommProtocolAttribute.ValueChanged -= CurrentComProtocol_ValueChanged;
            }
            base.ReleasePresenter();
            return true;
        }

        /// <summary>
        /// Dispatches HMI set requests by id. The rule cases report whether the value differed from
        /// the model's, which means the rule ran. The button and dialogue cases need a bool
        /// newValue, and unknown ids go to the base. Any exception leaves Success false.
        /// </summary>
        protected override UiResponseMessage SetInfoIdValue(string infoId, object newValue)
        {
            SetInfoRsp responseToSend = new SetInfoRsp(panelId) { InfoId = infoId, Success = false };
            try
            {
                if (!string.IsNullOrEmpty(infoId))
                {
                    switch (infoId)
                    {
                        case "ResetTopologyRuleContext":
                            ExecuteRuleContext(infoId);
                            responseToSend.Success = true;
                            break;

                        case "FirmwareVersionRuleContext":
                            // newValue.ToString() throws on null, and the catch turns that into a
                            // false response.
                            responseToSend.Success = ExecuteFirmwareVersionRuleContext(newValue.ToString());
                            break;

                        case "ReferenceRuleContext":
                            responseToSend.Success = ExecuteReferenceRuleContext(newValue.ToString());
                            break;

                        case "MaxCurrentRuleContext":
                            responseToSend.Success = ExecuteMaxCurrentRuleContext(newValue.ToString());
                            break;

                        case "SearchReferenceRuleContext":
                            responseToSend.Success = ExecuteSearchReferenceRuleContext(newValue.ToString());
                            break;

                        case "CreateTopologyBtnStateMgmt":
                            // A non-bool newValue throws on the unboxing cast, which leaves
                            // Success false.
                            SetTopologyOkButtonState((bool)newValue);
                            responseToSend.Success = true;
                            break;

                        case "UpdateValueToModel":
                            UpdateValueToModel();
                            break;

                        case "ShowPartialFactorySettingSafetyDialogue":
                            responseToSend.Success = ShowPartialFactorySettingSafetyDialogue((bool)newValue);
                            break;

                        default:
                            responseToSend = base.SetInfoIdValue(infoId, newValue) as SetInfoRsp;
                            break;
                    }
                }
            }
            catch (Exception)
            {

            }
            return responseToSend;
        }

        /// <summary>
        /// Forwards only non-empty ids to the base. An empty id or an exception returns the initial
        /// GetInfoRsp.
        /// </summary>
        protected override UiResponseMessage GetInfoIdValue(string infoId)
        {
            UiResponseMessage responseToSend = new GetInfoRsp(panelId) { InfoId = infoId };
            try
            {
                if (!string.IsNullOrEmpty(infoId))
                {
                    responseToSend = base.GetInfoIdValue(infoId);
                }
            }
            catch (Exception)
            {

            }
            return responseToSend;
        }

        #endregion


        #region Private Method

        /// <summary>
        /// Replaces the model and the factory, giving the factory the collection loaded just
        /// before.
        /// </summary>
        private void InitializeRulesFactory()
        {
            _currentTopologyModel = new TopologyModel();
            _ruleEngineInstance = new ReferenceFilteringRulesFactory(_currentTopologyModel, _firmwareReferenceCollectionObj);
        }

        /// <summary>
        /// The three methods below follow the same pattern. An unchanged value returns false and
        /// skips the rule; otherwise the model field is set first so the rule sees it. E.g. a
        /// current "V1" with a new "V1" gives false, while a new "V2" is stored and the rule runs.
        /// </summary>
        private bool ExecuteFirmwareVersionRuleContext(string newValue)
        {
            bool isUpdated = true;
            if (newValue == _currentTopologyModel.CurrentFirmwareVersion)
            {
                isUpdated = false;
            }
            else
            {
                _currentTopologyModel.CurrentFirmwareVersion = newValue;
                ExecuteRuleContext("FirmwareVersionRuleContext");
            }
            return isUpdated;
        }

        private bool ExecuteReferenceRuleContext(string newValue)
        {
            bool isUpdated = true;
            if (newValue == _currentTopologyModel.CurrentReference)
            {
                isUpdated = false;
            }
            else
            {
                _currentTopologyModel.CurrentReference = newValue;
                ExecuteRuleContext("ReferenceRuleContext");
            }
            return isUpdated;
        }

        private bool ExecuteSearchReferenceRuleContext(string newValue)
        {
            bool isUpdated = true;
            if (newValue == _currentTopologyModel.SearchedText)
            {
                isUpdated = false;
            }
            else
            {
                _currentTopologyModel.SearchedText = newValue;
                ExecuteRuleContext("SearchReferenceRuleContext");
            }
            return isUpdated;
        }

        private bool ExecuteMaxCurrentRuleContext(string newValue)
        {
            bool isUpdated = true;
            if (newValue == _currentTopologyModel.CurrentMaxCurrent)
            {
                isUpdated = false;
            }
            else
            {
                _currentTopologyModel.CurrentMaxCurrent = newValue;
                ExecuteRuleContext("MaxCurrentRuleContext");
            }
            return isUpdated;
        }

        /// <summary>
        /// Does nothing when the factory or its manager is missing. Otherwise it runs the named
        /// context and sends the whole model object to the HMI under the same id, so the HMI sees
        /// every list after any rule.
        /// </summary>
        private void ExecuteRuleContext(string ruleContext)
        {
            RulesManager manager = _ruleEngineInstance?.GetRulesManager();
            if (manager != null)
            {
                manager.ExecuteRuleContext(ruleContext);
                SendInfoToHmi(ruleContext, _currentTopologyModel);
            }
        }

        private void SetTopologyOkButtonState(bool buttonState)
        {
            _topologyBtnState?.ChangeFrom(this, buttonState);
        }

        /// <summary>
        /// Enables the OK button when the protocol value is non-empty and disables it when the
        /// value is empty.
        /// </summary>
        private void CurrentComProtocol_ValueChanged(object sender, IAttribute attribute)
        {
            if (attribute != null)
            {
                SetTopologyOkButtonState(attribute.AsString() != string.Empty);
            }
        }

        /// <summary>
        /// Requires _environmentPm while the attribute is not yet cached. A missing attribute sends
        /// an empty name.
        /// </summary>
        private void UpdateDeviceName()
        {
            string deviceName = string.Empty;

            if (_attributeDeviceName == null)
            {
                _attributeDeviceName = _environmentPm.GetElement("MDL#Environment|CFG#ProjectInformation|ATB#DeviceName") as IAttribute;
            }

            if (_attributeDeviceName != null)
            {
                deviceName = _attributeDeviceName.AsString();
            }

            SendInfoToHmi("GetDeviceName", deviceName);
        }

        /// <summary>
        /// Sends false for the plus control interface without checking anything. Otherwise it sends
        /// whether the control parameters attribute holds a non-empty string.
        /// </summary>
        private void UpdateControlParamStatus()
        {
            bool isControlParamExists = false;

            // check if the control iterface is not plus variant
            // pull the control parameters and check if it is loaded

            if (!kernel.IsControlInterfacePlus)
            {
                isControlParamExists = IsControlParameterExists();
            }

            SendInfoToHmi("ControlParameterStatus", isControlParamExists);
        }

        private bool IsControlParameterExists()
        {
            // A missing attribute gives null, which counts as absent.
            string controlParameters = (_environmentPm.GetElement("MDL#Environment|CFG#ApplicativeStates|ATB#ControlParameters") as IAttribute)?.AsString();

            return !string.IsNullOrEmpty(controlParameters);

        }

        /// <summary>
        /// Replaces the shared collection. A factory built earlier keeps the old one, so this
        /// method runs before InitializeRulesFactory.
        /// </summary>
        private void LoadFirmwareReferenceCollection()
        {
            IReadFirmwareReferenceConfiguration firmwareConfigInstance = new ReadFirmwareReferenceConfiguration(kernel);
            _firmwareReferenceCollectionObj = firmwareConfigInstance.LoadFirmwareReferenceConfiguration();
        }

        /// <summary>
        /// Method to raise event to notify HMI
        /// </summary>
        /// <param name="infoId"></param>
        /// <param name="newValue"></param>
        private void SendInfoToHmi(string infoId, object newValue)
        {
            EventInfo eventInfo = new EventInfo(panelId) { InfoId = infoId, Value = newValue };
            NotifyHMIEventOccured(new UiEventMessage[] { eventInfo });
        }

        /// <summary>
        /// Writes only when topologyPM and the temporary parameter exist. Each attribute is written
        /// only if it exists and the model value is non-empty, so blank selections keep the stored
        /// values. The cached device name attribute is written without that check.
        /// </summary>
        private void UpdateValueToModel()
        {
            if (topologyPM != null)
            {
                IParameter driveIdentification = topologyPM.GetElement(PathTempDriveIdentification) as IParameter;

                if (driveIdentification != null)
                {
                    IExtendedAttribute driveReference = driveIdentification.GetAttribute(SelectedReferencePath);
                    IExtendedAttribute displayedReference = driveIdentification.GetAttribute(SelectedDisplayedReferencePath);
                    IExtendedAttribute driveFirmwareVersion = driveIdentification.GetAttribute(SelectedFirmwareVersion);
                    IExtendedAttribute driveNominalCurrent = driveIdentification.GetAttribute(SelectedNominalCurrent);

                    if (driveReference != null && !string.IsNullOrEmpty(_currentTopologyModel.CurrentReference)
                                                                                && driveReference != null)
                    {
                        (driveReference as IAttribute).ChangeFrom(this, _currentTopologyModel.CurrentReference, true);
                    }

                    // The displayed reference mirrors the reference. Writing it is the step that
                    // blanks the card info in modify mode.
                    if (displayedReference != null && driveReference != null && !string.IsNullOrEmpty(_currentTopologyModel.CurrentReference))
                    {

                        // set displayed reference path
                        (displayedReference as IAttribute)?.ChangeFrom(this, _currentTopologyModel.CurrentReference, true);

                        UpdateStructureDataInformation();
                    }

                    if (driveFirmwareVersion != null && !string.IsNullOrEmpty(_currentTopologyModel.CurrentFirmwareVersion)
                                                                                && driveFirmwareVersion != null)
                    {
                        (driveFirmwareVersion as IAttribute).ChangeFrom(this, _currentTopologyModel.CurrentFirmwareVersion, true);
                    }

                    if (driveNominalCurrent != null && !string.IsNullOrEmpty(_currentTopologyModel.CurrentMaxCurrent)
                                                                                && driveNominalCurrent != null)
                    {
                        (driveNominalCurrent as IAttribute).ChangeFrom(this, _currentTopologyModel.CurrentMaxCurrent, true);
                    }
                    _attributeDeviceName?.ChangeFrom(this, _currentTopologyModel.DeviceName, true);
                }
            }
        }

        /// <summary>
        /// Runs its updates only after modify mode was prepared. It blanks the version, serial
        /// number and checksum for cards 1, 2, 8 and 3 in the current drive identification.
        /// </summary>
        private void UpdateStructureDataInformation()
        {
            if (_isModifyTopologyapplied > 0)
            {
                UpdateParameter("Drive_Internal Card 1 Info.Version", string.Empty);
                UpdateParameter("Drive_Internal Card 1 Info.SerialNumber", string.Empty);
                UpdateParameter("Drive_Internal Card 1 Info.Checksum", string.Empty);

                UpdateParameter("Drive_Internal Card 2 Info.Version", string.Empty);
                UpdateParameter("Drive_Internal Card 2 Info.SerialNumber", string.Empty);
                UpdateParameter("Drive_Internal Card 2 Info.Checksum", string.Empty);

                UpdateParameter("Drive_Internal Card 8 Info.Version", string.Empty);
                UpdateParameter("Drive_Internal Card 8 Info.SerialNumber", string.Empty);
                UpdateParameter("Drive_Internal Card 8 Info.Checksum", string.Empty);

                UpdateParameter("Drive_Internal Card 3 Info.Version", string.Empty);
                UpdateParameter("Drive_Internal Card 3 Info.SerialNumber", string.Empty);
                UpdateParameter("Drive_Internal Card 3 Info.Checksum", string.Empty);
            }
        }

        /// <summary>
        /// Skips the update without notice when the current drive identification or the named
        /// attribute is missing.
        /// </summary>
        private void UpdateParameter(string attributeName, object value)
        {
            if (driveIdentificationInformation != null)
            {
                IAttribute attribute = driveIdentificationInformation.GetAttribute(attributeName);
                if (attribute != null)
                {
                    attribute.ChangeFrom(this, value, true);
                }
            }
        }

        /// <summary>
        /// Asks the base for "CreationModeActivated". A missing response or value counts as false,
        /// and a non-bool value throws on the cast.
        /// </summary>
        private bool IsCreationModeActivated()
        {
            bool isCreationModeActivated = false;
            GetInfoRsp response = GetInfoIdValue("CreationModeActivated") as GetInfoRsp;
            object value = response?.Value;
            if (value != null)
            {
                isCreationModeActivated = (bool)value;
            }
            return isCreationModeActivated;
        }

        /// <summary>
        /// Copies the stored reference, firmware version and nominal current into the Previous
        /// fields. It then replays the firmware rule before the reference rule, so the reference
        /// list is built for the stored firmware before the stored reference is applied. The max
        /// current is only recorded, not applied. Finally the HMI receives the previous reference
        /// for its label. topologyPM must not be null.
        /// </summary>
        private void PrepareForModifyTopology()
        {
            IParameter driveIdentification = topologyPM.GetElement(PathTempDriveIdentification) as IParameter;

            if (driveIdentification != null)
            {
                IExtendedAttribute driveReference = driveIdentification.GetAttribute(SelectedReferencePath);
                _currentTopologyModel.PreviousReference = (driveReference as IAttribute)?.AsString();

                IExtendedAttribute driveFirmwareVersion = driveIdentification.GetAttribute(SelectedFirmwareVersion);
                _currentTopologyModel.PreviousFirmwareVersion = (driveFirmwareVersion as IAttribute)?.AsString();

                IExtendedAttribute driveNominalCurrent = driveIdentification.GetAttribute(SelectedNominalCurrent);
                _currentTopologyModel.PreviousMaxCurrent = (driveNominalCurrent as IAttribute)?.AsString();

                ExecuteFirmwareVersionRuleContext(_currentTopologyModel.PreviousFirmwareVersion);
                ExecuteReferenceRuleContext(_currentTopologyModel.PreviousReference);

                SendInfoToHmi("UpdateLabelForModifyTopology",
                    _currentTopologyModel.PreviousReference);
            }
        }

        /// <summary>
        /// Shows the confirmation dialog and returns true unless the function manager is missing or
        /// the first result equals "0". When confirmed and the firmware was modified, it sets
        /// ModeChangingBetweenStandardAndExpert on the system device.
        /// </summary>
        private bool ShowPartialFactorySettingSafetyDialogue(bool isFirmwareModified)
        {
            bool isFactorySettingPerformed = false;
            string yesFlagValue = "0";
            object[] askForFactorySettingResult = null;

            string functionManagerName = string.Concat(kernel.DomainId, "#FunctionModule#FunctionModule.DD.UserFunctions");
            FunctionsManagerBrick functionsManagerBrick = kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(functionManagerName);
            if (functionsManagerBrick != null)
            {
                askForFactorySettingResult = functionsManagerBrick.DisplayComplexDialogBoxNoBorder("ModifyTopologySafetyDialogBox", new object[] { false, RENLAVO.FM.MsgStyle.OkCancel });
            }

            if (askForFactorySettingResult != null)
            {
                // Any first result other than "0" counts as confirmation. The result array must
                // hold at least one element.
                if (askForFactorySettingResult[0].ToString() != yesFlagValue)
                {
                    if (isFirmwareModified)
                    {
                        SystemDeviceBrick systemDeviceObj = systemDevice as SystemDeviceBrick;
                        if (systemDeviceObj != null)
                        {
                            systemDeviceObj.ModeChangingBetweenStandardAndExpert = true;
                        }
                    }
                    isFactorySettingPerformed = true;
                }
            }
            return isFactorySettingPerformed;
        }

        #endregion
    }
}
