/*
 * Answers information queries for a dialog by sending one GetInfoRqst synchronously through the
 * inherited request channel and unwrapping the reply. The login-cancel and password-confirmation
 * dialogs create it to ask whether their close button should appear.
 */
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.HMIControlForm;
using GUILibraryInterfaces.PopUpManager;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UIGenericMessage;
using UIMessagesLibrary.UISpecificMessages;
using SecureCommunicationPanel;

namespace SecureCommunicationPanel.Dialogs
{
    public class CALPasswordChangeConfirmationHMIPresenter : HMIPresenter
    {
        private DefaultPasswordChangeWarning _hmiPanel;

        public CALPasswordChangeConfirmationHMIPresenter(string panelId, PanelContainer panel)
            : base(panelId, panel)
        {
            // Holds the panel only when it is a DefaultPasswordChangeWarning; for any other panel
            // type the field is null.
            _hmiPanel = panel as DefaultPasswordChangeWarning;
        }

        public object SendGetInfoRequest(string actionId)
        {
            GetInfoRqst infoRqst = new GetInfoRqst(panelId);
            infoRqst.InfoId = actionId;
            // Only the first response is read; a null or empty array, or a first reply that is not
            // a GetInfoRsp, gives null.
            UiResponseMessage[] responseMessages = this.SendRequestsSync(new UiRequestMessage[] { infoRqst }, false);
            if (responseMessages != null && responseMessages.Length > 0)
            {
                GetInfoRsp infoResponse = responseMessages[0] as GetInfoRsp;
                if (infoResponse != null)
                {
                    return infoResponse.Value;
                }
            }
            return null;
        }
        /// <summary>
        /// Nothing is done with asynchronous replies, because SendGetInfoRequest waits for its
        /// answer synchronously.
        /// </summary>
        protected override void NotifyAsyncRequestFinish(UiResponseMessage[] responseMessages)
        {

        }
    }
}
