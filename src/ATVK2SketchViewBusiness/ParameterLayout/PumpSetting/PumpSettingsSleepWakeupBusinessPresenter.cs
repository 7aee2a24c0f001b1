/*
 * Serves a sketch-view panel that shows sleep and wake-up pump settings, answering UI info
 * requests and actions and pushing change events back to the HMI. InitializePresenter reads the
 * panel's XML configuration into a list of group ids, then walks each device parameter group and
 * its subgroups into parameterDictionary, keyed by group id. Info requests turn one group's
 * parameters into control descriptions cached in SketchviewControlsInfo. Hidden-attribute,
 * editing, synchronized and gating-off change handlers then refresh that cache or notify the HMI.
 * InitData must be requested before IsParameterSupported can return true, since only it fills
 * writableParameters.
 */
#region ================================ USING ========================================
using KernelInterfaces.Techno;
using System;
using ParametersManager.Valorizations.Attributes;
using UIMessagesLibrary.UISpecificMessages;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using GUIManager.Common;
using CommonParameterTemplates;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using K2Dtm.Common.ParameterLayout.HvacModel;
using RENLAVO.SysDev.Architecture;
using CommonParametersManager;
using ParametersManager.Valorizations.Attributes.Enum;
using System.Linq;
using K2ParametersManager;
using CommonDtmShared.MessageIds.Actions;
using CommonDtmShared.Common;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Valorizations.Attributes.Boolean.Enum;
using CommonDtmShared.MessageIds.Infos;
using KernelInterfaces.Architecture;
using System.Reflection;
#endregion

namespace ATVK2SketchViewBusiness.ParameterLayout.PumpSetting
{
    public class PumpSettingsSleepWakeupBusinessPresenter : CommonDtmPresenter.Common.SketchViewCommonBusinessPresenter
    {
        #region Fields
        private ParametersManagerBrick envPm;
        private ParametersManagerBrick parametersManagerBrick;
        private IConfiguration functionsLnkConfiguration;
        private GUIManager.Architecture.GUIManagerBrick guiManager;
        /// <summary>
        /// Scratch slot reused by several methods for whichever parameter list is being handled; it
        /// holds no lasting meaning between calls.
        /// </summary>
        private IList<DeviceParameter> _parameters;
        /// <summary>
        /// Group id to that group's own parameters, one entry per group or subgroup found, filled
        /// by GetParameterInformation.
        /// </summary>
        private Dictionary<string, IList<DeviceParameter>> parameterDictionary;
        private IList<IParameter> _displayParameters;
        private IAttribute _hiddenAttribute;
        /// <summary>
        /// Parameter Id to its Value attribute, filled only by GetInitialData; IsParameterSupported
        /// answers from this map.
        /// </summary>
        private readonly Dictionary<string, IAttribute> writableParameters = new Dictionary<string, IAttribute>();
        private List<HvacConfiguration> panelUserConfigurationList;
        private IAttribute _gatingOffStatusAttribute;
        private const ushort StatusIndex = 0;
        private const ushort ResultIndex = 1;
        private const ushort ResultLength = 2;
        private IAttribute _isEditingAttr;
        private IAttribute _synchronizedAttribute;
        public IAttribute valueAttribute;
        public IEnumerableAttribute EnumValAttribute;
        private DeviceBrick _systemDevice;
        private bool _isDirectMode;
        protected Dictionary<string, SketchviewControlInfo> SketchViewDisplayControlsInfo;
        private IConfiguration _ramConfiguration;
        private const string Boost = "BOOST";
        /// <summary>
        /// Cached result of GetGatingOffStatus, refreshed on each gating-off attribute change and
        /// read by GetVisibilityStatus.
        /// </summary>
        private bool _gatingOffStatus;
        #endregion


        #region Methods
        /// <summary>
        /// Resolves the bricks, builds the parameter map and wires change handlers. Order matters:
        /// panelUserConfigurationList must exist before GetParameterInformation reads it, and
        /// _ramConfiguration before InitializeGatingOffAttributeValue, whose status check reads
        /// APPT from it. Any exception skips the remaining steps and the method returns whatever
        /// the base initialization returned.
        /// </summary>
        public override bool InitializePresenter(string id)
        {
            bool ret = false;
            try
            {
                panelId = id;
                ret = base.InitializePresenter(id);
                parametersManagerBrick = kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel");
                guiManager = kernel?.ElementsProvider.GetElement<GUIManager.Architecture.GUIManagerBrick>(kernel.DomainId + "#GUIModule#GUIModule.CD.GUIManager");
                _systemDevice = kernel?.ElementsProvider.GetElement<RENLAVO.SysDev.Architecture.DeviceBrick>(kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice");
                _ramConfiguration = parametersManagerBrick?.GetModel("DeviceParameters").GetConfiguration("RAM");
                panelUserConfigurationList = GetPanelConfiguration(id);
                GetParameterInformation();
                SubscribeToHiddenAttributeValueChange();
                InitializeGatingOffAttributeValue();
                // Action buttons are only ever shown in direct mode;
                // SynchronizedAttributeValueChanged combines this flag with the synchronized
                // state.
                _isDirectMode = kernel.DtmMode == DtmMode.Direct;
                InitializeEditingAttribute();
                if (_isEditingAttr != null)
                {
                    _isEditingAttr.ValueChanged += IsEditingAttrValueChanged;
                }

                _synchronizedAttribute = parametersManagerBrick?.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value") as UInt32EnumAttribute;
                if (_synchronizedAttribute != null)
                {
                    _synchronizedAttribute.ValueChanged += SynchronizedAttributeValueChanged;
                }
            }
            catch (Exception) { }

            return ret;
        }

        /// <summary>
        /// Clears the writable map and detaches the editing, synchronized and per-parameter Hidden
        /// handlers before the base release, so later attribute changes no longer reach this
        /// presenter.
        /// </summary>
        public override bool ReleasePresenter()
        {
            writableParameters.Clear();
            if (_synchronizedAttribute != null)
            {
                _synchronizedAttribute.ValueChanged -= SynchronizedAttributeValueChanged;
            }

            if (_isEditingAttr != null)
            {
                _isEditingAttr.ValueChanged -= IsEditingAttrValueChanged;
            }

            if (parameterDictionary != null)
            {
                foreach (IList<DeviceParameter> parameters in parameterDictionary.Values)
                {
                    foreach (var parameter in parameters)
                    {
                        IAttribute hidden = parameter.GetAttribute("Hidden");
                        if (hidden != null)
                        {
                            hidden.ValueChanged -= HiddenAttribute_ValueChanged;
                        }
                    }
                }
            }

            return base.ReleasePresenter(); 
        }

        /// <summary>
        /// InitData info requests go straight to this class's GetInfoIdValue; other info ids and
        /// every other non-action request go to the base class, and all action requests go through
        /// PerformAction.
        /// </summary>
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            UiResponseMessage responseMsg = null;
            PerformActionRspExt performActionRsp = new PerformActionRspExt(panelId);
            performActionRsp.Success = false;
            if (request is GetInfoRqst getInfoRqst)
            {
                if (getInfoRqst.InfoId == "InitData")
                {
                    responseMsg = GetInfoIdValue(getInfoRqst.InfoId);
                }
                else
                {
                    responseMsg = base.TreatCurrentRequest(request);
                }
            }
            else if (request is PerformActionRqst performActionRqst)
            {
                responseMsg = PerformAction(performActionRqst.ActionId, performActionRqst.Arguments);
            }
            else
            {
                responseMsg = base.TreatCurrentRequest(request);
            }

            return responseMsg;
        }

        /// <summary>
        /// Dispatches panel actions; unknown ids go to the base. If that base result is not a
        /// PerformActionRspExt, the cast throws, the exception is swallowed and the initial
        /// response with Success false is returned.
        /// </summary>
        public override UiResponseMessage PerformAction(string actionId, object arguments)
        {
            PerformActionRspExt performActionResponse = new PerformActionRspExt(panelId) { Success = false };
            try
            {
                switch (actionId)
                {
                    case "GetVisibilityStatus":
                        performActionResponse.Result = GetVisibilityStatus(arguments);
                        break;
                    case "ExecuteGlobalAction":
                        performActionResponse.Result = ExecuteAction(actionId, arguments);
                        break;
                    case "IsParameterSupported":
                        string parameterId = arguments as string;
                        performActionResponse.Result = IsParameterSupported(parameterId);
                        break;
                    default:
                        performActionResponse = (PerformActionRspExt)base.PerformAction(actionId, arguments);
                        break;
                }
            }
            catch (Exception) { }

            return performActionResponse;
        }

        /// <summary>
        /// The three control-information ids each select one parameter group by name. A missing
        /// group leaves _parameters null, and GetSketchViewControlInformation then returns whatever
        /// controls are already cached. If anything throws, the response is returned with no value
        /// set.
        /// </summary>
        protected override UiResponseMessage GetInfoIdValue(string infoId)
        {
            GetInfoRsp getInfoRsp = new GetInfoRsp(panelId) { InfoId = infoId };
            try
            {
                if (infoId == "GetSketchViewSleepWakeSleepTypeControlInformation")
                {
                    parameterDictionary.TryGetValue("SleepWakeSleepType", out _parameters);
                    getInfoRsp.Value = GetSketchViewControlInformation(_parameters);
                }
                else if (infoId == "GetSketchViewSleepWakeWakeUpTypeControlInformation")
                {
                    parameterDictionary.TryGetValue("SleepWakeWakeUpType", out _parameters);
                    getInfoRsp.Value = GetSketchViewControlInformation(_parameters);
                }
                else if (infoId == "GetSketchViewSleepWakeBoostFunctionControlInformation")
                {
                    parameterDictionary.TryGetValue("SleepWakeBoostFunction", out _parameters);
                    getInfoRsp.Value = GetSketchViewControlInformation(_parameters);
                }
                else if (infoId == "InitData")
                {
                    getInfoRsp.Value = GetInitialData();
                }
                else if (infoId == "GetInitialStateOfActions")
                {
                    getInfoRsp.Value = GetInitialStateOfActions();
                }
                else
                {
                    // Unknown info ids are answered by the base class.
                    return base.GetInfoIdValue(infoId);
                }
            }
            catch (Exception) { }

            return getInfoRsp;
        }

        /// <summary>
        /// Wraps a value in an EventInfo for this panel and raises it to the HMI through the base
        /// notifier.
        /// </summary>
        protected void SendInfoToHmi(string infoId, object newValue)
        {
            EventInfo ev = new EventInfo(panelId) { InfoId = infoId, Value = newValue };
            base.NotifyHMIEventOccured(ev);
        }

        /// <summary>
        /// Only true for parameter Ids collected by GetInitialData; before InitData is handled,
        /// every id returns false.
        /// </summary>
        private bool IsParameterSupported(string parameterId)
        {
            return writableParameters.ContainsKey(parameterId);
        }
        /// <summary>
        /// Cancel is reported only when the editing attribute was found and mirrors its current
        /// value; Reset is always reported as available.
        /// </summary>
        private Dictionary<GlobalActions, bool> GetInitialStateOfActions()
        {
            var data = new Dictionary<GlobalActions, bool>();
            if (_isEditingAttr != null)
            {
                data.Add(GlobalActions.Cancel, _isEditingAttr.AsBoolean());
            }

            data.Add(GlobalActions.Reset, true);
            return data;
        }

        /// <summary>
        /// Collects the Value attribute of every parameter in every group into writableParameters
        /// and always returns true; repeated calls add nothing new because existing Ids are
        /// skipped.
        /// </summary>
        private object GetInitialData()
        {
            foreach (var parametersGroup in parameterDictionary)
            {
                parameterDictionary.TryGetValue(parametersGroup.Key, out _parameters);
                AddParametersInAGroup(_parameters);
            }
            return true;
        }

        /// <summary>
        /// Parameters without a Value attribute are skipped. When two groups hold the same Id, the
        /// first one seen is kept.
        /// </summary>
        private void AddParametersInAGroup(IList<DeviceParameter> parameters)
        {
            foreach (DeviceParameter parameter in parameters)
            {
                IExtendedAttribute attribute = parameter.GetAttribute("Value");
                if (attribute != null && !writableParameters.ContainsKey(parameter.Id))
                {
                    writableParameters.Add(parameter.Id, attribute);
                }
            }
        }

        /// <summary>
        /// Finds the UIManagement GatingOffActivated Value attribute on the drive device; if it is
        /// absent, _gatingOffStatus stays false and no handler is attached.
        /// </summary>
        private void InitializeGatingOffAttributeValue()
        {
            if (kernel?.ElementsProvider != null)
            {
                _deviceBrick = kernel.ElementsProvider.GetElement<DeviceBrick>(kernel.DomainId + "#DEV#Drive#DeviceModule.DD.Device");
                var devicePORT = _deviceBrick?.ParametersManager as IDtmParametersManagerPort;
                _gatingOffStatusAttribute = devicePORT?.GetModel("DeviceParameters").GetConfiguration("UIManagement")?.GetParameter("GatingOffActivated")?.GetAttribute("Value");
                if (_gatingOffStatusAttribute != null)
                {
                    // The starting value and later changes both go through GetGatingOffStatus.
                    _gatingOffStatus = GetGatingOffStatus();
                    _gatingOffStatusAttribute.ValueChanged += GatingOffValueChanged;
                }
            }
        }

        private void GatingOffValueChanged(object sender, IAttribute attribute)
        {
            _gatingOffStatus = GetGatingOffStatus();
        }

        /// <summary>
        /// True only when the APPT parameter exists in RAM, gating-off is active, and APPT is not
        /// the boost value. For example, gating-off true with APPT "BOOST" gives false; gating-off
        /// true with any other APPT text gives true.
        /// </summary>
        private bool GetGatingOffStatus()
        {
            IExtendedAttribute appt = _ramConfiguration?.GetParameter("APPT")?.GetAttribute("Value");

            return appt != null && _gatingOffStatusAttribute != null && _gatingOffStatusAttribute.AsBoolean() && appt.AsString() != Boost;
        }

        /// <summary>
        /// Returns the live dictionary itself, so callers see and share later changes to it.
        /// </summary>
        private Dictionary<string, IList<DeviceParameter>> GetGroupParameterInfo()
        {
            return parameterDictionary;
        }

        /// <summary>
        /// The argument is matched against parameter Mnemo, not Id, across all groups. Hidden false
        /// makes the parameter visible; a missing parameter or missing Hidden attribute makes the
        /// lifted negation null, which turns into false. When gating-off is active, a visible
        /// parameter stays visible only if its MutableValue is "Always". A null argument throws in
        /// ToString and yields false.
        /// </summary>
        private object GetVisibilityStatus(object arguments)
        {
            bool visibilityStatus = false;
            try
            {
                string parameterId = arguments.ToString();
                if (!string.IsNullOrEmpty(parameterId))
                {
                    IParameter deviceParameter = (from kvp in parameterDictionary
                                                  from p in kvp.Value
                                                  where p.Mnemo == parameterId
                                                  select p).FirstOrDefault();
                    visibilityStatus = !deviceParameter?.GetAttribute("Hidden")?.AsBoolean() ?? false;

                    if (_gatingOffStatus && visibilityStatus)
                    {
                        IExtendedAttribute mutableValue = deviceParameter?.GetAttribute("MutableValue");
                        visibilityStatus = mutableValue != null && mutableValue.AsString().Equals("Always");
                    }
                }
            }
            catch (Exception) { }
            return visibilityStatus;
        }

        /// <summary>
        /// Rebuilds the dictionary from scratch each call, so calling it again after initialization
        /// replaces earlier groups rather than merging.
        /// </summary>
        private void GetParameterInformation()
        {
            parameterDictionary = new Dictionary<string, IList<DeviceParameter>>();

            foreach (HvacConfiguration hvacConfiguration in panelUserConfigurationList)
            {
                IGroup parentGroup = _devicePm?.GetModel("DeviceParameters")?.GetGroup(hvacConfiguration.HvacGroup.Id);
                if (parentGroup != null)
                {
                    SetParameters(parentGroup);
                }
            }
        }

        /// <summary>
        /// Depth first: a group's own parameters are stored before its subgroups are visited. A
        /// group id met twice makes Dictionary.Add throw, which ends initialization in the caller's
        /// catch.
        /// </summary>
        private void SetParameters(IGroup group)
        {
            _parameters = new List<DeviceParameter>();
            foreach (DeviceParameter parameter in group.GetParameters())
            {
                _parameters.Add(parameter);
            }
            parameterDictionary.Add(group.Id, _parameters);

            foreach (IGroup subgroup in group.GetSubgroups())
            {
                SetParameters(subgroup);
            }
        }

        /// <summary>
        /// Reads the panel's XML and keeps one entry per HvacGroup element with a non-empty id
        /// attribute; for example two HvacGroup elements, one lacking id, give a single entry. An
        /// empty or missing configuration gives an empty list, and malformed XML throws.
        /// </summary>
        private List<HvacConfiguration> GetPanelConfiguration(string panelId)
        {
            List<HvacConfiguration> userConfigurationList = new List<HvacConfiguration>();
            GUIManager.Architecture.GUIManagerBrick guiManagerBrick = this.kernel?.ElementsProvider?.GetElement<GUIManager.Architecture.GUIManagerBrick>($"{this.kernel?.DomainId}#GUIModule#GUIModule.CD.GUIManager");
            PanelData panelGuiUserConfig = guiManagerBrick?.GetPanelData(panelId);
            string panelConfiguration = panelGuiUserConfig?.Configuration;
            if (!string.IsNullOrEmpty(panelConfiguration))
            {
                XmlDocument xmldoc = new XmlDocument();
                // Clearing the resolver stops the parser from fetching external entities or DTDs
                // referenced by the panel XML.
                xmldoc.XmlResolver = null;
                xmldoc.InnerXml = panelConfiguration;
                XmlNodeList configurationNodes = xmldoc.GetElementsByTagName("HvacGroup");
                if (configurationNodes != null)
                {
                    for (int var = 0; var < configurationNodes.Count; var++)
                    {
                        string hvacGroupId = configurationNodes[var]?.Attributes?["id"]?.Value;
                        if (!string.IsNullOrEmpty(hvacGroupId))
                        {
                            userConfigurationList.Add(new HvacConfiguration()
                            {
                                HvacGroup = new HvacGroup()
                                {
                                    Id = hvacGroupId
                                }
                            });
                        }
                    }
                }
            }
            return userConfigurationList;
        }

        /// <summary>
        /// Replaces the whole control cache on each non-null call, so only the most recently
        /// requested group's controls remain. HiddenAttribute_ValueChanged can therefore only
        /// refresh parameters of that group. Parameters without a Value attribute get no control,
        /// and the first control per key wins.
        /// </summary>
        private object GetSketchViewControlInformation(IList<DeviceParameter> parameters)
        {
            if (parameters != null)
            {
                this.SketchviewControlsInfo = new Dictionary<string, SketchviewControlInfo>();

                foreach (DeviceParameter parameter in parameters)
                {
                    if (parameter != null)
                    {
                        IExtendedAttribute valueAttribute = parameter.GetAttribute("Value");
                        if (valueAttribute != null)
                        {
                            var sketchViewDisplayControlInfo = new SketchviewControlInfo()
                            {
                                Id = parameter.Id,
                                LongLabel = parameter.GetAttributeValue("LongLabel"),
                                ValueControlType = GetValueControlType(parameter),
                                ParameterCode = parameter.Id,
                                ValueControlEnabled = !(parameter.GetAttribute("Hidden")?.AsBoolean() ?? false),
                                EnumItems = new Collection<string>(GetEnumItems(parameter)),
                                Value = parameter.DisplayedValue,
                                MaxValue = parameter.DisplayedMaxValue,
                                MinValue = parameter.DisplayedMinValue,
                                ModifiedCv = valueAttribute.GetProperty("ModifiedCV")?.AsBoolean() ?? false,
                                ModifiedFs = valueAttribute.GetProperty("ModifiedFS")?.AsBoolean() ?? false
                            };

                            // Parameters with linked attributes are keyed by Mnemo instead of Id.
                            // HiddenAttribute_ValueChanged looks entries up by the same key.
                            if (parameter.HasLinkedAttributes() && parameter.Mnemo != null)
                            {
                                sketchViewDisplayControlInfo.Id = parameter.Mnemo.ToString();
                                sketchViewDisplayControlInfo.ParameterCode = parameter.Mnemo.ToString();
                            }

                            if (!SketchviewControlsInfo.ContainsKey(sketchViewDisplayControlInfo.Id))
                            {
                                this.SketchviewControlsInfo.Add(sketchViewDisplayControlInfo.Id, sketchViewDisplayControlInfo);
                            }
                        }
                    }
                }
            }
            return SketchviewControlsInfo.Values;
        }

        /// <summary>
        /// Whole-number attributes become text boxes. Among enumerable attributes, Int16Enum
        /// becomes a combo box and the mixed types become text boxes. Any other attribute type,
        /// including other enumerable types, keeps the Plca default.
        /// </summary>
        private ValueControlType GetValueControlType(IParameter parameter)
        {
            ValueControlType controlType = ValueControlType.Plca;
            switch (parameter.GetAttribute("Value"))
            {
                case Int16Attribute _:
                case Int32Attribute _:
                case UInt16Attribute _:
                case UInt32Attribute _:
                    controlType = ValueControlType.TextBox;
                    break;
                case IEnumerableAttribute attribute:
                    switch (attribute)
                    {
                        case Int16EnumAttribute _:
                            controlType = ValueControlType.ComboBox;
                            break;
                        case UInt16MixedAttribute _:
                        case UInt32MixedAttribute _:
                        case Int16MixedAttribute _:
                            controlType = ValueControlType.TextBox;
                            break;
                    }
                    break;
            }
            return controlType;
        }

        /// <summary>
        /// Non-enumerable attributes yield an empty list. For enumerable ones, each possible code
        /// from the parameter manager is turned into its displayed text, in the order the manager
        /// returns the codes.
        /// </summary>
        private List<string> GetEnumItems(IParameter parameter)
        {
            var parameterEnumItems = new List<string>();
            K2ParametersManagerBrick devicePM = kernel?.ElementsProvider.GetElement<K2ParametersManagerBrick>(kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel");
            IAttribute attribute = parameter.GetAttribute("Value");
            if (attribute is IEnumerableAttribute)
            {
                List<string> parameterPossibleCodes = devicePM?.GetEnumIdsAndPossibleValues(attribute)?.Keys.ToList();
                parameterEnumItems = new List<string>();
                var enumerableAttribute = attribute as IEnumerableAttribute;

                if (parameterPossibleCodes != null)
                {
                    foreach (var code in parameterPossibleCodes)
                    {
                        parameterEnumItems.Add(enumerableAttribute.GetDisplayedValueFromCode(code));
                    }
                }
            }
            return parameterEnumItems;
        }

        /// <summary>
        /// Forwards each editing-state change to the HMI as the Apply action state; a null
        /// attribute sends nothing.
        /// </summary>
        private void IsEditingAttrValueChanged(object sender, IAttribute attribute)
        {
            if (attribute != null)
            {
                var eventInfo = new EventInfo(panelId) { InfoId = "SetApplyActionState", Value = attribute.AsBoolean() };
                this.NotifyHMIEventOccured(eventInfo);
            }
        }

        /// <summary>
        /// Buttons are shown only when the synchronized value reads exactly "YES" and the presenter
        /// is in direct mode. A null attribute still sends an event, with false.
        /// </summary>
        private void SynchronizedAttributeValueChanged(object sender, IAttribute attribute)
        {
            bool canDisplayButtons = false;
            if (attribute != null)
            {
                canDisplayButtons = attribute.AsString().Equals("YES");
                canDisplayButtons = canDisplayButtons && _isDirectMode;
            }

            var eventInfo = new EventInfo(panelId) { InfoId = "SetActionButtonsVisibility", Value = canDisplayButtons };
            this.NotifyHMIEventOccured(eventInfo);
        }

        /// <summary>
        /// Delegates to the base action handler and casts its response; the locally created
        /// response is not what is returned.
        /// </summary>
        private PerformActionRspExt ExecuteAction(string actionId, object arguments)
        {
            var response = new PerformActionRspExt(panelId) { Success = true };
            return (PerformActionRspExt)base.ExecuteAction(actionId, arguments);
        }

        /// <summary>
        /// Attaches HiddenAttribute_ValueChanged to every parameter's Hidden attribute after
        /// rebuilding the parameter map.
        /// </summary>
        private void SubscribeToHiddenAttributeValueChange()
        {
            GetParameterInformation();

            foreach (IList<DeviceParameter> parameters in parameterDictionary.Values)
            {
                foreach (var parameter in parameters)
                {
                    _hiddenAttribute = parameter.GetAttribute("Hidden");
                    // Parameters without a Hidden attribute are skipped. An earlier subscription is
                    // removed first, so handlers do not accumulate.
                    if (_hiddenAttribute != null)
                    {
                        _hiddenAttribute.ValueChanged -= HiddenAttribute_ValueChanged;
                        _hiddenAttribute.ValueChanged += HiddenAttribute_ValueChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the cache key the same way GetSketchViewControlInformation does: Mnemo for
        /// parameters with linked attributes, Id otherwise. Only parameters of the currently cached
        /// group are refreshed. Their enum items, enabled state, FS flag and displayed value are
        /// updated and the control is pushed to the HMI.
        /// </summary>
        private void HiddenAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            if (sender is DeviceParameter parameter)
            {
                string key = parameter.HasLinkedAttributes() && parameter.Mnemo != null ? parameter.Mnemo.ToString() : parameter.Id;
                if (SketchviewControlsInfo.ContainsKey(key))
                {
                    this.SketchviewControlsInfo[key].EnumItems = new Collection<string>(GetEnumItems(parameter));
                    this.SketchviewControlsInfo[key].ValueControlEnabled = !parameter.GetAttribute("Hidden").AsBoolean();
                    this.SketchviewControlsInfo[key].ModifiedFs = parameter.GetAttribute("Value").GetProperty("ModifiedFS")?.AsBoolean() ?? false;
                    this.SketchviewControlsInfo[key].Value = parameter.GetAttribute("Value").AsDisplayedValue();
                    this.SendInfoToHmi("SetHvacParameterControlState", SketchviewControlsInfo[key]);
                }
            }
        }

        /// <summary>
        /// Looks up the IsEditing attribute only once; later calls keep the first result. It stays
        /// null when the kernel, its domain id or the extra-data parameter brick is missing.
        /// </summary>
        private void InitializeEditingAttribute()
        {
            if (_isEditingAttr == null && kernel != null && kernel.DomainId != null)
            {
                var dataParameterBrick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
                if (dataParameterBrick != null)
                {
                    _isEditingAttr = (IAttribute)dataParameterBrick.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#IsEditing");
                }
            }
        }

        #endregion
    }
}
