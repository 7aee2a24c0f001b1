/*
 * Presenter for the warning groups panel. It fetches values through a synchronous GetInfo request
 * and passes "AlarmGroupInfoChange" events to the panel, which highlights its group controls from
 * a name-to-flag dictionary.
 */
using System;
using System.Collections.Generic;
using DiagnosticCommon;
using GUILibraryInterfaces.BaseClassContainer;
using HMIDeviceLibrary.SketchView;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace ATS48PlusDrivePanels.Diagnostic
{
    public class WarningGroupsHmiPresenter : SketchViewBasePresenter
    {
        private readonly WarningGroupsPanel _hmiPanel;

        public WarningGroupsHmiPresenter(string panelId, PanelContainer panelContainer)
            : base(panelId, panelContainer)
        {
            // Stores the id passed to CreateHMIPresenter; every GetInfoRqst sent by
            // SendGetInfoRequest carries this id.
            this.panelId = panelId;
            _hmiPanel = panelContainer as WarningGroupsPanel;
        }


        /// <summary>
        /// Sends one GetInfoRqst, waits for the reply and returns the Value of the first response
        /// when it is a GetInfoRsp. A null or empty infoId, an empty reply, another response type
        /// or an exception all give null, so callers cast the result with "as" and check for null.
        /// </summary>
        public object SendGetInfoRequest(string infoId)
        {
            object returnValue = null;
            try
            {
                if (!string.IsNullOrEmpty(infoId))
                {
                    var getInfoMessage = new GetInfoRqst(panelId) { InfoId = infoId };

                    UiResponseMessage[] responseMessage = SendRequestsSync(new UiRequestMessage[] { getInfoMessage }, true);
                    if (responseMessage != null && responseMessage.Length > 0)
                    {
                        var retVal = responseMessage[0] as GetInfoRsp;
                        if (retVal != null)
                        {
                            returnValue = retVal.Value;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return returnValue;
        }

        public override void SetMessagesFromExternal(UiEventMessage[] eventMessages)
        {
            try
            {
                if (eventMessages !=null && eventMessages.Length > 0)
                {
                    base.SetMessagesFromExternal(eventMessages);

                    for (int i = 0; i < eventMessages.Length; i++)
                    {
                        // Only HMIEventMessage entries with HmiEvent "AlarmGroupInfoChange" are
                        // used. A Value that is not a Dictionary<string, bool> reaches the panel
                        // as null, and the panel ignores it.
                        var hmiEventMessage = eventMessages[i] as HMIEventMessage;
                        if (hmiEventMessage != null)
                        {
                            if (hmiEventMessage.HmiEvent == "AlarmGroupInfoChange")
                            {
                                _hmiPanel.UpdateAlarmGroupNameUserControls(hmiEventMessage.Value as Dictionary<string, bool>);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        protected override void NotifyAsyncRequestFinish(UiResponseMessage[] responseMessages)
        {
        }

    }
}
