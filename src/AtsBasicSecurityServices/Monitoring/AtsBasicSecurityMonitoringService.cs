/*
 * Runs a periodic loop that, on each step, reads the security policy parameter sets from the
 * parameter manager and hands them to the UploadSecurityServices synchronous service. The extra
 * true argument it passes puts that service in its watchdog mode, where it flags differences
 * between the device and the model instead of overwriting the model.
 */
using System.Collections.Generic;
using System.Linq;
using AtsBasicParameterManager;
using ArchitectureLayer.Services;
using CommonParameterTemplates;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;

namespace AtsBasicSecurityServices.Monitoring
{
    public class AtsBasicSecurityMonitoringService: AsynchronousServiceLoop
    {
        private const string ServiceId = "AtsBasicSecurityMonitoringService";

        private readonly IDeviceBrick _deviceBrickInstance;
        private readonly AtlasParametersManagerPort _atsBasicParameterManagerPort;
        private const string SubServiceId = "UploadSecurityServices";
        private const string SecurityConfiguration = "SecurityPolicyConfiguration";
        public AtsBasicSecurityMonitoringService(IDeviceBrick serviceOwner) : base(ServiceId,serviceOwner)
        {
            _deviceBrickInstance = serviceOwner;
            // Null when the owner's parameter manager is not an AtlasParametersManagerPort; the
            // parameter lookup then yields null and each step passes a null list.
            _atsBasicParameterManagerPort = _deviceBrickInstance.ParametersManager as AtlasParametersManagerPort;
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
                // Exceptions from a step are swallowed here so they do not propagate out of the
                // loop step.
                ExecuteSecurityService();
            }
            catch
            {
                // ignored
            }
        }
        /// <summary>
        /// Execute Security Service with the UploadSecurityServices sync service
        /// </summary>
        private void ExecuteSecurityService()
        {
            if (_deviceBrickInstance != null && _deviceBrickInstance.SynchronousServiceExists(SubServiceId)) 
                {
                    List<CALSecurityPolicyParameters> securityPparamList = GetSecurityPolicyCustomParameters();
                    _deviceBrickInstance.ExecuteSynchronousDeviceService(SubServiceId, securityPparamList, true);
                }
        }
        /// <summary>
        /// Get security parameters info CALSecurityPolicyParameters from parameter manager 
        /// </summary>
        /// <returns></returns>
        private List<CALSecurityPolicyParameters> GetSecurityPolicyCustomParameters()
        {
            // Each id from GetSecurityParams is looked up in the SecurityPolicyConfiguration of
            // the DeviceParameters model; an id that doesn't resolve to a
            // CALSecurityPolicyParameters becomes a null element, which the upload service skips,
            // and a missing port or id list gives a null result.
            return (_atsBasicParameterManagerPort?.GetSecurityParams?.Select(securityParamId => _atsBasicParameterManagerPort?.GetModel("DeviceParameters")?.GetConfiguration(SecurityConfiguration)?.GetParameter(securityParamId) as CALSecurityPolicyParameters))?.ToList();
        }
    }
}
