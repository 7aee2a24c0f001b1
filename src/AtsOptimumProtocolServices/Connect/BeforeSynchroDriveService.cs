/*
 * Runs the steps that come before connected mode. It sets the environment model's connection
 * status attribute to Connecting, refreshes the device configuration counters, asks the protocols
 * manager to open a session and, if that succeeds, initialises and executes each synchronous
 * service in the start-and-stop list. Each service runs on the owning device, or on every
 * sub-device that has it when the device itself lacks it. The status then ends at Connected or
 * Disconnected. The connected flag is returned as a one-element array, and it is false when the
 * kernel, the status attribute or the device is missing.
 */
using System;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using RENLAVO.ProtMgr.Architecture;
using CommonDtmShared.DeviceConfigurationCountersImpl;
using ParametersManager.Valorizations.Attributes;
using AtsOptimumDtmConstants;
using KernelInterfaces;

namespace AtsOptimumProtocolServices.Connect
{
  public class BeforeSynchroDriveService : SynchronousService, IAsynchronousServiceLauncher
  {
    public BeforeSynchroDriveService(IServiceOwner serviceOwner)
      : base(ServiceId, serviceOwner)
    {
      // An owner that is not a device brick leaves both fields null. DoExecute then leaves the
      // status untouched and returns { false }.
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
        string modelPath = kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        ParametersManager.Architecture.ParametersManagerBrick pmb = kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(modelPath);
        IAttribute connectionStatusAttribute = pmb?.GetElement("MDL#Environment|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value") as IAttribute;
        if (connectionStatusAttribute != null && _currentDevice != null)
        {
          connectionStatusAttribute.ChangeFrom(this, (uint)KernelEnums.DeviceConnexionStatus.Connecting);
          ushort deviceCount = 0;
          ushort moduleCount = 0;
          ushort optionBoardCount = 0;
          DeviceConfigStateCounterUtility.CheckForDeviceConfigurationState(_currentDevice, ref deviceCount, ref moduleCount, ref optionBoardCount);
          // A null protocols manager gives a null result, which counts as a failed session, so the
          // status ends at Disconnected.
          object[] serviceResult = _protocolsManager?.ExecuteCommunicationService("OpenSession", null);
          // The first result must be a bool whose value is true for the device to count as
          // connected.
          if (null != serviceResult && serviceResult.Length > 0 && serviceResult[0] is bool && (bool)serviceResult[0])
          {
            connected = true;
            // The device's own service takes precedence. Sub-devices are searched only when the
            // device lacks the service, and then every sub-device that has it runs it.
            foreach (string serviceToStart in AtsOptimumDtmConstants.CommonServicesConstants.ServicesToStartAndStop)
            {
              if (_currentDevice.SynchronousServiceExists(serviceToStart))
              {
                // Execution follows only if initialisation reports success; a failed
                // initialisation skips that service without any error.
                if (_currentDevice.InitSynchronousDeviceService(serviceToStart, new object[] { }))
                  _currentDevice.ExecuteSynchronousDeviceService(serviceToStart, new object[] { });
              }
              else
              {
                foreach (IDeviceBrick subDevice in _currentDevice.SubDevices.Values)
                {
                  if (subDevice.SynchronousServiceExists(serviceToStart))
                  {
                    if (subDevice.InitSynchronousDeviceService(serviceToStart, new object[] { }))
                      subDevice.ExecuteSynchronousDeviceService(serviceToStart, new object[] { });
                  }
                }
              }
            }
          }

          // Without this second write the attribute would stay at the Connecting value set above.
          uint value = connected ? (uint)KernelEnums.DeviceConnexionStatus.Connected : (uint)KernelEnums.DeviceConnexionStatus.Disconnected;
          connectionStatusAttribute.ChangeFrom(this, value);
        }
      }

      return new object[] { connected };
    }

    private readonly IDeviceBrick _currentDevice;
    private readonly IProtocolsManagerPort _protocolsManager;
    private const string ServiceId = "BeforeConnectedMode";
  }
}
