/*
 * Runs the scope window. It builds five sub-controllers (channel, trigger, settings, capture and
 * trace) over data objects taken from the service manager, tracks whether the slow or fast scope
 * is active, and sends state changes to the HMI as named SendInfoToHMI messages. It also loads and
 * saves scope configuration XML files, resolving each channel and trigger parameter against the
 * device model of the scope being read, and it imports and exports traces and trace images. The
 * shared state lives in scopeConfiguration, which holds both scopes, the active scope type, the
 * channel link list and the trace data. The device parameter service must be switched to a scope
 * before any parameter lookup for that scope. A file load therefore resets the slow scope, reads
 * it, resets the fast scope, reads it, and finally selects the scope type stored in the file.
 */
namespace ScopeGUI.Controller
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics;
    using System.Globalization;
    using System.Xml;
    using GUILibraryInterfaces.DialogBox;
    using ScopeGUI.Architecture;
    using ScopeGUI.Architecture.ScopeModel;
    using ScopeGUI.IView;
    using ScopeGUI.ScopeData;
    using ScopeGUI.Services;
    using RENLAVO.FM;
    using Syncfusion.XlsIO;
    using System.IO;
    using System.Drawing.Imaging;

    /// <summary>
    /// Uses kernel, scopeGUIBrick and funcModelId, which the constructor fills in. It relays HMI
    /// traffic through SendInfoToHMI and SendInfoToHMIAsync, and the message names it passes
    /// ("ReloadData", "RemoveChannel", "SetScopeType" and the rest) must match what the view
    /// handles.
    /// </summary>
    public class ScopeController : Controller<IScopeView>
    {
        /// <summary>
        /// Source of the slow, fast and active scope capabilities, the root device model used for
        /// parameter lookups, and the active scope switch. Its OnChanged event is wired to
        /// DeviceParameterService_OnChanged in the constructor.
        /// </summary>
        private readonly IDeviceParameterService iDeviceParameterService;
        /// <summary>
        /// Holds both scopes, the active scope type, the channel link list, the trace data list,
        /// the FFT settings and the enum lists used to decode trigger values. Nearly every method
        /// here reads or writes it.
        /// </summary>
        private readonly IScopeConfiguration scopeConfiguration;
        /// <summary>
        /// Replaced with the preferences read from the file after each successful configuration
        /// load. Saving builds its own preference object and does not read this field.
        /// </summary>
        private UserPreference userPreferenceData;
        /// <summary>
        /// Used only by GetControlType, to get the possible enum values and the display value of a
        /// setting parameter's edit attribute.
        /// </summary>
        private ScopeParameterManagerService parameterManagerService;

        /// <summary>
        /// Parameter Manager Brick identifier.
        /// </summary>
        private const string ParameterManagerBrickPath = "DEV#Drive#DeviceModule.CD.ParameterModel";
        /// <summary>
        /// Static, so all instances share it. Every GetChannelParamInfo call overwrites it, and it
        /// becomes null when the parameter model or its "RAM" configuration can't be resolved.
        /// </summary>
        private static ParametersManager.Valorizations.Configurations.IConfiguration ramConfiguration;

        /// <summary>
        /// Absolute path of the configuration schema, built in the constructor by joining the
        /// application data folder with _ScopeConfigSchemaPath.
        /// </summary>
        private readonly string scopeConfigurationFileSchemaPath;
        private const string _ScopeConfigSchemaPath = ".\\Schemas\\DtmFmk\\DeviceDomain\\ScopeGUI\\ScopeConfig.xsd";
        
        /// <summary>
        /// Gets the channel data.
        /// </summary>
        /// <value>The channel data.</value>
        public ScopeGUI.ScopeData.ChannelData ChannelData { get; private set; }

        /// <summary>
        /// Cache for the active scope type. The SelectedScopeType getter refreshes it from the
        /// configuration, and ResetScope writes it directly.
        /// </summary>
        private ScopeCommon.ScopeType selectedScopeType;

        /// <summary>
        /// Gets the capture data.
        /// </summary>
        /// <value>The capture data.</value>
        public ScopeGUI.ScopeData.CaptureData CaptureData { get; private set; }

        /// <summary>
        /// Gets the settings data.
        /// </summary>
        /// <value>The settings data.</value>
        public ScopeGUI.ScopeData.SettingsData SettingsData { get; private set; }

        /// <summary>
        /// Gets the trigger data.
        /// </summary>
        /// <value>The trigger data.</value>
        public ScopeGUI.ScopeData.TriggerData TriggerData { get; private set; }

        /// <summary>
        /// Gets or sets the device model.
        /// </summary>
        /// <value>The device model.</value>
        private ParametersManager.Valorizations.Model.IModel DeviceModel { get; set; }

        /// <summary>
        /// Starts as ParameterValue, so ValidateModification asks the parameters manager service on
        /// the very first call. Only NoModification skips that call.
        /// </summary>
        private KernelInterfaces.Techno.TypeOfDatasetChange _typeOfDataChanged = KernelInterfaces.Techno.TypeOfDatasetChange.ParameterValue;
        /// <summary>
        /// The order matters. The brick is checked and stored and the kernel is set first, then the
        /// services are fetched, then the data objects are created, and only then are the
        /// sub-controllers built around them. Each sub-controller receives the kernel set here. A
        /// null brick throws ArgumentNullException, whose parameter name is taken from a resource
        /// string.
        /// </summary>
        public ScopeController(ScopeGUIBrick scopeGUIBrick, ScopeGUI.Services.ServiceManager servicesManager)
            : base(servicesManager)
        {
            if (scopeGUIBrick == null)
            {
                throw new ArgumentNullException(Properties.Resources.Exception_NullArgs);
            }
            
            this.scopeGUIBrick = scopeGUIBrick;
            funcModelId = scopeGUIBrick.FunctionsModelId;
            // Must run before the sub-controllers are created, because each of them is handed the
            // kernel field through SetKernel below.
            SetKernel(scopeGUIBrick.Kernel);
            this.iDeviceParameterService = servicesManager.GetService<IDeviceParameterService>();
            // From here on, any device parameter change triggers stray-channel removal and a full
            // HMI reload.
            this.iDeviceParameterService.OnChanged += DeviceParameterService_OnChanged;
            this.scopeConfiguration = servicesManager.GetService<IScopeConfiguration>();

            // Each data object and sub-controller gets the same servicesManager, so all of them
            // resolve services from one registry.
            this.parameterManagerService = servicesManager.GetService<ScopeParameterManagerService>();
            this.ChannelData = new ScopeGUI.ScopeData.ChannelData(servicesManager);
            this.SettingsData = new ScopeGUI.ScopeData.SettingsData(servicesManager);
            this.TriggerData = new ScopeGUI.ScopeData.TriggerData(servicesManager);
            this.CaptureData = new ScopeGUI.ScopeData.CaptureData(servicesManager);

            // Each sub-controller is paired with the data object of the same kind. TraceController
            // is the only one built without a data object.
            this.CaptureDataController = new CaptureDataController(this.CaptureData, servicesManager);
            this.CaptureDataController.SetKernel(kernel);

            this.SettingsController = new SettingsController(this.SettingsData, servicesManager);
            this.SettingsController.SetKernel(kernel);

            this.TraceController = new TraceController(servicesManager);
            this.TraceController.SetKernel(kernel);

            this.ChannelController = new ChannelController(this.ChannelData, servicesManager);
            this.ChannelController.SetKernel(kernel);

            this.TriggerController = new TriggerController(this.TriggerData, servicesManager);
            this.TriggerController.SetKernel(kernel);

            //Store the full path of the schema relative to the application folder
            //Kernel.GetFullAbsoluteDataPath(null, "") returns the application folder absolute path
            scopeConfigurationFileSchemaPath = System.IO.Path.Combine(scopeGUIBrick.Kernel.GetFullAbsoluteDataPath(null, ""), _ScopeConfigSchemaPath);
        }

        /// <summary>
        /// Whenever the device parameters change, stray channels are dropped before the HMI
        /// reloads, so the view never shows a channel whose parameter is gone.
        /// </summary>
        private void DeviceParameterService_OnChanged(object sender)
        {
            
            RemoveAnyStrayChannels();
            SendInfoToHMI("ReloadData", true);

        }

        /// <summary>
        /// Walks ChannelLinkList by index. Each link that has parameter info is compared by device
        /// name and path against the active scope's channels that have parameter info. For example,
        /// with a link on device "D1", path "P", and active channels holding only "D1"/"Q", the
        /// link is stray, its live traces become None, and the HMI gets RemoveChannel with the
        /// link's Id. Links without parameter info are left alone.
        /// </summary>
        private void RemoveAnyStrayChannels()
        {
            
            // Only channels that currently have device parameter info count as modeled; links
            // whose parameter is not in this set are stray.
            List<ChannelInfo> modeledDeviceParamList = scopeConfiguration.ActiveScope.Channels.FindAll(delegate(ChannelInfo c)
            {
                if (c.ChannelParamInfo != null)
                {
                    return true;
                }
                return false;
            });
            
            // ChannelLinkList.Count is read again on every pass. The loop only changes trace types
            // and never the list, so the index walks each link exactly once.
            int channelIdx = 0;
            
            while (channelIdx < scopeConfiguration.ChannelLinkList.Count)
            {

                if (scopeConfiguration.ChannelLinkList[channelIdx].ChannelParamInfo != null)
                {
                    // A modeled channel without ChannelParamInfo counts as a match, so in that
                    // case the link is never treated as stray.
                    if (modeledDeviceParamList.Find(delegate(ChannelInfo c)
                    {
                        if (c.ChannelParamInfo != null)
                            return c.DeviceName == scopeConfiguration.ChannelLinkList[channelIdx].ChannelParamInfo.DeviceName &&
                                c.ParameterPath == scopeConfiguration.ChannelLinkList[channelIdx].ChannelParamInfo.Path;

                        else
                            return true;
                    }) == null)
                    {
                        // RemoveChannel is sent once for each trace that gets cleared. A stray
                        // channel with two live traces therefore sends the same channel Id twice.
                        for (int traceIdx = 0; traceIdx < scopeConfiguration.ChannelLinkList[channelIdx].Traces.Count; traceIdx++)
                        {
                            // Only live traces are cleared, and only while the channel's first
                            // trace holds no data. The test reads Traces[0] on every pass, not the
                            // current trace.
                            if (scopeConfiguration.ChannelLinkList[channelIdx].Traces[traceIdx] != null &&
                                scopeConfiguration.ChannelLinkList[channelIdx].Traces[0].Data.Count == 0 &&
                                scopeConfiguration.ChannelLinkList[channelIdx].Traces[traceIdx].Type == ScopeCommon.TraceType.Live)
                            {
                                scopeConfiguration.ChannelLinkList[channelIdx].Traces[traceIdx].Type = ScopeCommon.TraceType.None;
                                SendInfoToHMI("RemoveChannel", scopeConfiguration.ChannelLinkList[channelIdx].Id);
                            }
                        }                        
                    }
                }
                channelIdx++;
            }
        }

        /// <summary>
        /// Reads the fast scope's capabilities directly, whichever scope is currently active.
        /// </summary>
        public bool FastScopeSupported
        {
            get { return iDeviceParameterService.FastScopeCapabilities.ScopeTypeSupported; }
        }

        /// <summary>
        /// Reads the slow scope's capabilities directly, whichever scope is currently active.
        /// </summary>
        public bool SlowScopeSupported
        {
            get { return iDeviceParameterService.SlowScopeCapabilities.ScopeTypeSupported; }
        }

        /// <summary>
        /// The getter always returns ActiveScopeType from the configuration and copies it into the
        /// cached field. The setter compares against the cache, so after an outside change a set of
        /// the same value becomes a no-op.
        /// </summary>
        public ScopeCommon.ScopeType SelectedScopeType 
        {
            get
            {
                if (this.selectedScopeType != this.scopeConfiguration.ActiveScopeType)
                {
                    this.selectedScopeType = this.scopeConfiguration.ActiveScopeType;
                }
                return this.scopeConfiguration.ActiveScopeType;
            }
            private set
            {
                if (this.selectedScopeType != value)
                {
                    this.selectedScopeType = value;
                    // The device service is switched before the configuration, so capability
                    // lookups match the new scope type.
                    this.iDeviceParameterService.SetActiveScope(this.selectedScopeType);
                    this.scopeConfiguration.ActiveScopeType = this.selectedScopeType;
                   
                }
            }
        }

        /// <summary>
        /// After validation and user confirmation, the setter switches the device service and the
        /// configuration. The HMI is then told asynchronously, and the menu check marks are flipped
        /// through SetMenuCheckedState. If the slow scope is already active, nothing happens.
        /// </summary>
        public void SelectSlowScope()
        {
            // Changing the scope type first needs pending parameter edits to pass validation; if
            // they don't, nothing changes.
            if(!ValidateModification())
                return;

            // check if channel has trace else no ask confirmation
            if (this.SelectedScopeType != ScopeCommon.ScopeType.Slow)
            {
                if (AskUserConfirmationOnTypeChange())
                {
                    // Assigned before CaptureSupported is read a few lines below, so the capture
                    // menu state reflects the capabilities of the newly active scope.
                    this.SelectedScopeType = ScopeCommon.ScopeType.Slow;
                    SendInfoToHMIAsync("ScopeTypeChanged", this.selectedScopeType);
                    this.SetMenuCheckedState("ScopeSlowService", true);
                    this.SetMenuCheckedState("ScopeFastService", false);
                    this.SetMenuCheckedState("ScopeCaptureDataService", CaptureSupported);
                }
                else
                {
                    // When the user declines, the HMI is told to select the other type again, so
                    // its selector goes back to the current scope.
                    SendInfoToHMIAsync("ScopeTypeSelection", ScopeCommon.ScopeType.Fast);
                }
            }
        }

        /// <summary>
        /// Follows the same flow as SelectSlowScope, but it sets the function states directly on
        /// the brick's function manager. The capture item's "Status.enabled" gets "True" or "False"
        /// as text, formatted with the invariant culture.
        /// </summary>
        public void SelectFastScope()
        {
            if (!ValidateModification())
                return;

            // check if channel has trace else no ask confirmation
            if (this.SelectedScopeType != ScopeCommon.ScopeType.Fast)
            {
                if (AskUserConfirmationOnTypeChange())
                {
                    // The setter must run before CaptureSupported is formatted for the capture
                    // function state, so the value comes from the fast scope's capabilities.
                    this.SelectedScopeType = ScopeCommon.ScopeType.Fast;
                    SendInfoToHMIAsync("ScopeTypeChanged", this.selectedScopeType);
                    this.scopeGUIBrick.functionManager.ChangeFunctionState(this.funcModelId, "ScopeFastService", "Status.checked", "true");
                    this.scopeGUIBrick.functionManager.ChangeFunctionState(this.funcModelId, "ScopeSlowService", "Status.checked", "false");
                    this.scopeGUIBrick.functionManager.ChangeFunctionState(this.funcModelId, "ScopeCaptureDataService", "Status.enabled", this.CaptureSupported.ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    SendInfoToHMIAsync("ScopeTypeSelection", ScopeCommon.ScopeType.Slow);
                }
            }
        }

        /// <summary>
        /// Returns true when there is nothing to lose or when the user answers Yes. Both scope
        /// selectors call it only when the type would actually change.
        /// </summary>
        private bool AskUserConfirmationOnTypeChange()
        {
            bool _Result = true;
            // The user is asked only when a channel holds a trace with data; with no trace the
            // change goes ahead without a prompt.
            if (HasTrace)
            {
                // The dialog service is pointed at this kernel before the dialog is shown, as it
                // is before most dialogs in this class.
                ScopeGUI.Services.DialogService.SetResource(this.kernel);

                List<string> listMessages = new List<string>();
                listMessages.Add(ScopeGUI.Properties.Resources.USER_CONFIRMATION_ON_TYPE_CHANGE);
                // The dialog defaults to No, so closing it without a choice keeps the current
                // scope type.
                _Result = (ScopeGUI.Services.DialogService.DisplayMessageDialogBox(new MsgConf(RENLAVO.FM.MsgIco.MsgIco_Warning, RENLAVO.FM.MsgStyle.MsgStyle_YesNo, RENLAVO.FM.MsgBt.MsgBt_No, ScopeGUI.Properties.Resources.USER_CONFIRMATION_ON_TYPE_CHANGE_TITLE), this.kernel, listMessages) == RENLAVO.FM.MsgBt.MsgBt_Yes);
            }

            return _Result;
        }

        public bool CaptureSupported
        {
            get
            {
                // With no active scope capabilities, every capability flag reads as false.
                if (iDeviceParameterService.ActiveScopeCapabilities == null)
                    return false;
                
                return iDeviceParameterService.ActiveScopeCapabilities.CaptureDataSupported;
            }
        }
        /// <summary>
        /// Uses the same null rule as CaptureSupported. The value follows whichever scope the
        /// device service has active, so it changes after every scope switch or ResetScope.
        /// </summary>
        public bool ForceTriggerSupported
        {
            get
            {
                if (iDeviceParameterService.ActiveScopeCapabilities == null)
                    return false;

                return iDeviceParameterService.ActiveScopeCapabilities.ForceTriggerSupported;
            }
        }
        public bool TriggerDisableSupported
        {
            get
            {
                if (iDeviceParameterService.ActiveScopeCapabilities == null)
                    return false;

                return iDeviceParameterService.ActiveScopeCapabilities.TriggerDisableSupported;
            }
        }
        public bool SupportedRemainingRecordingTime
        {
            get
            {
                if (iDeviceParameterService.ActiveScopeCapabilities == null)
                    return false;

                return iDeviceParameterService.ActiveScopeCapabilities.RemainingTimeSupported;
            }
        }

        public bool PerformanceCursorSupported
        {
            get
            {
                if (iDeviceParameterService.ActiveScopeCapabilities == null)
                    return false;

                return iDeviceParameterService.ActiveScopeCapabilities.PerformanceCursorSupported;
            }
        }

        public UserPreference UserPreferenceData
        {
            get { return this.userPreferenceData; }
            set { this.userPreferenceData = value; }
        }

        /// <summary>
        /// All five sub-controllers are created once in the constructor and can't be replaced from
        /// outside. SetBusinessPresenter and SetLoadingState pass calls on to each of them.
        /// </summary>
        public ChannelController ChannelController { get; private set; }
        public TriggerController TriggerController { get; private set; }
        public SettingsController SettingsController { get; private set; }
        public CaptureDataController CaptureDataController { get; private set; }
        public TraceController TraceController { get; private set; }

        /// <summary>
        /// Adds nothing to the base behavior when the view is attached.
        /// </summary>
        protected override void OnViewSet()
        {
            base.OnViewSet();
        }

        #region Save Scope Configuration Code

        #region Private methods

        /// <summary>
        /// A value that won't parse gives 0, because TryParse leaves its out value at the default.
        /// </summary>
        private static int GetInt(string value)
        {
            // For example, "120" gives 120, while "12px" or an empty string gives 0, so a bad
            // Width in the file becomes a width of 0.
            int i;
            int.TryParse(value, out i);
            return i;
        }

        /// <summary>
        /// The Slow and Fast sections are handled the same way; the scope type passed in decides
        /// which device model is searched for trigger parameters.
        /// </summary>
        private void GetTriggers(Triggers triggers, XmlNode node, ScopeCommon.ScopeType scopeType)
        {
            // Children with any other name are ignored. Slow and Fast trigger element names are
            // accepted in either section, and the scopeType argument, not the element name, picks
            // the device model.
            foreach (XmlNode node1 in node)
            {
                switch (node1.Name)
                {
                    case "SelectedDisplay":
                        // Enum.Parse is case-sensitive and throws on an unknown name. A missing
                        // "value" attribute throws NullReferenceException. OpenScopeConfiguration
                        // reports both as an invalid file.
                        triggers.SelectedDisplay = (ScopeCommon.TriggerType)this.GetEnumValue(typeof(ScopeCommon.TriggerType), node1.Attributes["value"].Value);
                        break;
                    case "SlowExpertTriggers":
                        this.GetExpertTrigger(triggers.Expert, node1, scopeType);
                        break;
                    case "SlowStandardTriggers":
                        this.GetStandardTrigger(triggers.Standard, node1, scopeType);
                        break;
                    case "FastExpertTriggers":
                        this.GetExpertTrigger(triggers.Expert, node1, scopeType);
                        break;
                    case "FastStandardTriggers":
                        this.GetStandardTrigger(triggers.Standard, node1, scopeType);
                        break;
                }
            }
        }

        /// <summary>
        /// Trigger1 elements fill TriggerList[0] and Trigger2 elements fill TriggerList[1]. Any
        /// child other than delay or filter is read as a condition whose element name is the
        /// condition Id.
        /// </summary>
        private void GetExpertTrigger(StandardExpertTrigger standardExpertTrigger, XmlNode triggerNode, ScopeCommon.ScopeType scopeType)
        {
            // SelectedMode is matched case-insensitively against FmkTriggerModeList. An Id that
            // isn't in the list leaves Mode null instead of failing.
            foreach (XmlNode node in triggerNode)
            {
                switch (node.Name)
                {
                    case "SelectedMode":
                        standardExpertTrigger.Mode = this.GetEnumDataObject(this.scopeConfiguration.FmkTriggerModeList, node.Attributes["value"].Value);
                        break;
                    // The four blocks below differ only in their element names and the TriggerList
                    // slot they fill. A change to one block has to be made in the others too, or
                    // slow and fast files will load differently.
                    case "SlowExpertTrigger1":
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            switch (childNode.Name)
                            {
                                case "SelectedDelay":
                                    // TriggerList must already hold at least two entries. If it is
                                    // shorter, the index throws and the load is reported as an
                                    // invalid file.
                                    standardExpertTrigger.TriggerList[0].Delay = GetDouble(childNode.Attributes["value"].Value);
                                    break;
                                case "SelectedFilter":
                                    standardExpertTrigger.TriggerList[0].Filter = GetDouble(childNode.Attributes["value"].Value);
                                    break;
                                default:
                                    AddCondition(childNode.Name, childNode, standardExpertTrigger.TriggerList[0], scopeType);
                                    break;
                            }
                        }
                        break;
                    case "SlowExpertTrigger2":
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            switch (childNode.Name)
                            {
                                case "SelectedDelay":
                                    standardExpertTrigger.TriggerList[1].Delay = GetDouble(childNode.Attributes["value"].Value);
                                    break;
                                case "SelectedFilter":
                                    standardExpertTrigger.TriggerList[1].Filter = GetDouble(childNode.Attributes["value"].Value);
                                    break;
                                default:
                                    AddCondition(childNode.Name, childNode, standardExpertTrigger.TriggerList[1], scopeType);
                                    break;
                            }
                        }
                        break;
                    case "FastExpertTrigger1":
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            switch (childNode.Name)
                            {
                                case "SelectedDelay":
                                    standardExpertTrigger.TriggerList[0].Delay = GetDouble(childNode.Attributes["value"].Value);
                                    break;
                                case "SelectedFilter":
                                    standardExpertTrigger.TriggerList[0].Filter = GetDouble(childNode.Attributes["value"].Value);
                                    break;
                                default:
                                    AddCondition(childNode.Name, childNode, standardExpertTrigger.TriggerList[0], scopeType);
                                    break;
                            }
                        }
                        break;
                    case "FastExpertTrigger2":
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            switch (childNode.Name)
                            {
                                case "SelectedDelay":
                                    standardExpertTrigger.TriggerList[1].Delay = GetDouble(childNode.Attributes["value"].Value);
                                    break;
                                case "SelectedFilter":
                                    standardExpertTrigger.TriggerList[1].Filter = GetDouble(childNode.Attributes["value"].Value);
                                    break;
                                default:
                                    AddCondition(childNode.Name, childNode, standardExpertTrigger.TriggerList[1], scopeType);
                                    break;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Has the same shape as GetExpertTrigger but uses the Standard element names. Both write
        /// into whichever StandardExpertTrigger the caller passes, Standard or Expert.
        /// </summary>
        private void GetStandardTrigger(StandardExpertTrigger standardExpertTrigger, XmlNode triggerNode, ScopeCommon.ScopeType scopeType)

        {
            foreach (XmlNode node in triggerNode)
            {
                switch (node.Name)
                {
                    case "SelectedMode":
                        standardExpertTrigger.Mode = GetEnumDataObject(this.scopeConfiguration.FmkTriggerModeList, node.Attributes["value"].Value);
                        break;
                    case "SlowStandardTrigger1":
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            switch (childNode.Name)
                            {
                                case "SelectedDelay":
                                    standardExpertTrigger.TriggerList[0].Delay = GetDouble(childNode.Attributes["value"].Value);
                                    break;
                                case "SelectedFilter":
                                    standardExpertTrigger.TriggerList[0].Filter = GetDouble(childNode.Attributes["value"].Value);
                                    break;
                                default:
                                    AddCondition(childNode.Name, childNode, standardExpertTrigger.TriggerList[0], scopeType);
                                    break;
                            }
                        }
                        break;
                    case "SlowStandardTrigger2":
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            switch (childNode.Name)
                            {
                                case "SelectedDelay":
                                    standardExpertTrigger.TriggerList[1].Delay = GetDouble(childNode.Attributes["value"].Value);
                                    break;
                                case "SelectedFilter":
                                    standardExpertTrigger.TriggerList[1].Filter = GetDouble(childNode.Attributes["value"].Value);
                                    break;
                                default:
                                    AddCondition(childNode.Name, childNode, standardExpertTrigger.TriggerList[1], scopeType);
                                    break;
                            }
                        }
                        break;
                    case "FastStandardTrigger1":
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            switch (childNode.Name)
                            {
                                case "SelectedDelay":
                                    standardExpertTrigger.TriggerList[0].Delay = GetDouble(childNode.Attributes["value"].Value);
                                    break;
                                case "SelectedFilter":
                                    standardExpertTrigger.TriggerList[0].Filter = GetDouble(childNode.Attributes["value"].Value);
                                    break;
                                default:
                                    AddCondition(childNode.Name, childNode, standardExpertTrigger.TriggerList[0], scopeType);
                                    break;
                            }
                        }
                        break;
                    case "FastStandardTrigger2":
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            switch (childNode.Name)
                            {
                                case "SelectedDelay":
                                    standardExpertTrigger.TriggerList[1].Delay = GetDouble(childNode.Attributes["value"].Value);
                                    break;
                                case "SelectedFilter":
                                    standardExpertTrigger.TriggerList[1].Filter = GetDouble(childNode.Attributes["value"].Value);
                                    break;
                                default:
                                    AddCondition(childNode.Name, childNode, standardExpertTrigger.TriggerList[1], scopeType);
                                    break;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// A condition Id unknown to this trigger makes the whole file invalid.
        /// </summary>
        private void AddCondition(string triggerId, XmlNode trigger1Node, ScopeGUI.Architecture.ScopeModel.TriggerData trigger, ScopeCommon.ScopeType scopeType)
        {
            // The condition must already exist in the trigger's Conditions list, and the file only
            // fills it in. For example, an element named "Cond3" on a trigger that only has
            // "Cond1" and "Cond2" aborts the load.
            TriggerCondition trigger1 = this.GetTriggerCondition(triggerId, trigger);
            if (trigger1 == null)
            {
                throw new InvalidScopeConfigFileException();
            }
            // Child elements are applied in file order, and elements with any other name are
            // ignored.
            foreach (XmlNode node in trigger1Node)
            {
                switch (node.Name)
                {
                    case "ParameterDeviceName":
                        trigger1.ParameterDeviceName = node.Attributes["value"].Value;
                        break;
                    case "ParameterPath":
                        trigger1.ParameterPath = node.Attributes["value"].Value;
                        // A condition with no path or no device name keeps no trigger parameter.
                        // ParameterDeviceName must come before ParameterPath in the file, or it is
                        // still empty when this check runs.
                        if (String.IsNullOrEmpty(trigger1.ParameterPath) || String.IsNullOrEmpty(trigger1.ParameterDeviceName))
                            continue;
                        TriggerParameterInfo sDTrigger =
                            (TriggerParameterInfo)Utility.GetParameterInfoFromDeviceModel<TriggerParameterInfo>(
                                this.iDeviceParameterService.RootDeviceModel,
                                scopeType,
                                trigger1.ParameterDeviceName,
                                trigger1.ParameterPath);
                        if (null != sDTrigger)
                        {
                            // A new TriggerParameterInfo is built from the model's values instead
                            // of keeping the instance the lookup returned.
                            TriggerParameterInfo temp1 = new TriggerParameterInfo(sDTrigger.Id, sDTrigger.Parameter, sDTrigger.ScopeMapping);
                            temp1.DeviceName = sDTrigger.DeviceName;
                            trigger1.TriggerParameter = temp1;
                        }
                        else
                        {
                            // A trigger parameter missing from the device model stops the load;
                            // the generic catch in OpenScopeConfiguration reports this as an
                            // invalid file.
                            throw new ParameterNotFoundException(trigger1.ParameterPath);
                        }
                        break;
                    case "Selected":
                        // GetBoolean turns any value other than "true" or "false" (case ignored)
                        // into false, so the condition is disabled.
                        trigger1.Enabled = GetBoolean(node.Attributes["value"].Value);
                        break;
                    case "Type":
                        // The cast lets a null through, so an unknown type Id leaves Type null
                        // rather than throwing.
                        trigger1.Type = (ScopeCommon.EnumDataObject)GetEnumDataObject(scopeConfiguration.FmkTriggerConditionTypeList, node.Attributes["value"].Value);
                        break;
                    case "LinkedWithCondition":
                        // The link type is skipped when the device defines no multi-condition
                        // links or the value is empty.
                        if (this.scopeConfiguration.FmkTriggerMultiConditionLinksList.Count == 0 || String.IsNullOrEmpty(node.Attributes["value"].Value))
                            continue;
                        trigger1.LinkType = (ScopeCommon.EnumDataObject)GetEnumDataObject(scopeConfiguration.FmkTriggerMultiConditionLinksList, node.Attributes["value"].Value);
                        break;
                    case "Value1":
                        trigger1.Value1 = node.Attributes["value"].Value;
                        break;
                    case "Value2":
                        trigger1.Value2 = node.Attributes["value"].Value;
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the first condition whose Id matches exactly, case included, or null when none
        /// does. AddCondition treats null as an invalid file.
        /// </summary>
        private TriggerCondition GetTriggerCondition(String triggerId, ScopeGUI.Architecture.ScopeModel.TriggerData trigger)
        {
            foreach (TriggerCondition c in trigger.Conditions)
            {
                if (c.Id.Equals(triggerId))
                {
                    return c;
                }
            }
            return null;
        }

        /// <summary>
        /// Enum.Parse also accepts a numeric string such as "1", even when no member has that
        /// value, and throws on an unknown name.
        /// </summary>
        private object GetEnumValue(Type type, string value)
        {
            return Enum.Parse(type, value);
        }

        /// <summary>
        /// Only non-empty paths move the index forward, so file entries and list slots can drift
        /// apart. An empty path clears the slot at the current index without advancing.
        /// </summary>
        private void GetChannels(List<ChannelInfo> list, XmlNode nodes, ScopeCommon.ScopeType scopeType)
        {
            // index points at the list slot the next non-empty entry will fill. For example,
            // entries "A", "", "B" put A in slot 0, clear slot 1, then put B in slot 1. A path
            // that can't be resolved at all still moves the index forward but leaves its slot
            // untouched.
            int index = 0;
            foreach (XmlNode node1 in nodes)
            {
                // A channel element missing either attribute throws NullReferenceException, and
                // the open is reported as an invalid file.
                String path = node1.Attributes["ParameterPath"].Value;
                String deviceName = node1.Attributes["ParameterDeviceName"].Value;
                if (!String.IsNullOrEmpty(path))
                {
                    ChannelParameterInfo temp = null;
                    temp = (ChannelParameterInfo)Utility.GetParameterInfoFromDeviceModel<ChannelParameterInfo>(
                                    this.iDeviceParameterService.RootDeviceModel,
                                    scopeType,
                                    deviceName,
                                    path);
                    // When the scope model can't resolve the parameter, a channel already present
                    // with the same path and device ends the whole method. Otherwise the RAM
                    // configuration is tried as a fallback.
                    if (temp == null)
                    {
                        //the scope database has been modified when a channel is loaded. check for the channel in the active scope list and 
                        //return the same without adding anything
                        foreach (ChannelInfo activeScopeChannel in scopeConfiguration.ActiveScope.Channels)
                        {
                            if (null != activeScopeChannel.ChannelParamInfo)
                                if (activeScopeChannel.ChannelParamInfo.Path?.Equals(path) == true)
                                    if (activeScopeChannel.ChannelParamInfo.DeviceName?.Equals(deviceName) == true)
                                        return;
                        }
                        // This fallback reads the parameter from the device's RAM configuration by
                        // its last path segment and ignores the scope type.
                        temp = GetChannelParamInfo(path, deviceName);
                    }
                    if (temp != null)
                    {
                        // The parameter is registered with ChannelController before the list slot
                        // below is filled, so the controller knows every channel the file loads.
                        ScopeCommon.ChannelParamControlInfo controlInfo = ConvertToChannelParamControllInfo(temp);
                        ChannelController.AddParameter(controlInfo);
                    }
                    if (temp != null)
                    {
                        // A file with more non-empty channel entries than the list has slots
                        // throws ArgumentOutOfRangeException here, which becomes an invalid-file
                        // error.
                        list[index].DeviceName = deviceName;
                        list[index].ParameterPath = path;
                        list[index].ChannelParamInfo = temp;
                    }
                    index++;
                }
                else
                {
                    // Clears only the parameter info. The slot keeps its old DeviceName and
                    // ParameterPath.
                    list[index].ChannelParamInfo = null;
                }
            }
        }

        /// <summary>
        /// Builds channel info from the RAM configuration of the device parameter model, using only
        /// the last '#' segment of the path. For example "A#B#Speed" looks up "Speed".
        /// </summary>
        public ChannelParameterInfo GetChannelParamInfo(string path, String deviceName)
        {
            // Every call resolves the parameter model again from the kernel. The element key is
            // the domain Id joined to ParameterManagerBrickPath with '#', so a domain "X" gives
            // "X#DEV#Drive#DeviceModule.CD.ParameterModel". A null kernel or a missing element
            // leaves DeviceModel and ramConfiguration null, and the method returns null.
            String domainName = kernel?.DomainId;
            DeviceModel = kernel?.ElementsProvider?.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(domainName + "#" + ParameterManagerBrickPath)?.GetModel("DeviceParameters");
            ramConfiguration = DeviceModel?.GetConfiguration("RAM");
            ChannelParameterInfo temp = null;
            // A path without '#' is used whole as the parameter name. A path ending in '#' gives
            // an empty name, and the lookup is skipped.
            string[] arr = path.Split('#');
            string paramName = arr[arr.Length - 1];
            // Can be null when servicesManager is null. The ChannelParameterInfo is then built
            // without an attribute mapping.
            DeviceScopeAttributeMapping attributeMapping = servicesManager?.GetService<DeviceScopeAttributeMapping>();
            if (ramConfiguration != null && !string.IsNullOrEmpty(paramName))
            {
                var p = ramConfiguration?.GetParameter(paramName);
                // The object is built only when GetParameter finds the parameter; otherwise callers
                // get null.
                if (p != null)
                {
                    temp = new ChannelParameterInfo(p?.Id, p, attributeMapping);
                    temp.DeviceName = deviceName;
                }
            }

            return temp;

        }
        /// <summary>
        /// Stores the three lists and the values as raw strings from the file; nothing is parsed or
        /// checked against the device here. An unknown child element is ignored, and a missing
        /// "value" attribute throws.
        /// </summary>
        private void GetCaptureData(ScopeGUI.Architecture.ScopeModel.CaptureData capture, XmlNode nodes)
        {
            foreach (XmlNode node1 in nodes)
            {
                switch (node1.Name)
                {
                    case "CaptureDataEnable":
                        capture.CaptureEnable = GetBoolean(node1.Attributes["value"].Value);
                        break;
                    case "ParameterDeviceNamesList":
                        capture.ModelParameterDeviceNamesList = node1.Attributes["value"].Value;
                        break;
                    case "ParametersList":
                        capture.ModelParametersList = node1.Attributes["value"].Value;
                        break;
                    case "ParametersValues":
                        capture.ModelParametersValues = node1.Attributes["value"].Value;
                        break;
                }
            }
        }

        /// <summary>
        /// Stores the settings lists as raw strings, the same way as GetCaptureData, but without an
        /// enable flag.
        /// </summary>
        private void GetSettingsData(ScopeParameterSettingsData scopeParameterSettingsData, XmlNode nodes)
        {
            foreach (XmlNode node1 in nodes)
            {
                switch (node1.Name)
                {
                    case "ParameterDeviceNamesList":
                        scopeParameterSettingsData.ModelParameterDeviceNamesList = node1.Attributes["value"].Value;
                        break;
                    case "ParametersList":
                        scopeParameterSettingsData.ModelParametersList = node1.Attributes["value"].Value;
                        break;
                    case "ParametersValues":
                        scopeParameterSettingsData.ModelParametersValues = node1.Attributes["value"].Value;
                        break;
                }
            }
        }

        /// <summary>
        /// Duration and Rate go through GetDouble, so an unparsable value becomes 0. The preset
        /// rate is kept as text.
        /// </summary>
        private void GetSampling(SamplingData samplingData, XmlNode nodes, ScopeCommon.ScopeType scopeType)
        {
            foreach (XmlNode node1 in nodes)
            {
                switch (node1.Name)
                {
                    case "SelectedDuration":
                        samplingData.Duration = GetDouble(node1.Attributes["value"].Value);
                        break;
                    case "SelectedRate":
                        samplingData.Rate = GetDouble(node1.Attributes["value"].Value);
                        break;
                    case "SelectedPresetRate":
                        samplingData.PresetRate = node1.Attributes["value"].Value;
                        break;
                }
            }
        }

        /// <summary>
        /// A value that won't parse gives false, so a bad "Selected" or "Visible" value quietly
        /// turns the item off.
        /// </summary>
        private static bool GetBoolean(String value)
        {
            bool i;
            bool.TryParse(value, out i);
            return i;
        }

        /// <summary>
        /// A value that won't parse gives 0. The current culture is used, so decimal separators
        /// depend on the machine's settings.
        /// </summary>
        private static double GetDouble(String value)
        {
            // For example, where ',' is the decimal separator, "2,5" reads as 2.5, while the same
            // file on a '.' machine reads differently.
            double i;
            double.TryParse(value, out i);
            return i;
        }

        /// <summary>
        /// The match ignores case. Returns null when no Id matches, so the target field can end up
        /// null.
        /// </summary>
        private ScopeCommon.EnumDataObject GetEnumDataObject(IEnumerable<ScopeCommon.EnumDataObject> list, String value)
        {
            // Returns the first entry whose Id matches. An empty list always gives null.
            ScopeCommon.EnumDataObject enumDataObject = null;
            foreach (ScopeCommon.EnumDataObject e in list)
            {
                if (e.Id.Equals(value, StringComparison.InvariantCultureIgnoreCase))
                {
                    enumDataObject = e;
                    break;
                }
            }
            return enumDataObject;
        }

        #endregion Private methods

        /// <summary>
        /// Save failures are shown to the user here. The method returns false on cancel or error.
        /// </summary>
        public bool SaveScopeConfiguration()
        {
            // Asks for a target file on the Desktop with the default untitled name. A null path
            // means the user cancelled, and the method returns false without a message. An
            // access-denied error names the chosen path in its message. Any other exception,
            // including one from reading the function states, shows a generic save failure.
            bool retVal = false;
            string filePath = Utility.GetFileOfTypeDialog(scopeGUIBrick.functionManager, scopeGUIBrick.Kernel,
                new FileDialogSettings("SaveFileDialog", Environment.GetFolderPath(Environment.SpecialFolder.Desktop), Properties.Resources.Setting_Untitled_FileName, Properties.Resources.ScopeConfig_FileFilter, false));
            if (filePath != null)
            {
                try
                {
                    retVal = SaveScopeConfiguration(filePath);
                }
                catch (UnauthorizedAccessException)
                {
                    ScopeGUI.Services.DialogService.SetResource(this.kernel);
                    List<string> listMessages = new List<string>();
                    listMessages.Add(String.Format(Properties.Resources.Exception_UnAuthorisedFileAccess, filePath));
                    ScopeGUI.Services.DialogService.DisplayMessageDialogBox(new MsgConf(RENLAVO.FM.MsgIco.MsgIco_Error, RENLAVO.FM.MsgStyle.MsgStyle_OK, RENLAVO.FM.MsgBt.MsgBt_OK, Properties.Resources.Message_Title_Error), this.kernel, listMessages);
                }
                catch
                {
                    ScopeGUI.Services.DialogService.SetResource(this.kernel);
                    List<string> listMessages = new List<string>();
                    listMessages.Add(Properties.Resources.Exception_SaveConfig_Failed);
                    ScopeGUI.Services.DialogService.DisplayMessageDialogBox(new MsgConf(RENLAVO.FM.MsgIco.MsgIco_Error, RENLAVO.FM.MsgStyle.MsgStyle_OK, RENLAVO.FM.MsgBt.MsgBt_OK, Properties.Resources.Message_Title_Error), this.kernel, listMessages);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns false for a null or empty name. The function-state values are unboxed straight
        /// to bool, so a state that isn't a boolean throws InvalidCastException to the caller. The
        /// success message is shown here, but when Utility.SaveScopeConfiguration returns false
        /// nothing is shown.
        /// </summary>
        public bool SaveScopeConfiguration(string fileName)
        {
            if (String.IsNullOrEmpty(fileName))
            {
                return false;
            }
            UserPreference userPreferences = new UserPreference();
            // The four panel states are read from the function manager's checked states and stored
            // with the file. The panel width is always saved as 50.
            userPreferences.CaptureVisible = (bool)scopeGUIBrick.FunctionManager.GetFunctionState(this.funcModelId, "ScopeCaptureDataService", "Status.checked");
            userPreferences.TriggerVisible = (bool)scopeGUIBrick.FunctionManager.GetFunctionState(this.funcModelId, "ScopeTriggerService", "Status.checked");
            userPreferences.ChannelVisible = (bool)scopeGUIBrick.FunctionManager.GetFunctionState(this.funcModelId, "ScopeChannelService", "Status.checked");
            userPreferences.SettingsVisible = (bool)scopeGUIBrick.FunctionManager.GetFunctionState(this.funcModelId, "ScopeParameterSettingsService", "Status.checked");
            userPreferences.SettingPanelWidth = 50;

            //Check for file access and read only status
            object[] arryObject = Utility.IsFileOpenOrReadOnly(ref fileName);
            // Element 0 of the result is the busy or read-only flag and element 1 is the reason
            // text shown to the user. fileName is passed by ref, so this check and the save below
            // use the value the call leaves.
            if ((System.IO.File.Exists(fileName)) && (bool)(arryObject[0]))
            {
                DialogService.SetResource(scopeGUIBrick.Kernel);
                List<string> listMessages = new List<string>() { ScopeGUI.Properties.Resources.Exception_SaveConfig_Failed + "\n" + (string)(arryObject[1]) };
                DialogService.DisplayMessageDialogBox(new MsgConf(RENLAVO.FM.MsgIco.MsgIco_Error, RENLAVO.FM.MsgStyle.MsgStyle_OK, RENLAVO.FM.MsgBt.MsgBt_OK, ScopeGUI.Properties.Resources.Message_Title_Error), scopeGUIBrick.Kernel, listMessages);
                return false;
            }
            // The whole configuration is written together with the preferences gathered above.
            if (Utility.SaveScopeConfiguration(this.scopeConfiguration, fileName, userPreferences))
            {
                List<string> listMessages = new List<string>() { ScopeGUI.Properties.Resources.ConfigurationEXPORT };
                DialogService.DisplayMessageDialogBox(new MsgConf(RENLAVO.FM.MsgIco.MsgIco_Information, RENLAVO.FM.MsgStyle.MsgStyle_OK, RENLAVO.FM.MsgBt.MsgBt_OK, Properties.Resources.ExportTITLE), scopeGUIBrick.Kernel, listMessages);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Opens the scope configuration file.
        /// </summary>
        /// <returns>file name of the scope configuration object. Return empty if user is canceling</returns>
        public string OpenScopeConfigurationFile()
        {
            // An empty directory makes the overload below start the dialog on the Desktop.
            return OpenScopeConfigurationFile(string.Empty);
        }

        /// <summary>
        /// Opens the scope configuration file with the specified target directory.
        /// </summary>
        /// <param name="initialDirectory">The target directory of the open file dialow.</param>
        /// <returns>file name of the scope configuration object. Return empty if user is canceling</returns>
        public string OpenScopeConfigurationFile(string initialDirectory)
        {
            // Despite its name, this flag carries whether the whole open went through; on any
            // failure or cancel the method returns an empty string.
            bool IsValidNameAdded = true;
            // Holds the chosen path. It is returned only when validation passed, the user agreed
            // to overwrite, and the file opened. Otherwise it becomes empty at the end of the
            // method.
            string filePath = String.Empty;

            if (!ValidateModification())
            {
                IsValidNameAdded = false;
            }
            ScopeGUI.Services.DialogService.SetResource(this.kernel);
            // The question defaults to No, so dismissing it also cancels the open.
            if (ScopeGUI.Services.DialogService.DisplayMessageDialogBox(new MsgConf(MsgIco.MsgIco_Question, MsgStyle.MsgStyle_YesNo, MsgBt.MsgBt_No, ScopeGUI.Properties.Resources.Message_Title_Warning), this.kernel, new List<string>() { ScopeGUI.Properties.Resources.Message_ConfigOverwrite }) == MsgBt.MsgBt_No)
            {
                IsValidNameAdded = false;
            }

            if (IsValidNameAdded)
            {
                try
                {
                    if (String.IsNullOrEmpty(initialDirectory))
                    {
                        initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    }

                    filePath = Utility.GetFileOfTypeDialog(this.scopeGUIBrick.functionManager, this.scopeGUIBrick.Kernel,
                    new FileDialogSettings("OpenFileDialog", initialDirectory, "", Properties.Resources.ScopeConfig_FileFilter, false));
                    // The non-short-circuit & still evaluates correctly here because both sides
                    // are plain bools.
                    if (filePath != null & IsValidNameAdded)
                    {
                        // ConfigureScopeService runs after this whether or not the file opened, so
                        // the scope service is reconfigured even after a failed load.
                        bool isScopeConfigurationOpened = OpenScopeConfiguration(filePath);
                        if (isScopeConfigurationOpened)
                        {
                            SendInfoToHMI("ReloadData", true);
                            if (scopeConfiguration.KeepTrace)
                            {
                                // reconfigure keep trace 
                                scopeConfiguration.ReconfigureKeepTrace();

                            }
                        }
                        //reconfigure scope service current value
                        ConfigureScopeService();

                        if (!isScopeConfigurationOpened)
                        {
                            ScopeGUI.Services.DialogService.SetResource(this.kernel);
                            List<string> listMessages = new List<string>();
                            listMessages.Add(ScopeGUI.Properties.Resources.Exception_OpenConfig_Failed);
                            ScopeGUI.Services.DialogService.DisplayMessageDialogBox(new MsgConf(RENLAVO.FM.MsgIco.MsgIco_Error, RENLAVO.FM.MsgStyle.MsgStyle_OK, RENLAVO.FM.MsgBt.MsgBt_OK, Properties.Resources.Message_Title_Error), this.kernel, listMessages);
                        }
                        IsValidNameAdded = isScopeConfigurationOpened;
                    }

                }
                catch (DeviceMismatchException)
                {
                    ScopeGUI.Services.DialogService.SetResource(scopeGUIBrick.Kernel);
                    List<string> listMessages = new List<string>();
                    listMessages.Add(ScopeGUI.Properties.Resources.Exception_OpenConfig_DeviceMisMatch);
                    ScopeGUI.Services.DialogService.DisplayMessageDialogBox(new MsgConf(RENLAVO.FM.MsgIco.MsgIco_Error, RENLAVO.FM.MsgStyle.MsgStyle_OK, RENLAVO.FM.MsgBt.MsgBt_OK, Properties.Resources.Message_Title_Error), kernel, listMessages);
                    IsValidNameAdded = false;
                }
                catch (InvalidScopeConfigFileException)
                {
                    ScopeGUI.Services.DialogService.SetResource(scopeGUIBrick.Kernel);
                    List<string> listMessages = new List<string>() { ScopeGUI.Properties.Resources.Exception_OpenConfig_InvalidFile };
                    ScopeGUI.Services.DialogService.DisplayMessageDialogBox(new MsgConf(RENLAVO.FM.MsgIco.MsgIco_Error, RENLAVO.FM.MsgStyle.MsgStyle_OK, RENLAVO.FM.MsgBt.MsgBt_OK, Properties.Resources.Message_Title_Error), kernel, listMessages);
                    IsValidNameAdded = false;
                }
            }
            if (!IsValidNameAdded)
            {
                filePath = string.Empty;
            }

            return filePath;
        }
        /// <summary>
        /// Call Open file dialog to get the scope configuration file 
        /// </summary>
        /// <returns>True - opened correctly. False - error while opening.</returns>
        public bool OpenScopeConfiguration()
        {
            // Follows the same flow as OpenScopeConfigurationFile, always starting on the Desktop,
            // but returns a bool. Failed validation or a No answer returns false before any file
            // dialog opens.
            if (!ValidateModification())
                return false;
            ScopeGUI.Services.DialogService.SetResource(this.kernel);
            if (ScopeGUI.Services.DialogService.DisplayMessageDialogBox(new MsgConf(MsgIco.MsgIco_Question, MsgStyle.MsgStyle_YesNo, MsgBt.MsgBt_No, ScopeGUI.Properties.Resources.Message_Title_Warning), kernel, new List<string>() { ScopeGUI.Properties.Resources.Message_ConfigOverwrite }) == MsgBt.MsgBt_No)
            {
                return false;
            }
            try
            {
                string filePath = Utility.GetFileOfTypeDialog(this.scopeGUIBrick.functionManager, this.scopeGUIBrick.Kernel,
                new FileDialogSettings("OpenFileDialog", Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "", Properties.Resources.ScopeConfig_FileFilter, false));
                if (filePath != null)
                {
                    bool isScopeConfigurationOpened = OpenScopeConfiguration(filePath);
                    if (isScopeConfigurationOpened)
                    {
                        SendInfoToHMI("ReloadData", true);
                        if (scopeConfiguration.KeepTrace)
                        {
                            // reconfigure keep trace 
                            scopeConfiguration.ReconfigureKeepTrace();
                        }
                    }

                    //reconfigure scope service current value
                    ConfigureScopeService();

                    if (!isScopeConfigurationOpened)
                    {
                        ScopeGUI.Services.DialogService.SetResource(this.kernel);
                        List<string> listMessages = new List<string>();
                        listMessages.Add(ScopeGUI.Properties.Resources.Exception_OpenConfig_Failed);
                        ScopeGUI.Services.DialogService.DisplayMessageDialogBox(new MsgConf(RENLAVO.FM.MsgIco.MsgIco_Error, RENLAVO.FM.MsgStyle.MsgStyle_OK, RENLAVO.FM.MsgBt.MsgBt_OK, Properties.Resources.Message_Title_Error), this.kernel, listMessages);
                    }

                    // Returns true whenever a file was picked, even when opening it failed; false
                    // means cancel or an exception was shown.
                    return true;
                }

            }
            catch (DeviceMismatchException)
            {
                ScopeGUI.Services.DialogService.SetResource(scopeGUIBrick.Kernel);
                List<string> listMessages = new List<string>();
                listMessages.Add(ScopeGUI.Properties.Resources.Exception_OpenConfig_DeviceMisMatch);
                ScopeGUI.Services.DialogService.DisplayMessageDialogBox(new MsgConf(RENLAVO.FM.MsgIco.MsgIco_Error, RENLAVO.FM.MsgStyle.MsgStyle_OK, RENLAVO.FM.MsgBt.MsgBt_OK, Properties.Resources.Message_Title_Error), kernel, listMessages);
            }
            catch (InvalidScopeConfigFileException)
            {
                ScopeGUI.Services.DialogService.SetResource(scopeGUIBrick.Kernel);
                List<string> listMessages = new List<string>() { ScopeGUI.Properties.Resources.Exception_OpenConfig_InvalidFile };
                ScopeGUI.Services.DialogService.DisplayMessageDialogBox(new MsgConf(RENLAVO.FM.MsgIco.MsgIco_Error, RENLAVO.FM.MsgStyle.MsgStyle_OK, RENLAVO.FM.MsgBt.MsgBt_OK, Properties.Resources.Message_Title_Error), kernel, listMessages);
            }
            return false;
        }

        /// <summary>
        /// Sets the tabs after open config.
        /// </summary>
        public bool OpenScopeConfiguration(string fileName)
        {
            // A missing or empty name returns false without raising an error, so callers only show
            // the generic open failure.
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            if (!System.IO.File.Exists(fileName))
            {
                return false;
            }
            try
            {
                // The whole file is parsed at once. Malformed XML throws here and is reported as
                // an invalid file.
                XmlDocument d = new XmlDocument();
                // Setting XmlResolver to null means the loader never fetches external DTDs or
                // entities that the configuration file names.
                d.XmlResolver = null;
                d.Load(fileName);
                // Loading stops here with a DeviceMismatchException when the file's DtmId differs
                // from this scope's DtmId; the UsedDevices check below only runs for a matching
                // id.
                XmlNode scopeConfig = d.SelectSingleNode("ScopeConfig");
                // When the document's root isn't ScopeConfig, all settings are skipped, but the
                // traces below are still reset and the method returns true.
                if (scopeConfig != null)
                {
                    // A missing DtmId element or value attribute throws here, and the generic
                    // catch reports that as an invalid file.
                    if (!this.scopeConfiguration.DtmId.Equals(scopeConfig["DtmId"].Attributes["value"].Value))
                    {
                        throw new DeviceMismatchException(this.scopeConfiguration.DtmId, this.scopeConfiguration.UsedDevices);
                    }
                    // The entries are not trimmed, so "D1, D2" gives "D1" and " D2". Spacing in
                    // the file must match the current list exactly.
                    string[] arryUsedDevices = this.scopeConfiguration.UsedDevices.Split(',');
                    List<string> lstUsedDevices = new List<string>(arryUsedDevices.Length);
                    foreach (string str in arryUsedDevices)
                    {
                        lstUsedDevices.Add(str);
                    }
                    // The file's DtmId value is split on commas, and every entry must appear in
                    // the current UsedDevices list, or the load stops with a device mismatch.
                    string[] used = scopeConfig["DtmId"].Attributes["value"].Value.ToString().Split(',');
                    // For example, if UsedDevices is "D1,D2", a file DtmId of "D1" passes, while
                    // "D1,D3" fails on D3. UsedDevices is then replaced with the file's value
                    // before any scope is read.
                    bool isDtmIdUsed = true;
                    foreach (string str in used)
                    {
                        if (!lstUsedDevices.Contains(str))
                        {
                            isDtmIdUsed = false;
                        }
                    }
                    if (!isDtmIdUsed)
                    {
                        throw new DeviceMismatchException(this.scopeConfiguration.DtmId, this.scopeConfiguration.UsedDevices);
                    }
                    //retrive other config elements and set same

                    scopeConfiguration.UsedDevices = scopeConfig["UsedDevices"].Attributes["value"].Value;

                    // Each scope is made active before its section is read, because channel and
                    // trigger lookups go through the device service for the active scope; the
                    // scope type stored in the file is selected last.
                    ResetScope(ScopeCommon.ScopeType.Slow);
                    // A file without a SlowScope element makes the indexer return null, and the
                    // resulting exception is reported as an invalid file. The same holds for
                    // FastScope below.
                    foreach (XmlNode node in scopeConfig["SlowScope"].ChildNodes)
                    {
                        switch (node.Name)
                        {
                            case "Sampling":
                                GetSampling(this.scopeConfiguration.SlowScope.Sampling, node, ScopeCommon.ScopeType.Slow);
                                break;
                            case "ParametersSetting":
                                GetSettingsData(scopeConfiguration.SlowScope.SettingsData, node);
                                break;
                            case "CaptureData":
                                GetCaptureData(scopeConfiguration.SlowScope.Capture, node);
                                break;
                            case "SlowChannels":
                                // Existing channels are removed before the file's channels are
                                // added, so a reload never stacks new channels on top of old ones.
                                this.ChannelController.RemoveExistingChannels(scopeConfiguration.SlowScope.Channels);
                                this.GetChannels(scopeConfiguration.SlowScope.Channels, node, ScopeCommon.ScopeType.Slow);
                                break;
                            case "SlowTriggers":
                                this.GetTriggers(scopeConfiguration.SlowScope.Triggers, node, ScopeCommon.ScopeType.Slow);
                                break;
                        }
                    }

                    // Switching to the fast scope here makes the fast channel and trigger lookups
                    // resolve against the fast device model.
                    ResetScope(ScopeCommon.ScopeType.Fast);
                    foreach (XmlNode node in scopeConfig["FastScope"].ChildNodes)
                    {
                        switch (node.Name)
                        {
                            case "Sampling":
                                GetSampling(scopeConfiguration.FastScope.Sampling, node, ScopeCommon.ScopeType.Fast);
                                break;
                            case "ParametersSetting":
                                GetSettingsData(scopeConfiguration.FastScope.SettingsData, node);
                                break;
                            case "CaptureData":
                                GetCaptureData(scopeConfiguration.FastScope.Capture, node);
                                break;
                            case "FastChannels":
                                this.ChannelController.RemoveExistingChannels(scopeConfiguration.FastScope.Channels);
                                this.GetChannels(scopeConfiguration.FastScope.Channels, node, ScopeCommon.ScopeType.Fast);

                                // The fast scope duration depends on the loaded channels, so it is
                                // read only after GetChannels has filled them.
                                double duration = this.ChannelController.GetFastScopeSamplingDuration();
                                // The HMI gets the recomputed duration at once, while the rest of
                                // the fast section is still loading.
                                this.SendInfoToHMI("UpdateFastScopeDuration", duration);
                                
                                break;
                            case "FastTriggers":
                                this.GetTriggers(scopeConfiguration.FastScope.Triggers, node, ScopeCommon.ScopeType.Fast);
                                break;
                        }
                    }
                    // Enum.Parse throws on an unknown name, and the catch below turns that into
                    // InvalidScopeConfigFileException.
                    ScopeCommon.ScopeType scopeType = (ScopeCommon.ScopeType)Enum.Parse(typeof(ScopeCommon.ScopeType), scopeConfig["SelectedScopeType"].Attributes["value"].Value);
                    // This final reset leaves the configuration, the device service and the HMI on
                    // the file's scope. The channel colors and enabled flags read below therefore
                    // apply to that scope's channels.
                    ResetScope(scopeType);

                    // Starts from default preferences. A file without a UserPreference element
                    // still replaces userPreferenceData with these defaults.
                    UserPreference userPreferences = new UserPreference();
                    XmlNode uiproperties = scopeConfig["UserPreference"];
                    if (null != uiproperties)
                    {
                        foreach (XmlNode node in uiproperties)
                        {
                            switch (node.Name)
                            {
                                case "SettingPanel":
                                    // Parsed with GetInt, so a non-numeric width becomes 0.
                                    userPreferences.SettingPanelWidth = GetInt(node.Attributes["Width"].Value);
                                    break;
                                case "Channels":
                                    {
                                        userPreferences.ChannelVisible = GetBoolean(node.Attributes["Visible"].Value);
                                        // For example, three saved channels where only the first
                                        // and third have parameter info and both have non-zero
                                        // colors give channelColorPair two colors. Those are read
                                        // at noChannel 0 and 1, and the middle entry is skipped
                                        // without using a color.
                                        List<int> channelColorPair = new List<int>();
                                        foreach (XmlNode node1 in node)
                                        {
                                            // Colors whose name is "0" are left out, so
                                            // channelColorPair holds one color for each saved
                                            // non-empty color. It is then indexed by noChannel,
                                            // which counts only channels that have parameter info,
                                            // so both counts must match.
                                            if (Color.FromArgb(GetInt(node1.Attributes["Color"].Value)).Name != "0")
                                            {
                                                channelColorPair.Add(GetInt(node1.Attributes["Color"].Value));
                                            }
                                        }
                                        int index = 0;
                                        int noChannel = 0;
                                        // Channel entries are matched to ActiveScope.Channels by
                                        // position. A file with more Channels entries than the
                                        // active scope has throws, and that becomes an
                                        // invalid-file error.
                                        foreach (XmlNode node1 in node)
                                        {

                                            // A channel without parameter info ignores its saved
                                            // Enabled value and uses no color.
                                            if (this.scopeConfiguration.ActiveScope.Channels[index].ChannelParamInfo != null)
                                            {
                                                this.scopeConfiguration.ActiveScope.Channels[index].ChannelParamInfo.ChannelEnabled = GetBoolean(node1.Attributes["Enabled"].Value);
                                                this.scopeConfiguration.ActiveScope.Channels[index].ChannelParamInfo.ChannelColor = Color.FromArgb(channelColorPair[noChannel]);
                                                noChannel++;
                                            }
                                            index++;
                                        }
                                        break;
                                    }
                                case "Trigger":
                                    userPreferences.TriggerVisible = GetBoolean(node.Attributes["Visible"].Value);
                                    break;
                                case "ParametersSetting":
                                    userPreferences.SettingsVisible = GetBoolean(node.Attributes["Visible"].Value);
                                    break;
                                case "Capture":
                                    userPreferences.CaptureVisible = GetBoolean(node.Attributes["Visible"].Value);
                                    break;
                            }
                        }
                    }



                    // The view reads these preferences through UserPreferenceData after the load.
                    this.userPreferenceData = userPreferences;
                }
                //reset the active traces and Trace type
                foreach (ScopeGUI.Architecture.ScopeModel.ChannelData ch in this.scopeConfiguration.ChannelLinkList)
                {
                    // Setting ActiveTrace to 0 on every link makes HasTrace report false after a
                    // load, so the next scope change doesn't ask for confirmation.
                    if (ch != null)
                        ch.ActiveTrace = 0;
                }
                foreach (TraceData tD in this.scopeConfiguration.TraceDataList)
                {
                    // All traces are marked None, and the HMI is then told to clear its trace
                    // display, so none of the old data stays visible with the new configuration.
                    if (tD != null)
                        tD.Type = ScopeCommon.TraceType.None;
                }
                this.SendInfoToHMI("ClearTraceHMI", "");

                return true;
            }
            //catch ScopeConfig device match exception
            catch (DeviceMismatchException)
            {
                // Rethrown as-is, so callers can show the device-mismatch message instead of the
                // invalid-file one.
                throw;
            }
            catch (Exception)
            {
                // Any other failure, including XML errors, missing elements, bad enum names and
                // unknown parameters, is reported to callers as a single invalid-file exception.
                throw new InvalidScopeConfigFileException();
            }
        }
        #endregion

        #region Copy Trace code

        /// <summary>
        /// Returns true only when a file is picked and the configuration's import succeeds. A
        /// cancelled dialog returns false with no message. A false result shows an import failure,
        /// and an exception shows an invalid-file message.
        /// </summary>
        public bool ImportScopeTraces()
        {
            bool _retVal = false;
            string filePath = Utility.GetFileOfTypeDialog(this.scopeGUIBrick.FunctionManager, this.kernel,
                new FileDialogSettings("OpenFileDialog", Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "", Properties.Resources.TraceImport_FileFilter, false));
            if (filePath != null)
            {
                // The display mode changes before the import, even when the import then fails.
                SendInfoToHMI("ChangeDisplayMode", true);
                try
                {
                    // Set inside the try, so both the failure dialog and the catch dialog below
                    // use this kernel's resources.
                    ScopeGUI.Services.DialogService.SetResource(this.kernel);

                    _retVal = ImportTrace(filePath);
                    if (!_retVal)
                    {
                        List<string> listMessages = new List<string>();
                        listMessages.Add(Properties.Resources.Exception_ImportTrace_Failed);
                        ScopeGUI.Services.DialogService.DisplayMessageDialogBox(new MsgConf(RENLAVO.FM.MsgIco.MsgIco_Error, RENLAVO.FM.MsgStyle.MsgStyle_OK, RENLAVO.FM.MsgBt.MsgBt_OK, Properties.Resources.Message_Title_Error), this.kernel, listMessages);
                    }
                }
                catch
                {
                    List<string> listMessages = new List<string>();
                    listMessages.Add(Properties.Resources.Exception_ImportTrace_InvalidFile);
                    ScopeGUI.Services.DialogService.DisplayMessageDialogBox(new MsgConf(RENLAVO.FM.MsgIco.MsgIco_Error, RENLAVO.FM.MsgStyle.MsgStyle_OK, RENLAVO.FM.MsgBt.MsgBt_OK, Properties.Resources.Message_Title_Error), this.kernel, listMessages);
                }
            }
            return _retVal;
        }

        /// <summary>
        /// Exceptions are not caught here; ImportScopeTraces reports them as an invalid file.
        /// </summary>
        public bool ImportTrace(string fileName)
        {
            // The configuration reads the file and fills its trace data. Its bool result decides
            // which message ImportScopeTraces shows.
            return this.scopeConfiguration.ImportTrace(fileName);
        }

        /// <summary>
        /// Returns true once a file is picked and export is attempted, even when ExportTrace only
        /// showed a read-only or open-file error.
        /// </summary>
        public bool ExportScopeTraces()
        {
            // Empty until a file is chosen. An access-denied message raised before that shows an
            // empty path.
            string filePath = string.Empty;
            bool _retVal = false;
            try
            {
                string selectedFilePath = Utility.GetFileOfTypeDialog(this.scopeGUIBrick.FunctionManager, this.kernel,
                new FileDialogSettings("SaveFileDialog", Environment.GetFolderPath(Environment.SpecialFolder.Desktop), Properties.Resources.Setting_Untitled_TraceFileName, Properties.Resources.TraceExport_FileFilter, false));

                if (selectedFilePath != null)
                {
                    filePath = selectedFilePath;
                    ExportTrace(this.kernel.DomainId, selectedFilePath);
                    _retVal = true;
                }
            }
            catch (UnauthorizedAccessException)
            {
                ScopeGUI.Services.DialogService.SetResource(this.kernel);
                List<string> listMessages = new List<string>();
                listMessages.Add(String.Format(Properties.Resources.Exception_UnAuthorisedFileAccess, filePath));
                ScopeGUI.Services.DialogService.DisplayMessageDialogBox(new MsgConf(RENLAVO.FM.MsgIco.MsgIco_Error, RENLAVO.FM.MsgStyle.MsgStyle_OK, RENLAVO.FM.MsgBt.MsgBt_OK, Properties.Resources.Message_Title_Error), this.kernel, listMessages);
            }
            catch
            {
                ScopeGUI.Services.DialogService.SetResource(this.kernel);
                List<string> listMessages = new List<string>();
                listMessages.Add(Properties.Resources.Exception_ExportTrace_Failed);
                ScopeGUI.Services.DialogService.DisplayMessageDialogBox(new MsgConf(RENLAVO.FM.MsgIco.MsgIco_Error, RENLAVO.FM.MsgStyle.MsgStyle_OK, RENLAVO.FM.MsgBt.MsgBt_OK, Properties.Resources.Message_Title_Error), this.kernel, listMessages);
            }
            return _retVal;
        }

        /// <summary>
        /// Exports the automatic scope traces to a specified path.
        /// </summary>
        /// <param name="folderName">Name of the folder.</param>
        /// <returns></returns>
        public string ExportScopeTraces(string folderName)
        {
            // Same flow as the parameterless overload, but the dialog starts in folderName and the
            // method returns the chosen path, or an empty string on cancel.
            string filePath = string.Empty;
            try
            {
                string selectedFilePath = Utility.GetFileOfTypeDialog(this.scopeGUIBrick.FunctionManager, this.kernel,
                new FileDialogSettings("SaveFileDialog", folderName, Properties.Resources.Setting_Untitled_TraceFileName, Properties.Resources.TraceExport_FileFilter, false));

                if (selectedFilePath != null)
                {
                    filePath = selectedFilePath;
                    ExportTrace(this.kernel.DomainId, selectedFilePath);

                }
            }
            catch (UnauthorizedAccessException)
            {
                ScopeGUI.Services.DialogService.SetResource(this.kernel);
                List<string> listMessages = new List<string>();
                listMessages.Add(String.Format(Properties.Resources.Exception_UnAuthorisedFileAccess, filePath));
                ScopeGUI.Services.DialogService.DisplayMessageDialogBox(new MsgConf(RENLAVO.FM.MsgIco.MsgIco_Error, RENLAVO.FM.MsgStyle.MsgStyle_OK, RENLAVO.FM.MsgBt.MsgBt_OK, Properties.Resources.Message_Title_Error), this.kernel, listMessages);
            }
            catch
            {
                ScopeGUI.Services.DialogService.SetResource(this.kernel);
                List<string> listMessages = new List<string>();
                listMessages.Add(Properties.Resources.Exception_ExportTrace_Failed);
                ScopeGUI.Services.DialogService.DisplayMessageDialogBox(new MsgConf(RENLAVO.FM.MsgIco.MsgIco_Error, RENLAVO.FM.MsgStyle.MsgStyle_OK, RENLAVO.FM.MsgBt.MsgBt_OK, Properties.Resources.Message_Title_Error), this.kernel, listMessages);
            }
            return filePath;
        }

        /// <summary>
        /// A blocked existing file is reported and nothing is written. A new file is written
        /// directly.
        /// </summary>
        public void ExportTrace(String domainId, String fileName)
        {
            // Uses the same blocked-file check as saving a configuration. Element 0 is the flag
            // and element 1 is the reason text.
            object[] arryObject = Utility.IsFileOpenOrReadOnly(ref fileName);
            if ((System.IO.File.Exists(fileName)) && (bool)(arryObject[0]))
            {
                List<string> listMessages = new List<string>();
                listMessages.Add(Properties.Resources.Exception_SaveTraces_Failed + "\n" + (string)(arryObject[1]));
                DialogService.DisplayMessageDialogBox(new MsgConf(RENLAVO.FM.MsgIco.MsgIco_Error, RENLAVO.FM.MsgStyle.MsgStyle_OK, RENLAVO.FM.MsgBt.MsgBt_OK, Properties.Resources.Message_Title_Error), this.scopeGUIBrick.Kernel, listMessages);
                return;
            }
            // The file stores the domain Id, the DtmId and UsedDevices together with the trace
            // list, so importing it can check them against the current device.
            ExportTraceData.WriteFile(domainId, this.scopeConfiguration.DtmId, this.scopeConfiguration.UsedDevices, this.scopeConfiguration.TraceDataList, fileName);
            List<string> listMessage = new List<string>() { ScopeGUI.Properties.Resources.TraceEXPORT };
            DialogService.DisplayMessageDialogBox(new MsgConf(RENLAVO.FM.MsgIco.MsgIco_Information, RENLAVO.FM.MsgStyle.MsgStyle_OK, RENLAVO.FM.MsgBt.MsgBt_OK, Properties.Resources.TraceEXPORTTITLE), this.scopeGUIBrick.Kernel, listMessage);
        }

        /// <summary>
        /// Writes without any dialog and only over an existing, writable file; a path that doesn't
        /// exist yet gives false.
        /// </summary>
        public bool ExportScopeTrace(string fileName)
        {
            // Every exception is swallowed and gives false, so callers get no reason for a
            // failure.
            bool _retVal = false;
            try
            {
                //Check whether file exist and readonly or file is open?
                if (System.IO.File.Exists(fileName))
                {
                    bool isReadOnlyOrOpen;
                    // Only the flag is read. A result whose first element isn't a bool is treated
                    // as not writable, and nothing is written.
                    object openState = Utility.IsFileOpenOrReadOnly(ref fileName)[0];
                    if (openState is bool)
                    {
                        isReadOnlyOrOpen = (bool)openState;
                        if (!isReadOnlyOrOpen)
                        {
                            ExportTraceData.WriteFile(this.kernel.DomainId, this.scopeConfiguration.DtmId, this.scopeConfiguration.UsedDevices, this.scopeConfiguration.TraceDataList, fileName);
                            _retVal = true;
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                _retVal = false;
            }
            catch
            {
                _retVal = false;
            }
            return _retVal;
        }

        /// <summary>
        /// Element 0 of the dialog response is the result code and element 1 the settings the user
        /// confirmed. Any result other than Save returns false. A true return means the save
        /// request was queued for the HMI, with legends shown.
        /// </summary>
        public bool SaveTraceImage()
        {
            bool isSaved = false;
            //Screenshot part
            FileDialogSettings ts = new FileDialogSettings("SaveFileDialog", Environment.GetFolderPath(Environment.SpecialFolder.Desktop), Properties.Resources.TraceImage_FileName, Properties.Resources.CopyTrace_Filter, false);
            object[] userResponse = scopeGUIBrick.functionManager.DisplayFileDialogBox((FileDialogSettings)ts);
            if (userResponse != null)
            {
                if ((int)userResponse[0] == (int)FilesManager.Base.DialogBox.FileDialogueResult.Save)
                {
                    FileDialogSettings userSettings = (FileDialogSettings)userResponse[1];
                    //get the format
                    ImageFormat format = null;
                    ImageFormat fileNameFormat = null;
                    String extension = Path.GetExtension(userSettings.SelectedFile);
                    bool otherExtension = false;

                    // The typed extension wins over the filter when they disagree. Any extension
                    // other than .bmp, .jpeg or .png cancels the save, so ".jpg" is refused.
                    if (!String.IsNullOrEmpty(extension))
                    {
                        if (extension.Equals(".bmp", StringComparison.CurrentCultureIgnoreCase))
                        {
                            fileNameFormat = ImageFormat.Bmp;
                        }
                        else if (extension.Equals(".jpeg", StringComparison.CurrentCultureIgnoreCase))
                        {
                            fileNameFormat = ImageFormat.Jpeg;
                        }
                        else if (extension.Equals(".png", StringComparison.CurrentCultureIgnoreCase))
                        {
                            fileNameFormat = ImageFormat.Png;
                        }
                        else
                        {
                            otherExtension = true;
                        }
                    }

                    // Filter indexes 0, 1 and 2 map to PNG, BMP and JPEG. Any other index leaves
                    // format null, which is then used when the name has no extension.
                    switch (userSettings.FilterIndex)
                    {
                        case 0:
                            format = System.Drawing.Imaging.ImageFormat.Png;
                            break;
                        case 1:
                            format = System.Drawing.Imaging.ImageFormat.Bmp;
                            break;
                        case 2:
                            format = System.Drawing.Imaging.ImageFormat.Jpeg;
                            break;
                    }

                    if (!otherExtension)
                    {
                        string fileName = userSettings.SelectedFile;
                        ImageFormat _imageFormat = null;
                        // For example, "t.png" with filter 1 (BMP) saves as PNG because the names
                        // differ, "t" with filter 2 saves as JPEG, and "t.bmp" with filter 1 saves
                        // as BMP.
                        if (fileNameFormat == format || String.IsNullOrEmpty(extension))
                        {
                            _imageFormat = format;
                        }
                        else
                        {
                            _imageFormat = fileNameFormat;
                        }
                        // Sent asynchronously, so the HMI writes the image after this method
                        // returns, and isSaved only means the request was sent.
                        SendInfoToHMIAsync("SaveTraceImage", new object[] { new ScopeCommon.TraceImage(fileName, _imageFormat),true });
                        isSaved = true;
                    }
                }
            }

            return isSaved;
        }

        /// <summary>
        /// Returns true once the request is queued. The image itself is written later by the HMI,
        /// so write errors don't show up here.
        /// </summary>
        public bool SaveTraceImage(string filePath, ImageFormat imageFormat, bool showLegends = true)
        {
            try
            {
                //Show hide legend to include legend in bitmap
                TraceController.ShowLegend(showLegends);

                // The legend flag goes with the request as well as to TraceController, so the HMI
                // knows how the image was composed.
                SendInfoToHMIAsync("SaveTraceImage", new object[] { new ScopeCommon.TraceImage(filePath, imageFormat), showLegends });
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void ShowPerformanceCursor(bool showDialogForInput = true)
        {
            // Shows the cursor only when the device registers the DeviceCustomCursor service and
            // that service returns data.
            if (this.kernel != null && this.kernel.ServicesManager.SynchronousServiceRegistered("DeviceCustomCursor"))
            {
                // The flag tells the device service whether to show its input dialog. The returned
                // array goes to the HMI unchanged.
                object[] arrData = kernel.ServicesManager.ExecuteInternalService("DeviceCustomCursor", new object[] { showDialogForInput });
                if (null != arrData)
                {
                    SendInfoToHMI("ShowPerformanceCursor", arrData);
                }
            }

        }

        public void RemovePerformanceCursor()
        {
            try
            {
                // Any exception from the HMI call is discarded, so removing a cursor that was
                // never shown does no harm.
                SendInfoToHMI("RemoveCustomCursor", null);

            }
            catch (Exception) { }

        }

        /// <summary>
        /// Recalculates the graph sizes.
        /// </summary>
        /// <param name="asyncCall">if set to <c>true</c> [async call].</param>
        public void RecalculateGraphSizes(bool asyncCall = false)
        {
            try
            {
                // The asynchronous form lets callers on a path that must not block queue the
                // resize.
                if (asyncCall)
                    SendInfoToHMIAsync("RecalculateGraphSizes", null);
                else
                    SendInfoToHMI("RecalculateGraphSizes", null);
            }
            catch (Exception)
            {

            }
        }

        public bool CopyTraceImageToClipboard()
        {
            // The HMI does the copy, and the method returns true whatever happens there.
            SendInfoToHMI("CopyTraceImageToClipboard", null);
            return true;
        }
        #endregion

        public void AddTraceComment()
        {
            // The empty string is the payload. The HMI handles the comment entry itself.
            SendInfoToHMI("AddTraceComment", "");
        }

        public bool GetFftConfiguration()
        {
            bool _Result = false;

            try
            {
                // The dialog gets a new FftSettings built from the current ones, so edits only
                // reach the configuration when the user confirms with OK.
                ScopeCommon.FftSettings modifiedFFtSettings = new ScopeCommon.FftSettings(this.scopeConfiguration.FftSetting);
                object[] data = ScopeGUI.Services.DialogService.ShowDialog("FftConfiguration", this.scopeGUIBrick.Kernel, new object[] { modifiedFFtSettings });
                // The dialog result must have at least two entries, and its first must be an
                // object array holding "OK" and the new FftSettings.
                if (data != null && data.Length > 1)
                {
                    if (data[0] is object[])
                    {
                        object[] returnInfo = data[0] as object[];
                        if (returnInfo != null && returnInfo.Length > 0 && ((string)returnInfo[0]).Equals("OK"))
                        {
                            // Unchanged settings return true at once, without recomputing any
                            // traces.
                            if (this.scopeConfiguration.FftSetting == (ScopeCommon.FftSettings)returnInfo[1])
                            {
                                // Returns true in this case or after recomputing in the frequency
                                // view. It returns false on cancel, in the time view, or after an
                                // error.
                                return true;
                            }
                            this.scopeConfiguration.FftSetting = (ScopeCommon.FftSettings)returnInfo[1];
                            // Traces are recomputed only in the frequency view. In the time view
                            // the new settings are stored and the method returns false.
                            if (this.scopeConfiguration.ActiveDisplayType == ScopeCommon.TraceDisplayType.Frequency && this.TraceController != null)
                            {
                                // The HMI points are cleared first. Each trace whose type isn't
                                // None is then transformed and sent again, and a final AutoScale
                                // fits the axes to the new spectra.
                                this.SendInfoToHMI("ClearDataPoints", "");
                                foreach (TraceData tData in this.scopeConfiguration.TraceDataList)
                                {
                                    if (tData.Type != ScopeCommon.TraceType.None)
                                    {
                                        //Apply fft
                                        tData.ApplyFFT();

                                        SendInfoToHMI("UpdateTraceData", new ScopeCommon.TraceControlInfo() { TraceId = tData.Id, Data = tData.Data });
                                    }
                                }
                                this.SendInfoToHMI("AutoScale", "");
                                _Result = true;

                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // The exception's own message is shown to the user, and the method then returns
                // false.
                ScopeGUI.Services.DialogService.SetResource(this.kernel);
                List<string> listMessages = new List<string>() { ex.Message };
                ScopeGUI.Services.DialogService.DisplayMessageDialogBox(new MsgConf(RENLAVO.FM.MsgIco.MsgIco_Error, RENLAVO.FM.MsgStyle.MsgStyle_OK, RENLAVO.FM.MsgBt.MsgBt_OK, Properties.Resources.Message_Title_Error), kernel, listMessages);
            }

            return _Result;
        }

        public void ReloadScopeHmi()
        {
            SendInfoToHMI("ReloadData", true);
        }

        public bool HasTrace
        {
            get
            {
                bool hasTrace = false;
                // AskUserConfirmationOnTypeChange reads this to decide whether changing the scope
                // type needs a prompt.
                foreach (ScopeGUI.Architecture.ScopeModel.ChannelData channel in this.scopeConfiguration.ChannelLinkList)
                {
                    // Only the first trace of each channel is checked, and only when the channel's
                    // ActiveTrace is above 0.
                    if (channel.ActiveTrace > 0)
                        if (channel.Traces[0] != null && channel.Traces[0].Data.Count > 0)
                        {
                            hasTrace = true;
                        }
                }
                return hasTrace;
            }
        }

        public override void SetBusinessPresenter(ScopeBusinessPresenter presenter)
        {
            // The same presenter is handed to all five sub-controllers, so they share it with this
            // controller.
            base.SetBusinessPresenter(presenter);
            this.ChannelController.SetBusinessPresenter(presenter);
            this.TriggerController.SetBusinessPresenter(presenter);
            this.SettingsController.SetBusinessPresenter(presenter);
            this.CaptureDataController.SetBusinessPresenter(presenter);
            this.TraceController.SetBusinessPresenter(presenter);
        }
        public IList<ScopeCommon.SettingParamControlInfo> GetCurrentSettingsParameters()
        {
            // Each entry is cast to SettingParameterInfo by the foreach, so any other
            // ParameterInfo type in the list throws InvalidCastException.
            List<ParameterInfo> settingParameters = scopeConfiguration.ActiveScope.SettingsData.ParameterList;
            List<ScopeCommon.SettingParamControlInfo> settingParameterInfoList = new List<ScopeCommon.SettingParamControlInfo>(settingParameters.Count);

            foreach (SettingParameterInfo item in settingParameters)
            {
                string shortLabel = item.ParameterCaption(0);
                // The label joins the first two captions. For example, "Speed" and "rpm" give
                // "Speed : rpm", and "Speed" with an empty second caption gives "Speed".
                shortLabel += string.IsNullOrEmpty(item.ParameterCaption(1)) ? "" : " : " + item.ParameterCaption(1);
                ScopeCommon.SettingParamControlInfo parameterInfo = new ScopeCommon.SettingParamControlInfo() { Code = item.Id, LongLabel = shortLabel, DeviceName = item.DeviceName, Path = item.Path, Tooltip = Utility.GetToolTip(item) };
                GetControlType(item, parameterInfo);
                settingParameterInfoList.Add(parameterInfo);
            }

            return settingParameterInfoList;
        }

        private void GetControlType(SettingParameterInfo parameter, ScopeCommon.SettingParamControlInfo controlInfo)
        {
            // The edit attribute is used without a null check, so a parameter lacking the mapped
            // attribute throws.
            ParametersManager.Valorizations.Attributes.IExtendedAttribute edit = parameter.Parameter.GetAttribute(parameter.ScopeMapping.EditParamAttribName);

            // A null data type leaves ValueControlType as it was, but the display value and the
            // modified flag below are still read.
            ParametersManager.Descriptors.DataTypes.IDataType dataType = edit.DataType;
            if (dataType != null)
            {
                Type baseType = dataType.GetType().BaseType;
                // Enum data types are detected by a base type name beginning with "Enum" and are
                // shown as a combo box; everything else gets a text box.
                if (baseType != null && baseType.Name.StartsWith("Enum"))
                {

                    //enum -> combobox and list items
                    controlInfo.ValueControlType = ScopeCommon.ValueControlType.ComboBox;
                    // The possible values come from the parameter manager service for this edit
                    // attribute, in the order it returns them.
                    System.Collections.ObjectModel.Collection<string> list = new System.Collections.ObjectModel.Collection<string>(parameterManagerService.GetPossibleValues(edit));
                    // The items are replaced only when they differ, so an unchanged list keeps its
                    // instance.
                    if (!ScopeCommon.Utilities.AreEnumItemsEqual(controlInfo.EnumItems, list))
                    {
                        controlInfo.EnumItems = list;
                    }
                }
                else
                {
                    // Type is Numeric Or String -> Textbox
                    controlInfo.ValueControlType = ScopeCommon.ValueControlType.TextBox;
                }
            }
            // An empty display value leaves the control's previous Value in place.
            string _dispValue = parameterManagerService.GetDisplayModeValue(edit);
            if (!string.IsNullOrEmpty(_dispValue))
                controlInfo.Value = _dispValue;

            // When the ModifiedFS property is present, its boolean value is copied to Modified.
            // Without it, Modified is not touched.
            ParametersManager.Valorizations.Attributes.IAttribute modifFS = edit.GetProperty("ModifiedFS");
            if (modifFS != null)
            {
                controlInfo.Modified = modifFS.AsBoolean();
            }
        }

        public IList<ScopeCommon.ParamControlInfo> GetCurrentCaptureParameters()
        {
            // The entries are cast to CaptureDataParameterInfo by the foreach. Each value is the
            // parameter's CaptureValue, and no control type is chosen for capture parameters.
            List<ParameterInfo> captureParameters = scopeConfiguration.ActiveScope.Capture.ParametersList;
            List<ScopeCommon.ParamControlInfo> captureParameterInfoList = new List<ScopeCommon.ParamControlInfo>(captureParameters.Count);

            foreach (CaptureDataParameterInfo item in captureParameters)
            {
                string shortLabel = item.ParameterCaption(0);
                shortLabel += string.IsNullOrEmpty(item.ParameterCaption(1)) ? "" : " : " + item.ParameterCaption(1);
                ScopeCommon.ParamControlInfo parameterInfo = new ScopeCommon.ParamControlInfo() { Code = item.Id, LongLabel = shortLabel, DeviceName = item.DeviceName, Path = item.Path, Value = item.CaptureValue, Tooltip = Utility.GetToolTip(item) };
                captureParameterInfoList.Add(parameterInfo);
            }

            return captureParameterInfoList;
        }

        public IList<ScopeCommon.ChannelParamControlInfo> GetCurrentChannelParameters()
        {
            List<ChannelInfo> channelParameters = scopeConfiguration.ActiveScope.Channels;
            List<ScopeCommon.ChannelParamControlInfo> channelParameterInfoList = new List<ScopeCommon.ChannelParamControlInfo>(channelParameters.Count);

            // Channels without parameter info are skipped, so the result can be shorter than the
            // channel list, and every entry returned is marked Enabled.
            foreach (var item in channelParameters)
            {
                if (item.ChannelParamInfo != null)
                {
                    string shortLabel = item.ChannelParamInfo.ParameterCaption(0);
                    shortLabel += string.IsNullOrEmpty(item.ChannelParamInfo.ParameterCaption(1)) ? "" : " : " + item.ChannelParamInfo.ParameterCaption(1);
                    // A channel with no captions falls back to its parameter Id as the label.
                    shortLabel = string.IsNullOrEmpty(shortLabel) ? item.ChannelParamInfo.Id : shortLabel;
                    ScopeCommon.ChannelParamControlInfo parameterInfo = new ScopeCommon.ChannelParamControlInfo() { Code = item.ChannelParamInfo.Id, LongLabel = shortLabel, Enabled = true, DeviceName = item.ChannelParamInfo.DeviceName, Path = item.ChannelParamInfo.Path, Tooltip = Utility.GetToolTip(item.ChannelParamInfo), Color = item.ChannelParamInfo.ChannelColor };
                    channelParameterInfoList.Add(parameterInfo);
                }
            }

            return channelParameterInfoList;
        }

        /// <summary>
        /// prompt user before remove a
        /// and remove all traces from scope faceplate
        /// </summary>
        /// <returns></returns>
        public bool DeleteAllTraces()
        {
            bool _Result = false;

            ScopeGUI.Services.DialogService.SetResource(this.kernel);
            // The question defaults to No. Only a Yes deletes the traces and resets the next
            // active trace in the configuration, in that order.
            if (ScopeGUI.Services.DialogService.DisplayMessageDialogBox(new MsgConf(MsgIco.MsgIco_Warning, MsgStyle.MsgStyle_YesNo, MsgBt.MsgBt_No, Properties.Resources.Message_Title_DeleteAllTrace), this.kernel, new List<string>() { ScopeGUI.Properties.Resources.Message_DeleteAllTraces }) == MsgBt.MsgBt_Yes)
            {
                this.TraceController.DeleteAllTrace();
                this.scopeConfiguration.ResetNextActiveTrace();
                _Result = true;
            }
            return _Result;
        }

        internal void SetFunctions(ScopeCommon.FunctionState functionState)
        {
            // An empty function Id is ignored. Otherwise notifications are enabled again after
            // every change.
            if (!String.IsNullOrEmpty(functionState.FuntionId))
            {
                this.scopeGUIBrick.functionManager.ChangeFunctionState(this.funcModelId, functionState.FuntionId, functionState.FuntionName, functionState.State);
                this.scopeGUIBrick.functionManager.EnableNotifications(true);
            }
        }
        public void SetLoadingState(bool newValue)
        {
            // The same flag is set on this controller and on each of the five sub-controllers, so
            // they all enter and leave the loading state together.
            this.Loading = newValue;
            this.ChannelController.Loading = newValue;
            this.TriggerController.Loading = newValue;
            this.SettingsController.Loading = newValue;
            this.CaptureDataController.Loading = newValue;
            this.TraceController.Loading = newValue;
        }

        /// <summary>
        /// Read by ValidateModification to decide whether the parameters manager must validate
        /// pending changes, and sent to it with the request.
        /// </summary>
        protected KernelInterfaces.Techno.TypeOfDatasetChange TypeOfDataChanged
        {
            get { return this._typeOfDataChanged; }
            set { this._typeOfDataChanged = value; }
        }

        /// <summary>
        /// Virtual, so a derived controller can report a different change type. This version always
        /// goes back to ParameterValue.
        /// </summary>
        protected virtual void UpdateModifiedDataType()
        {
            this.TypeOfDataChanged = KernelInterfaces.Techno.TypeOfDatasetChange.ParameterValue;
        }

        /// <summary>
        /// With no pending modification the check passes at once. If the service is missing or
        /// returns no boolean, the result is also true.
        /// </summary>
        protected bool ValidateModification()
        {
            bool _result = true;
            // NoModification skips the service call, and the check passes.
            if (this.TypeOfDataChanged != KernelInterfaces.Techno.TypeOfDatasetChange.NoModification)
            {
                string serviceId = "ParametersManagerServices";
                if (this.kernel.ServicesManager.SynchronousServiceRegistered(serviceId))
                {
                    // The request is the validation command followed by the change type. The
                    // reply's first element, when it is a bool, is the result.
                    object[] data = new object[] { ParametersManager.Services.PMServicesType.ValidateModification,
                                               this.TypeOfDataChanged };
                    object[] result = this.kernel.ServicesManager.ExecuteInternalService(serviceId, data);
                    if (result != null)
                    {
                        if (result.Length > 0 && result[0] is bool)
                        {
                            _result = (bool)result[0];
                        }
                    }
                }
            }
            return _result;
        }

        /// <summary>
        /// A null input gives null. Only the device name, path, label and Id are copied, and color
        /// and enabled state keep their defaults.
        /// </summary>
        private ScopeCommon.ChannelParamControlInfo ConvertToChannelParamControllInfo(ChannelParameterInfo temp)
        {
            ScopeCommon.ChannelParamControlInfo controlInfoParameter = null;
            if (temp != null)
            {
                controlInfoParameter = new ScopeCommon.ChannelParamControlInfo();

                controlInfoParameter.DeviceName = temp.DeviceName;
                controlInfoParameter.Path = temp.Path;

                controlInfoParameter.LongLabel = temp.LongLabel;
                controlInfoParameter.Code = temp.Id;

            }

            return controlInfoParameter;
        }

        /// <summary>
        /// Sets the cached type, the configuration and the device service to the same scope, then
        /// resets channel groups and goes back to the time display, so each scope section loads
        /// from a clean state.
        /// </summary>
        private void ResetScope(ScopeCommon.ScopeType scope)
        {
            // Writes the cached field directly instead of going through the SelectedScopeType
            // setter, so the reset happens even when the type hasn't changed. The HMI is told
            // synchronously.
            this.selectedScopeType = scope;
            this.scopeConfiguration.ActiveScopeType = scope;
            this.iDeviceParameterService.SetActiveScope(this.scopeConfiguration.ActiveScopeType);
            SendInfoToHMI("SetScopeType", this.selectedScopeType);
            this.ChannelController.ResetChannelGroups();
            this.ChannelController.SetTraceDisplayMode(ScopeCommon.TraceDisplayType.Time);
        }
    }

}
