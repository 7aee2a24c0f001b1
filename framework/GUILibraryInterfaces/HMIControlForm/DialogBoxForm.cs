using System;
using System.Drawing;
using System.Windows.Forms;
using GUILibraryInterfaces.BaseClassContainer;

namespace GUILibraryInterfaces.HMIControlForm
{
    /// <summary>
    /// The form a dialog box panel is shown in, with or without border: sized to the panel, and as
    /// it shows, to what the panel's controls take as the panel laid them out.
    /// </summary>
    public class DialogBoxForm : Form
    {
        public DialogBoxForm(PanelContainer panel, bool showBorder)
        {
            Panel = panel;
            Text = panel.Text;
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = showBorder && (panel as DialogBox.PSDialogBoxGeneric)?.ShowTitleBar != false ? FormBorderStyle.FixedDialog : FormBorderStyle.None;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(panel.Width, panel.Height);
            panel.Dock = DockStyle.Fill;
            Controls.Add(panel);
        }

        public PanelContainer Panel { get; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Size needed = Needed(Panel);
            ClientSize = new Size(Math.Max(ClientSize.Width, needed.Width), Math.Max(ClientSize.Height, needed.Height));
        }

        /// <summary>A control's size grown to the far right and bottom edges of the visible controls within it.</summary>
        private static Size Needed(Control control)
        {
            Size size = control.Size, frame = control.Size - control.ClientSize;
            foreach (Control child in control.Controls)
            {
                if (!child.Visible)
                    continue;
                Size inner = Needed(child);
                size.Width = Math.Max(size.Width, child.Left + inner.Width + child.Margin.Right + frame.Width);
                size.Height = Math.Max(size.Height, child.Top + inner.Height + child.Margin.Bottom + frame.Height);
            }
            return size;
        }
    }
}
