using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace DeviceView
{
    /// <summary>
    /// The device view's side of its business presenter: the command panel, action area and close
    /// events go to the panel; it asks whether the topology is initialized.
    /// </summary>
    public class DeviceViewHMIPresenter : HMIPresenter
    {
        private readonly DeviceViewPanel panel;

        public DeviceViewHMIPresenter(string panelId, PanelContainer panelContainer)
            : base(panelId, panelContainer)
        {
            panel = (DeviceViewPanel)panelContainer;
        }

        public bool IsTopologyInitialized()
        {
            UiResponseMessage[] responses = SendRequestsSync(new UiRequestMessage[] { new GetTopologyInitializationStateRequest(panelId) }, false);
            return responses != null && responses.Length > 0 && (responses[0] as GetTopologyInitializationStateResponse)?.IsInitialized == true;
        }

        public override void SetMessagesFromExternal(UiEventMessage[] eventMessages)
        {
            foreach (UiEventMessage eventMessage in eventMessages)
            {
                if (!(eventMessage is HMIEventMessage message))
                    continue;
                switch (message.HmiEvent)
                {
                    case "CommandPanelChecked":
                        panel.CommandPanelChecked((bool)message.Value);
                        break;
                    case "CommandPanelHidden":
                        panel.CommandPanelHidden((bool)message.Value);
                        break;
                    case "ActionAreaVisibilityStatus":
                        panel.ActionAreaVisible((bool)message.Value);
                        break;
                    case "CloseApplication":
                        panel.CloseApplication();
                        break;
                }
            }
            base.SetMessagesFromExternal(eventMessages);
        }

        protected override void NotifyAsyncRequestFinish(UiResponseMessage[] responseMessages)
        {
        }
    }
}
