using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace BriraTix.Connect
{
    /// <summary>
    /// Periodically synchronizes the device states.
    /// </summary>
    [DefaultService(true)]
    public class SynchronizeStatesProduct : AsynchronousServiceLoop
    {
        private const string SERVICE_ID = "StatesSynchro";
        private const string SUB_SERVICE_ID = "StatesSynchro";

        private IDeviceBrick systemDevice;
        private IDeviceBrick currentDevice;

        /// <summary>
        /// System device constructor.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public SynchronizeStatesProduct(IDeviceBrick serviceOwner)
            : base(SERVICE_ID, serviceOwner)
        {
            systemDevice = serviceOwner;
        }

        /// <summary>
        /// Specific initialization of the service.
        /// </summary>
        /// <param name="arguments">Ignored.</param>
        /// <returns>Initialization successful?</returns>
        public override bool BeforeRun(params object[] arguments)
        {
            bool result = false;
            // The loop waits 100 ms between steps.
            ChangeWaitTime(100);

            if (systemDevice.SubDevices != null && systemDevice.SubDevices.Count > 0)
            {
                foreach (var subDevice in systemDevice.SubDevices.Values)
                {
                    // Only the first sub-device is used, because of the break below. It becomes
                    // the device for the later steps.
                    currentDevice = subDevice;
                    
                    if (currentDevice.SynchronousServiceExists(SUB_SERVICE_ID))
                    {
                        result = currentDevice.InitSynchronousDeviceService(SUB_SERVICE_ID, arguments);
                    }
                    // The break is reached even when the first sub-device lacks the service, so
                    // later sub-devices are never tried.
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Specific final processing of the service.
        /// </summary>
        /// <param name="interupted">
        /// Indicates if execution was interrupted:
        /// true: interrupted;
        /// false: not interrupted.
        /// </param>
        /// <param name="arguments">Ignored.</param>
        /// <returns>Not used.</returns>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            // Relies on currentDevice having been set in BeforeRun. With no sub-devices it is
            // null.
            currentDevice.EndSynchronousDeviceService(SUB_SERVICE_ID);
            return new object[0];
        }

        /// <summary>
        /// Executes the states synchronization sub service on the device.
        /// </summary>
        protected override void DoOneStep()
        {
            // A step is skipped, not stopped, while the communication is being prepared for
            // release.
            if (!currentDevice.ProtocolsManager.IsPrepareToReleaseCommunicationInProgress())
            {
                var executionResult = currentDevice.ExecuteSynchronousDeviceService(SUB_SERVICE_ID);

                // If the sub service can't work any more, Stop the synchro service
                if (executionResult != null && executionResult.Length == 1 && executionResult[0] is bool)
                {
                    if (!(bool)executionResult[0])
                    {
                        Stop();
                        return;
                    }
                }
                else
                {
                    Stop();
                }
            }
        }
    }
}
