using System.Windows.Forms;

namespace GUILibraryInterfaces.DialogBox
{
    /// <summary>The OK, Cancel and Help buttons at the bottom of a standard dialog box.</summary>
    public class DialogCommandBar : FlowLayoutPanel
    {
        public readonly Button buttonOK = new Button { Name = "buttonOK", Text = "OK" };
        public readonly Button buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel" };
        public readonly Button buttonHelp = new Button { Name = "buttonHelp", Text = "Help" };

        public DialogCommandBar()
        {
            Name = "CommandBar";
            Dock = DockStyle.Bottom;
            FlowDirection = FlowDirection.RightToLeft;
            AutoSize = true;
            Controls.AddRange(new Control[] { buttonHelp, buttonCancel, buttonOK });
        }
    }
}
