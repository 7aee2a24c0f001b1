/*
 * Reuses the advanced security panel logic for the IP master settings panel, giving it its own
 * title and always hiding the HTTP web server option.
 */
using CommonDtmPresenter.Ethernet.Settings;

namespace ATS48PlusSketchViewBusiness.IpMaster
{
    public class IpMasterBusinessPresenter : AdvancedOptionSecurityPanelBusinessPresenter
    {
        #region methods
        protected override string GetSketchViewHeader()
        {
            return Properties.Resource.Title_Ip_Master_Settings;
        }

        protected override bool GetHttpWebServerVisibility()
        {
            return false;
        }
        #endregion
    }
}
