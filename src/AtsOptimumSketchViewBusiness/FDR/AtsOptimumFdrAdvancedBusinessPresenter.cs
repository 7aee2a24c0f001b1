/*
 * Reuses the FDR push and restore flow of AtsOptimumFdrBusinessPresenter against a second register
 * set. Status and error are read at 64443 and 64442 and the command code goes to 64444. The error
 * code is written to FDR1, the DHCP parameter is IM10, and the file path is the ADV diagnostic
 * file.
 */
using System;
using CommonDtmPresenter.Ethernet.Settings;

namespace AtsOptimumSketchViewBusiness.FDR
{
   public class AtsOptimumFdrAdvancedBusinessPresenter : AtsOptimumFdrBusinessPresenter
   {
      private const UInt16 FdrStatusParamAdd = 64443;
      private const UInt16 FdrErrorParamAdd = 64442;

      protected override string GetFdrErrorParam()
      {
         return "FDR1";
      }

      protected override string GetConfigurationName()
      {
         return "AdvanceFDRConfiguration";
      }

      protected override object[] GetParamAddress()
      {
         // Status must come first and error second, because the base poll reads them by index.
         return new object[] { FdrStatusParamAdd, FdrErrorParamAdd };
      }

      protected override string GetFilePath()
      {
         return "Proc:/Mod/Diag/A/ADV/IPCL/DiagFdrClient0.bin";
      }

      protected override ushort GetFDAParamaterAddress()
      {
         return 64444;
      }

      protected override string GetDhcpParameterId()
      {
         return "IM10";
      }
   }
}
