using System.Windows.Forms;

namespace Operate.HMIControls
{
    /// <summary>
    /// One input/output terminal: its code, the label of the parameter assigned to it, its
    /// activation state and, for an analog terminal, its value, laid out in one table row.
    /// </summary>
    public class IOParameterControl : UserControl
    {
        private readonly TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 4, RowCount = 1, AutoSize = true };
        private readonly System.Windows.Forms.Label codeLabel = new System.Windows.Forms.Label { AutoSize = true };
        private readonly System.Windows.Forms.Label activatedMark = new System.Windows.Forms.Label { Text = "\u25CF", AutoSize = true };
        private readonly System.Windows.Forms.Label assignedLabel = new System.Windows.Forms.Label { AutoSize = true };
        private readonly System.Windows.Forms.Label analogLabel = new System.Windows.Forms.Label { AutoSize = true, Visible = false };
        private readonly ToolTip toolTip = new ToolTip();
        private bool activatedStatus;

        public IOParameterControl()
        {
            table.Controls.Add(activatedMark, 0, 0);
            table.Controls.Add(codeLabel, 1, 0);
            table.Controls.Add(assignedLabel, 2, 0);
            table.Controls.Add(analogLabel, 3, 0);
            Controls.Add(table);
            AutoSize = true;
            ActivatedStatus = false;
        }

        public string Code
        {
            get => codeLabel.Text;
            set => codeLabel.Text = value;
        }

        /// <summary>The label of the parameter the terminal is assigned to, or the not-assigned text.</summary>
        public string AssignedParameterLabel
        {
            get => assignedLabel.Text;
            set => assignedLabel.Text = value;
        }

        public bool Assigned { get; set; }

        /// <summary>Whether the terminal is active: its mark shows green, else gray.</summary>
        public bool ActivatedStatus
        {
            get => activatedStatus;
            set
            {
                activatedStatus = value;
                activatedMark.ForeColor = value ? System.Drawing.Color.Green : System.Drawing.Color.Gray;
            }
        }

        /// <summary>An analog terminal also shows its value.</summary>
        public bool IsAnalogOutput
        {
            get => analogLabel.Visible;
            set => analogLabel.Visible = value;
        }

        public string AnalogValue
        {
            get => analogLabel.Text;
            set => analogLabel.Text = value;
        }

        public string ToolTipText
        {
            get => toolTip.GetToolTip(codeLabel);
            set
            {
                toolTip.SetToolTip(codeLabel, value);
                toolTip.SetToolTip(assignedLabel, value);
            }
        }
    }
}
