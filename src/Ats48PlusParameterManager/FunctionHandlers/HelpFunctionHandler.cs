/*
 * Enables the help launch function while modification is allowed and disables it otherwise; the
 * synchronization state has no effect, because UpdateFunctionsOnSynchronization is not overridden.
 */
using ParametersManager.Architecture;

namespace Ats48PlusParameterManager.FunctionHandlers
{
    public class HelpFunctionHandler : DeviceFunctionsHandler
    {
        string launchHelpChmService = "LaunchHelpChmService";
        public HelpFunctionHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
        }

        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            if (isAllowModification)
            {
                EnableFunctions(new[] { launchHelpChmService });
            }
            else
            {
                DisableFunctions(new[] { launchHelpChmService });
            }
        }
    }
}
