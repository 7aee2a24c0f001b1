using System;
using CommonFmkMessages;
using RENLAVO.SysDev.Architecture;

namespace DeviceView
{
    /// <summary>"DeviceView.TabsPanel.EnableTab" (device path, tab id, enabled): enables or disables the tab's page.</summary>
    public class EnableTabService : TabStateService
    {
        public EnableTabService(SystemDeviceBrick serviceOwner)
            : base(TabsPanelId + ".EnableTab", serviceOwner)
        {
        }

        protected override Tuple<string, object> TabState(string device, string tabId, object[] arguments)
        {
            return Tuple.Create<string, object>("EnableTab|" + device + "|" + tabId,
                new EnableTabPageAttribute { OwnerID = device, TabPageID = tabId, EnableState = Convert.ToBoolean(arguments[2]) });
        }
    }
}
