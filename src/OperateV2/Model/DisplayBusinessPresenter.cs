/*
 * Builds and maintains the monitoring view's control entries for parameters, keyed "Monitoring_"
 * plus the parameter id in DictParameterControlInfo, and fills each entry's value, unit and
 * unit-change flag from the parameter's "Value" attribute. When a parameter is added, handlers are
 * attached to its attribute change events; they refresh the stored entry or push a rebuilt entry
 * to the HMI. The same handlers are detached on parameter removal and on release, looking each
 * parameter up through the entry's stored path. A percentage mode works through a device group
 * whose path comes from the configuration XML: membership in that group makes an entry show "%",
 * and the "PersistParametrUnit" action adds or removes parameters from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using KernelInterfaces.Techno;
using Operate.Common;
using ParametersManager;
using ParametersManager.Services;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using UIMessagesLibrary;
using UIMessagesLibrary.UISpecificMessages;

namespace OperateV2.Model
{
    /// <summary>
    /// Presenter for the monitoring display; most of its overrides extend the base behaviour by
    /// calling the base method first and then handling MonitoringParamControlInfo entries.
    /// </summary>
    public class DisplayBusinessPresenter : BaseOperateBusinessPresenter
    {
        /// <summary>
        /// Path of the percentage-mode group, read in GetAdditionalParameterGroup; it stays null
        /// when the configuration has no usable PercentageModeParameters element.
        /// </summary>
        private string monitoringPercentageModeParameters;

        /// <summary>
        /// Detaches every attribute handler before base release. Enumerating Keys here is fine
        /// because UnRegisterAttributesForNotification only reads the dictionary.
        /// </summary>
        public override bool ReleasePresenter()
        {
            foreach (var controlId in DictParameterControlInfo.Keys)
            {
                UnRegisterAttributesForNotification(controlId);
            }
            return base.ReleasePresenter();
        }

        /// <summary>
        /// Only "GetSelectedParametersControlInfo" is answered here, with the list of monitoring
        /// entries; any other id is passed to the base, whose response is returned as is.
        /// </summary>
        protected override UiResponseMessage GetInfoIdValue(string infoId)
        {
            GetInfoRsp result = new GetInfoRsp(panelId) { InfoId = infoId };

            if (infoId == "GetSelectedParametersControlInfo")
            {
                result.Value = GetMonitoringParametersControlInfo();
            }
            else
            {
                return base.GetInfoIdValue(infoId);
            }
            return result;

        }

        /// <summary>
        /// The entry must still be in the dictionary when handlers are detached, since
        /// UnRegisterAttributesForNotification finds the parameter through it; that is why Remove
        /// comes last.
        /// </summary>
        protected override void RemoveParameter(IParameter parameter)
        {
            try
            {
                base.RemoveParameter(parameter);
                // Same key format as GetParameterControlInfo and OnCustomAttributeChanged;
                // changing it in one place breaks the lookups in the others.
                var controlInfoId = "Monitoring_" + parameter.Id;
                UnRegisterAttributesForNotification(controlInfoId);
                DictParameterControlInfo.Remove(controlInfoId);

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Only two action ids are handled, and only when the arguments are a
        /// MonitoringParamControlInfo; everything else goes to the base and the base response is
        /// returned instead of the local one.
        /// </summary>
        protected override UiResponseMessage PerformAction(string actionId, object arguments)
        {
            var performActionRspExt = new PerformActionRspExt(panelId);

            try
            {
                // Success is set up front and cleared again if a handler throws.
                performActionRspExt.Success = true;
                if (arguments is MonitoringParamControlInfo controlInfo)
                {
                    switch (actionId)
                    {
                        case "GetFormattedDisplayValue":
                            // Result carries the recalculated display string, empty when nothing
                            // could be computed.
                            performActionRspExt.Result = GetFormattedDisplayValueOnUnitChanged(controlInfo);
                            break;
                        case "PersistParametrUnit":
                            // Changes percentage-group membership only; Result stays unset for
                            // this action.
                            PersistParameterForPercentageUnit(controlInfo);
                            break;
                        default:
                            return base.PerformAction(actionId, arguments);
                    }
                }
                else
                {
                    return base.PerformAction(actionId, arguments);
                }

            }
            catch (Exception ex)
            {
                // A failing handler is reported as unsuccessful.
                performActionRspExt.Success = false;
            }
            return performActionRspExt;
        }

        /// <summary>
        /// Reads the optional PercentageModeParameters element, but only when exactly one such
        /// element exists; zero or several leave the field unchanged. For an element with
        /// dataSource="Grp", the field becomes "Grp"; a missing dataSource attribute sets it to
        /// null.
        /// </summary>
        protected override void GetAdditionalParameterGroup(XmlDocument xmlConfigurationDoc)
        {
            base.GetAdditionalParameterGroup(xmlConfigurationDoc);
            const string percentageModeParameterGroup = "PercentageModeParameters";
            if (xmlConfigurationDoc.GetElementsByTagName(percentageModeParameterGroup).Count == 1)
            {
                var dataSource = xmlConfigurationDoc.GetElementsByTagName(percentageModeParameterGroup)[0]?.Attributes;
                const string dataSourceKey = "dataSource";
                if (dataSource != null)
                {
                    monitoringPercentageModeParameters = dataSource[dataSourceKey]?.Value;
                }
            }
        }

        /// <summary>
        /// Walks the selected group's parameters, creating or refreshing each entry through the
        /// base; entries that are not MonitoringParamControlInfo are left out of the returned list.
        /// </summary>
        private List<MonitoringParamControlInfo> GetMonitoringParametersControlInfo()
        {
            var monitoringParamControlInfoList = new List<MonitoringParamControlInfo>();
            var selectedDeviceParameters = SelectedParameterGroup.GetParameters();
            foreach (var parameter in selectedDeviceParameters)
            {
                var controlInfo = CreateOrUpdateParameterControlInfo(parameter) as MonitoringParamControlInfo;
                if (controlInfo != null)
                {
                    monitoringParamControlInfoList.Add(controlInfo);
                }
            }
            return monitoringParamControlInfoList;
        }

        /// <summary>
        /// Returns empty when the parameter has no stored entry or the incoming code or value is
        /// empty. If the selected unit equals the factory unit, the edit-mode value is returned; if
        /// the selected unit is "%", the percentage service's first result replaces it. Any other
        /// unit yields an empty string.
        /// </summary>
        private string GetFormattedDisplayValueOnUnitChanged(MonitoringParamControlInfo controlInfo)
        {
            var displayValue = string.Empty;
            if (!DictParameterControlInfo.TryGetValue("Monitoring_" + controlInfo.Code, out var paramControlInfo))
            {
                return displayValue;
            }
            // The incoming object may come from the HMI without a path, so the path is copied from
            // the stored entry before the attribute lookup.
            controlInfo.ParameterFullPath = paramControlInfo?.ParameterFullPath;
            var code = controlInfo.Code;
            var paramValue = controlInfo.Value;
            var factoryUnitValue = controlInfo.SelectedUnit;
            var factoryUnit = controlInfo.Unit;
            if(string.IsNullOrEmpty(code) || string.IsNullOrEmpty(paramValue))
            {
                return displayValue;
            }

            var valueAttribute = GetAttribute(controlInfo.ParameterFullPath, "Value");
            if (string.Equals(factoryUnit, factoryUnitValue,StringComparison.InvariantCulture) && valueAttribute != null)
            {
                displayValue = GetEditModeValue(valueAttribute);
            }            
            // Checked after the factory-unit case, so when both units are "%" a non-null service
            // result wins.
            if (string.Equals(factoryUnitValue, "%",StringComparison.InvariantCulture))
            {
                var result = Kernel.ServicesManager.ExecuteInternalService(ParametersManagerServices, PMServicesType.PMS_PERCENTAGE_VALUE_CALCULATION, valueAttribute);
                if (result != null && result.Length != 0 && result[0] != null)
                {
                    displayValue = result[0].ToString();
                } 
            }
            return displayValue;
        }

        /// <summary>
        /// Returns the existing entry for the parameter, or creates, stores and returns a new one;
        /// IsNewParameterAdded is set only on creation.
        /// </summary>
        protected override ParamControlInfo GetParameterControlInfo(IParameter parameterObj)
        {
            var paramControlInfoId = "Monitoring_" + parameterObj.Id;
            if (DictParameterControlInfo.ContainsKey(paramControlInfoId))
            {
                DictParameterControlInfo.TryGetValue(paramControlInfoId, out var paramControlInfo);
                return paramControlInfo;
            }
            var monitoringParamControlInfo = new MonitoringParamControlInfo
            {
                Id = paramControlInfoId
            };
            DictParameterControlInfo.Add(paramControlInfoId, monitoringParamControlInfo);
            IsNewParameterAdded = true;
            return monitoringParamControlInfo;
        }

        /// <summary>
        /// After the base fills the common fields, the display-mode value decides the unit. If
        /// display and edit values are equal there is no unit to switch, so unit change is turned
        /// off. Otherwise a display value such as "12.5 mA" splits into ["12.5", "mA"]; because
        /// "12.5" parses as a decimal, Value becomes "12.5" and both Unit and SelectedUnit become
        /// "mA". A null display value falls back to the edit value.
        /// </summary>
        protected override void SetControlInfoValue(ParamControlInfo controlInfoObj, IParameter parameterObj)
        {
            base.SetControlInfoValue(controlInfoObj, parameterObj); //Fill by default valued the basic attributes from controlinfo            
            var monitorControlInfoObj = controlInfoObj as MonitoringParamControlInfo;
            if (monitorControlInfoObj != null)
            {
                var valueAttribute = GetAttribute(parameterObj.Path, "Value");
                if (valueAttribute != null)
                {
                    monitorControlInfoObj.UnitChangeSupported = IsUnitChangeSupported(valueAttribute);
                }
                var displayValue = GetDisplayModeValue(valueAttribute);
                var editValue = GetEditModeValue(valueAttribute);
                if (displayValue != null)
                {
                    //Update the Magnitude value
                    monitorControlInfoObj.Value = displayValue;
                    if (string.Equals(editValue, displayValue))
                    {
                        monitorControlInfoObj.UnitChangeSupported = false;
                    }
                    else
                    {
                        var displayValues = displayValue.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                        // A first token that does not parse as a decimal keeps the full display
                        // string as Value and leaves the units untouched.
                        if (displayValues.Length > 1 && CheckIfUnitIsApplicableForTheValue(displayValues[0]))
                        {
                            monitorControlInfoObj.Value = displayValues[0];
                            monitorControlInfoObj.Unit = displayValues[1];
                            monitorControlInfoObj.SelectedUnit = displayValues[1];
                        }
                        // Membership in the percentage group overrides the unit just parsed:
                        // SelectedUnit becomes "%" and the value is recalculated, which relies on
                        // this entry already being stored in DictParameterControlInfo and on Value
                        // being non-empty.
                        var percentagegroup = DevicePmInstance.GetElement(monitoringPercentageModeParameters) as IGroup;
                        var paramExistingIndex = percentagegroup?.GetParameter(monitorControlInfoObj.Code);
                        if (paramExistingIndex != null)
                        {
                            monitorControlInfoObj.SelectedUnit = "%";
                            monitorControlInfoObj.Value = GetFormattedDisplayValueOnUnitChanged(monitorControlInfoObj);
                        }

                    }
                }
                else
                {
                    monitorControlInfoObj.Value = editValue;
                }

            }
        }

        /// <summary>
        /// Handlers are attached only when the parameter was newly added, so refreshing an existing
        /// entry does not subscribe the same handler twice. Each subscription here has a matching
        /// removal in UnRegisterAttributesForNotification.
        /// </summary>
        protected override void RegisterAttributesForNotification(ParamControlInfo controlInfo, IParameter parameterObj, bool isParameterAdded)
        {
            base.RegisterAttributesForNotification(controlInfo, parameterObj, isParameterAdded);
            if (isParameterAdded)
            {
                if (parameterObj is ICustomParameter customParameter)
                {
                    customParameter.AttributeChanged += CustomParameterAttributeChanged;
                }
                if (parameterObj.GetAttribute("DisplayedFactoryValue") is IExtendedAttribute factoryAttributeValue)
                {
                    factoryAttributeValue.ValueChanged += DisplayFactoryValueChanged;
                }
                if (parameterObj.GetAttribute("DisplayedMinValue") is IExtendedAttribute minAttributeValue)
                {
                    minAttributeValue.ValueChanged += DisplayMinValueChanged;
                }
                if (parameterObj.GetAttribute("DisplayedMaxValue") is IExtendedAttribute maxAttributeValue)
                {
                    maxAttributeValue.ValueChanged += DisplayMaxValueChanged;
                }
                if (parameterObj.GetAttribute("DisplayedValue") is IExtendedAttribute displayAttributevalue)
                {
                    displayAttributevalue.ValueChanged += DisplayValueChanged;
                }
                if (parameterObj.GetAttribute("Value") is IExtendedAttribute valueAttribute)
                {
                    valueAttribute.ValueChanged += ValueAttributeChanged;
                }
            }
        }
        /// <summary>
        /// Does nothing when there is no entry for the id or when the stored path no longer
        /// resolves to a parameter; in that case the handlers stay attached.
        /// </summary>
        private void UnRegisterAttributesForNotification(string controlInfoId)
        {
            DictParameterControlInfo.TryGetValue(controlInfoId, out var paramControlInfo);
            if (paramControlInfo != null)
            {
                if (DevicePmInstance.GetElement(paramControlInfo.ParameterFullPath) is IParameter parameterObj)
                {
                    if (parameterObj is ICustomParameter customParameter)
                    {
                        customParameter.AttributeChanged -= CustomParameterAttributeChanged;
                    }
                    if (parameterObj.GetAttribute("DisplayedFactoryValue") is IExtendedAttribute factoryAttributeValue)
                    {
                        factoryAttributeValue.ValueChanged -= DisplayFactoryValueChanged;
                    }
                    if (parameterObj.GetAttribute("DisplayedMinValue") is IExtendedAttribute minAttributeValue)
                    {
                        minAttributeValue.ValueChanged -= DisplayMinValueChanged;
                    }
                    if (parameterObj.GetAttribute("DisplayedMaxValue") is IExtendedAttribute maxAttributeValue)
                    {
                        maxAttributeValue.ValueChanged -= DisplayMaxValueChanged;
                    }
                    if (parameterObj.GetAttribute("DisplayedValue") is IExtendedAttribute displayAttributevalue)
                    {
                        displayAttributevalue.ValueChanged -= DisplayValueChanged;
                    }
                    if (parameterObj.GetAttribute("Value") is IExtendedAttribute valueAttribute)
                    {
                        valueAttribute.ValueChanged -= ValueAttributeChanged;
                    }
                }
            }
        }
        /// <summary>
        /// A change to "Value" rebuilds the whole entry for the owning parameter and pushes it to
        /// the HMI as "SetControlValue"; attributes with no resolvable parameter are ignored.
        /// </summary>
        private void ValueAttributeChanged(object sender, IAttribute attribute)
        {
            var parentIParameter = GetParentParameter(attribute);
            if (parentIParameter == null) return;
            var controlInfo = CreateOrUpdateParameterControlInfo(parentIParameter);           
            SendInfoToHmi("SetControlValue", controlInfo);
        }

        /// <summary>
        /// Uses the attribute's parent when it is a parameter; otherwise a BooleanAttribute is
        /// resolved through its linked parameter path. Any other case returns null.
        /// </summary>
        private IParameter GetParentParameter(IAttribute attribute)
        {
            IParameter parentIParameter = null;
            if (attribute.Parent is IParameter parentInstanceAsParameter)
            {
                parentIParameter = parentInstanceAsParameter;
            }
            else if (attribute is BooleanAttribute booleanAttributeInstance)
            {
                var linkedParameterPath = booleanAttributeInstance.LinkedParameterPath;
                if (!string.IsNullOrEmpty(linkedParameterPath))
                {
                    parentIParameter = DevicePmInstance.GetElement(linkedParameterPath) as IParameter; 
                }
            }
            return parentIParameter;
        }

        /// <summary>
        /// Only the concrete CustomParameter type is handled; the event's attribute name selects
        /// which field of the entry is refreshed.
        /// </summary>
        private void CustomParameterAttributeChanged(object sender, AttributeChangedEventArgs e)
        {
            if (!(sender is CustomParameter customParameter))
            {
                return;
            }
            OnCustomAttributeChanged(customParameter, e.AttributeName);
        }

        /// <summary>
        /// Asks the parameters service for the formatted attribute value and returns its first
        /// result as text, or empty when the service returns nothing usable.
        /// </summary>
        private string GetCustomParameterAttributeValue(ICustomParameter customParameter, string attributeName)
        {
            var result = Kernel.ServicesManager.ExecuteInternalService(ParametersManagerServices, PMServicesType.PMSCUSTOM_GET_FORMATTEDVALUE, customParameter, attributeName);
            if (result != null && result.Length != 0 && result[0] != null)
            {
                return result[0].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// This handler and the three below are identical apart from the attribute name they
        /// report; each ignores attributes whose parent is not a custom parameter.
        /// </summary>
        private void DisplayValueChanged(object sender, IAttribute attribute)
        {
            if (!(attribute.Parent is ICustomParameter customParameter))
            {
                return;
            }
            OnCustomAttributeChanged(customParameter, "DisplayedValue");
        }
        private void DisplayMaxValueChanged(object sender, IAttribute attribute)
        {
            if (!(attribute.Parent is ICustomParameter customParameter))
            {
                return;
            }
            OnCustomAttributeChanged(customParameter, "DisplayedMaxValue");

        }

        private void DisplayMinValueChanged(object sender, IAttribute attribute)
        {
            if (!(attribute.Parent is ICustomParameter customParameter))
            {
                return;
            }
            OnCustomAttributeChanged(customParameter, "DisplayedMinValue");

        }

        private void DisplayFactoryValueChanged(object sender, IAttribute attribute)
        {
            if (!(attribute.Parent is ICustomParameter customParameter))
            {
                return;
            }
            OnCustomAttributeChanged(customParameter, "DisplayedFactoryValue");
        }
        /// <summary>
        /// Updates only the stored entry and sends nothing to the HMI. Parameters without an entry
        /// and attribute names other than the four listed are ignored.
        /// </summary>
        private void OnCustomAttributeChanged(ICustomParameter parameter, string attributeName)
        {
            var paramControlInfoId = "Monitoring_" + parameter.Id;
            if (DictParameterControlInfo.ContainsKey(paramControlInfoId))
            {
                DictParameterControlInfo.TryGetValue(paramControlInfoId, out var paramControlInfo);
                switch (attributeName)
                {
                    case "DisplayedFactoryValue":
                        {
                            paramControlInfo.FactoryValue = GetCustomParameterAttributeValue(parameter, attributeName);
                        }
                        break;
                    case "DisplayedMinValue":
                        {
                            paramControlInfo.MinValue = GetCustomParameterAttributeValue(parameter, attributeName);
                        }
                        break;
                    case "DisplayedMaxValue":
                        {
                            paramControlInfo.MaxValue = GetCustomParameterAttributeValue(parameter, attributeName);
                        }
                        break;
                    case "DisplayedValue":
                        {
                            paramControlInfo.Value = GetCustomParameterAttributeValue(parameter, attributeName);
                        }
                        break;
                }
            }
        }
        // check if unit change is to be enabled depending on the value type of the valueAttribute.
        private bool IsUnitChangeSupported(IAttribute valueAttribute)
        {
            // Only these four exact type ids return true; any other data type, including
            // floating-point ones, disables unit change.
            return valueAttribute.DataType.Id.Equals("Int16") ||
                   valueAttribute.DataType.Id.Equals("Int32") ||
                   valueAttribute.DataType.Id.Equals("UInt16") ||
                   valueAttribute.DataType.Id.Equals("UInt32");

        }
        private  bool CheckIfUnitIsApplicableForTheValue(string displayedValue)
        {
            // Uses the current culture, so "12,5" passes only where the comma is the decimal
            // separator.
            return decimal.TryParse(displayedValue, out _);
        }

        /// <summary>
        /// Nothing happens when the percentage group path does not resolve to a group. Selecting
        /// "%" adds the parameter from the selected group under its own id; any other unit removes
        /// it if present. SetControlInfoValue reads this membership later to preselect "%".
        /// </summary>
        private void PersistParameterForPercentageUnit(MonitoringParamControlInfo controlInfo)
        {
            if (DevicePmInstance.GetElement(monitoringPercentageModeParameters) is IGroup percentagegroup)
            {
                if ("%".Equals(controlInfo.SelectedUnit))
                {
                    var paremeterObj = SelectedParameterGroup.GetParameter(controlInfo.Code);
                    if (paremeterObj != null)
                    {
                        percentagegroup.AddParameter(paremeterObj, paremeterObj.Id);
                    }
                }
                else
                {
                    var paramExistingIndex = percentagegroup.GetParameter(controlInfo.Code);
                    if (paramExistingIndex != null)
                    {
                        percentagegroup.RemoveParameter(paramExistingIndex.Id);
                    }
                }
            }
        }
    }
}
