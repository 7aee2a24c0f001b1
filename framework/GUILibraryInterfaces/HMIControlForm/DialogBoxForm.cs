using System.Drawing;
using System.Windows.Forms;
using GUILibraryInterfaces.BaseClassContainer;

namespace GUILibraryInterfaces.HMIControlForm
{
    /// <summary>The form a dialog box panel is shown in, sized to the panel, with or without border.</summary>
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
    }
}
