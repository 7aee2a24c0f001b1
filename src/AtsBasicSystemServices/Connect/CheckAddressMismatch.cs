/*
 * Passes an address-mismatch check from the system device to its sub-devices. When the owner is a
 * PS3 FDT with a created topology and at least one sub-device, each sub-device that exposes the
 * drive-level service runs it, with the system device as its argument. The default result is a
 * single true. Exceptions are swallowed and leave the last assigned result.
 */
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using System;

namespace AtsBasicSystemServices.Connect
{
    /// <summary>
    /// Check CheckAddressMismatch Service
    /// </summary>
    [DefaultService(true)]
    public class CheckAddressMismatch : SynchronousService
    {
        /// <summary>
        /// CheckAddressMismatchId Service  ServiceId
        /// </summary>
        private const string ServiceId = "CheckAddressMismatch";

        /// <summary>
        /// CheckAddressMismatchId Service  SubServiceId
        /// </summary>
        private const string SubServiceId = "CheckAddressMismatchDrive";

        private readonly SystemDeviceBrick _systemDevice;

        /// <summary>
        /// Service constructor.
        /// </summary>
        /// <param name="serviceOwner">Device owning the service object.</param>
        public CheckAddressMismatch(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            // Null when the owner is not a SystemDeviceBrick.
            _systemDevice = serviceOwner as SystemDeviceBrick;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // Returned unchanged when the conditions fail or when no sub-device offers the
            // drive-level service.
            object[] returnArgument = new object[] { true };

            try
            {
                if (_systemDevice.IsPS3FDT() && _systemDevice.TopologyCreated && _systemDevice != null && _systemDevice.SubDevices != null && _systemDevice.SubDevices.Count > 0)
                {
                    foreach (IDeviceBrick subDevice in _systemDevice.SubDevices.Values)
                    {
                        if (subDevice != null && subDevice.SynchronousServiceExists(SubServiceId))
                        {
                            // Each matching sub-device overwrites the result, so with several
                            // sub-devices only the last one's answer is returned.
                            returnArgument = subDevice.ExecuteSynchronousDeviceService(SubServiceId, new object[] { _systemDevice });
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return returnArgument;
        }
    }
}
