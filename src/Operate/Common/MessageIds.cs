using System;

namespace Operate.Common
{
    /// <summary>
    /// Topic names shared by view and logic; both sides must use the same string, so renaming a
    /// value breaks the link while renaming a constant does not.
    /// </summary>
    public static class MessageIds
    {
        /// <summary>
        /// Event topic facades for EventBroker.Publish()
        /// </summary>
        public static class Event
        {
            /// <summary>
            /// SetControlValue = Set the edit mode value
            /// </summary>
            public const String SetControlValue = "SetControlValue";

            /// <summary>
            /// SetGroupModifiedState = Set the modified status to group header
            /// </summary>
            public const String SetGroupModifiedState = "SetGroupModifiedState";

            /// <summary>
            /// UpdateIOControl =  Set the parameter assigned status
            /// </summary>
            public const String UpdateIOControl = "UpdateIOControl";
            
            /// <summary>
            /// UpdateSettingsControl = update the current setting view controls.
            /// </summary>
            public const String UpdateSettingsControl = "UpdateSettingsControl";
            
            /// <summary>
            /// UpdateMonitoringControl = update the current monitoring view monitors
            /// </summary>
            public const String UpdateMonitoringControl = "UpdateMonitoringControl";

            /// <summary>            
            /// RemoveParameter = Remove the parameter from the current view
            /// </summary>
            public const String RemoveParameter = "RemoveParameter";

            /// <summary>            
            /// AddParameter = Add the parameter back to the current view
            /// </summary>
            public const String AddParameter = "AddParameter";

            /// <summary>            
            /// ApplyGatingOffStatus = Apply the gating off status to the current view
            /// </summary>
            public const String ApplyGatingOffStatus = "ApplyGatingOffStatus";

            /// <summary>            
            /// ApplyVisibilityChange = Apply the visibility change
            /// </summary>
            public const String ApplyVisibilityChange = "ApplyVisibilityChange";
        }

        /// <summary>
        /// Get Info topics for invoking GetInfo
        /// </summary>
        public static class GetInfo
        {
            /// <summary>
            /// UserIsObserver = ask whether the current user only observes.
            /// </summary>
            public const String UserIsObserver = "UserIsObserver";

            /// <summary>
            /// GetDtmMode = ask for the current mode.
            /// </summary>
            public const String GetDtmMode = "GetDtmMode";

            /// <summary>
            /// GetPanelHeader = Get the header info of Monitor, Groups and setting panel
            /// </summary>
            public const String GetPanelHeader = "GetPanelHeader";

            /// <summary>
            /// GetSubPanelHeader = Get the header info of ML-Monitor panel
            /// </summary>
            public const String GetSubPanelHeader = "GetSubPanelHeader";

            /// <summary>
            /// GetSelectedParametersControlInfo = Get the selected monitor control information
            /// </summary>
            public const String GetSelectedParametersControlInfo = "GetSelectedParametersControlInfo";

            /// <summary>
            /// GetParameterControlInfo = Get the control information of the corresponding paramater
            /// </summary>
            public const String GetParameterControlInfo = "GetParameterControlInfo";           

            /// <summary>
            /// GetSupportedMonitoringParameters = Get the Supported Monitoring Parameters
            /// </summary>
            public const String SupportedMonitoringParameters = "GetSupportedMonitoringParameters";

            /// <summary>
            /// GetSupportedSettingParameters = Get the Supported Setting Parameters
            /// </summary>
            public const String SupportedSettingParameters = "GetSupportedSettingParameters";

            /// <summary>
            /// GetSupportedMotorSettingParameters = Get the Supported Motor Setting Parameters
            /// </summary>
            public const String SupportedMotorSettingParameters = "GetSupportedMotorSettingParameters";
            
            /// <summary>
            /// GetCurrentMonitoringParameters = Get the monitor/controls added groups
            /// </summary>
            public const String CurrentMonitoringParameters = "GetCurrentMonitoringParameters";

            /// <summary>
            /// GetCurrentSettingParameters = Get the setting/controls added groups
            /// </summary>
            public const String CurrentSettingParameters = "GetCurrentSettingParameters";

            /// <summary>
            /// GetCurrentInputOutputTerminalParameters = Get the IO control information
            /// </summary>
            public const String CurrentIOParameters = "GetCurrentInputOutputTerminalParameters";

            /// <summary>
            /// GetCurrentMotorSettingParameters = Get the Motor code group
            /// </summary>
            public const String CurrentMotorSettingParameters = "GetCurrentMotorSettingParameters";

            /// <summary>
            /// GetSupportedMotorGroup = Get the Supported Motor setting parameter list
            /// </summary>
            public const String SupportedMotorGroup = "GetSupportedMotorGroup";

            /// <summary>
            /// GetCurrentMotorSettingGroup = Get the Motor code group
            /// </summary>
            public const String CurrentdMotorGroup = "GetCurrentMotorSettingGroup";

            /// <summary>
            /// GetSupportedSettingsGroup = Get the Supported setting parameter list
            /// </summary>
            public const String SupportedSettingsGroup = "GetSupportedSettingsGroup";


            /// <summary>
            /// GetCurrentSettingsGroup = Get the setting group
            /// </summary>
            public const String CurrentSettingsGroup = "GetCurrentSettingsGroup";

            /// <summary>
            /// GetSupportedMonitoringGroup = Get the Supported monitoring parameter list
            /// </summary>
            public const String SupportedMonitoringGroup = "GetSupportedMonitoringGroup";

            /// <summary>
            /// GetCurrentMonitoringGroup = Get the monitor group
            /// </summary>
            public const String CurrentMonitoringGroup = "GetCurrentMonitoringGroup";
        }

        /// <summary>
        /// Perform Action topics for invoking PerformAction
        /// </summary>
        public static class PerformAction
        {
            /// <summary>
            /// Initialize = Initialize Operate with default parameters
            /// </summary>
            public const String Initialize = "Initialize";

            /// <summary>
            /// GetIncrementedEditModeValue = Increment the edit mode value
            /// </summary>
            public const String GetIncrementedEditModeValue = "GetIncrementedEditModeValue";

            /// <summary>
            /// GetDecrementedEditModeValue = Decrement the edit mode value
            /// </summary>
            public const String GetDecrementedEditModeValue = "GetDecrementedEditModeValue";

            /// <summary>
            /// GetSafetyMessage = Get the safety message
            /// </summary>
            public const String GetSafetyMessage = "GetSafetyMessage";

            /// <summary>
            /// GetEditModeValue = Get the edit mode value 
            /// </summary>
            public const String GetEditModeValue = "GetEditModeValue";

            /// <summary>
            /// AddRemoveParameter = Add/Remove the parameter to the specified panel 
            /// </summary>
            public const String AddRemoveParameter = "AddRemoveParameter";

            /// <summary>
            /// GetFormattedDisplayValue = Return the Formatted DisplayValue belonging to the value passed
            /// </summary>
            public const String GetFormattedDisplayValue = "GetFormattedDisplayValue";

            /// <summary>
            /// PersistParametrUnit = Persist the curent unit changed
            /// </summary>
            public const String PersistParametrUnit = "PersistParametrUnit";

            /// <summary>
            /// WriteEditModeValue = Write the edit mode value to drive memory 
            /// </summary>
            public const String WriteEditModeValue = "WriteEditModeValue";

            /// <summary>
            /// AddMonitoringParameters = Add the monitor/controls code in monitor/controls code list 
            /// </summary>
            public const String AddMonitoringParameters = "AddMonitoringParameters";

            /// <summary>
            /// AddSettingParameters = Add the setting code in setting code list 
            /// </summary>
            public const String AddSettingParameters = "AddSettingParameters";

            /// <summary>
            /// AddMotorSettingParameters = Add the motor code in motor code list 
            /// </summary>
            public const String AddMotorSettingParameters = "AddMotorSettingParameters";

            /// <summary>
            /// RemoveParameterFromGroup = Unlink the the parameter
            /// </summary>
            public const String RemoveParameterFromGroup = "RemoveParameterFromGroup";

            /// <summary>
            /// SetAddRemoveMode = Set AddRemoveMode on or off
            /// </summary>                  
            public const String SetAddRemoveMode = "SetAddRemoveMode";


            /// <summary>
            /// SynchronizePercentageModeParametersGroup = Synchronize Percentage Mode of ParametersGroup
            /// </summary>               
            public const String SynchronizePercentageModeParametersGroup = "SynchronizePercentageModeParametersGroup";

            /// <summary>
            /// GetSafetyMessageResult = Gets the safety message result
            /// </summary>
            public const String GetSafetyMessageResult = "GetSafetyMessageResult";

            /// <summary>
            /// Unlink topics for invoking PerformAction command
            /// </summary>
            public static class Unlink
            {
                /// <summary>
                /// UnlinkMonitoringParameterNotifications = Unlink the monitors
                /// </summary>
                public const String MonitoringParameterNotifications = "UnlinkMonitoringParameterNotifications";

                /// <summary>
                /// UnlinkSettingParameterNotifications = Unlink the settings
                /// </summary>
                public const String SettingParameterNotifications = "UnlinkSettingParameterNotifications";

                /// <summary>
                /// UnlinkMotorSettingParameterNotifications = Unlink the motor settings
                /// </summary>
                public const String MotorSettingParameterNotifications = "UnlinkMotorSettingParameterNotifications";

                /// <summary>
                /// UnlinkAllParameterNotifications = Unlink the settings-monitoring-ML monitoring
                /// </summary>
                public const String AllParameterNotifications = "UnlinkAllParameterNotifications";

                /// <summary>
                /// UnlinkInputOutputTerminalParameterNotifications = Unlink the assigned parameters for io
                /// </summary>
                public const String IOParameterNotifications = "UnlinkInputOutputTerminalParameterNotifications";
            }
        }

        /// <summary>
        /// Set Info topics for invoking SetInfo
        /// </summary>
        public static class SetInfo
        {
            /// <summary>
            /// Marks the parameter validated status change
            /// </summary>
            public const String MarkParameterValidatedStatusChanged = "MarkParameterValidatedStatusChanged";

            /// <summary>
            /// RestorePreviouslyValidatedNumericValue = Restores the previously validated numeric value
            /// </summary>
            public const String RestorePreviouslyValidatedNumericValue = "RestorePreviouslyValidatedNumericValue";

        }        
    }
}
