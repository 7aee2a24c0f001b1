/*
 * Advanced security panel shown under the localized IP master settings title, with the HTTP web
 * server option always hidden.
 */
using AtsOptimumSketchViewBusiness.Properties;
using CommonDtmPresenter.Ethernet.Settings;

namespace AtsOptimumSketchViewBusiness.IpMaster
{
   public class AdvancedIpMasterBusinessPresenter : AdvancedOptionSecurityPanelBusinessPresenter
   {
      protected override string GetSketchViewHeader()
      {
         return Resources.Title_Ip_Master_Settings;
      }

      protected override bool GetHttpWebServerVisibility()
      {
         return false;
      }
   }
}
