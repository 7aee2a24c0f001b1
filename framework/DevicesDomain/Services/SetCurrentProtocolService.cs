using System.Linq;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace DevicesDomain.Services
{
    /// <summary>
    /// SetCurrentProtocol: the frame set a communication channel of the bus category the
    /// technological layer names (SetCurrentProtocolArgs protocolId); the protocols manager works
    /// through the physical protocol of that id. Answers SetCurrentProtocolRet accepted, false when
    /// no physical protocol of the system device has that id.
    /// </summary>
    [DefaultService(true)]
    public class SetCurrentProtocolService : SynchronousService
    {
        private readonly SystemDeviceBrick device;

        public SetCurrentProtocolService(SystemDeviceBrick serviceOwner)
            : base("SetCurrentProtocol", serviceOwner)
        {
            device = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            string protocolId = ServiceBuffers.ReadAttribute(arguments, "SetCurrentProtocolArgs", "protocolId");
            bool accepted = !string.IsNullOrEmpty(protocolId) && device.ProtocolsManager != null
                && device.ProtocolsManager.GetPhysicalProtocolsList().Contains(protocolId.ToLower())
                && device.ProtocolsManager.SetWorkingPhysicalProtocol(protocolId);
            return new object[] { ServiceBuffers.Write("SetCurrentProtocolRet", null, "accepted", accepted ? "true" : "false") };
        }
    }
}
