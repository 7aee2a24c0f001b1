/*
 * Declares the state and the model-loading step of a device parameters manager brick that extends
 * DtmParameterManagerBrick. LoadModelFromResource runs the base load and then gathers what the
 * brick works with: the parameter and topology handlers and the RAM configuration from
 * _baseHandlerManager, the system device and its parameter manager port, a ProtectionManager built
 * on the device brick, the DeviceParameters model and a function manager. It then walks every file
 * the device model supports and records one ParamType per parent parameter id in
 * ParamTypeDictionary, and only after that calls Pretreatments. Most other members are constant
 * element paths and ids, flags and cached attribute references that this code only declares with
 * their defaults.
 */
using System;
using System.Collections.Generic;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using CommonDtmComponent.CommonDtmParameterManager;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Configurations;
using CommonDtmShared.Protection;
using RENLAVO.FM.Architecture;
using ParametersManager.Tools;
using RENLAVO.SysDev.Architecture;
using CommonDtmInterfaces;
using CommonDtmInterfaces.CommonInterfaces;
using System.Collections;
using ParametersManager.Valorizations.Files;
using System.Diagnostics;
using ArchitectureLayer.Services;
using CommonDtmShared;

namespace FortisParametersManager
{
    /// <summary>
    ///  This class implements the operation of the DTM device parameters manager brick
    /// </summary>
    public partial class FortisParametersManagerBrick : DtmParameterManagerBrick, IAsynchronousServiceLauncher
    {
        /// <summary>
        /// Fixed element id that already carries the FORTIS# prefix, so it is used as is to fetch
        /// the system device brick. DeviceBrickPath below gets its domain prefix only at run time.
        /// </summary>
        const string SystemBrickPath = @"FORTIS#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";
        /// <summary>
        /// Starts with # and has no domain part. LoadModelFromResource puts kernel.DomainId in
        /// front of it, so a domain id of FORTIS yields exactly the text of deviceBrickId below.
        /// </summary>
        const string DeviceBrickPath = @"#DEV#Drive#DeviceModule.DD.Device";
        const string OnParameterChangedRoot = "<OnParameterChanged/>";
        const string DevicePMModelId = "DeviceParameters";
        const string ValidModified = "VALID_MODIFIED";
        /// <summary>
        /// Pipe-separated element paths whose segments carry MDL#, CFG#, PRM# and ATB# prefixes,
        /// the same form as the other path constants in this class.
        /// </summary>
        const string AttributeConnexionPath = @"MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value";
        const string DeviceNameAttributePath = "MDL#Environment|CFG#ProjectInformation|ATB#DeviceName";
        const string SynchronizationStatusAttributPath = @"MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";
        private IAttribute ServiceSparepartManagement;
        private IAttribute processParameterModifiedAttribute;
        private IAttribute ap11Attribute;
        private IAttribute ap25Attribute;
        /// <summary>
        /// Has no initializer, so it is null until something assigns a dictionary, and indexing it
        /// before then throws.
        /// </summary>
        private Dictionary<int, string> modbusAddressParameterId;

        const string CurrentoperationLabel = "MDL#Environment|CFG#DTMStatusBar|PRM#CurrentOperation_Area|ATB#label.Text";
        const string RollingModeattr = "MDL#Environment|CFG#DTMStatusBar|PRM#ProgressAction_Area|ATB#progressBar.UseRollingMode";
        const string deviceBrickId = "FORTIS#DEV#Drive#DeviceModule.DD.Device";

        const string ConfUnitId = "UNITS";
        const string GatingOff = "GatingOff";
        const string ActiveConfigValue = "1";
        const string BrhParam = "BRH";
        const string BrhParamHigh = "True";
        const string BrhParamLow = "False";
        const string BitHigh = "1";
        const string OEMValue = "OEM";
        const string AssemblyProfile100101 = "100/101AssemblyProfile";
        const string CustomProfile = "CustomProfile";
        const string INRTParameter = "INRT";
        const string SafetyDisplayTab = "SafetyDisplayTab";
        const string ProfisafeDisplayTab = "ProfisafeDisplayTab";
        const string SafetyConfTab = "SafetyTab";
        const string DriveDEVOB3 = "DEV#Drive$DEV#OB3";
        const string ChangeVisibilityTabPath = "DeviceView.TabsPanel.ChangeVisibilityOfTab";
        private bool isItContinueInLockedMode;
        private IAttribute continueInLockMode;
        private IAttribute compMode;
        private bool obSlotChanged;
        private bool obSlotAChanged;
        private bool obSlotBChanged;
        private bool isServiceSparepartManagement;
        const string ParametersManagerServicesId = "ParametersManagerServices";
        const string Full_Group = "Full";
        const string CompleteSettings_Group = "CompleteSettings";
        private ParametersManager.Architecture.ParametersManagerBrick _devicePm;
        const string DeviceModuleElementId = "#DEV#Drive#DeviceModule.CD.ParameterModel";
        private FortisParameterHandler fortisParameterHandler;
        private FortisTopologyHandler _fortisTopologyHandler;
        protected const string SupportsCompareEx = "6";
        private IAttribute _isHandshakeDoneAttribute;
        private bool loadingIsInProgress;
        private IBaseFunctionHandlerManager _baseFunctionHandlerManager;

        const string COLUMN_NAME_CURRENT_VALUE = "CurrentValue";
        const string _SET_COLUMN_HEADER = "SetColumnHeader";
        const string DEVICE_GRID_PANEL_ID = "PS3GridPanel";
        const string DEVICE_MENU_GRID_PANEL_ID = "PS3MenuGridPanel";
        const string DEVICE_MODIFIED_PANEL_ID = "PS3ModifiedPanel";
        const string DEVICE_MCE_GRID_PANEL_ID = "PS3MCEGridPanel";
        const string DEVICE_MCE_MENU_GRID_PANEL_ID = "PS3MCEMenuGridPanel";
        const string CANOPEN_OPTION_CARD_GRID_PANEL_ID = "CANOpenGridPanel";
        const string DEVICENET_OPTION_CARD_MENU_PANEL_ID = "DeviceNetMenuPanel";
        const string POWERLINK_OPTION_CARD_MENU_PANEL_ID = "PowerlinkMenuPanel";
        const string PROFIBUSDPV_OPTION_CARD_MENU_PANEL_ID = "ProfibusDPV1MenuPanel";
        const string ETHERCAT_OPTION_CARD_MENU_PANEL_ID = "EtherCATMenuPanel";
        const string DIGITAL_ENCODER_OPTION_CARD_PANEL_ID = "DigitalEncoderPanel";
        const string HTL_DIGITAL_ENCODER_OPTION_CARD_PANEL_ID = "HTLDigitalEncoderPanel";
        const string CONNECT_FROM_OFFLINE_PROJECT = "ConnectToDevice";
        const string CONNECT_FROM_HOME_PAGE = "CreateProjectOnlineAction";
        const string LOAD_FROM_DEVICE = "LoadValuesFromDevice";
        const string MODEL_PATH = "FORTIS#DEV#Drive#DeviceModule.CD.ParameterModel";
        const string ReadParamsNonConsService = "ReadParamsNonCons";
        const string CONF_MODE = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ConfMode";
        const string ACTIVE_CONF = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveConf";
        const string ProjectName = "MDL#Environment|CFG#ConfigurationCompare|PRM#MultiConfigDtmGridColumnHeader|ATB#ProjectName";
        const string MYMENU_GROUP = "MyMenu";
        const string CURRENT_COMM_PROTOCOL = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentCommProtocol";
        private IAttribute cnfsAttribute;
        private IAttribute cnf1Attribute;
        private IAttribute cnf2Attribute;
        private IAttribute chmAttribute;
        /// <summary>
        /// Both indexes lie below ObjectResLength (0 and 1 against 2). A result sized by
        /// ObjectReadObjectResLength has room only for index 0.
        /// </summary>
        const ushort ObjectResLength = 2;
        const ushort StatusIndex = 0;
        const ushort ResultIndex = 1;
        const ushort ObjectReadObjectResLength = 1;
        private bool m_Released;
        private bool bConfigurationChangeInProgress;
        private bool bParameterInitialisationInProgress;
        private bool uploadInProgress;
        private bool setParamValue;
        private string ps3PamDllPath;
        private string diagnosticEtherFilePath;
        private bool isInPretreatmentsMode;
        private bool gpAccessInProgressNotifNotAllowed;
        protected IAttribute currentUCAttribute;
        private IAttribute editingMode;
        private IAttribute allowModification;
        private bool bMembersInitialized;
        private ISystemDevice systemDevice;
        private StringAttribute currentOperationLabelAttribute;
        private BooleanAttribute rollingAttrib;
        private IAttribute connexionAttribute;
        private IAttribute synchronizationAtt;
        private IAttribute apmLockEnabledAtt;
        private IAttribute simulationModeActiveAtt;
        private IAttribute cgtyAttribute;
        private IConfiguration switchingConfiguration;
        private IAttribute activeParameterSetAttribute;
        private IAttribute commandActiveAttribute;
        private IAttribute frhAttribute;
        private IAttribute il1rAttribute;
        private IAttribute cmdAttribute;
        private IAttribute cmd1Attribute;
        private IAttribute cmd2Attribute;
        private IAttribute cmd3Attribute;
        private IAttribute cmd4Attribute;
        private IAttribute cha1Attribute;
        private IAttribute cha2Attribute;
        private IAttribute rcbAttribute;
        private IAttribute rfcAttribute;
        private IAttribute floAttribute;
        private IAttribute ccsAttribute;
        private IAttribute CmdAndRefRelatedRcbAttrib;
        private IAttribute CmdAndRefRelatedRfcAttrib;
        private IAttribute CmdAndRefRelatedFloAttrib;
        private IAttribute CmdAndRefRelatedCcsAttrib;
        private IAttribute dtmActionAreaAttribute;
        private IAttribute fdrStatusAttribute;
        private IAttribute fds1ValueAttribute;
        private IAttribute fdr0ValueAttribute;
        private IAttribute _fdrEnableParamAttribute;
        private IAttribute _synchroDirectionParamAttribute;
        private IAttribute ftdAttribute;
        private IAttribute f2dAttribute;
        private IAttribute brhAttribute;
        private IAttribute brh0Attribute;
        private IAttribute brh1Attribute;
        private IAttribute brh2Attribute;
        private IAttribute brh3Attribute;
        private IAttribute brh4Attribute;
        private IAttribute brh5Attribute;
        private IAttribute brh6Attribute;
        private FunctionsManagerBrick functionManager;
        private IModel deviceModel;
        private bool RestoreConfigurationInProgress;
        const string Config0Service = "Config0Service";
        const string Config1Service = "Config1Service";
        const string Config2Service = "Config2Service";
        const string Config3Service = "Config3Service";
        private IModel provider;
        private IBaseHandlerManagerV2 _baseHandlerManager;
        private IParametersManagerPort systExtraPMPort;
        private IAttribute currentComProtocol;
        private IParametersManagerPort systDevicePMPort;
        /// <summary>
        /// Relative path that the constructor registers as the only entry in configSchemas.
        /// </summary>
        const string Ps3ConfigurationXmlValidationSchemaName = @".\data\Schemas\Fortis\FortisParametersManager\CD.PS3PM.Config.xsd";
        const string Ps3PamDllFileXmlNodeName = "Ps3PamDll";
        protected const string WrapperDllFileXmlNodeName = "WrapperDll";
        const string DiagnosticEtherFileNodeName = "DiagnosticEtherFile";
        const string OperationsFileXmlAttributeName = "file";
        const string APMLSTD = "APMLStandard";
        const string APMStandard = "APMStandard";
        const string APMLowHarmonic = "APMLowHarmonic";
        public IAttribute motorRunStatusAttribute;
        public IAttribute currentInjectionStatusAttribute;

        /// <summary>
        /// Read-only view of gatingOffActivated, a field declared further down that is false until
        /// something sets it.
        /// </summary>
        public bool GatingOffActivated
        {
            get
            {
                return gatingOffActivated;
            }
        }

        /// <summary>
        /// Returns the list held in m_MutableParameterIdList itself, not a copy, so a caller that
        /// adds or removes ids changes the brick's own state.
        /// </summary>
        public List<string> MutableParameterIdList
        {
            get
            {
                return m_MutableParameterIdList;
            }
        }

        /// <summary>
        /// base() runs first. After it returns, configSchemas is replaced by a new list that holds
        /// only the PS3 schema path, and deviceParameterModel is set to true, so this is the state
        /// the brick has once construction ends.
        /// </summary>
        public FortisParametersManagerBrick()
            : base()
        {
            this.configSchemas = new List<string>();
            this.configSchemas.Add(Ps3ConfigurationXmlValidationSchemaName);
            this.deviceParameterModel = true;
        }

        public bool Released
        {
            get
            {
                return m_Released;
            }
        }

        /// <summary>
        /// Returns null until diagnosticEtherFilePath is assigned, because string fields default to
        /// null.
        /// </summary>
        public string GetDiagnosticFileXmlPath()
        {
            return this.diagnosticEtherFilePath;
        }

        /// <summary>
        /// Runs the base load first so the model exists, then gathers its collaborators and fills
        /// ParamTypeDictionary. It uses _baseHandlerManager and kernel right away, so both must be
        /// set before the call. An exception from any step is caught and not rethrown: the steps
        /// after it, Pretreatments included, are skipped and the caller gets no error.
        /// </summary>
        public override void LoadModelFromResource(string moduleId, string modelBufferFilePath, string modelDataBuffer)
        {
            try
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                base.LoadModelFromResource(moduleId, modelBufferFilePath, modelDataBuffer);
                // The as-casts yield null when a handler has another type. A null topology handler
                // makes the event subscription below throw, and the catch then ends the load
                // early.
                this.fortisParameterHandler = this._baseHandlerManager.DtmParameterHandler as FortisParameterHandler;
                this._fortisTopologyHandler = this._baseHandlerManager.DtmTopologyHandler as FortisTopologyHandler;
                // The brick is fetched as a DeviceBrick and cast to ISystemDevice. If either step
                // gives null, the subscription below throws and the catch ends the load.
                this.systemDevice = kernel.ElementsProvider.GetElement<DeviceBrick>(SystemBrickPath) as ISystemDevice;

                this.systDevicePMPort = this._baseHandlerManager.GetSystemDeviceParameterManagerPort();

                // A new handler is added each time this method runs. If it is called twice on one
                // instance, OnTopologyApplied runs twice for each TopologyApplied event.
                systemDevice.TopologyApplied += new TopologyApplied(this._fortisTopologyHandler.OnTopologyApplied);

                DeviceBrick dev = kernel.ElementsProvider.GetElement<DeviceBrick>(kernel.DomainId + DeviceBrickPath);
                // Built on the brick found at kernel.DomainId + DeviceBrickPath, not at the fixed
                // deviceBrickId.
                this.protectionManager = new ProtectionManager(dev);
                this.ramConfiguration = this._baseHandlerManager.GetCurrentConfiguration();
                //Getting Device PM 
                this.deviceModel = GetModel(DevicePMModelId);
                this.functionManager = kernel.ElementsProvider.GetElement<FunctionsManagerBrick>("FORTIS#FunctionModule#FunctionModule.DD.UserFunctions");
                // Each supported file is given as a key/value pair whose two parts go straight
                // into GetIFileContent. The order of this enumeration decides which file claims a
                // parent id first.
                foreach (KeyValuePair<string, string> model in this.deviceModel.GetSupportedFileDetails())
                {
                    IFileContent fileContent = this.deviceModel.GetIFileContent(model.Key, model.Value);
                    IList<FileContentElement> fileContentElts = fileContent.GetContent();
                    string fileName = fileContent.GetName();
                    ParamType paramType = this.GetParamType(fileName);

                    // Starts at index 2, so the first two elements of every file are never read,
                    // and a file with two elements or fewer adds nothing.
                    for (int i = 2; i < fileContentElts.Count; i++)
                    {
                        // The null-conditional chain turns a null element, attribute or parent
                        // into null. IsNullOrEmpty then skips that entry, as it does an empty id.
                        string parentId = fileContentElts[i]?.GetAttribute()?.Parent?.Id;
                        if (!string.IsNullOrEmpty(parentId))
                        {
                            // The first file that names a parent id wins, except that a file whose
                            // name contains PrdConfigPackCompat (a case-sensitive match)
                            // overwrites an existing entry. Example: parent P is seen first in a
                            // file of type A, then in a PrdConfigPackCompat file of type B, and
                            // ends as B. In the reverse order it also ends as B, because the later
                            // file finds the key and does not add.
                            if (fileName.Contains("PrdConfigPackCompat") && ParamTypeDictionary.ContainsKey(parentId))
                            {
                                this.ParamTypeDictionary[parentId] = paramType;
                            }
                            if (!this.ParamTypeDictionary.ContainsKey(parentId))
                            {
                                this.ParamTypeDictionary.Add(parentId, paramType);
                            }
                        }

                    }
                }
                // Called last, once the handlers, ports, configuration, models and
                // ParamTypeDictionary are in place, with the current ModelLoadingInProgress value.
                this.Pretreatments(this.ModelLoadingInProgress);
                sw.Stop();
            }
            catch (Exception ex)
            {

            }
        }

        private IAttribute motorRunningStatus;
        private const string MOTOR_RUNNING = "MotorRunning";
        private const string CURRENT_INJECTION = "CurrentInjection";
        private struct_GP GpOfRAM;

        private IAttribute currentDCInjection;
        private bool gatingOffActivated;

        /// <summary>
        /// Stores the argument in uploadInProgress: true sets the flag and false clears it. It has
        /// no other effect here.
        /// </summary>
        public void DisableConfigurationUpdate(bool value)
        {
            this.uploadInProgress = value;
        }

        /// <summary>
        /// Has no initializer, so it is null until something assigns a list.
        /// </summary>
        private List<string> persistedGroupNames;
        private FortisParametersManagerBrick _parametersManagerBrick;
        public bool openingTheSavedProject = false;
        private const string DEVICE_STATES_CONFIG = "DeviceStates";
        private const string ENVIRONEMENT_MODEL_ID = "Environment";

        /// <summary>
        /// Public and not initialized, so it is null until some code assigns a dictionary.
        /// </summary>
        public Dictionary<string, long> presetParamValuePair;
        private const string EXTRADATAPM = "FORTIS#DEV#Drive#DeviceModule.CD.ExtraData.ParameterModel";

        private const string EXTRADATAPM_SYSTEM = "FORTIS#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

        public const string AttributeShortlabel = "ShortLabel";
        public bool isEthOptionAvailable = false;
        /// <summary>
        /// Four public flags, all false at construction, and any code holding the brick can change
        /// them.
        /// </summary>
        public bool _conf0Exists = false;
        public bool _conf1Exists = false;
        public bool _conf2Exists = false;
        public bool _conf3Exists = false;
        const string PropertyReadonly = "ReadOnly";
        const string AttributeConfneedgpinstance = "NeedGpInstance";

        const string AttributeFactoryvalue = "FactoryValue";
        const string AttributeValue = "Value";
        const string AttributeUserfsvalue = "UserFactoryValue";
        const string RangeChangedAttributeName = "RangeChanged";
        const string PropertyModifiedfs = "ModifiedFS";
        const string PropertyModifiedcv = "ModifiedCV";
        const string PropertyModifiedex = "ModifiedEx";

        /// <summary>
        /// readonly fixes only the list reference. These lists start empty, and their contents can
        /// still be added to or cleared.
        /// </summary>
        readonly List<string> _ethernetAdvanceList = new List<string>();

        readonly List<string> _pumpProtectionList = new List<string>();

        readonly List<string> _pumpFunctionsList = new List<string>();

        readonly List<string> _profinetParametersList = new List<string>();

        readonly List<string> _ethernetDeviceParametersList = new List<string>();

        readonly List<string> _securityParamList = new List<string>();

        /// <summary>
        /// An instance field rather than a constant, so its starting value of 5 can be changed at
        /// run time.
        /// </summary>
        int ChangeVisibilityServiceRetryCount = 5;

        /// <summary>
        /// Six ids kept in a mutable array: its length is fixed, but its elements can be replaced.
        /// </summary>
        string[] listStr = new string[] { "DeviceName", "IpAddress", "SubnetMask", "Gateway", "IM00", "IM10" };

        public IAttribute optionBoard1NameAttr;
        public IAttribute optionBoard2NameAttr;
        public string wrapperDllPath;

        public bool bConsistencyEnabled = false;
        /// <summary>
        /// Lists of parameter mnemonics kept as exact strings, so a lookup with List.Contains is
        /// case-sensitive.
        /// </summary>
        readonly List<string> ignoredEnumMnemosForRangeUpdate = new List<string> { "NAME", "CGTY", "FSTS" };
        readonly List<string> isEnumTypeWithNumericDisplay = new List<string> { "TBR", "TBR2", "TFO", "LO1S", "TAR", "USB", "INTP", "INR", "URES", "R1S", "R2S", "DO1S", "TRES", "INRT" };
        /// <summary>
        /// Fifteen ids, AD01 through AD15, all padded to two digits.
        /// </summary>
        readonly IList<string> adxxParameterIds = new System.Collections.Generic.List<string>() { "AD01", "AD02", "AD03", "AD04", "AD05", "AD06", "AD07", "AD08", "AD09", "AD10", "AD11", "AD12", "AD13", "AD14", "AD15" };

        /// <summary>
        /// Seven bit ids, BRH0 to BRH6, with the same count and numbering as the fields
        /// brh0Attribute to brh6Attribute.
        /// </summary>
        readonly IList<string> BrhBitParameters = new System.Collections.Generic.List<string>() { "BRH0", "BRH1", "BRH2", "BRH3", "BRH4", "BRH5", "BRH6" };

        public ParametersManager.Valorizations.Attributes.Enum.UInt16EnumAttribute dataSetState;

        public  IParameter driveIdentCurrentParam;
        DeviceBrick dtmDeviceBrick;
        public IParameter driveIdentParam;

        private FortisIdentificationParametersHandler _FortisIdentificationParametersHandler;

        string conf0Name = "Conf0";
        string conf1Name = "Conf1";
        string conf2Name = "Conf2";
        string conf3Name = "Conf3";

        /// <summary>
        /// Holds the same text as ActiveConfigValue and MultiConf, but unlike ActiveConfigValue it
        /// is a field that can change.
        /// </summary>
        string ActiveConf = "1";

        public bool factorySettingisInProgress = false;
        /// <summary>
        /// Holds the single id RAM, the same text as _ramConfigurationId.
        /// </summary>
        readonly List<string> _DEVICE_CONFIG = new List<string> { "RAM" };

        /// <summary>
        /// Set in LoadModelFromResource from GetCurrentConfiguration. It stays null before that
        /// call, and also if an earlier step of that method throws.
        /// </summary>
        public IConfiguration ramConfiguration;

        object LockAccess = new object();

        /// <summary>
        /// A ushort, so it can hold at most 65535. 255 is only its starting value, since it is a
        /// field and not a constant.
        /// </summary>
        ushort SizeParamValue = 255;

        string Ob3SafetyModule = "136";
        const string OptionalBoard3CardType = @"MDL#Topology|CFG#System_New|CFG#Drive_New|CFG#OB3_New|PRM#OB3_Identification|ATB#OB3_CardType";

        /// <summary>
        /// Public and readonly, so the reference is fixed, but any caller can still add or remove
        /// entries. It starts with 16 ids.
        /// </summary>
        public readonly List<string> MonitoredSettingsParamList = new List<string> { "RPI",
            "R1" , "R2", "R3", "R4", "R5", "R6", "AO1",
            "AO2", "DO1", "DO2", "DO11", "DO12", "PTO",
            "PTOE", "RLS" };
        string Ob3ProfisafeSafetyModule = "143";

        /// <summary>
        /// 29 service and function ids in an array whose length is fixed but whose elements can be
        /// replaced.
        /// </summary>
        string[] DeviceMenuFunctions = new string[]{
                 "CustomFactorySettingService"
                , "ExecuteFactorySettingService"
                , "UnitCustomizationService"
                , "RestoreConfigurationService"
                , "SaveConfigurationService"
                , "TransferRightService"
                , "ScopeSlowService"
                , "ScopeFastService"
                , "ScopeImportService"
                , "ScopeExportService"
                , "ScopeChannelService"
                , "ScopeTriggerService"
                , "ScopeParameterSettingsService"
                , "ScopeCaptureDataService"
                , "ScopeSaveConfigurationService"
                , "ScopeOpenConfigurationService"
                , "ScopeAddTraceCommentService"
                , "PrmFileTransferService"
                , "ScopeCopyTraceImageService"
                , "ScopeFFTConfigurationService"
                , "DialogBoxFunction_FftConfiguratio"
                , "DriveRebootService"
                , "FunctionPersonalisationId"
                , "LaunchHelpChmService"
                , "LaunchProgrammingHelpService"
                , "ImportService"
                , "ExportService"
                , "FirmwareUpdateService"
            , "MultiConfigService"
            };

        /// <summary>
        /// Returns dicoGpByConfId itself, which is also public, so a change made through either
        /// name shows through both.
        /// </summary>
        public Dictionary<string, struct_GP> DicoGpByConfId
        {
            get
            {
                return this.dicoGpByConfId;
            }
        }

        /// <summary>
        /// Looks up the entry keyed by _ramConfigurationId (RAM). If DicoGpByConfId has no RAM
        /// entry, the indexer throws KeyNotFoundException.
        /// </summary>
        public struct_GP ActiveGP
        {
            get
            {
                return DicoGpByConfId[_ramConfigurationId];
            }
        }

        public List<string> GetOptionEthernetParametersList
        {
            get
            {
                return _optionEthernetParametersList;
            }
        }

        private List<string> monitoredParameters = new System.Collections.Generic.List<string>();

        public string MultiConf = "1";

        public List<string> ioParameters = new List<string>();
        /// <summary>
        /// readonly fixes only the reference, so entries can still be added. Dictionary keys are
        /// compared case-sensitively by default.
        /// </summary>
        public readonly Dictionary<string, IParameter> dicoUnitParameterById = new Dictionary<string, IParameter>();

        public readonly ParametersManagerElementCopier modelCopier = new ParametersManagerElementCopier();
        public Dictionary<string, struct_GP> dicoGpByConfId = new Dictionary<string, FortisParametersManagerBrick.struct_GP>();

        string ActiveConfig = string.Empty;
        /// <summary>
        /// Maps a parent parameter id to a ParamType and is filled by LoadModelFromResource. It is
        /// public, so other code can also change its entries.
        /// </summary>
        public Dictionary<string, ParamType> ParamTypeDictionary = new Dictionary<string, ParamType>();
        /// <summary>
        /// No file name appears in more than one of these three lists. PrdConfigPackCompat, which
        /// LoadModelFromResource handles specially, is in CommonParam.
        /// </summary>
        List<string> CommonParam = new List<string> { "CfgCommonNotFactVar", "CfgCommonPrm", "CfgHmiConfigurationsNameVar", "CfgParametersProtectionVar", "PrdConfigPackCompat" };
        List<string> MotorParam = new List<string> { "CfgMotorPrm", "CfgMotorWithRglConfPrm" };
        List<string> UserParam = new List<string> { "CfgCheckCompatNotFactVar", "CfgConfigurationPrm", "CfgConfWithRglMotorPrm", "CfgHmiLastModifiedParamVar", "CfgHmiParamUserMenuCustomVar", "CfgHmiPresenceTokenMenuVar", "CfgNetPrm", "CfgProductCommPrm" };
        List<IAttribute> m_MutableParameterList = new List<IAttribute>();
        /// <summary>
        /// This id list is the one that MutableParameterIdList hands out. It starts empty.
        /// </summary>
        List<string> m_MutableParameterIdList = new List<string>();

        const string CurrentUcPath = @"MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentUC";

        const string DataSetStateAttributePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DeviceConfigurationStatus|ATB#DataSetState.Value";

        const string ProcessParameterModifiedAttributePath = @"MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ProcessParameterModified";

        const string ETHERNET_IP_ID = "6cd80f51-019d-4e60-aeac-b10144943b4b";

        const string MODBUS_TCP_ID = "59629a41-285f-11db-a98b-0800200c9a66";

        const string RefreshConfiStatusAtbPath = "MDL#SystemFunctions|CFG#SystemDeviceFunctions|CFG#RefreshConfiguration|PRM#Status|ATB#enabled";
        IAttribute refreshConfigStatusAtb;
        const string DtmSyncAttbValuePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DtmSynchronized|ATB#value";
        const string PresetConfigPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#PresetActive";
        const string PresetGroupName = "PresetParameterGroup";
        private readonly List<string> _optionEthernetParametersList = new List<string>();

        IAttribute dtmSyncAttribute;

        private const string GenericFunction_Group = "GenericFunction";
        bool isZallanexFactory = false;

        private const string SYTM_Parameters_Group = "ByPass";
        private const string TimeDelay_Parameters_Group = "TimeDelaycontrol";
        private const string Slewing_Control_Group = "TowerCraneSlewingControl";
        private const string Hoisting_Group = "Hoisting";
        private const string Ap25ParameterID = "AP25";
        private const string Ap25SlewingControlValue = "4";
        private bool isEnableConsistencyInProgress = false;

        private const string SynchronizedYes = "YES";
        private const string SwitchingParameterSuffix = "_SwitchingParameter";
        private IParameter drivetempIdentParameter;

        /// <summary>
        /// Fortis generic Protection Manager
        /// </summary>
        private ProtectionManager protectionManager;

        /// <summary>
        /// Key that ActiveGP reads, so dicoGpByConfId must hold a RAM entry before that property is
        /// used.
        /// </summary>
        const string _ramConfigurationId = "RAM";

        const string _visibilityConfigurationId = "ParameterVisibility";

        private IAttribute presetActive;

        IAttribute persistAttribute;

        IAttribute isPS3FdtAttr;
        IAttribute showPersistCheckboxAttr;

        List<string> listOfParametersToIgnoreFromGp;

        private IAttribute DeviceStatusAttrib;
        private IAttribute RegistrationTextAttrib;
        IAttribute codaParamValueAttribute;
        const string DeviceStatusPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DeviceStatusPanelBuilder";
        const string apmLockenabledAttribPath = @"MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#APMLockEnabled";
        const string deviceCreationStatusAttribPath = @"MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DeviceCreationInProgress";
        const string simulationModeActiveAttribPath = @"MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#SimulationModeActive";
        ParametersManager.Valorizations.Groups.IGroup servicesGroup;
        /// <summary>
        /// Group and configuration paths use GRP# and CFG# segments under MDL#ExtraDataPM, in the
        /// same pipe-separated form as the attribute paths.
        /// </summary>
        const string servicesGroupPath = "MDL#ExtraDataPM|GRP#Services|GRP#Services.TVServices";
        const string panelBuilderGroupPath = "MDL#ExtraDataPM|GRP#PanelBuilder|GRP#PanelBuilder.TVPanelBuilder";
        const string apmSeGroupPath = "MDL#ExtraDataPM|GRP#ApmSe|GRP#ApmSe.TVApmSe";
        const string servicesLnkConfigurationPath = "MDL#ExtraDataPM|CFG#Services|CFG#Services.Links";
        const string servicesPanelID = "DeviceView.TabsPanel.DeviceServicesPanel";

        public bool modifyTopologyInProgress = false;
        const string deviceRegistrationUpdateValue = "UPDATE";
        const string deviceRegistrationStagePath = @"MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ApmRegistrationStage";
        const string TDCParameterService = "TimeDelayControlGroupVisibilityService";

        const string RegistrationTextDataPath = @"MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#RegistrationTxtData";
        IAttribute deviceCreationStatusAtt;

        /// <summary>
        /// Holds the same text as AttributeValue.
        /// </summary>
        const string ValueAttribute = "Value";
    }
}
