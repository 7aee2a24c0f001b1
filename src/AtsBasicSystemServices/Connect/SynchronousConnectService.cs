using System;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace AtsBasicSystemServices.Connect
{
    /// <summary>
    /// Synchronous service common to Connect = FindMe/First/SearchAndConnect.
    /// </summary>
    internal abstract class SynchronousConnectService : SynchronousService
    {
        /// <summary>
        /// Service which will handle the drive during connection
        /// </summary>
        private readonly string driveServiceId;

        /// <summary>
        /// The system device.
        /// </summary>
        private readonly IDeviceBrick systemDevice = null;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceId">Service key.</param>
        /// <param name="serviceOwner">Service owner.</param>
        /// <param name="driveServiceId">Service id which will handle the drive during connection.</param>
        protected SynchronousConnectService(string serviceId, IServiceOwner serviceOwner, string driveServiceId)
            : base(serviceId, serviceOwner)
        {
            // Kept per instance so each connect variant can route to its own drive service.
            this.driveServiceId = driveServiceId;
            this.systemDevice = serviceOwner as IDeviceBrick;
        }

        /// <summary>
        /// Execute the service on the device.
        /// </summary>
        /// <param name="arguments">  Arguments string[8], 0: driveAdress/1: comType/2: baudrate/3: parity/4: timeout/5: stopBits/6: iCSType/7: protocolType.</param>
        /// <returns>Result of on the device (String [2], 0/1: discover return/answer string, String [1], 0: InitCommunication result value, String[1], 0: adress).</returns>
        protected object[] DoExecuteOnDevice(params object[] arguments)
        {
            // Data visualization is stopped before connecting so its polling does not run beside
            // the connection.
            if (this.systemDevice != null && this.systemDevice.AsynchronousServiceExists("DataVisualizationService"))
            {
                this.systemDevice.StopAsynchronousDeviceService("DataVisualizationService");
            }

            // An empty array means no sub-device could start the drive service.
            var result = new object[] { };

            if (this.systemDevice?.SubDevices != null && this.systemDevice.SubDevices.Count > 0)
            {
                foreach (var subDevice in this.systemDevice.SubDevices.Values)
                {
                    // Init must succeed before execute; End runs only after a successful Init.
                    if ((subDevice != null) && subDevice.SynchronousServiceExists(this.driveServiceId)
                        && subDevice.InitSynchronousDeviceService(this.driveServiceId, arguments))
                    {
                        result = subDevice.ExecuteSynchronousDeviceService(this.driveServiceId, arguments);
                        subDevice.EndSynchronousDeviceService(this.driveServiceId, arguments);
                        // Only the first sub-device that accepts the service is used.
                        break;
                    }
                }
            }

            return result;
        }
    }
}
