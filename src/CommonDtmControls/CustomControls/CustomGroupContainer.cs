/*
 * Draws a panel with a rounded gray outline, a white interior and a colored header label docked at
 * the top. The label's text and colors are kept in fields and copied onto the label only inside
 * OnPaint, so changed values show on the next repaint.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Operate.Common;
using Operate.HMIControls;

namespace CommonDtmControls.CustomControls
{
    public class CustomGroupContainer : Panel
    {
        private IContainer components;
        private System.Windows.Forms.Label label1;
        private string _labelName = string.Empty;
        private Color _labelBackColor = Color.FromArgb(61, 205, 88);
        private Color _labelForeColor = Color.White;
        /// <summary>
        /// Returns the header label's height, set to 27 in InitializeComponent.
        /// </summary>
        public int LabelHeight => label1.Height;
        public string LabelText
        {

            get { return this._labelName; }
            set { this._labelName = value; }

        }

        public Color LabelTextBackColor
        {
            get { return this._labelBackColor; }
            set { this._labelBackColor = value; }
        }

        public Color LabelTextForeColor
        {
            get { return this._labelForeColor; }
            set { this._labelForeColor = value; }
        }

        public CustomGroupContainer()
        {
            InitializeComponent();
        }

        // This method is called to paint the elements encapsulated inside this container
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            // The corner radius is 2; clipping Region to this path hides anything drawn outside
            // the rounded outline.
            GraphicsPath roundedEdge = CommonCurvedFunctionClass.GetRoundedEdge(new Rectangle(0, 0, this.Width, this.Height), 2);

            this.Region = new Region(roundedEdge);
            using (Pen drawAreaPen = new Pen(Color.FromArgb(203, 203, 203), 2.5f))
            {
                // Inset keeps the 2.5-pixel stroke inside the path so the Region clip does not cut
                // it.
                drawAreaPen.Alignment = PenAlignment.Inset;
                SolidBrush brush = new SolidBrush(Color.White);
                pe.Graphics.DrawPath(drawAreaPen, roundedEdge);
                // A 1-pixel margin on each side, e.g. a 200x100 panel fills from (1,1) to
                // (199,99).
                Region fillRegion = new Region(new RectangleF(1, 1, this.Width - 2, this.Height - 2));
                pe.Graphics.FillRegion(brush, fillRegion);
                // Runs on every paint; Dock Top stretches the label across the panel's full width.
                label1.AutoSize = false;
                label1.BackColor = LabelTextBackColor;
                label1.Font = new Font("Arial", 9, FontStyle.Bold);
                label1.Padding = new Padding(0, 5, 0, 3);
                label1.ForeColor = LabelTextForeColor;
                label1.Dock = DockStyle.Top;
                label1.Text = LabelText;
                this.Controls.Add(label1);
            }
        }

        /// <summary>
        /// Left empty so no default background is painted, because OnPaint fills the interior
        /// itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(100, 27);
            this.label1.TabIndex = 0;
            this.label1.Text = "label1";
            this.ResumeLayout(false);
        }
    }
}
