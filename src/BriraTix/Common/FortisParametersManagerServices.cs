/*
 * Adapts the base parameters-manager services to a drive device. Raw, display, edit and percentage
 * values are converted through the drive parameter-manager port (FortisPmPort), and unit labels
 * are added or stripped. The apply, cancel and change hooks add checks and local commits around
 * the base behaviour. OnBeforeApplyActionRequest snapshots the modified attributes and flags
 * process-parameter edits. OnApplyActionRequest refuses ethernet edits while the drive runs,
 * commits ethernet and profinet parameters locally, calls the base apply, pushes security policies
 * and, when online, downloads encoded ethernet files. OnAfterApplyActionRequest raises the change
 * event; ports, models and bricks are resolved lazily through kernel.ElementsProvider and cached
 * in fields.
 */
using ArchitectureLayer;
using ArchitectureLayer.SecureCommunication;
using ArchitectureLayer.Services;
using CommonParameterTemplates;
using CommonParametersManager;
using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;
using FMP.FileTransfert;
using FortisParametersManager;
using BriraTix.ServiceHelper;
using GUILibraryInterfaces.DataObjects.Common;
using KernelInterfaces.Techno;
using ParametersManager;
using ParametersManager.Architecture;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Services;
using ParametersManager.Tools;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using Tools.CyberSecurity;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace BriraTix.Common
{
    /// <summary>
    /// Advance Specific Class to handle the bit level attribute for the port Synchronous write operation
    /// </summary>
    public class FortisParametersManagerServices : ParametersManagerServices
    {
        /// <summary>
        /// Synchronous service for wait for the E2 PROM ready
        /// </summary>
        private const string WaitForEPromReadyStatusService = "WaitForEPromReadyStatus";

        /// <summary>
        ///  Device Path to call the DD_Device Model
        /// </summary>
        private const string DeviceBrickPath = "FORTIS#DEV#Drive#DeviceModule.DD.Device";

        /// <summary>
        /// Advance Specific List to store the Advance Parameter and Sub Parameters
        /// </summary>
        private List<string> advancedConfigGroup = new List<string>();

        /// <summary>
        /// Advance Specific List to store the advance basic Parameter and Sub Parameters
        /// </summary>
        private List<string> basicConfigGroup = new List<string>();

        /// <summary>
        /// List of ethernet parameters of this device
        /// </summary>
        private readonly List<string> _ethernetList = new List<string>();

        /// <summary>
        ///  Advance Specific  	Group
        /// </summary>
        private IGroup ethernetGroup;

        /// <summary>
        /// Property names on extended attributes: ModifiedCV is copied from the parameter's
        /// Modified flag after a local apply and cleared by UpdateModifiedCvPropertyOfAttribute,
        /// which then recomputes ModifiedEx from ModifiedFS and ModifiedCV.
        /// </summary>
        private const string PropertyModifiedfs = "ModifiedFS";
        private const string PropertyModifiedcv = "ModifiedCV";
        private const string PropertyModifiedex = "ModifiedEx";
        /// <summary>
        /// Extra-data attribute that OnBeforeApplyActionRequest sets to "true" or "false" and that
        /// edits of P-numbered parameters set to "true"; it is looked up once and cached in
        /// processParameterModAttr.
        /// </summary>
        private const string ProcessParameterModifiedAttributePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ProcessParameterModified";
        /// <summary>
        /// IsDriveInRunMode reads this attribute and the next two; if any of the three is true the
        /// drive counts as running and IsApplyActionAllowed refuses ethernet edits.
        /// </summary>
        private const string MOTOR_RUNNING = "MDL#Environment|CFG#States|CFG#DeviceStates|PRM#MotorRunning|ATB#value";
        private const string DCINJECTION_RUNNING = "MDL#Environment|CFG#States|CFG#DeviceStates|PRM#CurrentInjection|ATB#value";
        private const string AUTOTUNE_RUNNING = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#AutotuneStates|PRM#Running|ATB#value";
        /// <summary>
        /// Read by DowngradedCom; when true, the embedded ethernet encoder file name is chosen from
        /// the VGP and firmware values instead of the configured name.
        /// </summary>
        private const string DOWNGRADEDCOMPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value";
        /// <summary>
        /// VGP value of the drive identification; in downgraded communication any value other than
        /// "0" selects the EthernetEmbV2 encoder file.
        /// </summary>
        private const string VGPPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_VGP";
        private const string DOWNGRADEDMODEPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedMode|ATB#value";
        /// <summary>
        /// Boolean flag written by the UpdateSignatureFlag request and read by the GetSignatureFlag
        /// request, both handled in DoExecute.
        /// </summary>
        private const string DynamicSignPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DynamicSign";
        /// <summary>
        /// Set to true at the start of OnCancelActionRequest and back to false at its end, so the
        /// flag is visible only while a cancel runs.
        /// </summary>
        private const string IsCancelApplied = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#IsCancelApplied";

        private const string _DRIVE_SUPR_CMPT_MODE = "DRIVE_SUP";
        private const string _DRIVE_LESS_CMPT_MODE = "DRIVE_LESS";
        /// <summary>
        /// Compared with the inherited dtmMode. In this mode ethernet-advanced edits get
        /// blocked-mode handling, ModifiedPS follows the factory comparison, and ModifiedCV flags
        /// are not cleared after apply or cancel.
        /// </summary>
        private const string DIRECT_MODE = "DIRECT_MODE";
        private const string BLOCKED_MODE = "BLOCKED_MODE";

        /// <summary>
        /// The write synchronized parameters service identifier
        /// </summary>
        private const string WRITE_SYNCHRONIZED_PARAMETERS_SERVICE_ID = "WriteSynchronizedParameters";

        /// <summary>
        /// Read by DriveFirmwareVersion; the value picks the encoder file in downgraded
        /// communication and decides whether device configuration counters are updated after a
        /// download.
        /// </summary>
        private const string DriveFirmware = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Firmware Version";

        /// <summary>
        /// The option board1 Name
        /// </summary>
        private const string optionBoard1_NameAttr =
            "MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB1_Current|PRM#OB1_Identification|ATB#OB1_Name";

        /// <summary>
        /// The device module motor running synchro mode
        /// </summary>
        private IAttribute motorRunning;

        /// <summary>
        /// The device module de current injection synchronize mode
        /// </summary>
        private IAttribute dcInjection;

        /// <summary>
        /// The device module autotune running synchronize mode
        /// </summary>
        private IAttribute autotuneRunning;

        /// <summary>
        /// The ps3 pm port
        /// </summary>
        private IDtmParametersManagerPort _mPs3PmPort;
        /// <summary>
        /// The service owner cast to DeviceBrick in the constructor; it is null when the owner is
        /// another type, and code that checks it then skips its work.
        /// </summary>
        private DeviceBrick systemDeviceBrick;
        /// <summary>
        /// Cached lookup of ProcessParameterModifiedAttributePath, filled by the first method that
        /// needs it and reused afterwards.
        /// </summary>
        private IAttribute processParameterModAttr;
        private IParametersManagerPort devicePm;
        /// <summary>
        /// Device configuration state parameter, looked up lazily and shared by
        /// ResetDeviceConfigurationCounter and DownloadEthernetFile, so resets and signature
        /// updates act on the same instance.
        /// </summary>
        private DeviceConfigStateParameters configStateParameter;
        /// <summary>
        /// Backing field of DeviceParameterModel.
        /// </summary>
        private IModel deviceParameterModel;

        /// <summary>
        /// The drive firmware attribute
        /// </summary>
        private IAttribute driveFirmwareAttribute;

        /// <summary>
        /// The device DTM device brick
        /// </summary>
        private DeviceBrick dtmDeviceBrick;

        /// <summary>
        /// The action request handler
        /// </summary>
        private ActionRequestHandler _actionRequestHandler;

        /// <summary>
        /// Backing field of FortisParametersManagerPort.
        /// </summary>
        private FortisParametersManagerPort _fortisParametersManagerPort;

        /// <summary>
        /// Set by OnBeforeApplyActionRequest when a process parameter is among the edits.
        /// GetTypeOfDatasetChange and OnAfterApplyActionRequest read it, and it stays set until the
        /// next apply begins.
        /// </summary>
        private bool processParametersHaveChanged;

        /// <summary>
        /// Snapshot of the modified attributes taken before the apply; OnApplyActionRequest uses it
        /// to clear ModifiedCV flags once nothing remains modified.
        /// </summary>
        private List<IAttribute> listofModifiedAttributesBeforeAction;

        /// <summary>
        /// Payload sent with the OnParameterChanged event.
        /// </summary>
        private const string ON_PARAMETER_CHANGED_ROOT = "<OnParameterChanged/>";

        /// <summary>
        /// Initializes a new instance of the <see cref="FortisParametersManagerServices"/> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public FortisParametersManagerServices(IServiceOwner serviceOwner) : base(serviceOwner)
        {
            // An owner that is not a DeviceBrick leaves systemDeviceBrick null.
            this.systemDeviceBrick = serviceOwner as DeviceBrick;
        }

        /// <summary>
        /// Gets the action request handler.
        /// </summary>
        /// <value>The action request handler.</value>
        private ActionRequestHandler ActionRequestHandler
        {
            get
            {
                // Created on first access and kept; it is bound to the owner brick known at that
                // moment.
                if (_actionRequestHandler == null)
                {
                    _actionRequestHandler = new ActionRequestHandler(systemDeviceBrick);
                }
                return _actionRequestHandler;
            }
        }

        /// <summary>
        /// Gets the fortis parameters manager port.
        /// </summary>
        /// <value>The fortis parameters manager port.</value>
        private FortisParametersManagerPort FortisParametersManagerPort
        {
            get
            {
                if (_fortisParametersManagerPort == null)
                {
                    // The cast gives null when the port is not a FortisParametersManagerPort;
                    // while the field stays null the lookup is tried again on the next access.
                    _fortisParametersManagerPort = FortisPmPort as FortisParametersManagerPort;
                }
                return _fortisParametersManagerPort;
            }
        }

        /// <summary>
        /// Manages  Execute Synchronous services.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        /// <returns>
        /// <br />
        /// </returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Only the UpdateSignatureFlag branch uses this.
            bool value = false;

            // store parameters value for further use
            PMServicesType serviceIdentifier = PMServicesType.None;
            // The first argument selects a base service: either a PMServicesType value or an Int32
            // that maps to a defined member. Example: an argument 3 becomes that service when 3 is
            // defined in the enum; an undefined integer leaves None.
            if (arguments != null && arguments.Length > 0)
            {
                if (arguments[0] is PMServicesType)
                {
                    serviceIdentifier = (PMServicesType)arguments[0];
                }
                else if (arguments[0] is Int32 && Enum.IsDefined(typeof(PMServicesType), arguments[0]))
                {
                    // This is to allow the Fortis scripts to call this synchro service
                    // ONLY FOR INTERNAL needs
                    // No to be used in any kind of IOD
                    serviceIdentifier = (PMServicesType)arguments[0];
                }
            }

            //FortisParametersManagerServices specific
            if (arguments != null && serviceIdentifier == PMServicesType.None && arguments.Length > 2 && arguments[1].ToString().Equals("UpdateSignatureFlag"))
            {
                // Reached only when the first argument named no service and the second is the text
                // UpdateSignatureFlag; the third must be a bool. Example: {"x",
                // "UpdateSignatureFlag", true} sets the dynamic-sign attribute and returns an
                // empty array.
                value = (bool)arguments[2];
                UpdateDynamicSignFlag(value);

                // Returning here skips the base dispatch.
                return new object[] { };
            }

            // Example: {null, "GetSignatureFlag"} returns a one-element array holding the current
            // dynamic-sign flag.
            if (arguments != null && serviceIdentifier == PMServicesType.None && arguments.Length > 1 && arguments[1].ToString().Equals("GetSignatureFlag"))
            {
                return new object[] { GetDynamicSignFlag() };
            }

            // Every other request, including a recognised PMServicesType, is handled by the base
            // class.
            return base.DoExecute(arguments);
        }

        private void UpdateDynamicSignFlag(bool value)
        {
            // The flag lives in the system device module's extra-data parameter model; nothing is
            // written when that model's port is null.
            IParametersManagerPort devicePort = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("FORTIS#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel").parameterManagerPort;
            if (devicePort != null)
            {
                IAttribute attribute = devicePort.GetAttribute(DynamicSignPath);
                attribute.ChangeFrom(this, value, true);
            }
        }

        private bool GetDynamicSignFlag()
        {
            bool value = false;
            IParametersManagerPort devicePort = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("FORTIS#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel").parameterManagerPort;
            if (devicePort != null)
            {
                // Returns false when the port is missing.
                value = devicePort.GetAttribute(DynamicSignPath).AsBoolean();
            }
            return value;
        }

        protected override string GetRawValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
        {
            // Raw values of custom parameters come from the drive port alone, and are null when
            // the port cannot be resolved.
            return FortisPmPort?.GetRawValueOfAttribute(deviceParameter, attributeId);
        }
        protected override string GetDisplayModeValueOfAttribute(IAttribute relatedAttribute)
        {
            // The base display text is converted by the drive port from real to displayed form;
            // only the listed value-type attributes get the unit label appended.
            string value = base.GetDisplayModeValueOfAttribute(relatedAttribute);
            value = FortisPmPort?.TransformRealValueToDisplayedValue(relatedAttribute, value);
            if (relatedAttribute.Id == "Value" || relatedAttribute.Id == "DisplayedValue"
                || relatedAttribute.Id == "DisplayedFactoryValue" || relatedAttribute.Id == "DisplayedMinValue"
                || relatedAttribute.Id == "DisplayedMaxValue" || relatedAttribute.Id == "Conf0Value" || relatedAttribute.Id == "DisplayedConf0Value"
                )
            {
                // Example: a numeric "Value" attribute showing "50" with unit "Hz" becomes "50
                // Hz"; a mixed attribute whose value is a text choice gets no unit.
                if (CheckIfUnitIsApplicableForTheValue(relatedAttribute))
                {
                    CommonParameterTemplates.DeviceParameter deviceParameter = relatedAttribute.Parent as CommonParameterTemplates.DeviceParameter;
                    if (deviceParameter != null && !string.IsNullOrEmpty(deviceParameter.UnitLabel))
                    {
                        value += " " + deviceParameter.UnitLabel;
                    }
                }
            }
            return value;
        }

        private bool CheckIfUnitIsApplicableForTheValue(IAttribute valueAttribute)
        {
            // Non-mixed attributes, and null, count as numeric. A mixed attribute takes a unit
            // only when its string parses as a long: "120" does, "12.5" and a text choice do not.
            bool bReturnValue = true;
            if (valueAttribute is AbstractMixedAttribute)
            {
                long intValue;
                bReturnValue = long.TryParse(valueAttribute.AsString(), out intValue);
            }
            return bReturnValue;
        }
        protected override string GetDisplayModeValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
        {
            string value = null;
            if (deviceParameter != null)
            {
                // Returns the custom parameter's stored attribute text as is, without port
                // conversion or unit.
                value = deviceParameter.GetAttributeValue(attributeId);
            }
            return value;
        }
        protected override string GetEditModeValueOfAttribute(IAttribute relatedAttribute)
        {
            // Same conversion as in display mode but with no unit suffix, so the text can be
            // edited and parsed back.
            string value = base.GetEditModeValueOfAttribute(relatedAttribute);
            value = FortisPmPort?.TransformRealValueToDisplayedValue(relatedAttribute, value);
            return value;
        }
        protected override string GetEditModeValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
        {
            // Delegated to the drive port.
            return FortisPmPort?.GetEditModeValueOfAttribute(deviceParameter, attributeId);
        }
        protected override string GetEditModeIncrementedValue(IAttribute relatedAttribute, string oldEditModeValue)
        {
            string returnedEditModeValue = oldEditModeValue;
            // Stepping works on real values: the displayed text is converted to real, stepped by
            // the base, then converted back. If the first conversion fails, the old text is
            // returned unchanged.
            string rawValueofDisplayedValue = FortisPmPort?.TransformDisplayedValueToRealValue(relatedAttribute, oldEditModeValue);
            if (rawValueofDisplayedValue != null && relatedAttribute.Id == "Conf0Value")
            {
                ICustomParameter customParameter = relatedAttribute.Parent as ICustomParameter;
                if (customParameter != null)
                {
                    // For Conf0Value the step is taken against the parameter's Value attribute, so
                    // its data type and range govern the result; when the base returns null the
                    // unstepped real value is kept.
                    IExtendedAttribute attribute = customParameter.GetAttribute("Value");
                    if (attribute != null)
                    {
                        returnedEditModeValue = base.GetEditModeIncrementedValue(attribute, rawValueofDisplayedValue) ?? rawValueofDisplayedValue;
                    }
                }
                returnedEditModeValue = FortisPmPort?.TransformRealValueToDisplayedValue(relatedAttribute, returnedEditModeValue);
            }
            else if (rawValueofDisplayedValue != null)
            {
                returnedEditModeValue = base.GetEditModeIncrementedValue(relatedAttribute, rawValueofDisplayedValue) ?? rawValueofDisplayedValue;
                returnedEditModeValue = FortisPmPort?.TransformRealValueToDisplayedValue(relatedAttribute, returnedEditModeValue);
            }
            return returnedEditModeValue;
        }

        protected override string GetEditModeDecrementedValue(IAttribute relatedAttribute, string oldEditModeValue)
        {
            string returnedEditModeValue = oldEditModeValue;
            // Mirrors GetEditModeIncrementedValue with a downward step.
            string rawValueofDisplayedValue = FortisPmPort?.TransformDisplayedValueToRealValue(relatedAttribute, oldEditModeValue);
            if (rawValueofDisplayedValue != null)
            {
                if (relatedAttribute?.Id == "Conf0Value")
                {
                    var customParameter = relatedAttribute.Parent as ICustomParameter;
                    if (customParameter != null)
                    {
                        IExtendedAttribute attribute = customParameter.GetAttribute("Value");
                        if (attribute != null)
                        {
                            // Conf0Value borrows the Value attribute's stepping; the early return
                            // keeps the generic path below from stepping a second time.
                            returnedEditModeValue = base.GetEditModeDecrementedValue(attribute, rawValueofDisplayedValue) ?? rawValueofDisplayedValue;
                        }
                    }
                    returnedEditModeValue = FortisPmPort?.TransformRealValueToDisplayedValue(relatedAttribute, returnedEditModeValue);
                    return returnedEditModeValue;
                }
            }

            // Other attributes are stepped against themselves, and the result is converted back to
            // displayed form.
            if (rawValueofDisplayedValue != null)
            {
                returnedEditModeValue = base.GetEditModeDecrementedValue(relatedAttribute, rawValueofDisplayedValue) ?? rawValueofDisplayedValue;
                returnedEditModeValue = FortisPmPort?.TransformRealValueToDisplayedValue(relatedAttribute, returnedEditModeValue);
            }

            return returnedEditModeValue;
        }
        protected override bool IsValueInRangeOfAttribute(IAttribute relatedAttribute, string editModeValueToCheck)
        {
            bool returnedValue = false;
            // The displayed text is converted to a real value before the base range check; a
            // failed conversion counts as out of range.
            editModeValueToCheck = FortisPmPort?.TransformDisplayedValueToRealValue(relatedAttribute, editModeValueToCheck);
            if (editModeValueToCheck != null)
            {
                returnedValue = base.IsValueInRangeOfAttribute(relatedAttribute, editModeValueToCheck);
            }
            return returnedValue;
        }
        protected override bool WriteEditModeValueToAttribute(object sender, IAttribute relatedAttribute, string newEditModeValue)
        {
            bool returnedValue = false;
            // If the conversion fails nothing is written and false is returned.
            newEditModeValue = FortisPmPort?.TransformDisplayedValueToRealValue(relatedAttribute, newEditModeValue);
            if (newEditModeValue != null)
            {
                // Conf0Value is range-checked against the parameter's Value attribute instead of
                // itself, then written, and then its DisplayedConf0Value text is rebuilt.
                if (relatedAttribute.Id == "Conf0Value")
                {
                    var customParameter = relatedAttribute.Parent as ICustomParameter;
                    if (customParameter != null)
                    {
                        IExtendedAttribute valueAttribute = customParameter.GetAttribute("Value");
                        // If the parent is not a custom parameter, returnedValue stays false and
                        // nothing is written.
                        returnedValue = base.IsValueInRangeOfAttribute(valueAttribute, newEditModeValue);
                    }
                    if (returnedValue)
                    {
                        returnedValue = base.WriteEditModeValueToAttribute(sender, relatedAttribute, newEditModeValue);

                        string displayValue = FortisPmPort?.TransformRealValueToDisplayedValue(relatedAttribute, newEditModeValue);
                        bool isUnitApplicable = CheckIfUnitIsApplicableForTheValue(relatedAttribute);
                        CommonParameterTemplates.DeviceParameter devParameter = relatedAttribute.Parent as CommonParameterTemplates.DeviceParameter;

                        // Enumerated attributes take their displayed label directly, and mixed
                        // ones add the unit only when the value is numeric. Example: a mixed
                        // Conf0Value of "30" with unit "s" shows "30 s".
                        if (relatedAttribute is IEnumerableAttribute)
                        {
                            if (devParameter != null)
                            {
                                string value = relatedAttribute.AsDisplayedValue();
                                if (relatedAttribute is AbstractMixedAttribute)
                                {
                                    if (isUnitApplicable)
                                    {
                                        value = value + " " + devParameter.UnitLabel;
                                    }
                                }
                                devParameter.DisplayedConf0Value = value;
                            }

                        }
                        else if (devParameter != null && isUnitApplicable)
                        {
                            // Non-enumerated attributes update DisplayedConf0Value only when the
                            // unit applies and the label is non-empty; otherwise the previous text
                            // stays.
                            if (!string.IsNullOrEmpty(devParameter.UnitLabel))
                            {
                                devParameter.DisplayedConf0Value = displayValue + " " + devParameter.UnitLabel;
                            }
                        }
                    }
                }
                else
                {
                    // Other attributes go straight to the base write with the converted real
                    // value.
                    returnedValue = base.WriteEditModeValueToAttribute(sender, relatedAttribute, newEditModeValue);
                }
            }
            return returnedValue;
        }

        protected override string GetDisplayModeValueFromRawValue(IAttribute relatedAttribute, string rawValue)
        {
            // The base result is kept only when the drive port is missing; otherwise it is
            // replaced below.
            string displayModeValue = base.GetDisplayModeValueFromRawValue(relatedAttribute, rawValue);
            IAttribute tempAttr = null;
            // For enumerated attributes the raw value is first mapped to its display label through
            // a temporary attribute of the same data type, seeded with the current value and the
            // type's range.
            if (relatedAttribute is IEnumerableAttribute)
            {
                DataType dataType = relatedAttribute.DataType as DataType;
                if (dataType != null)
                {
                    tempAttr = dataType.InstantiateAttribute("temp", false, relatedAttribute.AsString());
                    tempAttr.UpdateRange(dataType.GetRange());
                    bool isParsable;
                    double doubleValue;
                    // Numeric text is assigned as a value, and anything else is parsed as a
                    // display label. A failed change is swallowed, so the temporary attribute
                    // keeps the seeded current value and that label is shown instead.
                    isParsable = double.TryParse(rawValue, out doubleValue);
                    try
                    {
                        if (isParsable && relatedAttribute is AbstractMixedAttribute)
                        {
                            tempAttr.ChangeFrom(this, rawValue, true);
                        }
                        else if (isParsable)
                        {
                            tempAttr.ChangeFrom(this, rawValue, true);
                        }
                        else
                        {
                            tempAttr.ChangeFromDisplayedString(this, rawValue, true);
                        }
                    }
                    catch (Exception)
                    {

                    }

                    // rawValue now holds the label, which the port then converts.
                    rawValue = tempAttr.AsDisplayedValue();
                }
            }
            if (FortisPmPort != null)
            {
                displayModeValue = FortisPmPort.TransformRealValueToDisplayedValue(relatedAttribute, rawValue);
                // tempAttr is null for non-enumerated attributes, which counts as numeric, so they
                // get the unit whenever a label is set; enumerated mixed attributes get it only if
                // the temporary value parses as a long.
                if (CheckIfUnitIsApplicableForTheValue(tempAttr))
                {
                    CommonParameterTemplates.DeviceParameter deviceParameter = relatedAttribute.Parent as CommonParameterTemplates.DeviceParameter;
                    if (deviceParameter != null && !string.IsNullOrEmpty(deviceParameter.UnitLabel))
                    {
                        displayModeValue += " " + deviceParameter.UnitLabel;
                    }
                }
            }
            return displayModeValue;
        }
        protected override string GetEditModeValueFromRawValue(IAttribute relatedAttribute, string rawValue)
        {
            // The base result is not used; the returned text comes from the drive port conversion.
            base.GetEditModeValueFromRawValue(relatedAttribute, rawValue);
            return FortisPmPort?.TransformRealValueToDisplayedValue(relatedAttribute, rawValue);
        }
        protected override string GetRawValueFromDisplayModeValue(IAttribute relatedAttribute, string displayModeValue)
        {
            // Example: the display text "50 Hz" on a DeviceParameter with unit "Hz" becomes "50 "
            // before conversion. Parents that are neither DeviceParameter nor IParameter give
            // null.
            string rawValue = displayModeValue;
            string transformedDisplayModeValue = null;
            if (relatedAttribute?.Parent is CommonParameterTemplates.DeviceParameter)
            {
                var parent = relatedAttribute.Parent as CommonParameterTemplates.DeviceParameter;
                if (parent != null)
                {
                    if (!string.IsNullOrEmpty(parent.UnitLabel))
                    {
                        rawValue = displayModeValue.Replace(parent.UnitLabel, string.Empty);
                    }
                    transformedDisplayModeValue = FortisPmPort?.TransformDisplayedValueToRealValue(relatedAttribute, rawValue);
                }
            }
            else if (relatedAttribute?.Parent is IParameter && relatedAttribute.Parent is IParameter)
            {
                // Plain IParameter parents have no unit label to strip.
                transformedDisplayModeValue = FortisPmPort?.TransformDisplayedValueToRealValue(relatedAttribute, rawValue);
            }
            return transformedDisplayModeValue;
        }

        protected override string GetRawValueFromDisplayModeValue(ICustomParameter customParameter, string attributeId, string displayModeValue)
        {
            string rawValue = null;
            // Only DeviceParameter instances yield a value; other custom parameters return null.
            // Example: "50 Hz" with unit "Hz" is reduced to "50" and then converted by the port.
            if (customParameter is CommonParameterTemplates.DeviceParameter)
            {
                var parent = customParameter as CommonParameterTemplates.DeviceParameter;
                if (parent != null)
                {
                    // A missing or empty unit label leaves the text as is, apart from trimming.
                    displayModeValue = (string.IsNullOrEmpty(parent.UnitLabel) ? displayModeValue : displayModeValue.Replace(parent.UnitLabel, string.Empty)).Trim();
                    rawValue = FortisPmPort?.TransformDisplayedValueToRealValue(parent, attributeId, displayModeValue);
                }
            }
            return rawValue;
        }

        protected override string GetRawValueFromEditModeValue(ICustomParameter deviceParameter, string attributeId, string editModeValue)
        {

            // Delegated to the drive port; null when the port is unavailable.
            return FortisPmPort?.TransformDisplayedValueToRealValue(deviceParameter, attributeId, editModeValue);
        }
        protected override string GetRawValueFromEditModeValue(IAttribute relatedAttribute, string editModeValue)
        {
            // As with edit-mode reads, the base result is dropped in favour of the port
            // conversion.
            base.GetRawValueFromEditModeValue(relatedAttribute, editModeValue);
            return FortisPmPort?.TransformDisplayedValueToRealValue(relatedAttribute, editModeValue);
        }
        protected override string GetPercentageModeValueOfAttribute(IAttribute relatedAttribute)
        {
            string value = null;
            if (relatedAttribute != null)
            {
                // The attribute's parent and id are passed to the port; a parent that is not a
                // custom parameter is passed as null.
                value = FortisPmPort?.GetPercentageModeValueOfAttribute(relatedAttribute.Parent as ParametersManager.Valorizations.Parameters.ICustomParameter, relatedAttribute.Id);
            }
            return value;
        }

        protected override string GetPercentageModeValueOfAttribute(ICustomParameter parameter, string attributeId)
        {
            return FortisPmPort?.GetPercentageModeValueOfAttribute(parameter, attributeId);
        }
        protected override bool OnBeforeApplyActionRequest()
        {
            // Reset before the scan so that a flag left by a previous apply does not carry over.
            processParametersHaveChanged = false;
            // The snapshot is kept in a field and used again after the base apply.
            listofModifiedAttributesBeforeAction = GetListOfModifiedParameters();
            foreach (IAttribute parameter in listofModifiedAttributesBeforeAction)
            {
                if (parameter.Parent != null && parameter.Parent.Id != null)
                {
                    string parameterId = parameter.Parent.Id;
                    // Process parameters are those whose parent id matches the P-number pattern or
                    // one of the listed ids, or whose grandparent is one of the I/O-scanning
                    // configurations. Example: without dPAC a parent id "P012" matches, while
                    // "P112" matches only with dPAC.
                    if (GetRegularExpression().IsMatch(parameterId) || parameterId.Equals("IOSA") || parameterId.Equals("CIO2")
                        ||
                        parameterId.Equals("IoScanParameter") || parameter.Parent.Parent.Id.Equals("IOScanningConfiguration")
                        || parameter.Parent.Parent.Id.Equals("IOScanningConfigurationOption"))
                    {
                        // The first match sets the extra-data flag to "true" and stops the scan;
                        // if the flag attribute cannot be found, the scan goes on.
                        processParameterModAttr = processParameterModAttr ?? systemDeviceBrick.ExtraDataParametersManager.GetAttribute(ProcessParameterModifiedAttributePath);
                        if (processParameterModAttr != null)
                        {
                            processParameterModAttr.ChangeFrom(this, "true", true);
                            processParametersHaveChanged = true;
                            break;
                        }
                    }
                }
            }

            // Without a match the flag is written as "false", so the stored value describes only
            // this apply's edits.
            if (!processParametersHaveChanged)
            {
                processParameterModAttr = processParameterModAttr ?? systemDeviceBrick.ExtraDataParametersManager.GetAttribute(ProcessParameterModifiedAttributePath);
                if (processParameterModAttr != null)
                {
                    processParameterModAttr.ChangeFrom(this, "false", true);
                }
            }
            
            bool returnValue = false;
            // With no edits the base pre-apply step is skipped and the apply goes ahead.
            if (listofModifiedAttributesBeforeAction.Count > 0)
            {
                returnValue = base.OnBeforeApplyActionRequest();
            }
            else
            {
                returnValue = true;
            }
            return returnValue;
        }

        private Regex GetRegularExpression()
        {
            Regex regex;
            // The pattern is not anchored and matches anywhere in the id. With dPAC, "P105" and
            // "XP150" match; without dPAC, "P012" matches and "P105" does not. A new Regex is
            // built on each call.
            if (IsDpacAndServiceExists())
            {
                regex = new Regex("[P][1][0-9][0-9]");
            }
            else
            {
                regex = new Regex("[P][0][0-9][0-9]");
            }
            return regex;
        }

        private bool IsApplyActionAllowed()
        {
            bool applyActionAllowed = true;
            // The check is made only while the motor runs, DC injection is active or autotune
            // runs; with the drive stopped, the apply is allowed.
            if (IsDriveInRunMode())
            {
                bool ethernetParametersModified = false;
                List<IAttribute> paramList = GetListOfModifiedParameters();
                // The scan stops at the first attribute whose parent is in the ethernet basic or
                // advanced list, or that the port marks as mutable.
                foreach (IAttribute attribute in paramList)
                {
                    List<string> ethernetBasicList = FortisPmPort?.GetEthernetBasicList;
                    if (ethernetBasicList != null && ethernetBasicList.Contains(attribute.Parent.Id))
                    {
                        ethernetParametersModified = true;
                        break;
                    }

                    List<string> ethernetAdvanceList = FortisPmPort?.GetEthernetAdvanceList;
                    if (ethernetAdvanceList != null && ethernetAdvanceList.Contains(attribute.Parent.Id))
                    {
                        ethernetParametersModified = true;
                        break;
                    }

                    IDtmParametersManagerPort fortisParametersManager = FortisPmPort;
                    if (fortisParametersManager != null && fortisParametersManager.IsMutableParameter(attribute))
                    {
                        ethernetParametersModified = true;
                        break;
                    }
                }

                // Refusal also needs a function manager to show the warning; without one,
                // applyActionAllowed stays true.
                if (systemDeviceBrick != null && systemDeviceBrick.functionManager != null && ethernetParametersModified)
                {
                    CultureInfo culture = kernel.ServicesManager.GetUICulture();
                    if (culture != null)
                    {
                        // The resource culture is set from the UI culture before the message
                        // strings are read, so they appear in the user's language.
                        BriraTix.Properties.Resources.Culture = culture;
                    }
                    MsgConf msgIntro = new MsgConf(MsgIco.Warn, MsgStyle.Titled, MsgBt.OK, BriraTix.Properties.Resources.Message_Title_Apply_Action);
                    List<string> listOfStringForIntro = new List<string>();
                    listOfStringForIntro.Add(BriraTix.Properties.Resources.Message_ModificationNotAllowed);
                    systemDeviceBrick.functionManager.DisplayMessageDialogBox(msgIntro, listOfStringForIntro);
                    applyActionAllowed = false;
                }
            }
            return applyActionAllowed;
        }
        protected override bool OnApplyActionRequest()
        {
            bool returnValue = false;
            if (IsApplyActionAllowed())
            {
                // Custom parameters are captured before the base apply and handed to
                // ManageSecurityParameterUpdate after it.
                List<ICustomParameter> modifiedbeforeApplyConfigParams = GetListOfModifiedCustomParameters();
                // WIB marks embedded ethernet edits and WOB marks dPAC option ethernet edits; they
                // decide which encoder files are downloaded after the base apply.
                bool WibServicesNeedUpdates = false;
                bool WOBServicesNeedUpdates = false;
                List<IAttribute> parameterList = GetListOfModifiedParameters();
                bool deviceNameSetToModel = false;
                foreach (IAttribute parameter in parameterList)
                {
                    // Any parameter whose parent id contains PAN rebuilds the device name from all
                    // PAN words; the flag limits this to once per apply.
                    if (!deviceNameSetToModel && parameter != null)
                    {
                        if (parameter.Parent?.Id != null && parameter.Parent.Id.Contains("PAN"))
                        {
                            UpdateDeviceNameToEnvModel();
                            deviceNameSetToModel = true;
                        }
                    }

                    // A SystemName edit sends its value as the device name directly, once for each
                    // such attribute.
                    if (parameter != null && parameter.Parent?.Id != null && parameter.Parent.Id.Contains("SystemName"))
                    {
                        ActionRequestHandler?.UpdateDeviceNameToEnvModel(parameter.AsString());
                    }

                    if (IsDpacAndServiceExists())
                    {
                        // A missing port gives false through the null-coalescing default.
                        if (FortisParametersManagerPort?.GetOptionEthernetParametersList.Contains(parameter.Parent.Id) ?? false)
                        {
                            WOBServicesNeedUpdates = true;
                        }
                    }

                    List<string> ethernetAdvanceList = FortisPmPort?.GetEthernetAdvanceList;
                    // Ethernet-advanced edits are committed here, before the base apply, and their
                    // ModifiedCV property copies the parameter's Modified state right after
                    // ApplyChanges.
                    if (ethernetAdvanceList != null && ethernetAdvanceList.Contains(parameter.Parent.Id))
                    {
                        WibServicesNeedUpdates = true;
                        parameter.ApplyChanges();
                        IExtendedAttribute attribute = parameter as IExtendedAttribute;
                        if (attribute != null)
                        {
                            IAttribute property;
                            if ((property = attribute.GetProperty(PropertyModifiedcv)) != null)
                            {
                                property.ChangeFrom(this, parameter.Modified, true);
                            }
                        }
                    }

                    List<string> profinetParametersList = FortisPmPort?.GetProfinetParametersList;
                    // Profinet parameters get the same local commit and ModifiedCV update, without
                    // causing a file download.
                    if (parameter != null && profinetParametersList != null && parameter.Parent.Id != null && profinetParametersList.Contains(parameter.Parent.Id))
                    {
                        parameter.ApplyChanges();
                        IExtendedAttribute attribute = parameter as IExtendedAttribute;
                        if (attribute != null)
                        {
                            IAttribute property;
                            if ((property = attribute.GetProperty(PropertyModifiedcv)) != null)
                            {
                                property.ChangeFrom(this, parameter.Modified, true);
                            }
                        }
                    }

                    List<string> ethernetDeviceParametersBasicList = FortisPmPort?.GetEthernetDeviceParametersBasicList;
                    if (ethernetDeviceParametersBasicList != null && parameter != null)
                    {
                        // Basic ethernet device parameters are committed locally too, and their
                        // ModifiedPS attribute is refreshed as well.
                        if (parameter.Parent?.Id != null && ethernetDeviceParametersBasicList.Contains(parameter.Parent.Id))
                        {
                            parameter.ApplyChanges();
                            IExtendedAttribute attribute = parameter as IExtendedAttribute;
                            if (attribute != null)
                            {
                                IAttribute property;
                                if ((property = attribute.GetProperty(PropertyModifiedcv)) != null)
                                {
                                    property.ChangeFrom(this, parameter.Modified, true);
                                }
                            }
                            IParameter param = parameter.Parent as IParameter;
                            IAttribute parameterModifiedAttr = param?.GetAttribute("ModifiedPS");
                            if (parameterModifiedAttr != null)
                            {
                                // In direct mode ModifiedPS is true when the displayed value
                                // differs from the factory value, e.g. "10" against a factory "5";
                                // in other modes it is cleared.
                                if (dtmMode == DIRECT_MODE)
                                {
                                    IAttribute factoryValueAttr = param.GetAttribute("FactoryValue");
                                    if (factoryValueAttr != null)
                                    {
                                        bool isDiff = IsDifferentFromFactoryValue(factoryValueAttr, parameter.AsDisplayedValue());
                                        parameterModifiedAttr.ChangeFrom(this, isDiff, true);
                                    }
                                }
                                else
                                {
                                    parameterModifiedAttr.ChangeFrom(this, false, true);
                                }
                            }
                        }
                    }

                    if (IsDpacAndServiceExists())
                    {
                        // WOB is set earlier in the same iteration, so each dPAC option ethernet
                        // attribute reaches this commit.
                        if (WOBServicesNeedUpdates && FortisParametersManagerPort != null && FortisParametersManagerPort.GetOptionEthernetParametersList != null && FortisParametersManagerPort.GetOptionEthernetParametersList.Contains(parameter.Parent.Id))
                        {
                            parameter.ApplyChanges();
                            IExtendedAttribute attribute = parameter as IExtendedAttribute;
                            if (attribute != null)
                            {
                                IAttribute property;
                                if ((property = attribute.GetProperty(PropertyModifiedcv)) != null)
                                {
                                    property.ChangeFrom(this, parameter.Modified, true);
                                }
                            }
                        }
                    }
                }

                // The base apply runs after the local commits above and before the security-policy
                // and file-download steps.
                returnValue = base.OnApplyActionRequest();

                // Security policy parameters are handled after the base apply, from the list
                // captured before it.
                ManageSecurityParameterUpdate(modifiedbeforeApplyConfigParams);

                // File downloads need both online synchronisation and the
                // EtherNetFileRelatedParameters configuration, which supplies the encoder file
                // names and device paths.
                IConfiguration configuration = DeviceParameterModel?.GetConfiguration("EtherNetFileRelatedParameters");

                if (IsOnline() && configuration != null)
                {
                    DeviceBrick device = kernel.ElementsProvider.GetElement<DeviceBrick>(DeviceBrickPath);

                    if (WibServicesNeedUpdates)
                    {
                        object[] statusResult = null;
                        bool isSuccess = false;
                        if (device != null)
                        {
                            // The device is asked through WaitForEPromReadyStatus for its
                            // readiness; only a first result element whose text parses as true
                            // lets the embedded file be sent, otherwise an apply-failed dialog
                            // appears.
                            if (device.SynchronousServiceExists(WaitForEPromReadyStatusService))
                            {
                                statusResult = device.ExecuteSynchronousDeviceService(WaitForEPromReadyStatusService, null);
                            }
                        }

                        if (statusResult != null && statusResult.Length != 0)
                        {
                            bool.TryParse(statusResult[0].ToString(), out isSuccess);
                        }

                        if (isSuccess)
                        {
                            string downloadPath = null;
                            string encorderFile = null;
                            // The configured encoder name and download path are read from the
                            // Value attributes of two configuration parameters.
                            IParameter encodeFileWIBEthernetParm = configuration.GetParameter("Ethernet_Embedded_EncoderFile_Name");
                            if (encodeFileWIBEthernetParm != null)
                            {
                                encorderFile = encodeFileWIBEthernetParm.GetAttribute("Value").AsString();
                            }
                            IParameter pathWIBEthernetParm = configuration.GetParameter("Ethernet_Embedded_File_Path");
                            if (pathWIBEthernetParm != null)
                            {
                                downloadPath = pathWIBEthernetParm.GetAttribute("Value").AsString();
                            }
                            IAttribute VGP_Attr = systemDeviceBrick?.ParametersManager?.GetAttribute(VGPPath);

                            // In downgraded communication the configured name is overridden. A VGP
                            // other than "0" gives EthernetEmbV2; a VGP of "0" gives EthernetEmb
                            // unless the firmware text contains "_Shadow", which gives
                            // EthernetEmbV2 again.
                            if (VGP_Attr != null && DowngradedCom())
                            {
                                if (!VGP_Attr.AsString().Equals("0"))
                                {
                                    encorderFile = "EthernetEmbV2";
                                }
                                else
                                {
                                    if (DriveFirmwareVersion?.Contains("_Shadow") == false)
                                    {
                                        encorderFile = "EthernetEmb";
                                    }
                                    else
                                    {
                                        encorderFile = "EthernetEmbV2";
                                    }
                                }
                            }

                            // The encoded content is fetched from the device model by name with
                            // version "V1" and written under the "Proc:/Mod" prefix, e.g. a path
                            // "/eth.bin" becomes "Proc:/Mod/eth.bin".
                            byte[] content = DeviceParameterModel?.GetFileContent(encorderFile, "V1", "");

                            // Without a configured path nothing is downloaded.
                            if (downloadPath != null)
                            {
                                DownloadEthernetFile(content, "Proc:/Mod" + downloadPath);
                            }
                        }
                        else
                        {
                            systemDeviceBrick.functionManager.DisplayMessageDialogBox(new MsgConf(MsgIco.Err, MsgStyle.Titled, MsgBt.OK, BriraTix.Properties.Resources.APPLY_FAILED_HEADER),
                                new List<string>() { BriraTix.Properties.Resources.APPLY_FAILED_TEXT });
                        }
                    }

                    // The option ethernet file follows the same steps, but without the readiness
                    // check or the downgraded-mode override.
                    if (WOBServicesNeedUpdates && IsDpacAndServiceExists())
                    {
                        string downloadPath = null;
                        string encorderFile = null;
                        IParameter encodeFileWOBEthernetParam = configuration.GetParameter("Ethernet_Option_EncoderFile_Name");
                        IParameter pathWOBEthernetParam = configuration.GetParameter("Ethernet_Option_File_Path");

                        if (encodeFileWOBEthernetParam != null)
                        {
                            encorderFile = encodeFileWOBEthernetParam.GetAttribute("Value").AsString();
                        }
                        if (pathWOBEthernetParam != null)
                        {
                            downloadPath = pathWOBEthernetParam.GetAttribute("Value").AsString();
                        }
                        byte[] content = DeviceParameterModel?.GetFileContent(encorderFile, "V1", "");
                        if (downloadPath != null)
                        {
                            DownloadEthernetFile(content, "Proc:/Mod" + downloadPath);
                        }
                    }
                }
                // Offline, ethernet edits reset the device configuration state parameter instead
                // of downloading files.
                if (!IsOnline() && (WibServicesNeedUpdates || WOBServicesNeedUpdates))
                {
                    ResetDeviceConfigurationCounter();
                }
                List<IAttribute> listofParametersAfterAction = GetListOfModifiedParameters();
                // Outside direct mode, ModifiedCV flags are cleared once nothing remains modified
                // after the apply.
                if (dtmMode != DIRECT_MODE)
                {
                    UpdateModifiedCvPropertyOfAttribute(listofParametersAfterAction, listofModifiedAttributesBeforeAction);
                }

            }
            return returnValue;
        }

        private bool IsDpacAndServiceExists()
        {
            bool returnValue = false;
            // Both conditions are needed: the Drive sub-device must expose
            // DpacModuleValidaterService, and option board 1's name must start with a fixed
            // board-name prefix. The check runs again on every call, so a change of option board
            // counts at once.
            if (systemDeviceBrick?.SubDevices != null)
            {
                string subDeviceKey = "Drive";
                if ((systemDeviceBrick.SubDevices.ContainsKey(subDeviceKey) ? systemDeviceBrick.SubDevices[subDeviceKey] : null)?.SynchronousServiceExists("DpacModuleValidaterService") ?? false)
                {
                    IAttribute optionBoard1_Name = systemDeviceBrick.ParametersManager.GetAttribute(optionBoard1_NameAttr);
                    if (optionBoard1_Name != null)
                    {
                        string name = optionBoard1_Name.AsString();
                        if (name != null && name.StartsWith("ATV dPAC (VW3A3530D)"))
                        {
                            returnValue = true;
                        }
                    }
                }
            }
            return returnValue;
        }

        private void UpdateDeviceName(string name)
        {
            // Forwards the name to the action request handler.
            ActionRequestHandler?.UpdateDeviceNameToEnvModel(name);
        }

        private void ManageSecurityParameterUpdate(List<ICustomParameter> customParameters)
        {
            // Policies whose commit succeeded are removed from the modified list, and failed ones
            // have their edits cancelled.
            List<ICustomParameter> adteptedParameters = new List<ICustomParameter>();
            List<ICustomParameter> failedParameters = new List<ICustomParameter>();
            foreach (ICustomParameter customParameter in customParameters)
            {
                List<string> securityParameters = FortisPmPort?.GetSecurityParams;
                if (securityParameters != null && customParameter != null && customParameter.Id != null && securityParameters.Contains(customParameter.Id))
                {
                    CALSecurityPolicyParameters CALparameter = customParameter as CALSecurityPolicyParameters;
                    if (CALparameter != null)
                    {
                        // Slot mapping: SecurityPolicyPrm goes to Prm, SecurityPolicyPrmOption and
                        // SecurityPolicyPrmDpac go to WOB, and any other security parameter stays
                        // on PM.
                        SlotId SlotId = SlotId.PM;
                        if (CALparameter.Id == "SecurityPolicyPrm")
                        {
                            SlotId = SlotId.Prm;
                        }
                        else if (CALparameter.Id == "SecurityPolicyPrmOption" || CALparameter.Id == "SecurityPolicyPrmDpac")
                        {
                            SlotId = SlotId.WOB;
                        }
                        if (IsOnline())
                        {
                            // Online, a PM-slot policy is left to the base apply, which writes it
                            // to the device with the other modified parameters.
                            if (SlotId != SlotId.PM)
                            {
                                // Non-PM policies are sent to the secure connection service; the
                                // local commit happens only after that service reports success.
                                if (SetChannelAndUserPolicy(SlotId, CALparameter))
                                {
                                    CALparameter.ApplyAttributeChanges();
                                    adteptedParameters.Add(customParameter);
                                }
                                else
                                {
                                    failedParameters.Add(customParameter);
                                }
                            }
                        }
                        else
                        {
                            // Offline, each security policy is committed locally without calling a
                            // service.
                            CALparameter.ApplyAttributeChanges();
                            adteptedParameters.Add(customParameter);
                        }
                    }
                }
            }
            if (adteptedParameters.Count > 0)
            {
                RemoveAppliedParametersFromModifiedList(adteptedParameters);
            }
            if (failedParameters.Count > 0)
            {
                CancelCustomParametersModification(failedParameters);
            }
        }
        private bool SetChannelAndUserPolicy(SlotId slotId, CALSecurityPolicyParameters calParameter)
        {
            bool hasSucceeded = false;
            // Without a registered SecureConnectManagerService the method returns false, so the
            // caller cancels the policy edits.
            if (calParameter != null && kernel.ServicesManager.SynchronousServiceRegistered("SecureConnectManagerService"))
            {
                bool securityEnabled = calParameter.SecurityEnabled;
                // The channel policy is set first, with the enable flag and slot; only a bool true
                // result counts as success, and any other result or an empty array is failure.
                object[] objResult = kernel.ServicesManager.ExecuteInternalService("SecureConnectManagerService",
                                          new object[] { "SetSecureChannelPolicy", securityEnabled, slotId });
                bool isSuccess;
                if (objResult != null && objResult.Length > 0)
                {
                    var result = objResult[0];
                    if (result is bool)
                    {
                        isSuccess = (bool)result;
                    }
                    else
                    {
                        isSuccess = false;
                    }
                }
                else
                {
                    isSuccess = false;
                }
                if (isSuccess)
                {
                    // The credential rules are copied from the policy parameter's current values.
                    CredentialRules credentialRules = new CredentialRules();
                    credentialRules.MinimumLength = calParameter.MinimumLength;
                    credentialRules.PasswordHistory = calParameter.PasswordHistory;
                    credentialRules.SpecialCharacter = calParameter.SpecialCharacter;
                    credentialRules.NumericCharacters = calParameter.NumericCharacters;
                    credentialRules.AlphaCharacters = calParameter.AlphaCharacters;
                    credentialRules.PolicyMode = calParameter.PolicyMode;

                    // User rules are sent only when security is enabled and the policy was edited.
                    // Otherwise the six rule attributes are reverted and the call still succeeds,
                    // so a disabled policy drops pending rule edits.
                    if (securityEnabled && calParameter.HasPolicyModified())
                    {
                        object[] outcome = kernel.ServicesManager.ExecuteInternalService("SecureConnectManagerService",
                                             new object[] { "SetSecureUserPolicy", credentialRules, slotId });
                        bool success;
                        if (outcome != null && outcome.Length > 0)
                        {
                            var result = outcome[0];
                            if (result is bool)
                            {
                                success = (bool)result;
                            }
                            else
                            {
                                success = false;
                            }
                        }
                        else
                        {
                            success = false;
                        }
                        // Once the channel policy is set, the overall result follows the
                        // user-policy call.
                        hasSucceeded = success;
                    }
                    else
                    {
                        calParameter.CancelAttributeChanges("PolicyMode");
                        calParameter.CancelAttributeChanges("PasswordHistory");
                        calParameter.CancelAttributeChanges("SpecialCharacter");
                        calParameter.CancelAttributeChanges("NumericCharacters");
                        calParameter.CancelAttributeChanges("AlphaCharacters");
                        calParameter.CancelAttributeChanges("MinimumLength");
                        hasSucceeded = true;
                    }
                }
            }
            return hasSucceeded;
        }
        private void ResetDeviceConfigurationCounter()
        {
            CommonParametersManager.IDtmParametersManagerPort fortisPm = FortisPmPort;
            if (systemDeviceBrick != null)
            {
                if (systemDeviceBrick?.ProtocolsManager != null)
                {
                    // The reset runs only when no communication protocol is active and the project
                    // is not saved.
                    if (systemDeviceBrick?.ProtocolsManager.GetActiveProtocol() == null)
                    {
                        if (fortisPm != null && fortisPm.IsSavedProject() == false)
                        {
                            if (configStateParameter == null && DeviceParameterModel != null)
                            {
                                string deviceConfigurationStateConfigurationId = "DeviceConfigStateManagement";
                                // The state parameter is looked up once from the
                                // DeviceConfigStateManagement configuration and cached, and
                                // DownloadEthernetFile uses the same instance.
                                configStateParameter = DeviceParameterModel?.GetConfiguration(deviceConfigurationStateConfigurationId).GetParameter("DeviceConfigStatePrm") as DeviceConfigStateParameters;
                            }

                            if (configStateParameter != null)
                            {
                                configStateParameter.ResetToDefaultValue();
                            }
                        }
                    }
                }
            }
        }
        private bool DowngradedCom()
        {
            bool value = false;
            if (systemDeviceBrick != null)
            {
                // A missing attribute means not downgraded.
                IAttribute path = systemDeviceBrick.ExtraDataParametersManager.GetElement(DOWNGRADEDCOMPATH) as IAttribute;
                if (path != null)
                {
                    value = path.AsBoolean();
                }
            }
            return value;
        }

        private void DownloadEthernetFile(byte[] bufferToDownload, string filePath)
        {
            bool isSuccess = false;
            string error = null;
            // The option board type is read before the transfer; a value of "ADV", in any case,
            // later adds the option ethernet signature.
            IExtendedAttribute o1CTEthernetTypeAttr = deviceParameterModel?.GetConfiguration("RAM")?.GetParameter("O1CT")?.GetAttribute("Value");
            // The buffer is written in mode "w" to filePath through the communication service.
            FileTransferArgs fileTransferArgs = new FileTransferArgs
            {
                FileOpenMode = "w",
                FilePath = filePath,
                OperationAborted = false,
                DataToTransfer = bufferToDownload,
            };
            // While the protocol is in timeout, no transfer is tried and no dialog is shown.
            if (systemDeviceBrick != null && systemDeviceBrick.ProtocolsManager != null && !systemDeviceBrick.ProtocolsManager.IsInTimeout())
            {
                object[] result = systemDeviceBrick.ProtocolsManager.ExecuteCommunicationService(
                    "DownloadFile", new object[] { fileTransferArgs });
                // Success needs at least two result elements, with the first parsing as true;
                // otherwise the danger screen is shown.
                if (result != null && result.Length > 1)
                {
                    bool.TryParse(result[0].ToString(), out isSuccess);
                    if (!isSuccess)
                    {
                        error = result[1] as string;
                    }
                }

                if (isSuccess)
                {
                    if (configStateParameter == null && DeviceParameterModel != null)
                    {
                        string deviceConfigurationStateConfigurationId = "DeviceConfigStateManagement";
                        configStateParameter = DeviceParameterModel?.GetConfiguration(deviceConfigurationStateConfigurationId).GetParameter("DeviceConfigStatePrm") as DeviceConfigStateParameters;
                    }

                    if (configStateParameter != null)
                    {
                        // The signature is the MD5 hash as uppercase hex pairs joined by dashes,
                        // e.g. the bytes 0x01 0xAB give "01-AB".
                        string FileContentMD5 = BitConverter.ToString(MD5.Create().ComputeHash(bufferToDownload));
                        CommonDtmShared.DeviceConfigurationCountersImpl.DeviceConfigStateCounterUtility.UpdateEthernetSignature(
                            configStateParameter, FileContentMD5,
                            CommonDtmShared.DeviceConfigurationCountersImpl.DeviceConfigStateCounterUtility.StateOperation.Ethernet);
                        if (o1CTEthernetTypeAttr != null
                            && String.Equals(o1CTEthernetTypeAttr.AsString(), "ADV", StringComparison.OrdinalIgnoreCase))
                        {
                            CommonDtmShared.DeviceConfigurationCountersImpl.DeviceConfigStateCounterUtility.UpdateOptionEthernetSignature(configStateParameter,
                                FileContentMD5, CommonDtmShared.DeviceConfigurationCountersImpl.DeviceConfigStateCounterUtility.StateOperation.Ethernet);
                        }

                        // Device configuration counters are updated for every firmware version
                        // except the one compared here.
                        if (!"V1.1IEXX".Equals(DriveFirmwareVersion))
                        {
                            CommonDtmShared.DeviceConfigurationCountersImpl.DeviceConfigStateCounterUtility.UpdateDeviceConfigCounters(
                                kernel.ElementsProvider.GetElement<DeviceBrick>(DeviceBrickPath),
                                CommonDtmShared.DeviceConfigurationCountersImpl.DeviceConfigStateCounterUtility.StateOperation.Device);
                        }
                    }
                    // Blocks the calling thread for four seconds after a successful download
                    // before returning.
                    Thread.Sleep(4000);
                }
                else
                {
                    // Shown without a border and with no user data.
                    DisplayModalDialogBox("TransferInterruptionDangerScreen", false, null);
                }
            }
        }

        private bool IsDifferentFromFactoryValue(IAttribute attribute, string value)
        {
            bool isDifferent = false;
            // Display texts are compared literally, so "10" and "10.0" differ; an empty or null
            // value does not count as different.
            if (attribute != null && !string.IsNullOrEmpty(value))
            {
                isDifferent = attribute.AsDisplayedValue() != value;
            }
            return isDifferent;
        }
        private bool IsOnline()
        {
            bool returnValue = false;
            // Only the exact text "YES" counts as online, and a missing attribute means offline.
            if (synchroModeAttr != null && synchroModeAttr.AsString() == "YES")
            {
                returnValue = true;
            }
            return returnValue;
        }
        private bool IsDriveInRunMode()
        {
            bool returnValue = false;
            IParametersManagerPort devicePort = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("FORTIS#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel").parameterManagerPort;
            if (devicePort != null)
            {
                // The three attribute fields are refreshed on each call; if any of them is
                // missing, the drive counts as not running.
                motorRunning = devicePort.GetAttribute(MOTOR_RUNNING);
                dcInjection = devicePort.GetAttribute(DCINJECTION_RUNNING);
                autotuneRunning = devicePort.GetAttribute(AUTOTUNE_RUNNING);
                if (motorRunning != null && dcInjection != null && autotuneRunning != null)
                {
                    returnValue = motorRunning.AsBoolean() || dcInjection.AsBoolean() || autotuneRunning.AsBoolean();
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Displays the modal dialog box.
        /// </summary>
        /// <param name="panelId">The panel identifier.</param>
        /// <param name="showBorder">if set to <c>true</c> [show border].</param>
        /// <param name="userData">The user data.</param>
        /// <returns></returns>
        private int DisplayModalDialogBox(string panelId, bool showBorder, params object[] userData)
        {
            int btnResult = 0;
            // The first functions manager brick shows the panel, and the first element of its
            // result is unboxed as int; 0 is returned when no brick exists.
            IList<RENLAVO.FM.Architecture.FunctionsManagerBrick> functionsManagerBricks =
                kernel.ElementsProvider.GetElements<RENLAVO.FM.Architecture.FunctionsManagerBrick>();
            if (functionsManagerBricks.Count > 0)
            {
                RENLAVO.FM.Architecture.FunctionsManagerBrick functionsManagerBrick = functionsManagerBricks[0];

                btnResult = (int)(showBorder
                    ? (object[])functionsManagerBrick.DisplayComplexDialogBox(panelId, userData)
                    : (object[])functionsManagerBrick.DisplayComplexDialogBoxNoBorder(panelId, userData))[0];
            }
            return btnResult;
        }
        protected override bool IsPersistable(IAttribute relatedAttribute, IConfiguration configuration)
        {
            bool isPersistable = base.IsPersistable(relatedAttribute, configuration);
            // Attributes whose id starts with "Bit", e.g. "Bit3", are persistable even when the
            // base says no.
            if (!isPersistable && relatedAttribute.Id.StartsWith("Bit"))
            {
                isPersistable = true;
            }
            return isPersistable;
        }

        protected override void OnAttributeValueChanged(ICustomParameter customParameter, string attributeId)
        {
            List<string> securityParameters = FortisPmPort?.GetSecurityParams;
            // Security policy parameters get blocked-mode handling based on whether any of their
            // attributes is still modified.
            if (securityParameters != null && customParameter != null && securityParameters.Contains(customParameter.Id))
            {
                var securityParameter = customParameter as CALSecurityPolicyParameters;
                if (securityParameter != null)
                {
                    bool isModified = securityParameter.IsAttributeModified(attributeId);

                    if (IsPersistable(attributeId, (customParameter.Parent as IConfiguration)))
                    {
                        // A change back to the unmodified state while notifications are delayed
                        // sets the shared valueChangedWhenNotificationDelayed flag.
                        if (!isModified && DelayNotificationsToContainer)
                        {
                            valueChangedWhenNotificationDelayed = true;
                        }

                        ManageBlockedMode(customParameter, attributeId, securityParameter.HasModifiedAttributes());
                    }
                }
            }

            // The base handler runs for every custom parameter, then linked parameters copy the
            // new value.
            base.OnAttributeValueChanged(customParameter, attributeId);
            UpdateLinkedParameters(customParameter, attributeId);
        }
        protected override void OnAttributeValueChanged(object sender, IAttribute relatedAttribute, bool persistedValueChanged)
        {
            if (relatedAttribute != null)
            {
                string mode = String.Empty;
                if (synchroModeAttr != null)
                {
                    mode = synchroModeAttr.AsString();
                }

                List<string> ethernetAdvanceList = FortisPmPort?.GetEthernetAdvanceList;
                List<string> ethernetBasicList = FortisPmPort?.GetEthernetBasicList;
                List<string> pumpProtectionList = FortisPmPort?.GetPumpProtectionList;
                List<string> pumpFunctionsList = FortisPmPort?.GetPumpFunctionsList;
                List<string> profinetParametersList = FortisPmPort?.GetProfinetParametersList;
                List<string> ethernetDeviceParametersBasicList = FortisPmPort?.GetEthernetDeviceParametersBasicList;
                List<string> optionEthernetParametersList = FortisParametersManagerPort?.GetOptionEthernetParametersList;
                // Ethernet-advanced parameters join this group only in direct mode; in other modes
                // they fall through to the process-parameter check.
                if (
                   (dtmMode == DIRECT_MODE && (ethernetAdvanceList != null && ethernetAdvanceList.Contains(relatedAttribute.Parent.Id)))
                   || (ethernetBasicList != null && ethernetBasicList.Contains(relatedAttribute.Parent.Id))
                   || (pumpProtectionList != null && pumpProtectionList.Contains(relatedAttribute.Parent.Id))
                   || (pumpFunctionsList != null && pumpFunctionsList.Contains(relatedAttribute.Parent.Id))
                   || (profinetParametersList != null && profinetParametersList.Contains(relatedAttribute.Parent.Id))
                   || (optionEthernetParametersList != null && optionEthernetParametersList.Contains(relatedAttribute.Parent.Id))
                   || (ethernetDeviceParametersBasicList != null && ethernetDeviceParametersBasicList.Contains(relatedAttribute.Parent.Id))
                   )
                {
                    if (relatedAttribute != null)
                    {
                        IConfiguration configurationforConversion;
                        IParameter parameter = relatedAttribute.Parent as IParameter;
                        if (parameter != null && parameter.Persisted)
                        {
                            // A persisted parameter is checked against its own configuration;
                            // otherwise the attribute's direct parent is used.
                            configurationforConversion = parameter.Parent as IConfiguration;
                        }
                        else
                        {
                            configurationforConversion = relatedAttribute.Parent as IConfiguration;
                        }

                        if (IsPersistable(relatedAttribute, configurationforConversion))
                        {
                            // A persisted-value change during delayed notification is only
                            // recorded, while a non-persisted change goes through
                            // ManageBlockedMode.
                            if (persistedValueChanged && DelayNotificationsToContainer)
                            {
                                valueChangedWhenNotificationDelayed = true;
                            }
                            if (!persistedValueChanged)
                            { 
                                ManageBlockedMode(relatedAttribute);
                            }
                        }
                    }
                }
                else
                {
                    string parameterId = relatedAttribute.Parent.Id;
                    // Editing the Value attribute of a P-numbered parameter marks process
                    // parameters as modified at once, before any apply.
                    if (GetRegularExpression().IsMatch(parameterId))
                    {
                        processParameterModAttr = processParameterModAttr ?? systemDeviceBrick.ExtraDataParametersManager.GetAttribute(ProcessParameterModifiedAttributePath);
                        if (processParameterModAttr != null && relatedAttribute.Id == "Value")
                        {
                            processParameterModAttr.ChangeFrom(this, "true", true);
                        }
                    }
                }

                // The base handler runs for every non-null attribute, after the handling above.
                base.OnAttributeValueChanged(sender, relatedAttribute, persistedValueChanged);
            }
        }

        protected override TypeOfDatasetChange GetTypeOfDatasetChange()
        {
            TypeOfDatasetChange typeOfDatasetChange = base.GetTypeOfDatasetChange();
            if (processParametersHaveChanged)
            {
                // When process parameters changed, caption and value data are added to the base
                // change kinds.
                typeOfDatasetChange = typeOfDatasetChange | TypeOfDatasetChange.CaptionData | TypeOfDatasetChange.ValueData;
            }
            return typeOfDatasetChange;
        }

        protected override bool OnAfterApplyActionRequest()
        {
            if (processParametersHaveChanged)
            {
                // The process flag is written before the base step and again after it, and the
                // OnParameterChanged event follows.
                processParameterModAttr.ChangeFrom(this, "true", true);
            }
            bool returnValue = base.OnAfterApplyActionRequest();
            if (processParametersHaveChanged)
            {
                processParameterModAttr.ChangeFrom(this, "true", true);
                NotifyToFDTOnParameterChanged();
            }
            return returnValue;
        }

        private void UpdateLinkedParameters(ICustomParameter customParameter, string attributeId)
        {
            // Each entry maps a target device parameter to pairs of attribute id and source
            // parameter. When the changed parameter's id and attribute id match a pair, that
            // attribute's value is copied to the target. Example: a pair ("Value", P) makes a
            // change to P's Value set the target's Value.
            Dictionary<Parameter, Dictionary<string, Parameter>> linkedParameters = DeviceParameterModel?.GetLinkedParametersWithCustomAttribute();
            if (linkedParameters != null)
            {
                foreach (KeyValuePair<Parameter, Dictionary<string, Parameter>> pair in linkedParameters)
                {
                    foreach (KeyValuePair<string, Parameter> inner_pair in pair.Value)
                    {
                        string valueId = inner_pair.Key;
                        Parameter param = inner_pair.Value;
                        if (customParameter != null && attributeId != null && (customParameter.Id.Equals(param.Id)) && (attributeId.Equals(valueId)))
                        {
                            CommonParameterTemplates.DeviceParameter deviceParameter = pair.Key as CommonParameterTemplates.DeviceParameter;
                            if (deviceParameter != null)
                            {
                                deviceParameter.SetAttributeValue(attributeId, customParameter.GetAttributeValue(attributeId));
                            }
                        }
                    }
                }
            }
        }

        private void UpdateModifiedCvPropertyOfAttribute(List<IAttribute> listofParametersAfterAction, List<IAttribute> listofParametersBeforeAction)
        {
            // Runs only when the action left no modified attributes; each persistable attribute
            // from the before-list then has its flags reset.
            if (listofParametersAfterAction != null && listofParametersAfterAction.Count == 0 && listofParametersBeforeAction != null)
            {
                IConfiguration ramConfiguration = DeviceParameterModel?.GetConfiguration("RAM");
                foreach (IAttribute parameter in listofParametersBeforeAction)
                {
                    if (parameter != null && IsPersistable(parameter, ramConfiguration))
                    {
                        IExtendedAttribute attribute = parameter as IExtendedAttribute;
                        IParameter propertyParameter = ParametersHelper.GetParameterOfLinkedAttributed(DeviceParameterModel?.GetConfiguration("RAM"), parameter);
                        if (attribute != null)
                        {
                            // ModifiedCV is found through the linked parameter in RAM and cleared.
                            // ModifiedEx then becomes ModifiedFS or ModifiedCV, which now follows
                            // ModifiedFS, e.g. FS true gives Ex true.
                            IAttribute modified = ParametersHelper.GetAttributeProperty(propertyParameter, attribute, PropertyModifiedcv);
                            if (modified != null)
                            {
                                modified.ChangeFrom(this, false, true);
                            }

                            if (modified != null)
                            {
                                IAttribute modifiedfs = attribute.GetProperty(PropertyModifiedfs);
                                if (modifiedfs != null)
                                {
                                    IAttribute modifiedex = attribute.GetProperty(PropertyModifiedex);
                                    modifiedex?.ChangeFrom(this, modifiedfs.AsBoolean() || modified.AsBoolean(), true);
                                }
                            }
                        }
                    }
                }
            }
        }

        protected override bool OnCancelActionRequest()
        {
            bool value = false;
            // The cancel flag is raised first, so it is visible while the base cancel runs.
            IAttribute isCancelApplyAttribute = systemDeviceBrick?.ExtraDataParametersManager?.GetAttribute(IsCancelApplied);
            if (isCancelApplyAttribute != null)
            {
                isCancelApplyAttribute?.ChangeFrom(this, true, true);
            }

            // Without an owner brick no cancel is done and false is returned.
            if (systemDeviceBrick != null)
            {
                // FDT notifications are paused around the cancel and the follow-up updates, then
                // turned back on.
                systemDeviceBrick.NotifyFDTEnabled = false;
                List<IAttribute> listofParametersBeforeAction = GetListOfModifiedParameters();
                value = base.OnCancelActionRequest();
                List<IAttribute> listofParametersafterAction = GetListOfModifiedParameters();
                if (dtmMode != DIRECT_MODE)
                {
                    UpdateModifiedCvPropertyOfAttribute(listofParametersafterAction, listofParametersBeforeAction);
                }
                // The device name is rebuilt from the PAN words, so the environment name matches
                // the PAN values after the cancel.
                UpdateDeviceNameToEnvModel();
                systemDeviceBrick.NotifyFDTEnabled = true;
                IAttribute cancelApplyAttribute = systemDeviceBrick.ExtraDataParametersManager?.GetAttribute(IsCancelApplied);
                if (cancelApplyAttribute != null)
                {
                    cancelApplyAttribute?.ChangeFrom(this, false, true);
                }
            }

            return value;
        }

        public override object[] GetListOfModifiedParametersInfo()
        {
            // Attributes whose own id is in this list are left out of the report.
            List<string> configurationListToIgnore = new List<string>()
                    {
                        "CustomProfile",
                        "100/101AssemblyProfile",
                        "InputSize",
                        "OutputSize"
                    };
            List<IAttribute> parameterList = GetListOfModifiedParameters();
            List<ModifiedParametersInfo> paramList = new List<ModifiedParametersInfo>();
            if (parameterList != null)
            {
                foreach (IAttribute modifiedParameter in parameterList)
                {
                    if (!(configurationListToIgnore.Contains(modifiedParameter.Id)))
                    {
                        // Device parameters report their Mnemo as code and their DisplayedValue;
                        // other parameters report their id and the attribute's displayed value.
                        if (modifiedParameter.Parent is CommonParameterTemplates.DeviceParameter)
                        {
                            CommonParameterTemplates.DeviceParameter modifiedDeviceParameter = modifiedParameter.Parent as CommonParameterTemplates.DeviceParameter;
                            var info = new ModifiedParametersInfo();
                            if (modifiedDeviceParameter != null)
                            {
                                IExtendedAttribute mnemoAttribute = modifiedDeviceParameter.GetAttribute("Mnemo");
                                IExtendedAttribute longLabelAttribute = modifiedDeviceParameter.GetAttribute("LongLabel");
                                if (mnemoAttribute != null)
                                {
                                    info.Code = mnemoAttribute.AsString();
                                }
                                if (longLabelAttribute != null)
                                {
                                    info.LongLabel = longLabelAttribute.AsString();
                                }
                                info.CurrentValue = modifiedDeviceParameter.DisplayedValue;
                            }

                            if (modifiedDeviceParameter != null)
                            {
                                string persistedValue = FortisPmPort?.TransformRealValueToDisplayedValue(modifiedParameter, modifiedParameter.PersistedValueAsDisplayedValue());

                                // The persisted value is converted to display form and followed by
                                // a space and the unit; with no unit the text ends in a space,
                                // e.g. "5 ".
                                info.PersistedValue = persistedValue + " " + modifiedDeviceParameter.UnitLabel;
                                paramList.Add(info);
                            }
                        }
                        else
                        {
                            Parameter modifiedPMParameter = modifiedParameter.Parent as Parameter;
                            if (modifiedPMParameter != null)
                            {
                                var info = new ModifiedParametersInfo();
                                IExtendedAttribute longLabelAttribute = modifiedPMParameter.GetAttribute("LongLabel");
                                info.Code = modifiedPMParameter.Id;
                                if (longLabelAttribute != null)
                                {
                                    info.LongLabel = longLabelAttribute.AsString();
                                }
                                info.CurrentValue = modifiedParameter.AsDisplayedValue();

                                string persistedValue = FortisPmPort?.TransformRealValueToDisplayedValue(modifiedParameter, modifiedParameter.PersistedValueAsDisplayedValue());

                                string unitLabel = string.Empty;
                                // Plain parameters take their unit from a UnitLabel attribute,
                                // which is empty when absent.
                                IExtendedAttribute unitLabelAttribute = modifiedPMParameter.GetAttribute("UnitLabel");
                                if (unitLabelAttribute != null)
                                {
                                    unitLabel = unitLabelAttribute.AsString();
                                }

                                info.PersistedValue = persistedValue + " " + unitLabel;

                                paramList.Add(info);
                            }
                        }
                    }
                }

                // A non-null list gives true with the entries, even when every attribute was
                // filtered out; only a null list gives false.
                return new object[] { true, paramList };
            }

            return new object[] { false, paramList };
        }

        private void UpdateDeviceNameToEnvModel()
        {
            // The device name is stored as eight 16-bit words in PAN0 to PAN7; words that cannot
            // be read stay 0 and are dropped by the conversion.
            ushort[] charCodeArray = new ushort[8];
            for (int i = 0; i < 8; i++)
            {
                if (kernel.ElementsProvider.ContainsElement(kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel"))
                {
                    ParametersManagerBrick nVDdevice = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel");
                    if (nVDdevice != null)
                    {
                        IAttribute pan;
                        if ((pan = nVDdevice.GetElement("MDL#DeviceParameters|CFG#RAM|PRM#PAN" + i +
                                                        "|ATB#Value") as IAttribute) != null)
                        {
                            // The boxed value must be a ushort for this unboxing cast.
                            ushort asHexStr = (ushort)pan.AsObject();
                            charCodeArray[i] = asHexStr;
                        }
                    }
                }
            }

            string opCodeToString = GetUintTo_String(charCodeArray);

            // The decoded name is written to the DeviceName attribute of the project information.
            IParametersManagerPort systemDevice = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("FORTIS#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel").parameterManagerPort;
            if (systemDevice != null)
            {
                IAttribute deviceName;
                if ((deviceName = systemDevice.GetAttribute("MDL#Environment|CFG#ProjectInformation|ATB#DeviceName")) != null)
                {
                    deviceName.ChangeFrom(this, opCodeToString);
                }
            }
        }

        private string GetUintTo_String(ushort[] nameArray)
        {
            List<byte> charInOneByteArray = new List<byte>();
            for (int i = 0; i < nameArray.Length; i++)
            {
                // Each word adds its high byte, then its low byte (on a little-endian platform
                // BitConverter puts the low byte first), and zero bytes are skipped. Example:
                // 0x4142 gives "AB" and 0x4100 gives "A".
                byte[] bytes = BitConverter.GetBytes((Int16)nameArray[i]);

                if (bytes != null)
                {
                    if (bytes[1] != 0)
                    {
                        charInOneByteArray.Add(bytes[1]);
                    }
                    if (bytes[0] != 0)
                    {
                        charInOneByteArray.Add((byte)bytes[0]);
                    }
                }
            }
            // ASCII decoding turns bytes above 127 into '?'.
            return System.Text.ASCIIEncoding.ASCII.GetString(charInOneByteArray.ToArray());
        }

        /// <summary>
        /// On Action Request Notifying to the FDT
        /// </summary>
        /// <returns></returns>
        private void NotifyToFDTOnParameterChanged()
        {
            // Raised after an apply that touched process parameters.
            kernel.ServicesManager.NotifyEvent("OnParameterChanged", ON_PARAMETER_CHANGED_ROOT);
        }
        protected override void ShowErrorMessageWhenParametersWritingToTheDeviceFailed(List<IAttribute> failedAttributes)
        {
            // Builds one line per failed attribute that has an IParameter parent: "id :
            // LongLabel", or the id alone when there is no label.
            string IncorrectParameters = null;
            foreach (IAttribute ParameterAttribut in failedAttributes)
            {
                if (ParameterAttribut.Parent is IParameter)
                {
                    IParameter param = (IParameter)ParameterAttribut.Parent;
                    IExtendedAttribute modified = param.GetAttribute("LongLabel");
                    string LongLabel = null;
                    if (modified != null)
                    {
                        LongLabel = modified.AsString();
                    }
                    if (!string.IsNullOrEmpty(LongLabel))
                    {
                        IncorrectParameters += param.Id + " : " + LongLabel + Environment.NewLine;
                    }
                    else
                    {
                        IncorrectParameters += param.Id + Environment.NewLine;
                    }
                }
            }
            // The warning dialog needs an owner brick with a function manager; the list of
            // parameters follows the error message after a blank line.
            if (failedAttributes != null)
            {
                var pa = systemDeviceBrick;
                if (pa != null && pa.functionManager != null)
                {
                    CultureInfo culture = kernel.ServicesManager.GetUICulture();
                    if (culture != null)
                    {
                        BriraTix.Properties.Resources.Culture = culture;
                    }
                    MsgConf msgIntro = new MsgConf(MsgIco.Warn, MsgStyle.Titled, MsgBt.OK, BriraTix.Properties.Resources.Message_Title__Apply_action_status);
                    List<string> listOfStringForIntro = new List<string>();
                    listOfStringForIntro.Add(BriraTix.Properties.Resources.Message_Parameter_Apply_Error + Environment.NewLine + Environment.NewLine + IncorrectParameters);
                    pa.functionManager.DisplayMessageDialogBox(msgIntro, listOfStringForIntro);
                }
            }
        }

        /// <summary>
        /// Gets the ps3 parameters manager port.
        /// </summary>
        /// <value>The ps3 parameters manager port.</value>
        private IDtmParametersManagerPort FortisPmPort
        {
            // The port is resolved when it is not yet known or the cached port is released, and
            // only if the drive parameter model element is registered; the element path is built
            // from kernel.DomainId.
            get
            {
                //FORTIS#DEV#PS3#DeviceModule.CD.ParameterModel exist when the device exists in the "device catalog", not in the project
                if (_mPs3PmPort == null && kernel != null ||
                    (_mPs3PmPort != null && _mPs3PmPort.Released))
                {
                    // update parameters manager port
                    if (kernel.ElementsProvider != null &&
                        kernel.ElementsProvider.ContainsElement(kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel"))
                    {
                        _mPs3PmPort = (IDtmParametersManagerPort)kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel").parameterManagerPort;
                    }
                }

                return _mPs3PmPort;
            }
        }

        /// <summary>
        /// Gets the device parameter model.
        /// </summary>
        /// <value>The device parameter model.</value>
        private IModel DeviceParameterModel
        {
            get
            {
                // Cached once found, and kept even if FortisPmPort later resolves a new port.
                if (deviceParameterModel == null)
                {
                    deviceParameterModel = FortisPmPort?.GetModel("DeviceParameters");
                }

                return deviceParameterModel;
            }
        }

        /// <summary>
        /// Gets the firmware.
        /// </summary>
        /// <value>The firmware.</value>
        private string DriveFirmwareVersion
        {
            get
            {
                // Returns an empty string when the attribute is missing; the attribute is cached,
                // but its value is read on every access.
                string driveVersion = string.Empty;
                if (driveFirmwareAttribute == null)
                {
                    driveFirmwareAttribute = systemDeviceBrick.ParametersManager.GetAttribute(DriveFirmware);
                }

                if (driveFirmwareAttribute != null)
                {
                    driveVersion = driveFirmwareAttribute.AsString();
                }

                return driveVersion;
            }
        }

        /// <summary>
        /// Gets the device module.
        /// </summary>
        /// <value>The device module.</value>
        private DeviceBrick DtmDeviceBrick
        {
            get
            {
                // Resolved on first access and cached.
                if (dtmDeviceBrick == null)
                {
                    dtmDeviceBrick = kernel.ElementsProvider.GetElement<DeviceBrick>(DeviceBrickPath);
                }
                return dtmDeviceBrick;
            }
        }
    }
}
