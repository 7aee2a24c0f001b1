/*
 * Gives a synchronous entry point to the asynchronous "DiagnosticService" on the same device.
 * DoExecute starts that service with this object as launcher and returns { true/false }, which
 * tells whether the start was accepted. EndExecute stops the service. Both methods check first
 * that the service exists and swallow every exception. A missing service or an error therefore
 * gives { false } from DoExecute and no effect from EndExecute.
 */
using RENLAVO.SysDev.Architecture;
using ArchitectureLayer.Services;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Architecture;
using System;


namespace CommonDtmFunctions.DiagnosticService
{
    public class DiagnosticServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
    {
        private readonly IDeviceBrick _deviceBrick;

        private const string ServiceId = "DiagnosticServiceLauncher";
        private const string DiagnosticServiceId = "DiagnosticService";

        /// <summary>
        /// Lets the launcher be registered under an id other than the default
        /// "DiagnosticServiceLauncher".
        /// </summary>
        public DiagnosticServiceLauncher(string serviceId, IDeviceBrick serviceOwner) :
            base(serviceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
        }

        public DiagnosticServiceLauncher(IDeviceBrick serviceOwner) :
            base(ServiceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
        }

        /// <summary>
        /// Ending the launcher also stops the asynchronous service it started.
        /// </summary>
        public override void EndExecute()
        {
            try
            {
                // stop launching service if original service is launched

                if (_deviceBrick.AsynchronousServiceExists(DiagnosticServiceId))
                {
                    _deviceBrick.StopAsynchronousDeviceService(DiagnosticServiceId);
                }
            }

            catch (Exception)
            {
                // do nothing
            }
        }

        /// <summary>
        /// Completion of the diagnostic service has no follow-up here.
        /// </summary>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result)
        {
            // do nothing
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // Stays false if the service is absent or the start throws.
            object[] returnValue = new object[] { false };

            try
            {
                if (_deviceBrick.AsynchronousServiceExists(DiagnosticServiceId))
                {
                    // Stores the bool that tells whether the asynchronous start was accepted. The
                    // service is started with no arguments.
                    returnValue[0] = _deviceBrick.ExecuteAsynchronousDeviceService(DiagnosticServiceId, this, null);
                }
            }

            catch (Exception)
            {
                // do nothing
            }

            return returnValue;
        }

    }
}
