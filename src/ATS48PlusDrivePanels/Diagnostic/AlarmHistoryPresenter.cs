/*
 * Connects the AlarmHistory panel to the kernel by sending the Initialize info request and the
 * asynchronous UploadAlarmHistory action, then routing results back into the panel. Alarm lists
 * reach AddNewControl both from the action's async response and from "UpdteAlarmInfo" events.
 * "ShowFaultUploadProgressImage" events toggle the panel's progress indicator.
 */
using System.Collections.Generic;
using DiagnosticCommon;
using GUILibraryInterfaces.BaseClassContainer;
using DiagnosticPanel.Panels;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;


namespace ATS48PlusDrivePanels.Diagnostic
{
    public class AlarmHistoryPresenter : BaseNotificationPanelPresenter
    {
        private AlarmHistory alarmHistoryPanel;
        
        public AlarmHistoryPresenter(string panelId, PanelContainer panelContainer)
                   : base(panelId, panelContainer)
        {
            // This is null when the container is not an AlarmHistory.
            alarmHistoryPanel = panelContainer as AlarmHistory;
        }

        public void UpdateAlarmHistory()
        {
            SendPerformActionRequestAsync("UploadAlarmHistory", null);
        }

        public void Initialize()
        {
            SendGetInfoRequest("Initialize");
        }

        public override void SetMessagesFromExternal(UiEventMessage[] eventMessages)
        {
            // Null or empty batches return before the base class sees them.
            if (eventMessages == null || eventMessages.Length == 0)
            {
                return;
            }

            base.SetMessagesFromExternal(eventMessages);

            for (ushort index = 0; index < eventMessages.Length; index++)
            {
                EventInfo info = eventMessages[index] as EventInfo;

                if (info != null)
                {

                    switch (info.InfoId)
                    {
                        case "UpdteAlarmInfo":

                            // A value that is not a List<AlarmInfo> is ignored here, so the panel
                            // keeps its current contents.
                            List<AlarmInfo> newAlarmInfo = info.Value as List<AlarmInfo>;

                            if (newAlarmInfo != null)
                            {
                                alarmHistoryPanel.AddNewControl(newAlarmInfo);
                            }

                            break;

                        case "ShowFaultUploadProgressImage":

                            bool newShowProgress = (bool)info.Value;
                            alarmHistoryPanel.ShowProgress(newShowProgress);

                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Wraps one PerformActionRqst carrying this panel's id and sends it without waiting; the
        /// answer arrives in NotifyAsyncRequestFinish.
        /// </summary>
        private void SendPerformActionRequestAsync(string actionId, object arguments)
        {
            PerformActionRqst request = new PerformActionRqst(panelId);
            request.ActionId = actionId;
            request.Arguments = arguments;

            SendRequestAsync(new UiRequestMessage[] { request });
        }

        protected override void NotifyAsyncRequestFinish(UiResponseMessage[] responseMessages)
        {
            if (responseMessages == null || responseMessages.Length == 0)
            {
                return;
            }

            // Only the first response is examined.
            PerformActionRspExt performAction = responseMessages[0] as PerformActionRspExt;
            if (performAction != null)
            {
                if (performAction.ActionId == "UploadAlarmHistory")
                {
                    // A Result that is not a List<AlarmInfo> becomes null, and AddNewControl then
                    // shows the no-alarms label and ends the progress state.
                    alarmHistoryPanel.AddNewControl(performAction.Result as List<AlarmInfo>);
                }
            }
        }
    }
}
