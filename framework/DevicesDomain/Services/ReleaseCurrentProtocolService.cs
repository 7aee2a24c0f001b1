using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace DevicesDomain.Services
{
    /// <summary>
    /// ReleaseCurrentProtocol: the frame takes its channel back. The connected mode stops (the
    /// Disconnect function), the connection the DTM opened is closed and the protocols manager
    /// leaves its physical protocol; answers ReleaseCurrentProtocolRet released.
    /// </summary>
    [DefaultService(true)]
    public class ReleaseCurrentProtocolService : SynchronousService
    {
        private readonly SystemDeviceBrick device;

        public ReleaseCurrentProtocolService(SystemDeviceBrick serviceOwner)
            : base("ReleaseCurrentProtocol", serviceOwner)
        {
            device = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            if (device.ProtocolsManager != null && device.ProtocolsManager.GetWorkingPhysicalProtocol() != null)
            {
                DisconnectService.Disconnect(device);
                device.ProtocolsManager.SetWorkingPhysicalProtocol(null);
            }
            return new object[] { ServiceBuffers.Write("ReleaseCurrentProtocolRet", null, "released", "true") };
        }
    }
}
