/*
 * Pauses a fixed list of services around a device before running the base pause behaviour. For
 * each id in ServicesToPauseAndContinue that is running, the service is paused; if the device
 * itself owns it as an asynchronous service the id is recorded, otherwise it is continued again
 * for each sub-device that owns it. The result is the list of ids paused for the device itself.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;
using AtvK2DtmConstants;

namespace AtvK2ProtocolServices.Connect
{
    // BZ5598631 - Inverter not Available: Not Available during Continue Service after Lexium 32 Server lost connection [Start]
    /// <summary>
    /// Service to Pause Services
    /// </summary>
    [DefaultService(true)]
    public class PauseDtmServices : PauseConnectService
    {
        #region Variable 
        /// <summary>
        /// The owner as a device brick; the base class instead receives that device's parent as a
        /// SystemDeviceBrick.
        /// </summary>
        private readonly IDeviceBrick _currentDevice;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serviceOwner">Service owner element.</param>.
        public PauseDtmServices(IServiceOwner serviceOwner) : base(((serviceOwner as IDeviceBrick)?.ParentDevice as SystemDeviceBrick))
        {
            _currentDevice = serviceOwner as IDeviceBrick;
            // Set after the base constructor, so it replaces any id the base assigned.
            Id = "PauseDtmServices";
        }
        #endregion Constructor

        #region Methods
        /// <summary>
        /// Execute service.
        /// </summary>
        /// <param name="arguments">Event arguments.</param>
        /// <returns>Execution state.</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            object[] result = { };
            try
            {
                List<string> pausedServices = new List<string>();
                if (_currentDevice != null)
                {
                    if (kernel?.ServicesManager != null)
                    {
                        foreach (var service in CommonServicesConstants.ServicesToPauseAndContinue)
                        {        
                            // True only when the service was running and Pause was issued.
                            if (PauseService(service))
                            {
                                if (_currentDevice.AsynchronousServiceExists(service))
                                {
                                    pausedServices.Add(service);
                                }
                                else
                                {
                                    // A paused service owned by a sub-device rather than this
                                    // device is resumed, once per sub-device that owns it.
                                    foreach (var subDevice in _currentDevice.SubDevices.Values)
                                    {
                                        if (subDevice != null && subDevice.AsynchronousServiceExists(service))
                                        {
                                            kernel.ServicesManager.Continue(service);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The base pause runs even when the device or services manager is missing; its
                // result is not used.
                base.DoExecute(arguments);
                result = new object[] { pausedServices };
            }
            catch (Exception exception)
            {
                //Nothing to do
            }
            // On an exception the result is an empty array rather than a list.
            return result;
        }

        private bool PauseService(string serviceId)
        {
            var result = false;
            if (kernel != null && kernel.ServicesManager.IsRunning(serviceId))
            {
                kernel.ServicesManager.Pause(serviceId);
                result = true;
            }
            return result;
        }
        #endregion Methods
    }
    //BZ5598631 - Inverter not Available: Not Available during Continue Service after Lexium 32 Server lost connection [Start]
}
