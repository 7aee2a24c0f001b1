using System;
using KernelInterfaces.Techno;

namespace UIMessagesLibrary.UIGenericMessage
{
    /// <summary>An event raised by a panel's business presenter for the HMI presenter of that panel.</summary>
    [Serializable]
    public abstract class PanelEvent : UiEventMessage
    {
        protected PanelEvent(string panelId)
        {
            PanelId = panelId;
        }

        public string PanelId { get; }
    }
}
