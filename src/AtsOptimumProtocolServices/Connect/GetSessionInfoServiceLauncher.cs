/*
 * Synchronous wrapper that starts the owning device's asynchronous GetSessionInfoService, passing
 * itself as launcher, and returns the start call's result in a one-element array. EndExecute stops
 * that service if it exists. Exceptions are swallowed, so a failed start returns an empty array.
 */
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using System;

namespace AtsOptimumProtocolServices.Connect
{
  public class GetSessionInfoServiceLauncher : SynchronousService, IAsynchronousServiceLauncher
  {
    private readonly IDeviceBrick _device;

    public GetSessionInfoServiceLauncher(IDeviceBrick serviceOwner)
      : base(ServiceId, serviceOwner)
    {
      _device = serviceOwner;
    }

    public override void EndExecute()
    {
      try
      {
        if (_device.AsynchronousServiceExists(GetSessionInfoServiceId))
        {
          _device.StopAsynchronousDeviceService(GetSessionInfoServiceId);
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Completion notifications from the launched loop are ignored.
    /// </summary>
    public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result)
    {
    }

    protected override object[] DoExecute(params object[] arguments)
    {
      object[] returnValue = new object[] { };
      try
      {
        var result = _device.ExecuteAsynchronousDeviceService(GetSessionInfoServiceId, this);
        returnValue = new object[] { result };
      }
      catch (Exception)
      {
      }

      return returnValue;
    }

    #region Private attributes
    private const string ServiceId = "GetSessionInfoServiceManager";
    private const string GetSessionInfoServiceId = "GetSessionInfoService";
    #endregion
  }
}
