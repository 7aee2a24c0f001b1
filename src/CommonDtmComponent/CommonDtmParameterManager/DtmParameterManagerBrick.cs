/*
 * Adds a DTM layer to ParametersManagerBrick. It wraps model, configuration and project loading
 * with handler setup, consistency switching and progress flags. Most public calls are passed on to
 * handlers reached through BaseHandlerManager. Subclasses supply the two handler managers and the
 * DTM-specific init and release hooks. While LoadModelFromResource and LoadingData run, the brick
 * raises flags that other code can read through the *LoadingInProgress properties. Several getters
 * turn a missing handler or a thrown exception into null, 0, false or an unchanged argument
 * instead of failing.
 */
using System;
using System.Xml;
using CommonDtmInterfaces;
using ParametersManager.Architecture;

namespace CommonDtmComponent.CommonDtmParameterManager
{
    /// <summary>
    /// A subclass must return its handler managers and implement the DTM-specific hooks. The load
    /// and release paths here skip either manager when it is null, so a subclass may leave one
    /// unset.
    /// </summary>
    public abstract class DtmParameterManagerBrick : ParametersManagerBrick, IDtmParameterManagerBrick
    {
        #region Attributs
        /// <summary>
        /// True only inside LoadModelFromResource, so code called during the model load can see
        /// that it is running inside that load.
        /// </summary>
        private bool _modelLoadingInProgress;
        /// <summary>
        /// True only around the base project load inside LoadingData.
        /// </summary>
        private bool _projectLoadingInProgress;
        /// <summary>
        /// Set alongside the model flag, but only when a model data buffer was supplied.
        /// </summary>
        private bool _configurationLoadingInProgress;
        /// <summary>
        /// Set once by Releasing after the handler manager has been released. It is never cleared
        /// again.
        /// </summary>
        private bool _released;
        /// <summary>
        /// Starts empty and keeps its last value unless a loaded configuration has a Ps3PamDll node
        /// with attributes.
        /// </summary>
        private string _gpDllPath = string.Empty;
        #endregion

        #region Override IComponentBrick
        public abstract IBaseHandlerManager BaseHandlerManager { get;}
        public abstract IBaseFunctionHandlerManager DeviceFunctionHandlerManager { get; }

        public abstract void InitializeDtmSpecificHandlers();
        public abstract void ReleaseDtmSpecificHandlers();

        public override void LoadModelFromResource(string moduleId, string modelFilePath, string modelDataBuffer)
        {
            // Both flags are raised before the base load and the handler initialization, and
            // lowered only after the DTM-specific hook returns.
            _modelLoadingInProgress = true;
            // A null or empty buffer leaves ConfigurationLoadingInProgress false. Any non-empty
            // buffer, for example "<x/>", makes it true for the length of this call.
            _configurationLoadingInProgress = !string.IsNullOrEmpty(modelDataBuffer);
            // Handlers are initialized only after the base load returns. The order is device
            // function handlers, then base handlers, then the subclass hook.
            base.LoadModelFromResource(moduleId, modelFilePath, modelDataBuffer);
            if (DeviceFunctionHandlerManager != null)
            {
                DeviceFunctionHandlerManager.InitializeHandler();
            }

            if (BaseHandlerManager != null)
            {
                BaseHandlerManager.InitializeHandler();
            }

            InitializeDtmSpecificHandlers();
            _modelLoadingInProgress = false;
            _configurationLoadingInProgress = false;
        }

        protected override void DoLoadConfiguration(XmlDocument configDocument)
        {
            base.DoLoadConfiguration(configDocument);

            // The null-conditional on DocumentElement skips the lookup for a document with no
            // root. Only a direct child of the root named Ps3PamDll is read.
            XmlNode ps3PamDllNode = configDocument.DocumentElement?.SelectSingleNode("Ps3PamDll");
            if (ps3PamDllNode != null && ps3PamDllNode.Attributes != null)
            {
                // Takes the node's "file" attribute as the path exposed by GpDllPath.
                _gpDllPath = ps3PamDllNode.Attributes["file"].Value;
            }
        }

        protected override void LoadingData(XmlElement dataElement)
        {
            base.LoadingData(dataElement);

            // Consistency is switched off before the flagged project load and switched back on
            // after it, so parameters are loaded without consistency checks.
            if (BaseHandlerManager != null)
            {
                // disable Consistency mechanism before loading parameters.
                BaseHandlerManager.GpConsistencyHandler.DisableConsistency();
            }

            // ProjectLoadingInProgress is true only while this base load runs.
            _projectLoadingInProgress = true;

            base.LoadingData(dataElement);

            _projectLoadingInProgress = false;

            if (BaseHandlerManager != null)
            {
                // Activate Consistency mechanism.
                BaseHandlerManager.GpConsistencyHandler.EnableConsistency();

                /**************************************************
                 * PIRTS 119812. Pour régler le problème des parametres persistés qui ont les attributs a true.
                 *     Cela pouvait être le cas pour devices diag qui positionait les parametres a persister et les valorisations
                 *     en tant que PAM, ensuite si on repassait en mode DATA module alors les attributs étaient toujours à true
                 *     
                 * Cas 
                 * Si les devices étaient au mode DTM alors les parametres étaient en lecture seule, ce qui n'est plus le cas coté DATA.
                 * Si les devices étaient au mode diag alors les parameters pouvaient être en écriture, ce qui est désormais plus le cas coté DTM.
                 * *************************************************/
                BaseHandlerManager.DtmParameterHandler.ResetAnyPersistedAttributes();
                // Runs after consistency is re-enabled and the project is loaded. It clears
                // persisted attribute flags and read-only properties on parameters.
                BaseHandlerManager.DtmParameterHandler.ResetReadOnlyPropertyOfParameters();
            }
        }

        /// <summary>
        /// Releases the handler manager first, then marks the brick released, then lets the base
        /// class release.
        /// </summary>
        protected override void Releasing()
        {
            if (BaseHandlerManager != null)
            {
                BaseHandlerManager.ReleaseHandler();
            }

            _released = true;

            base.Releasing();
        }
        #endregion

        #region Implementation IDtmParameterManagerBrick

        /// <summary>
        /// Exposes the inherited kernel field as is.
        /// </summary>
        public ArchitectureLayer.Architecture.IKernel GetKernel
        {
            get 
            {
                return kernel;
            }
        }

        public bool ConfigurationLoadingInProgress
        {
            get
            {
                return _configurationLoadingInProgress;
            }
        }

        public bool ModelLoadingInProgress
        {
            get
            {
                return _modelLoadingInProgress;
            }
        }

        public bool ProjectLoadingInProgress
        {
            get 
            { 
                return _projectLoadingInProgress;
            }
        }

        public bool Released
        {
            get
            {
                return _released;
            }
        }

        public string GpDllPath
        {
            get
            {
                return _gpDllPath;
            }
        }

        /// <summary>
        /// Returns true only when the manager and the consistency handler both exist and the
        /// handler reports true. A missing manager or handler yields false.
        /// </summary>
        public bool DisableConsistency()
        {
            return BaseHandlerManager?.GpConsistencyHandler?.DisableConsistency() == true;
        }

        public bool EnableConsistency()
        {
            return BaseHandlerManager?.GpConsistencyHandler?.EnableConsistency() == true;
        }

        /// <summary>
        /// This method and the other execute, reset and update calls below dereference
        /// BaseHandlerManager and its handler directly, with no null check.
        /// </summary>
        public void ExecuteAdvancedEthernetFCS()
        {
            BaseHandlerManager.DtmFactorySettingHandler.ExecuteAdvancedEthernetFCS();
        }

        public void ExecuteCopyConfiguration(string targetConfName)
        {
            BaseHandlerManager.DtmSaveRestoreConfigurationHandler.CopyConfiguration(targetConfName);
        }

        public void ExecuteOemFactorySettings()
        {
            BaseHandlerManager.DtmFactorySettingHandler.ExecuteOemFactorySettings();
        }

        public void ExecuteRestoreConfiguration(string sourceConfName)
        {
            BaseHandlerManager.DtmSaveRestoreConfigurationHandler.RestoreConfiguration(sourceConfName);
        }

        public string GetEditModeValueOfAttribute(ParametersManager.Valorizations.Parameters.ICustomParameter deviceParameter, string attributeId)
        {
            // Returns null when BaseHandlerManager or its value handler is null. The other ?.
            // pass-throughs here return null in the same way.
            return BaseHandlerManager?.DtmParameterValueHandler?.GetEditModeValueOfAttribute(deviceParameter, attributeId);
        }

        public System.Collections.Generic.List<string> GetMonitoredParameters()
        {
            return BaseHandlerManager.DtmMonitoringParameterHandler.GetMonitoredParameters();
        }

        public System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, ParametersManager.Valorizations.Parameters.IParameter>> GetMonitoringParameterDictionary()
        {
            return BaseHandlerManager.DtmMonitoringParameterHandler.GetMonitoringParameterDictionary();
        }

        public System.Collections.Generic.List<string> GetMutableParameterIds()
        {
            return BaseHandlerManager?.DtmParameterHandler?.GetMutableParameterIds();
        }

        public string GetParameterDisplayValue(CommonParameterTemplates.DeviceParameter deviceParameter, long currentValue)
        {
            return BaseHandlerManager?.DtmParameterDisplayValueHandler?.GetValue(deviceParameter, currentValue);
        }

        /// <summary>
        /// Returns 0 both when no handler is present and when the handler throws, so a 0 result
        /// cannot tell those cases apart from a real 0 decimals.
        /// </summary>
        public uint GetParameterNbDecimalValue(string sMnemo)
        {
            uint result = 0;

            try
            {
                if (BaseHandlerManager != null && BaseHandlerManager.DtmParameterHandler != null)
                {
                    result = BaseHandlerManager.DtmParameterHandler.GetParameterNbDecimalValue(sMnemo);
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Same fallback as GetParameterNbDecimalValue: a missing handler or any exception yields
        /// 0.
        /// </summary>
        public long GetParameterValueFromModel(string sMnemo, ParametersManager.Valorizations.Attributes.IAttribute attribute)
        {
            long result = 0;

            try
            {
                if (BaseHandlerManager != null && BaseHandlerManager.DtmParameterValueHandler != null)
                {
                    result = BaseHandlerManager.DtmParameterValueHandler.GetValueFromModel(sMnemo, attribute);
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        public string GetPercentageModeValueOfAttribute(ParametersManager.Valorizations.Parameters.ICustomParameter deviceParameter, string attributeId)
        {
            return BaseHandlerManager?.DtmParameterDisplayValueHandler?.GetPercentageModeValueOfAttribute(deviceParameter, attributeId);
        }

        public string GetRawValueOfAttribute(ParametersManager.Valorizations.Parameters.ICustomParameter deviceParameter, string attributeId)
        {
            return BaseHandlerManager?.DtmParameterValueHandler?.GetRawValueOfAttribute(deviceParameter, attributeId);
        }

        public System.Collections.Generic.List<string> GetSecurityParameters()
        {
            // Only the security handler is null-checked. BaseHandlerManager itself is dereferenced
            // directly.
            return BaseHandlerManager.DtmSecurityParameterHandler?.GetSecurityParameters();
        }

        /// <summary>
        /// Returns false when no gating-off handler is available. Otherwise it returns the
        /// handler's GatingOffActivated value.
        /// </summary>
        public bool IsGatingOffActivated()
        {
            if (BaseHandlerManager?.DtmGatingOffStatusHandler != null)
            {
                return BaseHandlerManager?.DtmGatingOffStatusHandler.GatingOffActivated == true;
            }

            return false;
        }

        public void ResetToFactorySettings()
        {
            BaseHandlerManager.DtmFactorySettingHandler.ResetToFactorySettings();
        }

        public string TransformDisplayedValueToRealValue(ParametersManager.Valorizations.Attributes.IAttribute relatedAttribute, string displayValue)
        {
            return BaseHandlerManager?.DtmParameterDisplayValueHandler?.TransformDisplayedValueToRealValue(relatedAttribute, displayValue);
        }

        public string TransformDisplayedValueToRealValue(ParametersManager.Valorizations.Parameters.ICustomParameter deviceParameter, string attributeId, string displayedValue)
        {
            return BaseHandlerManager?.DtmParameterDisplayValueHandler?.TransformDisplayedValueToRealValue(deviceParameter, attributeId, displayedValue);
        }

        public string TransformRealValueToDisplayedValue(ParametersManager.Valorizations.Attributes.IAttribute relatedAttribute, string realValue)
        {
            return BaseHandlerManager.DtmParameterDisplayValueHandler.TransformRealValueToDisplayValue(relatedAttribute, realValue);
        }

        public void UpdateDeviceNameToEnvModel()
        {
            BaseHandlerManager.DtmFactorySettingHandler.UpdateDeviceNameToEnvModel();
        }

        public void UpdateParameterVisibilityState(bool parameterVisibilityState)
        {
            BaseHandlerManager.DtmParameterVisibilityHandler.UpdateParameterVisibilityState(parameterVisibilityState);
        }

        /// <summary>
        /// Rewrites parameterId in place to the parameter's Mnemo when it is a DeviceParameter with
        /// linked attributes. In any other case, including any exception, the id is left unchanged.
        /// </summary>
        public void UpdateParamIdIfLinkedParameter(ref string parameterId)
        {
            try
            {
                // Looks the id up in the "ParameterVisibility" configuration of the
                // "DeviceParameters" model. A null at any step, or a result that is not a
                // DeviceParameter, gives null.
                CommonParameterTemplates.DeviceParameter parameter = parameterManagerPort?.GetModel("DeviceParameters")?.GetConfiguration("ParameterVisibility")?.GetParameter(parameterId) as CommonParameterTemplates.DeviceParameter;
                if (parameter != null && parameter.HasLinkedAttributes())
                {
                    parameterId = parameter.Mnemo;
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
