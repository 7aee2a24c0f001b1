/*
 * Starts and stops the asynchronous service registered as "EthernetConfigSignatureService" on the
 * owning device brick. DoExecute launches it only when the brick reports that it exists, returning
 * the launch result in a one-element array, or false when the service is absent. EndExecute stops
 * it under the same check. The owner is cast with `as`, so a non-brick owner leaves deviceBrick
 * null. The launcher passes itself as the caller, and its completion callback is empty.
 */
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace ValriZo.DeviceConfigurationStateService
{
    public class EthernetConfigSignatureServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {
        private const string SERVICE_ID = "EthernetConfigSignatureServiceLauncher";

        private readonly IDeviceBrick deviceBrick;

        /// <summary>
        /// Used by both DoExecute and EndExecute, so starting and stopping always refer to the same
        /// registered service.
        /// </summary>
        private const string EthernetConfigSignatureServiceId = "EthernetConfigSignatureService";

        public EthernetConfigSignatureServiceLauncher(string serviceId, IServiceOwner serviceOwner)
            : base(serviceId, serviceOwner)
        {
            deviceBrick = serviceOwner as IDeviceBrick;
        }


        public EthernetConfigSignatureServiceLauncher(IServiceOwner serviceOwner)
            : base(SERVICE_ID, serviceOwner)
        {
            deviceBrick = serviceOwner as IDeviceBrick;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            object[] returnedValues = {false};

            if (deviceBrick.AsynchronousServiceExists(EthernetConfigSignatureServiceId))
            {
                returnedValues[0] = deviceBrick.ExecuteAsynchronousDeviceService(EthernetConfigSignatureServiceId, this, null);
            }
            return returnedValues;
        }

        public override void EndExecute()
        {
            if (deviceBrick.AsynchronousServiceExists(EthernetConfigSignatureServiceId))
            {
                deviceBrick.StopAsynchronousDeviceService(EthernetConfigSignatureServiceId);
            }
        }
        
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result)
        {
        }
    }
}
