using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;

namespace DevicesDomain.Services
{
    /// <summary>
    /// SetSystemGuiLabel: the label under which the frame shows the DTM (SetSystemGuiLabelArgs
    /// label), kept by the device services brick; SetSystemGuiLabelRet tells it was taken.
    /// </summary>
    [DefaultService(true)]
    public class SetSystemGuiLabelService : SynchronousService
    {
        private readonly DeviceServicesBrick device;

        public SetSystemGuiLabelService(DeviceServicesBrick serviceOwner)
            : base("SetSystemGuiLabel", serviceOwner)
        {
            device = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            device.SystemGuiLabel = ServiceBuffers.ReadAttribute(arguments, "SetSystemGuiLabelArgs", "label");
            return new object[] { ServiceBuffers.Write("SetSystemGuiLabelRet", null, "success", "true") };
        }
    }
}
