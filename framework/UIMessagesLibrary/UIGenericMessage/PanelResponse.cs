using System;
using KernelInterfaces.Techno;

namespace UIMessagesLibrary.UIGenericMessage
{
    /// <summary>A response of a panel's business presenter; PanelId names the panel it answers.</summary>
    [Serializable]
    public abstract class PanelResponse : UiResponseMessage
    {
        protected PanelResponse(string panelId)
        {
            PanelId = panelId;
        }

        public string PanelId { get; }
    }
}
