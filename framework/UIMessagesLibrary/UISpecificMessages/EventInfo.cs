using System;
using UIMessagesLibrary.UIGenericMessage;

namespace UIMessagesLibrary.UISpecificMessages
{
    /// <summary>Tells a panel the new value of one information.</summary>
    [Serializable]
    public class EventInfo : PanelEvent
    {
        public EventInfo(string panelId) : base(panelId)
        {
        }

        public string InfoId { get; set; }

        public object Value { get; set; }
    }
}
