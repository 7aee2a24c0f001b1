/*
 * Sends panel-scoped get-info, perform-action and set-info requests through the base
 * HMIPresenter's synchronous channel and unwraps the reply. Each public method builds one request
 * tagged with panelId, passes it alone to SendRequestsSync, and reads only the first response. It
 * returns that response's payload when the response has the expected type, and null otherwise.
 * Callers therefore cannot tell "no reply" from "reply of the wrong kind".
 */
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace SecureCommunicationPanel.Dialogs
{
    public class ModifyCALPasswordHMIPresenter : HMIPresenter
    {
        private ModifyCALPassword changeCALPassword;

        public ModifyCALPasswordHMIPresenter(string panelId, ModifyCALPassword changeCALPassword) : base(panelId, changeCALPassword)

        {
            changeCALPassword = changeCALPassword;
        }

        /// <summary>
        /// Asynchronous completions are ignored here; every request below is sent synchronously.
        /// </summary>
        protected override void NotifyAsyncRequestFinish(UiResponseMessage[] responseMessages)
        {
        }

        /// <summary>
        /// Returns GetInfoRsp.Value. A null or empty result array, or a first element of another
        /// type, yields null.
        /// </summary>
        public object SendGetInfoRequest(string infoId)
        {
            GetInfoRqst getInfoRqst = new GetInfoRqst(panelId);
            getInfoRqst.InfoId = infoId;
            var result = SendRequestsSync(new UiRequestMessage[] { getInfoRqst }, false);
            if (result != null && result.Length > 0)
            {
                GetInfoRsp getInfoRsp;
                if ((getInfoRsp = result[0] as GetInfoRsp) != null)
                {
                    return getInfoRsp.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Only a PerformActionRspExt reply is recognised; a first response of any other type gives
        /// null.
        /// </summary>
        public object SendPerformActionRequest(string actionId, object arguments)
        {
            PerformActionRqst performActionRqst = new PerformActionRqst(panelId);
            performActionRqst.ActionId = actionId;
            performActionRqst.Arguments = arguments;
            var result = SendRequestsSync(new UiRequestMessage[] { performActionRqst }, false);
            if (result != null && result.Length > 0)
            {
                PerformActionRspExt performActionRsp;
                if ((performActionRsp = result[0] as PerformActionRspExt) != null)
                {
                    return performActionRsp.Result;
                }
            }
            return null;
        }

        /// <summary>
        /// Success comes back boxed, so a typed reply gives a bool object while a missing or
        /// mistyped reply gives null, which is distinct from false.
        /// </summary>
        public object SendSetInfoRequest(string infoId, object arguments)
        {
            SetInfoRqst setInfoRqst = new SetInfoRqst(panelId);
            setInfoRqst.InfoId = infoId;
            setInfoRqst.Value = arguments;
            var result = SendRequestsSync(new UiRequestMessage[] { setInfoRqst }, false);
            if (result != null && result.Length > 0)
            {
                SetInfoRsp setInfoRsp;
                if ((setInfoRsp = result[0] as SetInfoRsp) != null)
                {
                    return setInfoRsp.Success;
                }
            }
            return null;
        }
    }
}
