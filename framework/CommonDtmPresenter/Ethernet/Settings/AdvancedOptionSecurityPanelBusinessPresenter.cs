using GUIDeviceLibrary.SketchView;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace CommonDtmPresenter.Ethernet.Settings
{
    /// <summary>
    /// The business side of the Ethernet option's security settings sketch: it gives the panel its
    /// header (GetInfo "SketchViewHeader") and whether the HTTP web server setting is shown
    /// (GetInfo "HttpWebServerVisibility"); drives reuse it for other Ethernet settings pages.
    /// </summary>
    public class AdvancedOptionSecurityPanelBusinessPresenter : SketchViewBaseBusinessPresenter
    {
        protected virtual string GetSketchViewHeader()
        {
            return string.Empty;
        }

        protected virtual bool GetHttpWebServerVisibility()
        {
            return true;
        }

        protected override UiResponseMessage GetInfoIdValue(string infoId)
        {
            switch (infoId)
            {
                case "SketchViewHeader":
                    return new GetInfoRsp(panelId) { InfoId = infoId, Value = GetSketchViewHeader() };
                case "HttpWebServerVisibility":
                    return new GetInfoRsp(panelId) { InfoId = infoId, Value = GetHttpWebServerVisibility() };
                default:
                    return base.GetInfoIdValue(infoId);
            }
        }
    }
}
