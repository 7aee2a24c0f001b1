using System.Windows.Forms;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.UIPresenter;
using HMIDeviceLibrary.SketchView;

namespace CommonDtmPanels.Ethernet.Settings
{
    /// <summary>
    /// The drive I/O profile page: the drive's Ethernet profile, and under it the grid panels of
    /// the I/O scanning inputs and outputs, whose ids its business presenter names
    /// ("InPutGridPanel", "OutPutPanel"); the profile follows the presenter's "Profile" property.
    /// </summary>
    public class DriveIOProfilePanel : SketchViewBase
    {
        protected Label DeviceIOProfileLabel = new Label { AutoSize = true, Text = "I/O profile" };
        protected Label lblInput = new Label { AutoSize = true, Text = "Inputs" };
        protected Label lblOutput = new Label { AutoSize = true, Text = "Outputs" };
        private readonly Label profile = new Label { AutoSize = true };
        private readonly Panel inputArea = new Panel { Dock = DockStyle.Fill };
        private readonly Panel outputArea = new Panel { Dock = DockStyle.Fill };

        public DriveIOProfilePanel()
        {
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1 };
            foreach (Control control in new Control[] { DeviceIOProfileLabel, profile, lblInput, inputArea, lblOutput, outputArea })
            {
                layout.RowStyles.Add(control is Panel ? new RowStyle(SizeType.Percent, 50) : new RowStyle(SizeType.AutoSize));
                layout.Controls.Add(control);
            }
            Controls.Add(layout);
        }

        private SketchViewBasePresenter Presenter => SketchViewPresenter as SketchViewBasePresenter;

        public override HMIPresenter CreateHMIPresenter(string id)
        {
            panelId = id;
            return SketchViewPresenter ?? (SketchViewPresenter = new SketchViewBasePresenter(id, this));
        }

        public override HMIPresenter GetHMIPresenter(string id)
        {
            return SketchViewPresenter;
        }

        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);
            profile.Text = Presenter?.SendGetInfoRequest("Profile") as string;
            ShowGrid(inputArea, Presenter?.SendGetInfoRequest("InPutGridPanel") as string, context);
            ShowGrid(outputArea, Presenter?.SendGetInfoRequest("OutPutPanel") as string, context);
        }

        public override bool UpdatePropertyValue(string propertyName, object propertyValue)
        {
            if (propertyName == "Profile")
                profile.Text = propertyValue as string;
            return base.UpdatePropertyValue(propertyName, propertyValue);
        }

        private void ShowGrid(Panel area, string gridPanelId, string context)
        {
            PanelContainer grid = string.IsNullOrEmpty(gridPanelId) ? null : GetPanel(gridPanelId);
            area.Controls.Clear();
            if (grid == null)
                return;
            grid.Dock = DockStyle.Fill;
            area.Controls.Add(grid);
            grid.BuildLayout(context);
        }
    }
}
