using System.Linq;
using System.Security;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace DevicesDomain.Services
{
    /// <summary>
    /// GetSupportedProtocols: the bus categories the DTM talks through, those of the protocols
    /// manager's physical protocols (GetSupportedProtocolsRet with a BusCategory busCategory=".."
    /// element each).
    /// </summary>
    [DefaultService(true)]
    public class GetSupportedProtocolsService : SynchronousService
    {
        private readonly SystemDeviceBrick device;

        public GetSupportedProtocolsService(SystemDeviceBrick serviceOwner)
            : base("GetSupportedProtocols", serviceOwner)
        {
            device = serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            string categories = device.ProtocolsManager == null ? null
                : string.Concat(device.ProtocolsManager.GetPhysicalProtocolsList().Select(p => "<BusCategory busCategory=\"" + SecurityElement.Escape(p) + "\"/>"));
            return new object[] { ServiceBuffers.Write("GetSupportedProtocolsRet", categories) };
        }
    }
}
