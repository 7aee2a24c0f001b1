/*
 * Runs the same preset update as PresetParameterHandler, but reads the ModbusTCPIOAdvanceProfile
 * and drive protocol attributes from the IOScanningConfiguration configuration instead of
 * IOScanningConfigurationEmb.
 */
using ParametersManager.Architecture;
using RENLAVO.SysDev.Architecture;

namespace AtsOptimumSketchViewBusiness.ProtocolsAndDeviceProfiles
{
   public class PresetParameterAdvancedHandler : PresetParameterHandler
   {
      public PresetParameterAdvancedHandler(ParametersManagerBrick pmBrick, IDeviceBrick deviceBrick) : base(pmBrick, deviceBrick)
      {
      }

      protected override string ModbusTcpIoProfilePath => "MDL#DeviceParameters|CFG#IOScanningConfiguration|PRM#ModbusTCPIOAdvanceProfile|ATB#Value";
      protected override string DriveProtocolPath => "MDL#DeviceParameters|CFG#IOScanningConfiguration|PRM#DriveProtocol|ATB#Value";
   }
}
