using System.Collections.Generic;

namespace AtsOptimumDtmConstants
{
    /// <summary>
    /// Class Containing Constant Strings for various Service Name
    /// </summary>
    public class CommonServicesConstants
    {
        /// <summary>
        /// ContinueDtmServices
        /// </summary>
        public const string ContinueDtmServicesServiceId = "ContinueDtmServices";

        /// <summary>
        /// FaultContextData
        /// </summary>
        public const string FaultContextDataServiceId = "FaultContextDataService";

        /// <summary>
        /// PauseDtmServices
        /// </summary>
        public const string PauseDtmServiceServiceId = "PauseDtmServices";

        /// <summary>
        /// GetSecurityChannelPolicy
        /// </summary>
        public const string GetSecurityChannelPolicyServiceId = "GetSecurityChannelPolicy";

        /// <summary>
        /// GetSecurityUserPolicyWithUserRole
        /// </summary>
        public const string GetSecurityUserPolicyWithUserRoleServiceId = "GetSecurityUserPolicyWithUserRole";

        /// <summary>
        /// SecureConnectManagerService
        /// </summary>
        public const string SecureConnectManagerServiceId = "SecureConnectManagerService";

        /// <summary>
        /// Upload Security Services
        /// </summary>
        public const string UploadSecurityServicesId = "UploadSecurityServices";

        /// <summary>
        /// Download Security Services
        /// </summary>
        public const string DownloadSecurityServicesId = "DownloadSecurityServices";

        /// <summary>
        /// Optimum Security launcher Service
        /// </summary>
        public const string OptimumSecurityMonitoringServiceLauncherServiceId = "AtsOptimumSecurityMonitoringServiceLauncher";

        /// <summary>
        /// Optimum Security Service
        /// </summary>
        public const string OptimumSecurityMonitoringServiceId = "AtsOptimumSecurityMonitoringService";

        /// <summary>
        /// RefreshConfigurationDeviceServiceId
        /// </summary>
        public const string RefreshConfigurationDeviceServiceId = "RefreshConfigurationDevice";


        /// <summary>
        /// UploadDeviceServiceId
        /// </summary>
        public const string UploadDeviceServiceId = "UploadDevice";

        /// <summary>
        /// DownloadFile Service Id
        /// </summary>
        public const string DownloadFile = "DownloadFile";

        /// <summary>
        /// DownloadEthernetService Service Id
        /// </summary>
        public const string DownloadEthernetService = "DownloadEthernetService";

        /// <summary>
        /// EmbeddedEthernetServiceId
        /// </summary>
        public const string EmbeddedEthernetServiceId = "EmbeddedEthernetService";

        /// <summary>
        /// AdvancedEthernetService
        /// </summary>
        public const string AdvancedEthernetServiceId = "AdvancedEthernetService";

        /// <summary>
        /// ValidateUploadRefresh Action for GetSessionInfoService
        /// </summary>
        public const string ActionValidateUploadRefresh = "ValidateUploadRefresh";

        /// <summary>
        /// UploadRefreshEthernet Action for GetSessionInfoService
        /// </summary>
        public const string ActionUploadRefreshEthernet = "UploadRefreshEthernet";

        /// <summary>
        /// Import Service Name
        /// </summary>
        public const string ImportService = "ImportService";

        /// <summary>
        /// Export Service Name
        /// </summary>
        public const string ExportService = "ExportService";

        /// <summary>
        /// Import and Export Function Group Service
        /// </summary>
        public const string ImportExportFunctionGroup = "ImportExport";

        /// <summary>
        /// SetDataFromImport Service Name
        /// </summary>
        public const string SetDataFromImportServiceId = "SetDataFromImport";

        /// <summary>
        /// Check Operation Allowed Service Id
        /// </summary>
        public const string CheckOperationAllowedServiceId = "CheckOperationAllowed";

        /// <summary>
        /// Service identifiers that are matched by exact string.
        /// </summary>
        public const string WaitForEPromReadyStatusServiceId = "WaitForEPromReadyStatus";

        /// <summary>
        /// This has the same text as EthernetConfigSignatureServiceId. The two names refer to one
        /// service and must stay equal.
        /// </summary>
        public const string EthernetConfigSignatureServiceServiceId = "EthernetConfigSignatureService";

        /// <summary>
        /// The launcher has its own name, which also appears in ServicesToStartAndStop.
        /// </summary>
        public const string EthernetConfigSignatureServiceLauncherServiceId = "EthernetConfigSignatureServiceLauncher";

        public const string EthernetConfigSignatureServiceId = "EthernetConfigSignatureService";

        /// <summary>
        /// This name also appears in ServicesToPauseAndContinue, and that entry must change with
        /// it.
        /// </summary>
        public const string DeviceConfigurationStateServiceId = "DeviceConfigurationStateService";

        #region Service Constants

        /// <summary>
        /// Set Current Control Parameters Service ID
        /// </summary>
        public const string SetCurrentControlParameters = "SetCurrentControlParameters";

        /// <summary>
        /// Get Control Parameters Console Status Overriding Service ID
        /// </summary>
        public const string GetControlParametersServiceId = "GetControlParameters";

        /// <summary>
        /// Set Control Parameters Console Status Overriding Service ID
        /// </summary>
        public const string SetControlParametersServiceId = "SetControlParameters";

        /// <summary>
        /// Get Current Control Parameters Service ID
        /// </summary>
        public const string GetCurrentControlParametersServiceId = "GetCurrentControlParameters";

        /// <summary>
        /// WriteParamsNonCons
        /// </summary>
        public const string WriteParamsNonConsServiceId = "WriteParamsNonCons";

        /// <summary>
        /// ReadParamsNonCons
        /// </summary>
        public const string ReadParamsNonConsServiceId = "ReadParamsNonCons";

        /// <summary>
        /// These are further service identifiers in the same naming set.
        /// </summary>
        public const string GetEtherNetIPChannelsServiceId = "GetEtherNetIPChannels";

        /// <summary>
        /// A service named only by this string.
        /// </summary>
        public const string StatesSynchroServiceId = "StatesSynchro";

        #endregion

        /// <summary>
        /// Service list to be started and stopped
        /// </summary>
        public static List<string> ServicesToStartAndStop = new List<string>()
                                                                {
                                                                    "GetSessionInfoServiceManager",
                                                                    "DeviceConfigStateServiceLauncher",
                                                                    "AtsOptimumSecurityMonitoringServiceLauncher",
                                                                    "EthernetConfigSignatureServiceLauncher",
                                                                    "MonitorParameterServiceLauncher",
                                                                    "OperateMonitoringServiceLauncher",
                                                                    "DiagnosticServiceLauncher",
                                                                    "EmbeddedEthernetDiagnosticsServiceLauncher",
                                                                    "AdvanceEthernetDiagnosticsServiceLauncher",
                                                                    "ProfinetParametersMonitoringServiceLauncher"
                                                                };

        /// <summary>
        /// Service list to be paused and continued
        /// </summary>
        public static List<string> ServicesToPauseAndContinue = new List<string>()
                                                                {
                                                                "GetSessionInfoService",
                                                                "DeviceConfigStateServiceLauncher",
                                                                "DeviceConfigurationStateService",
                                                                "EthernetConfigSignatureService",
                                                                "OperateMonitoringService",
                                                                "MonitorParametersService",
                                                                "DiagnosticService",
                                                                "EmbeddedEthernetDiagnosticsService",
                                                                "AdvanceEthernetDiagnosticsService",
                                                                "MonitoringSessionTimeOutService",
                                                                "ProfinetParametersMonitoringService"
                                                                };

        /// <summary>
        /// File names of the configuration files common to all configurations.
        /// "CfgBaseNotFactVar.cfg" is the same as CommonConstants.CfgBaseNotFactVarCfg.
        /// </summary>
        public static List<string> ConfCommonFiles = new List<string>()
                                                                {
                                                                    "CfgCommonNotFactVar.cfg",
                                                                    "CfgCommonPrm.cfg",
                                                                    "CfgParametersProtectionVar.cfg",
                                                                    "CfgHmiConfigurationsNameVar.cfg",
                                                                    "CfgBaseNotFactVar.cfg"
                                                                };
    }
}
