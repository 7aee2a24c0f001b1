using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;

namespace DevicesDomain.Services
{
    /// <summary>
    /// EnablePrivateDialog: keeps whether the frame lets the DTM show its private dialogs
    /// (EnablePrivateDialogArgs enabled); EnablePrivateDialogRet successed is false for a value
    /// that is no boolean.
    /// </summary>
    [DefaultService(true)]
    public class EnablePrivateDialogService : SynchronousService
    {
        private readonly DeviceServicesBrick device;

        public EnablePrivateDialogService(DeviceServicesBrick serviceOwner)
            : base("EnablePrivateDialog", serviceOwner)
        {
            device = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            bool enabled;
            bool successed = bool.TryParse(ServiceBuffers.ReadAttribute(arguments, "EnablePrivateDialogArgs", "enabled"), out enabled);
            if (successed)
            {
                device.PrivateDialogEnabled = enabled;
            }
            return new object[] { ServiceBuffers.Write("EnablePrivateDialogRet", null, "successed", successed ? "true" : "false") };
        }
    }
}
