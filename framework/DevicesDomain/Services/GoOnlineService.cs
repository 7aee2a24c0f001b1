using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace DevicesDomain.Services
{
    /// <summary>
    /// GoOnlineService: run once the frame set its channel; the DTM goes online by opening its
    /// connection to the device (ManageSingleConnectionService "Connect"). True when the connection
    /// is open; false, the protocols manager's last error telling why, when it is not.
    /// </summary>
    [DefaultService(true)]
    public class GoOnlineService : SynchronousService
    {
        public GoOnlineService(SystemDeviceBrick serviceOwner)
            : base("GoOnlineService", serviceOwner)
        {
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            object[] connection = kernel.ServicesManager.ExecuteInternalService("ManageSingleConnectionService", "Connect");
            bool online = connection != null && connection.Length > 0 && connection[0] is long && (long)connection[0] > 0;
            return new object[] { online };
        }
    }
}
