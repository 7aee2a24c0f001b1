using System.Drawing;
using System.Windows.Forms;

namespace DiagnosticPanel.Panels
{
    /// <summary>A notice shown in a notification panel in place of notifications, such as "no alarms".</summary>
    public class LabelUserControl : UserControl, INotificationControl
    {
        private readonly Label label = new Label { Name = "lblText", AutoSize = true, Location = new Point(6, 6) };

        public LabelUserControl()
        {
            AutoSize = true;
            Controls.Add(label);
            label.Click += (sender, e) => SelectionChanged?.Invoke(Id, Key);
        }

        public string Id { get; set; }

        public int Key { get; set; }

        public bool Selected { get; set; }

        public Color BorderColor { get; set; }

        public Color HighLightColor
        {
            get { return BackColor; }
            set { BackColor = value; }
        }

        public string LabelText
        {
            get { return label.Text; }
            set { label.Text = value; }
        }

        public Font LabelFont
        {
            get { return label.Font; }
            set { label.Font = value; }
        }

        public Color LabelForeColor
        {
            get { return label.ForeColor; }
            set { label.ForeColor = value; }
        }

        public event NotificationSelectionChangedHandler SelectionChanged;

        public event ProbableCauseMouseHoveredHandler ProbableCauseMouseHovered;
    }
}
