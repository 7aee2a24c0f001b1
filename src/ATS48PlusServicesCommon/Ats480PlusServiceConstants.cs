using System.Collections.Generic;

namespace ATS48PlusServicesCommon
{
    /// <summary>
    /// Constants used in ATS48Plus services
    /// </summary>
    public static class Ats480PlusServiceConstants
    {
        #region ReadObjects

        /// <summary>
        /// Identifier of the service allowing to read bulk of objects.
        /// </summary>
        public const string ReadObjectsActionId = "ReadObjects";

        /// <summary>
        /// Service Transport Id
        /// </summary>
        public const string ReadParamsNonConsService = "ReadParamsNonCons";

        /// <summary>
        /// Service Transport Id
        /// </summary>
        public const string WriteParamsNonCons = "WriteParamsNonCons";

        public const string ProtectionReLock = "ProtectionRelock";
        #endregion

        #region MetaDatas

        public const string TitleAttributeName = "title";

        public const string PercentAttributeName = "percent";

        #endregion

        #region Updater Events

        public const string OnProgress = "OnProgress";

        #endregion

        #region Configurations

        /// <summary>
        /// Donne le nom de la CDCollection de type RAM.
        /// </summary>
        public const string RamConfiguration = "RAM";

        /// <summary>
        /// Donne le nom de la CDCollection qui détient les paramètres de type UNITY.
        /// </summary>
        public const string Unity = "Unity";

        /// <summary>
        /// Donne le nom de la CDCollection qui détient les paramètres de type DeviceParameters.
        /// </summary>
        public const string DeviceParameters = "DeviceParameters";

        #endregion

        /// <summary>
        /// Model paths are '|'-separated segments, each a tag (MDL, CFG, PRM, ATB) and a name
        /// joined by '#'. The final ATB segment names the attribute.
        /// </summary>
        public const string FdtToolIdentificationPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#FdtToolIdentification|ATB#Name";

        /// <summary>
        /// The attribute is read directly on the configuration, with no PRM segment.
        /// </summary>
        public const string CurrentUcPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentUC";

        public const string CurrentOperationLabel =
            "MDL#Environment|CFG#DTMStatusBar|PRM#CurrentOperation_Area|ATB#label.Text";

        public const string OperateTimeStamp =
            "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#OperateSettingPanelTimeStamp|ATB#value";

        /// <summary>
        /// This uses the element-identifier form, '#'-prefixed and dot-separated, not the '|' path
        /// form.
        /// </summary>
        public const string ExtraDataPmPath = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

        /// <summary>
        /// Unlike the paths above, ApplicativeStates sits directly under Environment here, with no
        /// CFG#States segment.
        /// </summary>
        public const string ConnectedAttPath = "MDL#Environment|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value";

        public const string SynchronizedAttPath = "MDL#Environment|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";

        /// <summary>
        /// Points at a configuration, not an attribute, so it has no ATB segment.
        /// </summary>
        public const string DeviceStateConfiguration = "MDL#Environment|CFG#DeviceStates";

        /// <summary>
        /// This is the same attribute name UpdateGroup uses for parameter values.
        /// </summary>
        public const string ValueAttribute = "Value";

        /// <summary>
        /// Action sur le service de synchronisation pour se connecter au FDR.
        /// </summary>
        public const string ConnectToDevice = "ConnectToDevice";

        /// <summary>
        /// Chemin vers le fichier des informations de diagnostiques ethernet à télécharger.
        /// </summary>
        public const string DiagnosticsEthernetFilePath = @"Proc:/Mod/Diag/A/ADV/IPCL/DiagBasic0.bin";

        /// <summary>
        /// Chemin vers le fichier des informations de diagnostiques FDR à télécharger.
        /// </summary>
        public const string DiagnosticsFdrFilePath = @"Proc:/Mod/Diag/A/ADV/IPCL/DiagFdrClient0.bin";

        public const string DeviceModuleElementId = "#DEV#Drive#DeviceModule.CD.ParameterModel";

        /// <summary>
        /// A register address like the mbAddress values. Fill casts addresses to short, which
        /// leaves 8504 unchanged because it is below 32768.
        /// </summary>
        public const ushort CmiParameterAddress = 8504;

        /// <summary>
        /// Nom de l'attribut contenant l'adresse modbus
        /// </summary>
        public const string MbAddress = "mbAddress";

        #region ServiceType

        /// <summary>
        /// Service to continue the proxy services
        /// </summary>
        public const string ContinueDtmServicesServiceId = "ContinueDtmServices";

        /// <summary>
        /// Service to pause the proxy services
        /// </summary>
        public const string PauseDtmServiceServiceId = "PauseDtmServices";

        /// <summary>
        /// Service to download the current state of the device to the device
        /// </summary>
        public const string DownloadDeviceServiceId = "DownloadDevice";

        /// <summary>
        /// Ethernet diagnostics service identifier.
        /// </summary>
        public const string EthernetDiagnosticsServiceId = "AdvanceEthernetDiagnosticsService";

        /// <summary>
        /// Operate monitoring service identifier
        /// </summary>
        public const string OperateMonitoringService = "OperateMonitoringService";

        /// <summary>
        /// FaultContextData service identifier
        /// </summary>
        public const string FaultContextDataServiceId = "FaultContextDataService";
        /// <summary>
        /// Parameters monitoring service identifier
        /// </summary>
        public const string MonitorParametersService = "MonitorParametersService";

        /// <summary>
        /// Security monitoring service identifier
        /// </summary>
        public const string SecurityMonitoringService = "ATS48PlusSecurityMonitoringService";

        #endregion

        //Ajout des services techniques pour le début et la fin de synchronisation.
        public static List<string> ServicesToStartAndStop = new List<string>()
        {
                "GetSessionInfoServiceManager",
                "DeviceConfigStateServiceLauncher",
                "AdvanceEthernetDiagnosticsServiceLauncher",
                "EthernetConfigSignatureServiceLauncher",
                "CompatibilityMonitoringServiceLauncher",
                "DiagnosticServiceLauncher",
                "ATS48PlusOperateMonitoringServiceLauncher",
                "MonitorParameterServiceLauncher",
                "ATS48PlusSecurityMonitoringServiceLauncher",
                "ProfinetParametersMonitoringServiceLauncher"
        };

        /// <summary>
        /// Lists the running services, where ServicesToStartAndStop lists their launchers. The
        /// order differs, and the security monitoring service has no entry here.
        /// </summary>
        public static List<string> ServicesToPauseAndContinue = new List<string>()
        {
                "GetSessionInfoService",
                "AdvanceEthernetDiagnosticsService",
                "DeviceConfigurationStateService",
                "EthernetConfigSignatureService",
                "CompatibilityMonitoringService",
                "DiagnosticService",
                "OperateMonitoringService",
                "MonitorParametersService",
                "ProfinetParametersMonitoringService"
        };

    }
}
