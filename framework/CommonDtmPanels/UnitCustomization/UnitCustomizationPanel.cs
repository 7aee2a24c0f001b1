using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonDtmShared.UnitCustomization;
using GUILibraryInterfaces.DialogBox;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;

namespace CommonDtmPanels.UnitCustomization
{
    /// <summary>
    /// The unit customization dialog ("UnitCustomizationDialogBox"): one list of units for each
    /// parameter its business presenter gives ("Initialize", UnitCustomizationData: the parameter,
    /// its units, the chosen one, the factory one, read-only), named after the parameter; OK hands
    /// the chosen units back ("UpdateUnitsToModel") and closes.
    /// </summary>
    public class UnitCustomizationPanel : PSDialogBoxStandard
    {
        private readonly TableLayoutPanel units = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true };
        private List<UnitCustomizationData> data = new List<UnitCustomizationData>();
        private UnitCustomizationHmiPresenter presenter;

        public UnitCustomizationPanel()
        {
            Title = "Units";
            Size = new Size(320, 130);
            Controls.Add(units);
            units.BringToFront();
        }

        public override HMIPresenter CreateHMIPresenter(string id)
        {
            panelId = id;
            return presenter = new UnitCustomizationHmiPresenter(this);
        }

        public override HMIPresenter GetHMIPresenter(string id)
        {
            return presenter;
        }

        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);
            data = presenter?.GetInfo("Initialize") as List<UnitCustomizationData> ?? new List<UnitCustomizationData>();
            units.Controls.Clear();
            foreach (UnitCustomizationData unit in data)
            {
                var choice = new ComboBox { Name = unit.UiControl, DropDownStyle = ComboBoxStyle.DropDownList, Enabled = !unit.ReadOnly };
                choice.Items.AddRange((unit.UiValue ?? new List<string>()).Cast<object>().ToArray());
                choice.SelectedItem = unit.SelectedValue;
                units.Controls.Add(new Label { Text = unit.UiControl, AutoSize = true, Anchor = AnchorStyles.Left });
                units.Controls.Add(choice);
            }
            // An empty last row takes the rest of the table's height, so each label stays in its list's row.
            units.RowCount = data.Count + 1;
        }

        protected override bool ValidateDialog()
        {
            foreach (UnitCustomizationData unit in data)
                unit.SelectedValue = (units.Controls[unit.UiControl] as ComboBox)?.SelectedItem as string ?? unit.SelectedValue;
            presenter?.SetInfo("UpdateUnitsToModel", data);
            return true;
        }

        private sealed class UnitCustomizationHmiPresenter : HMIPresenter
        {
            public UnitCustomizationHmiPresenter(UnitCustomizationPanel panel) : base(panel.PanelId, panel)
            {
            }

            protected override void NotifyAsyncRequestFinish(UiResponseMessage[] responseMessages)
            {
            }
        }
    }
}
