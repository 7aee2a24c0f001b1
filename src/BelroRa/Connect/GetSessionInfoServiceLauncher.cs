/*
 * Starts GetSessionInfoService as an asynchronous service on the owning device and stops it again
 * when this launcher's execution ends.
 */
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace BelroRa.Connect
{
    public class GetSessionInfoServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {
        private const string SERVICE_ID = "GetSessionInfoServiceManager";
        private const string GetSessionInfoService_ID = "GetSessionInfoService";
        private readonly IDeviceBrick device;

        public GetSessionInfoServiceLauncher(IDeviceBrick serviceOwner) : base(SERVICE_ID, serviceOwner)
        {
            device = serviceOwner;
        }

        /// <summary>
        /// Completion notifications are accepted but ignored, so no result from the polling service
        /// is kept.
        /// </summary>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result)
        {
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            var result = new[] { (object)true };
            // The launcher passes itself as the launcher of the service, and the call returns
            // [true] without waiting for the loop.
            device.ExecuteAsynchronousDeviceService(GetSessionInfoService_ID, this, null);
            return result;
        }

        public override void EndExecute()
        {

            // The stop is guarded by an existence check, so ending the launcher when no such
            // service exists does nothing.
            if (device.AsynchronousServiceExists(GetSessionInfoService_ID))
            {
                device.StopAsynchronousDeviceService(GetSessionInfoService_ID);
            }
        }
    }
}
