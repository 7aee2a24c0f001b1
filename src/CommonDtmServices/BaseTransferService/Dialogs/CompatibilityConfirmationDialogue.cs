/*
 * A confirmation dialog built on PSDialogBoxGeneric that shows two text labels and an embedded
 * CompatibilityCommandBar, and stores the user's choice in element 0 of the base class's Result
 * array before closing. The caller passes the label texts and the button style through
 * SetUserData. BuildLayout seeds the result with Cancel, and OnButtonClicked, subscribed to the
 * bar's ButtonClickedEvent in the constructor, overwrites that result and closes the dialog. Every
 * method swallows its exceptions, so a failed step leaves Result as it was and does not interrupt
 * the caller.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using GUILibraryInterfaces.DialogBox;
using CommonDtmServices.BaseTransferService.Utilities;

// Disable XML comment warning
#pragma warning disable 1591

namespace CommonDtmServices.BaseTransferService.Dialogs
{
	/// <summary>
	///     Un dialogue de confirmation personnalisé générique
	/// </summary>
    public partial class CompatibilityConfirmationDialogue : PSDialogBoxGeneric
    {
        /// <summary>
        /// Constructor
        /// </summary>
		public CompatibilityConfirmationDialogue()
		{
			InitializeComponent();
            // The subscription must come after InitializeComponent because commandBar is created
            // there. Every bar button click, and every key forwarded to the bar, ends in
            // OnButtonClicked.
            this.commandBar.ButtonClickedEvent += OnButtonClicked;
		}

        /// <summary>
        /// Configuration du layout
        /// </summary>
        /// <param name="context">L'identifiant de contexte</param>
        public override void BuildLayout(string context)
        {
            try
            {
                // After the base layout, Result is cast to object[] and slot 0 is set to Cancel,
                // so a dialog closed without any button keeps Cancel. If Result is not an object
                // array the cast throws and the default is silently skipped.
                base.BuildLayout(context);

                // Valeur par défaut
                ((object[])this.Result)[0] = DialogBoxUtility.DialogBoxResult.Cancel;
            }
            catch (System.Exception)
            {

            }
        }

        #region IPagerPage

        /// <summary>
        ///     Envoi de data vers le dialogue
        /// </summary>
        /// <param name="userData">0 : Liste des chaînes de caractères
        /// 1 : DialogBoxUtility.DialogBoxStyle</param>
        public override void SetUserData(params object[] userData)
        {
            try
            {
                base.SetUserData(userData);
                // Expects at least two items: an IList<string> of texts at index 0 and a
                // DialogBoxUtility.DialogBoxStyle at index 1. A shorter array or the wrong types
                // leave the dialog unchanged after the base call.
                if (userData != null && userData.Length >= 2)
                {
                    System.Collections.Generic.IList<string> allLabels = userData[0] as System.Collections.Generic.IList<string>;

                    if (allLabels != null)
                    {
                        if (userData[1] is DialogBoxUtility.DialogBoxStyle)
                        {
                            DialogBoxUtility.DialogBoxStyle dialogBoxStyle = (DialogBoxUtility.DialogBoxStyle)userData[1];
                            this.DialogBoxStyle = dialogBoxStyle;
                            // The style is applied even when the list holds fewer than two texts;
                            // in that case only the labels keep their resource text. Index 0 goes
                            // to confirmationLabel and index 1 to question, and any further
                            // entries are ignored.
                            if (allLabels.Count >= 2)
                            {
                                this.confirmationLabel.Text = allLabels[0];
                                this.question.Text = allLabels[1];
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        #endregion

        /// <summary>
        ///     Définition for the useful ValidationBar's DialogstBox
        /// </summary>
        [System.ComponentModel.Description("Predefined DialogResult Box")]
        public DialogBoxUtility.DialogBoxStyle DialogBoxStyle
        {
            get
            {
                // The style lives only on the command bar, so assigning it here re-lays out the
                // bar through the bar's own setter.
                return this.commandBar.DialogBoxStyle;
            }
            set
            {
                if (this.commandBar != null)
                {
                    this.commandBar.DialogBoxStyle = value;
                }
            }
        }

        /// <summary>
        /// Action on commandBar event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="result"></param>
        protected void OnButtonClicked(object sender, int result)
        {
            try
            {
                // On renvoie le résultat au référentiel, puis on ferme
                ((object[])this.Result)[0] = result;

                #pragma warning disable 67
                // Slot 0 first receives the raw int. For OK, Ignore, Continue, Cancel and Help,
                // the helpers below replace it with the boxed enum value, so readers of Result see
                // an enum for those results and an int only for any other value. The dialog closes
                // after the switch for every result, Help included.
                switch (result)
                {
                    // Buttons OK / HELP
                    case (int)DialogBoxUtility.DialogBoxResult.OK:
                        ValidateDialog(DialogBoxUtility.DialogBoxResult.OK);
                        break;

                    // Buttons CONTINUE / CANCEL / HELP
                    case (int)DialogBoxUtility.DialogBoxResult.Ignore:
                        ValidateDialog(DialogBoxUtility.DialogBoxResult.Ignore);
                        break;

                    // Buttons CONTINUE / IGNORE / CANCEL / HELP
                    case (int)DialogBoxUtility.DialogBoxResult.Continue:
                        ValidateDialog(DialogBoxUtility.DialogBoxResult.Continue);
                        break;

                    // Cancel
                    case (int)DialogBoxUtility.DialogBoxResult.Cancel:
                        CancelDialog();
                        break;

                    // Help on all Help Buttons
                    case (int)DialogBoxUtility.DialogBoxResult.Help:
                        HelpDialog();
                        break;
                    
                }
                #pragma warning restore 67

                // fermeture finale puisque copie du résultat locale faite dans le tableau du résultat => référentiel
                this.CloseDialogBox();
            }
            catch (System.Exception)
            {

            }            
        }

        /// <summary>
        /// Stores the given enum value, not its int, in Result slot 0; a missing or non-array
        /// Result is silently ignored.
        /// </summary>
        protected void ValidateDialog(DialogBoxUtility.DialogBoxResult result)
        {
            try
            {
                ((object[])this.Result)[0] = result;
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Works like ValidateDialog with Cancel as the fixed value.
        /// </summary>
        protected void CancelDialog()
        {
            try
            {
                ((object[])this.Result)[0] = DialogBoxUtility.DialogBoxResult.Cancel;
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Records Help as the result. Nothing is shown here, and OnButtonClicked still closes the
        /// dialog afterwards.
        /// </summary>
        protected void HelpDialog()
        {
            try
            {
                ((object[])this.Result)[0] = DialogBoxUtility.DialogBoxResult.Help;
            }
            catch (System.Exception)
            {

            }
        }
    }
}
