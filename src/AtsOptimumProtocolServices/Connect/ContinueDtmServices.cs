/*
 * Resumes, after a pause, the asynchronous services from the pause-and-continue list that were
 * running, then delegates to the base continue-connect service. The first argument is expected to
 * be the list of running service ids, as PauseDtmServices returns it. Each listed service that
 * exists on the owning device, or on a sub-device, is continued through the kernel's services
 * manager. The base step runs whenever the kernel is set, even if the argument is missing or
 * resuming threw.
 */
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using AtsOptimumDtmConstants;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;
using System;
using System.Collections.Generic;

namespace AtsOptimumProtocolServices.Connect
{
  [DefaultService(true)]
  public class ContinueDtmServices : ContinueConnectService
  {
    private readonly IDeviceBrick _currentDevice;

    /// <summary>
    /// The base service is built on the owner's parent device, while this class keeps the owner
    /// itself for service lookups. A non-device owner gives a null parent and a null field.
    /// </summary>
    public ContinueDtmServices(IServiceOwner serviceOwner) : base((serviceOwner as IDeviceBrick)?.ParentDevice)
    {
      _currentDevice = serviceOwner as IDeviceBrick;
      Id = "ContinueDtmServices";
    }

    protected override object[] DoExecute(params object[] arguments)
    {
      object[] returnValue = null;
      try
      {
        if (arguments != null && arguments.Length > 0)
        {
          if (kernel != null && arguments[0] is List<String> runningServices)
          {
            foreach (var serviceToPauseAndContinue in AtsOptimumDtmConstants.CommonServicesConstants.ServicesToPauseAndContinue)
            {
              if (runningServices.Contains(serviceToPauseAndContinue))
              {
                if (_currentDevice != null)
                {
                  if (_currentDevice.AsynchronousServiceExists(serviceToPauseAndContinue))
                  {
                    kernel.ServicesManager.Continue(serviceToPauseAndContinue);
                  }
                  else
                  {
                    // Continue is called once per matching sub-device, so one id can be continued
                    // several times when several sub-devices host it.
                    foreach (var subDevice in _currentDevice.SubDevices.Values)
                    {
                      if (subDevice != null && subDevice.AsynchronousServiceExists(serviceToPauseAndContinue))
                      {
                        kernel.ServicesManager.Continue(serviceToPauseAndContinue);
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      catch(Exception)
      {
      }

      // Without a kernel the result is null; otherwise it is whatever the base continue step
      // returns.
      if (kernel != null)
      {
        returnValue = base.DoExecute(arguments);
      }

      return returnValue;
    }
  }
}
