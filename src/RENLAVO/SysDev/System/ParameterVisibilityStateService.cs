using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace RENLAVO.SysDev.System
{
    /// <summary>
    /// The "ParameterVisibilityState" function: checks or unchecks it on each run and sets the
    /// environment's parameter visibility mode to its checked state; the drives' parameter
    /// visibility function handlers (012, 138) hand that mode on to their parameters manager.
    /// </summary>
    [DefaultService(true)]
    internal class ParameterVisibilityStateService : SynchronousService
    {
        public const string _ServiceId = "ParameterVisibilityState";

        private const string ParameterVisibilityModeOn = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#ParameterVisibilityState|ATB#ParameterVisibilityModeOn";

        private readonly DeviceBrick systemDevice;

        public ParameterVisibilityStateService(DeviceBrick serviceOwner)
            : base(_ServiceId, serviceOwner)
        {
            systemDevice = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            bool modeOn = !(bool)systemDevice.functionManager.GetFunctionState("SystemFunctions", _ServiceId, "Status.checked");
            systemDevice.functionManager.ChangeFunctionState("SystemFunctions", _ServiceId, "Status.checked", modeOn.ToString());
            return new object[] { systemDevice.extraDataParametersManager.GetAttribute(ParameterVisibilityModeOn).ChangeFrom(this, modeOn, true) };
        }
    }
}
