/*
 * Opens a communication session with the drive and, on success, starts a fixed list of synchronous
 * services on the device or its sub-devices. Progress is reported through the ConnexionStatus
 * attribute in the system device's extra-data parameter model: in progress first, then succeeded
 * or failed. Two private helpers read a drive identification value from the root device's Topology
 * model and send an option-card counter name to the DtmSutService asynchronous service, with this
 * class acting as the launcher.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.Services;
using ATS48PlusServicesCommon;
using CommonDtmShared.Common;
using CommonDtmShared.DeviceConfigurationCountersImpl;
using DeviceConfigurationCountersImpl = CommonDtmShared.DeviceConfigurationCountersImpl;
using KernelInterfaces.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.ProtMgr.Architecture;

namespace Ats48PlusProtocolServices.Connect
{
    public class BeforeSynchroDriveService : SynchronousService, IAsynchronousServiceLauncher
    {
        private const string ServiceId = "BeforeConnectedMode";
        /// <summary>
        /// Values written to the ConnexionStatus attribute: 0 for failure, 1 for success, 2 while
        /// the session is being opened.
        /// </summary>
        private const uint ConnectionFailed = 0;
        private const uint ConnectionSucceeded = 1;
        private const uint ConnectionInProgress = 2;
        private readonly IDeviceBrick _currentDevice;
        private readonly IProtocolsManagerPort _protocolsManager;
        private readonly IDeviceBrick _systemDeviceBrick;
        public BeforeSynchroDriveService(IServiceOwner serviceOwner) : base(ServiceId, serviceOwner)
        {
            // If the owner is not a device brick, every dependent field is null. OpenSession then
            // never succeeds, so DoExecute reports failure.
            _currentDevice = serviceOwner as IDeviceBrick;
            _protocolsManager = _currentDevice?.ProtocolsManager;
           // The as-cast leaves this null unless the root device is a SystemDeviceBrick. In that
           // case GetIdentificationParameter returns 0 and SutOptionCardCounter skips its service
           // call.
           _systemDeviceBrick = _currentDevice?.GetRootDevice() as SystemDeviceBrick;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            bool executeResult = false;
            IAttribute presentCurrentApplicativeState = null;
            try
            {
                // The status attribute is looked up inside the extra-data model named by this
                // domain-based path. If either lookup fails, every status update below is skipped
                // through the null-conditional calls.
                var commonExtraModelIdPath = kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
                // Check if commonExtraModelId is exist or not.
                presentCurrentApplicativeState = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(commonExtraModelIdPath)?.GetElement("MDL#Environment|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value") as IAttribute;

                // Before starting connection, set the connection status value to IN PROGRESS
                presentCurrentApplicativeState?.ChangeFrom(this, ConnectionInProgress, true);
                // checking identification parameters of device and updating in extra data
                ushort numberOfDc = 0x0000;
                ushort numberOfCom = 0x0000;
                ushort numberOfSut = 0x0000;
               // Runs the configuration-state check for the current device before the session is
               // opened, with all three counters starting at 0.
               DeviceConfigurationCountersImpl.DeviceConfigStateCounterUtility.CheckForDeviceConfigurationState(_currentDevice, numberOfDc, numberOfCom, numberOfSut);

                // A missing protocols manager yields null here, so executeResult stays false.
                // Otherwise the first result element is read as the success flag.
                var result = _protocolsManager?.ExecuteCommunicationService("OpenSession", null);
                if (result != null && (bool)result[0])
                {
                    executeResult = true;

                    // For each name in ServicesToStartAndStop the device itself is tried first.
                    // Only when the service is missing there or fails to initialise is each
                    // sub-device tried, and every sub-device that has and initialises it runs it.
                    if (_currentDevice != null)
                    {
                        // Started all services
                        // Also executing before getting a card (Case of communication card)
                        // -> Because in the case of a card, the architectures are not created.
                        foreach (var serviceName in Ats480PlusServiceConstants.ServicesToStartAndStop)
                        {
                            // Service starting on device
                            if (_currentDevice.SynchronousServiceExists(serviceName) && _currentDevice.InitSynchronousDeviceService(serviceName))
                            {
                                _currentDevice.ExecuteSynchronousDeviceService(serviceName);
                            }
                            else
                            {
                                foreach (var bus in _currentDevice.SubDevices.Values)
                                {
                                    if (bus.SynchronousServiceExists(serviceName) && bus.InitSynchronousDeviceService(serviceName))
                                    {
                                        bus.ExecuteSynchronousDeviceService(serviceName);
                                    }
                                }
                            }
                        }
                    }
                }

                // For example, OpenSession returning true moves the status from 2 to 1; any other
                // outcome moves it to 0.
                var nextValue = executeResult ? ConnectionSucceeded : ConnectionFailed;
                presentCurrentApplicativeState?.ChangeFrom(this, nextValue, true);
            }
            catch (Exception)
            {
                executeResult = false;
                presentCurrentApplicativeState?.ChangeFrom(this, ConnectionFailed, true);
            }

            // Any exception is swallowed, so the caller only sees false and the status is set to
            // failed.
            return new object[] { executeResult };
        }

        /// <summary>
        /// Walks Topology, System_New, Drive_New and Drive_Identification on the root device and
        /// parses the attribute named by code as a ushort. Any missing step returns 0. So does any
        /// text that is not a whole number from 0 to 65535, since TryParse writes 0 on failure; for
        /// example "67" gives 67 and "70000" gives 0.
        /// </summary>
        private ushort GetIdentificationParameter(string code)
        {
            var deviceParameterModel = _systemDeviceBrick?.ParametersManager?.GetModel("Topology");
            var ramConfiguration = deviceParameterModel?.GetConfiguration("System_New")?.GetSubConfiguration("Drive_New");
            var driveIdentificationParameter = ramConfiguration?.GetParameter("Drive_Identification");
            ushort characteristic = 0;
            var attribute = driveIdentificationParameter?.GetAttribute(code);
            if (attribute != null)
            {
                ushort.TryParse(attribute.AsString(), out characteristic);
            }
            return characteristic;
        }

        /// <summary>
        /// Does nothing unless the root device has DtmSutService. It sends a three-entry list with
        /// the OptionCardList command; only the first entry is ever set, from the class read from
        /// Drive_O1CG, so a class of 0 sends three empty strings.
        /// </summary>
        private void SutOptionCardCounter()
        {
            var characteristic = GetIdentificationParameter("Drive_O1CG");

            if (_systemDeviceBrick != null && _systemDeviceBrick.AsynchronousServiceExists("DtmSutService"))
            {
                var result = new List<string> { string.Empty, string.Empty, string.Empty};
                if (characteristic > 0)
                {
                    switch (characteristic)
                    {
                        // class = 'E'
                        case 69:
                            result[0] = "I/OCardCounter";
                            break;

                        // class = 'C'
                        case 67:
                            result[0] = "CommunicationCardCounter";
                            break;

                        // class = 'S'
                        case 83:
                            result[0] = "SafetyCardCounter";
                            break;

                        // Any other non-zero class, for example 70, is reported under the generic
                        // option-card counter.
                        default:
                            result[0] = "OtherOptionCardCounter";
                            break;
                    }
                }

                _systemDeviceBrick.ExecuteAsynchronousDeviceService("DtmSutService", this, "OptionCardList", result);
            }
        }
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result)
        {
        }
    }
}
