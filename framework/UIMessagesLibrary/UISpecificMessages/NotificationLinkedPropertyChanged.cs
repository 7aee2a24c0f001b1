using System;
using UIMessagesLibrary.UIGenericMessage;

namespace UIMessagesLibrary.UISpecificMessages
{
    /// <summary>Tells a panel that the data linked to one of its properties has a new value.</summary>
    [Serializable]
    public class NotificationLinkedPropertyChanged : PanelEvent
    {
        public NotificationLinkedPropertyChanged(string panelId) : base(panelId)
        {
        }

        public string PropertyName { get; set; }

        public object PropertyValue { get; set; }
    }
}
