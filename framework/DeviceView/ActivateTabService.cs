using System;
using CommonFmkMessages;
using RENLAVO.SysDev.Architecture;

namespace DeviceView
{
    /// <summary>"DeviceView.TabsPanel.ActivateTab" (device path, tab id): selects the tab; the last one asked stays selected.</summary>
    public class ActivateTabService : TabStateService
    {
        public ActivateTabService(SystemDeviceBrick serviceOwner)
            : base(TabsPanelId + ".ActivateTab", serviceOwner)
        {
        }

        protected override Tuple<string, object> TabState(string device, string tabId, object[] arguments)
        {
            return Tuple.Create<string, object>("ActivateTab", new ActivateTabPageAttribute { OwnerID = device, TabPageID = tabId });
        }
    }
}
