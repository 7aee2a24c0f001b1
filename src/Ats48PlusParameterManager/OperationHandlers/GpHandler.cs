/*
 * Abstract base for the handlers that work with the parameter interpreter. It creates each helper
 * handler on first access, passes this instance to it, and keeps it until release. Derived classes
 * supply the current configuration, the loading flags and the way the interpreter is instantiated.
 * Pretreatments runs that instantiation and loads parameters only if it succeeds. ReleaseHandler
 * empties the two lookup dictionaries, releases the visibility and topology handlers, then drops
 * every cached reference, so the next property access builds fresh instances.
 */
using System.Collections.Generic;
using Ats48PlusInterpreter;
using RENLAVO.FM;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using Ats48PlusParameterManager.ParameterValueHandlers;
using Ats48PlusParameterManager.Properties;

namespace Ats48PlusParameterManager.OperationHandlers
{
    public abstract class GpHandler : BaseHandler
    {
        /// <summary>
        /// Backing field for Ps3Interpreter; null until first access and again after
        /// ReleaseHandler.
        /// </summary>
        private IAtlasInterpreter ps3Interpreter;
        /// <summary>
        /// Maps an attribute to a parameter mnemonic; emptied by ReleaseHandler, while the
        /// dictionary object itself is kept.
        /// </summary>
        public readonly Dictionary<IAttribute, string> DicoParamMnemoByAttribute;
        /// <summary>
        /// Maps a mnemonic to its parameter; emptied together with DicoParamMnemoByAttribute on
        /// release.
        /// </summary>
        public readonly Dictionary<string, IParameter> DicoParamByMnemo;

        /// <summary>
        /// Constructor for GpHandler
        /// </summary>
        protected GpHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
            DicoParamMnemoByAttribute = new Dictionary<IAttribute, string>();
            DicoParamByMnemo = new Dictionary<string, IParameter>();
        }

        #region Public members

        /// <summary>
        /// The interpreter is built over Kernel on first access, and that same instance is returned
        /// until ReleaseHandler sets the field back to null.
        /// </summary>
        public IAtlasInterpreter Ps3Interpreter =>
            ps3Interpreter ?? (ps3Interpreter = new AtlasInterpreter(Kernel));

        public ParameterMaximumValueHandler ParamMaximumValueHandler =>
            parameterMaximumValueHandler ??
            (parameterMaximumValueHandler = new ParameterMaximumValueHandler(this));

        public ParameterMinimumValueHandler ParamMinimumValueHandler =>
            parameterMinimumValueHandler ??
            (parameterMinimumValueHandler = new ParameterMinimumValueHandler(this));

        public ParameterValueHandler ParamValueHandler =>
            parameterValueHandler ??
            (parameterValueHandler = new ParameterValueHandler(this));

        public ParameterRangeHandler ParamRangeHandler =>
            parameterRangeHandler ??
            (parameterRangeHandler = new ParameterRangeHandler(this));

        public ParameterDisplayValueHandler ParamDisplayValueHandler =>
            parameterDisplayValueHandler ??
            (parameterDisplayValueHandler = new ParameterDisplayValueHandler(this));

        public ParameterValueAttributeHandler ParamValueAttributeHandler =>
            parameterValueAttributeHandler ??
            (parameterValueAttributeHandler = new ParameterValueAttributeHandler(this));

        public GpConsistencyHandler GpConsistencyHandler =>
            gpConsistencyHandler ??
            (gpConsistencyHandler = new GpConsistencyHandler(this));

        public FactorySettingHandler FactorySettingHandler =>
            factorySettingHandler ??
            (factorySettingHandler = new FactorySettingHandler(this));

        public SaveAndRestoreConfigurationHandler SaveAndRestoreConfigurationHandler =>
            saveRestoreConfigurationHandler ??
            (saveRestoreConfigurationHandler = new SaveAndRestoreConfigurationHandler(this));

        /// <summary>
        /// Unlike the other helpers, this one also receives the brick, which it uses to read the
        /// "UNITS" configuration when it is constructed.
        /// </summary>
        public UnitParameterHandler UnitParamHandler =>
            unitParameterHandler ??
            (unitParameterHandler = new UnitParameterHandler(PmBrickInstance, this));

        public ParameterHandler ParamHandler =>
            parameterHandler ?? (parameterHandler = new ParameterHandler(this));

        public ParameterVisibilityHandler ParamVisibilityHandler =>
            parameterVisibilityHandler ??
            (parameterVisibilityHandler = new ParameterVisibilityHandler(this));

        public IdentificationParametersHandler IdentificationParamHandler =>
            identificationParametersHandler ??
            (identificationParametersHandler = new IdentificationParametersHandler(this));

        public TopologyHandler TopologyHandlerInstance =>
            topologyHandler ??
            (topologyHandler = new TopologyHandler(this));

        public abstract bool IsModelLoadingInProgress { get; }

        public abstract bool IsProjectLoadingInProgress { get; }

        /// <summary>
        /// Set only by Pretreatments: false while pretreatment runs, true once it returns.
        /// </summary>
        public virtual bool IsPreTreatmentCompleted { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// The steps run in order inside one try, and any exception is swallowed. An exception in
        /// an early step therefore skips the later ones, including base.ReleaseHandler.
        /// </summary>
        public override void ReleaseHandler()
        {
            try
            {
                DicoParamMnemoByAttribute?.Clear();
                DicoParamByMnemo?.Clear();

                // These getters create a handler if none exists yet, so the null-conditional never
                // sees null here; a handler that was never used is built and then released.
                ParamVisibilityHandler?.ReleaseHandler();
                TopologyHandlerInstance?.ReleaseHandler();
                // Cached references are dropped only after the visibility and topology handlers
                // have been released, because those two are reached through the properties.
                ReleaseHandlerInstance();
                base.ReleaseHandler();
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// IsPreTreatmentCompleted ends up true even when InstantiateGp returns false and no
        /// parameters were loaded. It stays false only if an exception escapes.
        /// </summary>
        protected virtual void Pretreatments(bool configurationLoading, string ps3PamDllPath)
        {
            IsPreTreatmentCompleted = false;
            if (InstantiateGp(ps3PamDllPath))
            {
                LoadParameters(configurationLoading);
            }

            IsPreTreatmentCompleted = true;
        }

        public abstract IConfiguration GetCurrentConfiguration();

        protected abstract bool InstantiateGp(string ps3PamDllPath);

        #endregion

        #region Private methods

        /// <summary>
        /// Parameters are initialized first. Only when a configuration is being loaded are their
        /// values then pushed to the interpreter, since pushing needs initialized parameters.
        /// </summary>
        private void LoadParameters(bool configurationLoading)
        {
            ParamHandler.InitializeParameter();
            if (configurationLoading)
            {
                ParamHandler.UpdateParameterValuesToGp();
            }
        }

        /// <summary>
        /// Nulls every cached handler and the interpreter, so each property getter builds a new
        /// instance on its next access.
        /// </summary>
        private void ReleaseHandlerInstance()
        {
            ps3Interpreter = null;
            parameterHandler = null;
            unitParameterHandler = null;
            parameterMaximumValueHandler = null;
            parameterMinimumValueHandler = null;
            parameterValueHandler = null;
            parameterRangeHandler = null;
            parameterDisplayValueHandler = null;
            parameterValueAttributeHandler = null;
            gpConsistencyHandler = null;
            factorySettingHandler = null;
            saveRestoreConfigurationHandler = null;
            identificationParametersHandler = null;
            topologyHandler = null;
            parameterVisibilityHandler = null;
        }
        #endregion

        #region Handler instances

        private ParameterHandler parameterHandler;

        private UnitParameterHandler unitParameterHandler;

        private ParameterMaximumValueHandler parameterMaximumValueHandler;

        private ParameterMinimumValueHandler parameterMinimumValueHandler;

        private ParameterValueHandler parameterValueHandler;

        private ParameterRangeHandler parameterRangeHandler;

        private ParameterDisplayValueHandler parameterDisplayValueHandler;

        private ParameterValueAttributeHandler parameterValueAttributeHandler;
        
        private GpConsistencyHandler gpConsistencyHandler;

        private FactorySettingHandler factorySettingHandler;

        private SaveAndRestoreConfigurationHandler saveRestoreConfigurationHandler;

        private IdentificationParametersHandler identificationParametersHandler;
        
        private TopologyHandler topologyHandler;

        private ParameterVisibilityHandler parameterVisibilityHandler;

        #endregion
    }
}
