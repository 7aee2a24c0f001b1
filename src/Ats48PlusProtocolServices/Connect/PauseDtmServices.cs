namespace Ats48PlusProtocolServices.Connect
{
    using System.Collections.Generic;
    using RENLAVO.SysDev.Architecture;
    using ArchitectureLayer.Services;
    using ATS48PlusServicesCommon;
    using ArchitectureLayer.Architecture.Attributes;
    using RENLAVO.SysDev.System;

    /// <summary>
    /// class for DTM Services pause
    /// </summary>
    [DefaultService(true)]
    public class PauseDtmServices : PauseConnectService
    {
        private readonly IDeviceBrick _currentDevice;
        /// <summary>
        /// Initializes a new instance of the <see cref="PauseDtmServices" /> class.
        /// </summary>
        /// <param name="serviceOwner">Service Owner</param>
        public PauseDtmServices(IServiceOwner serviceOwner)
            : base(((serviceOwner as IDeviceBrick)?.ParentDevice as SystemDeviceBrick) as ArchitectureLayer.Architecture.IArchitectureElement)
        {
            this._currentDevice = serviceOwner as IDeviceBrick;
            this.Id = "PauseDtmServices";
        }

        /// <summary>
        /// Pauses the service.
        /// </summary>
        /// <param name="serviceId">The ServiceId.</param>
        /// <returns>Returns true if service is paused else false.</returns>
        private bool PauseService(string serviceId)
        {
            bool returnValue = false;
            // Only running services are paused, so services that are already stopped are not
            // reported as paused.
            if (this.kernel.ServicesManager.IsRunning(serviceId))
            {
                this.kernel.ServicesManager.Pause(serviceId);
                returnValue = true;
            }

            return returnValue;
        }

        /// <summary>
        /// Does the execute.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        protected override object[] DoExecute(params object[] arguments)
        {
            List<string> pauseservices = new List<string>();
            if (this._currentDevice != null)
            {
                if (this.kernel?.ServicesManager != null)
                {
                    foreach (string serviceId in Ats480PlusServiceConstants.ServicesToPauseAndContinue)
                    {
                        // Only services that exist on this device and were actually paused are
                        // listed, so only these are returned to the caller.
                        if (this._currentDevice.AsynchronousServiceExists(serviceId) && this.PauseService(serviceId))
                        {
                            pauseservices.Add(serviceId);
                        }
                    }
                }
            }
            /* Calling base execute method after PauseService() is because of proper sequencing of service execution
               so that all attributes will be restored at the end*/
            base.DoExecute(arguments);


            // Returns the list of services paused here, which is empty when the device or the
            // services manager is missing.
            return new object[] { pauseservices };
        }
    }
}
