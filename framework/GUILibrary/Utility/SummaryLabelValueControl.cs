using System.Drawing;
using System.Windows.Forms;

namespace GUILibrary.Utility
{
    /// <summary>One line of a summary: a label in LabelNameColor, then its value.</summary>
    public class SummaryLabelValueControl : UserControl
    {
        private readonly Label nameLabel;
        private readonly Label valueLabel;

        public SummaryLabelValueControl()
        {
            valueLabel = new Label { Name = "valueLabel", Dock = DockStyle.Fill, AutoEllipsis = true, TextAlign = ContentAlignment.MiddleLeft };
            nameLabel = new Label { Name = "nameLabel", Dock = DockStyle.Left, AutoSize = true, TextAlign = ContentAlignment.MiddleLeft };
            Controls.Add(valueLabel);
            Controls.Add(nameLabel);
            Height = 20;
        }

        public string LabelText
        {
            get { return nameLabel.Text; }
            set { nameLabel.Text = value; }
        }

        public string LabelValue
        {
            get { return valueLabel.Text; }
            set { valueLabel.Text = value; }
        }

        public Color LabelNameColor
        {
            get { return nameLabel.ForeColor; }
            set { nameLabel.ForeColor = value; }
        }
    }
}
