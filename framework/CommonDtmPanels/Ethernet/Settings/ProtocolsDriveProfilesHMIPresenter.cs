using GUILibraryInterfaces.BaseClassContainer;
using HMIDeviceLibrary.SketchView;

namespace CommonDtmPanels.Ethernet.Settings
{
    /// <summary>The HMI presenter of the protocols and drive profiles page.</summary>
    public class ProtocolsDriveProfilesHMIPresenter : SketchViewBasePresenter
    {
        public ProtocolsDriveProfilesHMIPresenter(string panelId, PanelContainer panelContainer)
            : base(panelId, panelContainer)
        {
        }

        /// <summary>The least communication hold-up time the drive takes, as displayed.</summary>
        public object GetTOutMinValue()
        {
            return SendGetInfoRequest("TOutMinValue");
        }

        /// <summary>The greatest communication hold-up time the drive takes, as displayed.</summary>
        public object GetTOutMaxValue()
        {
            return SendGetInfoRequest("TOutMaxValue");
        }
    }
}
