using Operate.Common;
using UIMessagesLibrary.UISpecificMessages;

namespace OperateV2.HMI
{

    internal class OperatePanelHmiPresenterV2 : GUILibraryInterfaces.UIPresenter.HMIPresenter
    {
        public OperatePanelHmiPresenterV2(string panelId, OperatePanelV2 operatePanel)
            : base(panelId, operatePanel)
        {
        }

        /// <summary>
        /// Gets the operate table layout model.
        /// </summary>
        /// <returns></returns>
        public OperateTabLayoutModel GetOperateTableLayoutModel()
        {
            // A missing reply yields an empty layout model. A reply of another type throws
            // InvalidCastException.
            return (OperateTabLayoutModel)(SendGetInfoRequest("GetPanelStructure") ?? new OperateTabLayoutModel());
        }

        /// <summary>
        /// This presenter only sends synchronous requests, so there is no async completion to
        /// handle.
        /// </summary>
        protected override void NotifyAsyncRequestFinish(KernelInterfaces.Techno.UiResponseMessage[] responseMessages)

        {
            // Nothing to do
        }

        /// <summary>
        /// Sends the request message and receives the response for with automatic cast in required type.
        /// </summary>
        /// <param name="infoId">The information id.</param>
        /// <returns></returns>
        private object SendGetInfoRequest(string infoId)
        {
            var getInfoRequestMessage = new GetInfoRqst(panelId)
            {
                InfoId = infoId
            };
            // Only the first response is used. A null or empty response array gives null.
            var responseMessages = SendRequestsSync(false, getInfoRequestMessage);
            if (responseMessages != null && responseMessages.Length > 0)
            {
                // A null first element gives null. An element that is not a GetInfoRsp throws.
                return ((GetInfoRsp)responseMessages[0])?.Value;
            }

            return null;
        }
    }

}
