/*
 * Business presenter for the Ethernet QoS panel, backed by the "QOS" configuration of the device
 * parameter model. A "GetQOSInfo" GetInfo request makes GetQOSInfo read each QoS parameter into a
 * QOSInfoObject. The same reads subscribe to changes of each parameter's value attribute and of
 * its ModifiedFS property. SetInfo requests write displayed strings back through
 * UpdateEnumParamValues and UpdateEnumeratorParamValueToModel. When the model changes,
 * EnumValueChanged and NumericValueChanged refresh ModifiedFS and push an HMI event carrying
 * _controls, and ModifiedOnValueChanged pushes a "ModifiedFSValueChange" event. _isDirectMode
 * selects both the ChangeFrom overload and where the modified flag is read from.
 */
using GUIDeviceLibrary.SketchView;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using System.Collections.Generic;
using UIMessagesLibrary.UISpecificMessages;
using FortisSketchViewCommon.QOSInfo;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes.Enum;
using CommonDtmShared.Ethernet;
using System.Linq;

namespace FortisSketchViewBusiness.ParameterList
{
    /// <summary>
    /// Represents Business presenter for EthernetQos module
    /// </summary>
    public class EthernetQosBusinessPresenter : SketchViewBaseBusinessPresenter
    {
        #region Fields

        /// <summary>
        /// Device module Element Id.
        /// </summary>
        private const string DeviceModuleElementId = "#DEV#Drive#DeviceModule.CD.ParameterModel";

        /// <summary>
        /// Environment module Element Id.
        /// </summary>
        private const string EnvironmentModuleElementId = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

        /// <summary>
        /// System module Element Id.
        /// </summary>
        private const string SystemModuleElementId = "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel";

        /// <summary>
        /// Constant for value attribute
        /// </summary>
        private const string ValueAttribute = "Value";

        /// <summary>
        /// Constant for device parameter model
        /// </summary>
        private const string DeviceParametersModel = "DeviceParameters";

        /// <summary>
        /// Synchronized parameter path
        /// </summary>
        private const string SynchronizedPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";

        /// <summary>
        /// Maps an enum parameter id to its latest displayed value. EnumValueChanged fills it, and
        /// the whole dictionary is sent with every value-change HMI event.
        /// </summary>
        private readonly Dictionary<string, object> _controls = new Dictionary<string, object>();

        /// <summary>
        /// Qos configuration
        /// </summary>
        protected IConfiguration QosConfiguration;

        /// <summary>
        /// For Direct mode value - true else false
        /// </summary>
        private bool _isDirectMode;

        /// <summary>
        /// Device parameter manager that supplies the "DeviceParameters" model; LoadConfiguration
        /// returns false while it is null.
        /// </summary>
        private ParametersManagerBrick _devicePm;

        /// <summary>
        /// Synchronized attribute
        /// </summary>
        private IAttribute _synchronizedAttribute;

        private IAttribute _optionBoard1NameAttr;

        private IAttribute _optionBoard2NameAttr;

        /// <summary>
        /// value attribute
        /// </summary>
        private IAttribute _valueAttrib;

        /// <summary>
        /// modified fs attribute
        /// </summary>
        private IAttribute _modifiedFsAttrib;

        /// <summary>
        /// Constant for modified fs attribute
        /// </summary>
        private const string ModifiedFsAttr = "ModifiedFS";

        /// <summary>
        /// Constant for enum value
        /// </summary>
        private const string SynchronizedAttributeEnumYes = "YES";

        #endregion Fields

        #region Public Methods

        /// <summary>
        /// Loads the configuration.
        /// </summary>
        /// <returns>
        /// true: if able to load configuration
        /// false: if not able to load configuration
        /// </returns>
        private bool LoadConfiguration()
        {
            if (this._devicePm != null)
            {
                // When the model has no "QOS" configuration, QosConfiguration becomes null and
                // replaces any earlier value.
                this.QosConfiguration = this._devicePm.GetModel(DeviceParametersModel).GetConfiguration("QOS");
                if (this.QosConfiguration != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets info id value.
        /// </summary>
        /// <param name="infoId">The information identifier.</param>
        /// <returns>UiResponse instance</returns>
        protected override UiResponseMessage GetInfoIdValue(string infoId)
        {
            // A null or empty id gives a null response. Any other id gets a response whose Value
            // is filled only for "GetQOSInfo".
            if (string.IsNullOrEmpty(infoId))
            {
                return null;
            }
            GetInfoRsp getInfo = new GetInfoRsp(panelId)
            {
                InfoId = infoId,
            };
            if (infoId == "GetQOSInfo")
            {
                getInfo.Value = this.GetQOSInfo();
            }
            return getInfo;
        }

        /// <summary>
        /// Treats the current request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>UiResponseMessage.</returns>
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            UiResponseMessage UiResponse = null;
            if (request != null)
            {
                if (request is GetInfoRqst getInfoRqst)
                {
                    // "IsPS3FDT" goes to the base implementation and every other non-null id goes
                    // to this class's override. A null InfoId, or a request that is neither
                    // GetInfo nor SetInfo, returns null.
                    if (getInfoRqst.InfoId != null && getInfoRqst.InfoId != "IsPS3FDT")
                    {
                        UiResponse = this.GetInfoIdValue(getInfoRqst.InfoId);
                    }
                    else if (getInfoRqst.InfoId != null && getInfoRqst.InfoId == "IsPS3FDT")
                    {
                        UiResponse = base.GetInfoIdValue(getInfoRqst.InfoId);
                    }
                }
                else if (request is SetInfoRqst setInfoRqst)
                {
                    UiResponse = GetSetInfoIdValue(setInfoRqst);
                }
            }
            return UiResponse;
        }

        /// <summary>
        /// Update enumerator parameter to model's parameter
        /// </summary>
        /// <param name="enumerableParameterId">Parameter identifier</param>
        /// <param name="paramValueToUpdate">Parameter value</param>
        protected bool UpdateEnumeratorParamValueToModel(string enumerableParameterId, string paramValueToUpdate)
        {
            // Returns false when the configuration, the parameter or its value attribute is
            // missing. Otherwise it returns what the attribute's change call reports.
            bool ret = false;
            if (this.QosConfiguration != null)
            {
                IParameter oParameter = this.QosConfiguration.GetParameter(enumerableParameterId);
                if (oParameter != null)
                {
                    // Enumerable attributes are set from a displayed string. Any other attribute
                    // is set from the raw string through ChangeFrom. In direct mode both calls
                    // pass an extra false argument.
                    if (oParameter.GetAttribute(ValueAttribute) is IEnumerableAttribute)
                    {
                        if (_isDirectMode)
                        {
                            ret = oParameter.GetAttribute(ValueAttribute).ChangeFromDisplayedString(this, paramValueToUpdate, false);
                        }
                        else
                        {
                            ret = oParameter.GetAttribute(ValueAttribute).ChangeFromDisplayedString(this, paramValueToUpdate);
                        }
                    }
                    else
                    {
                        var attribute = oParameter.GetAttribute(ValueAttribute);
                        if (attribute != null)
                        {
                            if (_isDirectMode)
                            {
                                ret = attribute.ChangeFrom(this, paramValueToUpdate, false);
                            }
                            else
                            {
                                ret = attribute.ChangeFrom(this, paramValueToUpdate);
                            }
                        }
                    }
                }
            }
            return ret;
        }

        private bool UpdateEnumParamValues(object value, string parameterId)
        {
            // A non-string or empty value returns false without touching the model. All six
            // SetInfo ids go through here, including the numeric priorities.
            string paramValue = value as string;
            bool isValueChanged = false;
            if (!string.IsNullOrEmpty(paramValue))
            {
                isValueChanged = UpdateEnumeratorParamValueToModel(parameterId, paramValue);
            }

            return isValueChanged;
        }

        /// <summary>
        /// Gets info id value.
        /// </summary>
        /// <param name="setInfoRqst">The set info request.</param>
        /// <returns>UiResponse instance</returns>
        private UiResponseMessage GetSetInfoIdValue(SetInfoRqst setInfoRqst)
        {
            if (string.IsNullOrEmpty(setInfoRqst.InfoId))
            {
                return null;
            }

            SetInfoRsp setInfoRsp = new SetInfoRsp(panelId)
            {
                InfoId = setInfoRqst.InfoId,
            };

            // The InfoId is used directly as the parameter id. An unknown id still returns a
            // response, with Success left at its default.
            switch (setInfoRqst.InfoId)
            {
                case "EnableQOS":
                    setInfoRsp.Success = this.UpdateEnumParamValues(setInfoRqst.Value, "EnableQOS");
                    break;

                case "SchedulePriority":
                    setInfoRsp.Success = this.UpdateEnumParamValues(setInfoRqst.Value, "SchedulePriority");
                    break;

                case "UrgentPriority":
                    setInfoRsp.Success = this.UpdateEnumParamValues(setInfoRqst.Value, "UrgentPriority");
                    break;

                case "HighPriority":
                    setInfoRsp.Success = this.UpdateEnumParamValues(setInfoRqst.Value, "HighPriority");
                    break;
                case "LowPriority":
                    setInfoRsp.Success = this.UpdateEnumParamValues(setInfoRqst.Value, "LowPriority");
                    break;

                case "ExplicitMessage":
                    setInfoRsp.Success = this.UpdateEnumParamValues(setInfoRqst.Value, "ExplicitMessage");
                    break;
            }

            return setInfoRsp;
        }

        /// <summary>
        /// To update the directly modified event value to notification control
        /// </summary>
        /// <param name="sender">The Sender</param>
        /// <param name="attribute">The Attribute</param>
        private void EnumValueChanged(object sender, IAttribute attribute)
        {
            {
                // The event id is the changed attribute's own id, while the _controls key is the
                // id of its parent parameter.
                var parameterId = attribute.Id;
                var attributeDisplayedValue = attribute.AsDisplayedValue();

                switch (attribute.Parent.Id)
                {
                    case "EnableQOS":
                        this._controls["EnableQOS"] = attributeDisplayedValue;
                        break;
                    case "SchedulePriority":
                        this._controls["SchedulePriority"] = attributeDisplayedValue;
                        break;
                    case "UrgentPriority":
                        this._controls["UrgentPriority"] = attributeDisplayedValue;
                        break;
                    case "HighPriority":
                        this._controls["HighPriority"] = attributeDisplayedValue;
                        break;
                    case "LowPriority":
                        this._controls["LowPriority"] = attributeDisplayedValue;
                        break;
                    case "ExplicitMessage":
                        this._controls["ExplicitMessage"] = attributeDisplayedValue;
                        break;
                }

                // ModifiedFS is updated before the HMI event is sent, using the same displayed
                // value.
                this.UpdateParameterValueProperty(attribute.Parent as IParameter, attributeDisplayedValue);

                // The event carries every entry stored so far, not only the one that just changed.
                NotifyHMIEventOccured(new HMIEventMessage(panelId, parameterId, _controls));
            }
        }

        private ModifiedValueControlInfo GetModifiedEventNotificationInfo(string paramId, bool modifiedFsAttribValue)
        {
            ModifiedValueControlInfo modifiedValueControlInfo = new ModifiedValueControlInfo();

            // uiControl is set to the parameter id for the six known ids and stays unset for any
            // other id.
            switch (paramId)
            {
                case "EnableQOS":
                    modifiedValueControlInfo.uiControl = "EnableQOS";
                    break;
                case "SchedulePriority":
                    modifiedValueControlInfo.uiControl = "SchedulePriority";
                    break;
                case "UrgentPriority":
                    modifiedValueControlInfo.uiControl = "UrgentPriority";
                    break;
                case "HighPriority":
                    modifiedValueControlInfo.uiControl = "HighPriority";
                    break;
                case "LowPriority":
                    modifiedValueControlInfo.uiControl = "LowPriority";
                    break;
                case "ExplicitMessage":
                    modifiedValueControlInfo.uiControl = "ExplicitMessage";
                    break;
            }
            modifiedValueControlInfo.modifiedValue = modifiedFsAttribValue;
            modifiedValueControlInfo.isDirectMode = _isDirectMode;
            return modifiedValueControlInfo;
        }

        /// <summary>
        /// Refresh the ModifiedFS parameter property
        /// </summary>
        /// <param name="parameter">The Parameter to be refreshed</param>
        /// <param name="changedValue">The value to be updated</param>
        public void UpdateParameterValueProperty(IParameter parameter, string changedValue)
        {
            // Outside direct mode, ModifiedFS copies the value attribute's Modified flag. In
            // direct mode it records whether the new displayed value differs from the FactoryValue
            // attribute's displayed value. For example, factory "4" with changed value "5" gives
            // true, and changed value "4" gives false. Nothing is written when the parameter or
            // its ModifiedFS property is missing.
            IAttribute modifiedFsAttr = null;
            IExtendedAttribute valueAttribute = null;
            IAttribute factoryValueAttribute = null;
            bool isDiffFromFactoryValue = false;

            if (parameter != null)
            {
                valueAttribute = parameter.GetAttribute(ValueAttribute);

                if (valueAttribute != null)
                {
                    modifiedFsAttr = valueAttribute.GetProperty(ModifiedFsAttr);
                }
                factoryValueAttribute = parameter.GetAttribute("FactoryValue");
                // This code is used to track change in direct mode.

                if (factoryValueAttribute != null && _isDirectMode)
                {
                    // Without a FactoryValue attribute, direct mode writes false to ModifiedFS.
                    isDiffFromFactoryValue = IsDifferentFromFactoryValue(factoryValueAttribute, changedValue);
                }
            }

            if (modifiedFsAttr != null)
            {
                if (!_isDirectMode)
                {
                    modifiedFsAttr.ChangeFrom(this, valueAttribute.Modified);
                }
                else
                {
                    modifiedFsAttr.ChangeFrom(this, isDiffFromFactoryValue);
                }
            }
        }

        /// <summary>
        /// Check if attribute value is different from provided value
        /// </summary>
        /// <param name="attribute">The IAttribute value</param>
        /// <param name="value">The value to compare</param>
        /// <returns>true if difference exist else false</returns>
        private bool IsDifferentFromFactoryValue(IAttribute attribute, string value)
        {
            bool isDiffer = false;

            // An empty or null value counts as not different.
            if (attribute != null && !string.IsNullOrEmpty(value))
            {
                // Plain string inequality of the displayed forms, so "4" and "04" count as
                // different.
                isDiffer = attribute.AsDisplayedValue() != value;
            }
            return isDiffer;
        }

        /// <summary>
        /// To update the directly modified event value to notification control
        /// </summary>
        /// <param name="sender">The Sender</param>
        /// <param name="attribute">The Attribute</param>
        private void NumericValueChanged(object sender, IAttribute attribute)
        {
            {
                var parameterId = attribute.Id;
                // Unlike enum changes, numeric changes do not update _controls; the event carries
                // the dictionary as the enum handler last left it.
                var attributeDisplayedValue = attribute.AsDisplayedValue();

                this.UpdateParameterValueProperty(attribute.Parent as IParameter, attributeDisplayedValue);

                NotifyHMIEventOccured(new HMIEventMessage(panelId, parameterId, _controls));
            }
        }

        /// <summary>
        /// Get Numeric value
        /// </summary>
        /// <param name="parameterId">The Id of the control</param>
        /// <returns></returns>
        private QOSInfoObject GetNumericControlValueFromModel(string parameterId)
        {
            QOSInfoObject qosInfoObject = null;
            // QosConfiguration must be loaded before this point, because it is dereferenced
            // without a check.
            var itemParam = QosConfiguration.GetParameter(parameterId);

            if (itemParam != null)
            {
                // _valueAttrib and _modifiedFsAttrib are overwritten for each parameter read.
                // After GetQOSInfo they refer to the EnableQOS attributes, because the last entry
                // reads that parameter.
                _valueAttrib = itemParam.GetAttribute(ValueAttribute);

                if (_valueAttrib != null)
                {
                    // This subscription routes later changes of this parameter to
                    // NumericValueChanged.
                    _valueAttrib.ValueChanged += new IAttributeValueChangedHandler(this.NumericValueChanged);

                    string currentValue = _valueAttrib.AsDisplayedValue();

                    _modifiedFsAttrib = itemParam.GetAttribute(ValueAttribute).GetProperty(ModifiedFsAttr);
                    // Without a ModifiedFS property this returns null, so the UI gets a null Value
                    // for this control.
                    if (_modifiedFsAttrib != null)
                    {
                        _modifiedFsAttrib.ValueChanged += new IAttributeValueChangedHandler(this.ModifiedOnValueChanged);

                        bool modifiedvalue = false;
                        // Direct mode reports the stored ModifiedFS property; otherwise it reports
                        // the value attribute's own Modified flag.
                        if (_isDirectMode)
                        {
                            modifiedvalue = _modifiedFsAttrib.AsBoolean();
                        }
                        else
                        {
                            modifiedvalue = _valueAttrib.Modified;
                        }
                        qosInfoObject = new QOSInfoObject();
                        qosInfoObject.isDirectMode = this._isDirectMode;
                        qosInfoObject.modifiedValue = modifiedvalue;
                        qosInfoObject.currentValue = currentValue;
                    }
                }
            }
            return qosInfoObject;
        }
        private void ModifiedOnValueChanged(object sender, IAttribute attribute)
        {
            // ModifiedFS is a property of the value attribute, which belongs to the parameter, so
            // Parent.Parent gives the parameter id that names the UI control.
            var paramId = attribute.Parent.Parent.Id;
            var currentAttribute = attribute.Parent;
            var modifiedFsAttribValue = attribute.AsBoolean();
            ModifiedValueControlInfo modifiedValueControlInfo = this.GetModifiedEventNotificationInfo(paramId, modifiedFsAttribValue);

            NotifyHMIEventOccured(new HMIEventMessage(panelId, "ModifiedFSValueChange", modifiedValueControlInfo));
        }

        /// <summary>
        /// Get Enumum value
        /// </summary>
        /// <param name="parameterId">The Id of the control</param>
        /// <returns></returns>
        private QOSInfoObject GetControlValueFromModel(string parameterId)
        {
            QOSInfoObject qosInfoObject = null;
            // Returns null when the parameter is missing or its value attribute is not enumerable.
            var itemParam = QosConfiguration.GetParameter(parameterId);

            if (itemParam != null)
            {
                IEnumerableAttribute enumerableAttribute = itemParam.GetAttribute(ValueAttribute) as IEnumerableAttribute;
                _valueAttrib = enumerableAttribute as IAttribute;

                if (enumerableAttribute != null && _valueAttrib != null)
                {
                    _valueAttrib.ValueChanged += new IAttributeValueChangedHandler(this.EnumValueChanged);

                    // The "as" cast gives null when the possible values are not returned as a
                    // List<string>, and that null is passed on as uiValue.
                    List<string> possibleEnumList = enumerableAttribute.GetPossibleDisplayedValues() as List<string>;

                    string currentValue = _valueAttrib.AsDisplayedValue();

                    _modifiedFsAttrib = itemParam.GetAttribute(ValueAttribute).GetProperty(ModifiedFsAttr);
                    _modifiedFsAttrib.ValueChanged += new IAttributeValueChangedHandler(this.ModifiedOnValueChanged);
                    bool modifiedvalue = false;
                    if (_isDirectMode)
                    {
                        modifiedvalue = _modifiedFsAttrib.AsBoolean();
                    }
                    else
                    {
                        modifiedvalue = _valueAttrib.Modified;
                    }
                    qosInfoObject = new QOSInfoObject();
                    qosInfoObject.isDirectMode = this._isDirectMode;
                    qosInfoObject.modifiedValue = modifiedvalue;
                    qosInfoObject.uiControl = parameterId;
                    qosInfoObject.uiValue = possibleEnumList;
                    qosInfoObject.currentValue = currentValue;
                }
            }
            return qosInfoObject;
        }

        /// <summary>
        /// Get Info for Qos Id.
        /// </summary>
        /// <returns></returns>
        private List<GetInfoRsp> GetQOSInfo()
        {
            // Each entry's Value is built by reading the model and subscribing its handlers. Only
            // EnableQOS is read as an enum; the rest are read as numbers. The "EnableIEEE" entry
            // reads the EnableQOS parameter, so it carries the same data as the first entry.
            return new List<GetInfoRsp>
            {
                new GetInfoRsp(panelId)
                {
                    InfoId = "EnableQOS",
                    Value = GetControlValueFromModel("EnableQOS")
                },
                new GetInfoRsp(panelId)
                {
                    InfoId = "SchedulePriority",
                    Value = GetNumericControlValueFromModel("SchedulePriority")
                },
                new GetInfoRsp(panelId)
                {
                    InfoId = "UrgentPriority",
                    Value = GetNumericControlValueFromModel("UrgentPriority")
                },
                new GetInfoRsp(panelId)
                {
                    InfoId = "HighPriority",
                    Value = GetNumericControlValueFromModel("HighPriority")
                },
                new GetInfoRsp(panelId)
                {
                    InfoId = "LowPriority",
                    Value = GetNumericControlValueFromModel("LowPriority")
                },
                new GetInfoRsp(panelId)
                {
                    InfoId = "ExplicitMessage",
                    Value = GetNumericControlValueFromModel("ExplicitMessage")
                },
                new GetInfoRsp(panelId)
                {
                    InfoId =  "EnableIEEE",
                    Value = GetControlValueFromModel("EnableQOS")
                },
            };
        }

        #endregion Private Methods
    }
}
