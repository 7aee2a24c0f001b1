using System;
using System.Collections.Generic;
using RENLAVO.SysDev.Architecture;
using ArchitectureLayer.Services;
using CommonDtmServices.BaseTransferService;
using CommonParameterTemplates;
using ParametersManager.Architecture;
using CommonParametersManager;
using CommonDtmServices.BaseTransferService.Ethernet;

namespace AtsOptimumBaseProtocolService.Base
{
    public class ConfigurationTransferAtlasService : EthernetConfigurationTransferBase
    {
        protected IDtmParametersManagerPort AtsOptimumParameterManagerPort;

        /// <summary>The drive's security monitoring service, paused while a security service runs.</summary>
        protected virtual string SecurityMonitoringServiceId => "AtsOptimumSecurityMonitoringService";

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceId">The service id.</param>
        /// <param name="serviceOwner">The service owner.</param>
        public ConfigurationTransferAtlasService(string serviceId, IDeviceBrick serviceOwner) : base(serviceId, serviceOwner)
        {
            // Both fields stay null when the brick or its manager is not an
            // IDtmParametersManagerPort; later methods check for that.
            AtsOptimumParameterManagerPort = DeviceBrickInstance?.ParametersManager as IDtmParametersManagerPort;

            DeviceParameterModel = AtsOptimumParameterManagerPort?.GetModel("DeviceParameters");
        }

        /// <summary>
        /// Executes the security service.
        /// </summary>
        /// <param name="serviceId">The service id.</param>
        protected void ExecuteSecurityService(string serviceId)
        {
            // A missing service is skipped. A failure resumes the monitoring service and is
            // rethrown, so the transfer that called this reports it.
            try
            {
                if (DeviceBrickInstance != null && DeviceBrickInstance.SynchronousServiceExists(serviceId))
                {
                    // The monitoring service is paused here and, unless the service fails,
                    // resumed only in EndExecuteSecurityService, so every call to this method must
                    // be paired with a call to that one, or monitoring stays paused.
                    PauseSecurityWatchDogService(SecurityMonitoringServiceId);
                    List<CALSecurityPolicyParameters> arg1 = GetSecurityPolicyCustomParameters();
                    
                    DeviceBrickInstance.ExecuteSynchronousDeviceService(serviceId, new object[] { arg1 });
                }
            }
            catch (Exception)
            {
                ResumeSecurityWatchDogService(SecurityMonitoringServiceId);
                throw;
            }
        }

        /// <summary>
        /// Ends the execute security service.
        /// </summary>
        /// <param name="serviceId">The service id.</param>
        protected void EndExecuteSecurityService(string serviceId, params object[] args)
        {
            try
            {
                if (DeviceBrickInstance != null && DeviceBrickInstance.SynchronousServiceExists(serviceId                ))
                {
                    DeviceBrickInstance.EndSynchronousDeviceService(serviceId, args);
                    // Resume runs only after the device service has ended, and only if the service
                    // exists on the device; if EndSynchronousDeviceService throws, the catch
                    // resumes monitoring.
                    ResumeSecurityWatchDogService(SecurityMonitoringServiceId);
                }
            }
            catch (Exception)
            {
                ResumeSecurityWatchDogService(SecurityMonitoringServiceId);
            }
        }

        /// <summary>
        /// Gets the security policy custom parameters.
        /// </summary>
        /// <returns></returns>
        private List<CALSecurityPolicyParameters> GetSecurityPolicyCustomParameters()
        {
            List<CALSecurityPolicyParameters> argSecurityList = new List<CALSecurityPolicyParameters>();

            if (AtsOptimumParameterManagerPort?.GetSecurityParams != null)
            {
                foreach (string paramName in AtsOptimumParameterManagerPort.GetSecurityParams)
                {
                    // Parameters are looked up by name in the "SecurityPolicyConfiguration" group;
                    // names that are missing or of another type are skipped, so the list can be
                    // shorter than GetSecurityParams or empty.
                    CALSecurityPolicyParameters argSecurity = DeviceParameterModel.GetConfiguration("SecurityPolicyConfiguration")?.
                    GetParameter(paramName) as CALSecurityPolicyParameters;
                    if (argSecurity != null)
                    {
                        argSecurityList.Add(argSecurity);
                    }

                }
            }

            return argSecurityList;
        }

        /// <summary>
        /// Pause security watch dog service
        /// </summary>
        /// <param name="serviceId"></param>
        private void PauseSecurityWatchDogService(string serviceId)
        {
            // Pausing only a registered, running service leaves a stopped or unregistered monitor
            // untouched.
            if(kernel.ServicesManager.AsynchronousServiceRegistered(serviceId)
                && kernel.ServicesManager.IsRunning(serviceId))
            {
                kernel.ServicesManager.Pause(serviceId);
            }
        }

        /// <summary>
        /// Resume security watch dog service.
        /// </summary>
        /// <param name="serviceId"></param>
        private void ResumeSecurityWatchDogService(string serviceId)
        {
            // Unlike pausing, this does not check IsRunning, so Continue is called for any
            // registered service, including one that was never paused.
            if (kernel.ServicesManager.AsynchronousServiceRegistered(serviceId))
            {
                kernel.ServicesManager.Continue(serviceId);
            }
        }
    }
}
