/*
 * Opens the multi-configuration dashboard when run as a function. The constructor finds the
 * functions manager by the kernel's domain id followed by the UserFunctions path. ExecuteFunction
 * asks it to show the dialog named MultiConfigurationDashboard without a border.
 */
using ArchitectureLayer.Architecture;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
namespace CommonDtmFunctions.MultiConfiguration
{
    public class MultiConfigurationService : FunctionService
    {
        private const string FUNCTION_MODEL_ID = "MultiConfigurationService";
        private const string SERVICE_ID = "MultiConfigurationService";
        private const string cMultiConfigurationDialogBox = "MultiConfigurationDashboard";
        private readonly DeviceBrick deviceBrick;
        private readonly FunctionsManagerBrick functionManager;
        private const string cFunctionManagerBrickPath = "#FunctionModule#FunctionModule.DD.UserFunctions";
        public MultiConfigurationService(IArchitectureElement serviceOwner)
        : base(FUNCTION_MODEL_ID, SERVICE_ID, serviceOwner)
        {
            // The owner must be a DeviceBrick, because its Kernel is used at once.
            deviceBrick = serviceOwner as DeviceBrick;
            functionManager = deviceBrick.Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(deviceBrick.Kernel.DomainId + cFunctionManagerBrickPath);
        }


        protected override bool ExecuteFunction()
        {
          
            // A single placeholder object is the dialog argument. With no functions manager
            // nothing is shown, but the method still reports true.
            functionManager?.DisplayComplexDialogBoxNoBorder(cMultiConfigurationDialogBox, new object[] { new object() });
            return true;
        }       
    }
}
