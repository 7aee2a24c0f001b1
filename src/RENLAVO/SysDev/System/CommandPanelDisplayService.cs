/*
 * Toggles a function's checked status each time the service runs, unless that function is marked
 * hidden. Initialize must be called first: it stores the panel and the functions provider, and it
 * subscribes to value changes of an attribute taken from the domain's parameters manager element.
 * OnRun then calls UpdateCommandPanelState, which reads the Status.hidden and Status.checked
 * states through the provider and writes the inverted checked value back as a string. BeforeRun
 * always lets the run proceed, and AfterRun returns an empty result array.
 */
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using ParametersManager.Valorizations.Attributes;
using GUILibraryInterfaces.BaseClassContainer;
using ParametersManager.Architecture;
using RENLAVO.FM.Architecture;

namespace RENLAVO.SysDev.System
{
    [DefaultService(true)]
    internal class CommandPanelDisplayService : AsynchronousService
    {
        #region variables

        private IPanelContainer commandPanel;

        private IFunctionsProvider functionManager;

        /// <summary>
        /// Also used as the function name in every state query and update below.
        /// </summary>
        public const string _ServiceId = "CommandPanelDisplay";

        private const string functionsDataProvider = "#FunctionModule#FunctionModule.CD.ParameterModel";

        #endregion

        #region Constructor

        public CommandPanelDisplayService(IServiceOwner myServiceOwner) :
            base(_ServiceId, myServiceOwner)
        {
            
        }

        #endregion

        #region Service methods

        public override bool BeforeRun(params object[] arguments)
        {
            return true;
        }

        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            return new object[0];
        }

        protected override void OnRun(params object[] arguments)
        {
            UpdateCommandPanelState();
        }

        #endregion

        #region Service logic

        public void Initialize(IPanelContainer theCommandPanel, IFunctionsProvider theFunctionsManager)
        {
            commandPanel = theCommandPanel;

            functionManager = theFunctionsManager;
            // The element key is the current domain id followed by the provider suffix constant,
            // so the lookup is scoped to this kernel's domain.
            kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + functionsDataProvider).parameterManagerPort.
                GetAttribute("MDL#SystemFunctions|CFG#CommandPanelDisplay|PRM#Status|ATB#hidden").ValueChanged += 
            new IAttributeValueChangedHandler(functionHiddenAttribute_ValueChanged);
        }

        void functionHiddenAttribute_ValueChanged(object sender, IAttribute attribute)
        {
        }

        public void UpdateCommandPanelState()
        {
            // The state is unboxed directly. The provider must return a boxed bool here, or the
            // cast throws InvalidCastException.
            if (!(bool)functionManager.GetFunctionState("SystemFunctions", _ServiceId, "Status.hidden"))
            {
                var state = (bool)functionManager.GetFunctionState("SystemFunctions", _ServiceId, "Status.checked");
                // Writes the inverse as text. For example, a checked state of true is written back
                // as "False".
                functionManager.ChangeFunctionState("SystemFunctions", _ServiceId, "Status.checked", (!state).ToString());
            }
        }

        #endregion
    }
}
