using System;
using UIMessagesLibrary.UIGenericMessage;

namespace UIMessagesLibrary.UISpecificMessages
{
    /// <summary>A named event with its value, raised by a business presenter for its panel.</summary>
    [Serializable]
    public class HMIEventMessage : PanelEvent
    {
        public HMIEventMessage(string panelId, string hmiEvent, object value) : base(panelId)
        {
            HmiEvent = hmiEvent;
            Value = value;
        }

        public string HmiEvent { get; }

        public object Value { get; }
    }
}
