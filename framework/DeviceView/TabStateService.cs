using System;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace DeviceView
{
    /// <summary>
    /// Base of the tab services "DeviceView.TabsPanel.*" (arguments: device path, tab id, and a
    /// bool where the service takes one): each records the tab's state as a functional property of
    /// the tabs panel, which reaches the tabs shown and those created later. Answers false when
    /// the system device has no GUI manager.
    /// </summary>
    public abstract class TabStateService : SynchronousService
    {
        public const string TabsPanelId = DeviceViewPanel.TabsPanelId;

        protected TabStateService(string serviceId, SystemDeviceBrick serviceOwner)
            : base(serviceId, serviceOwner)
        {
        }

        /// <summary>The property name and value that record the state the arguments give.</summary>
        protected abstract Tuple<string, object> TabState(string device, string tabId, object[] arguments);

        protected override object[] DoExecute(params object[] arguments)
        {
            var guiManager = ((SystemDeviceBrick)ServiceOwner).guiManager;
            if (guiManager == null)
                return new object[] { false };
            Tuple<string, object> state = TabState((string)arguments[0], (string)arguments[1], arguments);
            guiManager.SetFunctionalProperty(TabsPanelId, state.Item1, state.Item2);
            return new object[] { true };
        }
    }
}
