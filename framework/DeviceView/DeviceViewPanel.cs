using System.Windows.Forms;
using CommonFmkMessages;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.UIPresenter;

namespace DeviceView
{
    /// <summary>
    /// The device view, the DTM's main screen (panel "DeviceView", business presenter
    /// GUIDeviceLibrary.DeviceView.DeviceViewBusinessPresenter): the tabs panel
    /// ("DeviceView.TabsPanel"), the command panel ("DeviceView.CommandPanel", where one is
    /// registered) shown while its function is checked and not hidden, and the action area shown
    /// in blocked mode.
    /// </summary>
    public class DeviceViewPanel : PanelContainer
    {
        public const string TabsPanelId = "DeviceView.TabsPanel";
        public const string CommandPanelId = "DeviceView.CommandPanel";

        private readonly ReferencedPanelContainer tabsPanel = new ReferencedPanelContainer { Dock = DockStyle.Fill };
        private readonly ReferencedPanelContainer commandPanel = new ReferencedPanelContainer { Dock = DockStyle.Right, Width = 280, Visible = false };
        private readonly Panel actionArea = new Panel { Dock = DockStyle.Bottom, Height = 40, Visible = false };
        private bool commandPanelChecked;
        private bool commandPanelHidden;

        public DeviceViewPanel()
        {
            tabsPanel.PSReferencedPanelId.identifierPanel = TabsPanelId;
            commandPanel.PSReferencedPanelId.identifierPanel = CommandPanelId;
            Controls.Add(tabsPanel);
            Controls.Add(commandPanel);
            Controls.Add(actionArea);
        }

        public override HMIPresenter CreateHMIPresenter(string id)
        {
            panelId = id;
            hmiPresenter = new DeviceViewHMIPresenter(id, this);
            return hmiPresenter;
        }

        /// <summary>
        /// Shows the tabs and the command panel, tells the business side the view is visible, and
        /// opens the topology tab while no topology is initialized.
        /// </summary>
        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);
            GetReferencedPanel(panelId, tabsPanel);
            tabsPanel.BuildLayout(TabsPanelId);
            GetReferencedPanel(panelId, commandPanel);
            commandPanel.BuildLayout(CommandPanelId);
            hmiPresenter?.SetInfo("ChangeVisibility", true);
            if (hmiPresenter is DeviceViewHMIPresenter presenter && !presenter.IsTopologyInitialized())
                tabsPanel.GetPanel(TabsPanelId)?.SetPropertyValue("ActivateTab", new ActivateTabPageAttribute { OwnerID = "System", TabPageID = "TopologyTabPage" });
        }

        public override void DestroyLayout()
        {
            hmiPresenter?.SetInfo("ChangeVisibility", false);
            tabsPanel.DestroyLayout();
            commandPanel.DestroyLayout();
            base.DestroyLayout();
        }

        public override void Unload()
        {
            tabsPanel.Unload();
            commandPanel.Unload();
            base.Unload();
        }

        internal void CommandPanelChecked(bool isChecked)
        {
            commandPanelChecked = isChecked;
            ShowCommandPanel();
        }

        internal void CommandPanelHidden(bool hidden)
        {
            commandPanelHidden = hidden;
            ShowCommandPanel();
        }

        private void ShowCommandPanel()
        {
            commandPanel.Visible = commandPanelChecked && !commandPanelHidden;
        }

        internal void ActionAreaVisible(bool visible)
        {
            actionArea.Visible = visible;
        }

        internal void CloseApplication()
        {
            ParentForm?.Close();
        }
    }
}
