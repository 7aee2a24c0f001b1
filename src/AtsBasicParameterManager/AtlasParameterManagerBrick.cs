using ArchitectureLayer.Services;
using AtsBasicParameterManager.FunctionHandlers;
using AtsBasicParameterManager.OperationHandlers;
using AtsBasicParameterManager.ParameterValueHandlers;
using CommonParameterTemplates;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using System.Xml;

namespace AtsBasicParameterManager
{
    /// <summary>
    /// ps3parametermanager brick class.
    /// </summary>
    [CLSCompliant(false)]
    public class AtlasParameterManagerBrick : ParametersManager.Architecture.ParametersManagerBrick, IAsynchronousServiceLauncher
    {
        /// <summary>
        /// Set only by InitializeRamConfigurationGpHandler and cleared by ReleaseHandlers. Most
        /// display, value, consistency and configuration members below read it without a null check
        /// and throw if it is unset, while the "?." members return null instead.
        /// </summary>
        private RamConfigGpHandler ramConfigGpHandler;

        private FunctionsHandlerManager functionsManager;
        private PersistedGroupsHandler persistedGroupsHandler;
        private GatingOffStateHandler gatingOffStatusHandler;
        private SecureParameterHandler secureParameterHandler;
        private MonitoringParameterHandler monitoringParameterHandler;

        private const string Ps3PamDllFileXmlNodeName = "Ps3PamDll";
        private const string OperationsFileXmlAttributeName = "file";
        /// <summary>
        /// Relative path, so it resolves against the process working directory and not against the
        /// assembly location.
        /// </summary>
        private const string Ps3ConfigurationXmlValidationSchemaName = ".\\data\\Schemas\\Atlas\\AtlasParamtersManager\\CD.PS3PM.Config.xsd";

        private bool _released;

        /// <summary>
        /// Flag which indicating whether the configuration loading is in progress or not.
        /// </summary>
        public bool ConfigurationLoadingInProgress { get; private set; }
        /// <summary>
        /// Returns an empty string when the unit handler is unset or throws. Callers cannot tell
        /// "no unit" apart from a failure.
        /// </summary>
        public string GetParameterUnitId(ParametersManager.Valorizations.Parameters.IParameter parameter)
        {
            string paramUnitID = string.Empty;

            try
            {
                // This line throws a NullReferenceException before the model is loaded or after
                // release, and the catch turns that into an empty string.
                paramUnitID = ramConfigGpHandler.UnitParamHandler.GetParameterUnitId(parameter);
            }
            catch (Exception)
            {
            }

            return paramUnitID;
        }
        /// <summary>
        /// Flag indicating whether the model loading is in progress or not.
        /// </summary>
        public bool ModelLoadingInProgress { get; private set; }

        /// <summary>
        /// Gives the py dll files path.
        /// </summary>
        public string GpDllFilePath { get; private set; }

        /// <summary>
        /// Flag which says whether project loading is in progress or not.
        /// </summary>
        public bool ProjectLoadingInProgress { get; private set; }

        #region Constructors

        /// <summary>
        /// initializes component
        /// </summary>
        public AtlasParameterManagerBrick()
        {
            // Replaces whatever schema list the base constructor set up, so configuration XML is
            // validated only against this schema.
            configSchemas = new List<string>() { Ps3ConfigurationXmlValidationSchemaName };
            deviceParameterModel = true;
        }

        /// <summary>
        /// LoadModelFromResource.
        /// </summary>
        /// <param name="moduleId">The module id identifies the type of resource the PM will load</param>
        /// <param name="modelFilePath">Model file path.</param>
        /// <param name="modelDataBuffer">Model data buffer.</param>
        public override void LoadModelFromResource(string moduleId, string modelFilePath, string modelDataBuffer)
        {
            try
            {
                ModelLoadingInProgress = true;

                // A non-empty data buffer means a configuration is being loaded along with the
                // model. A null or empty buffer means the model alone is loaded.
                ConfigurationLoadingInProgress = !string.IsNullOrEmpty(modelDataBuffer);

                // The base model must be loaded before any handler is initialized, because every
                // handler is built over it.
                base.LoadModelFromResource(moduleId, modelFilePath, modelDataBuffer);

                /* Object initialization */
                InitializeGroupHandlers();

                // Function handlers are initialized after the group handlers and before the
                // Ram_Config handler, and that order is kept here.
                InitializeFunctionsManager();

                // Initialize the Ram_Config.Gp handler
                InitializeRamConfigurationGpHandler();

                // Gating-off and security handlers come last, after the Ram_Config handler exists.
                InitializeGatingOffStatusHandler();

                //Initialize SecurityParameters
                InitializeSecurityParameterHandler();

                // If any step above throws, the catch clears ModelLoadingInProgress and rethrows the
                // exception, and _released keeps its old value.
                ModelLoadingInProgress = false;

                // Cleared only when every initialization step succeeded, so Released reports false
                // only for a fully loaded model.
                _released = false;
            }
            catch (Exception)
            {
                ModelLoadingInProgress = false;
                throw;
            }
        }

        // to return a parameter Id from LinkParamId
        public void UpdateParamIdIfLinkedParameter(ref string parameterId)
        {
            try
            {
                // Each step of the lookup is null-conditional, so a missing port, model,
                // configuration or parameter leaves parameterId unchanged.
                IParameter param = parameterManagerPort?.GetModel("DeviceParameters")?.GetConfiguration("ParameterVisibility")?.GetParameter((parameterId));

                // Only device parameters that have linked attributes are redirected to their own
                // mnemonic. All other ids pass through as given.
                if (param is DeviceParameter objDevicePar &&
                                                objDevicePar.HasLinkedAttributes())
                {
                    // The ref parameter is overwritten here, so the caller's variable now holds
                    // the mnemonic instead of the link id.
                    parameterId = objDevicePar.Mnemo;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// To get the mutable parameter id list
        /// </summary>
        /// <returns>mutable parameter id list</returns>
        public List<string> GetMutableParameterIds()
        {
            return ramConfigGpHandler.ParamHandler.GetMutableParameterIds();
        }

        /// <summary>
        /// To get the monitoring parameter dictionary details like Map name  Parameter id and range.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, IParameter>> GetMonitoringParameterDictionary()
        {
            // Returns null before the model is loaded or after release, and not an empty
            // dictionary.
            return monitoringParameterHandler?.GetMonitoringParameterDictionary();
        }

        /// <summary>
        /// Function to check the GatingOff class variable
        /// </summary>
        /// <returns></returns>
        public bool IsGatingOffActivated()
        {
            // Defaults to false when the gating-off handler does not exist yet, for example before
            // the model load or after release.
            bool status = false;
            if (gatingOffStatusHandler != null)
            {
                status = gatingOffStatusHandler.GatingOffActivated;
            }

            return status;
        }

        /// <summary>
        /// Function to get security parameters
        /// </summary>
        /// <returns>list of security parameters</returns>
        public List<string> GetSecurityParameters()
        {
            // Returns null, not an empty list, when the security handler is unset.
            return secureParameterHandler?.GetSecurityParameters();
        }

        /// <summary>
        /// For unit testing
        /// </summary>
        public bool Released
        {
            get { return _released; }
        }

        #endregion

        /// <summary>
        /// loads the model
        /// </summary>
        /// <param name="configDocument">xml document</param>
        protected override void DoLoadConfiguration(XmlDocument configDocument)
        {
            base.DoLoadConfiguration(configDocument);

            // SelectSingleNode with a bare name searches only the direct children of the document
            // element.
            XmlNode node = configDocument.DocumentElement?.SelectSingleNode(Ps3PamDllFileXmlNodeName);

            if (node?.Attributes != null)
            {
                // If the node exists but has no "file" attribute, the indexer returns null and
                // reading .Value throws a NullReferenceException.
                GpDllFilePath = node.Attributes[OperationsFileXmlAttributeName].Value;
            }

            // The port is created after the base configuration load, so the base class sees the
            // port only from this point on.
            this.parameterManagerPort = new AtlasParametersManagerPort(this, this);
        }

        protected override void LoadingData(XmlElement dataElement)
        {

            // Without a loaded Ram_Config handler the data is not loaded at all, because
            // base.LoadingData is called only inside this block.
            if (this.ramConfigGpHandler != null && this.ramConfigGpHandler.GpConsistencyHandler != null && this.ramConfigGpHandler.ParamHandler != null)
            {
                // Consistency is turned off before ProjectLoadingInProgress is set. While that
                // flag is true, GpConsistencyHandler ignores disable and enable requests.
                this.ramConfigGpHandler.GpConsistencyHandler.DisableConsistency();
                ProjectLoadingInProgress = true;

                try
                {
                    // Load the config.
                    base.LoadingData(dataElement);
                }
                finally
                {
                    // The flag must be cleared before EnableConsistency below. Otherwise the enable
                    // call would be skipped and consistency would stay off.
                    ProjectLoadingInProgress = false;
                    // Enable Consistency checking.
                    this.ramConfigGpHandler.GpConsistencyHandler.EnableConsistency();
                }
                // Persisted attributes and read-only flags are reset only after consistency is
                // back on, so these resets see the re-evaluated model.
                ramConfigGpHandler.ParamHandler.ResetAnyPersistedAttributes();
                ramConfigGpHandler.ParamHandler.ResetReadOnlyPropertyOfParameters();
            }
        }

        /// <summary>
        /// releases the resources used in this componenet
        /// </summary>
        protected override void Releasing()
        {
            // Any exception from a handler release is swallowed. Later steps are then skipped, so
            // _released stays false and base.Releasing never runs.
            try
            {
                // Release the Ram_Config.Gp handler
                ramConfigGpHandler?.ReleaseHandler();

                functionsManager?.ReleaseHandler();
                persistedGroupsHandler?.ReleaseHandler();
                gatingOffStatusHandler?.ReleaseHandler();
                monitoringParameterHandler?.ReleaseHandler();
                secureParameterHandler?.ReleaseHandler();

                // Handlers are released before their references are dropped. After this call the
                // next LoadModelFromResource builds fresh handlers.
                ReleaseHandlers();

                _released = true;

                base.Releasing();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Initializes Group handlers
        /// </summary>
        private void InitializeGroupHandlers()
        {
            // Note the sequence of initialization of handlers is important.
            InitializeGroupPersistenceHandler();
            // Group persistence must be initialized before the monitoring handler.
            InitializeMonitoringParameterHandler();
        }

        /// <summary>
        /// This module loads the functions files into the PS3 Parser and create the mapping objects.
        /// </summary>
        private void InitializeFunctionsManager()
        {
            // This handler, unlike the Ram_Config and gating-off handlers, is re-initialized on
            // every model load even when it already exists.
            if (null == functionsManager)
            {
                functionsManager = new FunctionsHandlerManager(this);
            }
            functionsManager.InitializeHandler();
        }

        /// <summary>
        /// This module loads the ram_config.Gp file into the PS3 Parser and call the Initialize method.
        /// </summary>
        private void InitializeRamConfigurationGpHandler()
        {
            // Created and initialized only once. A second model load without a release between
            // keeps the existing handler and does not re-initialize it.
            if (null == ramConfigGpHandler)
            {
                ramConfigGpHandler = new RamConfigGpHandler(this);
                ramConfigGpHandler.InitializeHandler();
            }
        }

        private void InitializeGatingOffStatusHandler()
        {
            // Like the Ram_Config handler, this is initialized only when first created.
            if (null == gatingOffStatusHandler)
            {
                gatingOffStatusHandler = new GatingOffStateHandler(this);
                gatingOffStatusHandler.InitializeHandler();
            }
        }

        /// <summary>
        /// This module loads the security files into the PS3 Parser and create the mapping objects.
        /// </summary>
        private void InitializeSecurityParameterHandler()
        {
            // Re-initialized on every model load even when the instance is reused.
            if (null == secureParameterHandler)
            {
                secureParameterHandler = new SecureParameterHandler(this);
            }
            secureParameterHandler.InitializeHandler();
        }

        /// <summary>
        /// This module loads the groups.Gp file into the PS3 Parser and call the Initialize method.
        /// </summary>
        private void InitializeGroupPersistenceHandler()
        {
            // Re-initialized on every model load even when the instance is reused.
            if (null == persistedGroupsHandler)
            {
                persistedGroupsHandler = new PersistedGroupsHandler(this);
            }
            persistedGroupsHandler.InitializeHandler();
        }

        /// <summary>
        /// Initializes monitoring parameter handler.
        /// </summary>
        private void InitializeMonitoringParameterHandler()
        {
            // Re-initialized on every model load even when the instance is reused.
            if (null == monitoringParameterHandler)
            {
                monitoringParameterHandler = new MonitoringParameterHandler(this);
            }
            monitoringParameterHandler.InitializeHandler();
        }

        /// <summary>
        /// Clears every handler reference so that each Initialize* method creates a new instance on
        /// the next load.
        /// </summary>
        private void ReleaseHandlers()
        {

            ramConfigGpHandler = null;
            functionsManager = null;
            persistedGroupsHandler = null;
            gatingOffStatusHandler = null;
            secureParameterHandler = null;
            monitoringParameterHandler = null;
        }

        /// <summary>
        ///  this method return displayModeValue
        /// </summary>
        /// <param name="deviceParameter">Device Parameter</param>
        /// <param name="currentValue">CurrentValue</param>
        /// <returns>displayModeValue</returns>
        internal string GetParameterDisplayValue(DeviceParameter deviceParameter, long currentValue)
        {
            // The "?." applies only to the Ram_Config handler itself. A null
            // ParamDisplayValueHandler would still throw here.
            return this.ramConfigGpHandler?.ParamDisplayValueHandler.GetValue(deviceParameter, currentValue);
        }

        /// <summary>
        /// Function used for getting current value of parameter from business model
        /// </summary>
        /// <param name="sMnemo"></param>
        /// <param name="attribute"></param>
        /// <returns></returns>
        internal long GetParameterValue(string sMnemo, IAttribute attribute)
        {
            return this.ramConfigGpHandler.ParamValueHandler.GetValueFromModel(sMnemo, attribute);
        }

        /// <summary>
        /// To get the monitored parameter list.
        /// </summary>
        /// <returns>List of monitored parameters.</returns>
        internal List<string> GetMonitoredParameters()
        {
            // No null check, so this throws before the model is loaded or after release.
            return monitoringParameterHandler.GetMonitoredParameters();
        }
        /// <summary>
        /// this method is used to convert value from real value to displayed value
        /// </summary>
        /// <param name="relatedAttribute">the attribute</param>
        /// <param name="realValue">the real value</param>
        /// <returns>the displayed value</returns>
        internal string TransformRealValueToDisplayedValue(IAttribute relatedAttribute, string realValue)
        {
            // Returns null when the Ram_Config handler is unset.
            return ramConfigGpHandler?.ParamDisplayValueHandler.TransformRealValueToDisplayValue(relatedAttribute, realValue);
        }

        /// <summary>
        /// this method is used to convert value from displayed value to real value 
        /// </summary>
        /// <param name="relatedAttribute">the attribute</param>
        /// <param name="displayValue">the displayed value</param>
        /// <returns>the real value</returns>
        internal string TransformDisplayedValueToRealValue(IAttribute relatedAttribute, string displayValue)
        {
            // Returns null when the Ram_Config handler is unset.
            return ramConfigGpHandler?.ParamDisplayValueHandler.TransformDisplayedValueToRealValue(relatedAttribute, displayValue);
        }


        /// <summary>
        /// To get the decimal precision of the parameter.
        /// </summary>
        /// <param name="sMnemo">Param Mnemo</param>
        /// <returns>Number of decimal precision</returns>
        internal uint GetParameterNbDecimalValue(string sMnemo)
        {
            // No null check, so this throws before the model is loaded or after release.
            return ramConfigGpHandler.ParamHandler.GetParameterNbDecimalValue(sMnemo);
        }

        /// <summary>
        /// Overload keyed by custom parameter and attribute id. Unlike the IAttribute overload,
        /// this one throws when the Ram_Config handler is unset.
        /// </summary>
        internal string TransformDisplayedValueToRealValue(ICustomParameter deviceParameter, string attributeId, string displayedValue)
        {
            return ramConfigGpHandler.ParamDisplayValueHandler.
                           TransformDisplayedValueToRealValue(deviceParameter, attributeId, displayedValue);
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

        #region IAsynchronousServiceLauncher members
        /// <summary>
        /// The function called when an asynchronous service has been finished.    
        /// </summary>
        /// <param name="serviceId"></param>
        /// <param name="owner"></param>
        /// <param name="result"></param>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner owner, object[] result)
        { }
        #endregion //IAsynchronousServiceLauncher members

        /// <summary>
        /// This method is used to disable the consistency checking.
        /// </summary>
        /// <returns></returns>
        internal bool DisableConsistency()
        {
            // Throws when the Ram_Config handler is unset. The port's wrapper catches that and
            // returns false.
            return ramConfigGpHandler.GpConsistencyHandler.DisableConsistency();
        }

        /// <summary>
        /// This method is used to trigger the Consitency checking.
        /// </summary>
        /// <returns></returns>
        internal bool EnableConsistency()
        {
            // Throws when the Ram_Config handler is unset. The port's wrapper catches that and
            // returns false.
            return ramConfigGpHandler.GpConsistencyHandler.EnableConsistency();
        }

        /// <summary>
        /// Method to update the value of global variable based on the status of parameter visibility.
        /// </summary>
        /// <param name="parameterVisibilityState"></param>
        internal void UpdateParameterVisibilityState(bool parameterVisibilityState)
        {
            // Does nothing when either handler is unset.
            this.ramConfigGpHandler?.ParamVisibilityHandler?.UpdateParameterVisibilityState(parameterVisibilityState);
        }

        /// <summary>
        /// Method to load the factory setting
        /// </summary>
        internal void ResetToFactorySettings()
        {
            // No null check. Callers through the port get any exception, since the port does not
            // wrap this call.
            this.ramConfigGpHandler.FactorySettingHandler.ResetToFactorySettings();
        }
        /// <summary>
        /// Delegates straight to the save/restore handler and throws when the Ram_Config handler is
        /// unset.
        /// </summary>
        internal void ExecuteSaveConfiguration(string targetConfName)
        {
            this.ramConfigGpHandler.SaveAndRestoreConfigurationHandler.SaveConfiguration(targetConfName);
        }
        /// <summary>
        /// Delegates straight to the save/restore handler and throws when the Ram_Config handler is
        /// unset.
        /// </summary>
        internal void ExecuteRestoreConfiguration(string SourceConfName)
        {
            this.ramConfigGpHandler.SaveAndRestoreConfigurationHandler.RestoreConfiguration(SourceConfName);
        }

    }
}
