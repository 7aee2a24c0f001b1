using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace CommonDtmControls.MotorCommissioning
{
    /// <summary>
    /// Panel with a border at the bottom
    /// </summary>
    public class CustomHeaderControl : Panel
    {
        public CustomHeaderControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adding the control to the container lets it be disposed together with that container.
        /// </summary>
        public CustomHeaderControl(IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);

            InitializeComponent();
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Only the bottom edge gets a 1-pixel black line. The left, top and right widths are 0, so
        /// those edges draw nothing.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            ControlPaint.DrawBorder(e.Graphics, base.ClientRectangle, Color.Black, 0, ButtonBorderStyle.Solid, Color.Black, 0, ButtonBorderStyle.Solid, Color.Black, 0, ButtonBorderStyle.Solid, Color.Black, 1, ButtonBorderStyle.Solid);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
