using System;
using System.Windows.Forms;

namespace GUILibraryInterfaces.DialogBox
{
    /// <summary>
    /// The button bar of a message box: the buttons its style names, each click handed on as the
    /// button's <see cref="DialogBoxResult"/> (as an int).
    /// </summary>
    public class CommandBar : FlowLayoutPanel
    {
        public delegate void CommandBarActionHandler(object sender, int result);

        public event CommandBarActionHandler ButtonClickedEvent;

        private readonly Button buttonOk = new Button { Name = "buttonOk", Text = "OK" };
        private readonly Button buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel" };
        private DialogBoxStyle dialogBoxStyle;

        public CommandBar()
        {
            FlowDirection = FlowDirection.RightToLeft;
            buttonOk.Click += (sender, e) => ButtonClickedEvent?.Invoke(sender, (int)DialogBoxResult.OK);
            buttonCancel.Click += (sender, e) => ButtonClickedEvent?.Invoke(sender, (int)DialogBoxResult.Cancel);
            Controls.AddRange(new Control[] { buttonCancel, buttonOk });
            DialogBoxStyle = DialogBoxStyle.OkCancel;
        }

        public DialogBoxStyle DialogBoxStyle
        {
            get { return dialogBoxStyle; }
            set
            {
                dialogBoxStyle = value;
                buttonCancel.Visible = value == DialogBoxStyle.OkCancel;
            }
        }
    }
}
