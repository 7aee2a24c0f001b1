/*
 * Presenter behind the create and modify topology panel. It answers HMI requests by info id,
 * drives the reference filtering rule engine over one shared topology model, and writes the final
 * selections into the topology parameter model. InitializePresenter loads the firmware reference
 * configuration, builds the model and rule factory, and runs the reset context. It then pushes the
 * device name and control parameter status to the HMI, and outside creation mode it replays the
 * stored selections. Each selection request changes one model field, runs the matching context and
 * sends the whole model back to the HMI.
 */
using System;
using System.Collections.Generic;
using ATS48PlusDtmKernelPresenters.ReferenceFilterRules.RuleFactory;
using ATS48PlusDtmModel;
using ATS48PlusDtmModel.TopologyDataModel;
using CommonDtmShared;
using RENLAVO.FM;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using GUIDeviceLibrary.TopologyPanel2;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using RuleEngine;
using UIMessagesLibrary.UISpecificMessages;
using TopologyModel = AtsOptimumDtmModel.AtsOptimumDtmTopologyModel;

namespace ATS48PlusDtmKernelPresenters.TopologyPanel.CreateTopology
{
    internal class Ats48PlusTopologyBusinessPresenter : TopologyBusinessPresenter
    {
        #region Private Variables

        #region Attributes & Parameters & Parameters Managers
        /// <summary>
        /// Device name attribute cached on first lookup in UpdateDeviceName, and written back from
        /// the model in UpdateValueToModel.
        /// </summary>
        private IAttribute _attributeDeviceName;
        private ParametersManagerBrick _environmentPm;
        /// <summary>
        /// Subscribed to in InitializePresenter and unsubscribed from in ReleasePresenter.
        /// </summary>
        private IAttribute _currentCommProtocolAttribute;
        private ParametersManagerBrick _pmBrickObj;
        private FirmwareReferenceInfoCollection _firmwareReferenceCollectionObj;
        /// <summary>
        /// Null until InitializeRulesFactory runs; while it is null, ExecuteRuleContext does
        /// nothing.
        /// </summary>
        private IRuleEngineFactory _ruleEngineInstance;
        /// <summary>
        /// The single model instance shared with every rule, so the values the rules write are the
        /// ones this class reads back and sends to the HMI.
        /// </summary>
        private TopologyModel _currentTopologyModel;
        #endregion

        /// <summary>
        /// Set to false at start, then driven by protocol changes and by CreateTopologyBtnStateMgmt
        /// requests.
        /// </summary>
        private IAttribute _topologyBtnState;
        #endregion

        #region Constants
        /// <summary>
        /// Read both for the change subscription and for the IsCommunicationProtocolExists check.
        /// </summary>
        private const string CurrentCommProtocol = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentCommProtocol";
        private const string topologyProviderPath = "ATS48Plus#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel";
        private const string extraDataParameterModelPath = "ATS48Plus#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        /// <summary>
        /// Parameter that holds the attributes named by the Selected* constants and by the option
        /// board 1 info and fieldbus constants below.
        /// </summary>
        private const string PathTempDriveIdentification = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification";
        private const string SelectedReferencePath = "Drive_Reference";
        private const string SelectedFirmwareVersion = "Drive_Firmware Version";
        private const string SelectedNominalCurrent = "Drive_Nominal Current";
        private const string SelectedDisplayedReferencePath = "Drive_Displayed Reference";
        /// <summary>
        /// A full path read from topologyPM directly, not an attribute of the identification
        /// parameter.
        /// </summary>
        private const string Ob1SelectedItemPath = "MDL#Topology|CFG#OB1_Temp|PRM#OB1_Identification|ATB#OB1_Name";
        private const string Ob1Checksum = "Drive_Option Board 1 Info.Checksum";
        private const string Ob1SerialNumber = "Drive_Option Board 1 Info.SerialNumber";
        private const string Ob1Version = "Drive_Option Board 1 Info.Version";
        private const string AttributeOb1FieldbusAddress = "Drive_Option Board 1 Fieldbus Address";
        private const string AttributeOb1Fieldbus = "Drive_Option Board 1 Fieldbus";
        #endregion

        #region Base Class Overrides

        public override bool InitializePresenter(string panelID)
        {
            base.InitializePresenter(panelID);

            bool retVal = false;
            try
            {
                if (!string.IsNullOrEmpty(panelID))
                {
                    panelId = panelID;

                    if (kernel != null)
                    {
                        // Both bricks must be fetched before the steps below, which read from
                        // them.
                        _environmentPm = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(extraDataParameterModelPath);
                        _pmBrickObj = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(topologyProviderPath);

                        // Must run before the factory is built, because the factory hands this
                        // collection to every rule when it is constructed.
                        LoadFirmwareReferenceCollection();

                        //For Filtering Rules
                        InitializeRulesFactory();
                        // Runs the reset context on the fresh model, so the HMI receives the
                        // model's starting state before any selection.
                        ExecuteRuleContext("ResetTopologyRuleContext");

                        UpdateDeviceName();

                        UpdateControlParamStatus();

                        if (_environmentPm != null)
                        {
                            _topologyBtnState = _environmentPm.GetElement("MDL#Environment|CFG#ApplicativeStates|PRM#Topology_OK_Button_State|ATB#value") as IAttribute;
                            // The OK button starts disabled; CurrentComProtocol_ValueChanged or an
                            // HMI request enables it later.
                            _topologyBtnState?.ChangeFrom(this, false);

                            _currentCommProtocolAttribute = _environmentPm.GetElement(CurrentCommProtocol) as IAttribute;

                            if (_currentCommProtocolAttribute != null)
                            {
                                _currentCommProtocolAttribute.ValueChanged += CurrentComProtocol_ValueChanged;
                            }
                        }

                        // In modify mode, the values already stored in the topology are replayed
                        // into the model.
                        if (!IsCreationModeActivated() && _currentTopologyModel != null)
                        {
                            PrepareForModifyTopology();
                        }

                        // Reached only when panelID is non-empty and kernel exists. An exception
                        // raised earlier is swallowed, and the method then returns false.
                        retVal = true;
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return retVal;
        }

        public override bool ReleasePresenter()
        {
            // Removes the handler added in InitializePresenter, so the attribute no longer calls
            // back into this presenter.
            if (_currentCommProtocolAttribute != null)
            {
                _currentCommProtocolAttribute.ValueChanged -= CurrentComProtocol_ValueChanged;
            }
            base.ReleasePresenter();
            return true;
        }

        protected override UiResponseMessage SetInfoIdValue(string infoId, object newValue)
        {
            // Success starts false and must be set by a case. An exception caught below leaves
            // Success at whatever value it held at that point.
            var setInfoResponse = new SetInfoRsp(panelId) { InfoId = infoId, Success = false };

            try
            {
                if (!string.IsNullOrEmpty(infoId))
                {
                    switch (infoId)
                    {
                        //Filter Rule Engine..
                        case "ResetTopologyRuleContext":
                            // Reset runs unconditionally, unlike the other contexts, which run
                            // only when their value changes.
                            ExecuteRuleContext(infoId);
                            setInfoResponse.Success = true;
                            break;
                        case "FirmwareVersionRuleContext":
                            // newValue is converted to a string, so a null newValue throws and the
                            // response stays unsuccessful.
                            setInfoResponse.Success = ExecuteFirmwareVersionRuleContext(newValue.ToString());
                            break;
                        case "ReferenceRuleContext":
                            setInfoResponse.Success = ExecuteReferenceRuleContext(newValue.ToString());
                            break;
                        case "MaxCurrentRuleContext":
                            setInfoResponse.Success = ExecuteMaxCurrentRuleContext(newValue.ToString());
                            break;
                        case "SearchReferenceRuleContext":
                            setInfoResponse.Success = ExecuteSearchReferenceRuleContext(newValue.ToString());
                            break;
                        case "OptionBoardRuleContext":
                            setInfoResponse.Success = ExecuteOptionBoardRuleContext(newValue.ToString());
                            break;
                        case "CreateTopologyBtnStateMgmt":
                            // newValue must be a boxed bool; otherwise the cast throws and the
                            // exception is caught.
                            SetTopologyOkButtonState((bool)newValue);
                            setInfoResponse.Success = true;
                            break;
                        case "UpdateValueToModel":
                            UpdateValueToModel();
                            break;
                        case "ShowPartialFactorySettingSafetyDialogue":
                            setInfoResponse.Success = ShowPartialFactorySettingSafetyDialogue((bool)newValue);
                            break;
                        default:
                            // Unknown ids are passed to the base presenter.
                            setInfoResponse = base.SetInfoIdValue(infoId, newValue) as SetInfoRsp;
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return setInfoResponse;
        }

        protected override UiResponseMessage GetInfoIdValue(string infoId)
        {
            var getInfoResponse = new GetInfoRsp(panelId) { InfoId = infoId };
            try
            {
                if (!string.IsNullOrEmpty(infoId))
                {
                    switch (infoId)
                    {
                        case "IsCommunicationProtocolExists":
                            getInfoResponse.Value = CheckForCurrentCommunicationProtocol();
                            break;
                        case "GetListOfValuesForOb1":
                            getInfoResponse.Value = GetOptionBoard1SupportedValues();
                            break;
                        case "GetSingleEntryPointStatus":
                            getInfoResponse.Value = GetSepStatus();
                            break;
                        case "GetControlParameterStatus":
                            // Answered straight from the kernel flag, without the
                            // ControlParameters attribute check that UpdateControlParamStatus
                            // makes.
                            getInfoResponse.Value = kernel.IsControlInterfacePlus;
                            break;
                        default:
                            getInfoResponse = base.GetInfoIdValue(infoId) as GetInfoRsp;
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
            return getInfoResponse;
        }
        #endregion

        #region Rule Engine

        private void InitializeRulesFactory()
        {
            // Creates a new model on every call, so calling this again discards any earlier
            // selections.
            _currentTopologyModel = new TopologyModel();
            _ruleEngineInstance = new ReferenceFilteringRulesFactory(_currentTopologyModel, _firmwareReferenceCollectionObj);
        }

        private bool ExecuteFirmwareVersionRuleContext(string newValue)
        {
            var executionResult = false;

            // A value equal to the stored one skips both the rule run and the HMI notification.
            // For example, choosing the same firmware twice runs the context once.
            if (newValue != _currentTopologyModel.CurrentFirmwareVersion)
            {
                _currentTopologyModel.CurrentFirmwareVersion = newValue;
                ExecuteRuleContext("FirmwareVersionRuleContext");
            }

            return executionResult;
        }

        private bool ExecuteReferenceRuleContext(string newValue)
        {
            var executionResult = false;

            if (newValue != _currentTopologyModel.CurrentReference)
            {
                _currentTopologyModel.CurrentReference = newValue;
                ExecuteRuleContext("ReferenceRuleContext");
            }

            return executionResult;
        }

        private bool ExecuteOptionBoardRuleContext(string newValue)
        {
            var executionResult = false;

            // Returns true only when the option card changed and the context ran; the search and
            // max current methods below follow the same rule.
            if (newValue != _currentTopologyModel.CurrentOptionCard)
            {
                _currentTopologyModel.CurrentOptionCard = newValue;
                ExecuteRuleContext("OptionBoardRuleContext");
                executionResult = true;
            }

            return executionResult;
        }

        private bool ExecuteSearchReferenceRuleContext(string newValue)
        {
            var executionResult = false;

            if (newValue != _currentTopologyModel.SearchedText)
            {
                _currentTopologyModel.SearchedText = newValue;
                ExecuteRuleContext("SearchReferenceRuleContext");
                executionResult = true;
            }

            return executionResult;
        }

        private bool ExecuteMaxCurrentRuleContext(string newValue)
        {
            var executionResult = false;

            if (newValue != _currentTopologyModel.CurrentMaxCurrent)
            {
                _currentTopologyModel.CurrentMaxCurrent = newValue;
                ExecuteRuleContext("MaxCurrentRuleContext");
                executionResult = true;
            }

            return executionResult;
        }

        /// <summary>
        /// Shared by every Execute* method and by the reset request.
        /// </summary>
        private void ExecuteRuleContext(string ruleContext)
        {
            var rulesManager = _ruleEngineInstance?.GetRulesManager();

            if (rulesManager != null)
            {
                rulesManager.ExecuteRuleContext(ruleContext);
                // Sends the whole model with the context name as info id, so the HMI can tell
                // which selection triggered the update.
                SendInfoToHmi(ruleContext, _currentTopologyModel);
            }
        }
        #endregion

        /// <summary>
        /// use to set topology ok button state true or false
        /// </summary>
        /// <param name="buttonState"></param>

        private void SetTopologyOkButtonState(bool buttonState)
        {
            _topologyBtnState?.ChangeFrom(this, buttonState);
        }

        /// <summary>
        /// attribute value changed event, to update the topology ok button state from the current communication protocol
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="attribute"></param>
        private void CurrentComProtocol_ValueChanged(object sender, IAttribute attribute)
        {
            if (attribute != null)
            {
                var currentAddress = attribute.AsString();
                // Any value other than an empty string enables OK, including null, because null !=
                // string.Empty; an empty protocol disables it.
                SetTopologyOkButtonState(currentAddress != string.Empty);
            }
        }

        /// <summary>
        /// function use to load configured device name from DD package
        /// </summary>

        private void UpdateDeviceName()
        {
            string deviceName = string.Empty;
            // Looked up only once; later calls reuse the cached attribute.
            if (_attributeDeviceName == null)
            {
                _attributeDeviceName = _environmentPm.GetElement("MDL#Environment|CFG#ProjectInformation|ATB#DeviceName") as IAttribute;
            }

            if (_attributeDeviceName != null)
            {
                deviceName = _attributeDeviceName.AsString();
            }

            // Sends an empty name when the attribute is missing.
            SendInfoToHmi("GetDeviceName", deviceName);
        }

        /// <summary>
        /// function use to update the existance of control parameter
        /// </summary>

        private void UpdateControlParamStatus()
        {
            var paramStatus = false;
            // When the control interface flag is set, the status is reported as false without
            // checking the attribute.
            if (!kernel.IsControlInterfacePlus)
            {
                paramStatus = IsControlParameterExists();
            }
            SendInfoToHmi("ControlParameterStatus", paramStatus);
        }

        /// <summary>
        /// function used to check the existance of control parameter
        /// </summary>
        /// <returns></returns>

        private bool IsControlParameterExists()
        {
            var result = false;
            var controlParameter = _environmentPm.GetElement("MDL#Environment|CFG#ApplicativeStates|ATB#ControlParameters") as IAttribute;
            var parameterValue = controlParameter?.AsString();
            // The parameter counts as existing only when the attribute is present and its value is
            // non-empty.
            if (!string.IsNullOrEmpty(parameterValue))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// function to check for current communication protocol if exists
        /// </summary>

        private bool CheckForCurrentCommunicationProtocol()
        {
            var result = false;

            if (_environmentPm.GetElement(CurrentCommProtocol) is IAttribute currentComProtocol)
            {
                // True only for one of three fixed identifiers, compared ignoring case; a missing
                // attribute gives false.
                if (currentComProtocol.AsString().Equals("6cd80f51-019d-4e60-aeac-b10144943b4b", StringComparison.InvariantCultureIgnoreCase) ||
                    currentComProtocol.AsString().Equals("59629a41-285f-11db-a98b-0800200c9a66", StringComparison.InvariantCultureIgnoreCase) ||
                    currentComProtocol.AsString().Equals("5ACF9421-8950-4D76-845D-0DBA019A4944", StringComparison.InvariantCultureIgnoreCase))
                {
                    result = true;
                }
            }

            return result;
        }

        private void LoadFirmwareReferenceCollection()
        {
            IReadFirmwareReferenceConfiguration readfirmwareRefVersion = new ReadFirmwareReferenceConfiguration(kernel);
            // The as cast yields null when the loader returns another type, and the rules then
            // receive a null collection.
            _firmwareReferenceCollectionObj = readfirmwareRefVersion.LoadFirmwareReferenceConfiguration() as FirmwareReferenceInfoCollection;
        }

        private List<string> GetOptionBoard1SupportedValues()
        {
            // Reads from the topology provider brick fetched in InitializePresenter.
            return new OptionBoardManager(_pmBrickObj).GetSupportedValuesForOb1();
        }

        private void SendInfoToHmi(string infoId, object newValue)
        {
            // Wraps one event in the array form that NotifyHMIEventOccured takes.
            var eventToHmi = new EventInfo(panelId) { InfoId = infoId, Value = newValue };

            var uiEvents = new UiEventMessage[] { eventToHmi };
            NotifyHMIEventOccured(uiEvents);
        }

        private bool GetSepStatus()
        {
            var result = false;
            // Returns false when there is no kernel.
            if (kernel != null)
            {
                result = new SingleEntryPointInformation(kernel).DisplaySingleEntryPointInformation();
            }
            return result;
        }

        /// <summary>
        /// Get the IParameter for particular path and set the values
        /// </summary>
        private void UpdateValueToModel()
        {
            // Commits the model's selections. Each value is written with forceChange only when it
            // is non-empty, so a selection that was never made keeps the stored attribute value.
            if (topologyPM != null)
            {
                if (topologyPM.GetElement(PathTempDriveIdentification) is IParameter tempParameter)
                {
                    var referenceAttribute = tempParameter.GetAttribute(SelectedReferencePath);
                    var displayedReferenceAttribute = tempParameter.GetAttribute(SelectedDisplayedReferencePath);
                    var firmwareVersionAttribute = tempParameter.GetAttribute(SelectedFirmwareVersion);
                    var nominalCurrentAttribute = tempParameter.GetAttribute(SelectedNominalCurrent);
                    var ob1Attribute = topologyPM.GetElement(Ob1SelectedItemPath) as IAttribute;

                    if (referenceAttribute != null && !string.IsNullOrEmpty(_currentTopologyModel.CurrentReference) && referenceAttribute != null)
                    {
                        referenceAttribute.ChangeFrom(this, _currentTopologyModel.CurrentReference, forceChange: true);
                    }

                    if (displayedReferenceAttribute != null && referenceAttribute != null && !string.IsNullOrEmpty(_currentTopologyModel.CurrentReference) && displayedReferenceAttribute != null)
                    {
                        // The displayed reference receives the same value as the reference.
                        displayedReferenceAttribute.ChangeFrom(this, _currentTopologyModel.CurrentReference, forceChange: true);
                    }

                    if (firmwareVersionAttribute != null && !string.IsNullOrEmpty(_currentTopologyModel.CurrentFirmwareVersion))
                    {
                        if (firmwareVersionAttribute != null)
                        {
                            firmwareVersionAttribute.ChangeFrom(this, _currentTopologyModel.CurrentFirmwareVersion, forceChange: true);
                        }

                        // A firmware that differs from the one read in PrepareForModifyTopology
                        // clears the info for both internal card 1 and internal card 2. Within
                        // this class, PreviousFirmwareVersion is set only there.
                        if (_currentTopologyModel.CurrentFirmwareVersion != _currentTopologyModel.PreviousFirmwareVersion)
                        {
                            ClearControlBoardInformation(tempParameter);
                            ClearPowerBoardInformation(tempParameter);
                        }
                    }

                    if (nominalCurrentAttribute != null && !string.IsNullOrEmpty(_currentTopologyModel.CurrentMaxCurrent) && nominalCurrentAttribute != null)
                    {
                        // The nominal current attribute takes the model's CurrentMaxCurrent.
                        nominalCurrentAttribute.ChangeFrom(this, _currentTopologyModel.CurrentMaxCurrent, forceChange: true);
                    }

                    // Only the text before the first '(' is stored, trimmed, so "X (Y)" becomes
                    // "X". That text is compared with PreviousOptionCard, which is trimmed the
                    // same way, so reselecting the stored board keeps its details.
                    if (ob1Attribute != null && !string.IsNullOrEmpty(_currentTopologyModel.CurrentOptionCard)
                                              && _currentTopologyModel.CurrentOptionCard.Split('(')[0].Trim() != _currentTopologyModel.PreviousOptionCard)
                    {
                        ob1Attribute.ChangeFrom(this, _currentTopologyModel.CurrentOptionCard.Split('(')[0].Trim(), forceChange: true);
                        ClearOptionBoardInformation(tempParameter);
                    }

                    // Writes back only if UpdateDeviceName found the attribute.
                    _attributeDeviceName?.ChangeFrom(this, _currentTopologyModel.DeviceName, forceChange: true);
                }
            }
        }

        /// <summary>
        /// Blanks the version, serial number and checksum of internal card 1; attributes that are
        /// not present are skipped.
        /// </summary>
        private void ClearControlBoardInformation(IParameter identificationParameter)
        {
            var internalCardVersion = identificationParameter.GetAttribute("Drive_Internal Card 1 Info.Version");
            var serialNumber = identificationParameter.GetAttribute("Drive_Internal Card 1 Info.SerialNumber");
            var optionCardChecksum = identificationParameter.GetAttribute("Drive_Internal Card 1 Info.Checksum");
            if (internalCardVersion != null)
                internalCardVersion.ChangeFrom(this, string.Empty, forceChange: true);
            if (serialNumber != null)
                serialNumber.ChangeFrom(this, string.Empty, forceChange: true);
            if (optionCardChecksum != null)
                optionCardChecksum.ChangeFrom(this, string.Empty, forceChange: true);
        }

        /// <summary>
        /// Same as ClearControlBoardInformation, but for internal card 2.
        /// </summary>
        private void ClearPowerBoardInformation(IParameter identificationParameter)
        {
            var internalCardVersion = identificationParameter.GetAttribute("Drive_Internal Card 2 Info.Version");
            var serialNumber = identificationParameter.GetAttribute("Drive_Internal Card 2 Info.SerialNumber");
            var optionCardChecksum = identificationParameter.GetAttribute("Drive_Internal Card 2 Info.Checksum");
            if (internalCardVersion != null)
                internalCardVersion.ChangeFrom(this, string.Empty, forceChange: true);
            if (serialNumber != null)
                serialNumber.ChangeFrom(this, string.Empty, forceChange: true);
            if (optionCardChecksum != null)
                optionCardChecksum.ChangeFrom(this, string.Empty, forceChange: true);
        }

        private void ClearOptionBoardInformation(IParameter identificationParameter)
        {
            var optionCardChecksum = identificationParameter.GetAttribute(Ob1Checksum);
            var optionCardSerialNumber = identificationParameter.GetAttribute(Ob1SerialNumber);
            var optionCardVersion = identificationParameter.GetAttribute(Ob1Version);
            var fieldBusAddress = identificationParameter.GetAttribute(AttributeOb1FieldbusAddress);
            var fieldBus = identificationParameter.GetAttribute(AttributeOb1Fieldbus);

            if (optionCardVersion != null)
                optionCardVersion.ChangeFrom(this, string.Empty, forceChange: true);
            if (optionCardSerialNumber != null)
                optionCardSerialNumber.ChangeFrom(this, string.Empty, forceChange: true);
            if (fieldBusAddress != null)
                fieldBusAddress.ChangeFrom(this, string.Empty, forceChange: true);
            if (optionCardChecksum != null)
                optionCardChecksum.ChangeFrom(this, string.Empty, forceChange: true);
            // The fieldbus itself is cleared only when the full current option card text is None,
            // ignoring case; the other fields are cleared on every call.
            if (_currentTopologyModel?.CurrentOptionCard?.Equals("None", StringComparison.InvariantCultureIgnoreCase) == true && fieldBus != null)
                fieldBus.ChangeFrom(this, string.Empty, forceChange: true);
        }

        private bool IsCreationModeActivated()
        {
            // True only when the base presenter reports a boolean true for CreationModeActivated.
            return (bool?)((GetInfoRsp)base.GetInfoIdValue("CreationModeActivated"))?.Value == true;
        }

        private void PrepareForModifyTopology()
        {
            // Nothing is replayed when the identification parameter is missing.
            if (topologyPM.GetElement(PathTempDriveIdentification) is IParameter tempParameter)
            {
                var referenceAttribute = tempParameter.GetAttribute(SelectedReferencePath);
                _currentTopologyModel.PreviousReference = referenceAttribute?.AsString();

                var firmwareVersionAttribute = tempParameter.GetAttribute(SelectedFirmwareVersion);
                _currentTopologyModel.PreviousFirmwareVersion = firmwareVersionAttribute?.AsString();

                var nominalCurrentAttribute = tempParameter.GetAttribute(SelectedNominalCurrent);
                _currentTopologyModel.PreviousMaxCurrent = nominalCurrentAttribute?.AsString();

                var ob1Attribute = topologyPM.GetElement(Ob1SelectedItemPath) as IAttribute;
                // Trimmed at the first '(' as in UpdateValueToModel, so the two comparisons line
                // up. Firmware is replayed first because OptionBoardRuleContext filters on the
                // model's firmware version.
                _currentTopologyModel.PreviousOptionCard = ob1Attribute?.AsString().Split('(')[0].Trim();
                //execute the rule contexts for the previously selected values
                ExecuteFirmwareVersionRuleContext(_currentTopologyModel.PreviousFirmwareVersion);
                ExecuteReferenceRuleContext(_currentTopologyModel.PreviousReference);
                ExecuteOptionBoardRuleContext(_currentTopologyModel.PreviousOptionCard);

                // The HMI receives the stored reference for the modify view's label.
                SendInfoToHmi("UpdateLabelForModifyTopology", _currentTopologyModel.PreviousReference);
            }
        }

        /// <summary>
        /// This function will display a safety dialogue box on UI meassage request for modify , This function takes bool as isFirmwareModified to check
        /// wether, is the firmware was modified or Not
        /// </summary>
        /// <param name="isFirmwareModified"></param>
        /// <returns></returns>
        private bool ShowPartialFactorySettingSafetyDialogue(bool isFirmwareModified)
        {
            var result = false;
            const string cancelButtonName = "0";
            var functionModuleGET = kernel.DomainId + "#FunctionModule#FunctionModule.DD.UserFunctions";
            var funcManagerObj = kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(functionModuleGET);

            // Returns false if the function manager brick is missing, because the result is then
            // null.
            var dialogueBoxResult = funcManagerObj?.DisplayComplexDialogBoxNoBorder("ModifyTopologySafetyDialogBox", new object[] { false, MsgStyle.Warning });
            // The first element of the result is the pressed button. "0" means cancel, and any
            // other value is taken as confirmation.
            if (dialogueBoxResult != null && dialogueBoxResult[0].ToString() != cancelButtonName)
            {
                if (isFirmwareModified)
                {
                    if (systemDevice is SystemDeviceBrick systemDeviceBrick)
                    {
                        // This flag is set only for a confirmed change with modified firmware, and
                        // only when the system device is a SystemDeviceBrick.
                        systemDeviceBrick.ModeChangingBetweenStandardAndExpert = true;
                    }
                }

                result = true;
            }

            return result;
        }
    }
}
