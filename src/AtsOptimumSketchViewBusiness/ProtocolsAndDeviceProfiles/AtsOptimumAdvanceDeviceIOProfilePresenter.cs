/*
 * Points the advanced IO profile panel at the IOScanningConfiguration configuration and its
 * advanced input and output grid panels. It also maps profile ids to the labels that panel shows.
 */
using System;
using CommonDtmPresenter.Ethernet.Settings;

namespace AtsOptimumSketchViewBusiness.ProtocolsAndDeviceProfiles
{
   public class AtsOptimumAdvanceDeviceIOProfilePresenter : AdvanceDriveIOProfilePresenter
   {
      protected override string EthernetProfilePath => "MDL#DeviceParameters|CFG#IOScanningConfiguration|PRM#EthernetProfilePath|ATB#Value";

      protected override string OutPutPanel
      {
         get
         {
            return "ScannerOutPutAdvancedGridPanel";
         }
      }
      protected override string InPutGridPanel
      {
         get
         {
            return "ScannerInPutAdvancedGridPanel";
         }
      }

      /// <summary>
      /// "100" and "101" share one label, and the DFB solution id has its own. Other ids go to the
      /// base, and an exception there leaves an empty string.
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
                  profileName = "100/101 ATS490 DFB Opt";
                  break;
               case "ATS490DFB":
                  profileName = "ATS490 DFB Opt";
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
         return "IOScanningConfiguration";
      }

   }
}
