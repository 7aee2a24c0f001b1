/*
 * Enables EditTopologyDialog only when modification is allowed and the device is not synchronized
 * or online, and disables it otherwise. It also copies the online state into the DataVisualization
 * enabled attribute.
 */
using System;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace AtsBasicParameterManager.FunctionHandlers
{
  public class MyDeviceFunctionHandler : DeviceFunctionsHandler
  {
    private IAttribute _deviceVisualizationStateAtb;
   
    public MyDeviceFunctionHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
    {
    }
    
    public override void InitializeHandler()
    {
      try
      {
        base.InitializeHandler();
        // Set after base initialization. The overrides below pass null instead of naming
        // functions.
        ListOfFunctions = new[] { "EditTopologyDialog" };
        _deviceVisualizationStateAtb = GetExtraDataParameterManagerPort()?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DataVisualization|ATB#enabled");
      }
      catch (Exception ex)
      {
      }
    }

    protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
    {
      try
      {
        // Requires the exact value "NO". A null SynchronizationAttribute gives null, which is not
        // "NO", so the function is disabled.
        if (isAllowModification && SynchronizationAttribute?.AsString() == "NO")
        {
          EnableFunctions(null);
        }
        else
        {
          DisableFunctions(null);
        }
      }
      catch (Exception ex)
      {
      }
    }

    protected override void UpdateFunctionsOnSynchronization(bool isOnline)
    {
      try
      {
        base.UpdateFunctionsOnSynchronization(isOnline);
        // The online flag is written to the DataVisualization attribute before the function is
        // enabled or disabled.
        _deviceVisualizationStateAtb?.ChangeFrom(this, isOnline, true);
       
        // The == false test holds only for a non-null attribute that reads false. A null attribute
        // therefore does not block enabling while offline.
        if (isOnline || AllowModificationAttribute?.AsBoolean() == false)
        {
          DisableFunctions(null);
        }
        else
        {
          EnableFunctions(null);
        }
      }
      catch (Exception ex)
      {
      }
    }
  }
}
