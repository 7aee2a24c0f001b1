/*
 * Pauses the running asynchronous services from the pause-and-continue list, then delegates to the
 * base pause-connect service. The result's only element is the list of paused ids that live on the
 * owning device, which is the argument ContinueDtmServices expects for resuming them. Each listed
 * id that the kernel reports as running is paused. Without a kernel nothing is paused and an empty
 * list is returned.
 */
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;
using System;
using System.Collections.Generic;

namespace AtsOptimumProtocolServices.Connect
{
  [DefaultService(true)]
  public class PauseDtmServices : PauseConnectService
  {
    private readonly IDeviceBrick _currentDevice;

    /// <summary>
    /// The base service gets the owner's parent as a SystemDeviceBrick; a parent of any other type
    /// gives it null.
    /// </summary>
    public PauseDtmServices(IServiceOwner serviceOwner) : base((serviceOwner as IDeviceBrick)?.ParentDevice as SystemDeviceBrick)
    {
      _currentDevice = serviceOwner as IDeviceBrick;
      Id = "PauseDtmServices";
    }

    protected override object[] DoExecute(params object[] arguments)
    {
      object[] returnValue = new object[] { };
      try
      {
        var serviceList = new List<string>();
        if (kernel != null)
        {
          if (_currentDevice != null && kernel.ServicesManager != null)
          {
            foreach(var serviceToPauseAndContinue in AtsOptimumDtmConstants.CommonServicesConstants.ServicesToPauseAndContinue)
            {
              if (PauseService(serviceToPauseAndContinue))
              {
                if (_currentDevice.AsynchronousServiceExists(serviceToPauseAndContinue))
                {
                  serviceList.Add(serviceToPauseAndContinue);
                }
                else
                {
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

          // The base pause runs whenever the kernel is set, after the listed services are handled.
          // Its result is not returned.
          base.DoExecute(arguments);
        }
        
        // An exception leaves the empty array, not an array holding a list.
        returnValue = new object[] { serviceList };
      }
      catch (Exception)
      {
      }

      return returnValue;
    }

    /// <summary>
    /// Pauses the service only if the services manager reports it as running, and returns whether
    /// it did. DoExecute checks ServicesManager for null before any call here.
    /// </summary>
    private bool PauseService(string serviceId)
    {
      bool result = false;
      if(kernel != null && kernel.ServicesManager.IsRunning(serviceId))
      {
        kernel.ServicesManager.Pause(serviceId);
        result = true;
      }

      return result;
    }
  }
}
