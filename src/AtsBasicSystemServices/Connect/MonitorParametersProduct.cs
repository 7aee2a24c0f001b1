using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using System;

namespace AtsBasicSystemServices.Connect
{
    /// <summary>
    /// Monitoring Service.
    /// </summary>
    public class MonitorParametersProduct : AsynchronousServiceLoop
    {
        /// <summary>
        /// Service Id.
        /// </summary>
        private const string ServiceId = "Monitoring";

        /// <summary>
        /// Drive Service Id.
        /// </summary>
        private const string DriveServiceId = "MonitoringDriveService";

        /// <summary>
        /// System device.
        /// </summary>
        private readonly IDeviceBrick _systemDevice;

        /// <summary>
        /// Initializes a new instance of MonitorParametersProduct class.
        /// </summary>
        /// <param name="serviceOwner">Service owner.</param>
        public MonitorParametersProduct(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            _systemDevice = serviceOwner;
        }

        /// <summary>
        /// This operation is processed before service loop is started.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <returns>Result of the drive service initialization.</returns>
        public override bool BeforeRun(params object[] arguments)
        {
            bool result = false;

            try
            {
                // The loop wait time is reset to 1000 each time the loop starts, before the
                // sub-devices are initialised.
                ChangeWaitTime(1000);

                // Each sub-device offering the drive service is initialised, and the result is
                // that of the last one. An earlier failure is therefore hidden. No sub-device, or
                // an exception, gives false and the loop does not start.
                if (_systemDevice != null && _systemDevice.SubDevices != null && _systemDevice.SubDevices.Count > 0)
                {
                    foreach (IDeviceBrick subDevice in _systemDevice.SubDevices.Values)
                    {
                        if (subDevice.SynchronousServiceExists(DriveServiceId))
                        {
                            result = subDevice.InitSynchronousDeviceService(DriveServiceId, arguments);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// This operation is processed when service loop is finished.
        /// </summary>
        /// <param name="interupted">True : ervice is interrupted. False, operation is successful.</param>
        /// <param name="arguments">Arguments.</param>
        /// <returns>List of arguments.[Out]. Nothing to return.</returns>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            try
            {
                // The drive service is ended on every sub-device that has it. An empty array is
                // returned even after an exception.
                if (_systemDevice != null && _systemDevice.SubDevices != null && _systemDevice.SubDevices.Count > 0)
                {
                    foreach (IDeviceBrick subDevice in _systemDevice.SubDevices.Values)
                    {
                        if (subDevice.SynchronousServiceExists(DriveServiceId))
                        {
                            subDevice.EndSynchronousDeviceService(DriveServiceId, arguments);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return new object[0];
        }

        /// <summary>
        /// This method is for the event service that performs an operation.
        /// </summary>
        protected override void DoOneStep()
        {
            try
            {
                // No polling while the link is in timeout or communication release is being
                // prepared. A null ProtocolsManager throws, which is swallowed, so the step is
                // skipped.
                if (_systemDevice?.SubDevices?.Count > 0 && 
                    !_systemDevice.ProtocolsManager.IsInTimeout() &&
                    !_systemDevice.ProtocolsManager.IsPrepareToReleaseCommunicationInProgress())
                {
                    foreach (IDeviceBrick subDevice in _systemDevice.SubDevices.Values)
                    {
                        // Release preparation is re-checked for each sub-device, so one starting
                        // part-way through the loop prevents further calls.
                        if (subDevice.SynchronousServiceExists(DriveServiceId) && !_systemDevice.ProtocolsManager.IsPrepareToReleaseCommunicationInProgress())
                        {
                            var returnArgument = subDevice.ExecuteSynchronousDeviceService(DriveServiceId);
                            const int returnArgumentCount = 1;
                            const int connectionStatusIndex = 0;

                            // Only a single-item result holding a bool counts, and false stops the
                            // loop. Any other shape is ignored and polling continues.
                            if (returnArgument != null && returnArgument.Length == returnArgumentCount && returnArgument[connectionStatusIndex] != null)
                            {
                                if (returnArgument[connectionStatusIndex] is bool connectionStatus)
                                {
                                    if (!connectionStatus)
                                    {
                                        Stop();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
