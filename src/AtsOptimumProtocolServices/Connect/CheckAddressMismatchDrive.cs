/*
 * Default service that takes a system device brick as its first argument. It builds an
 * OptionBoardDataHandler for the owning device and that system device, and returns the end point
 * id from its communication-settings check as a one-element array. Null is returned for a missing
 * or wrongly typed argument, or when any exception is thrown.
 */
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using Ats48PlusSystemServices;
using RENLAVO.SysDev.Architecture;
using System;

namespace AtsOptimumProtocolServices.Connect
{
  [DefaultService(true)]
  public class CheckAddressMismatchDrive : SynchronousService, IAsynchronousServiceLauncher
  {
    private const string ServiceId = "CheckAddressMismatchDrive";
    private SystemDeviceBrick _systemDevice;
    private readonly IDeviceBrick _deviceBrick;

    public CheckAddressMismatchDrive(IServiceOwner serviceOwner) : base(ServiceId, serviceOwner)
    {
      // The cast is to the concrete DeviceBrick, so an owner of another IDeviceBrick type leaves
      // this field null.
      _deviceBrick = serviceOwner as DeviceBrick;
    }
    public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result)
    {
    }

    protected override object[] DoExecute(params object[] arguments)
    {
      object[] returnValue = null;
      try
      {
        if ((arguments != null) && (arguments.Length != 0))
        {
          if ((arguments[0] != null) && (arguments.Length != 0))
          {
            if ((arguments[0] as SystemDeviceBrick) is SystemDeviceBrick systemDevice)
            {
              var endPointId = new OptionBoardDataHandler(_deviceBrick, systemDevice).CheckForCommunicationSettings();
              returnValue = new object[] { endPointId };
            }
          }
        }
      }
      catch (Exception)
      {
      }
      return returnValue;
    }
  }
}
