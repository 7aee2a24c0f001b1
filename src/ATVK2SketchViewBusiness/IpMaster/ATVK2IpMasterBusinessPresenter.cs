using CommonDtmPresenter.Ethernet.Settings;
using ATVK2SketchViewBusiness.Properties;

namespace ATVK2SketchViewBusiness.IpMaster
{
    public class ATVK2IpMasterBusinessPresenter : AdvancedOptionSecurityPanelBusinessPresenter
    {
        /// <summary>
        /// The sketch view header
        /// </summary>
        protected override string GetSketchViewHeader()
        {
            // The header comes from the localized resource title.
            return Resources.Title_Ip_Master_Settings;
        }

        /// <summary>
        /// If the http web server is visible 
        /// </summary>
        protected override bool GetHttpWebServerVisibility()
        {
            // The HTTP web server option is always hidden for this panel.
            return false;
        }
    }
}
