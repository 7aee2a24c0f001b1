using System;
using System.Collections.Generic;
using AtsOptimumInterpreter;
using AtsOptimumParameterManager.OptionBoardParametersHandlers;
using AtsOptimumParameterManager.Properties;
using AtsOptimumParameterManager.ParameterValueHandlers;
using RENLAVO.FM;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using Tools;

namespace AtsOptimumParameterManager.OperationHandlers
{
    /// <summary>
    ///   Responsible for holding references of all the 'parameter' related handlers.
    /// </summary>
    public abstract class GpHandler : BaseHandler
    {
        #region Member Variables

        /// <summary>
        /// Parameter mnemonics indexed by attribute
        /// </summary>
        public readonly Dictionary<IAttribute, string> DicoParamMnemoByAttribute;

        /// <summary>
        /// Parameters indexed by mnemonic
        /// </summary>
        public readonly Dictionary<string, IParameter> DicoParamByMnemo;

        /// <summary>
        /// Backing field for OpeningTheSavedProject. The setter also mirrors it into the brick, so
        /// always set it through the property.
        /// </summary>
        private bool _isOpeningSavedProject;

        #endregion

        #region Private Member Objects

        /// <summary>
        /// Interpreter object reference of atlas PS3PAM
        /// </summary>
        private IAtlasInterpreter ps3Interpreter;

        /// <summary>
        /// ParameterHandler object reference
        /// </summary>
        private ParameterHandler parameterHandler;

        /// <summary>
        /// UnitParameterHandler object reference
        /// </summary>
        private UnitParameterHandler unitParameterHandler;

        /// <summary>
        /// ParameterMaximumValueHandler object reference
        /// </summary>
        private ParameterMaximumValueHandler parameterMaximumValueHandler;

        /// <summary>
        /// ParameterMinimumValueHandler object reference
        /// </summary>
        private ParameterMinimumValueHandler parameterMinimumValueHandler;

        /// <summary>
        /// ParameterValueHandler object reference
        /// </summary>
        private ParameterValueHandler parameterValueHandler;

        /// <summary>
        /// ParameterRangeHandler object reference
        /// </summary>
        private ParameterRangeHandler parameterRangeHandler;

        /// <summary>
        /// ParameterDisplayValueHandler object reference
        /// </summary>
        private ParameterDisplayValueHandler parameterDisplayValueHandler;

        /// <summary>
        /// ParameterValueAttributeHandler object reference
        /// </summary>
        private ParameterValueAttributeHandler parameterValueAttributeHandler;

        /// <summary>
        /// GpConsistencyHandler object reference
        /// </summary>
        private GpConsistencyHandler gpConsistencyHandler;

        /// <summary>
        /// IdentificationParametersHandler object reference
        /// </summary>
        private IdentificationParametersHandler identificationParametersHandler;

        /// <summary>
        /// TopologyHandler object reference
        /// </summary>
        private TopologyHandler topologyHandler;

        /// <summary>
        /// ParameterVisibilityHandler object reference
        /// </summary>
        private ParameterVisibilityHandler parameterVisibilityHandler;

        /// <summary>
        /// FactorySettingHandler object reference
        /// </summary>
        private FactorySettingHandler factorySettingHandler;

        /// <summary>
        /// AtlasParameterManagerBrick object reference
        /// </summary>
        private AtlasParameterManagerBrick parameterManagerBrick;

        /// <summary>
        /// Handler which will manage saving and restoring a configuration.
        /// </summary>
        private SaveAndRestoreConfigurationHandler saveRestoreConfigurationHandler;

        #endregion

        #region Constructors

        /// <summary>
        ///   Standard constructor.
        /// </summary>
        /// <param name = "pmBrick">Parameters Manager Brick</param>
        protected GpHandler(ParametersManagerBrick pmBrick)
            : base(pmBrick)
        {
            // This is null when the brick is not an AtlasParameterManagerBrick. The
            // OpeningTheSavedProject setter would then throw.
            parameterManagerBrick = pmBrick as AtlasParameterManagerBrick;
            // Both lookup tables start empty. ReleaseHandler empties them again but does not
            // replace them, so the same instances stay in use for the handler's lifetime.
            DicoParamMnemoByAttribute = new Dictionary<IAttribute, string>();
            DicoParamByMnemo = new Dictionary<string, IParameter>();
        }

        #endregion

        /// <summary>
        /// Releases the handler and all the child handler instances.
        /// </summary>
        public override void ReleaseHandler()
        {
            // Any failure during release is swallowed, so a throwing child handler stops the
            // remaining release steps without telling the caller.
            try
            {
                DicoParamMnemoByAttribute?.Clear();
                DicoParamByMnemo?.Clear();

                // Only these two child handlers get their own release call, and it comes before
                // their fields are nulled. Going through the properties here creates a fresh
                // instance if none existed yet, and that instance is released straight away.
                ParamVisibilityHandler?.ReleaseHandler();
                TopologyHandlerInstance?.ReleaseHandler();

                // Dropping the cached references makes each property below build a new instance on
                // next access, so the handler can be used again after release.
                ReleaseHandlerInstance();

                // The base release runs last, after the child handlers, so they can still reach
                // the brick while they release.
                base.ReleaseHandler();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Get Interpreter object
        /// </summary>
        public IAtlasInterpreter Ps3Interpreter => ps3Interpreter ?? (ps3Interpreter = new AtlasInterpreter(Kernel));

        /// <summary>
        /// Get ParameterMaximumValueHandler object
        /// </summary>
        public ParameterMaximumValueHandler ParamMaximumValueHandler
            =>
                parameterMaximumValueHandler ??
                (parameterMaximumValueHandler = new ParameterMaximumValueHandler(this));

        /// <summary>
        /// Get ParameterMinimumValueHandler object
        /// </summary>
        public ParameterMinimumValueHandler ParamMinimumValueHandler
            =>
                parameterMinimumValueHandler ??
                (parameterMinimumValueHandler = new ParameterMinimumValueHandler(this));

        /// <summary>
        /// Get ParameterValueHandler object
        /// </summary>
        public ParameterValueHandler ParamValueHandler
            =>
                parameterValueHandler ?? (parameterValueHandler = new ParameterValueHandler(this));

        /// <summary>
        /// Get ParameterRangeHandler object
        /// </summary>
        public ParameterRangeHandler ParamRangeHandler
            =>
                parameterRangeHandler ?? (parameterRangeHandler = new ParameterRangeHandler(this));

        /// <summary>
        /// Get ParameterDisplayValueHandler object
        /// </summary>
        public ParameterDisplayValueHandler ParamDisplayValueHandler
            =>
                parameterDisplayValueHandler ??
                (parameterDisplayValueHandler = new ParameterDisplayValueHandler(this));

        /// <summary>
        /// Get ParameterValueAttributeHandler object
        /// </summary>
        public ParameterValueAttributeHandler ParamValueAttributeHandler
            =>
                parameterValueAttributeHandler ??
                (parameterValueAttributeHandler = new ParameterValueAttributeHandler(this));

        /// <summary>
        /// Get GpConsistencyHandler object
        /// </summary>
        public GpConsistencyHandler GpConsistencyHandler
            => gpConsistencyHandler ?? (gpConsistencyHandler = new GpConsistencyHandler(this));

        /// <summary>
        /// Get UnitParameterHandler object
        /// </summary>
        public UnitParameterHandler UnitParamHandler
            =>
                unitParameterHandler ?? (unitParameterHandler = new UnitParameterHandler(PmBrickInstance, this));

        /// <summary>
        /// Get ParameterHandler object
        /// </summary>
        public ParameterHandler ParamHandler => parameterHandler ?? (parameterHandler = new ParameterHandler(this));

        /// <summary>
        /// Get ParameterVisibilityHandler object
        /// </summary>
        public ParameterVisibilityHandler ParamVisibilityHandler
            =>
                parameterVisibilityHandler ??
                (parameterVisibilityHandler = new ParameterVisibilityHandler(this));

        /// <summary>
        /// Get IdentificationParametersHandler object
        /// </summary>
        public IdentificationParametersHandler IdentificationParamHandler
            =>
                identificationParametersHandler ??
                (identificationParametersHandler = new IdentificationParametersHandler(this));

        /// <summary>
        /// Get TopologyHandler object
        /// </summary>
        public TopologyHandler TopologyHandlerInstance
            => topologyHandler ?? (topologyHandler = new TopologyHandler(this));

        /// <summary>
        /// Get FactorySettingHandler object
        /// </summary>
        public FactorySettingHandler FactorySettingHandler
            =>
                factorySettingHandler ?? (factorySettingHandler = new FactorySettingHandler(this));

        /// <summary>
        /// Gets SaveAndRestoreConfigurationHandler object
        /// </summary>
        public SaveAndRestoreConfigurationHandler SaveAndRestoreConfigurationHandler
            =>
                saveRestoreConfigurationHandler ??
                (saveRestoreConfigurationHandler = new SaveAndRestoreConfigurationHandler(this));

        /// <summary>
        /// Get Current configuration object
        /// </summary>
        public abstract IConfiguration GetCurrentConfiguration();

        /// <summary>
        /// Returns IsModelLoadingInProgress value
        /// </summary>
        public abstract bool IsModelLoadingInProgress { get; }

        /// <summary>
        /// Returns IsProjectLoadingInProgress value
        /// </summary>
        public abstract bool IsProjectLoadingInProgress { get; }

        /// <summary>
        ///     Gets a boolean indicating whether the pretreatment is completed.
        /// </summary>
        public virtual bool IsPreTreatmentCompleted { get; private set; }
        

        /// <summary>
        ///   Returns open saved project value
        /// </summary>
        public bool OpeningTheSavedProject
        {
            get { return _isOpeningSavedProject; }
            set
            {
                // The value is stored here and pushed to the brick in one assignment, so both
                // always hold the same flag after a set.
                parameterManagerBrick.OpeningTheSavedProject = _isOpeningSavedProject = value;
            }
        }

        #region Protected Member Methods

        /// <summary>
        /// It will perform Gp instantiation and parameter load operation.
        /// </summary>
        /// <param name="configurationLoading"></param>
        /// <param name="ps3PamDllPath"></param>
        protected virtual void Pretreatments(bool configurationLoading, string ps3PamDllPath)
        {
            // The flag stays true even when InstantiateGp fails. It marks that the pass has ended,
            // not that it succeeded.
            IsPreTreatmentCompleted = false;
            // Parameters are loaded only when the engine started. With a failed start, nothing is
            // pushed to an engine that is not there.
            if (InstantiateGp(ps3PamDllPath))
            {
                LoadParameters(configurationLoading);
            }
            IsPreTreatmentCompleted = true;
        }

        /// <summary>
        /// Will instantiate Gp, based on selected dll type.
        /// </summary>
        /// <returns></returns>
        protected abstract bool InstantiateGp(string ps3PamDllPath);

        /// <summary>
        /// Initializes parameter and update them to Gp.
        /// </summary>
        /// <param name="configurationLoading"></param>
        private void LoadParameters(bool configurationLoading)
        {
            // Initialization comes first so the values exist before they are pushed. The push
            // happens only when a configuration is being loaded; otherwise the engine keeps the
            // state it started with.
            ParamHandler.InitializeParameter();
            if (configurationLoading)
            {
                ParamHandler.UpdateParameterValuesToGp();
            }
        }

        #endregion

        #region PrivateMemberMethods
        /// <summary>
        /// This clears the cache only. Release of the visibility and topology handlers is done by
        /// the caller; the others are just dropped.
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
            identificationParametersHandler = null;
            topologyHandler = null;
            parameterVisibilityHandler = null;
            factorySettingHandler = null;
            saveRestoreConfigurationHandler = null;
        }
        #endregion
    }
}
