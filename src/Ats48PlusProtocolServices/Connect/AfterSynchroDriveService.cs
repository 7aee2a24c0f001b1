/*
 * Runs after a connection to the drive is synchronised and brings the environment parameter model
 * back into a consistent state. It finds the environment ParametersManagerBrick under the kernel
 * domain and writes the ConnexionStatus attribute three times: 3 at the start when the protocols
 * manager is not in timeout, then 4 or 0 at the end depending on the timeout state. Between those
 * writes it clears local forcing, ends the listed synchronous services and closes the session,
 * grants modification rights and resets the gating-off flags. Any exception is swallowed, and the
 * result is always an empty array.
 */
using System;
using ArchitectureLayer.Services;
using ATS48PlusServicesCommon;
using CommonDtmShared;
using CommonParametersManager;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using KernelInterfaces.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace Ats48PlusProtocolServices.Connect
{
  public class AfterSynchroDriveService : SynchronousService
  {
    /// <summary>
    /// Service id passed to the base constructor.
    /// </summary>
    private const string ServiceId = "AfterConnectedMode";
    /// <summary>
    /// Both fields come from the owner and stay null when the owner is not an IDeviceBrick.
    /// </summary>
    private readonly IDeviceBrick _currnetDeviceBrick;
    private readonly IProtocolsManagerPort _protocolsManager;

    public AfterSynchroDriveService(IServiceOwner serviceOwner) : base(ServiceId, serviceOwner)
    {
      _currnetDeviceBrick = serviceOwner as IDeviceBrick;
      _protocolsManager = _currnetDeviceBrick?.ProtocolsManager;
    }

    protected override object[] DoExecute(params object[] arguments)
    {
      try
      {
        // Element path of the system device's parameter model, prefixed with the kernel domain id.
        var elementPathId = kernel.DomainId + "#SystemDeviceModule#" +
                            "SystemDeviceModule.CD.ExtraData.ParameterModel";

        var envPmBrick = kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(elementPathId);

        if (envPmBrick != null)
        {
          var connectionStatus = envPmBrick.GetElement("MDL#Environment|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value") as IAttribute;

          // With a null protocols manager, IsInTimeout() lifts to null and the comparison with
          // true is false, so the status is left alone.
          if (!_protocolsManager?.IsInTimeout() == true && connectionStatus != null)
          {
            // The status written at the start; the final value is written after the updates below.
            connectionStatus.ChangeFrom(this, Convert.ToUInt32(3), true);
          }

          UpdateForceLocalState(envPmBrick);
          StopRunningServices();

          UpdateAllowModificationState(envPmBrick);

          //Sets the gating off attributes.
          UpdateGatingOffParameters(envPmBrick);

          // Timeout is read again here, so a timeout that began during the steps above selects 4
          // rather than 0.
          if (_protocolsManager?.IsInTimeout() == true)
          {
            connectionStatus?.ChangeFrom(this, 4U, true);
          }
          else
          {
            connectionStatus?.ChangeFrom(this, 0U, true);
          }
        }
      }
      catch (Exception)
      {
        // suppressed intentionally
      }

      return new object[] {};
    }

    private void UpdateGatingOffParameters(ParametersManager.Architecture.ParametersManagerBrick envPmBrick)
    {
      var motorRunning = envPmBrick.GetElement("MDL#Environment|CFG#DeviceStates|PRM#MotorRunning|ATB#value") as
        IAttribute;
      var currentInjection = envPmBrick.GetElement("MDL#Environment|CFG#DeviceStates|PRM#CurrentInjection|ATB#value") as
        IAttribute;

      // Read-only properties are refreshed only when the owner's parameters manager implements
      // IDtmParametersManagerPort.
      if (_currnetDeviceBrick.ParametersManager is IDtmParametersManagerPort parametersManager)
      {
        parametersManager.UpdateReadOnlyPropertyOfParameters();

        if (motorRunning != null && currentInjection != null)
        {
          // The gating-off status update runs only when at least one flag was true, and both flags
          // are then reset to false.
          if (motorRunning.AsBoolean() || currentInjection.AsBoolean())
          {
            motorRunning.ChangeFrom(this, false, true);
            currentInjection.ChangeFrom(this, false, true);
            parametersManager.UpdateGattingOffStatus();
          }
        }
      }
    }

    private void StopRunningServices()
    {
      if (_currnetDeviceBrick != null)
      {
        // Each listed service is ended on the owner when it exists there; only if it does not are
        // the sub-devices searched, and every sub-device that has it ends it.
        foreach (var serviceToEnd in Ats480PlusServiceConstants.ServicesToStartAndStop)
        {
          if (_currnetDeviceBrick.SynchronousServiceExists(serviceToEnd))
          {
            _currnetDeviceBrick.EndSynchronousDeviceService(serviceToEnd);
          }
          else
          {
            foreach (IDeviceBrick subDeviceBrick in _currnetDeviceBrick.SubDevices.Values)
              if (subDeviceBrick.SynchronousServiceExists(serviceToEnd))
              {
                subDeviceBrick.EndSynchronousDeviceService(serviceToEnd);
              }
          }
        }

        // CloseSession is sent only while a protocol is active.
        if (_protocolsManager?.GetActiveProtocol() != null)
        {
          _protocolsManager.ExecuteCommunicationService("CloseSession", null);
        }
      }
    }

    private void UpdateAllowModificationState(ParametersManager.Architecture.ParametersManagerBrick envPmBrick)
    {
      var allowModificationAttribute =
        envPmBrick.GetElement("MDL#Environment|CFG#ApplicativeStates|ATB#AllowModification") as IAttribute;

      // Only non-configurator users get AllowModification switched on, and only when it is
      // currently false.
      if (kernel.UserLevel != UserLevel.Configurator &&
          allowModificationAttribute != null &&
          allowModificationAttribute.AsBoolean() == false)
      {
        allowModificationAttribute.ChangeFrom(this, true, true);
      }
    }

    private void UpdateForceLocalState(ParametersManager.Architecture.ParametersManagerBrick envPmBrick)
    {
      var localForceActive = envPmBrick.GetElement("MDL#Environment|CFG#ATVCommandState|PRM#State_LocalForcingActive|ATB#command.state") as
        IAttribute;

      if (localForceActive != null && localForceActive.AsBoolean())
      {
        localForceActive.ChangeFrom(this, false, true);
      }
    }
  }
}
