namespace AtsBasicDtmConstants
{
    #pragma warning disable SA1200 // Using The location of using statements placement is allow after the namespace definition.
    using System.Collections.Generic;
    #pragma warning restore SA1200 // Using The location of using statements placement is allow after the namespace definition.

    /// <summary>
    /// Common services constants.
    /// </summary>
    public class CommonServicesConstants
    {
        #region Constants and readonly variables

        /// <summary>
        /// Continue dtmservices service identifier
        /// </summary>
        public const string ContinueDtmServicesServiceId = "ContinueDtmServices";

        /// <summary>
        /// Pause dtmservices service identifier
        /// </summary>
        public const string PauseDtmServiceServiceId = "PauseDtmServices";
        /// <summary>
        /// Service identifier for fault context data, used in the same way as the other service IDs
        /// in this class.
        /// </summary>
        public const string FaultContextDataServiceId = "FaultContextDataService";

        /// <summary>
        /// This constant shows the security monitoring service name
        /// </summary>
        public const string SecurityMonitoringService = "AtsBasicSecurityMonitoringService";

        /// <summary>
        /// Operate monitoring service
        /// </summary>
        public const string OperateMonitoringService = "OperateMonitoringService";

        /// <summary>
        /// Operation function group for import and export.
        /// </summary>
        public const string ImportExportFunctionGroup = "ImportExport";

        /// <summary>
        /// Governs the secure connection to device
        /// </summary>
        public const string SecureConnectManagerServiceId = "SecureConnectManagerService";

        /// <summary>
        /// Governs the monitoring parameter service
        /// Handles access to monitoring parameter
        /// </summary>
        public const string MonitorParametersService = "MonitorParametersService";

        /// <summary>
        /// This constant contains the pause and continue functionality of a operate monitoring
        /// for monitoring session timeout service
        /// </summary>
        public const string MonitoringSessionTimeOutServiceId = "MonitoringSessionTimeOutService";

        /// <summary>
        /// Service identifier to get the security user policy with the user role
        /// </summary>
        public const string GetSecurityUserPolicyWithUserRoleServiceId = "GetSecurityUserPolicyWithUserRole";

        /// <summary>
        /// To invoke the policy
        /// </summary>
        public const string GetSecurityChannelPolicyServiceId = "GetSecurityChannelPolicy";
        #endregion Constants and readonly variables

        #region Properties

        /// <summary>
        /// Services to be start and stop.
        /// </summary>
        public static List<string> ServicesToStartAndStop = new List<string>()
        {
            "GetSessionInfoServiceManager",
            "DeviceConfigStateServiceLauncher",
            "AtsBasicSecurityMonitoringServiceLauncher",
            "DiagnosticServiceLauncher",
            "AtsBasicOperateMonitoringServiceLauncher",
            "MonitorParameterServiceLauncher"
        };

        /// <summary>
        /// Services to be paused and continued
        /// </summary>
        public static List<string> ServicesToPauseAndContinue = new List<string>()
        {
            "GetSessionInfoService",
            "DeviceConfigStateServiceLauncher",
            "DiagnosticService",
            "OperateMonitoringService",
            "MonitorParametersService",
            "MonitoringSessionTimeOutService"
        };
        #endregion Properties
    }
}
