using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;

namespace DevicesDomain.Services
{
    /// <summary>
    /// IsProcessDataModified: "True" when a parameter of the process data changed since the data
    /// set was last saved, as the device's parameters manager records it in
    /// MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ProcessParameterModified.
    /// </summary>
    [DefaultService(true)]
    public class IsProcessDataModifiedService : SynchronousService
    {
        private const string ProcessParameterModifiedPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ProcessParameterModified";

        private readonly DeviceServicesBrick device;

        public IsProcessDataModifiedService(DeviceServicesBrick serviceOwner)
            : base("IsProcessDataModified", serviceOwner)
        {
            device = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            return new object[] { (device.environment?.GetAttribute(ProcessParameterModifiedPath)?.AsBoolean() ?? false).ToString() };
        }
    }
}
