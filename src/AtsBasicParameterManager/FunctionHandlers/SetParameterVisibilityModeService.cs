using ArchitectureLayer.Architecture;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;

namespace AtsBasicParameterManager.FunctionHandlers
{
    /// <summary>
    /// The function "SetParameterVisibilityMode": switches the environment's parameter visibility
    /// mode on or off; ParameterVisibilityFunctionHandler then shows every parameter (on) or only
    /// those the interpreter shows (off).
    /// </summary>
    public class SetParameterVisibilityModeService : FunctionService
    {
        private const string FunctionModelId = "SetParameterVisibilityMode";
        private const string ParameterVisibilityModeAtbPath = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#ParameterVisibilityState|ATB#ParameterVisibilityModeOn";

        public SetParameterVisibilityModeService(IArchitectureElement serviceOwner)
            : base(FunctionModelId, FunctionModelId, serviceOwner)
        {
        }

        /// <summary>False when the device has no such mode.</summary>
        protected override bool ExecuteFunction()
        {
            IAttribute mode = (deviceBrick as IDeviceBrick)?.ExtraDataParametersManager?.GetAttribute(ParameterVisibilityModeAtbPath);
            return mode != null && mode.ChangeFrom(this, !mode.AsBoolean(), true);
        }
    }
}
