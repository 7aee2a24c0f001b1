/*
 * Default-service registration of TopologyService for the system device; both topology hooks keep
 * their empty behaviour.
 */
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.SysDev.Architecture;

namespace RENLAVO.SysDev.System
{
    [DefaultService(true)]
    internal class SystemTopologyService : TopologyService
    {
        public SystemTopologyService(IDeviceBrick serviceOwner)
            : base(serviceOwner)
        {
        }
    }
}
