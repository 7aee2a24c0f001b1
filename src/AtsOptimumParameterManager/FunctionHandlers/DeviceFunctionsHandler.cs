using ParametersManager.Architecture;

namespace AtsOptimumParameterManager.FunctionHandlers
{
    /// <summary>
    /// Base of this device's menu-function handlers: the common handler base of the drive parameter
    /// managers, which tracks the AllowModification and Synchronized attributes of the environment
    /// model. This device's handlers name the functions one by one; a null list acts on
    /// ListOfFunctions.
    /// </summary>
    public abstract class DeviceFunctionsHandler : AtsBasicParameterManager.FunctionHandlers.DeviceFunctionsHandler
    {
        protected DeviceFunctionsHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
        }

        protected new void EnableFunctions(params string[] functionList) => base.EnableFunctions(functionList);

        protected new void DisableFunctions(params string[] functionList) => base.DisableFunctions(functionList);

        protected new void ShowFunctions(params string[] functionList) => base.ShowFunctions(functionList);

        protected new void HideFunctions(params string[] functionList) => base.HideFunctions(functionList);
    }
}
