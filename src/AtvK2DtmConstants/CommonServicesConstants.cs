/*
 * Names the services, actions and common configuration files by their string IDs, in three static
 * lists and a set of constants. ServicesToStartAndStop holds launcher names, each ending in
 * "ServiceLauncher", while ServicesToPauseAndContinue mostly holds service names. The lists are
 * built when the class is first used and keep their listed order, so a loop over them visits the
 * entries in that order. The constants are copied into callers at compile time.
 */
namespace AtvK2DtmConstants
{
    using System.Collections.Generic;

    public class CommonServicesConstants
    {
        /// <summary>
        /// Twelve entries. K2SecurityMonitoringServiceLauncherServiceId and
        /// EthernetConfigSignatureServiceLauncherServiceId below hold texts that appear here, so
        /// renaming one means renaming both.
        /// </summary>
        public static List<string> ServicesToStartAndStop = new List<string> { "GetSessionInfoServiceLauncher", "DeviceConfigStateServiceLauncher", "K2SecurityMonitoringServiceLauncher", "EthernetConfigSignatureServiceLauncher", "MonitorParameterServiceLauncher", "OperateMonitoringServiceLauncher", "DiagnosticServiceLauncher", "EmbeddedEthernetDiagnosticsServiceLauncher", "AdvanceEthernetDiagnosticsServiceLauncher", "ProfinetParametersMonitoringServiceLauncher", "SchedulerMonitoringServiceLauncher", "DeviceDateTimeMonitoringServiceLauncher"};
        public static List<string> ServicesToPauseAndContinue = new List<string> { "GetSessionInfoService", "DeviceConfigStateServiceLauncher", "DeviceConfigurationStateService", "EthernetConfigSignatureService", "OperateMonitoringService", "MonitorParametersService", "DiagnosticService", "EmbeddedEthernetDiagnosticsService", "AdvanceEthernetDiagnosticsService", "MonitoringSessionTimeOutService", "ProfinetParametersMonitoringService", "SchedulerMonitoringService", "DeviceDateTimeMonitoringService" };

        /// <summary>
        /// File names only, with no folder. The last entry equals
        /// CommonConstants.CfgBaseNotFactVarCfg.
        /// </summary>
        public static List<string> ConfCommonFiles = new List<string> { "CfgCommonNotFactVar.cfg", "CfgCommonPrm.cfg", "CfgParametersProtectionVar.cfg", "CfgHmiConfigurationsNameVar.cfg", "CfgBaseNotFactVar.cfg" };

        public const string UploadDeviceServiceId = "UploadDevice";
        public const string EmbeddedEthernetServiceId = "EmbeddedEthernetService";
        public const string AdvancedEthernetServiceId = "AdvancedEthernetService";
        public const string UploadSecurityServicesId = "UploadSecurityServices";
        public const string DownloadSecurityServicesId = "DownloadSecurityServices";
        public const string ActionValidateUploadRefresh = "ValidateUploadRefresh";
        public const string ActionUploadRefreshEthernet = "UploadRefreshEthernet";
        public const string K2SecurityMonitoringServiceId = "K2SecurityMonitoringService";
        public const string K2SecurityMonitoringServiceLauncherServiceId = "K2SecurityMonitoringServiceLauncher";
        public const string StateSynchroDriveServiceId = "StatesSynchro";
        public const string FaultContextDataServiceId = "FaultContextDataService";
        public const string ContinueDtmServicesServiceId = "ContinueDtmServices";
        public const string PauseDtmServiceServiceId = "PauseDtmServices";
        public const string WriteSynchronizedParametersServiceId = "WriteSynchronizedParameters";
        public const string SetDataFromImportServiceId = "SetDataFromImport";
        public const string WaitForEPromReadyStatusServiceId = "WaitForEPromReadyStatus";
        public const string EthernetConfigSignatureServiceLauncherServiceId = "EthernetConfigSignatureServiceLauncher";
        /// <summary>
        /// Holds "DtmEthernetConfigSignatureService", which differs from the
        /// "EthernetConfigSignatureService" entry in ServicesToPauseAndContinue, so the two texts
        /// can't be swapped.
        /// </summary>
        public const string EthernetConfigSignatureServiceId = "DtmEthernetConfigSignatureService";
        public const string SecureConnectManagerServiceId = "SecureConnectManagerService";
        public const string GetEtherNetIPChannelsServiceId = "GetEtherNetIPChannels";

        public const string HvacParameterMonitoringService = "HvacParameterMonitoringService";
        public const string HvacParameterMonitoringServiceLauncher = "HvacParameterMonitoringServiceLauncher";
        public const string RefreshConfigurationDeviceServiceId = "RefreshConfigurationDevice";
        public const string DeviceConfigurationStateServiceId = "DeviceConfigurationStateService";

        public const string DownloadFile = "DownloadFile";
    }
}
