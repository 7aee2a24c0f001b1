/*
 * Presenter that links a BaseChildOperatePanel to the backend through request and response
 * messages, and routes incoming events to that panel. Outgoing calls go through
 * SendGetInfoRequest, SendSetInfoRequest and SendPerformActionRequest, each of which sends one
 * message synchronously and unpacks the first reply, or through SendPerformActionRequestAsync,
 * which does not wait. Incoming EventInfo messages arrive in SetMessagesFromExternal and are
 * dispatched by InfoId in SetEventInfoIdValue to the panel's add, remove, update, gating and
 * visibility methods. Subclasses extend the dispatch by overriding SetEventInfoIdValue and falling
 * back to this version.
 */
using System;
using System.Collections.Generic;

using GUILibraryInterfaces.BaseClassContainer;
using UIMessagesLibrary.UISpecificMessages;
using KernelInterfaces.Architecture;
using KernelInterfaces.Techno;

using Operate.Common;

namespace OperateV2.HMI
{
    public class ChildOperatePanelHmiPresenter : GUILibraryInterfaces.UIPresenter.HMIPresenter
    {
        /// <summary>
        /// Typed reference to the same panel passed to the base constructor, used when dispatching
        /// events.
        /// </summary>
        private readonly BaseChildOperatePanel baseChildOperatePanel;

        public ChildOperatePanelHmiPresenter(String panelId, BaseChildOperatePanel panelContainer) : base(panelId, panelContainer)
        {
            baseChildOperatePanel = panelContainer;
        }

        public override void SetMessagesFromExternal(UiEventMessage[] eventMessages)
        {
            try
            {
                // A null batch is ignored. Messages that are not EventInfo are skipped, and the
                // rest are handled in array order.
                if (eventMessages == null)
                    return;

                foreach (UiEventMessage uiEventMessage in eventMessages)
                {
                    var eventInfo = uiEventMessage as EventInfo;
                    if (eventInfo != null)
                    {
                        //Value Change Event Generated for a specific parameter
                        SetEventInfoIdValue(eventInfo.InfoId, eventInfo.Value);
                    }
                }
            }
            catch (Exception sEx)
            {
            }
        }

        /// <summary>
        /// Returns the raw backend value, or null on a missing reply or an error. Callers cast it
        /// to the list type they expect.
        /// </summary>
        public virtual Object GetListOfParameterControlInfo()
        {
            try
            {
                return SendGetInfoRequest("GetSelectedParametersControlInfo");
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        /// <summary>
        /// Sends the full ordered key list as one synchronous action. Its result is discarded.
        /// </summary>
        public void AddOrRemoveParameters(List<string> parameterListInOrder)
        {
            try
            {
                //AddRemoveParameter
                SendPerformActionRequest("AddRemoveParameter", parameterListInOrder);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The argument is the info id to query. Returns null when the backend replies with no
        /// value, and String.Empty when the request throws.
        /// </summary>
        public String GetSubPanelHeader(string getSubPanelHeader)
        {
            try
            {
                var value = SendGetInfoRequest(getSubPanelHeader);
                return value == null ? null : value.ToString();
            }
            catch (Exception ex)
            {
            }
            return String.Empty;
        }

        /// <summary>
        /// Falls back to default(DtmMode) when the reply is missing or holds another type.
        /// </summary>
        public DtmMode GetDtmMode()
        {
            try
            {
                Object obj = SendGetInfoRequest("GetDtmMode");

                if (obj is DtmMode)
                {
                    var opMode = (DtmMode) obj;
                    return opMode;
                }
            }
            catch (Exception e)
            {
            }
            return default(DtmMode);
        }

        public void UnLinkParameterNotifications(string actionId, Object actionArguments)
        {
            // Asynchronous, so it returns at once. Replies are not handled because
            // NotifyAsyncRequestFinish is empty.
            SendPerformActionRequestAsync(actionId, actionArguments);
        }

        public void RemoveParameterFromGroup(string parameterId)
        {
            // Unlike most calls in this class it has no try block, so any exception reaches the
            // caller.
            SendPerformActionRequest("RemoveParameterFromGroup", parameterId);
        }

        /// <summary>
        /// Follows the same null and empty rules as GetSubPanelHeader.
        /// </summary>
        public String GetPanelHeader(string getPanelHeader)
        {
            try
            {
                var value = SendGetInfoRequest(getPanelHeader);
                return value == null ? null : value.ToString();
            }
            catch (Exception ex)
            {
            }
            return String.Empty;
        }

        //Value Change Event Generated for a specific parameter ... update panel UI for this parameter accordingly
        protected virtual void SetEventInfoIdValue(string infoId, Object newValue)
        {
            // Unknown ids are ignored. Most of the panel methods reached here marshal to the UI
            // thread themselves.
            switch (infoId)
            {
                case "RemoveParameter":
                    // newValue carries the parameter id, and its ToString is used as the key.
                    baseChildOperatePanel.RemoveParamControl(newValue.ToString());
                    break;

                case "AddParameter":
                    var parameterControlInfo = newValue as ParamControlInfo;
                    baseChildOperatePanel.AddParameter(parameterControlInfo);
                    break;

                case "SetControlValue":
                    // Direct cast: a value of another type throws, while null passes the cast and
                    // is then skipped.
                    var controlInfo = (ParamControlInfo)newValue;
                    if (controlInfo != null)
                        baseChildOperatePanel.UpdateParameterControl(controlInfo);
                    break;

                case "ApplyGatingOffStatus":
                    var dictParameterControlInfo = newValue as Dictionary<string, ParamControlInfo>;
                    if (dictParameterControlInfo != null)
                        baseChildOperatePanel.ApplyGatingOffStatus(dictParameterControlInfo);
                    break;
                case "ApplyVisibilityChange":
                    {
                        // The expected shape is {parameterId, hiddenFlag}.
                        var parameterVisibilityInfo = newValue as object[];
                        if (parameterVisibilityInfo != null)
                            UpdateParameterVisibility(parameterVisibilityInfo);
                    }
                    break;
            }
        }

        /// <summary>
        /// Replies to asynchronous requests are not processed.
        /// </summary>
        protected override void NotifyAsyncRequestFinish(UiResponseMessage[] responseMessages)
        {
        }

        #region Methods

        /// <summary>
        /// Sends one GetInfoRqst for this panel and returns the Value of the first reply if it is a
        /// GetInfoRsp, otherwise null. Any further replies are ignored.
        /// </summary>
        protected Object SendGetInfoRequest(String infoId)
        {
            GetInfoRqst requestMessage = new GetInfoRqst(panelId);
            requestMessage.InfoId = infoId;

            UiResponseMessage[] responseMessage = base.SendRequestsSync(new UiRequestMessage[] { requestMessage }, false);
            if (responseMessage != null && responseMessage.Length > 0)
            {
                var msg = responseMessage[0] as GetInfoRsp;
                if (msg != null)
                {
                    return msg.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the boxed Success flag, or null when there is no SetInfoRsp reply.
        /// </summary>
        protected Object SendSetInfoRequest(String infoId, Object arguments)
        {
            SetInfoRqst requestMessage = new SetInfoRqst(panelId);
            requestMessage.InfoId = infoId;
            requestMessage.Value = arguments;

            UiResponseMessage[] responseMessage = base.SendRequestsSync(new UiRequestMessage[] { requestMessage }, false);
            if (responseMessage != null && responseMessage.Length > 0)
            {
                var msg = responseMessage[0] as SetInfoRsp;
                if (msg != null)
                {
                    return msg.Success;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns Result from a PerformActionRspExt reply, or null otherwise, so a caller cannot
        /// tell a null result from a missing reply.
        /// </summary>
        protected Object SendPerformActionRequest(string actionId, Object arguments)
        {
            PerformActionRqst requestMessage = new PerformActionRqst(panelId);
            requestMessage.ActionId = actionId;
            requestMessage.Arguments = arguments;

            UiResponseMessage[] responseMessage = base.SendRequestsSync(new UiRequestMessage[] { requestMessage }, false);
            if (responseMessage != null && responseMessage.Length > 0)
            {
                var msg = responseMessage[0] as PerformActionRspExt;
                if (msg != null)
                {
                    return msg.Result;
                }
            }
            return null;
        }

        protected void SendPerformActionRequestAsync(string actionId, Object arguments)
        {
            PerformActionRqst requestMessage = new PerformActionRqst(panelId);
            requestMessage.ActionId = actionId;
            requestMessage.Arguments = arguments;

            // Hands the message off without waiting for a reply.
            SendRequestAsync(new UiRequestMessage[] { requestMessage });
        }

        private void UpdateParameterVisibility(object[] parameterVisibilityInfo)
        {
            const int paramIdIndex = 0;
            const int paramVisibilityIndex = 1;
            // Arrays shorter than two are ignored. Example: {"P1", "True"} parses to hidden = true
            // and hides P1's control, while {"P1", "yes"} fails TryParse and changes nothing.
            // TryParse ignores case, so a boxed bool and "false" both work.
            if (parameterVisibilityInfo != null && parameterVisibilityInfo.Length >= 2)
            {

                //Get Param Id and Visibility
                // ArrayData[0] is Id and ArrayData[1] is Visibility
                var id = parameterVisibilityInfo[paramIdIndex].ToString();
                bool isParameterHidden;
                if (bool.TryParse(parameterVisibilityInfo[paramVisibilityIndex].ToString(), out isParameterHidden))
                {
                    //This will handle in sub classes
                    baseChildOperatePanel.HideOrShowControlOnParameterVisibilityChanged(id, isParameterHidden);
                }
            }
        }
        #endregion Methods
    }
}
