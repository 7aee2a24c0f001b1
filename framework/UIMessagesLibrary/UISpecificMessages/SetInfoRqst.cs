using System;
using UIMessagesLibrary.UIGenericMessage;

namespace UIMessagesLibrary.UISpecificMessages
{
    /// <summary>Asks a panel's business presenter to set the value of one information.</summary>
    [Serializable]
    public class SetInfoRqst : PanelRequest
    {
        public SetInfoRqst(string panelId) : base(panelId)
        {
        }

        public string InfoId { get; set; }

        public object Value { get; set; }
    }
}
