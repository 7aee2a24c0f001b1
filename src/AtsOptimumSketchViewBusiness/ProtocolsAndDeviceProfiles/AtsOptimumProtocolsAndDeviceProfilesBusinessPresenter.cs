/*
 * Embedded variant of the profile presenter. Its profile, info and EIP paths point at the
 * IOScanningConfigurationEmb configuration, and it keeps the base labels and the TTOB hold-up
 * parameter.
 */
using CommonDtmPresenter.Ethernet.Settings;
using ParametersManager.Valorizations.Parameters;

namespace AtsOptimumSketchViewBusiness.ProtocolsAndDeviceProfiles
{
   public class AtsOptimumProtocolsAndDeviceProfilesBusinessPresenter : AtsOptimumBaseProtocolsAndDeviceProfilesBusinessPresenter
   {
      protected override string EthernetProfilePath => "MDL#DeviceParameters|CFG#IOScanningConfigurationEmb|PRM#EthernetProfilePath|ATB#Value";

      protected override string ModbusTcpioProfilePath => "MDL#DeviceParameters|CFG#IOScanningConfigurationEmb|PRM#ModbusTCPIOProfile|ATB#Value";
      protected override string ProfileInfoPath => "MDL#DeviceParameters|CFG#IOScanningConfigurationEmb|PRM#TCPProfileInfoEmb|ATB#Value";
      protected override string EIPInfoPath => "MDL#DeviceParameters|CFG#{0}|PRM#EIPProfileInfoEmb|ATB#Value";

      /// <summary>
      /// A new handler per request applies presets from the embedded paths, with GetProfileName
      /// picking each parameter's profile attribute.
      /// </summary>
      protected override void UpdatePresetParameters(string profileId)
      {
         var presetParameterHandler = new PresetParameterHandler(DevicePm, DeviceBrick);
         presetParameterHandler.UpdatePresetParameter(GetProfileName, profileId);
      }

      public override string GetIOScanningConfiguration()
      {
         return "IOScanningConfigurationEmb";
      }

   }
}
