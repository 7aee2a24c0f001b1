/*
 * Shows a two-part confirmation message passed in as user data and records which command-bar
 * button the user pressed. The constructor connects the command bar's click event to
 * OnButtonClicked. BuildLayout presets the result to Cancel, and SetUserData fills the two labels
 * and chooses the set of buttons through DialogBoxStyle. A click stores the matching result in
 * Result[0] and then closes the dialog.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using GUILibraryInterfaces.DialogBox;
using CommonDtmServices.BaseTransferService.Dialogs;
using CommonDtmServices.BaseTransferService.Utilities;
using GUILibraryInterfaces.Common.PropertyModel;

namespace BelroRa.Common.CompatibilityDialogBoxes
{
    public partial class CompatConfirmDialogBox : PSDialogBoxGeneric
    {
        public CompatConfirmDialogBox()
        {
            InitializeComponent();

            // The handler can only be attached after InitializeComponent, because commandBar is
            // created there.
            commandBar.ButtonClickedEvent += new CompatibilityCommandBar.CommandBarActionHandler(OnButtonClicked);
        }

        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);
            // Result[0] starts as Cancel, so the dialog reports Cancel unless a button click
            // replaces it.
            Result[0] = DialogBoxUtility.DialogBoxResult.Cancel;
        }


        public override void SetUserData(params object[] userData)
        {
            base.SetUserData(userData);

            // userData[0] should be a list of strings and userData[1] a boxed DialogBoxStyle. The
            // cast on userData[1] throws if it holds any other type.
            if (userData != null && (userData.Length >= 2))
            {
                IList<string> confirmArgs = userData[0] as IList<string>;
                DialogBoxStyle = (DialogBoxUtility.DialogBoxStyle)userData[1];

                //Set Message values
                if ((null != confirmArgs) && confirmArgs.Count >= 2)
                {
                    // The first string goes to the upper label and the second to the question. Any
                    // further strings are ignored, and a list with fewer than two strings leaves
                    // both labels unchanged.
                    confirmationLabel.Text = confirmArgs[0];
                    question.Text = confirmArgs[1];
                }
            }
        }

        [Description("Predefined DialogResult Box")]
        public DialogBoxUtility.DialogBoxStyle DialogBoxStyle
        {
            get
            {
                return commandBar.DialogBoxStyle;
            }
            set
            {
                commandBar.DialogBoxStyle = value;
            }
        }

        protected void OnButtonClicked(object sender, int result)
        {
            // The raw value is stored first, so a result that no case handles is still reported.
            // The handled ones are then rewritten as their enum value.
            Result[0] = result;
            switch (result)
            {
                case (int)DialogBoxUtility.DialogBoxResult.OK:
                    ValidateDialog(DialogBoxUtility.DialogBoxResult.OK);
                    break;
                case (int)DialogBoxUtility.DialogBoxResult.Ignore:
                    ValidateDialog(DialogBoxUtility.DialogBoxResult.Ignore);
                    break;
                case (int)DialogBoxUtility.DialogBoxResult.Continue:
                    ValidateDialog(DialogBoxUtility.DialogBoxResult.Continue);
                    break;
                case (int)DialogBoxUtility.DialogBoxResult.Cancel:
                    CancelDialog();
                    break;
                case (int)DialogBoxUtility.DialogBoxResult.Help:
                    HelpDialog();
                    break;

            }

            // The dialog closes after every click, whichever result was set.
            CloseDialogBox();
        }


        protected void ValidateDialog(DialogBoxUtility.DialogBoxResult result)
        {
            Result[0] = result;
        }


        protected void CancelDialog()
        {
            Result[0] = DialogBoxUtility.DialogBoxResult.Cancel;
        }


        protected void HelpDialog()
        {
            Result[0] = DialogBoxUtility.DialogBoxResult.Help;
        }

    }
}
