using System.Collections;
using CommonDtmShared.HelpMaintenance;
using CommonDtmShared.PanelBuilder;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace FortisDtmKernelPanels.InformationTopologyPanel
{
    /// <summary>
    /// The HMI presenter of the drive's information screen: the linked values and the events its
    /// business presenter sends become rows and slots of the screen's structure grid.
    /// </summary>
    public class FortisTopologyInformationHMIPresenter2 : HMIPresenter
    {
        private const string SET_REGISTRATION_STATUS = "SET_REGISTRATION_STATUS";
        private const string UPDATE_OB3_SLOT_VISIBLE = "UPDATE_OB3_SLOT_VISIBLE";
        private const string VALIDATE_OB3_SLOT_VISIBLE = "VALIDATE_OB3_SLOT_VISIBLE";
        private const string REFERENCES_LIST = "REFERENCES_LIST";
        private const string FIRMWARE_VERSION_LIST = "FIRMWARE_VERSION_LIST";

        private readonly FortisInformationTopologyPanel2 panel;

        public FortisTopologyInformationHMIPresenter2(string panelId, FortisInformationTopologyPanel2 panel)
            : base(panelId, panel)
        {
            this.panel = panel;
        }

        /// <summary>The help this presenter last asked the business side to show.</summary>
        public HelpManager HelpManager { get; } = new HelpManager();

        /// <summary>
        /// Asks the business side to show the help topic; result is 0 when it did, -1 when no
        /// help answered it.
        /// </summary>
        public void ShowHelp3(string helpTopicId, out int result)
        {
            result = ShowHelp2(helpTopicId) ? 0 : -1;
        }

        public override void SetMessagesFromExternal(UiEventMessage[] eventMessages)
        {
            if (eventMessages == null)
                return;
            foreach (UiEventMessage eventMessage in eventMessages)
            {
                if (eventMessage is EventInfo info)
                    OnEventInfo(info.InfoId, info.Value);
            }
        }

        private void OnEventInfo(string infoId, object value)
        {
            switch (infoId)
            {
                case SET_REGISTRATION_STATUS:
                    panel.OnSetRegistrationStatus(value as RegistrationStatusInfo);
                    break;
                case UPDATE_OB3_SLOT_VISIBLE:
                    panel.AddOrRemoveOB3Slot(value is bool visible && visible);
                    break;
                case VALIDATE_OB3_SLOT_VISIBLE:
                    panel.ValidateOB3SlotVisible();
                    break;
                case REFERENCES_LIST:
                    panel.ReferenceList = value as IList;
                    break;
                case FIRMWARE_VERSION_LIST:
                    panel.FirmwareList = value as IList;
                    break;
                default:
                    panel.UpdateGridData(infoId, value?.ToString());
                    break;
            }
        }

        protected override void NotifyAsyncRequestFinish(UiResponseMessage[] responseMessages)
        {
        }
    }
}
