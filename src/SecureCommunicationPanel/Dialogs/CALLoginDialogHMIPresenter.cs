/*
 * Connects the login dialog to the base presenter's request messaging. Each public method wraps
 * one info id in a single request, sends it synchronously and reads only the first response. Reads
 * return the response value or null. Writes return the reported success flag or false, so callers
 * cannot tell a failed write from a missing reply.
 */
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;
using System.Timers;
using System.Windows.Forms;
using SecureCommunicationPanel.Dialogs;

namespace SecureCommunicationPanel.Dialogs
{
    public class CALLoginDialogHMIPresenter : HMIPresenter
    {
        #region Private Attributes
        private CALLoginDialog _hmiPanel;
        #endregion

        public CALLoginDialogHMIPresenter(string panelId, PanelContainer panel) : base(panelId, panel)
        {
            // The `as` cast leaves _hmiPanel null when the container is not a CALLoginDialog. The
            // base constructor still receives the panel either way.
            _hmiPanel = panel as CALLoginDialog;

        }

        public object SendGetInfoRequest(string actionId)
        {
            var message = new GetInfoRqst(panelId) { InfoId = actionId };

            var responses = SendRequestsSync(new UiRequestMessage[] { message }, false);
            // A null or empty response array, or a first response that is not a GetInfoRsp, falls
            // through to null. Null is also returned when the setting itself holds null.
            if (responses != null && responses.Length > 0)
            {
                var response = responses[0] as GetInfoRsp;
                if (response != null)
                {
                    return response.Value;
                }
            }

            return null;
        }

        public bool SendSetInfoRequest(string actionId, object value)
        {
            var message = new SetInfoRqst(panelId) { InfoId = actionId, Value = value };
            var responses = SendRequestsSync(new UiRequestMessage[] { message }, false);

            // Any response other than a SetInfoRsp in slot zero counts as failure.
            if (responses != null && responses.Length > 0)
            {
                var response = responses[0] as SetInfoRsp;
                if (response != null)
                {
                    return response.Success;
                }
            }

            return false;
        }

        /// <summary>
        /// The empty body means asynchronous completions have no effect on this presenter.
        /// </summary>
        protected override void NotifyAsyncRequestFinish(UiResponseMessage[] responseMessages)
        {
        }
    }
}
