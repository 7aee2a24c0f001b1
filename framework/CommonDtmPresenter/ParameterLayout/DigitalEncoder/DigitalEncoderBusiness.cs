using GUIDeviceLibrary.SketchView;
using KernelInterfaces.Techno;
using ParametersManager.Valorizations.Configurations;
using UIMessagesLibrary.UISpecificMessages;

namespace CommonDtmPresenter.ParameterLayout.DigitalEncoder
{
    /// <summary>
    /// The business side of the digital encoder option panel: it tells the panel whether its FRES
    /// control shows ("ShowFRESControl"). Drives that read this from their parameters override
    /// ShowFRESControl, reading them from the drive's RAM configuration.
    /// </summary>
    public class DigitalEncoderBusiness : SketchViewBaseBusinessPresenter
    {
        /// <summary>The drive's RAM configuration, when a subclass has read it.</summary>
        protected IConfiguration ramConfiguration;

        /// <summary>True when the panel shows its FRES control.</summary>
        public virtual bool ShowFRESControl()
        {
            return true;
        }

        protected override UiResponseMessage GetInfoIdValue(string infoId)
        {
            if (infoId == "ShowFRESControl")
                return new GetInfoRsp(panelId) { InfoId = infoId, Value = ShowFRESControl() };
            return base.GetInfoIdValue(infoId);
        }
    }
}
