using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using RENLAVO.FM.Architecture;
using GUIDeviceLibrary.SafetyPopup;
using KernelInterfaces.Techno;
using Operate.Common;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Services;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using UIMessagesLibrary.UISpecificMessages;

namespace OperateV2.Model
{
    /// <summary>
    /// Specific BusinessProvider for setting plugin.
    /// </summary>
    [SuppressMessage("ReSharper", "MissingXmlDoc")]
    [SuppressMessage("ReSharper", "ClassTooBig")]
    [SuppressMessage("ReSharper", "ProvideXmlCommentsForPublicType")]

    public class SettingBusinessPresenter : BaseOperateBusinessPresenter
    {
        private const string WriteSynchronizedParameter = "WriteSynchronizedParameter";

        /// <summary>
        /// Instance of safety messages class
        /// </summary>
        private SafetyMessages safetyMessages;

        /// <summary>
        /// Initializes some HMI object fields that may be useful.
        /// 
        /// This method is executed at plugin creation.
        /// </summary>
        public override bool InitializePresenter(string id)
        {
            base.InitializePresenter(id);
            safetyMessages = new SafetyMessages();
            // The safety dictionaries are filled once at initialization. Later changes to the
            // device model are not reflected here.
            safetyMessages.FillSafetyDictionaries(DeviceModel);
            return true;
        }

        /// <summary>
        /// Release object fields that don't need to be kept in memory any longer.
        ///
        /// This method is called at plugin closing.
        /// </summary>
        public override bool ReleasePresenter()
        {
            // Release the linker
            foreach (var controlId in DictParameterControlInfo.Keys)
            {
                // DeRegisterFromLinker is called for every registered control before the base
                // release, so no links stay active after the plugin closes.
                DeRegisterFromLinker(controlId);
            }
            return base.ReleasePresenter();
        }

        /// <summary>
        /// Get info identified by infoId 
        /// </summary>
        /// <param name="infoId"> The identifier of the "get info" action </param> 
        /// <returns> The response message containing the infoId that was received as parameter, and the requested value if it was read successfully</returns>
        protected override UiResponseMessage GetInfoIdValue(string infoId)
        {
            var resp = new GetInfoRsp(panelId) { InfoId = infoId };
            switch (infoId)
            {
                case "GetSelectedParametersControlInfo":
                    resp.Value = GetSettingsParametersControlInfo();
                    break;
                default:
                    return base.GetInfoIdValue(infoId);
            }
            return resp;
        }

        /// <summary>
        /// Set information value of an actor 
        /// </summary>
        /// <param name="infoId"> The identifier of the "set info" action </param>
        /// <param name="newValue">The new value set for the information</param>
        /// <returns> The response message containing the infoId that was received as parameter, and a boolean value that indicates if the info was written or not</returns> 
        protected override UiResponseMessage SetInfoIdValue(string infoId, object newValue)
        {
            var resp = new SetInfoRsp(panelId) { InfoId = infoId, Success = false };
            // Only a SettingParamControlInfo payload is handled here. Any other payload returns
            // Success false without reaching the base implementation.
            switch (newValue)
            {
                case SettingParamControlInfo paramControlInfoObj:
                    switch (infoId)
                    {
                        case "MarkParameterValidatedStatusChanged":
                            MarkParameterValidatedStatusChanged(paramControlInfoObj);
                            resp.Success = true;
                            break;
                        case "RestorePreviouslyValidatedNumericValue":
                            RestorePreviouslyValidatedNumericValue(paramControlInfoObj.ParameterFullPath);
                            resp.Success = true;
                            break;
                        default:
                            // The base result is discarded, so unknown info ids report Success
                            // false.
                            base.SetInfoIdValue(infoId, newValue);
                            break;
                    }
                    break;
            }
            return resp;
        }

        /// <summary>
        /// Perform action identified by actionId 
        /// </summary>
        /// <param name="actionId"> The action identifier </param> 
        /// <param name="arguments"> The object containing the arguments for the requested action </param>
        /// <returns> The response message containing the identifier and the return value if the action was performed successfully </returns>
        protected override UiResponseMessage PerformAction(string actionId, object arguments)
        {
            var resp = new PerformActionRspExt(panelId);

            try
            {
                // Success is set up front and cleared again if a handler throws.
                resp.Success = true;
                
                switch (arguments)
                {
                    case SettingParamControlInfo settingParamControlInfoObj:
                        // The full path is always recomputed from the code before dispatch, so
                        // every handler below uses the registered path.
                        settingParamControlInfoObj.ParameterFullPath = GetParameterFullPath(settingParamControlInfoObj.Code);
                        
                        switch (actionId)
                        {
                            case "GetEditModeValue":
                                var attribute = GetAttribute(settingParamControlInfoObj.ParameterFullPath, "Value");
                                resp.Result = GetEditModeValue(attribute);
                                break;
                            case "GetIncrementedEditModeValue":
                                resp.Result = GetIncrementedEditModeValue(settingParamControlInfoObj.ParameterFullPath, settingParamControlInfoObj.Value);
                                break;
                            case "GetDecrementedEditModeValue":
                                resp.Result = GetDecrementedEditModeValue(settingParamControlInfoObj.ParameterFullPath, settingParamControlInfoObj.Value);
                                break;
                            case "GetSafetyMessageResult":
                                resp.Result = GetSafetyMessageResult(settingParamControlInfoObj.Code);
                                break;
                            default:
                                return base.PerformAction(actionId, arguments);
                        }
                        break;
                    default:
                        switch (actionId)
                        {
                            // Only requests whose arguments are not a SettingParamControlInfo
                            // reach WriteEditModeValue, which takes the argument as an object
                            // array.
                            case "WriteEditModeValue":
                                resp.Result = WriteEditModeValue(arguments as object[]);
                                break;
                            default:
                                return base.PerformAction(actionId, arguments);
                        }
                        break;
                }
            }
            catch (Exception)
            {
                // A failing handler is reported as unsuccessful.
                resp.Success = false;
            }
            return resp;
        }

        /// <summary>
        /// Override the method in BasePresenter to handle SettingParamControlInfo class changes.
        /// </summary>
        /// <param name="controlId">
        /// Id of the concerned control.
        /// </param>
        protected override void UpdateOnParameterValueChanged(string controlId)
        {
            try
            {
                // Range change notifications arrive under the control id plus the "RangeChanged"
                // suffix, as registered in RegisterAttributesForNotification. Stripping the suffix
                // lets a range change refresh the same control as a value change.
                if (controlId.EndsWith("RangeChanged"))
                {
                    // This uses the first occurrence of "RangeChanged", so an id that contained
                    // that text earlier would be cut short.
                    controlId = controlId.Substring(0, controlId.IndexOf("RangeChanged", StringComparison.InvariantCulture));
                }
                if (DictParameterControlInfo.TryGetValue(controlId, out var controlInfo))
                {
                    var paramControlInfo = controlInfo;
                    var paramCode = paramControlInfo.Code;
                    // The parameter is looked up by code in the currently selected group. Controls
                    // whose parameter is not in that group are silently skipped.
                    IParameter parameterObj = SelectedParameterGroup.GetParameter(paramCode);
                    if (parameterObj != null)
                    {
                        var settingParamControlInfo = CreateOrUpdateParameterControlInfo(parameterObj);
                        if (settingParamControlInfo != null)
                        {
                            SendInfoToHmi("SetControlValue", settingParamControlInfo);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Intentionally nothing.
            }
        }

        /// <summary>
        /// Gets the control info corresponding to a parameter by searching if it exists in the dictionary.
        /// If not, it creates a new one and set isNewParameterAdded to true.
        /// </summary>
        /// <param name="parameterObj">
        /// Parameter whose control info we need.
        /// </param>
        /// <returns>
        /// control info object.
        /// </returns>
        protected override ParamControlInfo GetParameterControlInfo(IParameter parameterObj)
        {
            ParamControlInfo infoToCreate = null;

            try
            {
                // Control ids are "Setting_" followed by the parameter id. GetParameterFullPath
                // and RemoveParameter rebuild ids with the same prefix, so all three must stay in
                // step.
                var controlId = "Setting_" + parameterObj.Id;

                if (!DictParameterControlInfo.ContainsKey(controlId))
                {
                    infoToCreate = new SettingParamControlInfo { Id = controlId };
                    DictParameterControlInfo.Add(controlId, infoToCreate);
                    // This flag tells registration code that links must be created for a control
                    // seen for the first time.
                    IsNewParameterAdded = true;
                }
                else
                {
                    DictParameterControlInfo.TryGetValue(controlId, out infoToCreate);
                }
            }
            catch (Exception)
            {
                // Intentionally nothing.
            }

            return infoToCreate;
        }

        /// <summary>
        /// Initializes a control info object with parameter's values.
        /// </summary>
        /// <param name="parameter">
        /// Parameter corresponding to controlInfo.
        /// </param>
        /// <param name="controlInfo">
        /// Parameter's control info object.
        /// </param>
        protected override void InitializeOrUpdateParameterControlInfo(IParameter parameter, ParamControlInfo controlInfo)
        {
            try
            {
                base.InitializeOrUpdateParameterControlInfo(parameter, controlInfo);

                var attributeObj = GetAttribute(parameter.Path, "Value");
                controlInfo.Value = GetDisplayModeValue(attributeObj);
            }
            catch (Exception)
            {
                // Intentionally nothing.
            }
        }

        /// <summary>
        /// Register with parameter and attribute events.
        /// </summary>
        /// <param name="controlInfoObj">
        /// Parameter's control info object.
        /// </param>
        /// <param name="parameterObj">
        /// Parameter to register with.
        /// </param>
        /// <param name="isParameterAdded">
        /// True if new parameter to be added.
        /// </param>
        protected override void RegisterAttributesForNotification(ParamControlInfo controlInfoObj, IParameter parameterObj, bool isParameterAdded)
        {
            try
            {
                base.RegisterAttributesForNotification(controlInfoObj, parameterObj, isParameterAdded);

                if (controlInfoObj is SettingParamControlInfo settingParamControlInfoObj)
                {
                    // Links are registered only when the control is first added, so repeated
                    // refreshes do not register duplicates. The flag values below are still
                    // updated on every refresh.
                    if (isParameterAdded)
                    {
                        var rangeChangedAttribute = parameterObj.GetAttribute("RangeChanged");
                        if (rangeChangedAttribute != null)
                        {
                            RegisterLink(settingParamControlInfoObj.Id + "RangeChanged", rangeChangedAttribute.PMId + "|" + rangeChangedAttribute.Path);
                        }
                        // The display link and the ModifiedFS and ModifiedCV links all share the
                        // control id, so any of them triggers the same control refresh.
                        RegisterLink(settingParamControlInfoObj.Id, parameterObj.PMId + "|" + parameterObj.Path + "||ATB#DisplayedValue");
                    }

                    var valueAttribute = parameterObj.GetAttribute("Value");
                    if (valueAttribute != null)
                    {
                        var extendedAttributeObj = valueAttribute;
                        var modifiedFsAttribute = extendedAttributeObj.GetProperty("ModifiedFS");
                        if (modifiedFsAttribute != null)
                        {
                            if (isParameterAdded)
                            {
                                RegisterLink(settingParamControlInfoObj.Id, parameterObj.PMId + "|" + parameterObj.Path + "|ATB#Value|PPT#ModifiedFS");
                            }

                            settingParamControlInfoObj.ModifiedFs = modifiedFsAttribute.AsBoolean();
                        }
                        var modifiedCvAttribute = extendedAttributeObj.GetProperty("ModifiedCV");
                        if (modifiedCvAttribute != null)
                        {
                            if (isParameterAdded)
                            {
                                RegisterLink(settingParamControlInfoObj.Id, parameterObj.PMId + "|" + parameterObj.Path + "|ATB#Value|PPT#ModifiedCV");
                            }
                            settingParamControlInfoObj.ModifiedCv = modifiedCvAttribute.AsBoolean();
                        }
                        var readOnlyAttribute = extendedAttributeObj.GetProperty("ReadOnly");
                        if (readOnlyAttribute != null)
                        {
                            if (isParameterAdded)
                            {
                                // The ReadOnly link uses the "readonly" suffix.
                                // DeRegisterFromLinker must remove the same three id forms.
                                RegisterLink(settingParamControlInfoObj.Id + "readonly", parameterObj.PMId + "|" + parameterObj.Path + "|ATB#Value|PPT#ReadOnly");
                            }
                            // Read-only only ever narrows the enabled state set by the base class.
                            // It never enables a control the base disabled.
                            settingParamControlInfoObj.ValueControlEnabled = settingParamControlInfoObj.ValueControlEnabled && (readOnlyAttribute.AsBoolean() == false);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Intentionally nothing.
            }
        }

        /// <summary>
        /// Removes Parameter from dictionary controlInfo and parameterFromController.
        /// </summary>
        /// <param name="parameter">
        /// Parameter that we want to remove from the dictionary.
        /// </param>
        protected override void RemoveParameter(IParameter parameter)
        {
            base.RemoveParameter(parameter);
            var controlId = "Setting_" + parameter.Id;

            DeRegisterFromLinker(controlId);

            if (DictParameterControlInfo.ContainsKey(controlId))
            {
                // The entry is removed after deregistration, and DeRegisterFromLinker is called
                // even when the id was never registered.
                DictParameterControlInfo.Remove(controlId);
            }
        }

        /// <summary>
        /// Sets setting parameter's specific values.
        /// </summary>
        /// <param name="controlInfoObj">
        /// Settings parameter's control info object.
        /// </param>
        /// <param name="parameterObj">
        /// Parameter whose properties need to set in control info.
        /// </param>
        protected override void SetControlInfoValue(ParamControlInfo controlInfoObj, IParameter parameterObj)
        {
            base.SetControlInfoValue(controlInfoObj, parameterObj);

            if (controlInfoObj is SettingParamControlInfo settingParamControlInfoObj)
            {
                var valueAttribute = parameterObj.GetAttribute("Value");
                var valueAttributeDataType = valueAttribute?.DataType;

                if (valueAttributeDataType != null)
                {
                    // Enum-typed values are detected by the base type name starting with "Enum".
                    // Such values get a combo box and everything else gets a numeric control.
                    if (valueAttributeDataType.GetType().BaseType?.Name.StartsWith("Enum") == true)
                    {
                        settingParamControlInfoObj.ValueControlType = ValueControlType.Combobox;

                        var possibleValues = new Collection<string>(GetPossibleValues(valueAttribute));
                        // The enum item list is replaced only when its content differs, which
                        // avoids needless change notifications to the HMI.
                        if (!Utilities.AreEnumItemsEqual(settingParamControlInfoObj.EnumItems, possibleValues))
                        {
                            settingParamControlInfoObj.EnumItems = possibleValues;
                        }
                    }
                    else
                    {
                        settingParamControlInfoObj.ValueControlType = ValueControlType.NumericUpDown;
                    }
                }
                SetMutableProperty(controlInfoObj, parameterObj);
            }
        }

        /// <summary>
        /// Gets the list of SettingParameterControlInfo for the parameters of the selected group.
        /// </summary>
        /// <returns>List of settings parameter's control info.</returns>
        private List<SettingParamControlInfo> GetSettingsParametersControlInfo()
        {
            var settingsParametersControlInfo = new List<SettingParamControlInfo>();

            foreach (var parameter in SelectedParameterGroup.GetParameters())
            {
                if (CreateOrUpdateParameterControlInfo(parameter) is SettingParamControlInfo settingParamControlInfo)
                {
                    settingsParametersControlInfo.Add(settingParamControlInfo);
                }
            }
            return settingsParametersControlInfo;
        }

        /// <summary>
        /// Gets the full path of the parameter identified by its ID
        /// </summary>
        private string GetParameterFullPath(string parameterControlInfoCode)
        {
            var parameterFullPath = string.Empty;

            // If the control is not registered, the path stays empty. The null-entry fallback only
            // runs for a key that is present with a null value.
            if (DictParameterControlInfo.TryGetValue("Setting_" + parameterControlInfoCode, out var parameterControlInfo))
            {
                if (parameterControlInfo != null)
                {
                    parameterFullPath = parameterControlInfo.ParameterFullPath;
                }
                else
                {
                    var parameterAsset = SelectedParameterGroup.GetParameter(parameterControlInfoCode);
                    if (parameterAsset != null)
                    {
                        parameterFullPath = parameterAsset.Path;
                    }
                }
            }
            return parameterFullPath;
        }

        /// <summary>
        /// Retrieves possible safety messages for current parameter
        /// </summary>
        /// <param name="parameterId">Identifier of parameter</param>
        /// <returns>The result of the safety warning dialog, or null if no safety message is available</returns>
        private object[] GetSafetyMessageResult(string parameterId)
        {
            if (safetyMessages.SafetyParameters.TryGetValue(parameterId, out var safetyParam))
            {
                // A safety popup needs both a hazard statement and an avoidance statement. If
                // either is missing, no dialog is shown and null is returned, just as for
                // parameters without a safety entry.
                if ((safetyParam == null) || (safetyParam.StatementOfHazard == null) || (safetyParam.StatementOfAvoidance == null))
                {
                    return null;
                }
                var safetyParams = new SafetyParams(
                    (SafetyParams.eSafetyType)Enum.Parse(typeof(SafetyParams.eSafetyType), safetyParam.Category.Type.ToString()),
                    safetyParam.Category.Title,
                    SafetyParams.ePopupButtonType.OK,
                    safetyParam.StatementOfHazard,
                    safetyParam.StatementOfAvoidance,
                    safetyParam.Category.StatementOfConsequence,
                    string.Empty);

                // If the function module is not found, the result is null, which reads the same as
                // "no safety message".
                return Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(kernel.DomainId + "#FunctionModule#FunctionModule.DD.UserFunctions")?.DisplayComplexDialogBoxNoBorder("SafetyWarningDialogId", new object[] { safetyParams });
            }
            return null;
        }

        /// <summary>
        /// Performs the parameter's validation action.
        /// </summary>
        /// <param name="controlInfo">List of input parameters for the Action.</param>
        private void MarkParameterValidatedStatusChanged(SettingParamControlInfo controlInfo)
        {
            var editingAttribute = GetAttribute(controlInfo.ParameterFullPath, "editing");
            if (editingAttribute != null)
            {
                // The editing attribute takes the control's not-validated state, so editing stays
                // true while the value is unvalidated.
                editingAttribute.ChangeFrom(this, controlInfo.ControlNotValidated);
            }
        }

        /// <summary>
        /// Deregister a control id from the linker.
        /// </summary>
        /// <param name="controlId"> Control id to deregister.</param>
        private void DeRegisterFromLinker(string controlId)
        {
            UnRegisterLink(controlId);
            UnRegisterLink(controlId + "RangeChanged");
            UnRegisterLink(controlId + "readonly");
        }

        /// <summary>
        /// Calls the IPMServices of ParameterManager to get incremented value of parameter based on its current value.
        /// </summary>
        /// <param name="parameterPath">
        /// Path of the Parameter.
        /// </param>
        /// <param name="currentValue">
        /// Current value of parameter control.
        /// </param>
        /// <returns>
        /// Incremented value.
        /// </returns>
        private string GetIncrementedEditModeValue(string parameterPath, string currentValue)
        {
            var attributeValue = GetAttribute(parameterPath, "Value");
            if (attributeValue == null)
            {
                return null;
            }

            var resultValue = Kernel.ServicesManager.ExecuteInternalService(ParametersManagerServices, PMServicesType.GetIncremetedEditModeValue, attributeValue, currentValue);
            // An empty or null service result is reported as null, and the caller keeps its
            // current value.
            if (resultValue != null && resultValue.Length > 0 && resultValue[0] != null)
            {
                return Convert.ToString(resultValue[0]);
            }
            return null;
        }

        /// <summary>
        /// Calls the IPMServices of ParameterManager to get decremented value of parameter based on its current value.
        /// </summary>
        /// <param name="parameterPath">
        /// Path of the Parameter.
        /// </param>
        /// <param name="currentValue">
        /// Current value of parameter control.
        /// </param>
        /// <returns>
        /// Decremented value.
        /// </returns>
        private string GetDecrementedEditModeValue(string parameterPath, string currentValue)
        {
            var attributeValue = GetAttribute(parameterPath, "Value");
            if (attributeValue == null)
            {
                return null;
            }
            var resultValue = Kernel.ServicesManager.ExecuteInternalService(ParametersManagerServices, PMServicesType.GetDecremetedEditModeValue, attributeValue, currentValue);
            if (resultValue != null && resultValue.Length > 0 && resultValue[0] != null)
            {
                return Convert.ToString(resultValue[0]);
            }
            return null;
        }

        /// <summary>
        /// Request to restore previously validated value of a numeric parameter
        /// </summary>
        /// <param name="parameterPath">
        /// Path of the Parameter .
        /// </param>
        private void RestorePreviouslyValidatedNumericValue(string parameterPath)
        {
            if (!string.IsNullOrEmpty(parameterPath))
            {
                var editingAttribute = GetAttribute(parameterPath, "editing");
                if (editingAttribute != null)
                {
                    // Clearing the editing flag ends the edit session, and the parameter manager
                    // is left to show the last validated value again.
                    editingAttribute.ChangeFrom(this, false);
                }
            }
        }

        /// <summary>
        /// Sets the writable value in semi-edit mode, also save data if semi-edit mode is off.
        /// </summary>
        /// <param name="writeObject">Array containing ControlInfo for parameter that has been changed, and abnormal risk warning outcome.</param>
        /// <returns>Displayed value of parameter</returns>
        private object WriteEditModeValue(object[] writeObject)
        {
            // Only a two-element array of a ParamControlInfo and a bool is written. Any other
            // shape, including null, returns null and leaves the device unchanged.
            if ((writeObject != null) && (writeObject.Length == 2) && (writeObject[0] is ParamControlInfo) && (writeObject[1] is bool))
            {
                var paramControlInfoObj = writeObject[0] as ParamControlInfo;
                if (paramControlInfoObj == null)
                {
                    return null;
                }

                // The full path is recomputed from the code rather than trusted from the incoming
                // object. It resolves to empty if the control is not registered under "Setting_"
                // plus the code.
                paramControlInfoObj.ParameterFullPath = GetParameterFullPath(paramControlInfoObj.Code);
                var messageReturnedFromGui = (bool)writeObject[1];

                var valueAttribute = GetAttribute(paramControlInfoObj?.ParameterFullPath, "Value");
                // The invariant culture keeps the decimal separator independent of the operator's
                // regional settings, so "1.5" stays "1.5".
                var newValue = Convert.ToString(paramControlInfoObj?.Value, CultureInfo.InvariantCulture);

                var editingAttribute = GetAttribute(paramControlInfoObj?.ParameterFullPath, "editing");
                // When online and an edit session is already open, the editing flag is turned off
                // and back on. This makes listeners of the editing attribute see a fresh change
                // instead of an unchanged value.
                if ((editingAttribute != null) && IsOnline && editingAttribute.AsBoolean())
                {
                    editingAttribute.ChangeFrom(this, false);
                    editingAttribute.ChangeFrom(this, true);
                }

                // The editing flag must be true before the value is set. The edit-mode write below
                // runs inside an open edit session, which is closed again once the write is done.
                if ((editingAttribute != null) && (editingAttribute.AsBoolean() == false))
                {
                    editingAttribute.ChangeFrom(this, true);
                }

                var stateOfParameter = GetEditModeValue(valueAttribute);
                // The synchronized device write is used only when the confirmed edit value already
                // equals the value being written and the GUI answered true. In every other case,
                // including an empty current value, a false answer or no device brick, the value
                // goes through the edit-mode service instead.
                if (!string.IsNullOrEmpty(stateOfParameter) && (messageReturnedFromGui != false) && string.Equals(stateOfParameter, newValue, StringComparison.Ordinal) && (DeviceBrickInstance != null) && DeviceBrickInstance.SynchronousServiceExists(WriteSynchronizedParameter))
                {
                    // The Value attribute's parent is passed as the parameter. If that parent is
                    // not an IParameter, the service receives null.
                    DeviceBrickInstance.ExecuteSynchronousDeviceService(WriteSynchronizedParameter, new object[] { valueAttribute.Parent as IParameter });
                }
                else
                {
                    Kernel.ServicesManager.ExecuteInternalService(ParametersManagerServices, PMServicesType.SetEditModeValue, valueAttribute, newValue);
                }

                // The editing flag is always cleared after the write, whichever path was taken, so
                // the parameter leaves edit mode.
                if (editingAttribute != null)
                {
                    editingAttribute.ChangeFrom(this, false);
                }

                // An empty display value is reported as null, so the caller cannot tell it apart
                // from a rejected request.
                var displayValue = GetDisplayModeValue(valueAttribute);
                if (!string.IsNullOrEmpty(displayValue))
                {
                    return displayValue;
                }
            }
            return null;
        }
    }
}
