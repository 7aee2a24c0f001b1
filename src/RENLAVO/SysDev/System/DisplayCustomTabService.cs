/*
 * An abstract synchronous service, registered under the id "DisplayCustomTabService", that keeps
 * its owner as a DeviceBrick for subclasses.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using Tools;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.FM;
using RENLAVO.SysDev.Properties;

namespace RENLAVO.SysDev.System
{
    public abstract class DisplayCustomTabService : SynchronousService
    {
        private const string _ServiceID = "DisplayCustomTabService";

        protected readonly DeviceBrick systemDevice;

        public DisplayCustomTabService(IArchitectureElement serviceOwner)
            : base(_ServiceID, (IServiceOwner)serviceOwner)
        {
            // This is null when the owner is not a DeviceBrick, while the cast in the base call
            // throws if the owner is not an IServiceOwner.
            systemDevice = serviceOwner as DeviceBrick;
        }
    }
}
