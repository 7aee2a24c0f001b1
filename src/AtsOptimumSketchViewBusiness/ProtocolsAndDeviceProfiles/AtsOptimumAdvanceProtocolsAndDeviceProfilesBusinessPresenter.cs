/*
 * Advanced variant of the profile presenter. Its paths point at the IOScanningConfiguration and
 * RAM configurations, and the hold-up time is read from TOUT. Its profile labels end in Opt, so
 * preset values are taken from attributes with those names.
 */
using ParametersManager.Valorizations.Parameters;

namespace AtsOptimumSketchViewBusiness.ProtocolsAndDeviceProfiles
{
   public class AtsOptimumAdvanceProtocolsAndDeviceProfilesBusinessPresenter : AtsOptimumBaseProtocolsAndDeviceProfilesBusinessPresenter
   {
      protected override string EthernetProfilePath => "MDL#DeviceParameters|CFG#IOScanningConfiguration|PRM#EthernetProfilePath|ATB#Value";

      protected override string ModbusTcpioProfilePath => "MDL#DeviceParameters|CFG#{0}|PRM#ModbusTCPIOAdvanceProfile|ATB#Value";
      protected override string ProfileInfoPath => "MDL#DeviceParameters|CFG#IOScanningConfiguration|PRM#TCPProfileInfo|ATB#Value";
      protected override string HoldUpTimeParameterId => "TOUT";
      protected override string HoldupTimePath => "MDL#DeviceParameters|CFG#RAM|PRM#TOUT|ATB#Value";
      protected override string FallbackModeParameterValuePath => "MDL#DeviceParameters|CFG#RAM|PRM#CLL|ATB#Value";
      protected override string ATS490DFB100101Profile => "100/101 ATS490 DFB Opt";
      protected override string ATS490DFBProfile => "ATS490 DFB Opt";

      protected override void UpdatePresetParameters(string selectedProfileId)
      {
         // A new handler per call reads the advanced profile and protocol paths. GetProfileName
         // turns the action id into the label whose attribute holds each preset value.
         var presetParameterAdvancedHandler = new PresetParameterAdvancedHandler(DevicePm, DeviceBrick);
         presetParameterAdvancedHandler.UpdatePresetParameter(GetProfileName, selectedProfileId);
      }

   }
}
