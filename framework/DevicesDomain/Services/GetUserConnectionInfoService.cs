using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace DevicesDomain.Services
{
    /// <summary>
    /// GetUserConnectionInfo: the connection information of each physical protocol, as the
    /// protocols manager gives it (UserConnectionInfo with a Protocol id=".." element each).
    /// </summary>
    [DefaultService(true)]
    public class GetUserConnectionInfoService : SynchronousService
    {
        private readonly SystemDeviceBrick device;

        public GetUserConnectionInfoService(SystemDeviceBrick serviceOwner)
            : base("GetUserConnectionInfo", serviceOwner)
        {
            device = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            return new object[] { device.ProtocolsManager != null ? device.ProtocolsManager.GetUserConnectionInfoAsString() : ServiceBuffers.Write("UserConnectionInfo", null) };
        }
    }
}
