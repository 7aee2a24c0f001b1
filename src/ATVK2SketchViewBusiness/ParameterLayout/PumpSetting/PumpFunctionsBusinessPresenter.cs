using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Globalization;
using RENLAVO.SysDev.Architecture;
using CommonAtvK2Services;
using CommonDtmPresenter.StepDtmService;
using CommonDtmShared.Common;
using CommonDtmShared.MessagesSet;
using DD.Tech.Linker;
using KernelInterfaces.CommonDefinitions;
using KernelInterfaces.Helpers;
using KernelInterfaces.Techno;
using Operate.Common;
using UIMessagesLibrary.UISpecificMessages;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Valorizations;
using IElement = ParametersManager.Valorizations.IElement;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Ranges;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using CommonParameterTemplates;
using ParametersManager.Services;
using ParameterType = ParametersManager.Valorizations.Parameters;
using GUIDeviceLibrary.SketchView;
using ValueType = ParametersManager.Valorizations.Attributes;
using ParametersManager.Architecture;
using PMRIData = ParametersManager.Valorizations.Attributes;

namespace ATVK2SketchViewBusiness.ParameterLayout.PumpSetting
{
    /// <summary>
    /// Business presenter of the PMP settings
    /// </summary>
    public class PumpFunctionsBusinessPresenter : SketchViewBaseBusinessPresenter
    {
        /// <summary>
        /// ReadOnly Property name
        /// </summary>
        private const string PropertyReadOnly = "ReadOnly";

        /// <summary>
        /// Enum type name.
        /// </summary>
        private const string EnumTypeNamePrefix = "Enum";

        /// <summary>
        /// Id of parameters model services
        /// </summary>
        private const string ParametersManagerServicesId = "ParametersManagerServices";

        /// <summary>
        /// Brick device
        /// </summary>
        private DeviceBrick _deviceBrick;

        /// <summary>
        /// Configuration
        /// </summary>
        private IConfiguration _ramConfiguration;

        /// <summary>
        /// Parameters information
        /// </summary>
        private Dictionary<string, HybridParameterControlInfo> _parameters;

        /// <summary>
        /// Initialize Presenter.
        /// </summary>
        /// <param name="id">Id of panel.</param>
        /// <returns>True if the panel has been initialized.</returns>
        public override bool InitializePresenter(string id)
        {
            try
            {
                // The element paths are built from the kernel's domain id, so the same presenter
                // resolves the device and parameter model bricks of whichever drive it is opened
                // for.
                var domainId = kernel.DomainId;
                _deviceBrick = kernel.ElementsProvider.GetElement<DeviceBrick>(domainId + "#DEV#Drive#DeviceModule.DD.Device");
                var model = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(domainId + "#DEV#Drive#DeviceModule.CD.ParameterModel");
                if (model != null)
                {
                    // Values are read from the RAM configuration of the device parameter model; if
                    // the model brick is missing this field stays null and the parameter
                    // registration below throws, which the catch swallows.
                    _ramConfiguration = model.GetModel("DeviceParameters").GetConfiguration("RAM");
                }

                // SLPM is the only parameter this panel shows and registers for notification;
                // GetInfoIdValue answers for it by the same code.
                AddParamControlInfo("SLPM");
            }
            catch (Exception)
            {
            }

            // Base initialization runs even when the setup above failed, so the panel still opens
            // but SLPM requests return a null value.
            return base.InitializePresenter(id);
        }

        /// <summary>
        /// Clears containers and releases presenter.
        /// </summary>
        /// <returns>true if the release is real and not asynchronous.</returns>
        public override bool ReleasePresenter()
        {
            try
            {
                // The dictionary is created only when a parameter is added, so it is null if
                // initialization failed before that point; unregistering is skipped in that case.
                if (_parameters != null)
                {
                    // Links are removed before the dictionary is cleared, because the keys it
                    // holds are the only record of which link ids were registered.
                    UnRegisterLinker();
                    _parameters.Clear();
                }
            }
            catch (Exception)
            {
            }

            return base.ReleasePresenter();
        }

        /// <summary>
        /// Treats a request and produces the appropriate response.
        /// </summary>
        /// <param name="request">The request to treat.</param>
        /// <returns>The response to the given request.</returns>
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            UiResponseMessage retVal = null;
            try
            {
                // Only GetInfoRqst is handled; any other request type, or any exception while
                // answering, yields a null response.
                if (request != null)
                {
                    var getInfoRqst = request as GetInfoRqst;
                    if (getInfoRqst != null)
                    {
                        retVal = GetInfoIdValue(getInfoRqst.InfoId);
                    }
                }
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        /// <summary>
        /// Rise when a linking updates a data.
        /// </summary>
        /// <param name="objectId">Object Id that identify if it was he who generates the change.</param>
        /// <param name="newValue">New value of the linked data.</param>
        public override void NotificationLinkedDataHasChanged(object objectId, object newValue)
        {
            try
            {
                // The linker calls back with the id it was registered under, so objectId is either
                // the parameter code or that code with a "_ModifiedFS" or "_ReadOnly" suffix.
                if (objectId != null && newValue != null)
                {
                    var paramCode = objectId.ToString();
                    if (paramCode.EndsWith("_ModifiedFS", StringComparison.Ordinal))
                    {
                        paramCode = paramCode.Substring(0, paramCode.Length - "_ModifiedFS".Length);
                    }
                    else if (paramCode.EndsWith("_ReadOnly", StringComparison.Ordinal))
                    {
                        paramCode = paramCode.Substring(0, paramCode.Length - "_ReadOnly".Length);
                    }

                    HybridParameterControlInfo param;
                    // Suffixed ids are mapped back to their parameter code above, so a property
                    // notification updates and sends the parameter as well.
                    var updated = UpdateParameterInfo(paramCode);
                    if (updated && _parameters.TryGetValue(paramCode, out param))
                    {
                        SendInfoToHMI("SetControlValue", param);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Add Param Control Info
        /// </summary>
        /// <param name="parameterId">Parameter Id</param>
        private void AddParamControlInfo(string parameterId)
        {
            // The control id and the parameter code are the same string, so one dictionary key
            // serves lookups from the HMI and from the linker.
            if (!string.IsNullOrEmpty(parameterId))
            {
                var controlId = parameterId;
                if (_parameters == null)
                {
                    _parameters = new Dictionary<string, HybridParameterControlInfo>();
                }

                if (!_parameters.ContainsKey(controlId))
                {
                    var param = new HybridParameterControlInfo { Id = controlId, Code = parameterId };
                    // _ramConfiguration must be set before this runs, otherwise the call throws.
                    var parameter = _ramConfiguration.GetParameter(parameterId);
                    if (parameter != null)
                    {
                        var deviceParam = parameter as DeviceParameter;
                        if (deviceParam != null)
                        {
                            param.Unit = deviceParam.UnitLabel;
                        }

                        var valueAtt = GetAttributeOfParameter(parameter, "Value");
                        if (valueAtt != null)
                        {
                            var type = valueAtt.DataType;
                            if (type != null)
                            {
                                // The value is treated as an enumeration when the base type of its
                                // data type has a name starting with "Enum", for example a base
                                // type named EnumDataType; any other type gives a free edit box.
                                var dataType = type.GetType().BaseType;
                                if (dataType != null && dataType.Name.StartsWith(EnumTypeNamePrefix))
                                {
                                    param.ValueControlType = ValueControlType.ComboBox;
                                    var newEnumItems = new Collection<string>(GetPossibleValues(valueAtt));
                                    // The list is replaced only when its content differs, so a
                                    // control bound to EnumItems is not rebuilt when the choices
                                    // stay the same.
                                    if (!AreEnumItemsEqual(param.EnumItems, newEnumItems))
                                    {
                                        param.EnumItems = newEnumItems;
                                    }

                                    var editValue = GetEditModeValue(valueAtt);
                                    // For enumerations the raw value is the item code found from
                                    // the edit-mode text, while for other types it is converted
                                    // back by the parameters service.
                                    var rawValue = GetCodeFromValue(valueAtt, editValue);
                                    param.RawValue = rawValue;
                                    param.EditValue = editValue;
                                }
                                else
                                {
                                    param.ValueControlType = ValueControlType.Edit;
                                    var editValue = GetEditModeValue(valueAtt);
                                    var rawValue = GetRawValueFromEditModeValue(valueAtt, editValue);
                                    param.RawValue = rawValue;
                                    param.EditValue = editValue;
                                }

                                var displayedValue = GetDisplayModeValue(valueAtt);
                                // An empty displayed value keeps the previous Value, so a failed
                                // service call does not blank the control.
                                if (!string.IsNullOrEmpty(displayedValue))
                                {
                                    param.Value = displayedValue;
                                }

                                param.ValueControlEnabled = true;
                                // The main link watches the displayed value, so a unit or scale
                                // change that alters the shown text also triggers an update.
                                RegisterLinker(param.Id, parameter.PMId + "|" + parameter.Path + "|ATB#DisplayedValue");
                                var extendedAttribute = valueAtt as IExtendedAttribute;

                                // It seems change to ModifiedFS must be raised as well when the control is disable
                                if (extendedAttribute != null)
                                {
                                    // The ModifiedFS and ReadOnly links are registered only when
                                    // the attribute exposes those properties; unregistering still
                                    // tries both suffixes for every key.
                                    if (extendedAttribute.GetProperty("ModifiedFS") != null)
                                    {
                                        RegisterLinker(param.Id + "_ModifiedFS", parameter.PMId + "|" + parameter.Path + "|ATB#Value|PPT#ModifiedFS");
                                    }

                                    if (extendedAttribute.GetProperty(PropertyReadOnly) != null)
                                    {
                                        RegisterLinker(param.Id + "_ReadOnly", parameter.PMId + "|" + parameter.Path + "|ATB#Value|PPT#ReadOnly");
                                    }
                                }

                                // The parameter is added only after all of its links are
                                // registered. A parameter with no Value attribute or no data type
                                // is never added, so requests for it return a null value.
                                _parameters.Add(param.Id, param);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Register parameter value  for notification.
        /// </summary>
        /// <param name="id">The id used for notification.</param>
        /// <param name="path">Linking path.</param>
        private void RegisterLinker(string id, string path)
        {
            Linker.RegisterLink(id, path);
        }

        /// <summary>
        /// Unregister value parameters for notification.
        /// </summary>
        private void UnRegisterLinker()
        {
            // For every key this removes the main link and both suffixed links, whether or not
            // they were registered.
            foreach (var param in _parameters)
            {
                var key = param.Key;
                UnRegisterLinker(key);
                UnRegisterLinker(key + "_ModifiedFS");
                UnRegisterLinker(key + "_ReadOnly");
            }
        }

        /// <summary>
        /// Unregister a linking.
        /// </summary>
        /// <param name="id">The id used for notification.</param>
        private void UnRegisterLinker(string id)
        {
            Linker.UnRegisterLink(id);
        }

        /// <summary>
        /// Send information to screen device.
        /// </summary>
        /// <param name="infoId">Information Identifier.</param>
        /// <param name="newValue">New value.</param>
        private void SendInfoToHMI(string infoId, Object newValue)
        {
            var eventInfo = new EventInfo(panelId) { InfoId = infoId, Value = newValue };
            NotifyHMIEventOccured(new UiEventMessage[] { eventInfo }, true);
        }

        /// <summary>
        /// Get The information of the pmp of an Id from the HMI.
        /// </summary>
        /// <param name="infoId">The information code to search in the Hashtable object.</param>
        /// <returns>Get the value from hashtable.</returns>
        private UiResponseMessage GetInfoIdValue(string infoId)
        {
            GetInfoRsp rsp = null;
            if (!string.IsNullOrEmpty(infoId))
            {
                rsp = new GetInfoRsp(panelId) { InfoId = infoId };
                // Only SLPM is answered locally; every other info id goes to the base presenter,
                // and its response replaces the one built here.
                if (infoId == "SLPM")
                {
                    rsp.Value = GetParameterValue("SLPM");
                }
                else
                {
                    rsp = base.GetInfoIdValue(infoId) as GetInfoRsp;
                }
            }

            return rsp;
        }

        /// <summary>
        /// Get parameter value by code
        /// </summary>
        /// <param name="code">Code</param>
        /// <returns>Parameter information</returns>
        private SettingParamControlInfo GetParameterValue(string code)
        {
            SettingParamControlInfo param = null;
            // Returns null when the code was never registered, for example when initialization
            // failed.
            if (_parameters.ContainsKey(code))
            {
                param = _parameters[code];
            }

            return param;
        }

        /// <summary>
        /// Get attribute of parameter
        /// </summary>
        /// <param name="parameter">Parameter</param>
        /// <param name="attributeId">Attribute ID</param>
        /// <returns>Attribute</returns>
        private IAttribute GetAttributeOfParameter(IParameter parameter, string attributeId)
        {
            IAttribute attribute = null;
            if (parameter != null && !string.IsNullOrEmpty(attributeId))
            {
                attribute = parameter.GetAttribute(attributeId);
            }

            return attribute;
        }

        /// <summary>
        /// Retrieve all possible values for the given attribute
        /// </summary>
        /// <param name="valueAttribute">Value attribute</param>
        /// <returns>List of possible values</returns>
        private IList<string> GetPossibleValues(IAttribute valueAttribute)
        {
            List<string> possibleValues = new List<string>();
            if (valueAttribute != null && valueAttribute.Range != null)
            {
                // Allowed values
                foreach (var allowedValueRange in valueAttribute.Range.AllowedValues)
                {
                    ISetRange setRange = allowedValueRange as ISetRange;
                    if (setRange != null)
                    {
                        foreach (object valueObject in setRange.Values)
                        {
                            possibleValues.Add(Convert.ToString(valueObject, CultureInfo.InvariantCulture));
                        }
                    }
                }

                // Remove forbidden values
                foreach (var forbiddenValueRange in valueAttribute.Range.ForbiddenValues)
                {
                    ISetRange setRange = forbiddenValueRange as ISetRange;
                    if (setRange != null)
                    {
                        foreach (object valueObject in setRange.Values)
                        {
                            possibleValues.Remove(Convert.ToString(valueObject, CultureInfo.InvariantCulture));
                        }
                    }
                }

                // The codes become display texts only at this point, so the forbidden filter above
                // compares codes with codes.
                IEnumerableAttribute attribute = valueAttribute as IEnumerableAttribute;
                if (attribute != null)
                {
                    var codeValues = possibleValues;
                    possibleValues = new List<string>(codeValues.Count);
                    foreach (var codeValue in codeValues)
                    {
                        possibleValues.Add(attribute.GetDisplayedValueFromCode(codeValue));
                    }
                }
            }

            return possibleValues;
        }

        /// <summary>
        /// Update Parameter Info
        /// </summary>
        /// <param name="controlId">Id</param>
        /// <returns>In the case that update was OK</returns>
        private bool UpdateParameterInfo(string controlId)
        {
            bool retVal = false;
            HybridParameterControlInfo param;
            if (!string.IsNullOrEmpty(controlId) && _parameters.TryGetValue(controlId, out param))
            {
                // Parameters are looked up again on every notification, so any change to the
                // range, type or read-only state is picked up. A code missing from the
                // configuration throws, and the caller's catch swallows it.
                var parameter = _ramConfiguration.GetParameter(controlId);
                var valueAtt = parameter.GetAttribute("Value") as IExtendedAttribute;
                IAttribute valueAttribute = valueAtt;
                if (valueAtt != null)
                {
                    var type = valueAttribute.DataType;
                    if (type != null)
                    {
                        var dataType = type.GetType().BaseType;
                        if (dataType != null && dataType.Name.StartsWith(EnumTypeNamePrefix))
                        {
                            param.ValueControlType = ValueControlType.ComboBox;
                            var newEnumItems = new Collection<string>(GetPossibleValues(valueAttribute));
                            if (!AreEnumItemsEqual(param.EnumItems, newEnumItems))
                            {
                                param.EnumItems = newEnumItems;
                            }

                            var editValue = GetEditModeValue(valueAttribute);
                            var rawValue = GetCodeFromValue(valueAttribute, editValue);
                            param.RawValue = rawValue;
                            param.EditValue = editValue;
                        }
                        else
                        {
                            param.ValueControlType = ValueControlType.Edit;
                            var editValue = GetEditModeValue(valueAttribute);
                            var rawValue = GetRawValueFromEditModeValue(valueAttribute, editValue);
                            param.RawValue = rawValue;
                            param.EditValue = editValue;
                        }

                        var displayedValue = GetDisplayModeValue(valueAttribute);
                        if (!string.IsNullOrEmpty(displayedValue))
                        {
                            param.Value = displayedValue;
                        }

                        // The control is enabled again on every update and then disabled only if
                        // ReadOnly is currently set, so clearing ReadOnly enables it again.
                        param.ValueControlEnabled = true;

                        // It seems change to ModifiedFS must be raised as well when the control is disable
                        var extendedAttribute = valueAttribute as IExtendedAttribute;
                        if (extendedAttribute != null)
                        {
                            var attribute = extendedAttribute.GetProperty("ModifiedFS");
                            if (attribute != null)
                            {
                                // Modified reflects the ModifiedFS property only when that
                                // property exists; otherwise the previous value is kept.
                                param.Modified = attribute.AsBoolean();
                            }

                            var readOnlyAttribute = extendedAttribute.GetProperty(PropertyReadOnly);
                            if (readOnlyAttribute != null)
                            {
                                param.ValueControlEnabled = param.ValueControlEnabled && !readOnlyAttribute.AsBoolean();
                            }
                        }

                        // True whenever the data type is present, even if the values did not
                        // change, so every notification for the main id sends the info to the HMI.
                        retVal = true;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Compare enum items
        /// </summary>
        /// <param name="oldEnumItems">Old enum item list</param>
        /// <param name="newEnumItems">New enum item list</param>
        /// <returns>True if enum items matches</returns>
        private bool AreEnumItemsEqual(Collection<string> oldEnumItems, Collection<string> newEnumItems)
        {
            // A null list never counts as equal, so the first fill from null always assigns the
            // new list.
            if (oldEnumItems == null || newEnumItems == null)
            {
                return false;
            }

            if (oldEnumItems.Count != newEnumItems.Count)
            {
                return false;
            }

            bool areEqual = true;
            for (int i = 0; i < oldEnumItems.Count; i++)
            {
                if (!string.Equals(oldEnumItems[i], newEnumItems[i]))
                {
                    areEqual = false;
                    break;
                }
            }

            return areEqual;
        }

        /// <summary>
        /// Retrieves the displayed value of an attribute
        /// </summary>
        /// <param name="attribute">Attribute for which we want to retrieve a value</param>
        /// <returns>The displayed value corresponding to current value</returns>
        private string GetDisplayModeValue(IAttribute attribute)
        {
            string retValue = string.Empty;
            if (attribute != null)
            {
                object[] resultObj = kernel.ServicesManager.ExecuteInternalService(
                    ParametersManagerServicesId,
                    new object[] { PMServicesType.GetDisplayModeValue, attribute });
                // The parameters service returns its result as the first element of an object
                // array; an empty or null result gives an empty string, never null.
                if (resultObj != null && resultObj.Length != 0 && resultObj[0] != null)
                {
                    retValue = resultObj[0].ToString();
                }
            }

            return retValue;
        }

        /// <summary>
        /// Retrieves the edit mode value of an attribute
        /// </summary>
        /// <param name="attribute">Attribute for which we want to retrieve a value</param>
        /// <returns>The edit mode value corresponding to current value</returns>
        private string GetEditModeValue(IAttribute attribute)
        {
            string retValue = string.Empty;
            if (attribute != null)
            {
                object[] resultObj = kernel.ServicesManager.ExecuteInternalService(
                    ParametersManagerServicesId,
                    new object[] { PMServicesType.GetEditableValue, attribute });
                if (resultObj != null && resultObj.Length != 0 && resultObj[0] != null)
                {
                    retValue = resultObj[0].ToString();
                }
            }

            return retValue;
        }

        /// <summary>
        /// Retrieves the raw value of an attribute from an edit mode value and a base attribute
        /// </summary>
        /// <param name="attribute">Attribute for which we want to retrieve a value</param>
        /// <param name="editValue">Value edited on which we want to perform operation</param>
        /// <returns>Base value from edit mode value</returns>
        private string GetRawValueFromEditModeValue(IAttribute attribute, string editValue)
        {
            string retValue = string.Empty;
            if (attribute != null)
            {
                object[] resultObj = kernel.ServicesManager.ExecuteInternalService(
                    ParametersManagerServicesId,
                    new object[] { PMServicesType.GetRawValue, attribute, editValue });
                if (resultObj != null && resultObj.Length != 0 && resultObj[0] != null)
                {
                    retValue = resultObj[0].ToString();
                }
            }

            return retValue;
        }

        /// <summary>
        /// Retrieves the enum item code from current parameter value
        /// </summary>
        /// <param name="attribute">Attribute for which we want to retrieve a value</param>
        /// <param name="editValue">Edit mode value</param>
        /// <returns>The enum item</returns>
        private string GetCodeFromValue(IAttribute attribute, string editValue)
        {
            string retValue = string.Empty;
            if (attribute != null)
            {
                IEnumerableAttribute enumAttribute = attribute as IEnumerableAttribute;
                if (enumAttribute != null)
                {
                    // Maps the edit-mode text back to its enumeration code; if the attribute is
                    // not enumerable, the result is an empty string.
                    retValue = enumAttribute.GetCodeValueFromDisplayedValue(editValue);
                }
            }

            return retValue;
        }
    }
}
