using System;
using KernelInterfaces.Techno;

namespace UIMessagesLibrary.UIGenericMessage
{
    /// <summary>
    /// A request sent by a panel's HMI presenter; PanelId names the panel whose business presenter
    /// treats it.
    /// </summary>
    [Serializable]
    public abstract class PanelRequest : UiRequestMessage
    {
        protected PanelRequest(string panelId)
        {
            PanelId = panelId;
        }

        public string PanelId { get; }
    }
}
