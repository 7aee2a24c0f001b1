using System;
using UIMessagesLibrary.UIGenericMessage;

namespace UIMessagesLibrary.UISpecificMessages
{
    /// <summary>The value of an information asked by a GetInfoRqst.</summary>
    [Serializable]
    public class GetInfoRsp : PanelResponse
    {
        public GetInfoRsp(string panelId) : base(panelId)
        {
        }

        public string InfoId { get; set; }

        public object Value { get; set; }
    }
}
