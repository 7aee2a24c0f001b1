/*
 * Synchronous wrapper that starts the GetSessionInfoService loop on the owning device in DoExecute
 * and stops it in EndExecute, so the polling lasts as long as this service is executing.
 */
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;
using KernelInterfaces.Architecture;
using ParametersManager.Architecture;

namespace Ats48PlusProtocolServices.Connect
{
    public class GetSessionInfoServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {
        private const string ServiceId = "GetSessionInfoServiceManager";
        private const string GetSessionInfoServiceId = "GetSessionInfoService";
        private readonly IDeviceBrick _device;

        public GetSessionInfoServiceLauncher(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            _device = serviceOwner;
        }

        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result)
        {
            // No behavior change on end of the session info service execution.
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // Start GetSessionInfo service (AsynchronousServiceLoop)
            var executeResult = _device.ExecuteAsynchronousDeviceService(GetSessionInfoServiceId, this, null);
            // Whatever the device returns when starting the loop is handed back as the only result
            // element; this service is passed as the launcher.
            return new object[] { executeResult };
        }

        public override void EndExecute()
        {
            // Stop GetSessionInfo service
            if (_device.AsynchronousServiceExists(GetSessionInfoServiceId))
            {
                // The existence check avoids asking the device to stop a loop it does not have.
                _device.StopAsynchronousDeviceService(GetSessionInfoServiceId);
            }
        }
    }
}
