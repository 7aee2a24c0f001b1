using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace CommonFmkHmiLib.Dialogs.ParameterSelection
{
    /// <summary>
    /// Base class for creating ParameterSelectionHmiPresenter objects.
    /// </summary>
    public class ParamSelectionHmiPresenter : HMIPresenter
    {
        private ParameterSelectionDialog selectionDialog;

        public ParamSelectionHmiPresenter(string panelId, PanelContainer panel) : base(panelId, panel)
        {
            // Null when the panel is not a ParameterSelectionDialog; the cast does not throw.
            selectionDialog = panel as ParameterSelectionDialog;
        }

        /// <summary>
        /// Called when asynchronous requests have been accomplished. Nothing is updated.
        /// </summary>
        /// <param name="responseMessages"> Contains the result from the requests that have been accomplished. </param>
        protected override void NotifyAsyncRequestFinish(UiResponseMessage[] responseMessages)
        {
            // Answers come back through the synchronous send calls below, so async completions
            // need no handling.
            return;
        }

        /// <summary>
        /// Sends a request for information for the ParameterSelectionDialog.
        /// </summary>
        /// <param name="infoId"> Name of the information that is requested. </param>
        /// <returns> The value of the requested information, or null if no answer was received. </returns>
        public object SendGetInfoRequest(string infoId)
        {
            // The request carries panelId so the core can route it to this panel.
            GetInfoRqst getInfoRqst = new GetInfoRqst(panelId);
            getInfoRqst.InfoId = infoId;

            // Unlike SendPerformActionRequest and the modify presenter, this passes false as the
            // second argument to SendRequestsSync.
            UiResponseMessage[] response = base.SendRequestsSync(new UiRequestMessage[] { getInfoRqst }, false);
            // Only the first response is read; a missing response or one of another type yields
            // null.
            if ((response != null) && (response.Length > 0) && (response[0] is GetInfoRsp))
            {
                return ((GetInfoRsp)response[0]).Value;
            }
            return null;
        }

        /// <summary>
        /// Sends an action request for the ParameterSelectionDialog.
        /// </summary>
        /// <param name="actionId"> Name of the action that is requested. </param>
        /// <param name="arguments"> Arguments for the action. </param>
        /// <returns> The result of the action, or null if no answer was received. </returns>
        public object SendPerformActionRequest(string actionId, object arguments)
        {
            // Arguments are passed as given; their expected shape depends on actionId.
            PerformActionRqst performActionRqst = new PerformActionRqst(panelId);
            performActionRqst.ActionId = actionId;
            performActionRqst.Arguments = arguments;

            UiResponseMessage[] response = base.SendRequestsSync(new UiRequestMessage[] { performActionRqst });
            // A plain response type that is not PerformActionRspExt also yields null, so callers
            // cannot tell it apart from no answer.
            if ((response != null) && (response.Length > 0) && (response[0] is PerformActionRspExt))
            {
                return ((PerformActionRspExt)response[0]).Result;
            }
            return null;
        }

    }
}
