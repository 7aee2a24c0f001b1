/*
 * Runs as an asynchronous loop that repeatedly sends the DeviceVisualLocalization communication
 * request through the owning DeviceBrick, and returns no results.
 */
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmServices
{
    public class DataVisualizationService : AsynchronousServiceLoop
    {
        private readonly DeviceBrick deviceBrick;

        public DataVisualizationService(IServiceOwner serviceOwner)
            : base("DataVisualizationService", serviceOwner)
        {
            // Null when the owner is not a DeviceBrick, and then every step does nothing.
            deviceBrick = serviceOwner as DeviceBrick;
        }

        public override bool BeforeRun(params object[] arguments)
        {
            // Sets the loop's wait time to 5000 before the loop starts.
            ChangeWaitTime(5000);
            return true;
        }

        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            return new object[0];
        }

        protected override void DoOneStep()
        {
            if (deviceBrick != null && deviceBrick.ProtocolManager != null)
            {
                deviceBrick.ProtocolsManager.ExecuteCommunicationService("DeviceVisualLocalization");
            }
        }
    }
}
