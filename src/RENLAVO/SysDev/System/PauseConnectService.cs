using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;

namespace RENLAVO.SysDev.System
{
    /// <summary>
    /// Pause connect service: pauses the synchro services of the connected mode that
    /// ContinueConnectService resumes.
    /// </summary>
    [DefaultService(true)]
    public class PauseConnectService : SynchronousService
    {
        private static readonly string[] SynchroServiceIds =
        {
            "StatesSynchro", "Monitoring", "CommandSynchroService", "ScopeSynchroService", "CheckForDrivePresence"
        };

        public PauseConnectService(IArchitectureElement serviceOwner)
            : base("PauseConnect", (IServiceOwner)serviceOwner)
        {
        }

        /// <summary>
        /// Pauses each synchro service that runs; true when at least one was paused.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            bool paused = false;
            foreach (string serviceId in SynchroServiceIds)
            {
                paused |= kernel.ServicesManager.Pause(serviceId);
            }
            return new object[] { paused };
        }
    }
}
