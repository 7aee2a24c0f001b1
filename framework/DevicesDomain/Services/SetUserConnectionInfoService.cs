using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace DevicesDomain.Services
{
    /// <summary>
    /// SetUserConnectionInfo: the connection information the frame set for a protocol (its
    /// &lt;prefix&gt;ConnectionInfo protocolId=".." buffer) goes to that physical protocol; answers
    /// SetUserConnectionInfoRet accepted.
    /// </summary>
    [DefaultService(true)]
    public class SetUserConnectionInfoService : SynchronousService
    {
        private readonly SystemDeviceBrick device;

        public SetUserConnectionInfoService(SystemDeviceBrick serviceOwner)
            : base("SetUserConnectionInfo", serviceOwner)
        {
            device = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            string buffer = arguments != null && arguments.Length > 0 ? arguments[0] as string : null;
            bool accepted = !string.IsNullOrEmpty(buffer) && device.ProtocolsManager != null && device.ProtocolsManager.SetUserConnectionInfo(buffer);
            return new object[] { ServiceBuffers.Write("SetUserConnectionInfoRet", null, "accepted", accepted ? "true" : "false") };
        }
    }
}
