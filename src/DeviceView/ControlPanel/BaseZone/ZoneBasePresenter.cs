/*
 * Presenter base that wraps the inherited synchronous request call into single-request helpers
 * keyed by an info id and the panel id. Each helper builds one request, sends it through
 * SendRequestsSync and reads only the first response. Asynchronous completions are ignored.
 */
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace DeviceView.ControlPanel.BaseZone
{
    public class ZoneBasePresenter : HMIPresenter
    {
        public ZoneBasePresenter(string panelId, PanelContainer panelContainer)
            : base(panelId, panelContainer)
        {
        }

        /// <summary>
        /// Left empty: asynchronous responses are dropped, and the zones use only the synchronous
        /// helpers below.
        /// </summary>
        protected override void NotifyAsyncRequestFinish(UiResponseMessage[] responseMessages)
        {
        }

        /// <summary>
        /// Sends the fixed "IsPS3FDT" info id. A null response array gives false; otherwise the
        /// first response is read as a GetInfoRsp that carries a bool.
        /// </summary>
        public bool IsPS3FDT()
        {
            bool isPS3FDT = false;

            GetInfoRqst infoRqst = new GetInfoRqst(panelId)
            {
                InfoId = "IsPS3FDT"
            };
            var responseMessagess = SendRequestsSync(new GetInfoRqst[] {infoRqst});
            if (responseMessagess != null)
            {
                isPS3FDT = (bool) ((GetInfoRsp) responseMessagess[0]).Value;
            }

            return isPS3FDT;
        }

        /// <summary>
        /// A null arguments leaves the request's Value at its default. Returns the SetInfoRsp
        /// itself, not its value, or null when no responses come back or the first response is of
        /// another type.
        /// </summary>
        public object SendSetInfoRequest(string infoId, object arguments)
        {
            var setInfoRequest = new SetInfoRqst(panelId) { InfoId = infoId };

            if (arguments != null)
            {
                setInfoRequest.Value = arguments;
            }

            var responseMessages = SendRequestsSync(new UiRequestMessage[] { setInfoRequest });

            if (responseMessages != null && responseMessages.Length != 0)
                if (responseMessages[0] is SetInfoRsp setInfoResponse)
                    return setInfoResponse;

            return null;
        }

        /// <summary>
        /// Returns the first response's Value, or null when there are no responses. The zones unbox
        /// the result as bool, so the ids they query must get an answer.
        /// </summary>
        public object SendGetInfoRequest(string infoId)
        {
            var getInfoRequest = new GetInfoRqst(panelId) {InfoId = infoId};
            var responseMessages = SendRequestsSync(new UiRequestMessage[] { getInfoRequest });

            if (responseMessages != null && responseMessages.Length != 0)
                return ((GetInfoRsp)responseMessages[0]).Value;

            return null;
        }
    }
}
