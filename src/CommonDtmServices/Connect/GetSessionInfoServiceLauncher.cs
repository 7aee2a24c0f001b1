/*
 * Starts GetSessionInfoService on the owning device when executed, passing itself as the launcher,
 * and stops it on EndExecute.
 */
using System;
using System.Diagnostics;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmServices.Connect
{
    public class GetSessionInfoServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {
        private readonly IDeviceBrick _device;
        private const string ServiceId = "GetSessionInfoServiceLauncher";
        private const string GetSessionInfoServiceId = "GetSessionInfoService";

        public GetSessionInfoServiceLauncher(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            _device = serviceOwner;
        }

        /// <summary>
        /// Stops the loop only if it is registered.
        /// </summary>
        public override void EndExecute()
        {
            try
            {
                if (_device.AsynchronousServiceExists(GetSessionInfoServiceId))
                {
                    _device.StopAsynchronousDeviceService(GetSessionInfoServiceId);
                }
            }
            catch (Exception e)
            {
                Debug.Assert(false, e.Message);
            }
        }

        /// <summary>
        /// The loop's completion is not acted on.
        /// </summary>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result)
        {
        }

        /// <summary>
        /// Returns an empty array if the launch throws and {launch result} otherwise, so callers
        /// that read slot 0 must check the length first.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            object[] executionResult = new object[] { };
            try
            {
                bool serviceResult = _device.ExecuteAsynchronousDeviceService(GetSessionInfoServiceId, this);
                executionResult = new object[] { serviceResult };
            }
            catch (Exception e)
            {
                Debug.Assert(false, e.Message);
            }

            return executionResult;
        }
    }
}
