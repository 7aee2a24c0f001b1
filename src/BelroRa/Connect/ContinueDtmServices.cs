/*
 * Resumes selected paused asynchronous services of the owning device, then hands over to the
 * inherited continue-connect behaviour, which is built on the owner's parent device rather than on
 * the owner itself.
 */
using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;
using BriraTix.ServiceHelper;

namespace BelroRa.Connect
{
    [DefaultService(true)]
        public class ContinueDtmServices :ContinueConnectService 
        {
        private const string ServiceId = "ContinueDtmServices";

        private readonly IDeviceBrick _currentDevice;

        private readonly IDeviceBrick _systemDevice;

        /// <summary>
        /// The base service works on the parent of the owning device. Id is then replaced with this
        /// class's own identifier.
        /// </summary>
        public ContinueDtmServices(IServiceOwner serviceOwner) : base((serviceOwner as IDeviceBrick).ParentDevice as IArchitectureElement)
        {
            _currentDevice = serviceOwner as IDeviceBrick;
            _systemDevice = _currentDevice?.ParentDevice;
            Id = ServiceId;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // arguments[0] must be a List<string> naming the services to resume; any other value
            // goes straight to the base call.
            var value = arguments != null && arguments.Length != 0 ? arguments[0] : null;
            if (value != null)
            {
                var servicesList = arguments[0] as List<string>;
                if (servicesList != null)
                {
                    if (_currentDevice != null)
                    {
                        var serviceMgr = kernel?.ServicesManager;
                        if (serviceMgr != null && servicesList != null)
                        {

                            // A service is continued only if it is in
                            // ServicesConstants.ServicesToPauseAndContinue, exists on the current
                            // device and is named in the list. Other names in the list are
                            // ignored.
                            foreach (var postConnectService in ServicesConstants.ServicesToPauseAndContinue)
                            {
                                if (_currentDevice.AsynchronousServiceExists(postConnectService) &&
                                    servicesList.Contains(postConnectService))
                                {
                                    kernel.ServicesManager.Continue(postConnectService);
                                }
                            }
                        }
                    }
                }

            }

            // The base DoExecute runs after the resumes and receives the same arguments.
            return base.DoExecute(arguments);
        }
    }
}
