using System;
using System.Drawing;
using System.Windows.Forms;

namespace DiagnosticPanel.Panels
{
    /// <summary>
    /// One alarm in a notification panel: its code and label on the first line, the date and
    /// time it occurred on the second; a click selects it, the border and background follow the
    /// colors the panel gives.
    /// </summary>
    public class CurrentAlarmControl : UserControl, INotificationControl
    {
        private readonly Label codeLabel = new Label { Name = "lblCode", AutoSize = true, Font = new Font("Arial", 10F, FontStyle.Bold), Location = new Point(28, 6) };
        private readonly Label textLabel = new Label { Name = "lblLabel", AutoSize = true, Location = new Point(100, 6) };
        private readonly Label dateLabel = new Label { Name = "lblDate", AutoSize = true, Location = new Point(28, 26) };
        private readonly PictureBox probableCause = new PictureBox { Name = "pbProbableCause", Size = new Size(16, 16), Location = new Point(6, 6) };
        private Color borderColor = Color.DarkGray;
        private Color highLightColor = Color.White;
        private bool selected;

        public CurrentAlarmControl()
        {
            Size = new Size(400, 48);
            Controls.AddRange(new Control[] { probableCause, codeLabel, textLabel, dateLabel });
            foreach (Control control in Controls)
            {
                control.Click += (sender, e) => OnClick(e);
            }
            probableCause.MouseHover += (sender, e) => ProbableCauseMouseHovered?.Invoke(probableCause, Id);
        }

        public string Id { get; private set; }

        public int Key { get; set; }

        public bool Selected
        {
            get { return selected; }
            set { selected = value; Invalidate(); }
        }

        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; Invalidate(); }
        }

        public Color HighLightColor
        {
            get { return highLightColor; }
            set { highLightColor = value; BackColor = value; }
        }

        public event NotificationSelectionChangedHandler SelectionChanged;

        public event ProbableCauseMouseHoveredHandler ProbableCauseMouseHovered;

        /// <summary>Shows the alarm; an empty time leaves the date alone on its line.</summary>
        public void UpdateControl(string id, string code, string label, string date, string time)
        {
            Id = id;
            codeLabel.Text = code;
            textLabel.Text = label;
            dateLabel.Text = string.IsNullOrEmpty(time) ? date : date + " " + time;
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            SelectionChanged?.Invoke(Id, Key);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (var pen = new Pen(borderColor, selected ? 2 : 1))
            {
                e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
            }
        }
    }
}
