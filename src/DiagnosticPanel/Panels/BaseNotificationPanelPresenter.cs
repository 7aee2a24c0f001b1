using System.Data;
using GUILibraryInterfaces.BaseClassContainer;
using HMIDeviceLibrary.SketchView;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace DiagnosticPanel.Panels
{
    /// <summary>
    /// The HMI presenter of a notification panel: asks the business side for the probable cause,
    /// the troubleshooting link and the recorded parameters of a notification.
    /// </summary>
    public class BaseNotificationPanelPresenter : SketchViewBasePresenter
    {
        public const string GetProbableCauseInfo = "GetProbableCause";
        public const string GetTroubleshootLinkInfo = "GetTroubleshootLink";
        public const string GetNotificationParameterListInfo = "GetNotificationParameterList";

        public BaseNotificationPanelPresenter(string panelId, PanelContainer panelContainer)
            : base(panelId, panelContainer)
        {
        }

        public string GetProbableCause(string id)
        {
            return SendGetInfo(GetProbableCauseInfo, id) as string;
        }

        public object GetTroubleshootInfo(string id)
        {
            return SendGetInfo(GetTroubleshootLinkInfo, id);
        }

        public DataTable GetNotificationContextParameters(string id, int controlId)
        {
            return SendGetInfo(GetNotificationParameterListInfo, id, controlId) as DataTable;
        }

        private object SendGetInfo(string infoId, params object[] arguments)
        {
            UiResponseMessage[] responses = SendRequestsSync(new UiRequestMessage[] { new GetInfoRqst(panelId) { InfoId = infoId, arguments = arguments } });
            return responses != null && responses.Length > 0 ? (responses[0] as GetInfoRsp)?.Value : null;
        }
    }
}
