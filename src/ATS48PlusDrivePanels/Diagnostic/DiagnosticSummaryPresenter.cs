/*
 * Connects the diagnostics summary panel to the request and event layer in two directions.
 * SendGetInfoRequest sends one synchronous request by info id and returns the value from the
 * reply. SetMessagesFromExternal watches incoming HMI events and passes each summary-change
 * dictionary to the panel's UpdateUiControls. The constructor gives the same panel object to the
 * base class and to this class, so both work on one shared panel.
 */
using System;
using System.Collections.Generic;
using GUILibraryInterfaces.BaseClassContainer;
using HMIDeviceLibrary.SketchView;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace ATS48PlusDrivePanels.Diagnostic
{
    class DiagnosticSummaryPresenter : SketchViewBasePresenter
    {
        /// <summary>
        /// Kept as the concrete panel type so that incoming events can call UpdateUiControls on it
        /// directly.
        /// </summary>
        private readonly DiagnosticsSummary _diagnosticsSummaryPanel;

        public DiagnosticSummaryPresenter(string panelId, DiagnosticsSummary panelContainer)
            : base(panelId, panelContainer)
        {
            _diagnosticsSummaryPanel = panelContainer;
        }

        /// <summary>
        /// Sends the get information request.
        /// </summary>
        /// <param name="infoId">The information identifier.</param>
        /// <returns></returns>
        public object SendGetInfoRequest(string infoId)
        {
            object value = null;
            // A null or empty id sends nothing and returns null.
            if (!String.IsNullOrEmpty(infoId))
            {
                GetInfoRqst infoRqst = new GetInfoRqst(panelId);
                infoRqst.InfoId = infoId;

                UiResponseMessage[] responseMessages = SendRequestsSync(new UiRequestMessage[] { infoRqst });
                if (responseMessages != null && responseMessages.Length > 0)
                {
                    // Only the first response is read. A missing response, or one that is not a
                    // GetInfoRsp, leaves the result null.
                    if (responseMessages[0] is GetInfoRsp infoResp)
                    {
                        value = infoResp.Value;
                    }
                }
            }
            return value;
        }
        /// <summary>
        /// Allow to receive messages from privtate layer
        /// </summary>
        /// <param name="eventMessages">array of received messages</param>
        public override void SetMessagesFromExternal(UiEventMessage[] eventMessages)
        {
            if (eventMessages != null && eventMessages.Length > 0)
            {
                // The base class handles the messages first. Then each HMI event named
                // DiagnosticsSummaryChange is sent to the panel. A value that is not a
                // Dictionary<string, string> becomes null, and UpdateUiControls ignores null.
                base.SetMessagesFromExternal(eventMessages);
                for (int i = 0; i < eventMessages.Length; i++)
                {
                    if (eventMessages[i] is HMIEventMessage eventMsg)
                    {
                        if (eventMsg.HmiEvent == "DiagnosticsSummaryChange")
                        {
                            _diagnosticsSummaryPanel.UpdateUiControls(eventMsg.Value as Dictionary<string, string>);
                        }
                    }
                }
            }
        }
    }
}
