namespace ATS48PlusDriveCommon
{
    /// <summary>
    /// Event names and model paths shared by the drive panels; every value is matched as an exact
    /// string, so spelling and case must stay as written.
    /// </summary>
    public static class Ats48PlusDrivePanelConstants
    {
        /// <summary>
        /// Refers to the relative path corresponding to the device brick
        /// </summary>
        public const string DeviceBrickId = "#DEV#Drive#DeviceModule.DD.Device";

        /// <summary>
        /// Identifies the relative path corresponding to the device module element
        /// </summary>
        public const string DeviceModuleElementId = "#DEV#Drive#DeviceModule.CD.ParameterModel";

        /// <summary>
        /// Represents the device parameters section that contains the parameters
        /// </summary>
        public const string DeviceParameters = "DeviceParameters";

        /// <summary>
        /// Represents the RAM configuration 
        /// </summary>
        public const string RamConfiguration = "RAM";

        /// <summary>
        /// Represents the "Value" attribute of the extra element
        /// </summary>
        public const string ValueAttribute = "Value";

        /// <summary>
        /// Update alarm info CDT service connector event name
        /// </summary>
        public const string UpdateAlarmInfo = "UpdteAlarmInfo";

        /// <summary>
        /// Update alarm history CDT service connector event name
        /// </summary>
        public const string UpdateAlarmHistory = "UploadAlarmHistory";

        /// <summary>
        /// SynchronizationAttribute Path for show warning
        /// </summary>
        public const string SynchronizationAttributePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";

        /// <summary>
        /// Represents the extra messages path
        /// </summary>
        public const string EXTRA_DATA_PATH = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

        /// <summary>
        /// Show identification progress image
        /// </summary>
        public const string ShowFaultUploadProgressImage = "ShowFaultUploadProgressImage";

        /// <summary>
        /// Update fault History in GUI
        /// </summary>
        public const string UpdateFaultHistory = "UpdateFaultHistory";

        /// <summary>
        /// Represents the alarm removed Cdt event
        /// </summary>
        public const string AlarmRemoved = "AlarmRemoved";

        /// <summary>
        /// Represents the new alarm Cdt event
        /// </summary>
        public const string NewAlarm = "NewAlarm";

        /// <summary>
        /// Represents the alarm occured Cdt event
        /// </summary>
        public const string ALARM_OCCURED = "AlarmOccured";

        /// <summary>
        /// Identifies alarm identifier of Alarm group 1
        /// </summary>
        public const string ALARM_GROUP_1_NAME = "Group1";

        /// <summary>
        /// Identifies alarm identifier of Alarm group 2
        /// </summary>
        public const string ALARM_GROUP_2_NAME = "Group2";

        /// <summary>
        /// Identifies alarm identifier of Alarm group 3
        /// </summary>
        public const string ALARM_GROUP_3_NAME = "Group3";

        /// <summary>
        /// Identifies alarm identifier of Alarm group 4
        /// </summary>
        public const string ALARM_GROUP_4_NAME = "Group4";

        /// <summary>
        /// Identifies alarm identifier of Alarm group 5
        /// </summary>
        public const string ALARM_GROUP_5_NAME = "Group5";

        /// <summary>
        /// Identifies alarm identifier of alarms that do not correspond to any alarm group
        /// </summary>
        public const string NO_GROUP = "NoGroup";

        /// <summary>
        /// Identifies alarm identifier of alarm group 1
        /// </summary>
        public const string ALARM_OCCURED_IN_GROUP1 = "AlarmOccuredInGroup1";

        /// <summary>
        /// Identifies alarm identifier of alarm group 2
        /// </summary>
        public const string ALARM_OCCURED_IN_GROUP2 = "AlarmOccuredInGroup2";

        /// <summary>
        /// Identifies alarm identifier of alarm group 3
        /// </summary>
        public const string ALARM_OCCURED_IN_GROUP3 = "AlarmOccuredInGroup3";

        /// <summary>
        /// Identifies alarm identifier of alarm group 4
        /// </summary>
        public const string ALARM_OCCURED_IN_GROUP4 = "AlarmOccuredInGroup4";

        /// <summary>
        /// Identifies alarm identifier of alarm group 5
        /// </summary>
        public const string ALARM_OCCURED_IN_GROUP5 = "AlarmOccuredInGroup5";

        /// <summary>
        /// Represents the Long label path
        /// </summary>
        public const string LONG_LABEL = "LongLabel";

        /// <summary>
        /// Represents the motor running path
        /// </summary>
        public const string MotorRunning = "MotorRunning";

        /// <summary>
        /// Represents the AlarmSettings
        /// </summary>
        public const string AlarmSettingsPanel = "AlarmSettingsPanel";

        /// <summary>
        /// Represents the UpdateGridTable
        /// </summary>
        public const string UpdateGridTable = "UpdateGridTable";

        /// <summary>
        /// Represents the UpdateParamModel
        /// </summary>
        public const string UpdateParamModel = "UpdateParamModel";

        /// <summary>
        /// Represents the GetAlarmGroupInformation
        /// </summary>
        public const string GetAlarmGroupInformation = "GetAlarmGroupInformation";

        /// <summary>
        /// Represents the ShowAlarmGroupSettingsDialog
        /// </summary>
        public const string ShowAlarmGroupSettingsDialog = "ShowAlarmGroupSettingsDialog";

        /// <summary>
        /// Represents the AlarmGroupInfoChange
        /// </summary>
        public const string AlarmGroupInfoChange = "AlarmGroupInfoChange";

        /// <summary>
        /// Represents the AlarmGroupSettings
        /// </summary>
        public const string AGS = "AGS";

        /// <summary>
        /// Represents no alarm identifier
        /// </summary>
        public const string NoAlarmsId = "NoAlarms";

        /// <summary>
        /// Alarm details
        /// </summary>
        public const string Cause = "Cause";

        /// <summary>
        /// Alarm details
        /// </summary>
        public const string Mnemo = "Mnemo";

        /// <summary>
        /// Alarm details
        /// </summary>
        public const string Remedy = "Remedy";

        /// <summary>
        /// Represents the Alarm Configurations
        /// </summary>
        public const string AlarmsConfiguration = "Alarms";
        
    }
}
