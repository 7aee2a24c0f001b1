using System;
using UIMessagesLibrary.UIGenericMessage;

namespace UIMessagesLibrary.UISpecificMessages
{
    /// <summary>Tells whether a SetInfoRqst succeeded.</summary>
    [Serializable]
    public class SetInfoRsp : PanelResponse
    {
        public SetInfoRsp(string panelId) : base(panelId)
        {
        }

        public string InfoId { get; set; }

        public bool Success { get; set; }
    }
}
