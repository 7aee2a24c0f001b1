using System.Linq;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace DevicesDomain.Services
{
    /// <summary>
    /// CommandSynchroService: the command loop of the connected mode, which the Connect function
    /// starts (its first argument the wait between two steps, in milliseconds) when the DTM uses the
    /// command panel. Each step runs the drive's CommandBackgroundService, which writes the commands
    /// the command panel set to the drive; it does not start when no drive offers that service.
    /// </summary>
    [DefaultService(true)]
    public class CommandSynchroService : AsynchronousServiceLoop
    {
        private const string CommandBackgroundServiceId = "CommandBackgroundService";

        private readonly SystemDeviceBrick systemDevice;
        private IDeviceBrick drive;

        public CommandSynchroService(SystemDeviceBrick serviceOwner)
            : base("CommandSynchroService", serviceOwner)
        {
            systemDevice = serviceOwner;
        }

        public override bool BeforeRun(params object[] arguments)
        {
            ChangeWaitTime(arguments != null && arguments.Length > 0 && arguments[0] is int wait ? wait : 1000);
            drive = systemDevice.SubDevices?.Values.FirstOrDefault(device => device.SynchronousServiceExists(CommandBackgroundServiceId));
            return drive != null && drive.InitSynchronousDeviceService(CommandBackgroundServiceId);
        }

        protected override void DoOneStep()
        {
            if (!drive.ProtocolsManager.IsPrepareToReleaseCommunicationInProgress())
            {
                drive.ExecuteSynchronousDeviceService(CommandBackgroundServiceId);
            }
        }

        public override object[] AfterRun(bool interrupted, params object[] arguments)
        {
            drive.EndSynchronousDeviceService(CommandBackgroundServiceId);
            return new object[] { true };
        }
    }
}
