using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace HMIDeviceLibrary.SketchView
{
    /// <summary>
    /// The HMI presenter of a sketch view panel: the informations its asynchronous requests bring
    /// back become the panel's property values of the same names.
    /// </summary>
    public class SketchViewBasePresenter : HMIPresenter
    {
        public SketchViewBasePresenter(string panelId, PanelContainer panelContainer)
            : base(panelId, panelContainer)
        {
        }

        /// <summary>The value the business presenter answers for the information; null when it answers none.</summary>
        public object SendGetInfoRequest(string infoId)
        {
            UiResponseMessage[] responses = SendRequestsSync(new UiRequestMessage[] { new GetInfoRqst(panelId) { InfoId = infoId } });
            return responses != null && responses.Length > 0 ? (responses[0] as GetInfoRsp)?.Value : null;
        }

        protected override void NotifyAsyncRequestFinish(UiResponseMessage[] responseMessages)
        {
            if (responseMessages == null)
                return;
            foreach (UiResponseMessage response in responseMessages)
            {
                if (response is GetInfoRsp info && info.InfoId != null)
                    panelContainer?.UpdatePropertyValue(info.InfoId, info.Value);
            }
        }
    }
}
