using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using CommonFmkMessages;
using GUILibraryInterfaces.BaseClassContainer;
using ParametersManager.Architecture;
using RENLAVO.SysDev.Architecture;

namespace DeviceView
{
    /// <summary>
    /// The tabs of the device view ("DeviceView.TabsPanel"). Its configuration lists the tabs,
    /// &lt;Tab id="..." device="..." panel="registered panel id" text="..." [dataSet="..."]/&gt;; each
    /// page shows the panel registered under its panel id, created when the page is first selected,
    /// and again after the system device applies a topology; a tab's dataSet (the monitoring tab's
    /// drive monitoring group) is the DATA_SOURCE_DATASET it sets on its panel. The selected tab is
    /// the environment's ATB#ActiveTab. The tab services (TabStateService) set on it the
    /// shown, enabled and active state of a tab, by device and tab id.
    /// </summary>
    public class TabsPanel : PanelContainer
    {
        private const string ExtraDataModel = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private const string ActiveTabPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveTab";
        private const string SystemDevicePath = "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";
        private const string DataSourceDataSet = "DATA_SOURCE_DATASET";

        private readonly TabControl tabs = new TabControl { Dock = DockStyle.Fill };
        private readonly List<TabPage> pages = new List<TabPage>();
        private readonly Dictionary<TabPage, string> dataSets = new Dictionary<TabPage, string>();
        private bool layoutBuilt;

        public TabsPanel()
        {
            Controls.Add(tabs);
            tabs.SelectedIndexChanged += (sender, e) => ShowPage(tabs.SelectedTab);
        }

        public override void SetConfiguration(string buffer)
        {
            base.SetConfiguration(buffer);
            XmlDocument document = new XmlDocument();
            document.LoadXml("<Tabs>" + buffer + "</Tabs>");
            foreach (XmlElement tab in document.DocumentElement.SelectNodes("Tab"))
            {
                var container = new ReferencedPanelContainer { Dock = DockStyle.Fill };
                container.PSReferencedPanelId.identifierPanel = tab.GetAttribute("panel");
                var page = new TabPage(tab.GetAttribute("text")) { Name = tab.GetAttribute("id"), Tag = tab.GetAttribute("device") };
                page.Controls.Add(container);
                pages.Add(page);
                dataSets[page] = tab.GetAttribute("dataSet");
                tabs.TabPages.Add(page);
            }
        }

        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);
            layoutBuilt = true;
            SystemDeviceBrick system = SystemDevice;
            if (system != null)
                system.TopologyApplied += OnTopologyApplied;
            ShowPage(tabs.SelectedTab);
        }

        private SystemDeviceBrick SystemDevice => kernel?.ElementsProvider.GetElement<SystemDeviceBrick>(kernel.DomainId + SystemDevicePath);

        /// <summary>The pages' panels show the devices of the topology applied: each is created again.</summary>
        private void OnTopologyApplied()
        {
            if (IsHandleCreated && InvokeRequired)
            {
                BeginInvoke(new Action(OnTopologyApplied));
                return;
            }
            foreach (TabPage page in pages)
                ((ReferencedPanelContainer)page.Controls[0]).ReleaseChild();
            ShowPage(tabs.SelectedTab);
        }

        public override void DestroyLayout()
        {
            foreach (TabPage page in pages)
                ((ReferencedPanelContainer)page.Controls[0]).DestroyLayout();
            SystemDeviceBrick system = SystemDevice;
            if (system != null)
                system.TopologyApplied -= OnTopologyApplied;
            layoutBuilt = false;
            base.DestroyLayout();
        }

        public override void Unload()
        {
            foreach (TabPage page in pages)
                ((ReferencedPanelContainer)page.Controls[0]).Unload();
            base.Unload();
        }

        /// <summary>Applies a tab's state that a tab service sets (ShowTabPageAttribute, EnableTabPageAttribute, ActivateTabPageAttribute).</summary>
        public override void SetPropertyValue(string propertyName, object propertyValue)
        {
            if (IsHandleCreated && InvokeRequired)
            {
                BeginInvoke(new Action(() => SetPropertyValue(propertyName, propertyValue)));
                return;
            }
            base.SetPropertyValue(propertyName, propertyValue);
            if (propertyValue is ShowTabPageAttribute show)
                SetPageShown(Page(show.OwnerID, show.TabPageID), show.ShowedState);
            else if (propertyValue is EnableTabPageAttribute enable && Page(enable.OwnerID, enable.TabPageID) is TabPage enabled)
                enabled.Enabled = enable.EnableState;
            else if (propertyValue is ActivateTabPageAttribute activate && Page(activate.OwnerID, activate.TabPageID) is TabPage active && tabs.TabPages.Contains(active))
            {
                tabs.SelectedTab = active;
                ShowPage(active);
            }
        }

        private TabPage Page(string device, string tabId)
        {
            return pages.FirstOrDefault(page => page.Name == tabId && (string)page.Tag == device);
        }

        /// <summary>A hidden page leaves the tabs; shown again, it takes its place in the configuration's order.</summary>
        private void SetPageShown(TabPage page, bool shown)
        {
            if (page == null || tabs.TabPages.Contains(page) == shown)
                return;
            if (shown)
                tabs.TabPages.Insert(pages.Take(pages.IndexOf(page)).Count(tabs.TabPages.Contains), page);
            else
                tabs.TabPages.Remove(page);
        }

        /// <summary>Creates the page's panel on its first showing and makes its tab the active one.</summary>
        private void ShowPage(TabPage page)
        {
            if (page == null || !layoutBuilt)
                return;
            var container = (ReferencedPanelContainer)page.Controls[0];
            try
            {
                if (!container.HasChild())
                {
                    GetReferencedPanel(panelId, container);
                    container.BuildLayout(container.PSReferencedPanelId.identifierPanel);
                    // The group is the drive's: its presenters read it only once a topology holds the drive.
                    if (dataSets[page].Length > 0 && SystemDevice?.TopologyCreated == true)
                        container.Controls.OfType<PanelContainer>().SingleOrDefault()?.SetPropertyValue(DataSourceDataSet, dataSets[page]);
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("The panel of the tab '" + page.Name + "' cannot be shown: " + exception.Message);
            }
            kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + ExtraDataModel)?.parameterManagerPort.GetAttribute(ActiveTabPath)?.ChangeFrom(this, page.Name);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (TabPage page in pages.Where(page => !tabs.TabPages.Contains(page)))
                    page.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
