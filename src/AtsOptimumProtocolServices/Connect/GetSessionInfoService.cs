/*
 * Polls the device for session information, with a wait time of 2500 between steps, and mirrors
 * the result into the root device's AllowModification attribute. The constructor resolves the
 * protocols manager and, through the root device's extra-data parameters manager, the
 * AllowModification and EditingMode attributes. DoOneStep calls the GetSessionInfo communication
 * service and reads a bool from the second result slot. A false value, or editing mode off, clears
 * AllowModification. Otherwise the attribute is set back to true unless the user level is System.
 */
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using System;
using Service = ArchitectureLayer.Services.Service;

namespace AtsOptimumProtocolServices.Connect
{
  [DefaultService(true)]
  public class GetSessionInfoService : AsynchronousServiceLoop
  {
    public GetSessionInfoService(IDeviceBrick serviceOwner)
      : base(ServiceId, serviceOwner)
    {
      if (serviceOwner != null)
      {
        _protocolsManager = serviceOwner.ProtocolsManager;
        IDeviceBrick rootDevice = GetRootDevice(serviceOwner);
        if (rootDevice != null)
        {
          _editingModeAttribute = rootDevice.ExtraDataParametersManager.GetElement(EditingModePath) as IAttribute;
          _allowModification = rootDevice.ExtraDataParametersManager.GetElement(AllowModificationPath) as IAttribute;
        }
      }
    }

    public override object[] AfterRun(bool interupted, params object[] arguments)
    {
      return new object[] { true };
    }

    public override bool BeforeRun(params object[] arguments)
    {
      ChangeWaitTime(2500);

      return true;
    }

    /// <summary>
    /// Walks parent links upward and stops when the parent is null or is the element itself, so a
    /// self-parented root does not loop. An exception mid-walk returns the last device reached.
    /// </summary>
    protected IDeviceBrick GetRootDevice(IDeviceBrick deviceBrick)
    {
      IDeviceBrick currentElement = deviceBrick;
      try
      {
        while (currentElement.ParentDevice != null && currentElement.ParentDevice != currentElement)
        {
          currentElement = currentElement.ParentDevice;
        }
      }
      catch (Exception)
      {
      }

      return currentElement;
    }

    protected override void DoOneStep()
    {
      try
      {
        // Steps are skipped while the protocols manager is in timeout, which leaves the attribute
        // unchanged.
        if (_protocolsManager != null && !_protocolsManager.IsInTimeout())
        {
          var result = _protocolsManager.ExecuteCommunicationService("GetSessionInfo");
          // For example, a result of { x, false } clears AllowModification. A non-bool second
          // slot, or fewer than two entries, changes nothing.
          if (null != result && result.Length >= 2)
          {
            bool allowModif;
            object res = result[1];
            if (res is bool res1)
            {
              allowModif = res1;
              if (_allowModification != null)
              {
                // A missing editing-mode attribute yields null, which is not equal to false, so in
                // that case only the session flag decides.
                if ((allowModif == false) || (_editingModeAttribute?.AsBoolean() == false))
                {
                  _allowModification.ChangeFrom(this, false);
                }
                else
                {
                  // True is written only when the attribute is currently false, so a write happens
                  // only on a transition. For a System-level user the attribute is never
                  // re-enabled here.
                  if ((kernel?.UserLevel != KernelInterfaces.Architecture.UserLevel.System) && (!_allowModification.AsBoolean()))
                  {
                    _allowModification.ChangeFrom(this, true);
                  }
                }
              }
            }
          }
        }
      }
      catch (Exception)
      {
      }
    }

    public const string AllowModificationPath = "MDL#Environment|CFG#ApplicativeStates|ATB#AllowModification";
    public const string EditingModePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#EditingMode";
    private readonly IProtocolsManagerPort _protocolsManager;
    private readonly IAttribute _allowModification;
    private readonly IAttribute _editingModeAttribute;
    private const string ServiceId = "GetSessionInfoService";
  }
}
