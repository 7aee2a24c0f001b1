/*
 * Serves a parameter panel. On initialization it locates, through the kernel, the device's
 * parameter model, the environment model and the function manager, then reads the panel's XML
 * configuration for group names and titles. It then subscribes to the selected group's add and
 * remove events and to the gating-off attribute. Incoming UI requests are dispatched by type to
 * get-info, set-info and perform-action handlers, whose virtual versions subclasses extend. An
 * added parameter gets a ParamControlInfo built through a fixed sequence of virtual steps, which
 * is pushed to the HMI, while a removed one is unhooked and reported by mnemonic or id.
 * ReleasePresenter detaches the handlers and drops both dictionaries.
 */
using ArchitectureLayer.Architecture;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using GUILibraryInterfaces.DialogBox;
using GUILibraryInterfaces.UIPresenter;
using GUIManager.Architecture;
using GUIManager.Common;
using KernelInterfaces.Architecture;
using KernelInterfaces.Techno;
using Operate.Common;
using ParametersManager.Architecture;
using ParametersManager.Services;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Ranges;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UIMessagesLibrary.UISpecificMessages;

namespace OperateV2.Model
{
    public partial class BaseOperateBusinessPresenter : FunctionalBusinessPresenter
    {
        /// <summary>
        /// Element path of the extra-data parameter model, appended to the domain id plus '#'; it
        /// is used both for EnvirementPm and as the root of the user-level attribute path in
        /// SetObserverUser.
        /// </summary>
        private string extraDataPmPath = "SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        /// <summary>
        /// Name of the complex dialog box that AddOrRemoveParameters opens, but only when the
        /// function manager reports it as available.
        /// </summary>
        private string parameterSelectionDialog = "OperateParamSelectionDialog";

        protected IDeviceBrick DeviceBrickInstance;
        protected IParametersManagerPort DevicePmInstance;
        protected ParametersManagerBrick EnvirementPm;
        protected FunctionsManagerBrick FunctionsManagerBrick;
        protected IGroup PossibleParameterGroup;
        protected IGroup SelectedParameterGroup;
        /// <summary>
        /// Parameters of the possible group and all of its subgroups, keyed by Id. It is created
        /// only when that group resolves in PopulateParameterGroups, so otherwise it stays null;
        /// ReleasePresenter clears it and sets it to null.
        /// </summary>
        protected Dictionary<string, IParameter> DictOfSupportedParameters;
        /// <summary>
        /// Created empty in InitializeModel, before the gating-off handler that walks it is
        /// attached. GatingOffStatusChanged sends it whole to the HMI, and it is cleared and nulled
        /// on release.
        /// </summary>
        protected Dictionary<string, ParamControlInfo> DictParameterControlInfo;
        /// <summary>
        /// Reset to false at the start of CreateOrUpdateParameterControlInfo and read after the
        /// fill step. An override of GetParameterControlInfo or
        /// InitializeOrUpdateParameterControlInfo must set it to true for the Hidden attribute to
        /// be subscribed.
        /// </summary>
        protected bool IsNewParameterAdded;
        /// <summary>
        /// Taken from the dataSource attribute of the first PossibleParameters element; when empty,
        /// no possible group or supported-parameter dictionary is built.
        /// </summary>
        private string possibleParameterGrpName;
        private string headerTitle;
        private string subTitle;
        /// <summary>
        /// The connected and synchronized attributes decide IsOnline, and ReleasePresenter unhooks
        /// their change handlers.
        /// </summary>
        private IAttribute connectedAttribute;
        private IAttribute synchronizedAttribute;
        /// <summary>
        /// Value attribute of the gating-off parameter, found through UiManagementConfiguration and
        /// GatingOffActivated; GatingOffHappened reads it as a boolean.
        /// </summary>
        private IAttribute gatingOffStatus;

        #region Protected Properties

        /// <summary>
        /// Flag that indicates if the current user is observer.
        /// </summary>
        protected bool UserIsObserver { get; private set; }

        protected IModel DeviceModel { get; set; }

        /// <summary>
        /// ReadPanelConfiguration fills it from the SelectedParameters element. An empty value
        /// leaves SelectedParameterGroup unset, so no add or remove events are hooked.
        /// </summary>
        protected virtual string selectedParameterGrpName { get; set; }

        #endregion Protected Properties

        #region Protected constant

        /// <summary>
        /// The Parameters Manager service name.
        /// </summary>
        protected const string ParametersManagerServices = "ParametersManagerServices";

        #endregion

        #region Public Methods

        /// <summary>
        /// The id is stored before InitializeModel because the panel configuration lookup there
        /// needs panelId; the method always reports success.
        /// </summary>
        public override bool InitializePresenter(string id)
        {
            panelId = id;
            InitializeModel();
            return true;
        }

        /// <summary>
        /// Dispatches on the runtime request type. An unrecognised type, or any exception thrown by
        /// a handler, yields a null response.
        /// </summary>
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            UiResponseMessage response = null;
            try
            {
                if (request is SetInfoRqst setInfoMessage)
                {
                    response = SetInfoIdValue(setInfoMessage.InfoId, setInfoMessage.Value);
                }
                else if (request is GetInfoRqst getInfoMessage)
                {
                    response = GetInfoIdValue(getInfoMessage.InfoId);
                }
                else if (request is PerformActionRqst performActionMessage)
                {
                    response = PerformAction(performActionMessage.ActionId, performActionMessage.Arguments);
                }
            }
            catch (Exception)
            {
            }
            return response;
        }

        /// <summary>
        /// Detaches the handlers from the two status attributes, the selected group and the
        /// gating-off attribute, then empties the dictionaries. An exception skips the remaining
        /// steps, and the method still returns true.
        /// </summary>
        public override bool ReleasePresenter()
        {
            try
            {
                if (synchronizedAttribute != null)
                {
                    synchronizedAttribute.ValueChanged -= OnSynchronizeAttributeChanged;
                }

                if (connectedAttribute != null)
                {
                    connectedAttribute.ValueChanged -= OnConnectedAttributeChanged;
                }

                if (SelectedParameterGroup != null)
                {
                    SelectedParameterGroup.OnParameterAdded -= OnParameterAdded;
                    SelectedParameterGroup.OnParameterRemoved -= OnParameterRemoved;
                }

                if (gatingOffStatus != null)
                {
                    gatingOffStatus.ValueChanged -= GatingOffStatusChanged;
                }

                DictOfSupportedParameters?.Clear();
                DictOfSupportedParameters = null;

                DictParameterControlInfo?.Clear();
                DictParameterControlInfo = null;
            }
            catch (Exception)
            {
            }
            return true;
        }
        /// <summary>
        /// Forwards only when both the id and the new value are non-null; the id's string form
        /// becomes the control id passed to the overridable hook.
        /// </summary>
        public override void NotificationLinkedDataHasChanged(object objectId, object newValue)
        {
            if (objectId != null && newValue != null)
            {
                UpdateOnParameterValueChanged(objectId.ToString());
            }
        }

        #endregion Public Methods

        #region Public Properties

        public string PanelId
        {
            get { return panelId; }
        }

        public IKernel Kernel
        {
            get { return kernel; }
        }

        #endregion Public Properties

        #region Protected virtual methods

        protected virtual void UpdateOnParameterValueChanged(string controlId)
        {
        }

        /// <summary>
        /// Asks the parameters manager service for the attribute's edit-mode text, which is the
        /// first element of the response array. A null or empty response, or a null first element,
        /// gives null.
        /// </summary>
        protected string GetEditModeValue(IAttribute valueAttribute)
        {
            object[] hmiServiceResponse = Kernel.ServicesManager.ExecuteInternalService(ParametersManagerServices, PMServicesType.DisplayEditMode, valueAttribute);
            if (hmiServiceResponse != null && hmiServiceResponse.Length > 0 && hmiServiceResponse[0] != null)
            {
                return hmiServiceResponse[0].ToString();
            }
            return null;
        }

        /// <summary>
        /// True only when IsOnline holds and the gating-off attribute exists and reads true; an
        /// exception from either check gives false.
        /// </summary>
        protected bool GatingOffHappened()
        {
            try
            {
                if (!IsOnline)
                {
                    return false;
                }
                if (gatingOffStatus != null && gatingOffStatus.AsBoolean())
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Builds the selectable list from the attribute's range: values of each set range in
        /// AllowedValues are added as invariant-culture strings, then values of each set range in
        /// ForbiddenValues are removed, one occurrence each. For enumerable attributes the
        /// remaining codes are turned into displayed values in the same order. Example: allowed
        /// {1,2,3} and forbidden {2} give codes 1 and 3, then their labels. Non-set ranges add
        /// nothing; on an exception, what has been built so far is returned.
        /// </summary>
        protected IList<string> GetPossibleValues(IAttribute valueAttribute)
        {
            List<string> listOfSelectableValues = new List<string>();
            try
            {
                if (valueAttribute?.Range != null)
                {
                    //Add specific logic for getting selectable values
                    foreach (IValueRange value in valueAttribute.Range.AllowedValues)
                    {
                        if (value is ISetRange setRange)
                        {
                            // The cast requires Values to be a List<object> at runtime; otherwise
                            // it throws, and the catch returns the list as built so far.
                            foreach (object obj in (List<object>)setRange.Values)
                            {
                                listOfSelectableValues.Add(Convert.ToString(obj, CultureInfo.InvariantCulture));
                            }
                        }
                    }

                    foreach (IValueRange value in valueAttribute.Range.ForbiddenValues)
                    {
                        if (value is ISetRange setRange)
                        {
                            foreach (object obj in (List<object>)setRange.Values)
                            {
                                listOfSelectableValues.Remove(Convert.ToString(obj, CultureInfo.InvariantCulture));
                            }
                        }
                    }

                    if (valueAttribute is IEnumerableAttribute enumerableAttribute)
                    {
                        // A new list sized to the code count replaces the codes with their
                        // displayed values, one for one.
                        List<string> codeList = listOfSelectableValues;
                        listOfSelectableValues = new List<string>(codeList.Count);
                        foreach (string code in codeList)
                        {
                            listOfSelectableValues.Add(enumerableAttribute.GetDisplayedValueFromCode(code));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return listOfSelectableValues;
        }

        /// <summary>
        /// An unknown info id still returns a response carrying that id, with Value left unset.
        /// </summary>
        protected virtual UiResponseMessage GetInfoIdValue(string infoId)
        {
            GetInfoRsp responseInfo = new GetInfoRsp(panelId) { InfoId = infoId };
            switch (infoId)
            {
                case "GetPanelHeader":
                    responseInfo.Value = GetPanelHeader();
                    break;
                case "GetSubPanelHeader":
                    responseInfo.Value = GetSubPanelHeader();
                    break;
                case "GetDtmMode":
                    responseInfo.Value = GetDtmMode();
                    break;
            }
            return responseInfo;
        }

        /// <summary>
        /// The base set-info returns null, and TreatCurrentRequest passes that null straight back.
        /// </summary>
        protected virtual UiResponseMessage SetInfoIdValue(string infoId, object newValue)
        {
            return null;
        }

        /// <summary>
        /// The response reports Success = true whether or not the action id is recognised.
        /// </summary>
        protected virtual UiResponseMessage PerformAction(string actionId, object arguments)
        {
            PerformActionRspExt response = new PerformActionRspExt(panelId)
            {
                Success = true,
            };
            switch (actionId)
            {
                case "AddRemoveParameter":
                    // A non-list argument becomes null through the as-cast and is passed on as the
                    // parameter order for the dialog.
                    List<string> listOfParameters = arguments as List<string>;
                    AddOrRemoveParameters(listOfParameters);
                    break;
                case "RemoveParameterFromGroup":
                    string parameterId = arguments.ToString();
                    RemoveParameterFromGroup(parameterId);
                    break;
            }
            return response;
        }

        /// <summary>
        /// Wraps a single info event addressed to this panel and pushes it to the HMI.
        /// </summary>
        protected void SendInfoToHmi(string infoId, object newValue)
        {
            EventInfo eventInfo = new EventInfo(PanelId) { InfoId = infoId, Value = newValue };
            NotifyHMIEventOccured(new UiEventMessage[] { eventInfo });
        }

        /// <summary>
        /// Uses the same service call as GetEditModeValue but in display mode. Unlike that method,
        /// a null attribute, an empty response or an exception gives an empty string rather than
        /// null.
        /// </summary>
        protected string GetDisplayModeValue(IAttribute attribute)
        {
            try
            {
                if (attribute == null)
                {
                    return string.Empty;
                }
                object[] hmiServiceResponse = Kernel.ServicesManager.ExecuteInternalService(ParametersManagerServices, PMServicesType.DisplayValue, attribute);
                if (hmiServiceResponse != null && hmiServiceResponse.Length > 0 && hmiServiceResponse[0] != null)
                {
                    return hmiServiceResponse[0].ToString();
                }
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Resolves the parameter by full path in the device parameter model and returns one of the
        /// six recognised attributes. Any other name, an empty path, a missing parameter or an
        /// exception gives null.
        /// </summary>
        protected IAttribute GetAttribute(string parameterFullPath, string attributeName)
        {
            try
            {
                if (string.IsNullOrEmpty(parameterFullPath))
                {
                    return null;
                }
                IParameter parameter = DevicePmInstance.GetElement(parameterFullPath) as IParameter;
                switch (attributeName)
                {
                    case "Value":
                        return parameter?.GetAttribute("Value");
                    case "editing":
                        return parameter?.GetAttribute("editing");
                    case "AssignedValues":
                        return parameter?.GetAttribute("AssignedValues");
                    case "Activated":
                        return parameter?.GetAttribute("Activated");
                    case "AnalogValue":
                        return parameter?.GetAttribute("AnalogValue");
                    case "Hidden":
                        return parameter?.GetAttribute("Hidden");
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Offline when a connected attribute exists and its text is not ONLINE; otherwise online
        /// only if a synchronized attribute exists and reads YES. Example: no connected attribute
        /// and synchronized YES give true, while connected OFFLINE gives false whatever
        /// synchronized says.
        /// </summary>
        protected bool IsOnline
        {
            get
            {
                if (connectedAttribute != null && !connectedAttribute.AsString().Equals("ONLINE"))
                {
                    return false;
                }
                return synchronizedAttribute != null && string.Equals(synchronizedAttribute.AsString(), "YES");
            }
        }

        protected void RegisterLink(object objectId, string globalDataPath)
        {
            Linker.RegisterLink(objectId, globalDataPath);
        }

        protected void UnRegisterLink(object objectToUnlink)
        {
            Linker.UnRegisterLink(objectToUnlink);
        }

        /// <summary>
        /// Unhooks visibility tracking first, then tells the HMI which parameter left: its Mnemo
        /// value when that attribute exists, otherwise its Id.
        /// </summary>
        protected virtual void OnParameterRemoved(IGroup group, IParameter parameter)
        {
            try
            {
                RemoveParameter(parameter);
                string parameterId = parameter.GetAttribute("Mnemo") != null ? parameter.GetAttributeValue("Mnemo") : parameter.Id;
                SendInfoToHmi("RemoveParameter", parameterId);
            }
            catch (Exception)
            {
            }
        }

        protected virtual void OnParameterAdded(IGroup group, IParameter parameter)
        {
            try
            {
                // Nothing is sent when GetParameterControlInfo yields null or the build throws.
                ParamControlInfo paramControlInfo = CreateOrUpdateParameterControlInfo(parameter);
                if (paramControlInfo != null)
                {
                    SendInfoToHmi("AddParameter", paramControlInfo);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs the steps in a fixed order: obtain the info, fill its fields, subscribe attributes,
        /// then set its value. Registration reads the flag that the earlier steps may set, so it
        /// must follow them. A null info skips every step, and an exception returns whatever info
        /// was obtained.
        /// </summary>
        protected virtual ParamControlInfo CreateOrUpdateParameterControlInfo(IParameter parameterObj)
        {
            ParamControlInfo paramControlInfo = null;
            try
            {
                IsNewParameterAdded = false;
                paramControlInfo = GetParameterControlInfo(parameterObj);
                if (paramControlInfo != null)
                {
                    InitializeOrUpdateParameterControlInfo(parameterObj, paramControlInfo);
                    RegisterAttributesForNotification(paramControlInfo, parameterObj, IsNewParameterAdded);
                    SetControlInfoValue(paramControlInfo, parameterObj);
                }
            }
            catch (Exception)
            {
            }
            return paramControlInfo;
        }

        protected virtual void SetControlInfoValue(ParamControlInfo paramControlInfo, IParameter parameter)
        {
        }

        /// <summary>
        /// Subscribes the Hidden attribute only when the flag marks the parameter as newly added; a
        /// call with the flag false adds no handler.
        /// </summary>
        protected virtual void RegisterAttributesForNotification(ParamControlInfo controlInfo, IParameter parameterObj, bool isParameterAdded)
        {
            if (isParameterAdded)
            {
                IExtendedAttribute hiddenAttribute = parameterObj.GetAttribute("Hidden");
                if (hiddenAttribute != null)
                {
                    hiddenAttribute.ValueChanged += ParameterVisibilityChanged;
                }
            }
        }

        /// <summary>
        /// The base version always creates a new info and never sets IsNewParameterAdded.
        /// </summary>
        protected virtual ParamControlInfo GetParameterControlInfo(IParameter parameter)
        {
            return new ParamControlInfo();
        }

        /// <summary>
        /// Copies the Mnemo, path, long label and displayed max, min and factory values, using
        /// empty strings where an attribute is missing. IsParameterHidden changes only when a
        /// Hidden attribute exists and its value parses as a boolean; otherwise the previous
        /// setting is kept.
        /// </summary>
        protected virtual void InitializeOrUpdateParameterControlInfo(IParameter parameter, ParamControlInfo controlInfo)
        {
            try
            {
                controlInfo.Code = parameter.GetAttribute("Mnemo") != null ? parameter.GetAttributeValue("Mnemo") : string.Empty;
                controlInfo.ParameterFullPath = parameter.Path;
                controlInfo.LongLabel = parameter.GetAttributeValue("LongLabel") != null ? parameter.GetAttributeValue("LongLabel") : string.Empty;
                controlInfo.MaxValue = parameter.GetAttributeValue("DisplayedMaxValue") != null ? parameter.GetAttributeValue("DisplayedMaxValue") : string.Empty;
                controlInfo.MinValue = parameter.GetAttributeValue("DisplayedMinValue") != null ? parameter.GetAttributeValue("DisplayedMinValue") : string.Empty;
                controlInfo.FactoryValue = parameter.GetAttributeValue("DisplayedFactoryValue") != null ? parameter.GetAttributeValue("DisplayedFactoryValue") : string.Empty;
                bool isHidden;
                if (parameter.GetAttribute("Hidden") != null && bool.TryParse(parameter.GetAttributeValue("Hidden"), out isHidden))
                {
                    controlInfo.IsParameterHidden = isHidden;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Counterpart of RegisterAttributesForNotification: it detaches the visibility handler
        /// from the Hidden attribute.
        /// </summary>
        protected virtual void RemoveParameter(IParameter parameter)
        {
            IExtendedAttribute hiddenAttribute = parameter.GetAttribute("Hidden");
            if (hiddenAttribute != null)
            {
                hiddenAttribute.ValueChanged -= ParameterVisibilityChanged;
            }
        }

        /// <summary>
        /// InitializeModel uses this configuration name together with GatingOffActivated to reach
        /// the gating-off Value attribute.
        /// </summary>
        protected virtual string UiManagementConfiguration
        {
            get { return "UIManagement"; }
        }

        protected virtual string GatingOffActivated
        {
            get { return "GatingOffActivated"; }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// A missing subtitle is sent as an empty string, whereas GetPanelHeader sends a missing
        /// title as null.
        /// </summary>
        private string GetSubPanelHeader()
        {
            if (string.IsNullOrEmpty(subTitle))
            {
                return string.Empty;
            }
            return subTitle;
        }

        private string GetPanelHeader()
        {
            if (string.IsNullOrEmpty(headerTitle))
            {
                return null;
            }
            return headerTitle;
        }

        /// <summary>
        /// Resolves the possible group and flattens its parameters into DictOfSupportedParameters,
        /// then resolves the selected group and subscribes to its add and remove events. It depends
        /// on DevicePmInstance and on the names set by ReadPanelConfiguration, so it runs after
        /// that method.
        /// </summary>
        private void PopulateParameterGroups()
        {
            if (DevicePmInstance == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(possibleParameterGrpName))
            {
                PossibleParameterGroup =
                    DevicePmInstance.GetElement(possibleParameterGrpName) as IGroup;
                if (PossibleParameterGroup != null)
                {
                    DictOfSupportedParameters = new Dictionary<string, IParameter>();
                    PopulateSupportedListOfParameters(PossibleParameterGroup);
                }
            }
            if (string.IsNullOrEmpty(selectedParameterGrpName))
            {
                return;
            }
            SelectedParameterGroup =
                DevicePmInstance.GetElement(selectedParameterGrpName) as IGroup;
            if (SelectedParameterGroup == null)
            {
                return;
            }
            SelectedParameterGroup.OnParameterAdded += OnParameterAdded;
            SelectedParameterGroup.OnParameterRemoved += OnParameterRemoved;
        }

        /// <summary>
        /// Walks the group depth first, adding a group's parameters before recursing into its
        /// subgroups, and the first parameter seen for an Id wins. Parameters are taken only when
        /// GetParameters returns a List&lt;IParameter&gt;. DictOfSupportedParameters must already
        /// exist. An exception ends the walk of that group only, because each recursive call has
        /// its own catch.
        /// </summary>
        protected void PopulateSupportedListOfParameters(IGroup group)
        {
            try
            {
                if (group.GetParameters() is List<IParameter> listOfParams)
                {
                    foreach (IParameter param in listOfParams)
                    {
                        if (!DictOfSupportedParameters.ContainsKey(param.Id))
                        {
                            DictOfSupportedParameters.Add(param.Id, param);
                        }
                    }
                }
                foreach (IGroup innerGroup in group.GetSubgroups())
                {
                    PopulateSupportedListOfParameters(innerGroup);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Loads the panel's XML configuration from the GUI manager. For each tag it reads the
        /// first element's attributes: dataSource for the two group names and label for the title
        /// and subtitle. A missing tag leaves its field untouched, and a missing or empty
        /// configuration returns before anything is read, including the subclass hook.
        /// </summary>
        private void ReadPanelConfiguration()
        {
            string possibleParamGrpTag = "PossibleParameters";
            string selectedParamGrpTag = "SelectedParameters";
            string tileTag = "Title";
            string subtitleTag = "SubTitle";
            string dataSourceTag = "dataSource";
            string labelTag = "label";

            // Only the first element with each tag name is used.
            int tagInnerTextIndex = 0;
            XmlDocument xmlConfigurationDoc = new XmlDocument();

            string panelConfiguration = kernel.ElementsProvider.GetElement<GUIManagerBrick>(kernel.DomainId + "#GUIModule#GUIModule.CD.GUIManager")?.
                GetPanelData(panelId)?.Configuration;
            if (string.IsNullOrEmpty(panelConfiguration))
            {
                return;
            }

            xmlConfigurationDoc.InnerXml = panelConfiguration;

            XmlAttributeCollection PossGrpAttrCollection = xmlConfigurationDoc.GetElementsByTagName(possibleParamGrpTag)[tagInnerTextIndex]?.Attributes;
            if (PossGrpAttrCollection != null)
            {
                possibleParameterGrpName = PossGrpAttrCollection[dataSourceTag]?.Value;
            }

            XmlAttributeCollection paramGrpAttrCollection = xmlConfigurationDoc.GetElementsByTagName(selectedParamGrpTag)[tagInnerTextIndex]?.Attributes;
            if (paramGrpAttrCollection != null)
            {
                selectedParameterGrpName = paramGrpAttrCollection[dataSourceTag]?.Value;
            }

            XmlAttributeCollection titleAttrCollection = xmlConfigurationDoc.GetElementsByTagName(tileTag)[tagInnerTextIndex]?.Attributes;
            if (titleAttrCollection != null)
            {
                headerTitle = titleAttrCollection[labelTag]?.Value;
            }

            XmlAttributeCollection subtitleAttrCollection = xmlConfigurationDoc.GetElementsByTagName(subtitleTag)[tagInnerTextIndex]?.Attributes;
            if (subtitleAttrCollection != null)
            {
                subTitle = subtitleAttrCollection[labelTag]?.Value;
            }

            // Runs last, so the base fields are already set when a subclass reads further groups
            // from the same document.
            GetAdditionalParameterGroup(xmlConfigurationDoc);
        }

        protected virtual void GetAdditionalParameterGroup(XmlDocument xmlConfigurationDoc)
        {
        }

        /// <summary>
        /// The order of steps is required. The models must be resolved before the gating-off lookup
        /// and group population, and ReadPanelConfiguration must run before PopulateParameterGroups
        /// because it sets the group names. Device parameters come from the device brick's
        /// ParametersManager, while DeviceModel comes from a separate parameters manager brick.
        /// </summary>
        private void InitializeModel()
        {
            string deviceBrickInstancePath = "DEV#Drive#DeviceModule.DD.Device";
            string pmPath = "DEV#Drive#DeviceModule.CD.ParameterModel";
            string _fmPath = "#FunctionModule#FunctionModule.DD.UserFunctions";

            DeviceBrickInstance =
                kernel.ElementsProvider.GetElement<RENLAVO.SysDev.Architecture.DeviceBrick>(
                kernel.DomainId + "#" + deviceBrickInstancePath);
            DevicePmInstance = DeviceBrickInstance?.ParametersManager;
            EnvirementPm = Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + "#" + extraDataPmPath);
            FunctionsManagerBrick = kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(
                                    kernel.DomainId + _fmPath);

            ParametersManagerBrick model = Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + "#" + pmPath);
            DeviceModel = model.GetModel("DeviceParameters");

            DictParameterControlInfo = new Dictionary<string, ParamControlInfo>();

            gatingOffStatus = DeviceModel?.GetConfiguration(UiManagementConfiguration)?.
                GetParameter(GatingOffActivated)?.GetAttribute("Value");
            if (gatingOffStatus != null)
            {
                gatingOffStatus.ValueChanged += GatingOffStatusChanged;
            }

            ReadPanelConfiguration();
            PopulateParameterGroups();
            SetObserverUser();
            InitializeSynchronizeAttribute();
        }

        /// <summary>
        /// Updates the mutable state of each setting control from the selected group's parameter
        /// with the same code. The whole dictionary is then sent to the HMI in one
        /// ApplyGatingOffStatus event.
        /// </summary>
        private void GatingOffStatusChanged(object sender, IAttribute attribute)
        {
            gatingOffStatus?.AsBoolean();
            foreach (KeyValuePair<string, ParamControlInfo> entry in DictParameterControlInfo)
            {
                if (entry.Value is SettingParamControlInfo settingParameterInfo)
                {
                    // The base InitializeOrUpdateParameterControlInfo fills Code from Mnemo, which
                    // is the key used to look up the parameter here.
                    SetMutableProperty(entry.Value, SelectedParameterGroup.GetParameter(settingParameterInfo.Code));
                }
            }
            SendInfoToHmi("ApplyGatingOffStatus", DictParameterControlInfo);
        }

        protected virtual void SetMutableProperty(ParamControlInfo controlInfoObj, IParameter parameterObj)
        {
        }

        /// <summary>
        /// Handles changes to Hidden attributes: the owning parameter is the attribute's Parent,
        /// and the HMI receives its Id and the new hidden flag as a two-element array.
        /// </summary>
        protected void ParameterVisibilityChanged(object sender, IAttribute attribute)
        {
            try
            {
                IParameter parameterObj = attribute.Parent as IParameter;
                if (parameterObj != null)
                {
                    SendInfoToHmi("ApplyVisibilityChange", new object[] { parameterObj.Id, attribute.AsBoolean() });
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Connection changes go through the same overridable handler as synchronization changes,
        /// so one override reacts to both.
        /// </summary>
        private void OnConnectedAttributeChanged(object sender, IAttribute attribute)
        {
            OnSynchronizeAttributeChanged(sender, attribute);
        }

        protected virtual void OnSynchronizeAttributeChanged(object sender, IAttribute attribute)
        {
        }

        private DtmMode GetDtmMode()
        {
            return Kernel.DtmMode;
        }

        /// <summary>
        /// Builds the full user-level attribute path under the extra-data model. The flag is set
        /// only to true, and only when the level text equals observer exactly.
        /// </summary>
        private void SetObserverUser()
        {
            string userLevelAttribute = "MDL#Environment|CFG#ProjectInformation|PRM#UserInformation|ATB#UserLevel";
            string observerParameter = "observer";
            IAttribute attribute = ElementPath.GetAttribute(Kernel.DomainId + "#" + extraDataPmPath + "|" + userLevelAttribute, Kernel);
            if (attribute != null && string.Equals(attribute.AsString(), observerParameter))
            {
                UserIsObserver = true;
            }
        }

        /// <summary>
        /// Opens the parameter selection dialog with the possible and selected group ids and the
        /// given order, allowing internal parameters. When the dialog is unavailable, nothing
        /// happens.
        /// </summary>
        private void AddOrRemoveParameters(List<string> paramsInOrder)
        {
            if (FunctionsManagerBrick.IsDisplayComplexDialogBoxAvailable(parameterSelectionDialog))
            {
                ParameterSelectionDialogSettings dialogSettings = new ParameterSelectionDialogSettings(PossibleParameterGroup.Id,
                                                        SelectedParameterGroup.Id,
                                                        paramsInOrder)
                {
                    AllowInternalParameters = true
                };
                FunctionsManagerBrick.DisplayComplexDialogBox(parameterSelectionDialog, dialogSettings);
            }
        }

        /// <summary>
        /// Removes the parameter by id from the selected group; no HMI message is sent from this
        /// method.
        /// </summary>
        private void RemoveParameterFromGroup(string parameterId)
        {
            SelectedParameterGroup.RemoveParameter(parameterId);
        }

        #endregion
    }
}
