using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace DevicesDomain.Services
{
    /// <summary>
    /// The Disconnect function (and the asynchronous device service "Disconnect"): the connected
    /// mode's services that the Connect function started stop, which ends that mode, and the
    /// connection the DTM opened to the device is closed.
    /// </summary>
    [DefaultService(true)]
    public class DisconnectService : FunctionService
    {
        /// <summary>The services the Connect function runs while the DTM is in connected mode.</summary>
        private static readonly string[] ConnectedModeServices = { "StatesSynchro", "Monitoring", "CommandSynchroService", "ScopeSynchroService", "CheckForDrivePresence" };

        private readonly SystemDeviceBrick device;

        public DisconnectService(SystemDeviceBrick serviceOwner)
            : base("SystemFunctions", "Disconnect", serviceOwner)
        {
            device = serviceOwner;
        }

        protected override bool ExecuteFunction()
        {
            Disconnect(device);
            return true;
        }

        /// <summary>Stops the connected mode and closes the device's connection.</summary>
        public static void Disconnect(SystemDeviceBrick device)
        {
            IServicesManager services = device.Kernel.ServicesManager;
            foreach (string serviceId in ConnectedModeServices)
            {
                if (services.IsRunning(serviceId))
                {
                    services.Stop(serviceId);
                }
            }
            services.ExecuteInternalService("ManageSingleConnectionService", "Disconnect");
        }
    }
}
