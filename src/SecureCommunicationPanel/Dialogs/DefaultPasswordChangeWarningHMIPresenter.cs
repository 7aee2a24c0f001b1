/*
 * Serves the password-change warning dialog: SendGetInfoRequest wraps an info id in a GetInfoRqst
 * for this panel, sends it synchronously and returns the Value of the first reply, which the
 * dialog reads as a bool or as credential information.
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
    public class DefaultPasswordChangeWarningHMIPresenter : HMIPresenter
    {
        private DefaultPasswordChangeWarning _hmiPanel;

        public DefaultPasswordChangeWarningHMIPresenter(string panelId, PanelContainer panel)
            : base(panelId, panel)
        {
            // Null when the panel is not a DefaultPasswordChangeWarning.
            _hmiPanel = panel as DefaultPasswordChangeWarning;
        }

        public object SendGetInfoRequest(string actionId)
        {
            GetInfoRqst infoRqst = new GetInfoRqst(panelId);
            infoRqst.InfoId = actionId;
            // Only the first reply counts; a null or empty array, or a first reply of another
            // message type, yields null, which the dialog treats as false or as having no
            // credentials.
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
        /// No action is taken on asynchronous replies, since the one request this presenter sends
        /// is synchronous.
        /// </summary>
        protected override void NotifyAsyncRequestFinish(UiResponseMessage[] responseMessages)
        {

        }
    }
}
