/*
 * Tears down a drive session through the environment parameter model. It marks ConnexionStatus as
 * Connected while the link is up, clears the forced-local flag, ends the listed synchronous
 * services on the device or its sub-devices and closes the session. It then re-enables
 * modification for non-expert users and clears the motor-running and current-injection states. It
 * finishes by setting the status to CommunicationError when the protocol manager is in timeout and
 * NotConnected otherwise. Every step works on the same ParametersManagerBrick, found by a path
 * built from the kernel's domain id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ArchitectureLayer.Services;
using CommonParametersManager;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace CommonDtmServices.Connect
{
    public class AfterSynchroDriveService : SynchronousService
    {
        private readonly IDeviceBrick _currnetDeviceBrick;
        private readonly IProtocolsManagerPort _protocolsManager;

        private const string ServiceId = "AfterConnectedMode";

        public AfterSynchroDriveService(IServiceOwner serviceOwner) : base(ServiceId, serviceOwner)
        {
            // When the owner is not an IDeviceBrick both fields stay null, and DoExecute then
            // skips every state change because _protocolsManager is null.
            _currnetDeviceBrick = serviceOwner as IDeviceBrick;
            _protocolsManager = _currnetDeviceBrick?.ProtocolsManager;
        }

        /// <summary>
        /// Returns true whenever the kernel is present and nothing throws, even if the parameter
        /// model or the ConnexionStatus attribute was not found.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            var result = false;
            try
            {
                if (kernel != null)
                {
                    string enviParameterModelPath = kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
                    if (kernel.ElementsProvider.GetElement<ParametersManagerBrick>(enviParameterModelPath) is ParametersManagerBrick envPmBrick && _protocolsManager != null)
                    {
                        if (envPmBrick.GetElement("MDL#Environment|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value") is IAttribute connexionStatus)
                        {
                            if (!_protocolsManager.IsInTimeout())
                            {
                                connexionStatus.ChangeFrom(this, Convert.ToUInt32(EConnectionStatus.Connected), true);
                            }
                            //LocalForcingActive state is initiate only on the transition from not connected to connected
                            UpdateForceLocalState(envPmBrick);
                            //Stop all the running service
                            StopRunningServices();

                            UpdateAllowModificationState(envPmBrick);

                            UpdateGatingOffParameters(envPmBrick);

                            // The final status depends on the link state after the teardown. For
                            // example, a link that timed out during CloseSession ends as
                            // CommunicationError rather than NotConnected.
                            if (_protocolsManager.IsInTimeout())
                            {
                                connexionStatus.ChangeFrom(this, Convert.ToUInt32(EConnectionStatus.CommunicationError), true);
                            }
                            else
                            {
                                connexionStatus.ChangeFrom(this, Convert.ToUInt32(EConnectionStatus.NotConnected), true);
                            }
                        }
                    }
                    result = true;
                }
            }
            catch (Exception e)
            {
                Debug.Assert(false, e.Message);
            }
            return new object[] { result };
        }

        /// <summary>
        /// Refreshes the read-only flags whenever the parameters manager is an
        /// IDtmParametersManagerPort. It clears MotorRunning and CurrentInjection and calls
        /// UpdateGattingOffStatus only when either is true; for example, running false and
        /// injection true sets both to false and makes the call.
        /// </summary>
        protected virtual void UpdateGatingOffParameters(ParametersManagerBrick envPmBrick)
        {
            if (envPmBrick != null)
            {
                // if motor is running or current injection present apply the following actions then change the MotorRunning to false
                var motorRunning = envPmBrick.GetElement("MDL#Environment|CFG#DeviceStates|PRM#MotorRunning|ATB#value") as IAttribute;
                var currentInjection = envPmBrick.GetElement("MDL#Environment|CFG#DeviceStates|PRM#CurrentInjection|ATB#value") as IAttribute;

                if (_currnetDeviceBrick.ParametersManager is CommonParametersManager.IDtmParametersManagerPort dtmParametersManagerPort)
                {
                    dtmParametersManagerPort.UpdateReadOnlyPropertyOfParameters();

                    if (motorRunning != null && currentInjection != null)
                    {
                        if (motorRunning.AsBoolean() || currentInjection.AsBoolean())
                        {
                            motorRunning.ChangeFrom(this, false, true);
                            currentInjection.ChangeFrom(this, false, true);
                            dtmParametersManagerPort.UpdateGattingOffStatus();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each listed service, ends it on the device if it is registered there, and otherwise
        /// on every sub-device that has it. CloseSession is sent only when a protocol is active.
        /// </summary>
        private void StopRunningServices()
        {
            if (_currnetDeviceBrick != null)
            {
                // ServicesToStartAndStop has to be set before this runs: iterating a null list
                // throws, and the catch in DoExecute then skips every later step.
                foreach (string service in ServicesToStartAndStop)
                {
                    if (_currnetDeviceBrick.SynchronousServiceExists(service))
                    {
                        _currnetDeviceBrick.EndSynchronousDeviceService(service);
                    }
                    else
                    {
                        foreach (IDeviceBrick subDevice in _currnetDeviceBrick.SubDevices.Values)
                        {
                            if (subDevice.SynchronousServiceExists(service))
                            {
                                subDevice.EndSynchronousDeviceService(service);
                            }
                        }
                    }
                }

                if (_protocolsManager?.GetActiveProtocol() != null)
                {
                    _protocolsManager.ExecuteCommunicationService("CloseSession");
                }
            }
        }

        /// <summary>
        /// Sets AllowModification to true only for a non-expert user when it is currently false;
        /// for an expert the value is left as it is.
        /// </summary>
        private void UpdateAllowModificationState(ParametersManagerBrick envPmBrick)
        {
            var allowModificationState = envPmBrick?.GetElement("MDL#Environment|CFG#ApplicativeStates|ATB#AllowModification") as IAttribute;
            if (kernel?.UserLevel != KernelInterfaces.Architecture.UserLevel.Expert && allowModificationState != null && !allowModificationState.AsBoolean())
            {
                allowModificationState.ChangeFrom(this, true, true);
            }
        }

        /// <summary>
        /// Clears the forced-local flag only when it is set; a missing attribute is skipped.
        /// </summary>
        protected virtual void UpdateForceLocalState(ParametersManagerBrick envPmBrick)
        {
            IAttribute forceLocalState = envPmBrick?.GetElement("MDL#Environment|CFG#ATVCommandState|PRM#State_LocalForcingActive|ATB#command.state") as IAttribute;

            // rearm the forceLocalState
            if (forceLocalState != null && forceLocalState.AsBoolean())
            {
                forceLocalState.ChangeFrom(this, false, true);
            }
        }

        /// <summary>
        /// Settable and virtual so a derived class can supply the service ids; nothing in this
        /// class assigns it.
        /// </summary>
        protected virtual List<string> ServicesToStartAndStop { get; set; }
    }
}
