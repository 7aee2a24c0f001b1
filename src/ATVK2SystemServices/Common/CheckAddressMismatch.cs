using System;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace ATVK2SystemServices.Common
{
  /// <summary>
  /// Checks for data consistency between the local device
  /// connections and after connecting to the device
  /// </summary>
  [DefaultService(true)]
  public class CheckAddressMismatch : SynchronousService
  {
    /// <summary>
    /// Identifier service.
    /// </summary>
    private const string ServiceId = "CheckAddressMismatch";

    /// <summary>
    /// Service identifier.
    /// </summary>
    private const string SubServiceId = "CheckAddressMismatchDrive";

    /// <summary>
    /// The system device.
    /// </summary>
    private readonly SystemDeviceBrick _systemDevice;

    /// <summary>
    /// The system device.
    /// </summary>
    private readonly IDeviceBrick _deviceBrick;

    /// <summary>
    /// Initializes a new instance of the <see cref="CheckAddressMismatch" /> class.
    /// </summary>
    /// <param name="serviceOwner">The Owner.</param>
    public CheckAddressMismatch(IDeviceBrick serviceOwner)
      : base(ServiceId, serviceOwner)
    {
      // Holds the owner only when it is a DeviceBrick; otherwise null is passed to the handler.
      this._deviceBrick = serviceOwner as DeviceBrick;
      this._systemDevice = serviceOwner as SystemDeviceBrick;
    }

    /// <summary>
    /// Does the execute.
    /// </summary>
    /// <param name="arguments">The arguments.</param>
    /// <returns>devicevalue</returns>
    protected override object[] DoExecute(params object[] arguments)
    {
      object[] arg = new object[] { true };

      try
      {
        if (arguments != null && arguments.Length > 0)
        {
          // A SystemDeviceBrick argument means an option board comparison, and the method returns
          // straight away.
          if (arguments[0] is SystemDeviceBrick systemDeviceBrick)
          {
            OptionBoardDataHandler optionBoardDataHandler = new OptionBoardDataHandler(this._deviceBrick, systemDeviceBrick);
            bool isOptionCardChanged = optionBoardDataHandler.CheckForCommunicationSettings();
            arg = new object[] { isOptionCardChanged };
            return arg;
          }
        }

        // Sub-devices are checked only for this device type once the topology exists; otherwise
        // the result is true.
        if (this._systemDevice.IsPS3FDT() && this._systemDevice.TopologyCreated)
        {
          arg = new object[] { true };
          if (this._systemDevice?.SubDevices != null && this._systemDevice.SubDevices.Count > 0)
          {
            foreach (IDeviceBrick device in this._systemDevice.SubDevices.Values)
            {
              if (device.SynchronousServiceExists(SubServiceId))
              {
                // Each sub-device overwrites the result, so the last one decides; an empty result
                // array throws and the result then stays at its last value.
                object[] result = device.ExecuteSynchronousDeviceService(SubServiceId, this._systemDevice);
                arg[0] = result[0];
              }
            }
          }
        }
      }
      catch (Exception)
      {
      }

      return arg;
    }
  }
}
