using System;
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;
using System.Collections.Generic;
using AtvK2DtmConstants;
using ArchitectureLayer.Services;

namespace AtvK2ProtocolServices.Connect
{
    /// <summary>
    /// Restarts the Default services if they are suspended or paused.
    /// </summary>
    [DefaultService(enabled: true)]
    public class ContinueDtmServices : ContinueConnectService
    {
        private readonly IDeviceBrick _currentDevice;

        /// <summary>
        /// Initializes a new instance of <see cref="ContinueDtmServices"/> class.
        /// </summary>
        /// <param name="serviceOwner">Input parameter for <see cref="ContinueDtmServices"/> constructor.</param>
        public ContinueDtmServices(IServiceOwner serviceOwner)
            : base((serviceOwner as IDeviceBrick)?.ParentDevice as ArchitectureLayer.Architecture.IArchitectureElement)
        {
            _currentDevice = serviceOwner as IDeviceBrick;
            Id = "ContinueDtmServices";
        }

        /// <summary>
        /// This function is used to continue the paused services.
        /// </summary>
        /// <param name="arguments">Contains the collection of services that are required to be restarted.</param>
        protected override object[] DoExecute(params object[] arguments)
        {
            try
            {
                if (arguments != null && arguments.Length > 0)
                {
                    var services = arguments[0] as List<string>;
                    if (services != null)
                    {
                        // Only services in the shared pause list are resumed, and only if the
                        // caller also named them.
                        foreach (var serviceId in AtvK2DtmConstants.CommonServicesConstants.ServicesToPauseAndContinue)
                        {
                            if (services.Contains(serviceId) && kernel != null && _currentDevice != null)
                            {
                                // A service found on the device itself is resumed once. Otherwise
                                // it is resumed once for each sub device that has it, which can
                                // mean more than once.
                                if (_currentDevice.AsynchronousServiceExists(serviceId))
                                    kernel.ServicesManager.Continue(serviceId);
                                else
                                    foreach (var subDevice in _currentDevice.SubDevices.Values)
                                    {
                                        if (subDevice != null && subDevice.AsynchronousServiceExists(serviceId))
                                            kernel.ServicesManager.Continue(serviceId);
                                    }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // The base service runs even when the loop above threw.
            return base.DoExecute(arguments);
        }
    }
}
