using System;
using UIMessagesLibrary.UIGenericMessage;

namespace UIMessagesLibrary.UISpecificMessages
{
    /// <summary>Asks the value of an attribute of the device's model.</summary>
    [Serializable]
    public class GetAttributeValueRequest : PanelRequest
    {
        public GetAttributeValueRequest(string panelId) : base(panelId)
        {
        }
    }
}
