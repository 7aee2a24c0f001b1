using System;
using System.Windows.Forms;

namespace Operate.HMIControls
{
    /// <summary>
    /// One monitored parameter: its code, long label, value and unit, with a unit choice between
    /// its own unit and "%" where the unit may change, and a remove button, in one table row.
    /// </summary>
    public class MonitoringParameterControl : UserControl
    {
        private const string PercentUnit = "%";

        private readonly TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 5, RowCount = 1, AutoSize = true };
        private readonly System.Windows.Forms.Label codeLabel = new System.Windows.Forms.Label { AutoSize = true };
        private readonly System.Windows.Forms.Label longLabel = new System.Windows.Forms.Label { AutoSize = true };
        private readonly System.Windows.Forms.Label valueLabel = new System.Windows.Forms.Label { AutoSize = true };
        private readonly ComboBox unitBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 60 };
        private readonly Button removeButton = new Button { Text = "X", Width = 24 };
        private readonly ToolTip toolTip = new ToolTip();

        public MonitoringParameterControl()
        {
            table.Controls.Add(codeLabel, 0, 0);
            table.Controls.Add(longLabel, 1, 0);
            table.Controls.Add(valueLabel, 2, 0);
            table.Controls.Add(unitBox, 3, 0);
            table.Controls.Add(removeButton, 4, 0);
            Controls.Add(table);
            AutoSize = true;
            removeButton.Click += (sender, e) => ControlRemoved?.Invoke(this, e);
            unitBox.SelectionChangeCommitted += (sender, e) =>
            {
                SelectedUnit = unitBox.SelectedItem as string;
                UnitChanged?.Invoke(this, e);
            };
        }

        /// <summary>Raised when the remove button is clicked.</summary>
        public new event EventHandler<EventArgs> ControlRemoved;

        /// <summary>Raised when the user picks another unit; SelectedUnit holds it.</summary>
        public event EventHandler<EventArgs> UnitChanged;

        public string Code
        {
            get => codeLabel.Text;
            set => codeLabel.Text = value;
        }

        public string LongLabel
        {
            get => longLabel.Text;
            set => longLabel.Text = value;
        }

        public string Value
        {
            get => valueLabel.Text;
            set => valueLabel.Text = value;
        }

        /// <summary>The parameter's own unit.</summary>
        public string Unit { get; set; }

        /// <summary>The unit the value is shown in: the own unit or "%".</summary>
        public string SelectedUnit { get; set; }

        public bool UnitChangeSupported { get; set; }

        public bool RemoveButtonEnabled
        {
            get => removeButton.Enabled;
            set => removeButton.Enabled = value;
        }

        public string ToolTipText
        {
            get => toolTip.GetToolTip(longLabel);
            set
            {
                toolTip.SetToolTip(codeLabel, value);
                toolTip.SetToolTip(longLabel, value);
            }
        }

        /// <summary>Fills the unit choice once the properties are set: "%" joins the own unit only where the unit may change.</summary>
        public void Init()
        {
            unitBox.Items.Clear();
            if (!string.IsNullOrEmpty(Unit))
            {
                unitBox.Items.Add(Unit);
            }
            if (UnitChangeSupported)
            {
                unitBox.Items.Add(PercentUnit);
            }
            unitBox.SelectedItem = SelectedUnit;
            unitBox.Enabled = unitBox.Items.Count > 1;
            unitBox.Visible = unitBox.Items.Count > 0;
        }
    }
}
