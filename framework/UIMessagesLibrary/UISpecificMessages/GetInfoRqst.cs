using System;
using UIMessagesLibrary.UIGenericMessage;

namespace UIMessagesLibrary.UISpecificMessages
{
    /// <summary>Asks a panel's business presenter for the value of one information.</summary>
    [Serializable]
    public class GetInfoRqst : PanelRequest
    {
        public GetInfoRqst(string panelId) : base(panelId)
        {
        }

        public string InfoId { get; set; }

        public object[] arguments { get; set; }
    }
}
