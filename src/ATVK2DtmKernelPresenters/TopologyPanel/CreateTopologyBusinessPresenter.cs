/*
 * Drives a topology-creation panel. HMI requests set fields on a TopologyModel, run named rule
 * contexts of a reference-filtering rule engine over it, and send the updated model back as an HMI
 * event. InitializePresenter loads the firmware/reference configuration and reads the environment
 * parameter model for the OK-button state and the device name. The model and the engine exist only
 * after the InitializeRulesFactory action, so rule-context requests made earlier either do nothing
 * or fail inside a caught exception. For a modification, PrepareModifyTopologyData copies the
 * stored drive-identification values into the model, and UpdateValueToModel later writes the model
 * back into those attributes and the option-board attributes. Every HMI entry point swallows
 * exceptions and answers with whatever response it had built.
 */
using System;
using System.IO;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using ATVK2DtmKernelPresenters.ReferenceFilterRules.RuleFactory;
using GUIDeviceLibrary.TopologyPanel2;
using KernelInterfaces.Techno;
using K2Dtm.Common.TopologyDataModel;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using RuleEngine;
using UIMessagesLibrary.UISpecificMessages;
using MsgStyle = RENLAVO.FM.MsgStyle;
using System.Xml.Serialization;
using ParametersManager.Architecture;
namespace ATVK2DtmKernelPresenters.TopologyPanel
{
    public class CreateTopologyBusinessPresenter : TopologyBusinessPresenter
    {
        #region Member
        /// <summary>
        /// Environment attribute for the OK button state; it is set to false at initialization and
        /// later from the CreateTopologyBtnStateMgmt request.
        /// </summary>
        private IAttribute _topologyBtnState;
        private IAttribute _attributeDeviceName;
        private ParametersManager.Architecture.ParametersManagerBrick _environmentPm;
        /// <summary>
        /// Loaded once at initialization and handed to the rule factory each time
        /// InitializeRulesFactory runs.
        /// </summary>
        private FamilyFirmwareReferenceInfoCollection _readFirmwareReferenceConfiguration;
        private IRuleEngineFactory _ruleEngineInstance;
        /// <summary>
        /// Null until the InitializeRulesFactory action. The same instance is given to the rule
        /// engine, which reads and updates it when a rule context runs, and it is sent whole to the
        /// HMI after each run.
        /// </summary>
        private TopologyModel _currentTopologyModel;

        #region Constant
        /// <summary>
        /// Temporary drive-identification parameter; UpdateValueToModel writes into it and
        /// GetPreviousTopologyData reads from it, using the Selected* names below as attribute
        /// names on it.
        /// </summary>
        const String PathTempDriveIdentification = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification";

        /// <summary>
        /// Name of the currently selected reference
        /// </summary>
        const String SelectedReferencePath = "Drive_Reference";

        /// <summary>
        /// Version of the currently selected Firmware
        /// </summary>
        const String SelectedFirmwareVersion = "Drive_Firmware Version";

        /// <summary>
        /// Name of the nominal current.
        /// </summary>
        const String SelectedNominalCurrent = "Drive_Nominal Current";

        /// <summary>
        /// displayed Reference Path
        /// </summary>
        const String SelectedDisplayedReferencePath = "Drive_Displayed Reference";

        /// <summary>
        /// selected driveFamily path
        /// </summary>
        const String SelectedDriveFamily = "Drive_Family";

        /// <summary>
        /// selected ip path
        /// </summary>
        const String SelectedIp = "Drive_IP";

        /// <summary>
        /// selected supply voltage path
        /// </summary>
        const String SelectedSupplyVoltage = "Drive_Supply Voltage";

        const String SelectedNominalPower = "Drive_Nominal Power";

        const String SelectedVoltage = "Drive_Voltage";

        const String SelectedPowerRatingInHp = "Drive_PowerRatingHp";

        const String SelectedPowerRatingInKw = "Drive_PowerRatingKw";

        const String SelectedPowerUnit = "Drive_PowerUnit";

        /// <summary>
        /// The OB1 paths are full attribute addresses read directly from topologyPM, not attribute
        /// names on the drive parameter.
        /// </summary>
        const String Ob1SelectedItemPath = "MDL#Topology|CFG#OB1_Temp|PRM#OB1_Identification|ATB#OB1_Name";

        const String Ob1SerialNumberPath = "MDL#Topology|CFG#OB1_Temp|PRM#OB1_Identification|ATB#OB1_SerialNumber";

        const String Ob1VersionPath = "MDL#Topology|CFG#OB1_Temp|PRM#OB1_Identification|ATB#OB1_Version";

        const String Ob1Checksum = "MDL#Topology|CFG#OB1_Temp|PRM#OB1_Identification|ATB#OB1_Checksum"; 
        #endregion
        #endregion Member

        #region Public Methods
        public override bool InitializePresenter(string panelId)
        {
            var success = false;
            try
            {
                // The base runs even when panelId is empty; only the steps below are skipped, and
                // the method then reports false.
                base.InitializePresenter(panelId);

                if (!string.IsNullOrEmpty(panelId))
                {
                    this.panelId = panelId;

                    // Returns false with panelId already stored.
                    if (kernel == null)
                        return success;

                    // This address is fixed text, while ShowPartialFactorySettingSafetyDialogue
                    // builds its address from kernel.DomainId.
                    string consumerAddress = "K2#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
                    _environmentPm = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(consumerAddress);

                    if (_environmentPm != null)
                    {
                        _topologyBtnState = _environmentPm.GetElement("MDL#Environment|CFG#ApplicativeStates|PRM#Topology_OK_Button_State|ATB#value") as IAttribute;
                        // Sets the button state attribute to false each time the panel
                        // initializes, when the attribute exists.
                        _topologyBtnState?.ChangeFrom(this, false);
                    }

                    // Must run before any InitializeRulesFactory action so the factory receives
                    // the configuration; if loading throws, the catch makes the method return
                    // false.
                    LoadFirmwareReferenceCollection();

                    // Also caches _attributeDeviceName, which UpdateValueToModel and
                    // GetPreviousTopologyData use later.
                    UpdateDeviceName();
                    success = true;
                }
            }
            catch (Exception)
            {
                success = false;
            }

            return success;
        }

        public override bool ReleasePresenter()
        {
            base.ReleasePresenter();
            return true;
        }
        #endregion Public Methods

        #region Callbacks
        protected override UiResponseMessage SetInfoIdValue(string infoId, object newValue)
        {
            // Starts as a failure; each handled case sets Success itself, and an exception leaves
            // it false.
            var rsp = new SetInfoRsp(panelId)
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
                        case "CreateTopologyBtnStateMgmt":
                            SetTopologyOkButtonState((bool)newValue);
                            rsp.Success = true;
                            break;
                        case "VoltageRuleContext":
                            // Before InitializeRulesFactory, _currentTopologyModel is null. This
                            // line and the matching lines below then throw, and the catch returns
                            // the failure response.
                            _currentTopologyModel.CurrentVoltage = newValue.ToString();
                            ExecuteRuleContext("VoltageRuleContext");
                            rsp.Success = true;
                            break;
                        case "ReferenceRuleContext":
                            // Both the reference and the search text take the new value before the
                            // reference rule runs.
                            _currentTopologyModel.CurrentReference = newValue.ToString();
                            _currentTopologyModel.SearchedText = newValue.ToString();
                            ExecuteRuleContext("ReferenceRuleContext");
                            rsp.Success = true;
                            break;
                        case "SearchReferenceRuleContext":
                            _currentTopologyModel.SearchedText = newValue.ToString();
                            ExecuteRuleContext("SearchReferenceRuleContext");
                            rsp.Success = true;
                            break;
                        case "FirmwareVersionRuleContext":
                            _currentTopologyModel.CurrentFirmwareVersion = newValue.ToString();
                            ExecuteRuleContext("FirmwareVersionRuleContext");
                            rsp.Success = true;
                            break;
                        case "PowerRuleContextOnChangeOfUnits":
                            _currentTopologyModel.PowerRatingUnitType = newValue.ToString();
                            ExecuteRuleContext("PowerRuleContextOnChangeOfUnits");
                            rsp.Success = true;
                            break;
                        case "PowerRuleContext":
                            _currentTopologyModel.CurrentPowerRating = newValue.ToString();
                            ExecuteRuleContext("PowerRuleContext");
                            rsp.Success = true;
                            break;
                        case "MaxCurrentRuleContext":
                            _currentTopologyModel.CurrentMaxCurrent = newValue.ToString();
                            ExecuteRuleContext("MaxCurrentRuleContext");
                            rsp.Success = true;
                            break;
                        case "IpRuleContext":
                            _currentTopologyModel.CurrentIpRating = newValue.ToString();
                            ExecuteRuleContext("IpRuleContext");
                            rsp.Success = true;
                            break;
                        case "OptionBoardRuleContext":
                            _currentTopologyModel.CurrentOptionCard = newValue.ToString();
                            ExecuteRuleContext("OptionBoardRuleContext");
                            rsp.Success = true;
                            break;
                        case "UpdateValueToModel":
                            // This case and the next one leave Success false whether or not their
                            // work completes.
                            UpdateValueToModel();
                            break;
                        case "PrepareModifyTopologyData":
                            PrepareForModifyTopology();
                            break;
                        case "ShowPartialFactorySettingSafetyDialogue":
                            // Success mirrors the dialog outcome rather than whether the call ran;
                            // a null or non-bool value makes the cast throw, which also yields
                            // false.
                            rsp.Success = ShowPartialFactorySettingSafetyDialogue((bool)newValue);
                            break;
                        default:
                            // An as cast: if the base returns another response type, the result is
                            // null and null is returned.
                            rsp = base.SetInfoIdValue(infoId, newValue) as SetInfoRsp;
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return rsp;
        }
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            UiResponseMessage response = null;
            try
            {
                if (request != null)
                {
                    var actionRequest = request as PerformActionRqst;
                    if (actionRequest != null)
                    {
                        // Only InitializeRulesFactory is diverted to this class's PerformAction;
                        // every other action and every non-action request goes to the base.
                        response = actionRequest.ActionId == "InitializeRulesFactory"
                            ? PerformAction(actionRequest.ActionId, actionRequest.Arguments)
                            : base.TreatCurrentRequest(request);
                    }
                    else
                    {
                        if (request != null)
                        {
                            response = base.TreatCurrentRequest(request);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return response;
        }
        protected override UiResponseMessage GetInfoIdValue(string infoId)
        {
            // Returned unchanged, with Value unset, for an empty infoId or when an exception
            // occurs before it is replaced.
            var rsp = new GetInfoRsp(panelId) { InfoId = infoId };
            try
            {
                if (string.IsNullOrEmpty(infoId))
                {
                    return rsp;
                }

                if (infoId == "ResetTopologyRuleContext")
                {
                    // Runs the reset rule on the current model and returns the model itself as the
                    // value; before InitializeRulesFactory nothing runs and Value is null.
                    ExecuteRuleContext("ResetTopologyRuleContext");
                    rsp.Value = _currentTopologyModel;
                }
                else
                {
                    // A direct cast: if the base returns another response type it throws, and the
                    // response built above is returned instead.
                    rsp = (GetInfoRsp)base.GetInfoIdValue(infoId);
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return rsp;
        }
        protected override UiResponseMessage PerformAction(string actionId, object arguments)
        {
            // Success is always true here; the outcome is carried in Result.
            var rsp = new PerformActionRspExt(panelId)
            {
                ActionId = actionId,
                Success = true
            };



            try
            {
                if (actionId == "InitializeRulesFactory")
                {
                    rsp.Result = InitializeRulesFactory();
                }
                else
                {
                    // The base's whole response object becomes the Result of this extended
                    // response.
                    rsp.Result = base.PerformAction(actionId, arguments);
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return rsp;
        }
        #endregion Callbacks

        #region Methods
        private void SendInfoToHmi(string infoId, object newValue)
        {
            var e1 = new EventInfo(panelId)
            {
                InfoId = infoId,
                Value = newValue
            };
            UiEventMessage[] i = { e1 };
            NotifyHMIEventOccured(i);
        }

        private void SetTopologyOkButtonState(bool buttonState)
        {
            if (_topologyBtnState != null)
            {
                _topologyBtnState.ChangeFrom(this, buttonState);
            }
        }

        private bool InitializeRulesFactory()
        {
            // Each call replaces both the model and the engine, discarding every value gathered so
            // far. The engine receives this same model instance, which is how rule execution and
            // SetInfoIdValue share state.
            _currentTopologyModel = new TopologyModel();
            _ruleEngineInstance = new ReferenceFilteringRulesFactory(_currentTopologyModel, _readFirmwareReferenceConfiguration);
            return true;
        }

        private void ExecuteRuleContext(String ruleContext)
        {
            // Without an engine nothing runs and nothing is sent to the HMI.
            var rulesManager = _ruleEngineInstance?.GetRulesManager();
            if (rulesManager != null)
            {
                rulesManager.ExecuteRuleContext(ruleContext);
                // The event id equals the rule context name, so each event tells the HMI which
                // rule produced the model it carries.
                SendInfoToHmi(ruleContext, _currentTopologyModel);
            }
        }

        /// <summary>
        ///Read firmware reference collection
        /// </summary>
        private void LoadFirmwareReferenceCollection()
        {        
            IReadFirmwareReferenceConfiguration reader = new ReadFirmwareReferenceConfiguration(kernel);
            // Built from the kernel each time; the result is passed to the rule factory on the
            // next InitializeRulesFactory.
            _readFirmwareReferenceConfiguration = reader.LoadFirmwareReferenceConfiguration();
        }

        /// <summary>
        /// Update value to model--> Topology temp view
        /// </summary>
        private void UpdateValueToModel()
        {
            // topologyPM is inherited; nothing is written when it or the temporary parameter is
            // missing.
            if (topologyPM != null)
            {
                var parameter = topologyPM.GetElement(PathTempDriveIdentification) as IParameter;
                if (parameter != null)
                {
                    var parameterReference = parameter.GetAttribute(SelectedReferencePath);
                    var parameterDisplayedReference = parameter.GetAttribute(SelectedDisplayedReferencePath);
                    var parameterFirmwareVersion = parameter.GetAttribute(SelectedFirmwareVersion);
                    var parameterNominalCurrent = parameter.GetAttribute(SelectedNominalCurrent);
                    var parameterDriveFamily = parameter.GetAttribute(SelectedDriveFamily);
                    var parameterSupplyVoltage = parameter.GetAttribute(SelectedSupplyVoltage);
                    var parameterNominalPower = parameter.GetAttribute(SelectedNominalPower);
                    var parameterIp = parameter.GetAttribute(SelectedIp);
                    var parameterVoltage = parameter.GetAttribute(SelectedVoltage);
                    var parameterPowerRatingInKw = parameter.GetAttribute(SelectedPowerRatingInKw);
                    var parameterPowerRatingInHp = parameter.GetAttribute(SelectedPowerRatingInHp);
                    var parameterPowerUnit = parameter.GetAttribute(SelectedPowerUnit);

                    // An element that is missing, or that is not an attribute, becomes null and
                    // its update is skipped.
                    var attributeOb1Name = topologyPM.GetElement(Ob1SelectedItemPath) as IAttribute;
                    var attributeOb1SerialNumber = topologyPM.GetElement(Ob1SerialNumberPath) as IAttribute;
                    var attributeOb1Version = topologyPM.GetElement(Ob1VersionPath) as IAttribute;
                    var attributeOb1Checksum = topologyPM.GetElement(Ob1Checksum) as IAttribute;

                    UpdateReferenceValuesToModel(parameterReference, parameterDisplayedReference);

                    // Each write is guarded by a non-empty model field, so a value the user never
                    // set keeps its stored attribute value.
                    if (!string.IsNullOrEmpty(_currentTopologyModel.CurrentFirmwareVersion) && parameterFirmwareVersion != null)
                    {
                        parameterFirmwareVersion.ChangeFrom(this, _currentTopologyModel.CurrentFirmwareVersion, true);
                    }

                    if (!string.IsNullOrEmpty(_currentTopologyModel.CurrentMaxCurrent) && parameterNominalCurrent != null)
                    {
                        parameterNominalCurrent.ChangeFrom(this, _currentTopologyModel.CurrentMaxCurrent, true);
                    }

                    if (!string.IsNullOrEmpty(_currentTopologyModel.CurrentVoltage) && parameterSupplyVoltage != null)
                    {
                        // The supply voltage is guarded by CurrentVoltage but written with
                        // ThreePhaseCurrentVoltage.
                        parameterSupplyVoltage.ChangeFrom(this, _currentTopologyModel.ThreePhaseCurrentVoltage, true);
                    }

                    if (!string.IsNullOrEmpty(_currentTopologyModel.CurrentIpRating) && parameterIp != null)
                    {
                        parameterIp.ChangeFrom(this, _currentTopologyModel.CurrentIpRating, true);
                    }

                    if (!string.IsNullOrEmpty(_currentTopologyModel.CurrentVoltage) && parameterVoltage != null)
                    {
                        parameterVoltage.ChangeFrom(this, _currentTopologyModel.CurrentVoltage, true);
                    }

                    // These repeat the voltage writes above with the same values, then write the
                    // power fields.
                    UpdateVoltageValuesToModel(parameterVoltage, parameterSupplyVoltage);
                    UpdatePowerValuesToModel(parameterPowerUnit, parameterPowerRatingInKw, parameterPowerRatingInHp, parameterNominalPower);

                    // Only the text before the first '(' is compared and stored: "ABC (v2)"
                    // becomes "ABC". When it equals PreviousOptionCard, nothing on OB1 changes.
                    if (attributeOb1Name != null && !string.IsNullOrEmpty(_currentTopologyModel.CurrentOptionCard)
                        && _currentTopologyModel.CurrentOptionCard.Split('(')[0].Trim() != _currentTopologyModel.PreviousOptionCard)
                    {
                        var newOptionCardValue = _currentTopologyModel.CurrentOptionCard.Split('(')[0].Trim();
                        attributeOb1Name.ChangeFrom(this, newOptionCardValue, true);

                        if (attributeOb1Version != null)
                        {
                            // A new option board name clears its version, serial number and
                            // checksum, when those attributes exist.
                            attributeOb1Version.ChangeFrom(this, string.Empty, true);
                        }
                        if (attributeOb1SerialNumber != null)
                        {
                            attributeOb1SerialNumber.ChangeFrom(this, string.Empty, true);
                        }

                        if (attributeOb1Checksum != null)
                        {
                            attributeOb1Checksum.ChangeFrom(this, string.Empty, true);
                        }
                    }
                    if (parameterDriveFamily != null)
                    {
                        // The family is always written with a fixed string, whatever the model
                        // holds.
                        parameterDriveFamily.ChangeFrom(this, "ATH6xx SERIES", true);
                    }

                    // Skipped when no device-name attribute was found at initialization; otherwise
                    // the model's DeviceName is written as is, even when null.
                    _attributeDeviceName?.ChangeFrom(this, _currentTopologyModel.DeviceName, true);
                }
            }
        }

        /// <summary>
        /// Update Reference Values to Model
        /// </summary>
        /// <param name="attributeReference"></param>
        /// <param name="attributeDisplayedReference"></param>
        private void UpdateReferenceValuesToModel(IExtendedAttribute attributeReference, IExtendedAttribute attributeDisplayedReference)
        {
            if (!string.IsNullOrEmpty(_currentTopologyModel.CurrentReference) && attributeReference != null)
            {
                // The reference is written only when the model holds a non-empty reference.
                attributeReference.ChangeFrom(this, _currentTopologyModel.CurrentReference, true);
            }

            if (attributeReference != null && !string.IsNullOrEmpty(_currentTopologyModel.CurrentReference)
                && attributeDisplayedReference != null)
            {
                // The displayed reference gets the same value as the reference, and only when the
                // reference attribute exists too.
                attributeDisplayedReference.ChangeFrom(this, _currentTopologyModel.CurrentReference, true);
            }
        }

        /// <summary>
        /// Update Voltage values to model
        /// </summary>
        /// <param name="attributeVoltage"></param>
        /// <param name="attributeSupplyVoltage"></param>
        private void UpdateVoltageValuesToModel(IExtendedAttribute attributeVoltage, IExtendedAttribute attributeSupplyVoltage)
        {
            if (!string.IsNullOrEmpty(_currentTopologyModel.CurrentVoltage) && attributeVoltage != null)
            {
                // The same guards and values as the voltage writes in UpdateValueToModel.
                attributeVoltage.ChangeFrom(this, _currentTopologyModel.CurrentVoltage, true);
            }

            if (!string.IsNullOrEmpty(_currentTopologyModel.CurrentVoltage) && attributeSupplyVoltage != null)
            {
                attributeSupplyVoltage.ChangeFrom(this, _currentTopologyModel.ThreePhaseCurrentVoltage, true);
            }
        }

        /// <summary>
        /// Update Power values to model
        /// </summary>
        /// <param name="attributePowerUnit"></param>
        /// <param name="attributePowerInKw"></param>
        /// <param name="attributePowerInHp"></param>
        /// <param name="attributeNominalPower"></param>
        private void UpdatePowerValuesToModel(IExtendedAttribute attributePowerUnit, IExtendedAttribute attributePowerInKw, IExtendedAttribute attributePowerInHp, IExtendedAttribute attributeNominalPower)
        {
           // Nominal power is written with PowerRating, but the check is on CurrentPowerRating.
           // The kW attribute gets CurrentPowerRating unless the unit is HP.
           if (!string.IsNullOrEmpty(_currentTopologyModel.CurrentPowerRating) && attributeNominalPower != null)
            {
                attributeNominalPower.ChangeFrom(this, _currentTopologyModel.PowerRating, true);
            }

            if (!string.IsNullOrEmpty(_currentTopologyModel.PowerRatingUnitType) && attributePowerUnit != null)
            {
                attributePowerUnit.ChangeFrom(this, _currentTopologyModel.PowerRatingUnitType, true);
            }

            // A null or empty unit type also counts as not HP, so the kW attribute is written in
            // that case.
            if (!string.IsNullOrEmpty(_currentTopologyModel.CurrentPowerRating) && attributePowerInKw != null
                && _currentTopologyModel.PowerRatingUnitType != "HP")
            {
                attributePowerInKw.ChangeFrom(this, _currentTopologyModel.CurrentPowerRating, true);
            }

            if (!string.IsNullOrEmpty(_currentTopologyModel.PowerRatingInHp) && attributePowerInHp != null)
            {
                // The HP value comes from PowerRatingInHp, which is checked on its own and does
                // not depend on the unit.
                attributePowerInHp.ChangeFrom(this, _currentTopologyModel.PowerRatingInHp, true);
            }
        }

        /// <summary>
        /// Updates Device Name to Hmi
        /// </summary>
        private void UpdateDeviceName()
        {
            var deviceName = string.Empty;

            // Looked up once and cached; later calls reuse the cached attribute.
            if (_environmentPm != null && _attributeDeviceName == null)
            {
                _attributeDeviceName = _environmentPm.GetElement("MDL#Environment|CFG#ProjectInformation|ATB#DeviceName") as IAttribute;
            }

            // Null when the attribute is missing, in which case the HMI receives null as the
            // device name.
            deviceName = _attributeDeviceName?.AsString();

            SendInfoToHmi("GetDeviceName", deviceName);
        }

        /// <summary>
        /// Show dialog box to indicate user before switching level
        /// </summary>
        /// <param name="isFirmwareModified"></param>
        /// <returns></returns>
        private bool ShowPartialFactorySettingSafetyDialogue(bool isFirmwareModified)
        {
            const string success = "0";
            var showDialog = false;
            // Built from kernel.DomainId; when no FunctionsManagerBrick is found, result stays
            // null and the method returns false.
            var consumerAddress = kernel.DomainId + "#FunctionModule#FunctionModule.DD.UserFunctions";

            var userFunction = kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(consumerAddress);
            var param = new object[] { false, MsgStyle.Ok };

            var result = userFunction?.DisplayComplexDialogBoxNoBorder("ModifyTopologySafetyDialogBox", param);

            // Returns true only for a non-null result whose first element is not "0".
            if (result != null && result[0].ToString() != success)
            {
                if (isFirmwareModified)
                {
                    // systemDevice is inherited; the flag is set only when firmware was modified
                    // and the dialog result was not "0".
                    var dd = systemDevice as SystemDeviceBrick;
                    if (dd != null) dd.ModeChangingBetweenStandardAndExpert = true;
                }
                showDialog = true;
            }

            return showDialog;
        }

        /// <summary>
        /// Check creation mode and call GetPreviousTopologyData method
        /// </summary>
        private void PrepareForModifyTopology()
        {
            // Runs only in modify mode and only after InitializeRulesFactory; in creation mode the
            // model keeps its current values.
            if (!IsCreationModeActivated() && _currentTopologyModel != null)
            {
                //! Retrieve all previous parameter values when user select modify option from Hmi
                GetPreviousTopologyData();
            }
        }

        /// <summary>
        /// Get Previous topology data for modification
        /// </summary>
        private void GetPreviousTopologyData()
        {
            var parameter = topologyPM.GetElement(PathTempDriveIdentification) as IParameter;
            if (parameter != null)
            {
                var attributeReference = parameter.GetAttribute(SelectedReferencePath);
                // Each value goes into both its Previous and its Current field, so the two match
                // until the user edits; a missing attribute gives null for both.
                _currentTopologyModel.PreviousReference = _currentTopologyModel.CurrentReference = attributeReference != null ? attributeReference.AsString() : null;

                var attributeFirmwareVersion = parameter.GetAttribute(SelectedFirmwareVersion);
                _currentTopologyModel.PreviousFirmwareVersion = _currentTopologyModel.CurrentFirmwareVersion = attributeFirmwareVersion != null ? attributeFirmwareVersion.AsString() : null;

                var attributeNominalCurrent = parameter.GetAttribute(SelectedNominalCurrent);
                _currentTopologyModel.PreviousMaxCurrent = _currentTopologyModel.CurrentMaxCurrent = attributeNominalCurrent != null ? attributeNominalCurrent.AsString() : null;

                var attributeOptionCard = topologyPM.GetElement(Ob1SelectedItemPath) as IAttribute;
                // UpdateValueToModel compares the trimmed new option-card selection against this
                // stored OB1 name.
                _currentTopologyModel.PreviousOptionCard = _currentTopologyModel.CurrentOptionCard = attributeOptionCard != null ? attributeOptionCard.AsString() : null;

                var parameterVoltage = parameter.GetAttribute(SelectedVoltage);
                _currentTopologyModel.PreviousVoltage = _currentTopologyModel.CurrentVoltage = parameterVoltage != null ? parameterVoltage.AsString() : null;

                // Must run before the check below, which reads the CurrentIpRating set there.
                GetPreviousPowerRatingIpValues(parameter);
                // Uses the attribute cached by UpdateDeviceName at initialization; null if none
                // was found.
                _currentTopologyModel.DeviceName = _attributeDeviceName?.AsString();

                if (String.IsNullOrEmpty(_currentTopologyModel.CurrentVoltage) || String.IsNullOrEmpty(_currentTopologyModel.CurrentIpRating))
                {
                    // The flag is true only while VoltageIPRule runs, which happens when either
                    // the voltage or the IP rating is empty.
                    _currentTopologyModel.IsVoltageIPUpdateReq = true;
                    ExecuteRuleContext("VoltageIPRule");
                    _currentTopologyModel.IsVoltageIPUpdateReq = false;
                }

                ExecuteRuleContext("GetPreviousPowerUnitTypeRule");

                ExecuteRuleContext("OptionBoardRuleContext");

                // The same model is sent under two ids, after the option-board rule has also
                // updated it.
                SendInfoToHmi("PrepareModifyTopologyData", _currentTopologyModel);
                SendInfoToHmi("OptionBoardRuleContext", _currentTopologyModel);
            }
        }

        /// <summary>
        /// Get Previous Power RateIng and IpRating Values
        /// </summary>
        /// <param name="identificationParameter"></param>
        private void GetPreviousPowerRatingIpValues(IParameter identificationParameter)
        {
            var parameterPowerUnit = identificationParameter.GetAttribute(SelectedPowerUnit);
            _currentTopologyModel.PreviousPowerUnitType = _currentTopologyModel.PowerRatingUnitType = parameterPowerUnit != null ? parameterPowerUnit.AsString() : null;

            // Picks the attribute by unit. A unit of "HP" reads Drive_PowerRatingHp into
            // CurrentPowerRating; "kW", any other text or a missing unit reads
            // Drive_PowerRatingKw.
            var powerRatingType = parameterPowerUnit != null && parameterPowerUnit.AsString() == "HP" ? SelectedPowerRatingInHp : SelectedPowerRatingInKw;
            var parameterPowerRating = identificationParameter.GetAttribute(powerRatingType);
            _currentTopologyModel.PreviousPowerRating = _currentTopologyModel.CurrentPowerRating = parameterPowerRating != null ? parameterPowerRating.AsString() : null;

            var parameterPowerInHpUnit = identificationParameter.GetAttribute(SelectedPowerRatingInHp);
            // Read whatever the unit is, so UpdatePowerValuesToModel can write it back.
            _currentTopologyModel.PowerRatingInHp = parameterPowerInHpUnit != null ? parameterPowerInHpUnit.AsString() : null;

            var parameterIp = identificationParameter.GetAttribute(SelectedIp);
            _currentTopologyModel.PreviousIpRating = _currentTopologyModel.CurrentIpRating = parameterIp != null ? parameterIp.AsString() : null;
        }

        /// <summary>
        /// Result whether creation mode is activated
        /// </summary>
        /// <returns></returns>
        private bool IsCreationModeActivated()
        {
            var info = base.GetInfoIdValue("CreationModeActivated") as GetInfoRsp;
            var response = info?.Value;
            // A missing response or a null value counts as not activated.
            return response != null && (bool)response;
        }

        #endregion Methods
    }
}
