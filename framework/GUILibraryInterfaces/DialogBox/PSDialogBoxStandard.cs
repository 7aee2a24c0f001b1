using System;
using System.ComponentModel;

namespace GUILibraryInterfaces.DialogBox
{
    /// <summary>
    /// A dialog box with a command bar: OK closes it with OK once ValidateDialog accepts, Cancel
    /// closes it with Cancel.
    /// </summary>
    public class PSDialogBoxStandard : PSDialogBoxGeneric
    {
        public PSDialogBoxStandard()
        {
            CommandBar = new DialogCommandBar();
            Controls.Add(CommandBar);
            CommandBar.buttonOK.Click += OnButtonOKClick;
            CommandBar.buttonCancel.Click += OnButtonCancelClick;
        }

        [Browsable(false)]
        public DialogCommandBar CommandBar { get; }

        /// <summary>The buttons of the command bar: OK and Cancel (or Yes and No), or OK alone.</summary>
        public DialogBoxStyle DialogBoxStyle
        {
            get { return dialogBoxStyle; }
            set
            {
                dialogBoxStyle = value;
                CommandBar.buttonCancel.Visible = value != DialogBoxStyle.Ok;
                CommandBar.buttonOK.Text = value == DialogBoxStyle.YesNo ? "Yes" : "OK";
                CommandBar.buttonCancel.Text = value == DialogBoxStyle.YesNo ? "No" : "Cancel";
            }
        }

        private DialogBoxStyle dialogBoxStyle;

        /// <summary>Accepts the dialog: OK when ValidateDialog agrees, then closes it.</summary>
        protected virtual void ClickingButtonOK()
        {
            if (!ValidateDialog())
                return;
            Result[0] = DialogBoxResult.OK;
            CloseDialogBox();
        }

        private void OnButtonOKClick(object sender, EventArgs e)
        {
            ClickingButtonOK();
        }

        private void OnButtonCancelClick(object sender, EventArgs e)
        {
            Result[0] = DialogBoxResult.Cancel;
            CloseDialogBox();
        }
    }
}
