/*
 * Backs a pump protection settings panel. It links a caller-supplied list of RAM parameters to the
 * panel, pushes their enumerated code values to the HMI when they change, and runs Apply and
 * Cancel through device services. InitializePresenter must run first: it resolves the parameter
 * model and device bricks from the kernel, subscribes to the IsEditing and Synchronized state
 * attributes, and caches the Value attributes of the OutletPressureProtection group.
 * TreatCurrentRequest then routes set, get and perform-action messages, and linked-data
 * notifications flow through NotificationLinkedDataHasChanged to UpdateOnValueChange.
 * ReleasePresenter removes the links and the event subscriptions.
 */
using System;
using System.Collections.Generic;
using ATVK2ServicesCommon.PumpProtection;
using CommonDtmPresenter.Common;
using CommonDtmShared.MessageIds.Actions;
using RENLAVO.SysDev.Architecture;
using KernelInterfaces.Architecture;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using UIMessagesLibrary.UISpecificMessages;

namespace ATVK2SketchViewBusiness.ParameterLayout.PumpSetting
{
    public class HomePagePumpProtectionBusinessPresenter : SketchViewCommonBusinessPresenter
    {

        /// <summary>
        /// Parameter, RamConfiguration, valueAttribute and EnumValAttribute act as scratch state.
        /// Initialize and UpdateOnValueChange overwrite them on every lookup, so they hold whatever
        /// was resolved last.
        /// </summary>
        public IParameter Parameter;
        public IConfiguration RamConfiguration;
        public IAttribute valueAttribute;
        public IEnumerableAttribute EnumValAttribute;
        /// <summary>
        /// Holds the parameter paths from the most recent Initialize call. Each call replaces the
        /// list, and ReleasePresenter unregisters the links for the paths it holds at that time.
        /// </summary>
        private List<string> _listOfParams;
        private ParametersManagerBrick _devicePm;
        private DeviceBrick _deviceBrick;
        private DeviceBrick _deviceBrickInstance;
        private IAttribute _isEditingAttr;
        private IAttribute _synchronizedAttribute;
        /// <summary>
        /// True when the kernel was in online mode at initialization. The Synchronized handler
        /// shows the action buttons only in that mode.
        /// </summary>
        private bool _isDirectMode;
        /// <summary>
        /// Maps each path to the snapshot built by Initialize, which is returned as the Result of
        /// the Initialize action. The first entry for a path is kept, and later calls don't refresh
        /// its value.
        /// </summary>
        private readonly Dictionary<string, PumpProtectionInfo> _parameters = new Dictionary<string, PumpProtectionInfo>();
        /// <summary>
        /// Maps parameter Id to the Value attribute for the OutletPressureProtection group.
        /// GetInitialData fills it and GetModifiedParameters scans it for modified attributes.
        /// </summary>
        private readonly Dictionary<string, IAttribute> _writableParameters = new Dictionary<string, IAttribute>();

        #region Overrides of SketchViewBaseBusinessPresenter

        /// <summary>
        /// Any exception from a handler is swallowed and the caller gets null; unknown request
        /// types also yield null.
        /// </summary>
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            UiResponseMessage response = null;
            try
            {
                if (request is SetInfoRqst)
                {
                    var inforRqst = request as SetInfoRqst;
                    response = SetInfoIdValue(inforRqst.InfoId, inforRqst.Value);
                }
                else if (request is GetInfoRqst)
                {
                    var infoRqst = request as GetInfoRqst;
                    // These two ids are answered by the base implementation, which this class's
                    // override would otherwise bypass; all other ids go to the local switch.
                    if (infoRqst.InfoId == "IsPS3FDT" || infoRqst.InfoId == "IsOnline")
                        response = base.GetInfoIdValue(infoRqst.InfoId);
                    else
                        response = GetInfoIdValue(infoRqst.InfoId);
                }
                else if (request is PerformActionRqst)
                {
                    var performRqst = request as PerformActionRqst;
                    response = PerformAction(performRqst.ActionId, performRqst.Arguments);
                }
            }
            catch (Exception)
            {
                // ignored
            }
            return response;
        }

        public override bool InitializePresenter(string paramPanelId)
        {
            bool result = true;
            try
            {
                if (kernel != null)
                {
                    // The mode is captured once here, so later mode changes don't affect the
                    // button visibility computed in SynchronizedAttributeValueChanged.
                    _isDirectMode = kernel.DtmMode == DtmMode.OnLineMode;
                    panelId = paramPanelId;
                    var deviceInstance = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel");
                    var deviceId = kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";
                    _deviceBrick = kernel.ElementsProvider.GetElement<DeviceBrick>(deviceId);
                    _deviceBrickInstance = kernel.ElementsProvider.GetElement<DeviceBrick>(kernel.DomainId + "#DEV#Drive#DeviceModule.DD.Device");

                    var extraDataParamMgrInstance =
                        kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId +
                                                                                    "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
                    // The state attributes are optional. If the extra data model or an attribute
                    // is missing, that handler is never attached, and a missing IsEditing also
                    // drops Apply from GetInitialStateOfActions.
                    if (extraDataParamMgrInstance != null)
                    {
                        _isEditingAttr = extraDataParamMgrInstance.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#IsEditing") as IAttribute;
                        if (_isEditingAttr != null)
                        {
                            _isEditingAttr.ValueChanged += IsEditingAttrValueChanged;
                        }

                        // Because of the cast to UInt32EnumAttribute, an attribute of another type
                        // is treated as absent.
                        _synchronizedAttribute = extraDataParamMgrInstance.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value") as UInt32EnumAttribute;
                        if (_synchronizedAttribute != null)
                        {
                            _synchronizedAttribute.ValueChanged += SynchronizedAttributeValueChanged;
                        }
                    }

                    if (deviceInstance != null)
                    {
                        _devicePm = deviceInstance;
                    }
                    else
                    {
                        // A missing parameter model marks initialization as failed. GetInitialData
                        // reads _devicePm, so it runs only after this assignment.
                        result = false;
                    }

                    GetInitialData();
                }
            }
            catch (Exception)
            {
                // ignored
            }
            // The non-short-circuit & runs the base initialization even when result is already
            // false; both must succeed for true.
            return result & base.InitializePresenter(paramPanelId);
        }

        public override bool ReleasePresenter()
        {
            // The list is null, and this loop is skipped, when Initialize was never called.
            if (_listOfParams != null)
            {
                foreach (var param in _listOfParams)
                {
                    Linker.UnRegisterLink(param);
                }
            }

            // These unsubscriptions mirror the conditional subscriptions in InitializePresenter,
            // so only handlers that were attached get removed.
            if (_synchronizedAttribute != null)
            {
                _synchronizedAttribute.ValueChanged -= SynchronizedAttributeValueChanged;
            }

            if (_isEditingAttr != null)
            {
                _isEditingAttr.ValueChanged -= IsEditingAttrValueChanged;
            }
            return base.ReleasePresenter();
        }

        public override void NotificationLinkedDataHasChanged(object objectId, object newValue)
        {
            try
            {
                // Null ids or values are dropped here. The value pushed to the HMI is re-read from
                // the attribute, so newValue itself serves only as this guard.
                if (newValue == null || objectId == null)
                {
                    return;
                }

                var paramname = objectId.ToString();
                UpdateOnValueChange(paramname, newValue);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        protected override UiResponseMessage GetInfoIdValue(string infoId)
        {
            GetInfoRsp getInfoResponse = null;
            try
            {
                // A null or empty id yields a null response; unknown ids yield a response whose
                // Value is left unset.
                if (!string.IsNullOrEmpty(infoId))
                {
                    getInfoResponse = new GetInfoRsp(panelId) { InfoId = infoId };
                    switch (infoId)
                    {
                        case "GetInitialStateOfActions":
                            getInfoResponse.Value = GetInitialStateOfActions();
                            break;
                        case "InitData":
                            // InitData returns the boxed boolean from GetInitialData, not the
                            // cached attributes.
                            getInfoResponse.Value = GetInitialData();
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
            return getInfoResponse;
        }

        protected void SendInfoToHmi(string infoId, object newValue)
        {
            // Each call sends one event, so the HMI receives an array holding a single EventInfo.
            var eventInfo = new EventInfo(panelId) { InfoId = infoId, Value = newValue };
            NotifyHMIEventOccured(new[] { eventInfo });
        }
        #endregion

        private UiResponseMessage SetInfoIdValue(string infoId, object newValue)
        {
            var setInfoResponse = new SetInfoRsp(panelId) { InfoId = infoId };
            // Only the Initialize id is handled; any other id returns a response whose Success is
            // not set here.
            if (infoId == "Initialize")
                setInfoResponse.Success = Initialize(newValue as List<string>);
            return setInfoResponse;
        }

        private UiResponseMessage PerformAction(string actionId, object arguments)
        {
            // Unknown action ids return this response with Success false and no Result.
            var performActionResponse = new PerformActionRspExt(panelId) { Success = false };
            switch (actionId)
            {
                case "Initialize":
                    var paramList = arguments as List<string>;
                    if (paramList != null)
                        Initialize(paramList);
                    // The accumulated _parameters dictionary is returned even when the arguments
                    // aren't a string list. In that case Initialize is skipped and only earlier
                    // entries are reported.
                    performActionResponse.Result = _parameters;
                    break;
                case "ExecuteGlobalAction":
                    // The Result carries a nested PerformActionRspExt whose Success reports the
                    // outcome of Apply or Cancel.
                    performActionResponse.Result = ExecuteAction(actionId, arguments);
                    break;
            }
            return performActionResponse;
        }

        private PerformActionRspExt ExecuteAction(string actionId, object arguments)
        {
            var returnResult = new PerformActionRspExt(panelId) { Success = true };

            if (actionId == "ExecuteGlobalAction")
            {
                // This is a direct cast, so arguments must be a boxed GlobalActions. Anything else
                // throws, and TreatCurrentRequest swallows the exception.
                var action = (GlobalActions)arguments;

                if (action == GlobalActions.Cancel)
                {
                    var executionResult = ExecuteCancelAction();

                    // CancelActionService must return two items: a flag whose string form parses
                    // as a boolean, and a payload returned as Result on failure. For example, {
                    // true, x } gives Success true, while { false, "msg" } gives Success false
                    // with Result "msg". A null result or one of another length leaves Success
                    // true.
                    if (executionResult != null && executionResult.Length == 2)
                    {
                        // TryParse leaves result false when parsing fails, which leads into the
                        // failure branch.
                        bool.TryParse(executionResult[0].ToString(), out var result);
                        if (result)
                        {
                            returnResult.Success = true;
                        }
                        else
                        {
                            returnResult.Success = false;
                            returnResult.Result = executionResult[1];
                        }
                    }
                }
                else if (action == GlobalActions.Apply)
                {
                    returnResult.Success = ExecuteApplyAction();
                }
            }

            return returnResult;
        }
        /// <summary>
        /// Apply's enabled state follows IsEditing, and Cancel is always reported as enabled.
        /// </summary>
        private Dictionary<GlobalActions, bool> GetInitialStateOfActions()
        {
            var actionsState = new Dictionary<GlobalActions, bool>();
            if (_isEditingAttr != null)
            {
                actionsState.Add(GlobalActions.Apply, _isEditingAttr.AsBoolean());
            }
            actionsState.Add(GlobalActions.Cancel, true);
            return actionsState;
        }
        private void UpdateOnValueChange(string paramname, object newValue)
        {
            // The RAM configuration is fetched on every call. Only parameters whose Value
            // attribute is enumerable produce a SetControlValue event.
            RamConfiguration = _devicePm.GetModel("DeviceParameters").GetConfiguration("RAM");

            if (RamConfiguration != null)
            {
                Parameter = RamConfiguration.GetParameter(paramname);
                if (Parameter != null)
                {
                    valueAttribute = Parameter.GetAttribute("Value");
                    if (valueAttribute != null)
                    {
                        EnumValAttribute = valueAttribute as IEnumerableAttribute;
                        if (EnumValAttribute != null)
                        {
                            var valuecodevalue = string.Empty;
                            // Converts the displayed text back to its code value, so the HMI
                            // receives the same code form that Initialize stored.
                            valuecodevalue = EnumValAttribute.GetCodeValueFromDisplayedValue(valueAttribute.AsDisplayedValue());
                            var info = new PumpProtectionInfo()
                            {
                                ParameterCode = paramname,
                                Value = valuecodevalue
                            };
                            SendInfoToHmi("SetControlValue", info);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true if at least one path resolved to an enumerable Value attribute. Paths whose
        /// Value attribute isn't enumerable are still linked but get no snapshot entry.
        /// </summary>
        private bool Initialize(List<string> paramList)
        {
            bool isInitialized = false;
            _listOfParams = paramList;
            if (paramList != null)
            {
                foreach (var parameterpath in paramList)
                {
                    RamConfiguration = _devicePm.GetModel("DeviceParameters").GetConfiguration("RAM");

                    if (RamConfiguration != null)
                    {
                        Parameter = RamConfiguration.GetParameter(parameterpath);
                        if (Parameter != null)
                        {
                            valueAttribute = Parameter.GetAttribute("Value");
                            if (valueAttribute != null)
                            {
                                // The link is keyed by the parameter path, the same string
                                // UpdateOnValueChange later looks up as a RAM parameter id. The
                                // target joins the attribute's PMId and Path with '|'.
                                Linker.RegisterLink(parameterpath, valueAttribute.PMId + "|" + valueAttribute.Path);
                                EnumValAttribute = valueAttribute as IEnumerableAttribute;
                                if (EnumValAttribute != null)
                                {
                                    var valuecodevalue = string.Empty;
                                    valuecodevalue = EnumValAttribute.GetCodeValueFromDisplayedValue(valueAttribute.AsDisplayedValue());
                                    isInitialized = true;
                                    if (!_parameters.ContainsKey(parameterpath))
                                    {
                                        var info = new PumpProtectionInfo()
                                        {
                                            ParameterCode = parameterpath,
                                            Value = valuecodevalue
                                        };
                                        _parameters.Add(parameterpath, info);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return isInitialized;
        }

        private object[] ExecuteCancelAction()
        {
            object[] returnResult = null;
            // Returns null when the device brick or the service is missing, which leaves
            // ExecuteAction's Success at true.
            if (_deviceBrick != null && _deviceBrick.SynchronousServiceExists("CancelActionService"))
            {
                returnResult = _deviceBrick.ExecuteSynchronousDeviceService("CancelActionService", null);
            }
            return returnResult;
        }

        /// <summary>
        /// Apply succeeds only if the service initialises, executes, returns true as its first
        /// item, and IsEditing was true and is then cleared; any failing step yields false. The
        /// first item is cast directly, so a non-boolean value throws.
        /// </summary>
        private bool ExecuteApplyAction()
        {
            bool returnResult = false;
            if (_deviceBrick != null && _deviceBrick.SynchronousServiceExists("ApplyActionService"))
            {
                if (_deviceBrick.InitSynchronousDeviceService("ApplyActionService", null))
                {
                    var executionResult = _deviceBrick.ExecuteSynchronousDeviceService("ApplyActionService", null);
                    if (executionResult != null && executionResult.Length > 0)
                    {
                        returnResult = (bool)executionResult[0];
                        if (returnResult)
                        {
                            if (_deviceBrick.extraDataParametersManager != null)
                            {
                                var isEditingAttr = _deviceBrick.extraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#IsEditing");
                                // Clearing IsEditing ends the edit state, and ChangeFrom's result
                                // becomes the overall outcome.
                                returnResult = isEditingAttr != null && isEditingAttr.AsBoolean() && isEditingAttr.ChangeFrom(this, false);
                            }
                            else
                            {
                                returnResult = false;
                            }
                        }
                    }
                }
            }
            return returnResult;
        }
        /// <summary>
        /// Forwards each IsEditing change so the HMI enables or disables Apply to match.
        /// </summary>
        private void IsEditingAttrValueChanged(object sender, IAttribute attribute)
        {
            if (attribute != null)
            {
                var newValue = new EventInfo(panelId) { InfoId = "SetApplyActionState", Value = attribute.AsBoolean() };
                NotifyHMIEventOccured(new[] { newValue });
            }
        }
        private void SynchronizedAttributeValueChanged(object sender, IAttribute attribute)
        {
            var isVisible = false;
            if (attribute != null)
            {
                // Buttons are visible only when the value reads exactly "YES" and the presenter is
                // online. A null attribute or offline mode hides them.
                isVisible = attribute.AsString() == "YES";
                isVisible = isVisible && _isDirectMode;
            }
            var newValue = new EventInfo(panelId) { InfoId = "SetActionButtonsVisibility", Value = isVisible };
            NotifyHMIEventOccured(new[] { newValue });
        }

        /// <summary>
        /// Returns a boxed false when the group has no parameters. Otherwise it caches each Value
        /// attribute by parameter Id, skipping Ids already present, and returns true.
        /// </summary>
        private object GetInitialData()
        {
            var groupId = _devicePm.GetModel("DeviceParameters").GetGroup("OutletPressureProtection");
            var parameters = groupId.GetParameters();
            if (parameters.Count == 0)
            {
                return false;
            }
            foreach (var iParam in parameters)
            {
                var attributeValue = iParam.GetAttribute("Value");
                if (attributeValue != null)
                { 
                    if (!_writableParameters.ContainsKey(iParam.Id))
                    {
                        _writableParameters.Add(iParam.Id, attributeValue);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Collects the parent parameters of cached Value attributes that are flagged Modified;
        /// attributes whose parent isn't an IParameter are skipped.
        /// </summary>
        private IList<IParameter> GetModifiedParameters()
        {
            IList<IParameter> listOfParams = new List<IParameter>();
            foreach (var parameter in _writableParameters)
            {
                if (parameter.Value != null && parameter.Value.Modified)
                {
                    if (parameter.Value.Parent is IParameter paramteter)
                    {
                        listOfParams.Add(paramteter);
                    }
                }
            }
            return listOfParams;
        }
    }
}
