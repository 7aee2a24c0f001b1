// Stand-in for Syncfusion.Windows.Forms.ButtonAdv (a paid control library that cannot be had):
// a plain Windows Forms button whose appearance picks its flat style.
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms
{
    public enum ButtonAppearance
    {
        WindowsXP,
        Metro
    }

    public enum ButtonAdvBorderStyle
    {
        Default
    }

    public class ButtonAdv : Button
    {
        private ButtonAppearance appearance;

        public ButtonAppearance Appearance
        {
            get { return appearance; }
            set
            {
                appearance = value;
                FlatStyle = value == ButtonAppearance.Metro ? FlatStyle.Flat : FlatStyle.Standard;
            }
        }

        public ButtonAdvBorderStyle BorderStyleAdv { get; set; }

        /// <summary>Back colour of the button when it edits a combo box.</summary>
        public Color ComboEditBackColor { get; set; } = SystemColors.Window;

        /// <summary>Whether the focus rectangle is drawn when the button has the focus.</summary>
        public bool KeepFocusRectangle { get; set; } = true;

        public bool UseVisualStyle { get; set; }

        protected override bool ShowFocusCues => KeepFocusRectangle && base.ShowFocusCues;
    }
}
