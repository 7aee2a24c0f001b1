/*
 * Embedded counterpart of the advanced IO profile presenter. Its profile paths point at
 * IOScanningConfigurationEmb, and the same ids map to labels ending in Emb.
 */
using System;
using CommonDtmPresenter.Ethernet.Settings;

namespace AtsOptimumSketchViewBusiness.ProtocolsAndDeviceProfiles
{
   public class AtsOptimumDeviceIOProfilePresenter : DriveIOProfilePresenter
   {
      protected override string EthernetProfilePath => "MDL#DeviceParameters|CFG#IOScanningConfigurationEmb|PRM#EthernetProfilePath|ATB#Value";

      protected override string ModbusTcpioProfilePath => "MDL#DeviceParameters|CFG#IOScanningConfigurationEmb|PRM#ModbusTCPIOProfile|ATB#Value";

      /// <summary>
      /// "100" and "101" share one label, and the DFB solution id has its own. Other ids use the
      /// base mapping, and an exception there yields an empty string.
      /// </summary>
      protected override string GetProfileName(string profile)
      {
         var profileName = string.Empty;
         try
         {
            switch (profile)
            {
               case "100":
               case "101":
                  profileName = "100/101 ATS490 DFB Emb";
                  break;
               case "ATS490DFB":
                  profileName = "ATS490 DFB Emb";
                  break;
               default:
                  profileName = base.GetProfileName(profile);
                  break;
            }
         }
         catch (Exception)
         {
            // not necessary
         }

         return profileName;
      }

      protected override string GetIoScanningConfiguration()
      {
         return "IOScanningConfigurationEmb";
      }

   }
}
