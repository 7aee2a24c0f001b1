/*
 * Connects a device panel to the request and response messaging inherited from HMIPresenter.
 * Incoming event messages are matched on their InfoId and passed to panel setters. Getters send a
 * synchronous GetInfo request for a string id and turn the reply into a value. Actions go out as
 * PerformAction requests: some synchronous, some asynchronous. Asynchronous replies come back
 * through NotifyAsyncRequestFinish, which forwards only ExportTopology results to the panel.
 */
using System;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using UIMessagesLibrary.CommonObjects;
using UIMessagesLibrary.UISpecificMessages;

namespace HMIDeviceLibraryV2.MyDeviceV2
{
    public class MyDevicePresenterV2 : HMIPresenter
    {
        /// <summary>
        /// Taken from the container with an "as" cast, so it holds a panel only when the container
        /// really is a MyDevicePanelV2.
        /// </summary>
        private readonly MyDevicePanelV2 _panel;

        public MyDevicePresenterV2(string panelId, PanelContainer panelContainer)
            : base(panelId, panelContainer)
        {
            _panel = panelContainer as MyDevicePanelV2;
        }

        public override void SetMessagesFromExternal(UiEventMessage[] eventMessages)
        {
            // Messages that are not EventInfo are skipped here but still reach the base class at
            // the end.
            for (ushort i = 0; i < eventMessages.Length; i++)
            {
                var eI = eventMessages[i] as EventInfo;
                if (eI != null)
                {
                    SetHMIInfo(eI.InfoId, eI.Value);
                }

                // This id first goes through SetHMIInfo, which has no case for it and does
                // nothing; the value is then cast to string, and a non-string value throws
                // InvalidCastException.
                if (eI?.InfoId == "UpdateQRCodeLink")
                {
                    _panel.SetQrCodeImage((string)eI.Value);
                }
            }
            // Runs after the panel updates, so base handling sees the same array once the panel
            // has been refreshed.
            base.SetMessagesFromExternal(eventMessages);
        }

        public string GetDriveFamily()
        {
            // Stays null only when the request throws; a reply with no value gives an empty string
            // instead.
            string result = null;
            try
            {
                var obj = SendGetInfoRequest("GetDriveFamily");
                // A reply value of 42, for example, becomes "42".
                result = obj?.ToString() ?? string.Empty;
            }
            catch (Exception e)
            {
            }
            return result;
        }
        public void PerformAction(string actionId, object args)
        {
            try
            {
                var performActionRqs = new PerformActionRqst(panelId)
                {
                    ActionId = actionId,
                    Arguments = args
                };
                // The reply arrives later through NotifyAsyncRequestFinish; exceptions raised
                // while sending are swallowed.
                SendRequestAsync(new UiRequestMessage[] { performActionRqs });
            }
            catch (Exception e)
            {
            }
        }
        public string GetQRCodeLink()
        {
            string result = null;
            try
            {
                var obj = SendGetInfoRequest("GetQRCodeLink");
                result = obj?.ToString() ?? string.Empty;
            }
            catch (Exception e)
            {
            }
            return result;
        }

        public string GetDtmVersion()
        {
            // Unlike the other getters this does not catch; a missing or null response gives an
            // empty string.
            return SendGetInfoRequest("GetDtmVersion")?.ToString() ?? string.Empty;
        }
        protected override void NotifyAsyncRequestFinish(UiResponseMessage[] responseMessages)
        {
            try
            {
                if (responseMessages != null && responseMessages.Length != 0)
                {
                    // Only the first response is examined, and only ExportTopology results of the
                    // extended response type reach the panel.
                    if (responseMessages[0] is PerformActionRspExt sRsp && sRsp.ActionId == "ExportTopology")
                    {
                        _panel.ShowPerformActionResponse(sRsp);
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Returns the Value of the first response when it is a GetInfoRsp, otherwise null; callers
        /// map null to an empty string.
        /// </summary>
        private object SendGetInfoRequest(string infoId)
        {
            var getInfoRqs = new GetInfoRqst(panelId)
            {
                InfoId = infoId
            };
            var responses = SendRequestsSync(new UiRequestMessage[] { getInfoRqs }, true);
            if (responses != null && responses.Length != 0)
            {
                if (responses[0] is GetInfoRsp getInfoRsp)
                {
                    return getInfoRsp.Value;
                }
            }
            return null;
        }
        private void SetHMIInfo(string infoId, object newValue) 
        {
            // Ids without a case, such as UpdateQRCodeLink, fall through and are ignored.
            switch (infoId)
            {
                case "DeviceBitmap":
                    _panel.SetDeviceBitmap(newValue?.ToString());
                    break;
                case "Product_Range_Bitmap":
                    _panel.SetProductRangeBitMap(newValue?.ToString());
                    break;
                case "Product_Range_Name":
                    _panel.SetDtmRageValue(newValue?.ToString());
                    break;
                case "DataVisualizationService":
                    // The null check comes first because unboxing null to bool would throw; a
                    // non-bool value still throws InvalidCastException.
                    if (newValue != null)
                        _panel.SetLocateDeviceButtonState((bool)newValue);
                    break;
            }
        }
        internal void ExecuteFunctionId(string functionId) 
        {
            var performActionRqs = new PerformActionRqst(panelId)
            {
                ActionId = "ExecuteFunction",
                Arguments = functionId
            };
            // Synchronous, with the response discarded; unlike PerformAction, this method lets any
            // exception reach the caller.
            SendRequestsSync(new UiRequestMessage[] { performActionRqs });
        }

        internal void ExecuteService(string serviceId, bool startService)
        {
            var performActionRqs = new PerformActionRqst(panelId)
            {
                ActionId = "ExecuteService",
                Arguments = new object[] { serviceId, startService }
            };

            // The reply comes back through NotifyAsyncRequestFinish, which ignores it unless it is
            // an ExportTopology response.
            SendRequestAsync(new UiRequestMessage[] { performActionRqs });
        }

        internal ServiceType GetServiceType(string serviceId)
        {
            // Returned unchanged when there are no responses or the first one is null.
            var serviceType = default(ServiceType);
            var getInfoRqs = new GetInfoRqst(panelId)
            {
                InfoId = "GetServiceType",
                arguments = new object[] { serviceId }
            };
            var responses = SendRequestsSync(new UiRequestMessage[] { getInfoRqs });
            if (responses != null && responses.Length != 0)
            {
                // A direct cast, so a first response of another message type throws
                // InvalidCastException instead of falling back to the default.
                var getInfoRsp = (GetInfoRsp)responses[0];
                if (getInfoRsp != null)
                {
                    serviceType = (ServiceType)getInfoRsp.Value;
                }
            }
            return serviceType;
        }
    }
}
