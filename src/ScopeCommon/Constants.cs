namespace ScopeCommon
{
    using System;

    /// <summary>
    /// <b>CLS Compliant Types</b>
    /// </summary>
    [CLSCompliant(true)]
    public static class Constants
    {
        #region Constants

        /// <summary>
        /// The active trace.
        /// </summary>
        public const string ActiveTrace = "ActiveTrace";

        /// <summary>
        /// The auto.
        /// </summary>
        public const string Auto = "Auto";

        /// <summary>
        /// The capture.
        /// </summary>
        public const string Capture = "Capture";

        /// <summary>
        /// The capture data.
        /// </summary>
        public const string CaptureData = "CaptureData";
        
        /// <summary>
        /// The capture data enable flag.
        /// </summary>
        public const string CaptureDataEnable = "CaptureDataEnable";

        /// <summary>
        /// The channels.
        /// </summary>
        public const string Channels = "Channels";

        /// <summary>
        /// The color.
        /// </summary>
        public const string Color = "Color";

        /// <summary>
        /// The comment.
        /// </summary>
        public const string Comment = "Comment";

        /// <summary>
        /// The configuration description.
        /// </summary>
        public const string ConfigDescription = "ConfigDescription";

        /// <summary>
        ///  Device Model Name
        /// </summary>
        public const string DeviceModelName = "DeviceParameters";

        /// <summary>
        /// The comments dialog panel.
        /// </summary>
        public const string DialogPanelAddComment = "AddTraceComment";

        /// <summary>
        /// The fft configuration dialog panel.
        /// </summary>
        public const string DialogPanelFftConfiguration = "FftConfiguration";

        /// <summary>
        /// The show/hide performance cursor dialog panel.
        /// </summary>
        public const string ShowPerformanceCursor = "ShowPerformanceCursor";

        /// <summary>
        /// The select parameter dialog panel.
        /// </summary>
        public const string DialogPanelSelectParameter = "SelectScopeParameter";

        /// <summary>
        /// The dtm id.
        /// </summary>
        public const string DtmId = "DtmId";

        /// <summary>
        /// The enabled.
        /// </summary>
        public const string Enabled = "Enabled";

        /// <summary>
        /// The expert.
        /// </summary>
        public const string Expert = "Expert";

        /// <summary>
        /// The fast.
        /// </summary>
        public const string Fast = "Fast";

        /// <summary>
        /// The fast channels.
        /// </summary>
        public const string FastChannels = "FastChannels";

        /// <summary>
        /// The fast expert trigger 1.
        /// </summary>
        public const string FastExpertTrigger1 = "FastExpertTrigger1";

        /// <summary>
        /// The fast expert trigger 2.
        /// </summary>
        public const string FastExpertTrigger2 = "FastExpertTrigger2";

        /// <summary>
        /// The fast expert triggers.
        /// </summary>
        public const string FastExpertTriggers = "FastExpertTriggers";

        /// <summary>
        /// The fast scope.
        /// </summary>
        public const string FastScope = "FastScope";

        /// <summary>
        /// The fast standard trigger 1.
        /// </summary>
        public const string FastStandardTrigger1 = "FastStandardTrigger1";

        /// <summary>
        /// The fast standard trigger 2.
        /// </summary>
        public const string FastStandardTrigger2 = "FastStandardTrigger2";

        /// <summary>
        /// The fast standard triggers.
        /// </summary>
        public const string FastStandardTriggers = "FastStandardTriggers";

        /// <summary>
        /// The fast triggers.
        /// </summary>
        public const string FastTriggers = "FastTriggers";

        /// <summary>
        /// The Fft number of points.
        /// </summary>
        public const int FFT_NUMBER_POINT = 128;

        /// <summary>
        /// The fft starting point.
        /// </summary>
        public const int FFT_STARTING_POINT = 0;

        /// <summary>
        /// Value indicating whether trace click toggling is disabled/enabled or not. 
        /// If it is already enabled and further click is done then it is forced enable again only if this flag is set.
        /// </summary>
        public const string KeepTraceActivated = "KeepTraceActivated";

        /// <summary>
        /// The last error message.
        /// </summary>
        public const string LastErrorMessage = "LastErrorMessage";

        /// <summary>
        /// The last error service.
        /// </summary>
        public const string LastErrorService = "LastErrorService";

        /// <summary>
        /// The linked with condition.
        /// </summary>
        public const string LinkedWithCondition = "LinkedWithCondition";

        /// <summary>
        /// The link with next condition.
        /// </summary>
        public const string LinkWithNextCondition = "LinkWithNextCondition";

        /// <summary>
        /// Parameter Device Name
        /// </summary>
        public const string ParameterDeviceName = "ParameterDeviceName";

        /// <summary>
        /// Device Names list
        /// </summary>
        public const string ParameterDeviceNamesList = "ParameterDeviceNamesList";

        /// <summary>
        /// Parameter path
        /// </summary>
        public const string ParameterPath = "ParameterPath";

        /// <summary>
        /// The trace data name.
        /// </summary>
        public const string TraceDataName = "Name";

        /// <summary>
        /// The Parameter Settings used by Data presenter where all Settings related values are stored
        /// </summary>
        public const string ParameterSettings = "ParametersSetting";

        /// <summary>
        /// The parameters list.
        /// </summary>
        public const string ParametersList = "ParametersList";

        /// <summary>
        /// The Parameter Settings used by ScopeControl variable data where all Settings related information is stored
        /// </summary>
        public const string ParametersSetting = "ParametersSetting";

        /// <summary>
        /// The parameters settings device names.
        /// </summary>
        public const string ParametersSettingsDeviceNames = "ParametersSettingsDeviceNames";

        /// <summary>
        /// The parameters settings path.
        /// </summary>
        public const string ParametersSettingsPath = "ParametersSettingsPath";

        /// <summary>
        /// The parameters settings values.
        /// </summary>
        public const string ParametersSettingsValues = "ParametersSettingsValues";

        /// <summary>
        /// The parameters values.
        /// </summary>
        public const string ParametersValues = "ParametersValues";

        /// <summary>
        /// The remaining recording time.
        /// </summary>
        public const string RemainingRecordingTime = "RemainingRecordingTime";

        /// <summary>
        /// The window points.
        /// </summary>
        public const string WindowPoints = "WindowPoints";

        /// <summary>
        /// The run.
        /// </summary>
        public const string Run = "Run";

        /// <summary>
        /// The sampling.
        /// </summary>
        public const string Sampling = "Sampling";

        /// <summary>
        /// The scope.
        /// </summary>
        public const string Scope = "Scope";

        /// <summary>
        /// The scope acquisition.
        /// </summary>
        public const string ScopeAcquisition = "ScopeAcquisition";

        /// <summary>
        /// The scope configuration.
        /// </summary>
        public const string ScopeConfig = "ScopeConfig";

        /// <summary>
        ///  Scope Model Name
        /// </summary>
        public const string ScopeModelName = "ScopeDataPM";

        /// <summary>
        /// The scope trace channel links.
        /// </summary>
        public const string ScopeTraceChannelLinks = "ScopeTraceChannelLinks";

        /// <summary>
        /// The scope traces.
        /// </summary>
        public const string ScopeTraces = "ScopeTraces";

        /// <summary>
        /// The selected.
        /// </summary>
        public const string Selected = "Selected";

        /// <summary>
        /// The selected delay.
        /// </summary>
        public const string SelectedDelay = "SelectedDelay";

        /// <summary>
        /// The selected display trigger type.
        /// </summary>
        public const string SelectedDisplay = "SelectedDisplay";

        /// <summary>
        /// The selected duration.
        /// </summary>
        public const string SelectedDuration = "SelectedDuration";

        /// <summary>
        /// The selected filter.
        /// </summary>
        public const string SelectedFilter = "SelectedFilter";

        /// <summary>
        /// The selected mode.
        /// </summary>
        public const string SelectedMode = "SelectedMode";

        /// <summary>
        /// The selected preset rate.
        /// </summary>
        public const string SelectedPresetRate = "SelectedPresetRate";

        /// <summary>
        /// The selected rate.
        /// </summary>
        public const string SelectedRate = "SelectedRate";

        /// <summary>
        /// The selected scope type.
        /// </summary>
        public const string SelectedScopeType = "SelectedScopeType";

        /// <summary>
        /// The settings panel.
        /// </summary>
        public const string SettingPanel = "SettingPanel";

        /// <summary>
        ///  Single Mode
        /// </summary>
        public const string Single = "Single";

        /// <summary>
        /// The slow.
        /// </summary>
        public const string Slow = "Slow";

        /// <summary>
        /// The slow channels.
        /// </summary>
        public const string SlowChannels = "SlowChannels";

        /// <summary>
        /// The slow expert trigger 1.
        /// </summary>
        public const string SlowExpertTrigger1 = "SlowExpertTrigger1";

        /// <summary>
        /// The slow expert trigger 2.
        /// </summary>
        public const string SlowExpertTrigger2 = "SlowExpertTrigger2";

        /// <summary>
        /// The slow expert triggers.
        /// </summary>
        public const string SlowExpertTriggers = "SlowExpertTriggers";

        /// <summary>
        /// The slow scope.
        /// </summary>
        public const string SlowScope = "SlowScope";

        /// <summary>
        /// The slow standard trigger 1.
        /// </summary>
        public const string SlowStandardTrigger1 = "SlowStandardTrigger1";

        /// <summary>
        /// The slow standard trigger 2.
        /// </summary>
        public const string SlowStandardTrigger2 = "SlowStandardTrigger2";

        /// <summary>
        /// The slow standard triggers.
        /// </summary>
        public const string SlowStandardTriggers = "SlowStandardTriggers";

        /// <summary>
        /// The slow triggers.
        /// </summary>
        public const string SlowTriggers = "SlowTriggers";

        /// <summary>
        /// The standard.
        /// </summary>
        public const string Standard = "Standard";

        /// <summary>
        /// The start enable.
        /// </summary>
        public const string StartEnable = "StartEnable";

        /// <summary>
        ///  Start Stop Mode
        /// </summary>
        public const string StartStop = "StartStop";

        /// <summary>
        /// The status.
        /// </summary>
        public const string Status = "Status";

        /// <summary>
        /// The stop enable.
        /// </summary>
        public const string StopEnable = "StopEnable";

        /// <summary>
        /// The trace.
        /// </summary>
        public const string Trace = "Trace";

        /// <summary>
        /// File etensions.
        /// </summary>
        public const string TRACE_FILE_EXT_ASCII = ".ascii";

        /// <summary>
        /// The trace file extensions include the leading dot, so they can be appended directly to a
        /// base file name.
        /// </summary>
        public const string TRACE_FILE_EXT_CSV = ".csv";

        public const string TRACE_FILE_EXT_PS3TRACE = ".ps3trace";

        public const string TRACE_FILE_EXT_TXT = ".txt";

        public const string TRACE_FILE_EXT_XLS = ".xls";

        /// <summary>
        /// The trace 1.
        /// </summary>
        public const string Trace1 = "Trace1";

        /// <summary>
        /// The trace 2.
        /// </summary>
        public const string Trace2 = "Trace2";

        /// <summary>
        /// The trace 3.
        /// </summary>
        public const string Trace3 = "Trace3";

        /// <summary>
        /// The trace 4.
        /// </summary>
        public const string Trace4 = "Trace4";

        /// <summary>
        /// The trace type.
        /// </summary>
        public const string TraceType = "TraceType";

        /// <summary>
        /// The trigger.
        /// </summary>
        public const string Trigger = "Trigger";

        /// <summary>
        /// The trigger 1.
        /// </summary>
        public const string Trigger1 = "Trigger1";

        /// <summary>
        /// The trigger 2.
        /// </summary>
        public const string Trigger2 = "Trigger2";

        /// <summary>
        /// The triggers.
        /// </summary>
        public const string Triggers = "Triggers";

        /// <summary>
        /// The type.
        /// </summary>
        public const string Type = "Type";

        /// <summary>
        /// The X label.
        /// </summary>
        public const string UnitXLabel = "UnitXLabel";

        /// <summary>
        /// The Y label.
        /// </summary>
        public const string UnitYLabel = "UnitYLabel";

        /// <summary>
        /// The used devices.
        /// </summary>
        public const string UsedDevices = "UsedDevices";

        /// <summary>
        /// The user preference.
        /// </summary>
        public const string UserPreference = "UserPreference";

        /// <summary>
        /// The value.
        /// </summary>
        public const string value = "value";

        /// <summary>
        /// The value 1.
        /// </summary>
        public const string Value1 = "Value1";

        /// <summary>
        /// The value 2.
        /// </summary>
        public const string Value2 = "Value2";

        /// <summary>
        /// The value 3.
        /// </summary>
        public const string Value3 = "Value3";

        /// <summary>
        /// The value 4.
        /// </summary>
        public const string Value4 = "Value4";

        /// <summary>
        /// The value 5.
        /// </summary>
        public const string Value5 = "Value5";

        /// <summary>
        /// The visible.
        /// </summary>
        public const string Visible = "Visible";

        /// <summary>
        /// The width.
        /// </summary>
        public const string Width = "Width";

        /// <summary>
        /// The XML encoding.
        /// </summary>
        public const string XML_ENCODING = "utf-8";

        /// <summary>
        /// The XML version.
        /// </summary>
        public const string XML_VERSION = "1.0";

        /// <summary>
        /// Number Four.
        /// </summary>
        public const int NUMBER_FOUR = 4;

        /// <summary>
        /// Number One.
        /// </summary>
        public const int NUMBER_ONE = 1;

        /// <summary>
        /// Number Three.
        /// </summary>
        public const int NUMBER_THREE = 3;

        /// <summary>
        /// Number Two.
        /// </summary>
        public const int NUMBER_TWO = 2;

        /// <summary>
        /// Number Zero.
        /// </summary>
        public const int NUMBER_ZERO = 0;

        /// <summary>
        /// Constant coming from WIPM config file: TriggerMode
        /// </summary>
        public const string ATTR_TRIGGERMODE = "TriggerMode";

        /// <summary>
        /// Constant coming from WIPM config file: Auto
        /// </summary>
        public const string TRIGGER_MODE_AUTO = "Auto";

        /// <summary>
        /// Constant coming from WIPM config file: Single
        /// </summary>
        public const string TRIGGER_MODE_SINGLE = "Single";

        /// <summary>
        /// Constant coming from WIPM config file: StartStop
        /// </summary>
        public const string TRIGGER_MODE_START_STOP = "StartStop";

        #endregion

        /// <summary>
        ///  Constant coming from WIPM config file: TriggerSpecifications
        /// </summary>
        public const string GRP_TRIGGER_SPECIFICATION = "TriggerSpecifications";

        /// <summary>
        ///  Constant coming from WIPM config file: TriggerViews
        /// </summary>
        public const string ATTR_TRIGGERVIEWS = "TriggerViews";

        /// <summary>
        /// Constant coming from WIPM config file: TriggerConditionType
        /// </summary>
        public const string ATTR_TRIGGERCONDITIONTYPE = "TriggerConditionType";

        /// <summary>
        /// Constant coming from WIPM config file: MultiConditionLinks 
        /// </summary>
        public const string ATTR_MULTICONDITIONLINKS = "MultiConditionLinks";

        /// <summary>
        /// Constant types coming from WIPM config file
        /// </summary>
        public const string TRIGGERS_TYPE_GROWING_EDGE = "RisingEdge";

        /// <summary>
        /// Constant types coming from WIPM config file
        /// </summary>
        public const string TRIGGERS_TYPE_FALLING_GROWING_EDGE = "LimitCrossing";

        /// <summary>
        /// Constant types coming from WIPM config file
        /// </summary>
        public const string TRIGGERS_TYPE_FALLING_EDGE = "FallingEdge";

        /// <summary>
        /// Constant types coming from WIPM config file
        /// </summary>
        public const string TRIGGERS_TYPE_WINDOWS_OUT = "WindowsOut";

        /// <summary>
        /// Constant types coming from WIPM config file
        /// </summary>
        public const string TRIGGERS_TYPE_WINDOWS_IN = "WindowsIn";

        /// <summary>
        /// Constant types coming from WIPM config file
        /// </summary>
        public const string TRIGGERS_TYPE_BINART_AND = "BinaryAnd";

        /// <summary>
        /// Constant types coming from WIPM config file
        /// </summary>
        public const string TRIGGERS_TYPE_BINART_OR = "BinaryOr";

        /// <summary>
        /// Constant condiitons coming from WIPM config file
        /// </summary>
        public const string TRIGGER_CONDITION_AND = "And";

        /// <summary>
        /// Constant condiitons coming from WIPM config file
        /// </summary>
        public const string TRIGGER_CONDITION_OR = "Or";

        /// <summary>
        /// The select parameter dialog.
        /// </summary>
        public const string SelectParameterDialog = "ScopeParamSelectionDialog";

        /// <summary>
        /// The modify select parameter dialog.
        /// </summary>
        public const string SelectParameterModifyDialog = "ScopeParamSelectionModifyDialog";

        /// <summary>
        /// The supported slow Scope channel parameter group
        /// </summary>
        public const string SUPPORTED_SLOW_SCOPE_CHANNEL_PARAMETER_GROUP = "SlowSupportedChannelParameters";

        /// <summary>
        /// The current slow Scope channel parameter group
        /// </summary>
        public const string CURRENT_SLOW_SCOPE_PARAMETER_GROUP = "SlowCurrentChannelParameters";

        /// <summary>
        /// The supported fast Scope channel parameter group
        /// </summary>
        public const string SUPPORTED_FAST_SCOPE_CHANNEL_PARAMETER_GROUP = "FastSupportedChannelParameters";

        /// <summary>
        /// The current fast Scope parameter group
        /// </summary>
        public const string CURRENT_FAST_SCOPE_PARAMETER_GROUP = "FastCurrentChannelParameters";

        /// <summary>
        /// The supported slow Scope trigger parameter group
        /// </summary>
        public const string SUPPORTED_SLOW_SCOPE_TRIGGER_PARAMETER_GROUP = "SlowSupportedTriggerParameters";

        /// <summary>
        /// The supported fast Scope trigger parameter group
        /// </summary>
        public const string SUPPORTED_FAST_SCOPE_TRIGGER_PARAMETER_GROUP = "FastSupportedTriggerParameters";

        /// <summary>
        /// The current slow Scope trigger parameter group
        /// </summary>
        public const string CURRENT_SLOW_SCOPE_TRIGGER_PARAMETER_GROUP = "SlowCurrentTriggerParameters";

        /// <summary>
        /// The current fast Scope trigger parameter group
        /// </summary>
        public const string CURRENT_FAST_SCOPE_TRIGGER_PARAMETER_GROUP = "FastCurrentTriggerParameters";

        /// <summary>
        /// The supported slow Scope settings parameter group
        /// </summary>
        public const string SUPPORTED_SLOW_SCOPE_SETTINGS_PARAMETER_GROUP = "SlowSupportedParametersSettings";

        /// <summary>
        /// The supported fast Scope settings parameter group
        /// </summary>
        public const string SUPPORTED_FAST_SCOPE_SETTINGS_PARAMETER_GROUP = "FastSupportedParametersSettings";

        /// <summary>
        /// The current slow Scope settings parameter group
        /// </summary>
        public const string CURRENT_SLOW_SCOPE_SETTINGS_PARAMETER_GROUP = "SlowCurrentSettingsParameters";

        /// <summary>
        /// The current fast Scope settings parameter group
        /// </summary>
        public const string CURRENT_FAST_SCOPE_SETTINGS_PARAMETER_GROUP = "FastCurrentSettingsParameters";

        /// <summary>
        /// The supported slow Scope captures data parameter group
        /// </summary>
        public const string SUPPORTED_SLOW_SCOPE_CAPTURE_PARAMETER_GROUP = "SlowSupportedCaptureDataParameters";

        /// <summary>
        /// The supported fast Scope captures data parameter group
        /// </summary>
        public const string SUPPORTED_FAST_SCOPE_CAPTURE_PARAMETER_GROUP = "FastSupportedCaptureDataParameters";

        /// <summary>
        /// The current slow Scope captures data parameter group
        /// </summary>
        public const string CURRENT_SLOW_SCOPE_CAPTURE_PARAMETER_GROUP = "SlowCurrentCaptureDataParameters";

        /// <summary>
        /// The current fast Scope captures data parameter group
        /// </summary>
        public const string CURRENT_FAST_SCOPE_CAPTURE_PARAMETER_GROUP = "FastCurrentCaptureDataParameters";
    }
}
