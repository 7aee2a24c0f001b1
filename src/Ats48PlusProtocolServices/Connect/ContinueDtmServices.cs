/*
 * Continues a connection by resuming selected asynchronous services of the current device and then
 * running the inherited ContinueConnectService step.
 */
using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using KernelInterfaces.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Parameters;
using ATS48PlusServicesCommon;
using RENLAVO.SysDev.System;

namespace Ats48PlusProtocolServices.Connect
{
    [DefaultService(true)]
    public class ContinueDtmServices : ContinueConnectService
    {
        private readonly IDeviceBrick _currentDevice;

        /// <summary>
        /// The base service is built for the owner's parent device. This class keeps the owner
        /// itself to check which services exist, and then overrides the Id set by the base.
        /// </summary>
        public ContinueDtmServices(IServiceOwner serviceOwner) : base((serviceOwner as IDeviceBrick)?.ParentDevice as IArchitectureElement)
        {
            _currentDevice = serviceOwner as IDeviceBrick;
            this.Id = "ContinueDtmServices";
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // A service is continued only when it is in ServicesToPauseAndContinue, exists as an
            // asynchronous service on the device and appears in the passed list. A missing or
            // non-List first argument skips this loop, and the base step still runs.
            if(arguments != null && arguments.Length > 0)
            {
                var excludedServices = arguments[0] as List<string>;
                if (excludedServices != null)
                {
                    foreach (var serviceName in Ats480PlusServiceConstants.ServicesToPauseAndContinue)
                    {
                        if (_currentDevice?.AsynchronousServiceExists(serviceName) == true && excludedServices.Contains(serviceName))
                        {
                            kernel?.ServicesManager?.Continue(serviceName);
                        }
                    }
                }

            }

            return base.DoExecute(arguments);
        }
    }
}
