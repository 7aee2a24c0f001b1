/*
 * Runs as the "AfterConnectedMode" synchronous service of a device brick. When the kernel exists,
 * it finds the domain's environment parameter model and, if it holds the ConnexionStatus
 * attribute, steps the drive through a fixed sequence: write status 3 unless the protocol manager
 * is in timeout, clear forced-local command state, end the listed synchronous services, close the
 * session, grant modification rights to non-expert users, then reset motor-running and
 * current-injection flags. Last, it writes status 4 on timeout or 0 otherwise. Any exception is
 * swallowed.
 */
using System;
using ArchitectureLayer.Services;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;
using RENLAVO.ProtMgr.Architecture;
using AtsOptimumDtmConstants;
using CommonParametersManager;

namespace AtsOptimumProtocolServices.Connect
{
    public class AfterSynchroDriveService : SynchronousService
    {
        private readonly IDeviceBrick _currnetDeviceBrick;
        private readonly IProtocolsManagerPort _protocolsManager;
        private const string ServiceId = "AfterConnectedMode";
        public AfterSynchroDriveService(IServiceOwner serviceOwner) : base(ServiceId, serviceOwner)
        {
            // An owner that is not an IDeviceBrick leaves both fields null. DoExecute then skips
            // the whole sequence but still reports true.
            _currnetDeviceBrick = serviceOwner as IDeviceBrick;
            _protocolsManager = _currnetDeviceBrick?.ProtocolsManager;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            var opeartionResult = false;
            try
            {
                // The result is true whenever the kernel exists and nothing throws, even if the
                // model or the status attribute is missing. It stays false only when the kernel is
                // null or an exception escapes.
                if (kernel != null)
                {
                    // The element id is built from the kernel's domain id, so a domain "D1" looks
                    // up "D1#SystemDeviceModule#...ParameterModel".
                    string environemntStateBrickName = $"{kernel.DomainId}#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
                    var envPmBrick = kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(environemntStateBrickName);
                    if (envPmBrick != null && _protocolsManager != null)
                    {
                        var connexionStatus = envPmBrick.GetElement(
                            "MDL#Environment|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value") as IAttribute;
                        if (connexionStatus != null)
                        {
                            // Timeout is checked here and again after the teardown steps. The
                            // second check runs after CloseSession has been issued, so the final
                            // status reflects the state at the end.
                            if (!_protocolsManager.IsInTimeout())
                            {
                                // The value is passed as a uint, like the later 4u and 0u
                                // literals.
                                connexionStatus.ChangeFrom(this, Convert.ToUInt32(3), true);
                            }

                            UpdateForceLocalState(envPmBrick);
                            StopRunningServices();
                            UpdateAllowModificationState(envPmBrick);
                            UpdateGatingOffParameters(envPmBrick);
                            if (_protocolsManager.IsInTimeout())
                            {
                                connexionStatus.ChangeFrom(this, 4u, true);
                            }
                            else
                            {
                                connexionStatus.ChangeFrom(this, 0u, true);
                            }
                        }
                    }

                    opeartionResult = true;
                }
            }
            catch (Exception ex)
            {

            }

            return new object[] { opeartionResult };
        }

        /// <summary>
        /// Read-only flags are refreshed whenever the parameters manager implements
        /// IDtmParametersManagerPort. Both flags are forced to false only when both attributes
        /// exist and at least one is true. For example, motor running true and injection false
        /// writes false to both, then refreshes gating-off status.
        /// </summary>
        private void UpdateGatingOffParameters(ParametersManager.Architecture.ParametersManagerBrick envPmBrick)
        {
            if (envPmBrick != null)
            {
                var motorRun =
                    envPmBrick.GetElement(
                         "MDL#Environment|CFG#DeviceStates|PRM#MotorRunning|ATB#value") as IAttribute;
                var currInject =
                    envPmBrick.GetElement(
                        "MDL#Environment|CFG#DeviceStates|PRM#CurrentInjection|ATB#value") as IAttribute;
                if (_currnetDeviceBrick.ParametersManager is IDtmParametersManagerPort parametersManagerPort)
                {
                    parametersManagerPort.UpdateReadOnlyPropertyOfParameters();
                    if (motorRun != null && currInject != null)
                    {
                        if (motorRun.AsBoolean() || currInject.AsBoolean())
                        {
                            motorRun.ChangeFrom(this, false, true);
                            currInject.ChangeFrom(this, false, true);
                            parametersManagerPort.UpdateGattingOffStatus();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each listed name, the service is ended on the device itself if it exists there. Only
        /// otherwise is every sub-device checked, and the service is ended on each sub-device that
        /// has it. End results are discarded.
        /// </summary>
        private void StopRunningServices()
        {
            if (_currnetDeviceBrick != null)
            {
                foreach (var serviceName in AtsOptimumDtmConstants.CommonServicesConstants.ServicesToStartAndStop)
                {
                    if (_currnetDeviceBrick.SynchronousServiceExists(serviceName))
                    {
                        _ = _currnetDeviceBrick.EndSynchronousDeviceService(serviceName);
                    }
                    else
                    {
                        foreach (var subDeviceBrick in _currnetDeviceBrick.SubDevices.Values)
                        {
                            if (subDeviceBrick.SynchronousServiceExists(serviceName))
                            {
                                _ = subDeviceBrick.EndSynchronousDeviceService(serviceName);
                            }
                        }
                    }
                }

                // CloseSession is sent only when a protocol is active.
                if (_protocolsManager?.GetActiveProtocol() != null)
                {
                    _ = _protocolsManager.ExecuteCommunicationService("CloseSession", null);
                }
            }
        }

        private void UpdateAllowModificationState(ParametersManager.Architecture.ParametersManagerBrick envPmBrick)
        {
            var allowModAttr = envPmBrick?.GetElement("MDL#Environment|CFG#ApplicativeStates|ATB#AllowModification") as IAttribute;
            // With a null kernel, UserLevel compares as not Expert, so the attribute is still set.
            // The attribute is written only when it is currently false.
            if (kernel?.UserLevel != KernelInterfaces.Architecture.UserLevel.Expert && allowModAttr != null && !allowModAttr.AsBoolean())
            {
                allowModAttr.ChangeFrom(this, true, true);
            }
        }

        private void UpdateForceLocalState(ParametersManager.Architecture.ParametersManagerBrick envPmBrick)
        {
            var localForceState = envPmBrick?.GetElement(
                "MDL#Environment|CFG#ATVCommandState|PRM#State_LocalForcingActive|ATB#command.state") as IAttribute;
            // Writes only when forced-local is currently active, so an inactive state generates no
            // change.
            if (localForceState != null && localForceState.AsBoolean())
            {
                localForceState.ChangeFrom(this, false, true);
            }
        }
    }
}
