using System;
using DeviceView.ControlPanel.BaseZone;
using GUILibraryInterfaces.BaseClassContainer;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace DeviceView.ControlPanel.ATVZones
{
    /// <summary>Hands each event of a zone's business presenter (an EventInfo: its id and value) to the zone.</summary>
    public class ATVZonePresenter : ZoneBasePresenter
    {
        private readonly Action<string, object> eventInfoReceived;

        public ATVZonePresenter(string panelId, PanelContainer zone, Action<string, object> eventInfoReceived) : base(panelId, zone)
        {
            this.eventInfoReceived = eventInfoReceived;
        }

        public override void SetMessagesFromExternal(UiEventMessage[] eventMessages)
        {
            foreach (UiEventMessage eventMessage in eventMessages ?? new UiEventMessage[0])
            {
                if (eventMessage is EventInfo eventInfo)
                    eventInfoReceived(eventInfo.InfoId, eventInfo.Value);
            }
            base.SetMessagesFromExternal(eventMessages);
        }
    }
}
