using ArchitectureLayer.Services;
using CommonDtmShared.PortsAndServices.Models.InterfaceConfiguration;
using CommonDtmShared.PortsAndServices.Models.ProductConfiguration;
using CommonDtmShared.Tools.Extensions;
using CommonParameterTemplates;
using CommonParametersManager;
using RENLAVO.FM;
using RENLAVO.FM.Architecture;
using DD.GUIDeviceLibrary;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.Helpers;
using K2Dtm.Common.GUILibraryInterfaces;
using K2Dtm.Common.GUILibraryInterfaces.GUIManager;
using ParametersManager.Architecture;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Services;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Values;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ParametersManager.Valorizations.Enums;
using RENLAVO.SysDev.Scope.SPM;
using GUIDeviceLibrary.SafetyPopup;
using static CommonDtmShared.PortsAndServices.Models.InterfaceConfiguration.InterfaceDataModel;
using static ParametersManager.Valorizations.Attributes.Attribute;

namespace ATVK2SystemServices.Common
{
    /// <summary>
    /// "Class that defines the services that are implemented by the System and used by the System Parameters"
    /// </summary>
    public class K2ParametersManagerService : ParametersManagerServices
    {
        /// <summary>
        /// Defines an instance of the the DeviceBrick that this service belongs to
        /// </summary>
        private readonly DeviceBrick _deviceBrick;

        private IDtmParametersManagerPort _k2ParametersManagerPort;

        private const string DirectMode = "DIRECT_MODE";
        /// <summary>
        /// private variable to defined SafetyMessages instance
        /// </summary>
        private SafetyMessages _mSafetyMsgs;
        /// <summary>
        /// Defines an instance of the helper class to handle the ActionRequest API.
        /// </summary>
        private ServiceHelper.ActionRequestHandler _actionRequestHandler;

        /// <summary>
        /// Defines an instance of the system device brick
        /// </summary>
        private readonly SystemDeviceBrick _systemDeviceBrick;

        /// <summary>
        /// Defines an instance of configuration brick
        /// </summary>
        private IConfiguration _currentConfiguration;

        /// <summary>
        /// MS-TP code
        /// </summary>
        private string comBacknetMsTPCode = "EBM";

        /// <summary>
        /// port model id
        /// </summary>
        private string portModelID = "KPD";


        #region Constructor

        /// <summary>
        /// Creates an instance of K2ParametersManagerService
        /// </summary>
        /// <param name="serviceOwner">Parameter used to instanciate the service</param>
        public K2ParametersManagerService(IServiceOwner serviceOwner)
            : base(serviceOwner)
        {
            //service owner is cast to devicebrick object
            _deviceBrick = serviceOwner as DeviceBrick;
            // Only one of these casts need succeed. The other field stays null for owners of a
            // different type.
            _systemDeviceBrick = serviceOwner as SystemDeviceBrick;
        }

        #endregion

        #region Properties

        private IDtmParametersManagerPort K2ParametersManagerPort
        {
            get
            {
                if (kernel != null)
                {
                    // The port is looked up again after it is released. If the element is missing,
                    // the previous instance is returned even when it is released.
                    if (_k2ParametersManagerPort == null
                        || (_k2ParametersManagerPort != null && _k2ParametersManagerPort.Released))
                    {
                        // The key combines the kernel domain id with a fixed suffix naming the
                        // drive parameter model.
                        string paramModelServiceKey = kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel";

                        if (kernel.ElementsProvider.ContainsElement(paramModelServiceKey))
                        {
                            _k2ParametersManagerPort = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(paramModelServiceKey)
                                .parameterManagerPort as IDtmParametersManagerPort;
                        }
                    }                    
                }

                return _k2ParametersManagerPort;
            }
        }




        /// <summary>
        /// Protected Property to get the instance for SafetyMessage
        /// </summary>
        protected SafetyMessages SafetyMessagesInstance
        {
            get
            {
                // Built once. If the port is not resolved yet, the instance keeps empty
                // dictionaries and is never refilled. This reads the backing field, not the
                // K2ParametersManagerPort property, so it does not trigger the lookup.
                if (_mSafetyMsgs == null)
                {
                    _mSafetyMsgs = new SafetyMessages();
                    if (_k2ParametersManagerPort?.GetModel("DeviceParameters") is IModel mRootModel)
                    {
                        _mSafetyMsgs.FillSafetyDictionaries(mRootModel);
                    }

                }
                return _mSafetyMsgs;
            }
        }

        /// <summary>
        /// Gets the instance of the helper class to handle ActionRequest API operations.
        /// </summary>
        private ServiceHelper.ActionRequestHandler ActionRequestHandler
        {
            get { return _actionRequestHandler ?? (_actionRequestHandler = new ServiceHelper.ActionRequestHandler(_deviceBrick)); }
        }

        #endregion


        /// <summary>
        /// Gets the raw value of the custom parameter attribute.
        /// </summary>
        /// <param name="customParameter">Parameter containing the attribute.</param>
        /// <param name="attributeId">Attribute id to get.</param>
        /// <returns>The raw value of the attribute; string.Empty if unavailable.</returns>
        protected override string GetRawValueOfAttribute(ParametersManager.Valorizations.Parameters.ICustomParameter customParameter, string attributeId)
        {
            //Read and checks CPS
            string value = string.Empty;
            try
            {
                value = K2ParametersManagerPort?.GetRawValueOfAttribute(customParameter, attributeId);
            }
            catch (Exception)
            {
                // do nothing -> default return value will be string.empty
            }

            return value;
        }

        /// <summary>
        /// Gets the value in display mode of the parameter attribute.
        /// </summary>
        /// <param name="relatedAttribute"></param>
        /// <returns>The display mode value of the parameter attribute.</returns>
        protected override string GetDisplayModeValueOfAttribute(IAttribute relatedAttribute)
        {
            string displayedValue = string.Empty;

            try
            {
                displayedValue = base.GetDisplayModeValueOfAttribute(relatedAttribute);
                displayedValue = K2ParametersManagerPort?.TransformRealValueToDisplayedValue(relatedAttribute, displayedValue);

                if (relatedAttribute.Id == "Value" || relatedAttribute.Id == "DisplayedValue"
                    || relatedAttribute.Id == "DisplayedFactoryValue" || relatedAttribute.Id == "DisplayedMinValue"
                    || relatedAttribute.Id == "DisplayedMaxValue")
                {
                    // Units are appended only to these value-like attributes, and for mixed
                    // attributes only when the value parses as a long. That keeps units off
                    // alphabetic display values.
                    if (CheckForUnitApplicability(relatedAttribute) && relatedAttribute.Parent is DeviceParameter deviceParameter && !string.IsNullOrEmpty(deviceParameter.UnitLabel))
                    {
                        displayedValue = displayedValue + " " + deviceParameter.UnitLabel;
                    }
                }
            }
            catch
            {
                // do nothing -> default return value will be string.empty
            }

            return displayedValue;
        }

        /// <summary>
        /// Gets the value in display mode of the parameter attribute.
        /// </summary>
        /// <param name="customParameter">Parameter containing the attribute to get displayed value from.</param>
        /// <param name="attributeId">Attribute id to get.</param>
        /// <returns>The display mode value of the parameter attribute.</returns>
        /// <remarks>This method is not called by the base GetDisplayModeValue(IAttribute) method.</remarks>
        protected override string GetDisplayModeValueOfAttribute(ParametersManager.Valorizations.Parameters.ICustomParameter customParameter, string attributeId)
        {
            //Read and checks CPS
            string value = string.Empty;
            try
            {
                value = customParameter?.GetAttributeValue(attributeId);
            }
            catch
            {
                // do nothing -> default return value will be string.empty
            }

            return value;
        }

        /// <summary>
        /// Gets the raw value depending on the specified display mode value.
        /// </summary>
        /// <param name="relatedAttribute"></param>
        /// <param name="displayModeValue">The display mode value.</param>
        /// <returns>The raw value.</returns>
        /// <remarks>This method is called by <see cref="ParametersManagerServices.GetRawValueFromEditModeValue(IAttribute, string)"/>,
        /// when calculating the new value to put into the attribute being edited.</remarks>
        protected override string GetRawValueFromDisplayModeValue(IAttribute relatedAttribute, string displayModeValue)
        {
            string rawValue = string.Empty;
            try
            {
                var tmpDisplayModeValue = displayModeValue;
                var deviceParameter = relatedAttribute?.Parent as DeviceParameter;
                if (deviceParameter != null)
                {
                    if (!string.IsNullOrEmpty(deviceParameter?.UnitLabel))
                    {
                        // The unit label is stripped wherever it appears. Unlike the overload
                        // below, the result is not trimmed, so "50 Hz" reaches the port as "50 ".
                        tmpDisplayModeValue = displayModeValue?.Replace(deviceParameter?.UnitLabel, string.Empty);
                    }
                }

                rawValue = K2ParametersManagerPort?.TransformDisplayedValueToRealValue(relatedAttribute, tmpDisplayModeValue);
            }
            catch
            {
                // do nothing -> default return value will be string.empty
            }

            return rawValue;
        }

        /// <summary>
        /// Gets the raw value depending on the specified display mode value.
        /// </summary>
        /// <param name="customParameter"></param>
        /// <param name="attributeId"></param>
        /// <param name="displayModeValue">The display mode value.</param>
        /// <returns>The raw value.</returns>
        protected override string GetRawValueFromDisplayModeValue(ParametersManager.Valorizations.Parameters.ICustomParameter customParameter, string attributeId, string displayModeValue)
        {
            //K2DTM - 299 - V680-0 Strings Overflow
            //Take care of for value "50 Hz" strings overflow-return in devicelist
            //Variables              

            string rawValue = string.Empty;
            try
            {
                if (customParameter is DeviceParameter deviceParameter)
                {
                    if (!string.IsNullOrEmpty(deviceParameter.UnitLabel))
                    {
                        // For example "50 Hz" with label "Hz" becomes "50 " and then "50" after
                        // Trim. This keeps the unit text out of the raw string, as the note above
                        // describes.
                        displayModeValue = displayModeValue.Replace(deviceParameter.UnitLabel, string.Empty);
                    }
                    displayModeValue = displayModeValue.Trim();
                    rawValue = K2ParametersManagerPort?.TransformDisplayedValueToRealValue(deviceParameter, attributeId, displayModeValue);
                }
            }
            catch
            {
                // do nothing -> default return value will be string.empty
            }

            return rawValue;
        }

        //ATV610-62
        /// <summary>
        /// Get the raw value depending on the specified edit mode value
        /// </summary>
        /// <param name="deviceParameter"></param>
        /// <param name="attributeId"></param>
        /// <param name="editModeValue"></param>
        /// <returns></returns>
        protected override string GetRawValueFromEditModeValue(ICustomParameter deviceParameter, string attributeId, string editModeValue)
        {
            string rawValue = string.Empty;
            try
            {
                if (K2ParametersManagerPort != null)
                {
                    rawValue = K2ParametersManagerPort.TransformDisplayedValueToRealValue(deviceParameter, attributeId, editModeValue);
                }
            }
            catch
            {
                // do nothing -> default return value will be string.empty
            }

            return rawValue;
        }

        /// <summary>
        /// Gets the raw value depending on the specified display mode value.
        /// </summary>
        /// <param name="relatedAttribute"></param>
        /// <param name="editModeValue">The display mode value.</param>
        /// <returns>The raw value.</returns>
        protected override string GetRawValueFromEditModeValue(IAttribute relatedAttribute, string editModeValue)
        {
            string rawValue = string.Empty;
            try
            {
                // Without a port this falls back to the base conversion, whereas most other
                // overloads return null.
                rawValue = K2ParametersManagerPort != null ? K2ParametersManagerPort.TransformDisplayedValueToRealValue(relatedAttribute, editModeValue) : base.GetRawValueFromEditModeValue(relatedAttribute, editModeValue);
            }
            catch
            {
                // do nothing -> default return value will be string.empty
            }

            return rawValue;
        }

        /// <summary>
        /// Gets the percentage mode value of an attribute, if it is available.
        /// </summary>
        /// <param name="relatedAttribute">The attribute.</param>
        /// <returns>The percentage value of an attribute; string.Empty if unavailable.</returns>
        protected override string GetPercentageModeValueOfAttribute(IAttribute relatedAttribute)
        {
            //ATV610-1081 61850 GENIN Read failure functionality during Out Of Range value 
            string percentValue = string.Empty;
            try
            {
                if (relatedAttribute != null)
                {
                    percentValue = K2ParametersManagerPort?.GetPercentageModeValueOfAttribute(relatedAttribute.Parent as ICustomParameter, relatedAttribute.Id);
                }
            }
            catch
            {
                // do nothing -> default return value will be string.empty
            }

            return percentValue;
        }

        /// <summary>
        /// Gets the percentage mode value of a attribute related to a custom parameter, if it is available.
        /// </summary>
        /// <param name="parameter">The custom parameter.</param>
        /// <param name="attributeId">The IAttribute id.</param>
        /// <returns>The percentage value of a attribute; string.Empty if unavailable.</returns>
        protected override string GetPercentageModeValueOfAttribute(ICustomParameter parameter, string attributeId)
        {
            //ATV610-1081 61850 GENIN Read failure functionality during Out Of Range value
            string percentValue = string.Empty;
            try
            {
                if (K2ParametersManagerPort != null)
                {
                    percentValue = K2ParametersManagerPort.GetPercentageModeValueOfAttribute(parameter, attributeId);
                }
            }
            catch
            {
                // do nothing -> default return value will be string.empty
            }

            return percentValue;
        }

        /// <summary>
        /// Gets the result of safety dialog
        /// </summary>
        /// <param name="relatedAttribute">attributes value</param>
        /// <param name="newValue">new attribute value</param>
        /// <returns>Dialog response value</returns>
        protected bool GetSafetyDialogResult(IAttribute relatedAttribute, string newValue)
        {
            bool userAcceptedSafetyWarning = true;
            try
            {
                //Verify if the parameter is related or not
                if (relatedAttribute.Parent is DeviceParameter deviceParameter)
                {
                    //Read Fault text for given parameter from Safety Pop up file which will have all parameter inforamtion info of SAfety with level
                    if (SafetyMessagesInstance.SafetyParameters.TryGetValue(deviceParameter.Id, out var safetyParameter))
                    {
                        if (safetyParameter.ListOfSafetyParameterValue?.Count > 0)
                        {
                            SafetyMessages.SafetyParameterValue safetyParamValueObj = null;
                            // Enum attributes are matched by their code. Any other attribute falls
                            // back to the raw text, because GetEnumIdForDisplayValue returns empty
                            // for those.
                            string newEnumId = GetEnumIdForDisplayValue(relatedAttribute, newValue);
                            if (string.IsNullOrEmpty(newEnumId))
                            {
                                newEnumId = newValue;
                            }
                            foreach (var safetyParamValue in safetyParameter.ListOfSafetyParameterValue)
                            {
                                //Read Fault text for given fault
                                if (safetyParamValue.ParameterValue.Equals(newEnumId))
                                {
                                    safetyParamValueObj = safetyParamValue;
                                    break;
                                }
                            }
                            // When no listed value matches, safetyParamValueObj stays null, the
                            // dialog is skipped and the change is accepted.
                            userAcceptedSafetyWarning = LaunchAndGetSafetyWarningDialogResult(safetyParamValueObj, safetyParameter, userAcceptedSafetyWarning);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // the change is not accepted when the warning could not be shown
                userAcceptedSafetyWarning = false;
            }
            return userAcceptedSafetyWarning;
        }

        /// <summary>
        /// Gets the value in edit mode of the parameter attribute.
        /// </summary>
        /// <param name="relatedAttribute"></param>
        /// <returns>The display mode value of the parameter attribute.</returns>
        protected override string GetEditModeValueOfAttribute(IAttribute relatedAttribute)
        {
            //Read and checks CPS
            string displayModeValue = null;
            try
            {
                displayModeValue = base.GetEditModeValueOfAttribute(relatedAttribute);
                displayModeValue = K2ParametersManagerPort?.TransformRealValueToDisplayedValue(relatedAttribute, displayModeValue);
            }
            catch
            {
                // do nothing -> default return value will be string.empty
            }

            return displayModeValue;
        }

        //ATV610-62
        /// <summary>
        /// Gets the value in display mode of the parameter attribute.
        /// </summary>
        /// <param name="deviceParameter"></param>
        /// <param name="attributeId">Attribute id.</param>
        /// <returns>The edit mode value of the deviceParameter attribute.</returns>
        protected override string GetEditModeValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
        {
            //Read and checks CPS
            string displayModeValue = string.Empty;
            try
            {
                displayModeValue = K2ParametersManagerPort?.GetEditModeValueOfAttribute(deviceParameter, attributeId);
            }
            catch
            {
                // do nothing -> default return value will be string.empty
            }
            return displayModeValue;
        }

        /// <summary>
        /// Get an incremented edit mode value from the edit mode value of the custom parameter attribute.
        /// </summary>
        /// <param name="relatedAttribute">Attribute to which the attribute belongs to.</param>
        /// <param name="oldEditModeValue">The attribute edit mode value.</param>
        /// <returns>The edit mode value of the incremented attribute; the current edit mode value if calculated value is invalid.</returns>
        protected override string GetEditModeIncrementedValue(IAttribute relatedAttribute, string oldEditModeValue)
        {
            string newEditModeValue = oldEditModeValue;
            try
            {
                // The step works on raw values, so the displayed text is converted to raw, stepped
                // by the base, and converted back. If the base returns null, the unchanged raw
                // value is redisplayed.
                var realValue = K2ParametersManagerPort?.TransformDisplayedValueToRealValue(relatedAttribute, oldEditModeValue);
                if (realValue != null)
                {
                    newEditModeValue = base.GetEditModeIncrementedValue(relatedAttribute, realValue) ?? realValue;
                    newEditModeValue = K2ParametersManagerPort?.TransformRealValueToDisplayedValue(relatedAttribute, newEditModeValue);
                }
            }
            catch
            {
                // do nothing -> default return value will be string.empty
            }

            return newEditModeValue;
        }

        /// <summary>
        /// Get a decremented edit mode value from the edit mode value of the custom parameter attribute.
        /// </summary>
        /// <param name="relatedAttribute">Attribute to which the attribute belongs to.</param>
        /// <param name="oldEditModeValue">The attribute edit mode value.</param>
        /// <returns>The edit mode value of the decremented attribute; the current edit mode value if calculated value is invalid.</returns>
        protected override string GetEditModeDecrementedValue(IAttribute relatedAttribute, string oldEditModeValue)
        {
            string newEditModeValue = oldEditModeValue;
            try
            {
                var realValue = K2ParametersManagerPort?.TransformDisplayedValueToRealValue(relatedAttribute, oldEditModeValue);
                if (realValue != null)
                {
                    newEditModeValue = base.GetEditModeDecrementedValue(relatedAttribute, realValue) ?? realValue;
                    newEditModeValue = K2ParametersManagerPort?.TransformRealValueToDisplayedValue(relatedAttribute, newEditModeValue);
                }
            }
            catch
            {
                // do nothing -> default return value will be string.empty
            }

            return newEditModeValue;
        }

        /// <summary>
        /// Determines whether a specified edit mode value is within the range of the attribute.
        /// </summary>
        /// <param name="relatedAttribute">Attribute to which the attribute belongs to.</param>
        /// <param name="editModeValueToCheck">Edit mode value to check.</param>
        /// <returns>True if the value is within range; false otherwise.</returns>
        protected override bool IsValueInRangeOfAttribute(IAttribute relatedAttribute, string editModeValueToCheck)
        {
            bool userAcceptedWarning = false;
            try
            {
                // The check runs on the raw form. A null conversion, for example with no port,
                // reports out of range.
                editModeValueToCheck = K2ParametersManagerPort?.TransformDisplayedValueToRealValue(relatedAttribute, editModeValueToCheck);
                if (editModeValueToCheck != null)
                {
                    userAcceptedWarning = base.IsValueInRangeOfAttribute(relatedAttribute, editModeValueToCheck);
                }
            }
            catch
            {
                // do nothing -> default return value will be false
            }

            return userAcceptedWarning;
        }

        /// <summary>
        /// Writes a new value to the attribute.
        /// </summary>
        /// <param name="sender">Sender of the request to override the value</param>
        /// <param name="relatedAttribute">Attribute being edited.</param>
        /// <param name="newEditModeValue">The candidate value.</param>
        /// <returns>True if the value has been committed to the edit mode value of the attribute; false otherwise.</returns>
        protected override bool WriteEditModeValueToAttribute(object sender, IAttribute relatedAttribute, string newEditModeValue)
        {
            bool successfulFlag = false;
            try
            {
                bool sendUpdateRequest = true;
                newEditModeValue = K2ParametersManagerPort?.TransformDisplayedValueToRealValue(relatedAttribute, newEditModeValue);
                var enumId = GetEnumIdForDisplayValue(relatedAttribute, newEditModeValue);
                if (enumId != null)
                {
                    switch (enumId)
                    {
                        // Selecting the BACnet MS-TP code is written only if the port whose
                        // ModelId equals portModelID has a first interface entry with Status true.
                        // When several keys match, the last one decides. If the service map is
                        // missing, the write goes ahead.
                        case string str when str == comBacknetMsTPCode:
                            //Validationg if  Backnet MS-TP has sent Update request for ModBus
                            Dictionary<Interface, CommonDtmShared.PortsAndServices.Models.InterfaceConfiguration.Services> serviceMap = GetServiceDetails();
                            if (serviceMap != null)
                            {
                                foreach (Interface prodInterface in serviceMap.Keys)
                                {
                                    if (prodInterface.ModelId.Equals(portModelID))
                                    {
                                        sendUpdateRequest = prodInterface.InterfaceDataModel[0].Status;
                                    }
                                }
                            }
                            break;

                        default:
                            break;
                    }
                }

                if (sendUpdateRequest)
                {
                    // The value is already converted to its raw form here, so the safety lookup
                    // matches enum codes or raw values, not displayed text.
                    var userAcceptedSafetyWarning = GetSafetyDialogResult(relatedAttribute, newEditModeValue);
                    if (userAcceptedSafetyWarning)
                    {
                        // A failed display-to-raw conversion yields null and skips the write, even
                        // after the user accepted the warning.
                        if (newEditModeValue != null)
                        {
                            successfulFlag = base.WriteEditModeValueToAttribute(sender, relatedAttribute, newEditModeValue);
                        }
                    }
                }
            }
            catch
            {
                // do nothing -> default return value will be false
            }

            return successfulFlag;
        }

        /// <summary>
        /// Gets the display mode value that corresponds to the specified raw value.
        /// </summary>
        /// <param name="relatedAttribute">The source parameter attribute.</param>
        /// <param name="rawValue">The value of the parameter attribute.</param>
        /// <returns>The value in display mode.</returns>
        protected override string GetDisplayModeValueFromRawValue(IAttribute relatedAttribute, string rawValue)
        {
            string displayModeValue = string.Empty;
            try
            {
                if (relatedAttribute is IEnumerableAttribute)
                {
                    if (relatedAttribute.DataType is DataType dType)
                    {                        
                        // For enumerations, a temporary attribute of the same data type resolves
                        // the display string. A numeric raw value is set as a code, anything else
                        // as displayed text. If setting fails, the temporary attribute keeps its
                        // initial value.
                        var tempAttribute = dType.InstantiateAttribute("temp", false, relatedAttribute.AsString());
                        tempAttribute.UpdateRange(dType.GetRange());
                        var isDoubleOrInt = double.TryParse(rawValue, out double d);
                        try
                        {
                            if (isDoubleOrInt)
                            {
                                tempAttribute.ChangeFrom(this, rawValue);
                            }
                            else
                            {
                                tempAttribute.ChangeFromDisplayedString(this, rawValue);
                            }
                        }
                        catch (Exception e)
                        {
                            // do nothing
                        }

                        rawValue = tempAttribute.AsDisplayedValue();                       
                    }
                }

                displayModeValue = K2ParametersManagerPort?.TransformRealValueToDisplayedValue(relatedAttribute, rawValue);
                // The unit is appended only to a non-empty display value.
                if (!string.IsNullOrEmpty(displayModeValue))
                {
                    var deviceParameter = relatedAttribute.Parent as DeviceParameter;
                    if (deviceParameter != null && !string.IsNullOrEmpty(deviceParameter.UnitLabel))
                    {
                        displayModeValue += " " + deviceParameter.UnitLabel;
                    }                    
                }
            }
            catch
            {
                // do nothing -> default return value will be string.empty
            }

            return displayModeValue;
        }

        //ATV610-62
        /// <summary>
        /// Gets the edit mode value that corresponds to the specified rax value.
        /// </summary>
        /// <param name="relatedAttribute">The source parameter attribute.</param>
        /// <param name="rawValue">The value of the parameter attribute.</param>
        /// <returns>The value in edit mode.</returns>
        protected override string GetEditModeValueFromRawValue(IAttribute relatedAttribute, string rawValue)
        {
            string editModeValue = string.Empty;
            try
            {
                editModeValue = K2ParametersManagerPort != null ? K2ParametersManagerPort.TransformRealValueToDisplayedValue(relatedAttribute, rawValue) : base.GetEditModeValueFromRawValue((IAttribute)relatedAttribute, rawValue);
            }
            catch
            {
                // do nothing -> default return value will be string.empty
            }

            return editModeValue;
        }

        /// <summary>
        /// Called when an attribute value has changed.
        /// Manages the persisted value change cases depending on the current access mode (Adjust, locked or Default) and the new access right of the attribute.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="relatedAttribute">Parameter attribute.</param>
        /// <param name="persistedValueChanged">True if the persisted value has changed.</param>
        protected override void OnAttributeValueChanged(object sender, IAttribute relatedAttribute, bool persistedValueChanged)              //Overriding from ParameterManagerServices for backup and restore
        {
            try
            {
                // In direct mode, only parameters from the Ethernet, PROFINET, BACnet/IP or pump
                // lists go through persistence handling. Every other change falls to the
                // process-channel check below.
                if (dtmMode == DirectMode && K2ParametersManagerPort != null && relatedAttribute != null && IsPathExistsInRelevantParametersList(relatedAttribute.Parent.Path))
                {
                    IConfiguration currentConfiguration;

                    // If acc parameter is changing, backup is in product
                    // else backup is in DTM
                    if (relatedAttribute.Parent is IParameter parameter && parameter.Persisted)
                    {
                        currentConfiguration = parameter.Parent as IConfiguration;
                    }
                    else
                    {
                        currentConfiguration = relatedAttribute.Parent as IConfiguration;
                    }

                    if (IsPersistable(relatedAttribute, currentConfiguration))
                    {
                        if (persistedValueChanged && DelayNotificationsToContainer)
                        {
                            //Notify only if delay is used
                            valueChangedWhenNotificationDelayed = true;
                        }
                        // Blocked mode is managed only for changes that did not touch the
                        // persisted value.
                        if (!persistedValueChanged)
                        {
                            ManageBlockedMode(relatedAttribute);
                        }
                    }
                }
                else if (K2ParametersManagerPort != null && ActionRequestHandler != null)
                {                   
                    // Assumes Parent is not null whenever relatedAttribute is not null.
                    var code = relatedAttribute?.Parent.Id;
                    Regex regularExpression = null;
                    if(ActionRequestHandler.IsBoardUsed("EtherNet/IP - ModbusTCP"))
                    {
                         regularExpression = new Regex("[P][1][0-9][0-9]");
                    }
                   
                    CheckForProcessChannelParameter(relatedAttribute, regularExpression, code);
                }
                // The base handler runs after the K2-specific handling on every path that does not
                // throw.
                base.OnAttributeValueChanged(sender, relatedAttribute, persistedValueChanged);
            }
            catch (Exception)
            {
                // do nothing
            }
        }


        /// <summary>
        /// Called when an attribute in FDT mode value has changed.
        /// </summary>
        /// <param name="customParameter">Custom parameter object.</param>
        /// <param name="attributeId">Attribute id parameter.</param>
        protected override void OnAttributeValueChanged(ICustomParameter customParameter, string attributeId)
        {
            try
            {
                base.OnAttributeValueChanged(customParameter, attributeId);

                //Direct Mode - The current parameter might be linked to others parameters :            
                foreach (KeyValuePair<Parameter, Dictionary<string, Parameter>> entry in ActionRequestHandler.DeviceParameterModel.GetLinkedParametersWithCustomAttribute())
                {
                    foreach (KeyValuePair<string, Parameter> item in entry.Value)
                    {
                        var attributeValue = item.Key;
                        var parameter = item.Value;
                        //Check if the changed value is linked to another parameter 
                        if (customParameter.Id.Equals(parameter.Id) && attributeId.Equals(attributeValue))
                        {
                            if (entry.Key is DeviceParameter deviceParameter)
                            {
                                deviceParameter.SetAttributeValue(attributeId, customParameter.GetAttributeValue(attributeId));
                            }
                        }
                    }
                }
            }
            catch
            {
                // do nothing -> default manager will be used
            }
        }

        /// <summary>
        /// Called when a cancel action is requested.
        /// </summary>
        /// <returns>The result of the base cancel action.</returns>        
        protected override bool OnCancelActionRequest()
        {
            try
            {
                // FDT notifications are off while the modified state and device name are reset,
                // then back on. If either call throws, the catch skips the re-enable and
                // NotifyFDTEnabled stays false.
                _deviceBrick.NotifyFDTEnabled = false;
                if (dtmMode != DirectMode)
                {
                    //4 cases in two methods are handled inside this way one set of cases have to be handled in opposite logic to undo - redo so second time calling the method
                    //that set of cases will work.
                    ActionRequestHandler.UpdateModifiedCvPropertyOfAttribute(GetListOfModifiedParameters(), GetListOfModifiedParameters());
                }
                ActionRequestHandler.ResetDeviceNameAsUserValueIsDiscarded();
                _deviceBrick.NotifyFDTEnabled = true;
            }
            catch
            {
                // do nothing -> default manager will be used
            }

            return base.OnCancelActionRequest();
        }

        /// <summary>
        /// Called after an apply action has been requested.
        /// </summary>
        /// <returns>The result of the base after apply action; false on error.</returns>
        protected override bool OnAfterApplyActionRequest()
        {
            bool afterApplyResult = false;
            try
            {
                if (ActionRequestHandler.ProcessParametersHaveChanged)
                {
                    ActionRequestHandler.NotifyToFDTOnParameterChanged();
                }
                afterApplyResult = base.OnAfterApplyActionRequest();
            }
            catch
            {
                // do nothing -> default manager will be used
            }
            return afterApplyResult;
        }

        /// <summary>
        /// Called before an apply action is performed.
        /// </summary>
        /// <returns>True if there is no modified parameter; otherwise, the result of the base before apply action.</returns>
        protected override bool OnBeforeApplyActionRequest()
        {
            try
            {
                // Cleared before scanning so only this apply's modifications decide the flag that
                // OnAfterApplyActionRequest reads.
                ActionRequestHandler.ProcessParametersHaveChanged = false;
                // Snapshot taken before the base apply clears modification state.
                // OnApplyActionRequest later passes it to UpdateModifiedCvPropertyOfAttribute.
                ActionRequestHandler.ListofModifiedAttributesBeforeAction = GetListOfModifiedParameters();

                foreach (IAttribute modifiedAttribute in ActionRequestHandler.ListofModifiedAttributesBeforeAction)
                {
                    if (modifiedAttribute.Parent?.Id != null)
                    {
                        var code = modifiedAttribute.Parent.Id;
                        Regex regularExpression = null;
                        if (ActionRequestHandler.IsBoardUsed("EtherNet/IP - ModbusTCP"))
                        {
                            regularExpression = new Regex("[P][1][0-9][0-9]"); //ATV610-11402 - [P][1][0-9][0-9] returns only P100-P199
                        }

                        // The regex is unanchored, so IsMatch succeeds when "P1" plus two digits
                        // appears anywhere in the code. For example "P105" matches and so does
                        // "XP1234", while "P200" does not.
                        if (regularExpression?.IsMatch(code) == true || code.Equals("EthernetProfilePath") || code.Equals("IoScanParameter") || code.Equals("AdvanceIoScanParameter") || modifiedAttribute.Parent.Parent.Id.Equals("IOScanningConfiguration"))   //Modbus code is always P1XX 
                        {
                            if (ActionRequestHandler != null)
                            { 
                                ActionRequestHandler.ProcessParameterModAttr?.ChangeFrom(this, "true");
                                ActionRequestHandler.ProcessParametersHaveChanged = true;
                                // One match is enough to mark the process parameters as changed,
                                // so the loop stops at the first hit.
                                break;
                            }
                        }
                    }
                }

                // Reset the flag explicitly when no process parameter changed, so a "true" left
                // from an earlier apply does not persist.
                if (!ActionRequestHandler.ProcessParametersHaveChanged)
                {
                    ActionRequestHandler?.ProcessParameterModAttr?.ChangeFrom(this, "false");
                }
            }
            catch
            {
                // do nothing -> default manager will be used
            }

            // When nothing was modified the apply is allowed without calling the base. This reads
            // ListofModifiedAttributesBeforeAction even if the try block threw, so it relies on
            // that list set at the start of this method.
            return !(ActionRequestHandler.ListofModifiedAttributesBeforeAction?.Count > 0) || base.OnBeforeApplyActionRequest();
        }

        /// <summary>
        /// Called when an apply action is requested.
        /// </summary>
        /// <returns>The result of the base apply action; false if the apply is not allowed or fails.</returns>
        protected override bool OnApplyActionRequest()
        {
            bool applyActionResult = false;
            try
            {
                var atvK2ActionRequestHandler = ActionRequestHandler;

                if (atvK2ActionRequestHandler != null && atvK2ActionRequestHandler.IsApplyActionAllowed(GetListOfModifiedParameters(), kernel.ServicesManager.GetUICulture()))
                {
                    bool noNeedToDownloadAdvance = true;
                    bool productUpdateNameCountToStop = false;
                    var modifiedParams = GetListOfModifiedParameters();
                    // The return value is discarded.
                    GetListOfModifiedCustomParameters();
                    // To Avoid updating the Device Name for multiple times
                    foreach (IAttribute modifiedAttribute in modifiedParams)
                    {
                        // "PAN" matches by substring, and the device name is rebuilt from the
                        // environment model at most once per apply, however many PAN parameters
                        // changed.
                        if (!productUpdateNameCountToStop && modifiedAttribute.Parent.Id.Contains("PAN"))
                        {
                            atvK2ActionRequestHandler.UpdateDeviceNameToEnvModel((ushort[])null);
                            productUpdateNameCountToStop = true;
                        }

                        // SystemName pushes its own string value, and unlike PAN this is not
                        // de-duplicated.
                        if (modifiedAttribute.Parent.Id.Contains("SystemName"))
                        {
                            atvK2ActionRequestHandler.UpdateDeviceNameToEnvModel(modifiedAttribute.AsString());
                        }

                        //Check if board used is Modbus or Ethernet - advance ethernet parameters
                        if (atvK2ActionRequestHandler.IsBoardUsed("EtherNet/IP - ModbusTCP"))
                        {
                            // An EtherNet/IP - ModbusTCP advance parameter also forces the
                            // Ethernet file download after the base apply, via
                            // noNeedToDownloadAdvance. BACnet/IP and PROFINET update the board but
                            // never trigger that download.
                            if (_k2ParametersManagerPort?.GetEthernetAdvanceList != null && _k2ParametersManagerPort.GetEthernetAdvanceList.Contains(modifiedAttribute.Parent.Path))
                            {
                                var optionBoardDataHandler = new OptionBoardDataHandler(_deviceBrick, _systemDeviceBrick);
                                optionBoardDataHandler.UpdateOB1ModbusTcpAddress("EtherNet/IP - ModbusTCP");
                                noNeedToDownloadAdvance = false;
                                // The attribute is applied and tagged ModifiedCV here, before
                                // base.OnApplyActionRequest runs for the rest.
                                modifiedAttribute.ApplyChanges();
                                atvK2ActionRequestHandler.SetAttributeProperty(modifiedAttribute as IExtendedAttribute, "ModifiedCV");
                            }

                        }
                        else if (atvK2ActionRequestHandler.IsBoardUsed("BACnet/IP"))
                        {
                            if (_k2ParametersManagerPort?.GetBACnetIPOptionParametersList != null && _k2ParametersManagerPort.GetBACnetIPOptionParametersList.Contains(modifiedAttribute.Parent.Path))
                            {
                                var optionBoardDataHandler = new OptionBoardDataHandler(_deviceBrick, _systemDeviceBrick);
                                optionBoardDataHandler.UpdateOB1ModbusTcpAddress("BACnet/IP");
                                modifiedAttribute.ApplyChanges();
                                atvK2ActionRequestHandler.SetAttributeProperty(modifiedAttribute as IExtendedAttribute, "ModifiedCV");
                            }
                        }
                        else if (atvK2ActionRequestHandler.IsBoardUsed("PROFINET"))
                        {
                            if (_k2ParametersManagerPort?.GetProfinetParametersList != null && _k2ParametersManagerPort.GetProfinetParametersList.Contains(modifiedAttribute.Parent.Path))
                            {
                                var optionBoardDataHandler = new OptionBoardDataHandler(_deviceBrick, _systemDeviceBrick);
                                optionBoardDataHandler.UpdateOB1ModbusTcpAddress("PROFINET");
                                modifiedAttribute.ApplyChanges();
                                atvK2ActionRequestHandler.SetAttributeProperty(modifiedAttribute as IExtendedAttribute, "ModifiedCV");
                            }
                        }
                    }

                    // Runs after the option board updates and before the Ethernet download, so the
                    // downloaded file reflects the applied values.
                    applyActionResult = base.OnApplyActionRequest();

                    IConfiguration currentConfiguration = atvK2ActionRequestHandler.DeviceParameterModel.GetConfiguration("EtherNetFileRelatedParameters");
                    AdvancedEthernetDownloadOperation(atvK2ActionRequestHandler, noNeedToDownloadAdvance, currentConfiguration);
                    // Read again after the base apply so the ModifiedCV update compares the
                    // post-apply list with the snapshot from OnBeforeApplyActionRequest.
                    var modfiedParam=this.GetListOfModifiedParameters();
                    if (dtmMode != DirectMode)
                    {
                        atvK2ActionRequestHandler.UpdateModifiedCvPropertyOfAttribute(modfiedParam, atvK2ActionRequestHandler.ListofModifiedAttributesBeforeAction);
                    }
                }
            }
            catch (Exception)
            {
                // do nothing -> default return value will be false
            }

            return applyActionResult;
        }

        /// <summary>
        /// Gets the id of the enumerated value corresponding to the displayed value.
        /// </summary>
        /// <param name="valueAttribute">The attribute containing a value.</param>
        /// <param name="newDisplayValue">The value displayed.</param>
        /// <returns>If the attribute value is not an enumeration, the method returns string.empty</returns>
        private string GetEnumIdForDisplayValue(IAttribute valueAttribute, string newDisplayValue)
        {
            string enumId = string.Empty;
            var enumerableAttribute = valueAttribute as IEnumerableAttribute;
            if (enumerableAttribute != null)
            {
                //Get the ID from value
                enumId = enumerableAttribute.GetCodeValueFromDisplayedValue(newDisplayValue);
            }

            return enumId;
        }

        private void AdvancedEthernetDownloadOperation(ServiceHelper.ActionRequestHandler atvK2ActionRequestHandler, bool noNeedToDownloadAdvance, IConfiguration ethernetConfig)
        {
            // The download runs only online and only when an advance Ethernet parameter changed.
            // Offline, the same change resets the device configuration counter instead.
            if (atvK2ActionRequestHandler.IsOnline() && ethernetConfig != null && !noNeedToDownloadAdvance)
            {
                PerformDownloadOperation(ethernetConfig, atvK2ActionRequestHandler);
            }

            if (!atvK2ActionRequestHandler.IsOnline() && !noNeedToDownloadAdvance)
            {
                atvK2ActionRequestHandler.ResetDeviceConfigurationCounter(owner);
            }
        }

        /// <summary>
        /// Determines if unit value is applicable for the attribute
        /// </summary>
        /// <param name="valueAttribute">Attribute containing the value to verify.</param>
        /// <returns>True if attribute does not contains alpha display value or the value is an integer; false otherwise.</returns>
        private bool CheckForUnitApplicability(IAttribute valueAttribute)
        {
            // Non-mixed attributes always take a unit. For mixed ones, for example "12" takes it
            // but "OFF" does not.
            return !(valueAttribute is AbstractMixedAttribute) || long.TryParse(valueAttribute.AsString(), out var value);
        }

        /// <summary>
        /// Get Safety dialog display result
        /// </summary>
        /// <param name="safetyParamValueObj"> safety awaring Object</param>
        /// <param name="safetyParameter">safety parameter object</param>
        /// <param name="userAcceptedSafetyWarning">Warning confirmation by user variable of bool</param>
        /// <returns> warning response value</returns>
        private bool LaunchAndGetSafetyWarningDialogResult(SafetyMessages.SafetyParameterValue safetyParamValueObj, SafetyMessages.SafetyParameter safetyParameter, bool userAcceptedSafetyWarning)
        {
            if (safetyParamValueObj != null)
            {
                //Get decription of current parameter for which safety warning need to show
                string statementOfAvoidance = safetyParamValueObj.StatementOfAvoidance;
                string statementOfHazard = safetyParamValueObj.StatementOfHazard;

                //Get decription of current parameter for which safety warning need to show
                string statementOfConsequence = safetyParameter.Category.StatementOfConsequence;

                // Enum.Parse throws if the category type name has no eSafetyType member.
                // GetSafetyDialogResult catches it and rejects the change.
                SafetyParams safetyParams = new SafetyParams((SafetyParams.eSafetyType)Enum.Parse(typeof(SafetyParams.eSafetyType), safetyParameter.Category.Type.ToString()), safetyParameter.Category.Title, SafetyParams.ePopupButtonType.ErrorConfirmation,
                                            statementOfHazard, statementOfAvoidance, statementOfConsequence, string.Empty);

                if (kernel != null)
                {
                    var userChoice = kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(kernel.DomainId + "#" +
                                                                                               "FunctionModule#" +
                                                                                               "FunctionModule.DD" +
                                                                                               "." +
                                                                                               "UserFunctions")
                                                                                                ?.DisplayComplexDialogBoxNoBorder("SafetyWarningDialogId", safetyParams); 
                    

                    if (userChoice != null && userChoice.Length > 0)
                    {
                        // Only an explicit CANCEL as the first int result rejects the change. A
                        // null, empty or differently typed result keeps the incoming default,
                        // which callers pass as true.
                        if (userChoice[0] is int && (int)userChoice[0] == ((int)SafetyParams.UserChoice.CANCEL))
                        {
                            userAcceptedSafetyWarning = false;
                        }
                    }
                }
            }
            return userAcceptedSafetyWarning;
        }

        //ATV610-62
        /// <summary>
        /// K2DTM-333
        /// </summary>
        /// <param name="relatedAttribute"></param>
        /// <param name="regularExpression"></param>
        /// <param name="code"></param>
        private void CheckForProcessChannelParameter(IAttribute relatedAttribute, Regex regularExpression, string code)         //We need to handle only P1XX for Modbus board parameters
        {
            // Only fires when the regex was built, i.e. when the EtherNet/IP - ModbusTCP board is
            // in use; a null regex or null code never marks the process channel. Only the "Value"
            // attribute counts, so range or label edits on a P1XX parameter leave the flag alone.
            if (regularExpression?.IsMatch(code ?? string.Empty) == true)
            {
                if (relatedAttribute?.Id == "Value")
                { 
                    ActionRequestHandler.ProcessParameterModAttr?.ChangeFrom(this, "true");
                }
            }
        }

        private void PerformDownloadOperation(IConfiguration ethernetConfig, ServiceHelper.ActionRequestHandler atvK2ActionRequestHandler)
        {
            object[] data = null;
            bool isWriteAllowed = false;
            if (ethernetConfig != null && atvK2ActionRequestHandler != null && atvK2ActionRequestHandler.DtmDeviceBrick != null)
            {
                // Write is allowed only if the EEPROM-ready service exists and its first result
                // parses as true. A missing service, empty result or unparsable text leaves
                // isWriteAllowed false and shows the apply-failed dialog.
                if (atvK2ActionRequestHandler.DtmDeviceBrick.SynchronousServiceExists("WaitForEPromReadyStatus"))
                {
                    data = atvK2ActionRequestHandler.DtmDeviceBrick.ExecuteSynchronousDeviceService("WaitForEPromReadyStatus", null);
                }

                if (data != null && data.Length > 0)
                {
                    bool.TryParse(data[0].ToString(), out isWriteAllowed);
                }

                if (isWriteAllowed)
                {
                    string processPath = null;
                    string encoderFileName = null;
                    byte[] encoderFile = null;

                    var encoderFileNameParameter = ethernetConfig.GetParameter("ADV_BOARD_EncoderFile_Name");
                    if (encoderFileNameParameter != null)
                    {
                        encoderFileName = encoderFileNameParameter.GetAttribute("Value").AsString();
                    }

                    // If the file name parameter is absent, encoderFileName is null when passed to
                    // GetFileContent.
                    encoderFile = atvK2ActionRequestHandler.DeviceParameterModel.GetFileContent(encoderFileName, "V1", string.Empty);

                    var encoderFilePath = ethernetConfig.GetParameter("ADV_BOARD_File_Path");
                    if (encoderFilePath != null)
                    {
                        processPath = encoderFilePath.GetAttribute("Value").AsString();
                    }

                    // Nothing is downloaded without a path. The target path is "Proc:/Mod"
                    // followed directly by the stored value, with no separator added.
                    if (processPath != null)
                    {
                        atvK2ActionRequestHandler.DownloadEthernetFile(encoderFile, "Proc:/Mod" + processPath);
                    }
                }

                else
                {
                    _deviceBrick.functionManager.DisplayMessageDialogBox(new MsgConf(MsgIco.Information, MsgStyle.RightAligned, MsgBt.Ok, Properties.Resources.APPLY_FAILED_HEADER)
                        , new List<string>
                    {
                        Properties.Resources.APPLY_FAILED_TEXT
                    });
                }
            }
        }

        /// <summary>
        /// Checks whether the parameter path belongs to one of the Ethernet advance, PROFINET, BACnet/IP, pump protection or pump functions lists.
        /// </summary>
        /// <returns>
        /// True as soon as the path is found in one of the lists; false otherwise.
        /// </returns>
        private bool IsPathExistsInRelevantParametersList(string path)
        {
            // Every clause dereferences the port property, so this relies on the caller having
            // already checked that K2ParametersManagerPort is non-null.
            if (K2ParametersManagerPort.GetEthernetAdvanceList != null && K2ParametersManagerPort.GetEthernetAdvanceList.Contains(path)
                || K2ParametersManagerPort.GetProfinetParametersList != null && K2ParametersManagerPort.GetProfinetParametersList.Contains(path)
                || K2ParametersManagerPort.GetBACnetIPOptionParametersList != null && K2ParametersManagerPort.GetBACnetIPOptionParametersList.Contains(path)
                || K2ParametersManagerPort.GetPumpProtectionList != null && K2ParametersManagerPort.GetPumpProtectionList.Contains(path)    
                || K2ParametersManagerPort.GetPumpFunctionsList != null && K2ParametersManagerPort.GetPumpFunctionsList.Contains(path))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Method is used to get Service Details
        /// </summary>
        /// <returns> dictionary of interface and services object</returns>
        private Dictionary<Interface, CommonDtmShared.PortsAndServices.Models.InterfaceConfiguration.Services> GetServiceDetails()
        {
            Dictionary<Interface, CommonDtmShared.PortsAndServices.Models.InterfaceConfiguration.Services> dictionary = null;
            //calling readPortDataService
            var returnValue = kernel.ServicesManager.ExecuteInternalService("ReadPortsConfigurationService");
            if (returnValue != null && returnValue.Length > 0)
            {
                // Null is returned when the service gives no result or the first item is not the
                // expected dictionary type.
                if (returnValue[0] is Dictionary<Interface, CommonDtmShared.PortsAndServices.Models.InterfaceConfiguration.Services> objDictionary)
                {
                    dictionary = objDictionary;
                }
            }
            return dictionary;
        }

    }
}
