/*
 * Opens the configuration confirmation dialog when run as a function. The constructor finds the
 * functions manager by the kernel's domain id, and ExecuteFunction asks it to show the complex
 * dialog named ConfigurationConfirmationBox.
 */
using ArchitectureLayer.Architecture;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace CommonDtmFunctions.MultiConfiguration
{
    public class ConfigurationConfirmationBoxService : FunctionService
    {
        private const string FUNCTION_MODEL_ID = "ConfigurationConfirmationBoxService";
        private const string SERVICE_ID = "ConfigurationConfirmationBoxService";
        private const string cMultiConfigurationDialogBox = "ConfigurationConfirmationBox";
        private readonly DeviceBrick deviceBrick;
        private readonly FunctionsManagerBrick functionManager;
        private const string cFunctionManagerBrickPath = "#FunctionModule#FunctionModule.DD.UserFunctions";
        public ConfigurationConfirmationBoxService(IArchitectureElement serviceOwner)
        : base(FUNCTION_MODEL_ID, SERVICE_ID, serviceOwner)
        {
            // The owner must be a DeviceBrick, because its Kernel is used at once.
            deviceBrick = serviceOwner as DeviceBrick;
            functionManager = deviceBrick.Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(deviceBrick.Kernel.DomainId + cFunctionManagerBrickPath);
        }


        protected override bool ExecuteFunction()
        {
            // A single placeholder object is the dialog argument. With no functions manager
            // nothing is shown, yet true is still returned.
            functionManager?.DisplayComplexDialogBox(cMultiConfigurationDialogBox, new object[] { new object() });
            return true;
        }       
    }
}
