using System;
using UIMessagesLibrary.UIGenericMessage;

namespace UIMessagesLibrary.UISpecificMessages
{
    /// <summary>Tells whether a PerformActionRqst succeeded.</summary>
    [Serializable]
    public class PerformActionRsp : PanelResponse
    {
        public PerformActionRsp(string panelId) : base(panelId)
        {
        }

        public string ActionId { get; set; }

        public bool Success { get; set; }
    }
}
