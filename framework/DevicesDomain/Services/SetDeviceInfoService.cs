using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;

namespace DevicesDomain.Services
{
    /// <summary>
    /// SetDeviceInfo: keeps the device type the frame gives the new DTM (SetDeviceInfoArgs
    /// deviceType) and answers SetDeviceInfoRet accepted, false for an empty type.
    /// </summary>
    [DefaultService(true)]
    public class SetDeviceInfoService : SynchronousService
    {
        private readonly DeviceServicesBrick device;

        public SetDeviceInfoService(DeviceServicesBrick serviceOwner)
            : base("SetDeviceInfo", serviceOwner)
        {
            device = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            string deviceType = ServiceBuffers.ReadAttribute(arguments, "SetDeviceInfoArgs", "deviceType");
            bool accepted = !string.IsNullOrEmpty(deviceType);
            if (accepted)
            {
                device.DeviceType = deviceType;
            }
            return new object[] { ServiceBuffers.Write("SetDeviceInfoRet", null, "accepted", accepted ? "true" : "false") };
        }
    }
}
