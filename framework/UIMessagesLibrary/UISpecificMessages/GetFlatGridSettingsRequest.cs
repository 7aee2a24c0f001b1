using System;
using UIMessagesLibrary.UIGenericMessage;

namespace UIMessagesLibrary.UISpecificMessages
{
    /// <summary>Asks a flat grid panel's business presenter for the grid's settings and rows.</summary>
    [Serializable]
    public class GetFlatGridSettingsRequest : PanelRequest
    {
        public GetFlatGridSettingsRequest(string panelId) : base(panelId)
        {
        }
    }
}
