/*
 * Loop service that repeatedly runs the Monitoring synchronous service on each sub-device of the
 * owning brick. BeforeRun sets the wait time to 1000 and initialises the service on each
 * sub-device that has it. Each DoOneStep then executes it on those sub-devices. A step is skipped
 * while communication is in timeout or a release of the communication is being prepared. The loop
 * stops when a sub-device answers false. AfterRun ends the service on the same sub-devices.
 */
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace BriraTix.Connect
{
    internal class MonitoreParametersProduct : AsynchronousServiceLoop
    {
        private const string MonitoringSynchroServiceId = "Monitoring";
        private const string SubServiceId = "Monitoring";
        private readonly IDeviceBrick _systemDevice;

        public MonitoreParametersProduct(IDeviceBrick serviceOwner) 
            : base(MonitoringSynchroServiceId, serviceOwner)
        {
            _systemDevice = serviceOwner;
        }

        public override bool BeforeRun(params object[] arguments)
        {
            // Each init overwrites result, so the returned value is that of the last sub-device
            // having the service. It is false when there are no sub-devices or none has it.
            var result = false;
            ChangeWaitTime(1000);
            if (_systemDevice != null && _systemDevice.SubDevices != null && _systemDevice.SubDevices.Count > 0)
            {
                foreach (var subDevice in _systemDevice.SubDevices.Values)
                {
                    if (subDevice.SynchronousServiceExists(SubServiceId))
                    {
                        result = subDevice.InitSynchronousDeviceService(SubServiceId, arguments);
                    }
                }
            }
            return result;
        }

        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            if (_systemDevice != null && _systemDevice.SubDevices != null && _systemDevice.SubDevices.Count > 0)
            {
                foreach (var subDevice in _systemDevice.SubDevices.Values)
                {
                    if (subDevice.SynchronousServiceExists(SubServiceId))
                    {
                        subDevice.EndSynchronousDeviceService(SubServiceId, arguments);
                    }
                }
            }

            // Returns an empty array whether or not the loop was interrupted.
            return new object[] { };
        }

        protected override void DoOneStep()
        {
            if (_systemDevice != null && _systemDevice.SubDevices != null && _systemDevice.SubDevices.Count > 0)
            {
                if (!_systemDevice.ProtocolsManager.IsInTimeout())
                {
                    // Checked once before the loop and again for each sub-device at 367, so a
                    // release starting mid-step skips the remaining sub-devices.
                    if (_systemDevice.ProtocolsManager.IsPrepareToReleaseCommunicationInProgress())
                    {
                        return;
                    }                    
                    foreach (var subDevice in _systemDevice.SubDevices.Values)
                    {
                        if (subDevice.SynchronousServiceExists(SubServiceId))
                        {
                            if (_systemDevice.ProtocolsManager.IsPrepareToReleaseCommunicationInProgress())
                            {
                                continue;
                            }

                            var executeResult = subDevice.ExecuteSynchronousDeviceService(SubServiceId);

                            // Only a single non-null bool false stops the loop. True, a non-bool
                            // value, a null result or any other length keep it running.
                            if (executeResult != null && executeResult.Length == 1 && executeResult[0] != null)
                            {
                                try
                                {
                                    if (executeResult[0] is bool && !((bool)executeResult[0]))
                                    {
                                        // Stop does not leave the foreach, so the remaining
                                        // sub-devices still run in this step.
                                        Stop();
                                    }
                                }
                                catch (System.InvalidCastException)
                                {
                                    throw;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
