using AtsBasicInterpreter;
using AtsBasicParameterManager.ParameterValueHandlers;
using RENLAVO.FM;
using KernelInterfaces.Architecture;
using ParametersManager;
using ParametersManager.Architecture;
using ParametersManager.Descriptors;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;

namespace AtsBasicParameterManager.OperationHandlers
{
    /// <summary>
    /// GpHandler is abstract base class for Ram and Control Gp Handler
    /// </summary>
    public abstract class GpHandler : BaseHandler
    {
        private IAtlasInterpreter ps3Interpreter;
        /// <summary>
        /// The mnemonic by parameter attribute reference.
        /// </summary>
        public readonly Dictionary<IAttribute, string> DicoParamMnemoByAttribute;

        /// <summary>
        /// The parameter by mnemonic reference.
        /// </summary>
        public readonly Dictionary<string, IParameter> DicoParamByMnemo;


        private ParameterHandler parameterHandler;
        private UnitParameterHandler unitParameterHandler;
        private ParameterMaximumValueHandler parameterMaximumValueHandler;
        private ParameterMinimumValueHandler parameterMinimumValueHandler;
        private ParameterValueHandler parameterValueHandler;
        private ParameterRangeHandler parameterRangeHandler;
        private ParameterDisplayValueHandler parameterDisplayValueHandler;
        private ParameterValueAttributeHandler parameterValueAttributeHandler;
        private GpConsistencyHandler gpConsistencyHandler;
        private IdentificationParametersHandler identificationParametersHandler;
        private TopologyHandler topologyHandler;
        private ParameterVisibilityHandler parameterVisibilityHandler;
        private FactorySettingHandler factorySettingHandler;
        private SaveAndRestoreConfigurationHandler saveRestoreConfigurationHandler;

        /// <summary>
        /// Gets the current configuration of the parameter manager.
        /// </summary>
        /// <returns>The current configuration.</returns>
        public abstract IConfiguration GetCurrentConfiguration();

        /// <summary>
        /// A flag that signal the model loading is in progress.
        /// </summary>
        public abstract bool IsModelLoadingInProgress { get; }

        /// <summary>
        /// A flag that signal the project loading is in progress.
        /// </summary>
        public abstract bool IsProjectLoadingInProgress { get; }

        /// <summary>
        /// Instantiate the GP object.
        /// This method must be implemented in subclasses in customized manner to
        /// instantiate respective GP(RAM or Control) object.
        /// </summary>
        /// <param name="ps3PamDllPath">The path of PS3 Pam dll.</param>
        protected abstract void InstantiateGp(string ps3PamDllPath);

        /// <summary>
        /// Initialize a new instance for <see cref="GpHandler"/> class.
        /// The base Architectural brick can create the instance through this constructor.
        /// </summary>
        /// <param name="pmBrick">The ParameterManagerBrick object.</param>
        protected GpHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
            // Both lookup tables exist from construction, so subclasses and handlers can fill them
            // before initialization.
            DicoParamMnemoByAttribute = new Dictionary<IAttribute, string>();
            DicoParamByMnemo = new Dictionary<string, IParameter>(); 
        }

        /// <summary>
        /// Released all the handlers.
        /// </summary>
        public override void ReleaseHandler()
        {
            // Release is best effort: an exception at any step skips the remaining steps,
            // including base.ReleaseHandler, without reporting.
            try
            {
                // The tables are cleared before the sub-handlers are dropped, so no lookups
                // survive a release.
                DicoParamMnemoByAttribute?.Clear();
                DicoParamByMnemo?.Clear();
                // Reading these properties after the fields were nulled would create new
                // instances, so they are released here before ReleaseHandlerInstance clears the
                // fields.
                ParamVisibilityHandler?.ReleaseHandler();
                TopologyHandlerInstance?.ReleaseHandler();
                ReleaseHandlerInstance();
                base.ReleaseHandler();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Gets the Ps3Interpreter which is an instance of IAtlasInterpreter.
        /// </summary>
        public IAtlasInterpreter Ps3Interpreter
        {
            get
            {
                // The interpreter is created on first access with the current Kernel. After a
                // release, the next access builds a new one.
                if (ps3Interpreter == null)
                {
                    ps3Interpreter = new AtlasInterpreter(Kernel);
                }

                return ps3Interpreter;
            }
        }

        /// <summary>
        /// Gets the ParamMaximumValueHandler instance.
        /// </summary>
        public ParameterMaximumValueHandler ParamMaximumValueHandler
        {
            get
            {
                if (parameterMaximumValueHandler == null)
                {
                    parameterMaximumValueHandler = new ParameterMaximumValueHandler(this);
                }

                return parameterMaximumValueHandler;
            }
        }
        
        /// <summary>
        /// Gets the ParameterMinimumValueHandler instance.
        /// </summary>
        public ParameterMinimumValueHandler ParamMinimumValueHandler
        {
            get
            {
                if (parameterMinimumValueHandler == null)
                {
                    parameterMinimumValueHandler = new ParameterMinimumValueHandler(this);
                }

                return parameterMinimumValueHandler;
            }
        }

        /// <summary>
        /// Gets the ParameterValueHandler instance.
        /// </summary>
        public ParameterValueHandler ParamValueHandler
        {
            get
            {
                if (parameterValueHandler == null)
                {
                    parameterValueHandler = new ParameterValueHandler(this);
                }

                return parameterValueHandler;
            }
        }
        
        /// <summary>
        /// Gets the ParameterRangeHandler instance.
        /// </summary>
        public ParameterRangeHandler ParamRangeHandler
        {
            get
            {
                if (parameterRangeHandler == null)
                {
                    parameterRangeHandler = new ParameterRangeHandler(this);
                }

                return parameterRangeHandler;
            }
        }

        /// <summary>
        /// Gets the ParameterDisplayValueHandler instance.
        /// </summary>
        public ParameterDisplayValueHandler ParamDisplayValueHandler
        {
            get
            {
                if (parameterDisplayValueHandler == null)
                {
                    parameterDisplayValueHandler = new ParameterDisplayValueHandler(this);
                }

                return parameterDisplayValueHandler;
            }
        }

        /// <summary>
        /// Gets the ParameterValueAttributeHandler instance.
        /// </summary>
        public ParameterValueAttributeHandler ParamValueAttributeHandler
        {
            get
            {
                if (parameterValueAttributeHandler == null)
                {
                    parameterValueAttributeHandler = new ParameterValueAttributeHandler(this);
                }

                return parameterValueAttributeHandler;
            }
        }

        /// <summary>
        /// Gets the GpConsistencyHandler instance.
        /// </summary>
        public GpConsistencyHandler GpConsistencyHandler
        {
            get
            {
                if (gpConsistencyHandler == null)
                {
                    gpConsistencyHandler = new GpConsistencyHandler(this);
                }

                return gpConsistencyHandler;
            }
        }

        /// <summary>
        /// Gets the UnitParameterHandler instance.
        /// </summary>
        public UnitParameterHandler UnitParamHandler
        {
            get
            {
                if (unitParameterHandler == null)
                {
                    // Unlike the other sub-handlers, this one also receives the brick instance.
                    unitParameterHandler = new UnitParameterHandler(this.PmBrickInstance, this);
                }

                return unitParameterHandler;
            }
        }

        /// <summary>
        /// Gets the ParameterHandler instance.
        /// </summary>
        public ParameterHandler ParamHandler
        {
            get
            {
                if (parameterHandler == null)
                {
                    parameterHandler = new ParameterHandler(this);
                }

                return parameterHandler;
            }
        }

        /// <summary>
        /// Gets the ParameterVisibilityHandler instance.
        /// </summary>
        public ParameterVisibilityHandler ParamVisibilityHandler
        {
            get
            {
                if (parameterVisibilityHandler == null)
                {
                    parameterVisibilityHandler = new ParameterVisibilityHandler(this);
                }

                return parameterVisibilityHandler;
            }
        }

        /// <summary>
        /// Gets the factory setting handler.
        /// </summary>
        public FactorySettingHandler FactorySettingHandler
        {
            get
            {
                if (factorySettingHandler == null)
                {
                    // Each sub-handler is created once and shared until ReleaseHandlerInstance
                    // clears it. It is not locked, so this assumes single-threaded access.
                    factorySettingHandler = new FactorySettingHandler(this);
                }

                return factorySettingHandler;
            }
        }

        /// <summary>
        /// Gets the save restore configuration handler.
        /// </summary>
        public SaveAndRestoreConfigurationHandler SaveAndRestoreConfigurationHandler
        {
            get
            {
                if (saveRestoreConfigurationHandler == null)
                {
                    saveRestoreConfigurationHandler = new SaveAndRestoreConfigurationHandler(this);
                }

                return saveRestoreConfigurationHandler;
            }
        }

        /// <summary>
        /// Gets the identification parameters handler.
        /// </summary>
        public IdentificationParametersHandler IdentificationParamHandler
        {
            get
            {
                if (identificationParametersHandler == null)
                {
                    identificationParametersHandler = new IdentificationParametersHandler(this);
                }

                return identificationParametersHandler;
            }
        }

        /// <summary>
        /// Gets the topology handler.
        /// </summary>
        public TopologyHandler TopologyHandlerInstance
        {
            get
            {
                if (topologyHandler == null)
                {
                    topologyHandler = new TopologyHandler(this);
                }

                return topologyHandler;
            }
        }

        /// <summary>
        /// A flag that signal the PreTreatment is completed.
        /// </summary>
        public virtual bool IsPreTreatmentCompleted { get; private set; }

        /// <summary>
        /// Pretreatments is used to accomplish the tasks like instantiating GP, load all 
        /// parameters values to GP etc.
        /// </summary>
        /// <param name="configurationLoading">indicates whether the configuration is in
        ///  loading progress</param>
        /// <param name="ps3PamDllPath">The path of PS3 Pam dll.</param>
        protected virtual void Pretreatments(bool configurationLoading, string ps3PamDllPath)
        {
            // The flag stays false if InstantiateGp or LoadParameters throws, so callers can tell
            // that a partial load occurred.
            IsPreTreatmentCompleted = false;

            // The interpreter must be set up before parameters are loaded into it.
            InstantiateGp(ps3PamDllPath);
            LoadParameters(configurationLoading);

            IsPreTreatmentCompleted = true;
        }

        /// <summary>
        /// Loads all the parameters.
        /// </summary>
        /// <param name="configurationLoading">A flag that signal the configuration loading is in progress.</param>
        private void LoadParameters(bool configurationLoading)
        {
            // Initialize the parameter
            ParamHandler.InitializeParameter();

            // Update the parameter value.
            // If new configuration is loaded, update the value from ram parameter to control parameter
            // and store it to GP.
            if (configurationLoading)
            {
                // Values are pushed into the interpreter only while a configuration is being
                // loaded. Otherwise only the initialization above runs.
                ParamHandler.UpdateParameterValuesToGp();
            }
        }

        /// <summary>
        /// method to Release the instance for various Handler.
        /// </summary>
        private void ReleaseHandlerInstance()
        {

            // All cached instances are dropped so the lazy getters rebuild them from scratch on
            // the next use.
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
    }
}
