/*
 * Builds HMI control descriptions for input/output terminal parameters and keeps them current as
 * the underlying attributes change. Configuration can name an analog parameter group; after base
 * initialization, that group is walked recursively into a lookup by parameter Id. Each terminal
 * then gets an analog or bit control info, cached by control id. For a newly added parameter, its
 * AnalogValue, AssignedValues, Activated and Value attributes are subscribed; any change rebuilds
 * the control's displayed value and sends it to the HMI. Release unsubscribes by walking the same
 * cache, so the cache must stay populated until then.
 */
using Operate.Common;
using ParametersManager.Services;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace OperateV2.Model
{
    public class IoPanelBusinessPresenter :
        BaseOperateBusinessPresenter
    {
        #region members

        /// <summary>
        /// Set only by GetAdditionalParameterGroup from the dataSource attribute; stays null when
        /// the configuration has no single AnalogParameters element.
        /// </summary>
        private string _analogParamGrpName;
        /// <summary>
        /// Analog parameters keyed by Id, filled from the configured group and its subgroups; null
        /// when no group was resolved.
        /// </summary>
        private Dictionary<string, ParametersManager.Valorizations.Parameters.IParameter> _analogParameters;
        #endregion

        /// <summary>
        /// Returns true whatever the base call returned.
        /// </summary>
        public override bool InitializePresenter(string id)
        {
            base.InitializePresenter(id);

            // Reads _analogParamGrpName, so it must run after base initialization rather than
            // before it.
            PopulateAnalogParameters();

            return true;
        }

        #region BaseOperateBusinessPresenter

        public override bool ReleasePresenter()
        {
            UnRegisterEvents();
            // Unsubscribing must happen before the dictionary is cleared, but it does not depend
            // on _analogParameters; clearing is skipped when PopulateAnalogParameters did not
            // find the group.
            this._analogParameters?.Clear();
            this._analogParameters = null;
            return base.ReleasePresenter();
        }

        protected override void GetAdditionalParameterGroup(XmlDocument xmlConfigurationDoc)
        {
            base.GetAdditionalParameterGroup(xmlConfigurationDoc);

            const string analogParamTag = "AnalogParameters";
            // The tag is honoured only when exactly one element matches; zero or several leave the
            // group name unset.
            if (xmlConfigurationDoc.GetElementsByTagName(analogParamTag).Count == 1)
            {
                var analogParameterXmlElement = xmlConfigurationDoc.GetElementsByTagName(analogParamTag)[0];

                var analogParameterTagAttributes = analogParameterXmlElement?.Attributes;
                const string dataSourceTag = "dataSource";
                if (analogParameterTagAttributes != null)
                {
                    // A missing dataSource attribute gives null here, which later resolves to no
                    // analog group.
                    _analogParamGrpName = analogParameterTagAttributes[dataSourceTag]?.Value;
                }
            }
        }

        protected override UiResponseMessage GetInfoIdValue(string infoId)
        {
            // Only "GetSelectedParametersControlInfo" is answered here; every other id is
            // delegated to the base presenter.
            var response = new GetInfoRsp(panelId) { InfoId = infoId };

            if (infoId == "GetSelectedParametersControlInfo")
            {
                // A fresh list is passed in each time, and the recursive walk appends every IO
                // control of the selected group and its subgroups to it.
                var listParamInfo = new List<IOParamControlInfo>();
                response.Value =
                    GetIoParametersControlInfo(
                        SelectedParameterGroup,
                        listParamInfo);
            }
            else
            {
                return base.GetInfoIdValue(infoId);
            }

            return response;
        }

        protected override void OnSynchronizeAttributeChanged(
            object sender,
            IAttribute attribute)
        {
            if (SelectedParameterGroup != null)
            {
                // Only the parameters returned for the group itself are refreshed here; subgroups
                // are not walked, unlike GetIoParametersControlInfo.
                var iosParameters = SelectedParameterGroup.GetParameters();

                foreach (var parameterObj in iosParameters)
                {
                    // Ids with no cached control info are ignored by
                    // UpdateOnIOParameterValueChange, so this does not create controls.
                    UpdateOnIOParameterValueChange(
                        $"InputOutputTerminal_{parameterObj.Id}");
                }
            }

            base.OnSynchronizeAttributeChanged(sender, attribute);
        }

        protected override ParamControlInfo GetParameterControlInfo(
            ParametersManager.Valorizations.Parameters.IParameter parameterObj)
        {
            // A parameter with Id "X12" maps to control id "InputOutputTerminal_X12"; the same
            // format is rebuilt in OnAttributeValueChanged and OnSynchronizeAttributeChanged, so
            // the three must stay in step.
            var controlId = $"InputOutputTerminal_{parameterObj.Id}";
            ParamControlInfo controlInfo = null;
            if (!DictParameterControlInfo.ContainsKey(controlId))
            {
                // A parameter counts as analog only if its Id was collected from the analog group;
                // with no group loaded, every terminal becomes a bit control.
                if (_analogParameters != null && _analogParameters.ContainsKey(parameterObj.Id))
                {
                    controlInfo = new IOAnalogParamControlInfo()
                    {
                        Id = controlId,
                        Code = parameterObj.Id
                    };
                }
                else
                {
                    controlInfo = new IOBitParamControlInfo()
                    {
                        Id = controlId,
                        Code = parameterObj.Id,
                        ParameterFullPath = parameterObj.Path
                    };
                }

                // Set only when a new control info is created; a cached control is returned
                // unchanged.
                IsNewParameterAdded = true;
                DictParameterControlInfo.Add(controlId, controlInfo);
            }
            else
            {
                DictParameterControlInfo.TryGetValue(controlId, out controlInfo);
            }

            return controlInfo;
        }

        protected override void RegisterAttributesForNotification(ParamControlInfo controlInfo,
            ParametersManager.Valorizations.Parameters.IParameter parameterObj, bool isParameterAdded)
        {
            base.RegisterAttributesForNotification(controlInfo, parameterObj, isParameterAdded);

            // Subscribing only for newly added parameters stops the handler from being attached
            // again each time an existing control is refreshed.
            if (isParameterAdded)
            {
                // Each of the four attributes is subscribed only if it exists on the parameter, so
                // a terminal lacking one simply gets no notification for it.
                var analogValueAttribute =
                    GetAttribute(controlInfo.ParameterFullPath,
                        "AnalogValue");

                if (analogValueAttribute != null)
                {
                    analogValueAttribute.ValueChanged += OnAttributeValueChanged;
                }

                var assignedIosAttribute =
                GetAttribute(
                    controlInfo.ParameterFullPath,
                    "AssignedValues");

                if (assignedIosAttribute != null)
                {
                    assignedIosAttribute.ValueChanged += OnAttributeValueChanged;
                }

                var enableAttribute = GetAttribute(controlInfo.ParameterFullPath,
                    "Activated");
                if (enableAttribute != null)
                {
                    enableAttribute.ValueChanged += OnAttributeValueChanged;
                }

                var valueAttribute =
                    GetAttribute(controlInfo.ParameterFullPath, "Value");

                if (valueAttribute != null)
                {
                    valueAttribute.ValueChanged += OnAttributeValueChanged;
                }
            }
        }

        /// <summary>
        /// Hook for derived presenters: returning true blanks the displayed Value in
        /// SetControlInfoValue. The default never does.
        /// </summary>
        protected virtual bool CheckSafetyIosValue(string assignedParameterValues, string displayLabel, string code)
        {
            return false;
        }

        #endregion

        private void PopulateAnalogParameters()
        {
            // If the group name is null or does not resolve to a group, _analogParameters stays
            // null, and later lookups treat every terminal as bit.
            if (DevicePmInstance.GetElement(_analogParamGrpName) is IGroup analogParamGrp)
            {
                _analogParameters = new Dictionary<string, ParametersManager.Valorizations.Parameters.IParameter>();
                PopulateAnalogParameters(analogParamGrp);
            }
        }

        private void PopulateAnalogParameters(IGroup group)
        {
            foreach (var analogParameter in group.GetParameters())
            {
                // When the same Id appears in several groups, the first one met wins: a group's
                // own parameters are read before its subgroups, depth first.
                if (!_analogParameters.ContainsKey(analogParameter.Id))
                {
                    _analogParameters.Add(analogParameter.Id, analogParameter);
                }
            }

            foreach (var subGrp in group.GetSubgroups())
            {
                PopulateAnalogParameters(subGrp);
            }
        }

        private List<IOParamControlInfo> GetIoParametersControlInfo(
            IGroup ioParameterGroup, List<IOParamControlInfo> listOfIoParameterControlInfo)
        {
            // Creates or reuses a control info for every parameter; results that are not
            // IOParamControlInfo are dropped from the list.
            listOfIoParameterControlInfo.AddRange(
                from ParametersManager.Valorizations.Parameters.IParameter parameterObj in (ioParameterGroup).GetParameters() let paramInfo = CreateOrUpdateParameterControlInfo(parameterObj) as IOParamControlInfo where paramInfo != null select paramInfo);
            // Subgroups are appended after their parent's parameters, so the list order is depth
            // first.
            foreach (var subGroup in (ioParameterGroup).GetSubgroups())
            {
                GetIoParametersControlInfo(subGroup, listOfIoParameterControlInfo);
            }

            // Returns the same list instance that was passed in.
            return listOfIoParameterControlInfo;
        }

        #region GUI related

        private void OnAttributeValueChanged(object sender, IAttribute attribute)
        {
            // The changed attribute's parent parameter identifies the terminal control to refresh.
            var id = $"InputOutputTerminal_{attribute.Parent.Id}";
            UpdateOnIOParameterValueChange(id);
        }

        private void UpdateOnIOParameterValueChange(string controlId)
        {
            if (!string.IsNullOrEmpty(controlId) &&  DictParameterControlInfo.TryGetValue(controlId, out var controlInfo))
            {
                // Passing a null parameter makes the refresh read everything from the attributes
                // located by ParameterFullPath.
                SetControlInfoValue(controlInfo, null);
                // Sent only for controls already in the cache.
                SendInfoToHmi("SetControlValue", controlInfo);
            }
        }

        protected override void SetControlInfoValue(ParamControlInfo paramControlInfo,
            ParametersManager.Valorizations.Parameters.IParameter parameter)
        {
            base.SetControlInfoValue(paramControlInfo, parameter);

            // Beyond the base handling, IO controls are rebuilt only when the AssignedValues,
            // Activated and Value attributes all exist; otherwise the IO fields are left as they
            // were.
            if (paramControlInfo is IOParamControlInfo ioParamControlInfo)
            {
                var assignedIosAttribute =
                    GetAttribute(ioParamControlInfo.ParameterFullPath,
                        "AssignedValues");
                if (assignedIosAttribute != null)
                {
                    var enableAttribute = GetAttribute(ioParamControlInfo.ParameterFullPath,
                        "Activated");

                    if (enableAttribute != null)
                    {
                        var valueAttribute =
                            GetAttribute(ioParamControlInfo.ParameterFullPath,
                                "Value");
                        if (valueAttribute != null)
                        {
                            var assignedParameterValues = assignedIosAttribute.AsString();
                            var paramEnable = enableAttribute.AsBoolean();
                            var paramValue = valueAttribute.AsString();
                            var displayLabel = GetDisplayModeValueOfAttribute(valueAttribute);
                            // Reset first so each refresh starts unassigned, with no value, and
                            // only the branches below can assign it.
                            ioParamControlInfo.Assigned = false;
                            ioParamControlInfo.Value = null;

                            // With label "Motor", value "B2" and assigned "A1", the assigned text
                            // becomes "Motor(B2)" because it does not mention "B2"; an empty label
                            // leaves the assigned text as read.
                            if (!string.IsNullOrEmpty(displayLabel) &&
                                !assignedParameterValues.Contains(paramValue))
                            {
                                assignedParameterValues = displayLabel + "(" + paramValue + ")";
                            }

                            // Online, the control shows the assigned text as long as there is some
                            // and the terminal value is not "NO" in any letter case.
                            if (IsOnline && !string.IsNullOrEmpty(assignedParameterValues) && !string.Equals(paramValue, "NO", StringComparison.OrdinalIgnoreCase))
                            {
                                ioParamControlInfo.Assigned = true;
                                ioParamControlInfo.Value = assignedParameterValues;
                                ioParamControlInfo.AssignedParamCode = "";
                                ioParamControlInfo.Activated = paramEnable;

                                if (CheckSafetyIosValue(assignedParameterValues, displayLabel, paramControlInfo.Code))
                                {
                                    ioParamControlInfo.Value = string.Empty;
                                }
                            }
                            else if (!IsOnline && !string.IsNullOrEmpty(paramValue) && !string.IsNullOrEmpty(displayLabel) && !string.Equals(paramValue, "NO", StringComparison.OrdinalIgnoreCase))
                            {
                                ioParamControlInfo.Assigned = true;

                                // Empty assigned text, or text holding "(NO)", is replaced by just
                                // the label and value, e.g. "Motor(B2)".
                                if (string.IsNullOrEmpty(assignedParameterValues) ||
                                    assignedParameterValues.Contains("(NO)"))
                                {
                                    ioParamControlInfo.Value = displayLabel + "(" + paramValue + ")";
                                }
                                else if (!assignedParameterValues.Contains(displayLabel))
                                {
                                    ioParamControlInfo.Value = displayLabel +
                                                               "(" + paramValue +
                                                               ") | " + assignedParameterValues;
                                }
                                else if (CheckSafetyIosValue(assignedParameterValues, displayLabel, paramControlInfo.Code))
                                {
                                    ioParamControlInfo.Value = string.Empty;
                                }
                                else if (!string.IsNullOrEmpty(assignedParameterValues) && ioParamControlInfo.Value is null)
                                {
                                    ioParamControlInfo.Value = assignedParameterValues;
                                }

                                ioParamControlInfo.AssignedParamCode = "";
                            }

                            // Bit controls take Activated from the attribute unless the value is
                            // "NO"; analog controls instead get their AnalogValue text, whatever
                            // the value.
                            if (ioParamControlInfo is IOBitParamControlInfo ioBitParamControlInfo && !string.Equals(paramValue, "NO", StringComparison.OrdinalIgnoreCase))
                            {
                                ioBitParamControlInfo.Activated = enableAttribute.AsBoolean();
                            }
                            else if (ioParamControlInfo is IOAnalogParamControlInfo ioAnalogParamControlInfo)
                            {
                                var analogValueAttribute =
                                    GetAttribute(
                                        ioParamControlInfo.ParameterFullPath,
                                        "AnalogValue");

                                if (analogValueAttribute != null)
                                {
                                    ioAnalogParamControlInfo.AnalogValue =
                                    analogValueAttribute.AsString();
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        private void UnRegisterEvents()
        {
            // Walks every cached control info, so the cache must still be populated when this
            // runs.
            foreach (var controlInfoVar in DictParameterControlInfo.Values)
            {
                var assignedIosAttribute =
                    GetAttribute(controlInfoVar.ParameterFullPath,
                      "AssignedValues");
                
                var enableAttribute =
                    GetAttribute(controlInfoVar.ParameterFullPath,
                        "Activated");
               
                var valueAttribute =
                    GetAttribute(controlInfoVar.ParameterFullPath,
                        "Value");

                if (enableAttribute != null)
                {
                    enableAttribute.ValueChanged -= OnAttributeValueChanged;
                }

                if (valueAttribute != null)
                {
                    valueAttribute.ValueChanged -= OnAttributeValueChanged;
                }

                if (assignedIosAttribute != null)
                {
                    assignedIosAttribute.ValueChanged -= OnAttributeValueChanged;
                }

                // The AnalogValue handler is removed only for analog control infos.
                if (controlInfoVar is IOAnalogParamControlInfo)
                {
                    var analogValueAttribute =
                        GetAttribute(
                            controlInfoVar.ParameterFullPath,
                                "AnalogValue");

                    if (analogValueAttribute != null)
                    {
                        analogValueAttribute.ValueChanged -= OnAttributeValueChanged;
                    }
                }
            }
        }

        private string GetDisplayModeValueOfAttribute(
            ParametersManager.Valorizations.Attributes.IAttribute valueAttribute)
        {
            try
            {
                // A missing kernel or services manager gives null results and so an empty label.
                var results = Kernel?.ServicesManager?.ExecuteInternalService(
                    ParametersManagerServices,
                    PMServicesType.GetEnumDisplayStringForTerminalValue,
                    valueAttribute);
                if (results != null && results.Length > 0)
                {
                    // A first result that is not a string gives null, not an empty string.
                    return results[0] as string;
                }
            }
            catch (Exception)
            {
            }

            return string.Empty;
        }
    }
}
