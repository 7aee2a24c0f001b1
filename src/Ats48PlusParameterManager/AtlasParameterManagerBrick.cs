/*
 * Manages a device parameter model: it loads the model, reads the operations DLL path from the
 * configuration, and builds a set of helper handlers that the rest of the class passes its work
 * to. LoadModelFromResource raises the model-loading flag and creates or re-initializes the
 * handlers in a fixed order. LoadingData then reads project data with consistency switched off and
 * fixes up parameter attributes afterwards. Most public and internal operations delegate to
 * sub-handlers of ramConfigGpHandler, so they need a loaded model. Releasing calls ReleaseHandler
 * on every handler, drops all references and marks the brick as released.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Xml;
using ArchitectureLayer.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using ArchitectureLayer.Services;
using Ats48PlusParameterManager.FunctionHandlers;
using ATS48PlusDtmModel;
using Ats48PlusParameterManager.Properties;
using CommonParameterTemplates;
using Ats48PlusParameterManager.OperationHandlers;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using Ats48PlusSystemServices;
using Ats48PlusParameterManager.OptionBoardParametersHandlers;
using Ats48PlusParameterManager.ParameterValueHandlers;

#endregion

namespace Ats48PlusParameterManager
{
    public class AtlasParameterManagerBrick : ParametersManagerBrick, IAsynchronousServiceLauncher
    {
        #region Fields

        /// <summary>
        /// Owns the sub-handlers (parameters, values, display values, consistency, visibility,
        /// units, factory settings, save and restore) that most operations of this class call; it
        /// is created once and kept until Releasing clears it.
        /// </summary>
        private RamConfigGpHandler ramConfigGpHandler;
        private FunctionsHandlerManager functionsManager;
        private PersistedGroupsHandler persistedGroupsHandler;
        private AdvancedEthernetParametersHandler advanceEthernetParametersHandler;
        /// <summary>
        /// Both option-board fields share one handler type but hold the Profinet and Profibus
        /// implementations created in InitializeOptionBoardParameterHandler.
        /// </summary>
        private OptionBoardParametersHandler profinetParametersHandler;
        private OptionBoardParametersHandler profibusParametersHandler;
        private GatingOffStateHandler gatingOffStatusHandler;
        private SecureParameterHandler secureParameterHandler;
        private MonitoringParameterHandler monitoringParameterHandler;

        /// <summary> 
        /// data XML file name PS3PamDll. It is serialized as an XML element named filename 
        /// over the serialized value of the PampDllFilePath property. 
        /// </summary>
        private const string Ps3PamDllFileXmlNodeName = "Ps3PamDll";

        /// <summary> 
        /// The file Name of opetations XML attribute name.
        /// </summary>
        private const string OperationsFileXmlAttributeName = "file";

        /// <summary>
        /// Relative path that the constructor places in configSchemas as the only schema listed for
        /// the configuration.
        /// </summary>
        private const string Ps3ConfigurationXmlValidationSchemaName = @".\data\Schemas\Atlas\AtlasParamtersManager\CD.PS3PM.Config.xsd";
        /// <summary>
        /// Set by Releasing and cleared at the end of each LoadModelFromResource; exposed through
        /// Released.
        /// </summary>
        private bool _released;

        #endregion

        #region Constructors

        /// <summary> 
        /// Constructor of AtlasParameterManagerBrick. 
        /// </summary> 
        public AtlasParameterManagerBrick()
        {
            // Both are base-class settings and must be in place before any load runs.
            configSchemas = new List<string> { Ps3ConfigurationXmlValidationSchemaName };
            deviceParameterModel = true;
        }

        #endregion

        #region Methods

        #region Override Methods

        /// <summary> 
        /// Overridden Method of ParametersManagerBrick 
        /// </summary> 
        /// <param name="moduleId">Module Id</param> 
        /// <param name="modelFilePath">model file path</param> 
        /// <param name="modelDataBuffer">model data XML string</param> 
        public override void LoadModelFromResource(string moduleId, string modelFilePath, string modelDataBuffer)
        {
            // ModelLoadingInProgress stays true across the base load and every handler
            // initialization below, and is cleared only after all of them have run; if any of
            // these calls throws, it stays true.
            ModelLoadingInProgress = true;
            // A non-empty data buffer means configuration data comes with the model; the flag is
            // not reset in this class, so it keeps the value from the last load.
            ConfigurationLoadingInProgress= !string.IsNullOrEmpty(modelDataBuffer);
            base.LoadModelFromResource(moduleId, modelFilePath, modelDataBuffer);
            // Order matters here: InitializeOptionBoardParameterHandler builds its handlers from
            // ramConfigGpHandler and does nothing when that field is null, so it must run after
            // InitializeRamConfigurationGpHandler.
            InitializeGroupHandlers();
            InitializeFunctionsManager();
            InitializeRamConfigurationGpHandler();
            InitializeGatingOffStatusHandler();
            InitializeSecurityParameterHandler();
            InitializeOptionBoardParameterHandler();
            
            ModelLoadingInProgress = false;
            _released = false;
        }

        /// <summary> 
        /// Overridden Method of ParametersManagerBrick 
        /// </summary> 
        /// <param name="configDocument">configDocument</param> 
        protected override void DoLoadConfiguration(XmlDocument configDocument)
        {
            // The base class reads the configuration first. If the root element has a child named
            // by Ps3PamDllFileXmlNodeName that carries attributes, GpDllFilePath is taken from its
            // file attribute. For example, such a child with file="ops.dll" sets GpDllFilePath to
            // ops.dll.
            base.DoLoadConfiguration(configDocument);
            XmlNode pamDllFileNode = configDocument.DocumentElement?.SelectSingleNode(Ps3PamDllFileXmlNodeName);
            if (pamDllFileNode?.Attributes != null)
            {
                GpDllFilePath = pamDllFileNode.Attributes[OperationsFileXmlAttributeName].Value;
            }

            // A new port is built on every configuration load, with this brick as both brick and
            // owner; the port's constructor requires the brick to be this class.
            parameterManagerPort = new AtlasParametersManagerPort(this, this);
        }

        /// <summary> 
        /// Overridden Method of ParametersManagerBrick 
        /// </summary> 
        /// <param name="dataElement">dataElement</param> 
        protected override void LoadingData(XmlElement dataElement)
        {
            // On any exception, ProjectLoadingInProgress is cleared and consistency is enabled
            // again when the handler exists; the exception is not passed on.
            try
            {
                // Consistency is switched off before the project data is read and switched back on
                // after ProjectLoadingInProgress is cleared. If LoadModelFromResource has not
                // created ramConfigGpHandler, this line throws and the catch skips loading the
                // data entirely.
                ramConfigGpHandler.GpConsistencyHandler.DisableConsistency();
                ProjectLoadingInProgress = true;
                base.LoadingData(dataElement);
                ProjectLoadingInProgress = false;
                ramConfigGpHandler.GpConsistencyHandler.EnableConsistency();
                // After a successful load, persisted attributes and read-only properties are
                // reset, and the option board fieldbus attribute is filled in if it is empty.
                ramConfigGpHandler.ParamHandler.ResetAnyPersistedAttributes();
                ramConfigGpHandler.ParamHandler.ResetReadOnlyPropertyOfParameters();
                UpdateTheOptionBoardFieldbusAttribute();
            }
            catch (Exception)
            {
                ProjectLoadingInProgress = false;
                ramConfigGpHandler?.GpConsistencyHandler.EnableConsistency();
            }
        }

        /// <summary>
        /// Fills the system device's option board 1 fieldbus attribute from the numeric O1CT
        /// attribute when the fieldbus text is empty; it returns early when the system device or
        /// the fieldbus attribute is missing.
        /// </summary>
        private void UpdateTheOptionBoardFieldbusAttribute()
        {
            if (!(Kernel.ElementsProvider.GetElement<DeviceBrick>(Kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice") is SystemDeviceBrick systemDevice)) return;

            var optionBoardFieldbusAttribute = systemDevice.ParametersManager.GetAttribute("MDL#Topology|CFG#System_New|CFG#Drive_New|PRM#Drive_Identification|ATB#Drive_Option Board 1 Fieldbus");
            if (optionBoardFieldbusAttribute==null) return;
            string fieldBusValue = optionBoardFieldbusAttribute.AsString();

            // A missing attribute gives a null string, and TryParse then leaves 0. Parsing is
            // decimal, so the text "17" yields 17, which matches case 0x11.
            string readValue = systemDevice.ParametersManager.GetAttribute("MDL#Topology|CFG#System_New|CFG#Drive_New|PRM#Drive_Identification|ATB#Drive_O1CT")?.AsString();
            ushort.TryParse(readValue, out ushort expansionCardType1Value);

            // Only an exactly empty fieldbus value together with a nonzero code goes on; a null
            // from AsString also returns here, because Empty.Equals(null) is false.
            if (!string.Empty.Equals(fieldBusValue) || expansionCardType1Value == 0) return;
            var fieldBusValueString = string.Empty;
            // A code not listed below keeps fieldBusValueString empty, and the attribute is still
            // changed to that empty string.
            switch (expansionCardType1Value)
            {
                case 0x11:
                case 0x82:
                case 0x83:
                    fieldBusValueString = Resources.CanOpen;
                    break;
                case 0x0F:
                    fieldBusValueString = Resources.Profibus;
                    break;
                case 0x87:
                    // This code gets both resource names, joined by a slash.
                    fieldBusValueString = Resources.EthernetIp + "/" + Resources.ModbusTcp;
                    break;
            }
            optionBoardFieldbusAttribute.ChangeFrom(this, fieldBusValueString, true);
        }

        /// <summary>
        /// Overridden Method of ParametersManagerBrick
        /// </summary>
        protected override void Releasing()
        {
            // Each handler gets its ReleaseHandler call before ReleaseHandlers drops the
            // references. The null checks let Releasing run even when loading never created a
            // handler, and base.Releasing runs last.
            ramConfigGpHandler?.ReleaseHandler();
            functionsManager?.ReleaseHandler();
            persistedGroupsHandler?.ReleaseHandler();
            gatingOffStatusHandler?.ReleaseHandler();
            monitoringParameterHandler?.ReleaseHandler();
            profibusParametersHandler?.ReleaseHandler();
            profinetParametersHandler?.ReleaseHandler();
            advanceEthernetParametersHandler?.ReleaseHandler();
            secureParameterHandler?.ReleaseHandler();
            ReleaseHandlers();
            _released = true;
            base.Releasing();
        }
        #endregion

        #region Properties

        /// <summary>
        /// True when the last LoadModelFromResource received a non-empty model data buffer.
        /// </summary>
        public bool ConfigurationLoadingInProgress { get; private set; }

        /// <summary>Indicates whether Model is being loaded or not.</summary>
        public bool ModelLoadingInProgress { get; private set; }

        /// <summary>Indicates whether Project is being loaded or not.</summary>
        public bool ProjectLoadingInProgress { get; private set; }

        /// <summary>
        /// True from Releasing until the next LoadModelFromResource completes.
        /// </summary>
        public bool Released
        {
            get { return _released; }
        }

        /// <summary> 
        /// Gets and sets the path and file name that persist the name of DLL file that contains the GP operations.
        /// </summary> 
        public string GpDllFilePath { get; private set; }

        #endregion

        #region Public Operations

        /// <summary>
        /// Handler method to retrieve list of mutable attribute ids
        /// </summary>
        /// <returns>List of mutable attributes</returns>
        public List<string> GetMutableParameterIds()
        {
            // Throws NullReferenceException before a model is loaded or after Releasing, since
            // ramConfigGpHandler is then null; the same holds for every method here that calls
            // ramConfigGpHandler without a null check.
            return ramConfigGpHandler.ParamHandler.GetMutableParameterIds();
        }

        public List<string> GetSecurityParameters()
        {
            // Returns null, not an empty list, when the security handler does not exist.
            return secureParameterHandler?.GetSecurityParameters();
        }

        public bool IsGatingOffActivated()
        {
            // Reports false when no gating-off handler exists.
            bool state = false;
            if (gatingOffStatusHandler != null) state = gatingOffStatusHandler.GatingOffActivated; 
            return state;
        }
        
        /// <summary>
        /// Handler method to retrieve enumerator values
        /// </summary>
        /// <param name="attribute">input attribute </param>
        /// <returns>Dictionary of enumerator id and values</returns>
        public Dictionary<string, int> GetEnumIdsAndPossibleValues(IAttribute attribute)
        {
            return ramConfigGpHandler.ParamValueHandler.GetEnumIdsAndPossibleValues(attribute);
        }

        /// <summary>
        /// Returns Dictionary of all Monitored parameters grouped by Group Id
        /// In Key: group Id, Key: Paramter, Value: Parameter 
        /// </summary>
        /// <returns>Dictionary of Parametrs</returns>
        public Dictionary<string, Dictionary<string, IParameter>> GetMonitoringParameterDictionary()
        {
            return monitoringParameterHandler?.GetMonitoringParameterDictionary();
        }

        public void UpdateParamIdIfLinkedParameter(ref string parameterId)
        {
            try
            {
                // The id is looked up in the ParameterVisibility configuration of the
                // DeviceParameters model, and only a DeviceParameter with linked attributes swaps
                // it for its Mnemo. A missing model, configuration or parameter ends the
                // null-conditional chain and leaves the id unchanged. Because the assignment is
                // the last step, a thrown exception also leaves it unchanged.
                if (parameterManagerPort?.GetModel("DeviceParameters")?.GetConfiguration("ParameterVisibility")?.GetParameter(parameterId) is DeviceParameter deviceParameter &&
                     deviceParameter.HasLinkedAttributes())
                {
                    parameterId = deviceParameter.Mnemo;
                }
            }
            catch (Exception)
            {
                //Ignored, If proper mnemo is not found for the value linked attribute mnemo

            }
        }

        #endregion

        #region Private operations

        /// <summary>
        /// The functions manager, group persistence, security and monitoring handlers are created
        /// once but re-initialized on every model load. The RAM configuration and gating-off
        /// handlers are initialized only when first created.
        /// </summary>
        private void InitializeFunctionsManager()
        {
            if (functionsManager == null)
            {
                functionsManager = new FunctionsHandlerManager(this);
            }
            functionsManager.InitializeHandler();
        }
        
        private void InitializeGroupPersistenceHandler()
        {
            if (persistedGroupsHandler == null)
            {
                persistedGroupsHandler = new PersistedGroupsHandler(this);
            }
            persistedGroupsHandler.InitializeHandler();
        }

        private void InitializeSecurityParameterHandler()
        {
            if (secureParameterHandler == null)
            {
                secureParameterHandler = new SecureParameterHandler(this);
            }
            secureParameterHandler.InitializeHandler();
        }

        /// <summary>
        /// Initializes the RamConfigurationGpHandler object
        /// </summary>
        private void InitializeRamConfigurationGpHandler()
        {
            // InitializeHandler runs only together with construction, so a second
            // LoadModelFromResource without Releasing in between leaves the existing handler as it
            // is.
            if (ramConfigGpHandler == null)
            {
                ramConfigGpHandler = new RamConfigGpHandler(this);
                ramConfigGpHandler.InitializeHandler();
            }
        }

        /// <summary>
        /// Initializes the Gating off status handler object
        /// </summary>
        private void InitializeGatingOffStatusHandler()
        {
            if (gatingOffStatusHandler == null)
            {
                gatingOffStatusHandler = new GatingOffStateHandler(this);
                gatingOffStatusHandler.InitializeHandler();
            }
        }

        /// <summary>
        /// Runs first in LoadModelFromResource, before the functions manager is set up.
        /// </summary>
        private void InitializeGroupHandlers()
        {
            InitializeGroupPersistenceHandler();
            InitializeMonitoringParameterHandler();
        }

        private void InitializeMonitoringParameterHandler()
        {
            if (monitoringParameterHandler == null)
            {
                monitoringParameterHandler = new MonitoringParameterHandler(this);
            }
            monitoringParameterHandler.InitializeHandler();
        }
        private void InitializeOptionBoardParameterHandler()
        {
            // Without ramConfigGpHandler, none of the three option-board handlers is created or
            // initialized, so GetEthernetAdvanceList and GetProfinetParametersList return null.
            if (ramConfigGpHandler != null)
            {
                if (advanceEthernetParametersHandler == null)
                {
                    advanceEthernetParametersHandler = new AdvancedEthernetParametersHandler(ramConfigGpHandler);
                }
                advanceEthernetParametersHandler.Initialize();
                // Only the advanced Ethernet handler also refreshes its current protocol after
                // initialization.
                advanceEthernetParametersHandler.UpdateCurrentProtocol();

                if (profinetParametersHandler == null)
                {
                    profinetParametersHandler = new ProfinetParametersHandlers(ramConfigGpHandler);
                }
                profinetParametersHandler.Initialize();

                if (profibusParametersHandler == null)
                {
                    profibusParametersHandler = new ProfibusDPVParameterHandler(ramConfigGpHandler);
                }
                profibusParametersHandler.Initialize();
            }
            
        }
        private void ReleaseHandlers()
        {
            // With the fields cleared, the next LoadModelFromResource builds fresh handlers
            // through the Initialize methods.
            ramConfigGpHandler = null;
            functionsManager = null;
            persistedGroupsHandler = null;
            advanceEthernetParametersHandler = null;
            profinetParametersHandler = null;
            profibusParametersHandler = null;
            gatingOffStatusHandler = null;
            secureParameterHandler = null;
            monitoringParameterHandler = null;
        }
        #endregion
        #region Internal Operations
        /// <summary>
        /// These internal operations pass through to sub-handlers of ramConfigGpHandler and serve
        /// the port class; none of them checks for null.
        /// </summary>
        internal string GetRawValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
        {
            return ramConfigGpHandler.ParamValueHandler.GetRawValueOfAttribute(deviceParameter, attributeId);
        }

        internal string TransformRealValueToDisplayedValue(IAttribute relatedAttribute, string realValue)
        {
            return ramConfigGpHandler.ParamDisplayValueHandler.TransformRealValueToDisplayValue(relatedAttribute, realValue);
        }

        internal string TransformDisplayedValueToRealValue(IAttribute relatedAttribute, string displayValue)
        {
            return ramConfigGpHandler.ParamDisplayValueHandler.TransformDisplayedValueToRealValue(relatedAttribute, displayValue);
        }

        internal string TransformDisplayedValueToRealValue(ICustomParameter deviceParameter, string attributeId, string displayedValue)
        {
            return ramConfigGpHandler.ParamDisplayValueHandler.TransformDisplayedValueToRealValue(deviceParameter, attributeId, displayedValue);
        }
        
        internal string GetEditModeValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
        {
            return ramConfigGpHandler.ParamValueHandler.GetEditModeValueOfAttribute(deviceParameter, attributeId);
        }

        internal string GetPercentageModeValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
        {
            return ramConfigGpHandler.ParamDisplayValueHandler.GetPercentageModeValueOfAttribute(deviceParameter, attributeId);
        }

        /// <summary>
        /// Returns the consistency handler's result; the port turns an exception from here into
        /// false.
        /// </summary>
        internal bool EnableConsistency()
        {
            return ramConfigGpHandler.GpConsistencyHandler.EnableConsistency();
        }

        internal bool DisableConsistency()
        {
            return ramConfigGpHandler.GpConsistencyHandler.DisableConsistency();
        }

        internal long GetParameterValue(string sMnemo, IAttribute attribute)
        {
            return ramConfigGpHandler.ParamValueHandler.GetValueFromModel(sMnemo, attribute);
        }

        internal string GetParameterDisplayValue(DeviceParameter deviceParameter, long currentValue)
        {
            return ramConfigGpHandler.ParamDisplayValueHandler.GetValue(deviceParameter, currentValue);
        }

        internal List<string> GetMonitoredParameters()
        {
            // Throws NullReferenceException when no monitoring handler exists.
            return monitoringParameterHandler.GetMonitoredParameters();
        }

        internal uint GetParameterNbDecimalValue(string sMnemo)
        {
            return ramConfigGpHandler.ParamHandler.GetParameterNbDecimalValue(sMnemo);
        }

        internal void UpdateParameterVisibilityState(bool parameterVisibilityState)
        {
            ramConfigGpHandler.ParamVisibilityHandler.UpdateParameterVisibilityState(parameterVisibilityState);
        }

        /// <summary>
        /// Any exception from the unit handler, including one caused by a null ramConfigGpHandler,
        /// yields an empty string.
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
                //Ignored the exception will occur when either allowed unit param / Params are not proper.
            }
            return unitId;
        }
        
        /// <summary>
        /// The factory-setting operations below all go through FactorySettingHandler.
        /// </summary>
        internal void ResetToFactorySettings()
        {
            ramConfigGpHandler.FactorySettingHandler.ResetToFactorySettings();
        }
        

        internal void UpdateDeviceNameToEnvModel()
        {
            ramConfigGpHandler.FactorySettingHandler.UpdateDeviceNameToEnvModel();
        }

        internal void ExecuteOemFactorySettings()
        {
            ramConfigGpHandler.FactorySettingHandler.ExecuteOemFactorySettings();
        }

        internal void ExecuteAdvancedEthernetFCS()
        {
            ramConfigGpHandler.FactorySettingHandler.ExecuteAdvancedEthernetFCS();
        }

        /// <summary>
        /// Copy and restore go through the save-and-restore sub-handler, with the configuration
        /// name passed unchanged.
        /// </summary>
        internal void ExecuteCopyConfiguration(string targetConfName)
        {
            ramConfigGpHandler.SaveAndRestoreConfigurationHandler.CopyConfiguration(targetConfName);
        }

        internal void ExecuteRestoreConfiguration(string SourceConfName)
        {
            ramConfigGpHandler.SaveAndRestoreConfigurationHandler.RestoreConfiguration(SourceConfName);
        }

        /// <summary>
        /// Return null when the matching handler was never created or has been released.
        /// </summary>
        internal List<string> GetEthernetAdvanceList()
        {
            return advanceEthernetParametersHandler?.GetParameterList();
        }
        internal List<string> GetProfinetParametersList()
        {
            return profinetParametersHandler?.GetParameterList();
        }
        #endregion
        #region Interface Implementation
        /// <summary>
        /// The asynchronous completion callback takes no action, so any results passed in are
        /// dropped.
        /// </summary>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result)
        {
        }
        #endregion

        #endregion
    }
}
