using System;
using UIMessagesLibrary.UIGenericMessage;

namespace UIMessagesLibrary.UISpecificMessages
{
    /// <summary>Whether the device topology is initialized.</summary>
    [Serializable]
    public class GetTopologyInitializationStateResponse : PanelResponse
    {
        public GetTopologyInitializationStateResponse(string panelId) : base(panelId)
        {
        }

        public bool IsInitialized { get; set; }
    }
}
