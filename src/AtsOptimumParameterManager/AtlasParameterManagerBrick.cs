/*
 * Extends the generic parameters manager with device-specific handlers. These are a RAM
 * configuration handler, a function manager, group persistence, gating-off status, secure
 * parameters, monitoring, and basic Ethernet and option board handlers. Loading a model first runs
 * the base load, then builds or re-initializes these handlers. Loading a configuration replaces
 * the port through which other elements reach the brick. Most public and internal methods forward
 * to one handler, usually a sub-handler reached through the RAM configuration handler, and many of
 * them return null or do nothing when that handler has not been built. Releasing releases every
 * handler, drops the references and sets Released, which the next successful model load clears.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ArchitectureLayer.Services;
using AtsOptimumParameterManager.BasicEthernetParametersHandlers;
using AtsOptimumParameterManager.FunctionHandlers;
using AtsOptimumParameterManager.OperationHandlers;
using AtsOptimumParameterManager.ParameterValueHandlers;
using CommonParameterTemplates;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Mixed;
using Valorizations = ParametersManager.Valorizations;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using AtsOptimumParameterManager.OptionBoardParametersHandlers;

namespace AtsOptimumParameterManager
{
    public class AtlasParameterManagerBrick : ParametersManagerBrick, IAsynchronousServiceLauncher
    {
        #region Variable Declaration 

        /// <summary>
        /// Created and initialized once, until Releasing drops it. The basic Ethernet and option
        /// board handlers are constructed from it, and most value, display, factory-setting and
        /// consistency calls go through its sub-handlers.
        /// </summary>
        private RamConfigGpHandler ramConfigGpHandler;
        private FunctionsHandlerManager functionsManager;
        private PersistedGroupsHandler persistedGroupsHandler;
        private GatingOffStateHandler gatingOffStatusHandler;
        private SecureParameterHandler secureParameterHandler;
        private BasicEthernetParametersHandler basicEthernetParametersHandler;
        /// <summary>
        /// All three option board fields share the OptionBoardParametersHandler type, but they are
        /// built as AdvancedEthernetParametersHandler, ProfibusDPVParameterHandler and
        /// ProfinetParameterHandler respectively.
        /// </summary>
        private OptionBoardParametersHandler advanceEthernetParametersHandler;
        private OptionBoardParametersHandler profibusParametersHandler;
        private OptionBoardParametersHandler profinetParametersHandler;
        private MonitoringParameterHandler monitoringParameterHandler;

        /// <summary>
        /// Set by Releasing and cleared again only by a model load that completes without an
        /// exception.
        /// </summary>
        private bool _released;

        /// <summary>
        /// Set at the start of each model load from whether a data buffer was passed, and it keeps
        /// that value after the load ends.
        /// </summary>
        public bool ConfigurationLoadingInProgress { get; private set; }

        /// <summary>
        /// True only while LoadModelFromResource runs, and reset to false on both success and
        /// failure.
        /// </summary>
        public bool ModelLoadingInProgress { get; private set; }

        /// <summary>
        /// Read from the file attribute of the Ps3PamDll node during configuration loading, and
        /// left unchanged if that node is absent.
        /// </summary>
        public string GpDllFilePath { get; private set; }

        /// <summary>
        /// Raised only for the duration of base.LoadingData inside LoadingData.
        /// </summary>
        public bool ProjectLoadingInProgress { get; private set; }

        /// <summary>
        /// LoadingData sets this to true and copies it to the RAM configuration handler, and
        /// nothing in this class sets it back to false. The port exposes it through IsSavedProject.
        /// </summary>
        public bool OpeningTheSavedProject { get; set; }

        private const string Ps3PamDllFileXmlNodeName = "Ps3PamDll";

        private const string OperationsFileXmlAttributeName = "file";

        /// <summary>
        /// A relative path, so it resolves against the process working directory. The constructor
        /// registers it as the only configuration schema.
        /// </summary>
        private const string Ps3ConfigurationXmlValidationSchemaName = ".\\data\\Schemas\\Atlas\\AtlasParamtersManager\\CD.PS3PM.Config.xsd";

        public bool Released
        {
            get
            {
                return _released;
            }
        }

        #endregion Variable Declaration

        #region Constructor

        /// <summary>
        /// Both assignments set fields of the base brick: the schema list used for configuration
        /// validation and the deviceParameterModel flag.
        /// </summary>
        public AtlasParameterManagerBrick()
        {
            configSchemas = new List<string>() { Ps3ConfigurationXmlValidationSchemaName };
            deviceParameterModel = true;
        }

        #endregion Constructor

        #region Private Methods

        /// <summary>
        /// Each handler is released through a null-conditional call, so a handler that was never
        /// built is skipped. The references are then dropped, Released is set, and the base brick
        /// releases. An exception from any step ends the sequence and is discarded, so the steps
        /// after it, including setting Released and the base release, do not run.
        /// </summary>
        protected override void Releasing()
        {
            try
            {
                ramConfigGpHandler?.ReleaseHandler();
                functionsManager?.ReleaseHandler();
                persistedGroupsHandler?.ReleaseHandler();
                gatingOffStatusHandler?.ReleaseHandler();
                monitoringParameterHandler?.ReleaseHandler();
                basicEthernetParametersHandler?.ReleaseHandler();
                advanceEthernetParametersHandler?.ReleaseHandler();
                profibusParametersHandler?.ReleaseHandler();
                profinetParametersHandler?.ReleaseHandler();
                secureParameterHandler?.ReleaseHandler();
                ReleaseHandlers();
                _released = true;
                base.Releasing();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Group persistence is initialized before monitoring. Both handlers are kept across loads
        /// but re-initialized on every model load.
        /// </summary>
        private void InitializeGroupHandlers()
        {
            InitializeGroupPersistenceHandler();
            InitializeMonitoringParameterHandler();
        }

        /// <summary>
        /// The function manager is created once but re-initialized on every call. The RAM
        /// configuration and gating-off handlers, by contrast, initialize only when first created.
        /// </summary>
        private void InitializeFunctionsManager()
        {
            if (functionsManager == null)
            {
                functionsManager = new FunctionsHandlerManager(this);
            }
            functionsManager.InitializeHandler();
        }

        /// <summary>
        /// On later model loads the existing instance is neither rebuilt nor re-initialized; only
        /// after Releasing has nulled it is a new one created.
        /// </summary>
        private void InitializeRamConfigurationGpHandler()
        {
            if (ramConfigGpHandler == null)
            {
                ramConfigGpHandler = new RamConfigGpHandler(this);
                ramConfigGpHandler.InitializeHandler();
            }
        }

        /// <summary>
        /// Like the RAM configuration handler, this is initialized only when it is first created.
        /// </summary>
        private void InitializeGatingOffStatusHandler()
        {
            if (gatingOffStatusHandler == null)
            {
                gatingOffStatusHandler = new GatingOffStateHandler(this);
                gatingOffStatusHandler.InitializeHandler();
            }
        }

        private void InitializeSecurityParameterHandler()
        {
            if (secureParameterHandler == null)
            {
                secureParameterHandler = new SecureParameterHandler(this);
            }
            secureParameterHandler.InitializeHandler();
        }

        private void InitializeGroupPersistenceHandler()
        {
            if (persistedGroupsHandler == null)
            {
                persistedGroupsHandler = new PersistedGroupsHandler(this);
            }
            persistedGroupsHandler.InitializeHandler();
        }

        private void InitializeMonitoringParameterHandler()
        {
            if (monitoringParameterHandler == null)
            {
                monitoringParameterHandler = new MonitoringParameterHandler(this);
            }
            monitoringParameterHandler.InitializeHandler();
        }

        /// <summary>
        /// Does nothing when the RAM configuration handler is missing. Otherwise the handler is
        /// created once from it, then Initialize and UpdateCurrentProtocol are called in that order
        /// on every model load.
        /// </summary>
        private void InitializeBasicEthernetParameterHandler()
        {
            if(ramConfigGpHandler != null)
            {
                if (basicEthernetParametersHandler == null)
                {
                    basicEthernetParametersHandler = new BasicEthernetParametersHandler(ramConfigGpHandler);
                }
                basicEthernetParametersHandler.Initialize();
                basicEthernetParametersHandler.UpdateCurrentProtocol();
            }
        }

        /// <summary>
        /// Each option board handler is created once and re-initialized on every model load, in the
        /// order advanced Ethernet, PROFIBUS, PROFINET. Nothing happens without the RAM
        /// configuration handler.
        /// </summary>
        private void InitializeOptionBoardParameterHandlers()
        {
            if (ramConfigGpHandler != null)
            {
                if (advanceEthernetParametersHandler == null)
                {
                    advanceEthernetParametersHandler = new AdvancedEthernetParametersHandler(ramConfigGpHandler);
                }
                advanceEthernetParametersHandler.Initialize();

                if (profibusParametersHandler == null)
                {
                    profibusParametersHandler = new ProfibusDPVParameterHandler(ramConfigGpHandler);
                }
                profibusParametersHandler.Initialize();

                if (profinetParametersHandler == null)
                {
                    profinetParametersHandler = new ProfinetParameterHandler(ramConfigGpHandler);
                }
                profinetParametersHandler.Initialize();
            }
        }

        /// <summary>
        /// Only clears references. Releasing calls it after each handler's ReleaseHandler, so the
        /// next model load builds fresh instances.
        /// </summary>
        private void ReleaseHandlers()
        {
            ramConfigGpHandler = null;
            functionsManager = null;
            persistedGroupsHandler = null;
            basicEthernetParametersHandler = null;
            advanceEthernetParametersHandler = null;
            profibusParametersHandler = null;
            profinetParametersHandler = null;
            gatingOffStatusHandler = null;
            secureParameterHandler = null;
            monitoringParameterHandler = null;
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// The handler initialization order matters here. The RAM configuration handler must exist
        /// before the basic Ethernet and option board handlers, which are built from it. Any
        /// exception is swallowed, and ModelLoadingInProgress is then cleared.
        /// </summary>
        public override void LoadModelFromResource(string moduleId, string modelFilePath, string modelDataBuffer)
        {
            try
            {
                ModelLoadingInProgress = true;
                // For example, passing null or "" as modelDataBuffer sets this flag to false, and
                // any non-empty text sets it to true.
                ConfigurationLoadingInProgress = !string.IsNullOrEmpty(modelDataBuffer);
                base.LoadModelFromResource(moduleId, modelFilePath, modelDataBuffer);
                // The handlers are set up only after base.LoadModelFromResource returns. If the
                // base load throws, no handler is touched and _released keeps its value.
                InitializeGroupHandlers();
                InitializeFunctionsManager();
                InitializeRamConfigurationGpHandler();
                InitializeGatingOffStatusHandler();
                InitializeSecurityParameterHandler();
                InitializeBasicEthernetParameterHandler();
                InitializeOptionBoardParameterHandlers();
                ModelLoadingInProgress = false;
                // Cleared only on a successful load, so a load that fails after Releasing leaves
                // Released true.
                _released = false;
            }
            catch (Exception)
            {
                ModelLoadingInProgress = false;
            }
        }

        /// <summary>
        /// parameterId is replaced by the parameter's Mnemo only when the ParameterVisibility
        /// configuration of the DeviceParameters model holds a DeviceParameter with that id and it
        /// has linked attributes. Otherwise the id is left as passed, including when the port or
        /// any lookup step is missing or throws.
        /// </summary>
        public void UpdateParamIdIfLinkedParameter(ref string parameterId)
        {
            try
            {
                DeviceParameter deviceParameter = parameterManagerPort?.GetModel("DeviceParameters")?.GetConfiguration("ParameterVisibility")?.GetParameter(parameterId) as DeviceParameter;
                if (deviceParameter != null && deviceParameter.HasLinkedAttributes())
                {
                    parameterId = deviceParameter.Mnemo;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns null when the RAM configuration handler or its parameter handler does not exist.
        /// </summary>
        public List<string> GetMutableParameterIds()
        {
            return ramConfigGpHandler?.ParamHandler?.GetMutableParameterIds();
        }

        /// <summary>
        /// Gives false until the gating-off handler exists, for example before the first model load
        /// or after Releasing.
        /// </summary>
        public bool IsGatingOffActivated()
        {
            bool gatingOffActivated = false;
            if (null != gatingOffStatusHandler)
            {
                gatingOffActivated = gatingOffStatusHandler.GatingOffActivated;
            }
            return gatingOffActivated;
        }

        public List<string> GetSecurityParameters()
        {
            return secureParameterHandler?.GetSecurityParameters();
        }

		/// <summary>
		/// Left empty: as an IAsynchronousServiceLauncher, the brick takes no action when a service
		/// finishes.
		/// </summary>
		public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner owner, object[] result)
		{			
		}

        /// <summary>
        /// Returns null when the RAM configuration handler or its value handler is absent.
        /// </summary>
        public Dictionary<string, int> GetEnumIdsAndPossibleValues(IAttribute attribute)
        {
            return ramConfigGpHandler?.ParamValueHandler?.GetEnumIdsAndPossibleValues(attribute);
        }
        
        /// <summary>
        /// The port is created only after the base configuration has been loaded, and it is
        /// replaced on every configuration load. If the load throws, the exception is passed on,
        /// so the kernel does not keep a brick without its port.
        /// </summary>
        protected override void DoLoadConfiguration(XmlDocument configDocument)
        {
            try
            {
                base.DoLoadConfiguration(configDocument);
                // SelectSingleNode with a bare name looks only among the root element's children.
                // A Ps3PamDll node nested deeper is therefore not found, and GpDllFilePath is left
                // as it was.
                var gpDllData = configDocument.DocumentElement?.SelectSingleNode(Ps3PamDllFileXmlNodeName);
                if (gpDllData?.Attributes != null)
                {
                    // The indexer returns null when the node has no "file" attribute, so .Value
                    // then throws, and the port below is not created.
                    GpDllFilePath = gpDllData.Attributes[OperationsFileXmlAttributeName].Value;
                }
                // The brick is passed twice, as the parameters manager brick and as the port's
                // owner.
                parameterManagerPort = new AtlasParametersManagerPort(this,this);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Null until a model load has created the monitoring handler.
        /// </summary>
        public Dictionary<string, Dictionary<string, IParameter>> GetMonitoringParameterDictionary()
        {
            return monitoringParameterHandler?.GetMonitoringParameterDictionary();
        }

        /// <summary>
        /// Runs only when the RAM configuration handler and both its consistency and parameter
        /// handlers exist; otherwise the data element is ignored. Any exception, including one from
        /// the base load, is swallowed here after the finally block has run.
        /// </summary>
        protected override void LoadingData(XmlElement dataElement)
        {
            try
            {
                if (ramConfigGpHandler != null && ramConfigGpHandler.GpConsistencyHandler != null && ramConfigGpHandler.ParamHandler != null)
                {
                    ramConfigGpHandler.OpeningTheSavedProject = OpeningTheSavedProject = true;
                    // Consistency is disabled before ProjectLoadingInProgress is raised, because
                    // the disable call would otherwise be ignored.
                    ramConfigGpHandler.GpConsistencyHandler.DisableConsistency();
                    // While ProjectLoadingInProgress is true, the consistency handler's Disable
                    // and Enable calls do nothing, which keeps external toggles from interfering
                    // with the load. If base.LoadingData throws, the flag is still cleared and
                    // consistency is re-enabled.
                    ProjectLoadingInProgress = true;
                    try
                    {
                        base.LoadingData(dataElement);
                    }
                    finally
                    {
                        ProjectLoadingInProgress = false;
                        ramConfigGpHandler.GpConsistencyHandler.EnableConsistency();
                    }
                    // These resets run only after consistency is back on, in this order, and are
                    // skipped if base.LoadingData threw.
                    ramConfigGpHandler.ParamHandler.ResetAnyPersistedAttributes();
                    ramConfigGpHandler.ParamHandler.ResetReadOnlyPropertyOfParameters();
                    ramConfigGpHandler.ParamHandler.EndModificationPropertyOfParameters();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns an empty string when the RAM configuration handler or its unit handler is
        /// missing, or when the lookup throws. A null result from the unit handler is passed
        /// through.
        /// </summary>
        public string GetParameterUnitId(IParameter parameter)
        {
            var unitId = string.Empty;
            try
            {
                unitId = ramConfigGpHandler.UnitParamHandler.GetParameterUnitId(parameter);
            }
            catch (Exception)
            {
                return unitId;
            }
            return unitId;
        }

        #endregion Public Methods

        #region Internal Methods

        /// <summary>
        /// These list accessors return null when their handler has not been created. The port's
        /// list properties read them.
        /// </summary>
        internal List<string> GetBasicEthernetDtmParameters()
        {
            return basicEthernetParametersHandler?.GetEthernetBasicDtmParametersList();
        }

        internal List<string> GetBasicEthernetDeviceParameters()
        {
            return basicEthernetParametersHandler?.GetEthernetBasicDeviceParametersList();
        }

        internal List<string> GetAdvanceEthernetParametersList()
        {
            return advanceEthernetParametersHandler?.GetParameterList();
        }

        internal List<string> GetProfinetParametersList()
        {
            return profinetParametersHandler?.GetParameterList();
        }

        /// <summary>
        /// ParamDisplayValueHandler is not null-checked here, so only a missing RAM configuration
        /// handler yields null.
        /// </summary>
        internal string GetParameterDisplayValue(DeviceParameter deviceParameter, long currentValue)
        {
            return ramConfigGpHandler?.ParamDisplayValueHandler.GetValue(deviceParameter, currentValue);
        }

        /// <summary>
        /// Unlike the null-conditional accessors, this method and several below dereference the RAM
        /// configuration handler directly, so calling them before a model load or after Releasing
        /// throws.
        /// </summary>
        internal long GetParameterValue(string sMnemo, IAttribute attribute)
        {
            return ramConfigGpHandler.ParamValueHandler.GetValueFromModel(sMnemo, attribute);
        }

        internal List<string> GetMonitoredParameters()
        {
            // Dereferences the monitoring handler directly, so it throws before the first model
            // load.
            return monitoringParameterHandler.GetMonitoredParameters();
        }

        internal string TransformRealValueToDisplayedValue(IAttribute relatedAttribute, string realValue)
        {
            return ramConfigGpHandler?.ParamDisplayValueHandler?.TransformRealValueToDisplayValue(relatedAttribute, realValue);
        }

        internal string TransformDisplayedValueToRealValue(IAttribute relatedAttribute, string displayValue)
        {
            return ramConfigGpHandler?.ParamDisplayValueHandler?.TransformDisplayedValueToRealValue(relatedAttribute, displayValue);
        }

        internal uint GetParameterNbDecimalValue(string sMnemo)
        {
            return ramConfigGpHandler.ParamHandler.GetParameterNbDecimalValue(sMnemo);
        }

        internal string TransformDisplayedValueToRealValue(ICustomParameter deviceParameter, string attributeId, string displayedValue)
        {
            return ramConfigGpHandler.ParamDisplayValueHandler.TransformDisplayedValueToRealValue(deviceParameter, attributeId, displayedValue);
        }

        internal string GetPercentageModeValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
        {
            return ramConfigGpHandler.ParamDisplayValueHandler.GetPercentageModeValueOfAttribute(deviceParameter, attributeId);
        }

        internal string GetRawValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
        {
            return ramConfigGpHandler.ParamValueHandler.GetRawValueOfAttribute(deviceParameter, attributeId);
        }

        internal string GetEditModeValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
        {
            return ramConfigGpHandler.ParamValueHandler.GetEditModeValueOfAttribute(deviceParameter, attributeId);
        }

        /// <summary>
        /// The result comes from GpConsistencyHandler. Disable returns true even when it skips its
        /// work during loading, while Enable returns the cached enabled flag.
        /// </summary>
        internal bool DisableConsistency()
        {
            return ramConfigGpHandler.GpConsistencyHandler.DisableConsistency();
        }

        internal bool EnableConsistency()
        {
            return ramConfigGpHandler.GpConsistencyHandler.EnableConsistency();
        }

        internal void UpdateParameterVisibilityState(bool parameterVisibilityState)
        {
            ramConfigGpHandler?.ParamVisibilityHandler?.UpdateParameterVisibilityState(parameterVisibilityState);
        }

        /// <summary>
        /// The factory-setting actions from here on do nothing when the RAM configuration handler
        /// or its factory setting handler is absent.
        /// </summary>
        internal void ResetToFactorySettings()
        {
            ramConfigGpHandler?.FactorySettingHandler?.ResetToFactorySettings();
        }

        internal void ExecuteBasicEthernetFCS()
        {
            ramConfigGpHandler?.FactorySettingHandler?.ExecuteBasicEthernetFCS();
        }

        internal void ExecuteAdvancedEthernetFCS()
        {
            ramConfigGpHandler?.FactorySettingHandler?.ExecuteAdvancedEthernetFCS();
        }

        internal void ExecuteOemFactorySettings()
        {
            ramConfigGpHandler?.FactorySettingHandler?.ExecuteOemFactorySettings();
        }

        internal void UpdateDeviceNameToEnvModel()
        {
            ramConfigGpHandler?.FactorySettingHandler?.UpdateDeviceNameToEnvModel();
        }

        internal void ClearMyMenuGroup()
        {
            ramConfigGpHandler?.FactorySettingHandler?.ClearMyMenuGroup();
        }

        /// <summary>
        /// Save and restore use the handler without null checks, so they throw when the RAM
        /// configuration handler is absent.
        /// </summary>
        internal void ExecuteSaveConfiguration(string targetConfName)
        {
            ramConfigGpHandler.SaveAndRestoreConfigurationHandler.SaveConfiguration(targetConfName);
        }

        internal void ExecuteRestoreConfiguration(string SourceConfName)
        {
            ramConfigGpHandler.SaveAndRestoreConfigurationHandler.RestoreConfiguration(SourceConfName);
        }

        #endregion Internal Methods
    }
}
