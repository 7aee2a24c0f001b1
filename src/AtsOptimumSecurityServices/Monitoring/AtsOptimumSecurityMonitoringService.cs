/*
 * Reads the security policy parameters from the parameters manager and hands them to
 * UploadSecurityServices in watchdog mode, so device values are compared with the model without
 * rewriting it. Each DoOneStep builds the parameter list from the security parameter ids and
 * passes it on, and the launcher in this folder starts and stops the service.
 */
using ArchitectureLayer.Services;
using CommonParameterTemplates;
using RENLAVO.SysDev.Architecture;
using CommonParametersManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtsOptimumSecurityServices.Monitoring
{    
    public class AtsOptimumSecurityMonitoringService : AsynchronousServiceLoop
    {
        private readonly IDeviceBrick _deviceBrickInstance;
        private readonly IDtmParametersManagerPort _atsOptimumParameterManagerPort;


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceOwner">SDU instance</param>
        public AtsOptimumSecurityMonitoringService(IDeviceBrick serviceOwner) : base("AtsOptimumSecurityMonitoringService", serviceOwner)
        {
            _deviceBrickInstance = serviceOwner;
            // Null when the parameters manager is not an IDtmParametersManagerPort; every step
            // then yields a null list and the upload skips it.
            _atsOptimumParameterManagerPort = _deviceBrickInstance.ParametersManager as IDtmParametersManagerPort;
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
            // Exceptions are swallowed, so a failing step never propagates out of DoOneStep.
            try
            {
                ExecuteSecurityService();
            }
            catch (Exception)
            {
                //ignored
            }
        }

        private void ExecuteSecurityService()
        {
            if (_deviceBrickInstance != null && _deviceBrickInstance.SynchronousServiceExists("UploadSecurityServices"))
            {
                var securityPolicyCustomParameters = GetSecurityPolicyCustomParameters();
                // The trailing true lands in arguments[1] as a bool, which UploadSecurityServices
                // treats as watchdog mode: a mismatch only sets the state flag and the model is
                // left unchanged.
                _deviceBrickInstance.ExecuteSynchronousDeviceService("UploadSecurityServices", securityPolicyCustomParameters, true);
            }
        }


        private List<CALSecurityPolicyParameters> GetSecurityPolicyCustomParameters()
        {
            // Maps each id to its parameter in the DeviceParameters / SecurityPolicyConfiguration
            // model. An id that is missing or not a CALSecurityPolicyParameters becomes a null
            // entry, which the upload skips. The whole chain returns null when the port or its id
            // list is null.
            return _atsOptimumParameterManagerPort?
                .GetSecurityParams?
                .Select(securityParamId => _atsOptimumParameterManagerPort?.GetModel("DeviceParameters")?
                    .GetConfiguration("SecurityPolicyConfiguration")?.GetParameter(securityParamId) as CALSecurityPolicyParameters)
                .ToList();
        }

        private CALSecurityPolicyParameters GetSecurityPolicyCustomParameters(string securityParamId)
        {
            return _atsOptimumParameterManagerPort?.GetModel("DeviceParameters")?
                .GetConfiguration("SecurityPolicyConfiguration")?.GetParameter(securityParamId) as CALSecurityPolicyParameters;
        }
    }
}
