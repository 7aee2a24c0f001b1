/// <summary>
///   Description:  Scope Message Id Definitions
/// </summary>

namespace ScopeCommon
{
    /// <summary>
    /// Holds string message identifiers in four nested static classes. Each is a public const
    /// string, so C# copies the value into every assembly that uses it at compile time; changing a
    /// value needs those assemblies rebuilt, while renaming a field alone leaves the sent string
    /// unchanged.
    /// </summary>
    public static class MessageIds
    {
        /// <summary>
        /// Messages for Functions called as a result of event actions  .
        /// </summary>

        public static class Event
        {
            /// <summary>
            /// Each value here is compared as a plain string, so the nested class a constant lives
            /// in does not travel with it; identical values in different classes are the same
            /// message to any code that checks only the string.
            /// </summary>
            public const string ChangeDisplayMode = "ChangeDisplayMode";
            public const string AddTraceComment = "AddTraceComment";
            /// <summary>
            /// Has the same value as SetInfo.ScopeTypeChanged, and differs from ScopeTypeSelection
            /// and SetScopeType, which are separate messages.
            /// </summary>
            public const string ScopeTypeChanged = "ScopeTypeChanged";
            public const string ScopeTypeSelection = "ScopeTypeSelection";
            /// <summary>
            /// SaveTraceImage, CopyTraceImageToClipboard and PerformAction.SaveCopyTraceImage are
            /// three distinct strings, so a handler for one does not receive the others.
            /// </summary>
            public const string SaveTraceImage = "SaveTraceImage";
            public const string CopyTraceImageToClipboard = "CopyTraceImageToClipboard";
            public const string ToggleWidget = "ToggleWidget";
            public const string ReloadData = "ReloadData";
            /// <summary>
            /// ForceTriggerStopEnable and ForceTriggerStartEnable are separate identifiers, as are
            /// StartEnable and StopEnable below.
            /// </summary>
            public const string ForceTriggerStopEnable = "ForceTriggerStopEnable";
            public const string UpdateChannelOnKeepTraceChange = "UpdateChannelOnKeepTraceChange";
            public const string ParameterUnitChanged = "ParameterUnitChanged";
            public const string SetTraceDisplayType = "SetTraceDisplayType";
            public const string AutoScale = "AutoScale";
            /// <summary>
            /// UpdateTrace is a prefix of UpdateTraceData; exact equality tells them apart, but
            /// matching by prefix would take one for the other.
            /// </summary>
            public const string UpdateTraceData = "UpdateTraceData";
            public const string ClearTraceHMI = "ClearTraceHMI";
            public const string ClearDataPoints = "ClearDataPoints";
            public const string UpdateTrace = "UpdateTrace";
            public const string FirstRun = "FirstRun";
            public const string ResetTraceAge = "ResetTraceAge";
            /// <summary>
            /// RemoveChannelTrace and AddChannelTrace differ from RemoveChannel, AddChannel and
            /// RemoveTrace further down; each string is its own message.
            /// </summary>
            public const string RemoveChannelTrace = "RemoveChannelTrace";
            public const string AddChannelTrace = "AddChannelTrace";
            public const string ScopeStateCurrent = "ScopeStateCurrent";
            public const string ProcessKeepTrace = "ProcessKeepTrace";
            public const string PrepareToExecute = "PrepareToExecute";
            public const string ScopeConfigureEnable = "ScopeConfigureEnable";
            public const string ForceTriggerStartEnable = "ForceTriggerStartEnable";
            /// <summary>
            /// StartEnable, AcquisitionStatus and StopEnable do not equal
            /// GetInfo.Acquisition_StartEnable, Acquisition_Status and Acquisition_StopEnable,
            /// which add a prefix and an underscore.
            /// </summary>
            public const string StartEnable = "StartEnable";
            public const string AcquisitionStatus = "AcquisitionStatus";
            public const string StopEnable = "StopEnable";
            public const string RecordingTime = "RecordingTime";
            public const string ShowTrace = "ShowTrace";
            public const string ChangeTraceColor = "ChangeTraceColor";
            /// <summary>
            /// The field is spelled InvertYaxis but its value is InvertYAxis, equal to
            /// SetInfo.InvertYAxis; default .NET string equality is case-sensitive, so the value,
            /// not the field's casing, is what must match.
            /// </summary>
            public const string InvertYaxis = "InvertYAxis";
            public const string SetTraceSampling = "SetTraceSampling";
            /// <summary>
            /// Same value as PerformAction.ChangeTraceSelection.
            /// </summary>
            public const string ChangeTraceSelection = "ChangeTraceSelection";
            public const string SetTraceSamplingWindow = "SetTraceSamplingWindow";
            public const string RemoveChannel = "RemoveChannel";
            public const string AddChannel = "AddChannel";
            /// <summary>
            /// Same value as PerformAction.SelectTrace.
            /// </summary>
            public const string SelectTrace = "SelectTrace";
            public const string UnSelectChannels = "UnSelectChannels";
            /// <summary>
            /// Same value as SetInfo.ApplyScaling.
            /// </summary>
            public const string ApplyScaling = "ApplyScaling";
            public const string UpdateFastScopeDuration = "UpdateFastScopeDuration";
            public const string SetControlValue = "SetControlValue";
            public const string SetControlModifiedState = "SetControlModifiedState";
            public const string SetSynchronizedValue = "SetSynchronizedValue";
            public const string SamplingRateChanged = "SamplingRateChanged";
            /// <summary>
            /// Same value as PerformAction.ShowPerformanceCursor.
            /// </summary>
            public const string ShowPerformanceCursor = "ShowPerformanceCursor";
            public const string RecalculateGraphSizes = "RecalculateGraphSizes";
            public const string RemoveCustomCursor = "RemoveCustomCursor";
            public const string SetCaptureValue = "SetCaptureValue";
            public const string SetScopeType = "SetScopeType";
            /// <summary>
            /// RemoveTrace differs from PerformAction.TraceDeleted and
            /// PerformAction.DeleteAllTrace.
            /// </summary>
            public const string RemoveTrace = "RemoveTrace";
        }

        /// <summary>
        /// Messages for Functions that are called to request information.
        /// </summary>

        public static class GetInfo
        {
            /// <summary>
            /// Most identifiers here start with Get, but several, such as HasTraces, Duration and
            /// Rate, do not; every value in this class is its field name, so the prefix means
            /// nothing beyond the string itself.
            /// </summary>
            public const string GetStartStopDelayFilter = "GetStartStopDelayFilter";
            public const string GetTriggerFilter = "GetTriggerFilter";
            /// <summary>
            /// GetTriggerDelay and TriggerDelay further down are two different strings.
            /// </summary>
            public const string GetTriggerDelay = "GetTriggerDelay";
            public const string GetTriggerMode = "GetTriggerMode";
            /// <summary>
            /// GetSelectedTriggerParameters is a prefix of GetSelectedTriggerParametersCount, so
            /// only exact matching separates them.
            /// </summary>
            public const string GetSelectedTriggerParameters = "GetSelectedTriggerParameters";
            public const string GetSelectedTriggerParametersCount = "GetSelectedTriggerParametersCount";
            public const string GetTriggerParameterList = "GetTriggerParameterList";
            public const string TriggerConfigData = "TriggerConfigData";
            public const string HasTraces = "HasTraces";
            public const string InitializeScope = "InitializeScope";
            public const string ActiveScopeType = "ActiveScopeType";
            public const string Acquisition_StartEnable = "Acquisition_StartEnable";
            public const string Acquisition_StopEnable = "Acquisition_StopEnable";
            public const string Acquisition_Status = "Acquisition_Status";
            public const string PresetRate = "PresetRate";
            public const string SamplingData = "SamplingData";
            public const string GetChannelParameterList = "GetChannelParameterList";
            public const string CurrentChannelParameters = "CurrentChannelParameters";
            /// <summary>
            /// Duration and Rate have the same values as SetInfo.Duration and SetInfo.Rate.
            /// </summary>
            public const string Duration = "Duration";
            public const string Rate = "Rate";
            public const string TriggerDelay = "TriggerDelay";
            /// <summary>
            /// Uses the plural Settings, while PerformAction uses the singular, as in
            /// AddSettingParameter; the two spellings are different strings.
            /// </summary>
            public const string GetSettingsParameterList = "GetSettingsParameterList";
            public const string CurrentSettingsParameters = "CurrentSettingsParameters";
            public const string GetCaptureParameterList = "GetCaptureParameterList";
            public const string CurrentCaptureParameters = "CurrentCaptureParameters";
            public const string InitCaptureData = "InitCaptureData";
            public const string UserIsObserver = "UserIsObserver";
            public const string InitializeChannelGroups = "InitializeChannelGroups";
            public const string InitializeTriggerGroups = "InitializeTriggerGroups";
            public const string InitializeSettingsGroups = "InitializeSettingsGroups";
            public const string InitializeCaptureGroups = "InitializeCaptureGroups";
        }

        /// <summary>
        /// Messages for Functions called as a result of actions  .
        /// </summary>

        public static class PerformAction
        {
            /// <summary>
            /// Identifiers ending in _Trigger are distinct from their unsuffixed forms further
            /// down; only the incremented, decremented and GetEditModeValue identifiers have both
            /// forms in this class.
            /// </summary>
            public const string OnControlValidate_Trigger = "OnControlValidate_Trigger";
            public const string GetEditModeValueFromRawValue_Trigger = "GetEditModeValueFromRawValue_Trigger";
            public const string GetRawValueFromDisplayModeValue_Trigger = "GetRawValueFromDisplayModeValue_Trigger";
            public const string GetDisplayModeFromRawValue_Trigger = "GetDisplayModeFromRawValue_Trigger";
            public const string GetDecrementedEditModeValue_Trigger = "GetDecrementedEditModeValue_Trigger";
            public const string GetIncrementedEditModeValue_Trigger = "GetIncrementedEditModeValue_Trigger";
            /// <summary>
            /// The start/stop trigger identifiers here and further down are separate from the plain
            /// trigger ones such as UpdateTrigger and AddTriggerParameter.
            /// </summary>
            public const string GetStartStopTriggerParameter = "GetStartStopTriggerParameter";
            public const string GetExistingParamsForStartStop = "GetExistingParamsForStartStop";
            public const string RestoreTheLastParametersInSingleAutoModes = "RestoreTheLastParametersInSingleAutoModes";
            public const string UpdateStarStopTrigger = "UpdateStarStopTrigger";
            /// <summary>
            /// UpdateTrigger is distinct from the start/stop variant on the line above.
            /// </summary>
            public const string UpdateTrigger = "UpdateTrigger";
            public const string GetFftConfiguration = "GetFftConfiguration";
            /// <summary>
            /// A single identifier, distinct from Event.SaveTraceImage and
            /// Event.CopyTraceImageToClipboard.
            /// </summary>
            public const string SaveCopyTraceImage = "SaveCopyTraceImage";
            public const string SaveAll = "SaveAll";
            public const string GetParametersFromTrace = "GetParametersFromTrace";
            public const string AddChannelInfoToTrace = "AddChannelInfoToTrace";
            public const string GetTraceDataForChannel = "GetTraceDataForChannel";
            public const string GetTraceListForChannel = "GetTraceListForChannel";
            /// <summary>
            /// ManageKeepTraceAndFetchTraceList, SetKeepTrace and FetchTraceDataList are separate
            /// from Event.ProcessKeepTrace and Event.UpdateChannelOnKeepTraceChange.
            /// </summary>
            public const string ManageKeepTraceAndFetchTraceList = "ManageKeepTraceAndFetchTraceList";
            public const string IncrementNextActiveTrace = "IncrementNextActiveTrace";
            public const string UpdateParameterSettingsModel = "UpdateParameterSettingsModel";
            public const string SetKeepTrace = "SetKeepTrace";
            public const string FetchTraceDataList = "FetchTraceDataList";
            /// <summary>
            /// AddComment is a prefix of AddCommentTrace, and neither equals Event.AddTraceComment.
            /// </summary>
            public const string AddCommentTrace = "AddCommentTrace";
            public const string AddComment = "AddComment";
            /// <summary>
            /// These four differ from the service names in ScopeFunctionServiceConstants, such as
            /// ScopeImportService, so a message identifier cannot stand in for a service name.
            /// </summary>
            public const string ImportScopeTraces = "ImportScopeTraces";
            public const string ExportScopeTraces = "ExportScopeTraces";
            public const string SaveScopeConfiguration = "SaveScopeConfiguration";
            public const string OpenScopeConfiguration = "OpenScopeConfiguration";
            /// <summary>
            /// PrepareStartDataAcquisition is its own identifier, not a variant of
            /// StartDataAcquisition, and differs from Event.PrepareToExecute.
            /// </summary>
            public const string StartDataAcquisition = "StartDataAcquisition";
            public const string PrepareStartDataAcquisition = "PrepareStartDataAcquisition";
            public const string StopDataAcquisition = "StopDataAcquisition";
            public const string ForceTrigger = "ForceTrigger";
            public const string SelectTrace = "SelectTrace";
            public const string TraceDeleted = "TraceDeleted";
            public const string DeleteAllTrace = "DeleteAllTrace";
            public const string ChangeTraceSelection = "ChangeTraceSelection";
            /// <summary>
            /// Channel, trigger, setting and capture parameters each get Add, Modify, Delete and a
            /// Reset...Groups identifier; GetChannelParameter and GetCaptureParameter have no
            /// setting counterpart in this class.
            /// </summary>
            public const string GetChannelParameter = "GetChannelParameter";
            public const string SelectChannelParameters = "SelectChannelParameters";
            public const string SelectChannelParametersForModify = "SelectChannelParametersForModify";
            public const string AddChannelParameter = "AddChannelParameter";
            public const string ModifyChannelParameter = "ModifyChannelParameter";
            public const string DeleteChannelParameter = "DeleteChannelParameter";
            public const string ResetChannelGroups = "ResetChannelGroups";
            public const string AddTriggerParameter = "AddTriggerParameter";
            public const string AddStartStopTriggerParameter = "AddStartStopTriggerParameter";
            public const string ModifyTriggerParameter = "ModifyTriggerParameter";
            public const string ModifyStartStopTriggerParameter = "ModifyStartStopTriggerParameter";
            public const string DeleteTriggerParameter = "DeleteTriggerParameter";
            public const string ResetTriggerGroups = "ResetTriggerGroups";
            public const string AddSettingParameter = "AddSettingParameter";
            public const string ModifySettingParameter = "ModifySettingParameter";
            public const string DeleteSettingParameter = "DeleteSettingParameter";
            public const string ResetSettingGroups = "ResetSettingGroups";
            public const string GetCaptureParameter = "GetCaptureParameter";
            public const string AddCaptureParameter = "AddCaptureParameter";
            public const string ModifyCaptureParameter = "ModifyCaptureParameter";
            public const string DeleteCaptureParameter = "DeleteCaptureParameter";
            public const string ResetCaptureGroups = "ResetCaptureGroups";
            /// <summary>
            /// Unsuffixed edit-mode identifiers; each differs from its _Trigger form.
            /// </summary>
            public const string GetIncrementedEditModeValue = "GetIncrementedEditModeValue";
            public const string GetDecrementedEditModeValue = "GetDecrementedEditModeValue";
            public const string GetEditModeValue = "GetEditModeValue";
            public const string GetEditModeValue_Trigger = "GetEditModeValue_Trigger";
            /// <summary>
            /// WriteEditModeValue has no _Trigger form in this class.
            /// </summary>
            public const string WriteEditModeValue = "WriteEditModeValue";
            /// <summary>
            /// Same value as Event.ShowPerformanceCursor.
            /// </summary>
            public const string ShowPerformanceCursor = "ShowPerformanceCursor";
            /// <summary>
            /// Event.AutoScale is a prefix of AutoScaleApplied; they are different messages.
            /// </summary>
            public const string AutoScaleApplied = "AutoScaleApplied";
        }

        /// <summary>
        /// Messages for Functions that are set as a result of change to information.
        /// </summary>

        public static class SetInfo
        {
            /// <summary>
            /// Same value as Event.ScopeTypeChanged.
            /// </summary>
            public const string ScopeTypeChanged = "ScopeTypeChanged";
            public const string Loading = "Loading";
            /// <summary>
            /// SetTriggerFilter, SetTriggerDelay and SetTriggerMode mirror
            /// GetInfo.GetTriggerFilter, GetTriggerDelay and GetTriggerMode; SetTriggerView has no
            /// Get counterpart there.
            /// </summary>
            public const string SetTriggerView = "SetTriggerView";
            public const string SetTriggerFilter = "SetTriggerFilter";
            public const string SetTriggerDelay = "SetTriggerDelay";
            public const string SetTriggerMode = "SetTriggerMode";
            public const string SetFunctions = "SetFunctions";
            /// <summary>
            /// ChannelEnable and ChannelColor differ from Event.ChangeTraceColor.
            /// </summary>
            public const string ChannelEnable = "ChannelEnable";
            public const string ChannelColor = "ChannelColor";
            /// <summary>
            /// Same value as Event.InvertYaxis.
            /// </summary>
            public const string InvertYAxis = "InvertYAxis";
            /// <summary>
            /// Same value as Event.ApplyScaling.
            /// </summary>
            public const string ApplyScaling = "ApplyScaling";
            public const string ShowCyclicError = "ShowCyclicError";
            /// <summary>
            /// TraceDisplayMode differs from Event.SetTraceDisplayType and Event.ChangeDisplayMode.
            /// </summary>
            public const string TraceDisplayMode = "TraceDisplayMode";
            /// <summary>
            /// Duration and Rate have the same values as GetInfo.Duration and GetInfo.Rate.
            /// </summary>
            public const string Duration = "Duration";
            public const string Rate = "Rate";
            /// <summary>
            /// SamplingLevel differs from Event.SamplingRateChanged and GetInfo.SamplingData.
            /// </summary>
            public const string SamplingLevel = "SamplingLevel";
            public const string MarkParameterValidatedStatusChanged = "MarkParameterValidatedStatusChanged";
            public const string RestorePreviouslyValidatedNumericValue = "RestorePreviouslyValidatedNumericValue";
        }
    }
}
