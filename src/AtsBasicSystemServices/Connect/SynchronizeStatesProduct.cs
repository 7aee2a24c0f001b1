using System;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace AtsBasicSystemServices.Connect
{
    /// <summary>
    /// Service for synchronize service.
    /// </summary>
    [DefaultService(true)]
    public class SynchronizeStatesProduct : AsynchronousServiceLoop
    {
        /// <summary>
        /// Service Id.
        /// </summary>
        private const string ServiceId = "StatesSynchro";

        /// <summary>
        /// The system device.
        /// </summary>
        private readonly IDeviceBrick SystemDevice = null;

        /// <summary>
        /// The device.
        /// </summary>
        private IDeviceBrick currentDevice = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="SynchronizeStatesProduct" /> class.
        /// </summary>
        /// <param name="serviceOwner">Service owner.</param>
        public SynchronizeStatesProduct(IDeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            this.SystemDevice = serviceOwner;
        }

        /// <summary>
        /// What to do before running the service.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <returns>True of all ok.</returns>
        public override bool BeforeRun(params object[] arguments)
        {
            bool dataPolling = false;

            try
            {
                // Each loop step waits this long before the next poll of the sub-device.
                this.ChangeWaitTime(100);

                // Initialize the synchro
                if (this.SystemDevice?.SubDevices != null && this.SystemDevice.SubDevices.Count > 0)
                {
                    // Only the first sub-device is considered; both branches below leave the loop
                    // after one pass.
                    foreach (var subDevice in this.SystemDevice.SubDevices.Values)
                    {
                        // Set before the service check so AfterRun and DoOneStep use this device
                        // even when it lacks the service.
                        this.currentDevice = subDevice;

                        if (!this.currentDevice.SynchronousServiceExists(ServiceId))
                        {
                            // With no synchronization service on the first sub-device, BeforeRun
                            // returns false.
                            break;
                        }

                        dataPolling = this.currentDevice.InitSynchronousDeviceService(ServiceId, arguments);
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }

            // False also when the owner has no sub-devices or an exception was swallowed above.
            return dataPolling;
        }

        /// <summary>
        /// What to do after running the service.
        /// </summary>
        /// <param name="interrupted">Interrupted ?.</param>
        /// <param name="arguments">Arguments.</param>
        /// <returns>Returns.</returns>
        public override object[] AfterRun(bool interrupted, params object[] arguments)
        {
            // Needs a device chosen in BeforeRun; if no sub-device was found this field stays null
            // and the call throws.
            this.currentDevice.EndSynchronousDeviceService(ServiceId, new object[] { });

            return new object[] { };
        }

        /// <summary>
        /// What to do at each loop step.
        /// </summary>
        protected override void DoOneStep()
        {
            try
            {
                // Skips the step while communication is being released, without stopping the loop.
                if (!this.currentDevice.ProtocolsManager.IsPrepareToReleaseCommunicationInProgress())
                {
                    object[] result = this.currentDevice.ExecuteSynchronousDeviceService(ServiceId, new object[] { });

                    // The loop goes on only while the device returns exactly one true boolean;
                    // anything else stops it.
                    if ((result != null) && result.Length == 1)
                    {
                        if (result[0] is bool)
                        {
                            var returnValue = (bool)result[0];

                            if (!returnValue)
                            {
                                this.Stop();
                            }
                        }
                        else
                        {
                            this.Stop();
                        }
                    }
                    else
                    {
                        this.Stop();
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
