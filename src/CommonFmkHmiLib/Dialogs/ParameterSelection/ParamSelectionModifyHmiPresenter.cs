using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using UIMessagesLibrary;
using UIMessagesLibrary.UISpecificMessages;

namespace CommonFmkHmiLib.Dialogs.ParameterSelection
{
    /// <summary>
    /// Base class for creating ParameterSelectionModifyHmiPresenter objects.
    /// </summary>
    public class ParamSelectionModifyHmiPresenter : HMIPresenter
    {
        private ParameterSelectionModifyDialog selectionDialog;

        public ParamSelectionModifyHmiPresenter(string panelId, PanelContainer panel) : base(panelId, panel)
        {
            // Null when the panel is not a ParameterSelectionModifyDialog.
            selectionDialog = panel as ParameterSelectionModifyDialog;
        }

        /// <summary>
        /// Called when asynchronous requests have been accomplished. Nothing is updated.
        /// </summary>
        /// <param name="responseMessages"> Contains the result from the requests that have been accomplished. </param>
        protected override void NotifyAsyncRequestFinish(UiResponseMessage[] responseMessages)
        {
            // Answers come back through the synchronous send calls, so async completions need no
            // handling.
            return;
        }

        /// <summary>
        /// Sends a request for information for the ParameterSelectionModifyDialog.
        /// </summary>
        /// <param name="infoId"> Name of the information that is requested. </param>
        /// <returns> The value of the requested information, or null if no answer was received. </returns>
        public object SendGetInfoRequest(string infoId)
        {
            GetInfoRqst getInfoRqst = new GetInfoRqst(panelId);
            getInfoRqst.InfoId = infoId;

            // Uses the default second argument of SendRequestsSync, unlike the same call in
            // ParamSelectionHmiPresenter.
            UiResponseMessage[] response = base.SendRequestsSync(new UiRequestMessage[] { getInfoRqst });
            // Only the first response is read; a missing response or one of another type yields
            // null.
            if ((response != null) && (response.Length > 0) && (response[0] is GetInfoRsp))
            {
                return ((GetInfoRsp)response[0]).Value;
            }
            return null;
        }

        /// <summary>
        /// Sends an action request for the ParameterSelectionModifyDialog.
        /// </summary>
        /// <param name="actionId"> Name of the action that is requested. </param>
        /// <param name="arguments"> Arguments for the action. </param>
        /// <returns> The result of the action, or null if no answer was received. </returns>
        public object SendPerformActionRequest(string actionId, object arguments)
        {
            PerformActionRqst performActionRqst = new PerformActionRqst(panelId);
            performActionRqst.ActionId = actionId;
            performActionRqst.Arguments = arguments;

            UiResponseMessage[] response = base.SendRequestsSync(new UiRequestMessage[] { performActionRqst });
            // Null is returned both for no answer and for a response that is not
            // PerformActionRspExt.
            if ((response != null) && (response.Length > 0) && (response[0] is PerformActionRspExt))
            {
                return ((PerformActionRspExt)response[0]).Result;
            }
            return null;
        }
    }
}
