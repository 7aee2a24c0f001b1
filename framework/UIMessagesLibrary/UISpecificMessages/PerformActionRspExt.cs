using System;
using UIMessagesLibrary.UIGenericMessage;

namespace UIMessagesLibrary.UISpecificMessages
{
    /// <summary>A PerformActionRsp that also carries the result of the action.</summary>
    [Serializable]
    public class PerformActionRspExt : PerformActionRsp
    {
        public PerformActionRspExt(string panelId) : base(panelId)
        {
        }

        public object Result { get; set; }
    }
}
