/*
 * A synchronous service that starts the asynchronous service registered as
 * UploadFaultContextParameters on its owning device, and stops it again when execution ends.
 */
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;


namespace ValriZo.Fault
{
    public class UploadFaultContextServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {

        private const string ServiceID = "UploadFaultContexParameterServiceManager";
        private const string UploadFaultContextParamServiceID = "UploadFaultContextParameters";
        private readonly IDeviceBrick _device;
       

        public UploadFaultContextServiceLauncher(IDeviceBrick serviceOwner)
            : base(ServiceID, serviceOwner)
        {
            _device = serviceOwner;
        }

        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result)
        {
            //not needed
        }
        /// <summary>
        /// Returns true at once while the upload runs asynchronously. This launcher is passed as
        /// the listener, and its finish notification does nothing.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            object[] result = new object[] { true };

            _device.ExecuteAsynchronousDeviceService(UploadFaultContextParamServiceID, this, null);
            return result;
        }

        public override void EndExecute()
        {
            // Stops the upload only if a service with that id currently exists on the device.
            if (_device.AsynchronousServiceExists(UploadFaultContextParamServiceID))
            {
                _device.StopAsynchronousDeviceService(UploadFaultContextParamServiceID);
            }
        }
    }
}
