using System.IO;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;

namespace DevicesDomain.Services
{
    /// <summary>
    /// GetDeviceInfo: GetDeviceInfoRet with the device's name (the device type's file name, e.g.
    /// "ATS480" for ...\ATS480.dtm) and its type; neither before SetDeviceInfo.
    /// </summary>
    [DefaultService(true)]
    public class GetDeviceInfoService : SynchronousService
    {
        private readonly DeviceServicesBrick device;

        public GetDeviceInfoService(DeviceServicesBrick serviceOwner)
            : base("GetDeviceInfo", serviceOwner)
        {
            device = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            string deviceType = device.DeviceType;
            string name = deviceType != null ? Path.GetFileNameWithoutExtension(deviceType.Replace('\\', Path.DirectorySeparatorChar)) : null;
            return new object[] { ServiceBuffers.Write("GetDeviceInfoRet", null, "name", name, "deviceType", deviceType) };
        }
    }
}
