using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using ArchitectureLayer.Architecture;
using DeviceView.ControlPanel.BaseZone;
using GUILibraryInterfaces.BaseClassContainer;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;

namespace DeviceView
{
    /// <summary>
    /// The command panel of the device view ("DeviceView.CommandPanel"): the control panel zones its
    /// configuration lists, &lt;Zone panel="registered panel id"/&gt;, one under the other, each
    /// zone initialized once its layout is built. Given the
    /// kernel, it hands itself and the system device's functions to the CommandPanelDisplay
    /// service, which checks and unchecks the "Command panel" function that shows it.
    /// </summary>
    public class CommandPanel : PanelContainer
    {
        private readonly List<ReferencedPanelContainer> zones = new List<ReferencedPanelContainer>();

        public override void SetKernel(IKernel kernel)
        {
            base.SetKernel(kernel);
            SystemDeviceBrick systemDevice = kernel?.ElementsProvider.GetElements<SystemDeviceBrick>().FirstOrDefault();
            if (systemDevice != null)
                kernel.ServicesManager.GetService<CommandPanelDisplayService>(CommandPanelDisplayService._ServiceId)?.Initialize(this, systemDevice.functionManager);
        }

        public override void SetConfiguration(string buffer)
        {
            base.SetConfiguration(buffer);
            XmlDocument document = new XmlDocument();
            document.LoadXml("<Zones>" + buffer + "</Zones>");
            foreach (XmlElement zone in document.DocumentElement.SelectNodes("Zone"))
            {
                var container = new ReferencedPanelContainer { Dock = DockStyle.Top };
                container.PSReferencedPanelId.identifierPanel = zone.GetAttribute("panel");
                zones.Add(container);
                Controls.Add(container);
                container.BringToFront();
            }
        }

        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);
            foreach (ReferencedPanelContainer zone in zones)
            {
                GetReferencedPanel(panelId, zone);
                zone.BuildLayout(zone.PSReferencedPanelId.identifierPanel);
                foreach (ZoneBase zonePanel in zone.Controls.OfType<ZoneBase>())
                    zonePanel.Initialize();
            }
        }

        public override void DestroyLayout()
        {
            zones.ForEach(zone => zone.DestroyLayout());
            base.DestroyLayout();
        }

        public override void Unload()
        {
            zones.ForEach(zone => zone.Unload());
            base.Unload();
        }
    }
}
