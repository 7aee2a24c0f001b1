/*
 * After a drive connection, this service moves the environment's connection status through
 * Synchronized, clears local forcing, ends the listed device services and any open protocol
 * session, re-enables modification, and refreshes read-only and gating-off state. It then leaves
 * the status at Timeout or Synchronizing. Every step needs the kernel, the environment parameter
 * model found under a domain-prefixed key, and the protocols manager taken from the owner; if any
 * of them is missing, DoExecute does nothing. Exceptions are swallowed and an empty array is
 * returned in every case.
 */
using System;
using ArchitectureLayer.Services;
using ArchitectureLayer.Utilities.Services;
using AtsBasicDtmConstants;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using KernelInterfaces.Architecture;
using ParametersManager.Valorizations.Attributes;
using CommonParametersManager;

namespace AtsBasicProtocolServices.Connect
{
    public class AfterSynchroDriveService : SynchronousService
    {
        #region Fields

        /// <summary>
        /// Null when the owner is not an IDeviceBrick, which also leaves _protocolsManager null.
        /// UpdateGatingOffParameters dereferences this field without a check, which is only sound
        /// because it runs only after _protocolsManager was found non-null.
        /// </summary>
        private readonly IDeviceBrick _currnetDeviceBrick;
        private readonly IProtocolsManagerPort _protocolsManager;
        private const string ServiceId = "AfterConnectedMode";

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serviceOwner"></param>
        public AfterSynchroDriveService(IServiceOwner serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            _currnetDeviceBrick = serviceOwner as IDeviceBrick;
            _protocolsManager = _currnetDeviceBrick?.ProtocolsManager;
        }

        #endregion

        #region Services Handlings

        /// <summary>
        /// Overides the execute services
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            try
            {
                if (kernel != null)
                {
                    // Prefixing with the kernel's domain id selects the environment parameter
                    // model of this kernel's own domain.
                    var key = kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
                    var envPmBrick =
                        kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(key);
                    if (envPmBrick != null && _protocolsManager != null)
                    {
                        var connectParam =
                            envPmBrick.GetElement(
                                "MDL#Environment|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value") as IAttribute;

                        if (connectParam != null)
                        {
                            // While the cleanup below runs, the status reads Synchronized, unless
                            // a timeout is already active.
                            if (!_protocolsManager.IsInTimeout())
                                connectParam.ChangeFrom(this, Convert.ToUInt32(InterfaceState.Synchronized));
                            UpdateForceLocalState(envPmBrick);
                            StopRunningServices();
                            UpdateAllowModificationState(envPmBrick);
                            UpdateGatingOffParameters(envPmBrick);

                            // The timeout is checked again after the cleanup, so a timeout raised
                            // during those steps still ends as Timeout.
                            if (_protocolsManager.IsInTimeout())
                                connectParam.ChangeFrom(this, (uint) InterfaceState.Timeout);
                            else
                                connectParam.ChangeFrom(this, (uint) InterfaceState.Synchronizing);
                        }
                    }
                }
            }
            catch (Exception)
            {
                //Ignore
            }
            return new object[0];
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Always refreshes the read-only state of the parameters first. It clears the two running
        /// flags and updates gating-off status only when both attributes exist and at least one is
        /// true. With MotorRunning true and CurrentInjection false, both become false and the
        /// status is updated; with both false, the status update is skipped.
        /// </summary>
        private void UpdateGatingOffParameters(ParametersManager.Architecture.ParametersManagerBrick envPmBrick)
        {
            if (envPmBrick != null)
            {
                var motorOrDCBrakePm = envPmBrick.GetElement("MDL#Environment|CFG#DeviceStates|PRM#MotorRunning|ATB#value") as IAttribute;
                var dCInjParamPm = envPmBrick.GetElement("MDL#Environment|CFG#DeviceStates|PRM#CurrentInjection|ATB#value") as IAttribute;
                var gatingOffUpdater = _currnetDeviceBrick.ParametersManager as IDtmParametersManagerPort;
                if (gatingOffUpdater != null)
                {
                    gatingOffUpdater.UpdateReadOnlyPropertyOfParameters();
                    if (motorOrDCBrakePm != null && dCInjParamPm != null && (motorOrDCBrakePm.AsBoolean() || dCInjParamPm.AsBoolean()))
                    {
                        motorOrDCBrakePm.ChangeFrom(this, false);
                        dCInjParamPm.ChangeFrom(this, false);
                        gatingOffUpdater.UpdateGattingOffStatus();
                    }
                }
            }
        }

        private void StopRunningServices()
        {
            if (_currnetDeviceBrick != null)
            {
                // Names in the shared list that the brick has no service for are skipped, so the
                // list may hold more services than this device supports.
                foreach (var serviceName in AtsBasicDtmConstants.CommonServicesConstants.ServicesToStartAndStop)
                {
                    if (_currnetDeviceBrick.SynchronousServiceExists(serviceName))
                        _currnetDeviceBrick.EndSynchronousDeviceService(serviceName);
                }
                // The session is closed only when a protocol is active.
                if (_protocolsManager?.GetActiveProtocol() != null)
                    _protocolsManager.ExecuteCommunicationService("CloseSession", null);
            }
        }

        private void UpdateAllowModificationState(ParametersManager.Architecture.ParametersManagerBrick envPmBrick)
        {
            var allowModification =
                envPmBrick?.GetElement("MDL#Environment|CFG#ApplicativeStates|ATB#AllowModification") as IAttribute;
            // A null kernel counts as not Maintenance, so the flag is still turned back on. A
            // Maintenance user leaves it unchanged, and a value that is already true is not
            // rewritten.
            if ((kernel == null || kernel.UserLevel != UserLevel.Maintenance) && allowModification != null && !allowModification.AsBoolean())
            {
                allowModification.ChangeFrom(this, true);
            }
        }

        private void UpdateForceLocalState(ParametersManager.Architecture.ParametersManagerBrick envPmBrick)
        {
            var forceLocalParam =
                envPmBrick?.GetElement("MDL#Environment|CFG#ATVCommandState|PRM#State_LocalForcingActive|ATB#command.state") as IAttribute;
            // Cleared only when currently true, so no change is raised for a value that is already
            // false.
            if (forceLocalParam != null && forceLocalParam.AsBoolean())
                forceLocalParam.ChangeFrom(this, false);
        }

        #endregion
    }
}
