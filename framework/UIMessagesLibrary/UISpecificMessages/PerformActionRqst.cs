using System;
using UIMessagesLibrary.UIGenericMessage;

namespace UIMessagesLibrary.UISpecificMessages
{
    /// <summary>Asks a panel's business presenter to perform an action.</summary>
    [Serializable]
    public class PerformActionRqst : PanelRequest
    {
        public PerformActionRqst(string panelId) : base(panelId)
        {
        }

        public string ActionId { get; set; }

        public object Arguments { get; set; }
    }
}
