/*
 * Runs the drive topology panel. Initialization loads the firmware reference data and builds a
 * filtering rule engine around a fresh topology model. It then pushes defaults, the device name
 * and the control parameter status to the view, and subscribes to the communication protocol
 * attribute. UI writes and queries arrive through SetInfoIdValue and GetInfoIdValue, which
 * dispatch on an info id string. Each selection setter stores the new value in the shared model,
 * runs the matching rule context and sends the whole model back. UpdateValueToModel copies the
 * model's current values into the temporary topology parameters, and InitializePresenter must run
 * first because it sets the bricks, model and factory the other calls use.
 */
using System;
using System.Collections.Generic;
using AtsOptimumDtmModel;
using AtsOptimumDtmModel.TopologyDataModel;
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

namespace AtsOptimumDtmKernelPresenters.TopologyPanel
{
    /// <summary>
    /// Drive topology panel: forwards UI choices to the filtering rules, sends the model back to
    /// the view and writes the choices into the parameter model.
    /// </summary>
    public class AtsOptimumTopologyBusinessPresenter : TopologyBusinessPresenter
    {
        /// <summary>
        /// Attribute path read on demand by CheckForCurrentCommunicationProtocol and also watched
        /// for changes, which drive the OK button state.
        /// </summary>
        private const string CurrentCommProtocol = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentCommProtocol";
        /// <summary>
        /// Parameter holding the drive identification; the four names below are attribute names
        /// looked up on it, not full element paths.
        /// </summary>
        private const string PathTempDriveIdentification = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification";
        private const string SelectedReferencePath = "Drive_Reference";
        private const string SelectedFirmwareVersion = "Drive_Firmware Version";
        private const string SelectedNominalCurrent = "Drive_Nominal Current";
        private const string SelectedDisplayedReferencePath = "Drive_Displayed Reference";

        private const string Ob1Path = "MDL#Topology|CFG#OB1_Temp|PRM#OB1_Identification|ATB#OB1_";
        /// <summary>
        /// Option board 1 attributes in the temporary topology configuration; UpdateValueToModel
        /// writes all six below, while PrepareForModifyTopology reads only the name.
        /// </summary>
        private const string Ob1SelectedItemPath = "MDL#Topology|CFG#OB1_Temp|PRM#OB1_Identification|ATB#OB1_Name";
        private const string Ob1SerialNumberPath = "MDL#Topology|CFG#OB1_Temp|PRM#OB1_Identification|ATB#OB1_SerialNumber";
        private const string Ob1VersionPath = "MDL#Topology|CFG#OB1_Temp|PRM#OB1_Identification|ATB#OB1_Version";
        private const string Ob1FieldbusAddressPath = "MDL#Topology|CFG#OB1_Temp|PRM#OB1_Identification|ATB#OB1_FieldbusAddress";
        private const string Ob1Fieldbus = "MDL#Topology|CFG#OB1_Temp|PRM#OB1_Identification|ATB#OB1_Fieldbus";
        private const string Ob1Checksum = "MDL#Topology|CFG#OB1_Temp|PRM#OB1_Identification|ATB#OB1_Checksum";

        /// <summary>
        /// Looked up and cached on the first UpdateDeviceName call, then written back by
        /// UpdateValueToModel with the model's device name.
        /// </summary>
        private IAttribute _attributeDeviceName;
        /// <summary>
        /// Environment parameter model holding the protocol, device name, control parameters and OK
        /// button state, as opposed to the drive values kept in topologyPM.
        /// </summary>
        private ParametersManagerBrick _environmentPm;
        private IAttribute _currentCommProtocolAttribute;
        /// <summary>
        /// Device parameter model, used here only to build the option board manager that lists the
        /// supported board values.
        /// </summary>
        private ParametersManagerBrick _pmBrickObj;
        /// <summary>
        /// Firmware references loaded once during initialization and handed to the rule factory,
        /// which filters the lists from them.
        /// </summary>
        private FirmwareReferenceInfoCollection _firmwareReferenceCollectionObj;
        private IRuleEngineFactory _ruleEngineInstance;
        /// <summary>
        /// Model shared with the rule factory: setters write the Current fields, rules run against
        /// it, and the whole object is sent to the view after each rule.
        /// </summary>
        private AtsOptimumDtmTopologyModel _currentTopologyModel;
        /// <summary>
        /// OK button state attribute; it stays null when the environment model is missing, and then
        /// SetTopologyOkButtonState does nothing.
        /// </summary>
        private IAttribute _topologyBtnState;

        /// <summary>
        /// Returns true only when panelID is non-empty and kernel is set. The base initialization
        /// runs first even for an empty id.
        /// </summary>
        public override bool InitializePresenter(string panelID)
        {
            base.InitializePresenter(panelID);
            bool retVal = false;
            if (!string.IsNullOrEmpty(panelID))
            {
                // Stored so that every reply and event built later carries this panel's id.
                panelId = panelID;

                // Initialize the firmware references reading from the xml.
                if (kernel != null)
                {
                    // The extra-data model supplies the environment attributes, and the plain
                    // parameter model feeds the option board list; either lookup may give null.
                    _environmentPm = kernel.ElementsProvider.GetElement<ParametersManagerBrick>
                    (
                        "AtsOptimum#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel"
                    );
                    _pmBrickObj = kernel.ElementsProvider.GetElement<ParametersManagerBrick>
                    (
                        "AtsOptimum#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel"
                    );
                    // The collection must be loaded before the factory takes it, or the rules get
                    // no data.
                    LoadFirmwareReferenceCollection();
                    // Creates a new model and resets it, so the reset rule call that follows only
                    // pushes defaults to the view.
                    InitializeRulesFactory();
                    // Notify the view to display the default values on UI.
                    ExecuteRuleContext("ResetTopologyRuleContext");
                    // Sent after the reset rule, so the view receives the device name and control
                    // parameter state once at start-up.
                    UpdateDeviceName();
                    UpdateControlParamStatus();
                    if (_environmentPm != null)
                    {
                        _topologyBtnState = _environmentPm.GetElement
                        (
                            "MDL#Environment|CFG#ApplicativeStates|PRM#Topology_OK_Button_State|ATB#value"
                        ) as IAttribute;
                        // The OK button starts disabled; a change of communication protocol
                        // enables it.
                        _topologyBtnState?.ChangeFrom(this, false);

                        // The attribute is kept in a field so that ReleasePresenter can remove the
                        // same handler it adds here.
                        _currentCommProtocolAttribute = _environmentPm.GetElement
                        (
                            CurrentCommProtocol
                        )
                        as IAttribute;

                        if (_currentCommProtocolAttribute != null)
                        {
                            _currentCommProtocolAttribute.ValueChanged += CurrentComProtocol_ValueChanged;
                        }
                    }
                    // In modify mode, the values already stored are loaded so the lists start from
                    // the current hardware.
                    if (!IsCreationModeActivated() && _currentTopologyModel != null)
                    {
                        PrepareForModifyTopology();
                    }
                    // Set once kernel was present, whatever the element lookups returned.
                    retVal = true;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Dispatches a UI write by info id. The reply starts as failed, and each case sets Success
        /// from its setter, where false from a setter means the value was unchanged. An empty id or
        /// any exception returns the reply as built so far.
        /// </summary>
        protected override UiResponseMessage SetInfoIdValue(string infoId, object newValue)
        {
            var retVal = new SetInfoRsp(panelId)
            {
                InfoId = infoId,
                Success = false
            };
            try
            {
                if (!string.IsNullOrEmpty(infoId))
                {
                    switch (infoId)
                    {
                        case "ResetTopologyRuleContext":
                            ExecuteRuleContext(infoId);
                            retVal.Success = true;
                            break;
                        case "FirmwareVersionRuleContext":
                            // newValue is used through ToString; a null value throws, the catch
                            // swallows it and the reply reports failure.
                            retVal.Success = ExecuteFirmwareVersionRuleContext(newValue.ToString());
                            break;
                        case "ReferenceRuleContext":
                            retVal.Success = ExecuteReferenceRuleContext(newValue.ToString());
                            break;
                        case "MaxCurrentRuleContext":
                            retVal.Success = ExecuteMaxCurrentRuleContext(newValue.ToString());
                            break;
                        case "SearchReferenceRuleContext":
                            retVal.Success = ExecuteSearchReferenceRuleContext(newValue.ToString());
                            break;
                        case "OptionBoardRuleContext":
                            retVal.Success = ExecuteOptionBoardRuleContext(newValue.ToString());
                            break;
                        case "CreateTopologyBtnStateMgmt":
                            // The cast throws for a null or non-bool value; the catch then returns
                            // the reply with Success still false.
                            SetTopologyOkButtonState((bool)newValue);
                            retVal.Success = true;
                            break;
                        case "UpdateValueToModel":
                            // Success stays false here even when the write works.
                            UpdateValueToModel();
                            break;
                        case "ShowPartialFactorySettingSafetyDialogue":
                            // The dialog result becomes the reply: true for confirm, false for
                            // cancel or when no dialog could be shown.
                            retVal.Success = ShowPartialFactorySettingSafetyDialogue((bool)newValue);
                            break;
                        default:
                            // A reply that is not a SetInfoRsp becomes null here and is returned
                            // as null.
                            retVal = base.SetInfoIdValue(infoId, newValue) as SetInfoRsp;
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }

            return retVal;

        }

        /// <summary>
        /// Answers UI queries by info id; unknown ids go to the base panel. An empty id, or an
        /// exception in any case, returns the reply with no Value set.
        /// </summary>
        protected override UiResponseMessage GetInfoIdValue(string infoId)
        {
            var retVal = new GetInfoRsp(panelId)
            {
                InfoId = infoId
            };
            try
            {
                if (!string.IsNullOrEmpty(infoId))
                {
                    switch (infoId)
                    {
                        case "IsCommunicationProtocolExists":
                            retVal.Value = CheckForCurrentCommunicationProtocol();
                            break;
                        case "GetListOfValuesForOb1":
                            retVal.Value = GetOptionBoard1SupportedValues();
                            break;
                        case "GetControlParameterStatus":
                            // Read straight from the kernel; a null kernel throws here, and the
                            // catch returns the reply without a Value.
                            retVal.Value = kernel.IsControlInterfacePlus;
                            break;
                        case "GetSingleEntryPointStatus":
                            retVal.Value = GetSepStatus();
                            break;
                        default:
                            retVal = base.GetInfoIdValue(infoId) as GetInfoRsp;
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        /// <summary>
        /// True only when the stored protocol equals one of the two identifiers, compared ignoring
        /// case; any failure gives false.
        /// </summary>
        public bool CheckForCurrentCommunicationProtocol()
        {
            bool currentCommProtocolStatus = false;
            try
            {
                // The attribute is fetched afresh on each call rather than through the field
                // subscribed at initialization.
                var currentCommProtocol = _environmentPm.GetElement
                (
                    CurrentCommProtocol
                )
                as IAttribute;

                if (currentCommProtocol != null)
                {
                    // A null string from AsString throws on Equals, which the catch turns into
                    // false.
                    string protocol = currentCommProtocol.AsString();
                    currentCommProtocolStatus = protocol.Equals(@"6CD80F51-019D-4E60-AEAC-B10144943B4B", StringComparison.InvariantCultureIgnoreCase)
                        || protocol.Equals(@"5ACF9421-8950-4D76-845D-0DBA019A4944", StringComparison.InvariantCultureIgnoreCase);
                }
            }
            catch (Exception)
            {
            }

            return currentCommProtocolStatus;
        }

        /// <summary>
        /// Unsubscribes before the base release so that later protocol changes no longer reach this
        /// presenter; always returns true.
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

        private void CurrentComProtocol_ValueChanged(object sender, IAttribute attribute)
        {
            if (attribute != null)
            {
                // Any non-empty protocol value enables the OK button.
                SetTopologyOkButtonState(attribute.AsString() != string.Empty);
            }
        }

        /// <summary>
        /// Builds a reader bound to the kernel and replaces the collection with whatever it loads;
        /// InitializeRulesFactory passes the result to the rules.
        /// </summary>
        private void LoadFirmwareReferenceCollection()
        {
            IReadFirmwareReferenceConfiguration readFirmReferenceConfigObj = new ReadFirmwareReferenceConfiguration(kernel);
            _firmwareReferenceCollectionObj = readFirmReferenceConfigObj.LoadFirmwareReferenceConfiguration();
        }

        /// <summary>
        /// Caches the device name attribute after the first lookup; if it is missing, null is sent
        /// to the view as the name.
        /// </summary>
        private void UpdateDeviceName()
        {
            string deviceName = string.Empty;
            if (_attributeDeviceName == null)
            {
                _attributeDeviceName = _environmentPm.GetElement("MDL#Environment|CFG#ProjectInformation|ATB#DeviceName") as IAttribute;
            }

            deviceName = _attributeDeviceName?.AsString();
            SendInfoToHmi("GetDeviceName", deviceName);
        }

        private void UpdateControlParamStatus()
        {
            bool controlParamStatus = false;
            // With Control Interface Plus the status sent is always false.
            if (!kernel.IsControlInterfacePlus)
            {
                controlParamStatus = IsControlParameterExists();
            }
            SendInfoToHmi("ControlParameterStatus", controlParamStatus);
        }

        /// <summary>
        /// True only when the control parameters attribute exists and its text is non-empty; a
        /// missing attribute gives false through the null-conditional.
        /// </summary>
        private bool IsControlParameterExists()
        {
            return !string.IsNullOrEmpty((_environmentPm.GetElement("MDL#Environment|CFG#ApplicativeStates|ATB#ControlParameters") as IAttribute)?.AsString());
        }

        /// <summary>
        /// Asks the base panel for the creation flag. A missing reply, a null value or false all
        /// count as modify mode.
        /// </summary>
        private bool IsCreationModeActivated()
        {
            var activateCreationModeValue = (base.GetInfoIdValue("CreationModeActivated") as GetInfoRsp)?.Value;
            return activateCreationModeValue != null && (bool)activateCreationModeValue;
        }

        /// <summary>
        /// Copies the stored reference, firmware and current into the model's Previous fields. It
        /// then replays firmware, reference and board through the setters so that the Current
        /// fields and filtered lists match the stored hardware. Nothing happens when the drive
        /// identification parameter is missing.
        /// </summary>
        private void PrepareForModifyTopology()
        {
            var topologyInformationone = topologyPM.GetElement(PathTempDriveIdentification) as IParameter;
            if (topologyInformationone != null)
            {
                var referenceAttribute = topologyInformationone.GetAttribute(SelectedReferencePath);
                _currentTopologyModel.PreviousReference = ((IAttribute)referenceAttribute)?.AsString();

                var firmwareVersionAttribute = topologyInformationone.GetAttribute(SelectedFirmwareVersion);
                _currentTopologyModel.PreviousFirmwareVersion = ((IAttribute)firmwareVersionAttribute)?.AsString();

                var maxCurrentAttribute = topologyInformationone.GetAttribute(SelectedNominalCurrent);
                _currentTopologyModel.PreviousMaxCurrent = ((IAttribute)maxCurrentAttribute)?.AsString();

                var optionBoardAttribute = topologyPM.GetElement(Ob1SelectedItemPath) as IAttribute;
                // Keeps only the text before the first "(", e.g. "Board A (v2)" gives "Board A",
                // to match the names in the option list.
                _currentTopologyModel.PreviousOptionCard = optionBoardAttribute?.AsString().Split('(')[0].Trim();

                // Firmware must be set before the reference, since the reference and board lists
                // depend on it.
                ExecuteFirmwareVersionRuleContext(_currentTopologyModel.PreviousFirmwareVersion);
                ExecuteReferenceRuleContext(_currentTopologyModel.PreviousReference);
                ExecuteOptionBoardRuleContext(_currentTopologyModel.PreviousOptionCard);
                // Sends the stored reference so the view can label the panel for modify mode.
                SendInfoToHmi("UpdateLabelForModifyTopology", _currentTopologyModel.PreviousReference);
            }
        }

        /// <summary>
        /// Shows the confirmation dialog and returns true for any button other than cancel. A
        /// missing function brick or a null result gives false.
        /// </summary>
        private bool ShowPartialFactorySettingSafetyDialogue(bool isFirmwareModified)
        {
            bool actionStatus = false;
            const string CancelButtonIndex = "0";
            // The dialog service is looked up under the kernel's domain id, so the path follows
            // the current domain.
            var complexDialogueBoxPath = kernel.DomainId + "#FunctionModule#FunctionModule.DD.UserFunctions";
            var functionManagerBrick = kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(complexDialogueBoxPath);
            var retValue = functionManagerBrick?.DisplayComplexDialogBoxNoBorder("ModifyTopologySafetyDialogBox", false, MsgStyle.OkCancel);
            // The first returned value is the button index; "0" means cancel and nothing is
            // changed.
            if (retValue != null && (retValue[0].ToString() != CancelButtonIndex))
            {
                // The mode flag is set only when the firmware changed.
                if (isFirmwareModified)
                {
                    var system = systemDevice as SystemDeviceBrick;
                    if (system != null)
                    {
                        system.ModeChangingBetweenStandardAndExpert = true;
                    }
                }
                actionStatus = true;
            }

            return actionStatus;
        }

        /// <summary>
        /// Copies the model's current selections into the temporary drive and option board
        /// parameters. Each drive value is written only when its attribute exists and the model
        /// value is non-empty, so an empty selection keeps the stored value. Nothing is written
        /// when topologyPM or the drive parameter is missing.
        /// </summary>
        private void UpdateValueToModel()
        {
            if (topologyPM != null)
            {
                var driveInformation = topologyPM.GetElement(PathTempDriveIdentification) as IParameter;
                if (driveInformation != null)
                {
                    var referenceAttribute = driveInformation.GetAttribute(SelectedReferencePath);
                    var displayedReferenceAttribute = driveInformation.GetAttribute(SelectedDisplayedReferencePath);
                    var firmwareVersionAttribute = driveInformation.GetAttribute(SelectedFirmwareVersion);
                    var maxCurrentAttribute = driveInformation.GetAttribute(SelectedNominalCurrent);

                    var optionBoardAttributeFw = topologyPM.GetElement(Ob1SelectedItemPath) as IAttribute;
                    var serialNumberAttributeFw = topologyPM.GetElement(Ob1SerialNumberPath) as IAttribute;
                    var versionAttributeFw = topologyPM.GetElement(Ob1VersionPath) as IAttribute;
                    var fLbAddressAttributeFw = topologyPM.GetElement(Ob1FieldbusAddressPath) as IAttribute;
                    var fieldbusAttributeFw = topologyPM.GetElement(Ob1Fieldbus) as IAttribute;
                    var ob1ChecksumAttributeFw = topologyPM.GetElement(Ob1Checksum) as IAttribute;

                    if (referenceAttribute != null && !string.IsNullOrEmpty(_currentTopologyModel.CurrentReference))
                    {
                        ((IAttribute)referenceAttribute).ChangeFrom(this, _currentTopologyModel.CurrentReference, true);
                    }
                    // The displayed reference is written only when the reference attribute exists
                    // too, so both carry the same value.
                    if (displayedReferenceAttribute != null && referenceAttribute != null && !string.IsNullOrEmpty(_currentTopologyModel.CurrentReference))
                    {
                        ((IAttribute)displayedReferenceAttribute).ChangeFrom(this, _currentTopologyModel.CurrentReference, true);
                    }
                    if (firmwareVersionAttribute != null && !string.IsNullOrEmpty(_currentTopologyModel.CurrentFirmwareVersion))
                    {
                        ((IAttribute)firmwareVersionAttribute).ChangeFrom(this, _currentTopologyModel.CurrentFirmwareVersion, true);
                    }
                    if (maxCurrentAttribute != null && !string.IsNullOrEmpty(_currentTopologyModel.CurrentMaxCurrent))
                    {
                        ((IAttribute)maxCurrentAttribute).ChangeFrom(this, _currentTopologyModel.CurrentMaxCurrent, true);
                    }

                    // A board change clears the old board's version, serial number, address and
                    // checksum; an unchanged board keeps them.
                    if (optionBoardAttributeFw != null && !string.IsNullOrEmpty(_currentTopologyModel.CurrentOptionCard)
                        && _currentTopologyModel.CurrentOptionCard.Split('(')[0].Trim() != _currentTopologyModel.PreviousOptionCard)
                    {
                        // The trimmed name is compared with PreviousOptionCard, which is trimmed
                        // the same way. In creation mode PreviousOptionCard is never set, so any
                        // non-empty choice counts as a change.
                        string currentOptionBoard = _currentTopologyModel.CurrentOptionCard.Split('(')[0].Trim();
                        optionBoardAttributeFw.ChangeFrom(this, currentOptionBoard, true);
                        if (versionAttributeFw != null)
                        {
                            versionAttributeFw.ChangeFrom(this, string.Empty, true);
                        }
                        if (serialNumberAttributeFw != null)
                        {
                            serialNumberAttributeFw.ChangeFrom(this, string.Empty, true);
                        }
                        if (fLbAddressAttributeFw != null)
                        {
                            fLbAddressAttributeFw.ChangeFrom(this, string.Empty, true);
                        }
                        if (ob1ChecksumAttributeFw != null)
                        {
                            ob1ChecksumAttributeFw.ChangeFrom(this, string.Empty, true);
                        }
                        if (fieldbusAttributeFw != null)
                        {
                            // "None" leaves the fieldbus empty; otherwise it takes the board name.
                            fieldbusAttributeFw.ChangeFrom(this, currentOptionBoard.Equals("None", StringComparison.InvariantCultureIgnoreCase) ? string.Empty : currentOptionBoard, true);
                        }
                    }
                    // Writes the device name even when it is empty.
                    _attributeDeviceName?.ChangeFrom(this, _currentTopologyModel.DeviceName, true);
                }
            }
        }

        /// <summary>
        /// Replaces the model with a new, empty one and binds a fresh rule factory to it and to the
        /// loaded firmware references; any earlier selections are dropped.
        /// </summary>
        private void InitializeRulesFactory()
        {
            _currentTopologyModel = new AtsOptimumDtmTopologyModel();
            _ruleEngineInstance = new ReferenceFilterRules.RuleFactory.ReferenceFilteringRulesFactory
            (
                _currentTopologyModel, _firmwareReferenceCollectionObj
            );
        }

        /// <summary>
        /// Stores the firmware before running its rule so the rule filters on the new value.
        /// Choosing the same version twice returns true, then false, with the second call running
        /// no rule.
        /// </summary>
        private bool ExecuteFirmwareVersionRuleContext(string newValue)
        {
            var succInfo = true;
            // Reselecting the current value reruns nothing and reports false, which the view reads
            // as no change.
            if (newValue == _currentTopologyModel.CurrentFirmwareVersion)
            {
                succInfo = false;
            }
            else
            {
                _currentTopologyModel.CurrentFirmwareVersion = newValue;
                ExecuteRuleContext("FirmwareVersionRuleContext");
            }

            return succInfo;
        }

        /// <summary>
        /// Same pattern for the reference: an equal value returns false without a rule run, and a
        /// new one is stored and then filtered.
        /// </summary>
        private bool ExecuteReferenceRuleContext(string newValue)
        {
            var succInfo = true;
            if (newValue == _currentTopologyModel.CurrentReference)
            {
                succInfo = false;
            }
            else
            {
                _currentTopologyModel.CurrentReference = newValue;
                ExecuteRuleContext("ReferenceRuleContext");
            }

            return succInfo;
        }

        /// <summary>
        /// The model and rule update only on a changed value, and status is true on both paths.
        /// </summary>
        private bool ExecuteOptionBoardRuleContext(string newValue)
        {
            bool status = true;
            // Always returns true, even when the value is unchanged, unlike the other setters.
            if (newValue != _currentTopologyModel.CurrentOptionCard)
            {
                _currentTopologyModel.CurrentOptionCard = newValue;
                ExecuteRuleContext("OptionBoardRuleContext");
                status = true;
            }

            return status;
        }

        /// <summary>
        /// Each distinct search text reruns the search rule; sending the same text again does
        /// nothing and returns false.
        /// </summary>
        private bool ExecuteSearchReferenceRuleContext(string newValue)
        {
            var succInfo = true;
            if (newValue == _currentTopologyModel.SearchedText)
            {
                succInfo = false;
            }
            else
            {
                _currentTopologyModel.SearchedText = newValue;
                ExecuteRuleContext("SearchReferenceRuleContext");
            }

            return succInfo;
        }

        /// <summary>
        /// Same pattern for the nominal current: an equal value is ignored, and a new one is stored
        /// and its rule run.
        /// </summary>
        private bool ExecuteMaxCurrentRuleContext(string newValue)
        {
            var succInfo = true;
            if (newValue == _currentTopologyModel.CurrentMaxCurrent)
            {
                succInfo = false;
            }
            else
            {
                _currentTopologyModel.CurrentMaxCurrent = newValue;
                ExecuteRuleContext("MaxCurrentRuleContext");
            }

            return succInfo;
        }

        /// <summary>
        /// Runs nothing and sends nothing when the factory is null or gives no rules manager, so
        /// the view gets no update in that case.
        /// </summary>
        private void ExecuteRuleContext(string ruleContext)
        {
            var ruleExecutionManager = _ruleEngineInstance?.GetRulesManager();
            if (ruleExecutionManager != null)
            {
                ruleExecutionManager.ExecuteRuleContext(ruleContext);
                // The whole model is sent to the view after each rule, not only the changed field.
                SendInfoToHmi(ruleContext, _currentTopologyModel);
            }
        }

        /// <summary>
        /// Wraps one event carrying the panel id, info id and value, and raises it to the view as a
        /// one-element array.
        /// </summary>
        private void SendInfoToHmi(string infoId, object newValue)
        {
            var retVal = new EventInfo(panelId)
            {
                InfoId = infoId,
                Value = newValue
            };
            UiEventMessage[] retmessages = { retVal };
            NotifyHMIEventOccured(retmessages);
        }

        /// <summary>
        /// A no-op when the button attribute was not found at initialization.
        /// </summary>
        private void SetTopologyOkButtonState(bool buttonState)
        {
            _topologyBtnState?.ChangeFrom(this, buttonState);
        }

        /// <summary>
        /// Without a kernel the status stays false; otherwise it is whatever the single entry point
        /// helper reports.
        /// </summary>
        private bool GetSepStatus()
        {
            bool isSepExist = false;
            if (kernel != null)
            {
                var sepInfo = new CommonDtmShared.SingleEntryPointInformation(kernel);
                isSepExist = sepInfo.DisplaySingleEntryPointInformation();
            }

            return isSepExist;
        }

        /// <summary>
        /// Builds a new option board manager from the device parameter model on every request and
        /// returns its supported values for board 1.
        /// </summary>
        private List<string> GetOptionBoard1SupportedValues()
        {
            var optionBoardManagerObj = new OptionBoardManager(_pmBrickObj);
            return optionBoardManagerObj.GetSupportedValuesForOb1();
        }
    }
}
