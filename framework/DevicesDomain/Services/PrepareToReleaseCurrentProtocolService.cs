using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace DevicesDomain.Services
{
    /// <summary>
    /// PrepareToReleaseCurrentProtocol: the frame is about to take its channel back. The protocols
    /// manager refuses new locks of the protocol once none is held; answers
    /// PrepareToReleaseCurrentProtocolRet ready, false while a transfer or the connected mode holds it.
    /// </summary>
    [DefaultService(true)]
    public class PrepareToReleaseCurrentProtocolService : SynchronousService
    {
        private readonly SystemDeviceBrick device;

        public PrepareToReleaseCurrentProtocolService(SystemDeviceBrick serviceOwner)
            : base("PrepareToReleaseCurrentProtocol", serviceOwner)
        {
            device = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            bool ready = device.ProtocolsManager == null || device.ProtocolsManager.RequestToReleaseProtocol();
            return new object[] { ServiceBuffers.Write("PrepareToReleaseCurrentProtocolRet", null, "ready", ready ? "true" : "false") };
        }
    }
}
