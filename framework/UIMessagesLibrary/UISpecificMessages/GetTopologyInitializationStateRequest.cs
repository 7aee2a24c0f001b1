using System;
using UIMessagesLibrary.UIGenericMessage;

namespace UIMessagesLibrary.UISpecificMessages
{
    /// <summary>Asks whether the device topology is initialized (the device view's business presenter answers).</summary>
    [Serializable]
    public class GetTopologyInitializationStateRequest : PanelRequest
    {
        public GetTopologyInitializationStateRequest(string panelId) : base(panelId)
        {
        }
    }
}
