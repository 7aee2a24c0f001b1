/*
 * Opens a drive session and starts the listed synchronous services. It marks ConnexionStatus as
 * Connecting, runs the device configuration state check and calls OpenSession. If the first result
 * slot is true, it initializes and executes each service on the device or, failing that, on its
 * sub-devices. It then writes the outcome into ConnexionStatus and returns it.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.Services;
using CommonDtmServices.Properties;
using CommonDtmShared.DeviceConfigurationCountersImpl;
using RENLAVO.FM.Architecture;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmServices.Connect
{
    public class BeforeSynchroDriveService : SynchronousService, IAsynchronousServiceLauncher
    {
        private readonly IDeviceBrick _currentDevice;
        private readonly IProtocolsManagerPort _protocolsManager;

        private const string ServiceId = "BeforeConnectedMode";

        public BeforeSynchroDriveService(IServiceOwner serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            _currentDevice = serviceOwner as IDeviceBrick;
            _protocolsManager = _currentDevice?.ProtocolsManager;
        }

        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result)
        {
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            bool connected = false;
            if (kernel != null)
            {
                string enviParameterModelPath = kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
                var envPmManager = kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(enviParameterModelPath);
                var connexionStatusAttribute = envPmManager?.GetElement("MDL#Environment|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value") as ParametersManager.Valorizations.Attributes.IAttribute;
                if (connexionStatusAttribute != null)
                {
                    connexionStatusAttribute.ChangeFrom(this, Convert.ToUInt32(EConnectionStatus.Connecting), true);
                    ushort driveComp = 0, activeDriveComp = 0, deviceComp = 0;
                    // The three counters are locals set to 0 and passed by value, so the utility
                    // receives zeros and nothing comes back through them.
                    DeviceConfigStateCounterUtility.CheckForDeviceConfigurationState(_currentDevice, driveComp, activeDriveComp, deviceComp);
                    // A null protocol manager gives a null result, which leaves connected false.
                    var result = _protocolsManager?.ExecuteCommunicationService("OpenSession");
					// A bool in the first slot counts as connected only when its value is
					// true.
					if (result != null && result.Length > 0 && result[0] is bool && (bool)result[0])
					{
	                    connected = true;
	                    if(_currentDevice != null)
	                    {
	                        foreach (var service in ServicesToStartAndStop)
	                        {
	                            // Falls back to the sub-devices both when the device lacks the
	                            // service and when its Init returns false. Each sub-device that
	                            // has the service and initializes it then runs it.
	                            if(_currentDevice.SynchronousServiceExists(service) && _currentDevice.InitSynchronousDeviceService(service))
	                            {
	                                _currentDevice.ExecuteSynchronousDeviceService(service);
	                            }
	                            else
	                            {
	                                foreach (var subDevice in _currentDevice.SubDevices.Values)
	                                {
	                                    if (subDevice.SynchronousServiceExists(service) && subDevice.InitSynchronousDeviceService(service))
	                                    {
	                                        subDevice.ExecuteSynchronousDeviceService(service);
	                                    }
	                                }
	                            }
	                        }
	                    }
					}
                    // Writes 1 on success and 0 on failure straight into the status attribute,
                    // replacing Connecting.
                    uint communicationResult = Convert.ToUInt32(connected);
                    connexionStatusAttribute.ChangeFrom(this, communicationResult, true);
                }
            }
            return new object[] { connected };
        }

        /// <summary>
        /// The base property has no value, so a derived class must override it. A null list throws
        /// once OpenSession succeeds, and since this method has no catch, the exception leaves
        /// DoExecute.
        /// </summary>
        protected virtual List<string> ServicesToStartAndStop { get; }
    }
}
