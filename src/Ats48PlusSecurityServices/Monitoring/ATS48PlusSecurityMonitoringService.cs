/*
 * Runs as a background loop that, on each step, reads the security policy entries from the device
 * parameter model and hands them to the UploadSecurityServices service. It passes true as a second
 * argument, which that service treats as a watchdog check. The constructor picks up the parameter
 * manager port and sets the loop's wait time. Each step then builds the list of entries named by
 * the port and runs the upload service synchronously.
 */
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using System;
using System.Collections.Generic;
using System.Linq;
using CommonParameterTemplates;
using Ats48PlusParameterManager;
namespace Ats48PlusSecurityServices.Monitoring
{
    public class ATS48PlusSecurityMonitoringService : AsynchronousServiceLoop
    {
        private readonly IDeviceBrick _deviceBrickInstance;
        private readonly AtlasParametersManagerPort _ats48PlusParameterManagerPort;
        private const string ServiceId = "ATS48PlusSecurityMonitoringService";
        private const string SubServiceId = "UploadSecurityServices";
        private const string SecurityConfiguration = "SecurityPolicyConfiguration";

        public ATS48PlusSecurityMonitoringService(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            _deviceBrickInstance = serviceOwner;
            // The cast yields null when the manager is another port type; the entry lookup then
            // returns null and the upload service receives a null list, which it leaves alone.
            _ats48PlusParameterManagerPort = _deviceBrickInstance.ParametersManager as AtlasParametersManagerPort;
            ChangeWaitTime(12500);
        }
        public override bool BeforeRun(params object[] arguments)
        {
            return true;
        }
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            return new object[] { true };
        }

        protected override void DoOneStep()
        {
            try
            {
                // Exceptions from a step are caught and dropped here, so none propagates out of
                // DoOneStep.
                ExecuteSecurityService();
            }
            catch (Exception Ex)
            {
            }
        }

        private void ExecuteSecurityService()
        {
            if (_deviceBrickInstance != null && _deviceBrickInstance.SynchronousServiceExists(SubServiceId))
            {
                var securityParameter = GetSecurityPolicyCustomParameters();
                _deviceBrickInstance.ExecuteSynchronousDeviceService(SubServiceId, new object[] { securityParameter, true });
            }
        }

        private List<CALSecurityPolicyParameters> GetSecurityPolicyCustomParameters()
        {
            var manager = _ats48PlusParameterManagerPort;
            if (manager == null)
                return null;

            var securityParameterNamesGetter = manager.GetSecurityParams;
            if (securityParameterNamesGetter == null)
                return null;

            // Each name maps to one entry, or to null when any lookup step fails or the parameter
            // is of another type; null entries stay in the list and the upload service skips them.
            var result = securityParameterNamesGetter.Select(securityParamId => (manager as ParametersManagerPort)
               ?.GetModel("DeviceParameters")?.GetConfiguration(SecurityConfiguration)?.GetParameter(securityParamId) as CALSecurityPolicyParameters);
            if (result == null)
                return null;

            return result.ToList();
        }

        private CALSecurityPolicyParameters GetSecurityParameter(string securityParamId)
        {
            return (_ats48PlusParameterManagerPort as ParametersManagerPort)?.GetModel("DeviceParameters")?.GetConfiguration(SecurityConfiguration)?.GetParameter(securityParamId) as CALSecurityPolicyParameters;
        }
    }
}
