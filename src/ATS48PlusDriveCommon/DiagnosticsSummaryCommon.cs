/*
 * Holds string constants for a diagnostics summary. There are two command names, and the nested
 * UIControlId class names the controls. These show the last fault and alarm with its date and
 * time, five alarm groups, drive state and running time, motor starts and run time, and estimated
 * output power.
 */
namespace ATS48PlusDriveCommon
{
    public class DiagnosticsSummaryCommon
    {
        // Commands
        #region Commands

        public const string GetDiagnosticsSummary = "GetDiagnosticsSummary";
        public const string DiagnosticsSummaryChange = "DiagnosticsSummaryChange";

        #endregion

        #region UIControlId

        /// <summary>
        /// All members are const, so their values are copied into every assembly that uses them,
        /// and changing one needs those assemblies rebuilt.
        /// </summary>
        public class UIControlId
        {
            public const string LAST_DETECTED_FAULT = "LastFault";
            public const string LAST_DETECTED_ALARM = "LastAlarm";
            public const string LAST_DETECTED_ALARM_DATE = "LastAlarmDate";
            public const string LAST_DETECTED_ALARM_TIME = "LastAlarmTime";
            /// <summary>
            /// The five group identifiers run from 1 to 5, matching the Group1 to Group5 alarm
            /// group names.
            /// </summary>
            public const string ALARM_GROUP_1 = "AlarmGroup1";
            public const string ALARM_GROUP_2 = "AlarmGroup2";
            public const string ALARM_GROUP_3 = "AlarmGroup3";
            public const string ALARM_GROUP_4 = "AlarmGroup4";
            public const string ALARM_GROUP_5 = "AlarmGroup5";
            public const string DRIVE_STATE = "DriveState";
            public const string DRIVE_RUNNING_TIME = "DriveRunningTime";
            public const string NUMBER_OF_MOTOR_STARTS = "NumberOfMotorStarts";
            public const string MOTOR_RUN_TIME = "MotorRunTime";
            public const string ACTIVE_ELECTRICAL_OUTPUT_POWER_ESTIMATION = "ActiveElectricalOpPowerEstmation";
        }

        #endregion
    }
}
