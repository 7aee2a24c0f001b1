using System;
using CommonFmkMessages;
using RENLAVO.SysDev.Architecture;

namespace DeviceView
{
    /// <summary>"DeviceView.TabsPanel.ChangeVisibilityOfTab" (device path, tab id, shown): shows or hides the tab.</summary>
    public class ChangeVisibilityOfTabService : TabStateService
    {
        public ChangeVisibilityOfTabService(SystemDeviceBrick serviceOwner)
            : base(TabsPanelId + ".ChangeVisibilityOfTab", serviceOwner)
        {
        }

        protected override Tuple<string, object> TabState(string device, string tabId, object[] arguments)
        {
            return Tuple.Create<string, object>("ShowTab|" + device + "|" + tabId,
                new ShowTabPageAttribute { OwnerID = device, TabPageID = tabId, ShowedState = Convert.ToBoolean(arguments[2]) });
        }
    }
}
