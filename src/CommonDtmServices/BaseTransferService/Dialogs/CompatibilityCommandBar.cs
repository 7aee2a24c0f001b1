/*
 * A white user control that lays out up to five buttons (Continue, Ignore, OK, Cancel, Help) in
 * one centred row according to the selected DialogBoxStyle, and reports the user's choice through
 * ButtonClickedEvent as an int cast of DialogBoxUtility.DialogBoxResult. Layout happens inside
 * OnPaint, so setting DialogBoxStyle, whose setter calls Refresh, is what repositions, shows,
 * hides, enables and disables the buttons. Clicks arrive through OnClick, which the designer wires
 * to every button. Key presses arrive only if the host forwards them to the public OnKeyDown,
 * which maps Return, Escape and F1 to results.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using CommonDtmServices.BaseTransferService.Utilities;
using GUILibraryInterfaces.Common;

// Disable XML comment warning
#pragma warning disable 1591 

// Disable field not assigned warnings throughout this file
#pragma warning disable 0649

namespace CommonDtmServices.BaseTransferService.Dialogs
{
	public partial class CompatibilityCommandBar : UserControl
	{
        /// <summary>
        /// Signature of the event raised for a choice. result carries an int value of
        /// DialogBoxUtility.DialogBoxResult rather than the enum, so subscribers compare against
        /// casts, as CompatibilityConfirmationDialogue.OnButtonClicked does.
        /// </summary>
        public delegate void CommandBarActionHandler(object sender, int result);
        /// <summary>
        /// Raised from both OnClick and OnKeyDown, with the sender those handlers received: the
        /// clicked button, or whatever control forwarded the key.
        /// </summary>
        public event CommandBarActionHandler ButtonClickedEvent;

        /// <summary>
        /// Constructor
        /// </summary>
        public CompatibilityCommandBar()
        {
            // Creates the five buttons, applies their resource layout and hooks each Click to
            // OnClick; no style-specific layout is applied until the first paint.
            InitializeComponent();
        }

        #region Protected methods

        /// <summary>
        /// OnPaint event
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Any exception during layout is reported with Debug.Fail and not propagated, so a
            // failed layout leaves the buttons in whatever state they had reached.
            try
            {
                base.OnPaint(e);
                // Draws an etched separator one pixel below the top edge, across the full width,
                // before the buttons are placed.
                ControlPaint.DrawBorder3D(e.Graphics, 0, 1, Width, 1, Border3DStyle.Etched, Border3DSide.Top);

                Button firstButtonToProceed = this.buttonContinue;
                Button secondButtonToProceed = this.buttonIgnore;
                Button cancelButton = this.buttonCancel;

                // Centres the row vertically using Continue's height for every button: for Height
                // 40 and a button height of 23, Top is (40 - 23 + 2) / 2 = 9 with integer
                // division. The lines below copy that Top to the other buttons, so the row stays
                // aligned whichever subset is shown.
                this.buttonOk.Top = this.buttonHelp.Top = (this.Height - this.buttonContinue.Height + 2)/2;
                cancelButton.Top = this.buttonHelp.Top;
                secondButtonToProceed.Top = cancelButton.Top;
                firstButtonToProceed.Top = secondButtonToProceed.Top;
                

                // Each case hides and disables the buttons that do not belong to the style, then
                // sets Left for the visible ones from the control's current Width, spaced by
                // spaceInterButtons. A style value with no case leaves every button as it was.
                switch (dialogBoxStyle)
	            {
                    case DialogBoxUtility.DialogBoxStyle.OKHelp :

                        this.buttonContinue.Enabled = false;
                        this.buttonIgnore.Enabled = false;
                        this.buttonCancel.Enabled = false;

                        this.buttonContinue.Visible = false;
                        this.buttonIgnore.Visible = false;
                        this.buttonCancel.Visible = false;

                        // Buttons OK and Help
                        this.buttonOk.Left = (this.Width - (this.buttonOk.Width + this.buttonHelp.Width)) / 2;
                        // Centring here leaves the gap out: for Width 400 and two 75-pixel
                        // buttons, OK starts at (400 - 150) / 2 = 125 and Help at 125 + 75 + 6 =
                        // 206.
                        this.buttonHelp.Left = this.buttonOk.Right + spaceInterButtons;

                        this.buttonOk.Visible = true;
                        this.buttonHelp.Visible = true;

                        this.buttonOk.Enabled = true;
                        this.buttonHelp.Enabled = true;
                        break;

                    case DialogBoxUtility.DialogBoxStyle.OK:

                        this.buttonContinue.Enabled = false;
                        this.buttonIgnore.Enabled = false;
                        this.buttonCancel.Enabled = false;
                        this.buttonHelp.Enabled = false;

                        this.buttonContinue.Visible = false;
                        this.buttonIgnore.Visible = false;
                        this.buttonCancel.Visible = false;
                        this.buttonHelp.Visible = false;

                        // Centered button 
                        this.buttonOk.Left = (this.Width - this.buttonOk.Width) / 2;
                        // After this case only OK is visible and enabled; every other button is
                        // hidden and disabled.
                        this.buttonOk.Visible = true;
                        this.buttonOk.Enabled = true;
                        break;

                    // Ignore / Cancel / Help
                    case DialogBoxUtility.DialogBoxStyle.IgnoreCancelHelp:
                        this.buttonContinue.Enabled = false;
                        this.buttonOk.Enabled = false;

                        this.buttonContinue.Visible = false;
                        this.buttonOk.Visible = false;

                        // One gap is added to the numerator: for Width 400 and three 75-pixel
                        // buttons, Ignore.Left is (400 - 225 + 6) / 2 = 90, Cancel.Left is 90 + 75
                        // + 6 = 171 and Help.Left is 171 + 75 + 6 = 252.
                        this.buttonIgnore.Left = (this.Width - (this.buttonIgnore.Width + this.buttonCancel.Width + this.buttonHelp.Width) + spaceInterButtons) / 2;
                        this.buttonCancel.Left = this.buttonIgnore.Right + spaceInterButtons;
                        this.buttonHelp.Left = this.buttonCancel.Right + spaceInterButtons;

                        // Re-aligns Cancel and Help to Ignore's top, which the shared Top
                        // assignment above had already made equal.
                        this.buttonCancel.Top = buttonHelp.Top = this.buttonIgnore.Top;
                        this.buttonIgnore.Visible = true;
                        this.buttonCancel.Visible = true;
                        this.buttonHelp.Visible = true;

                        this.buttonIgnore.Enabled = true;
                        this.buttonCancel.Enabled = true;
                        this.buttonHelp.Enabled = true;

                        break;

                    case DialogBoxUtility.DialogBoxStyle.IgnoreCancel:
                        this.buttonContinue.Enabled = false;
                        this.buttonOk.Enabled = false;
                        this.buttonHelp.Enabled = false;

                        this.buttonContinue.Visible = false;
                        this.buttonOk.Visible = false;
                        this.buttonHelp.Visible = false;

                        // Buttons Ignore / Cancel
                        this.buttonIgnore.Left = (this.Width - (this.buttonIgnore.Width + this.buttonCancel.Width)) / 2;
                        // Ignore is centred without counting the gap, as in OKHelp, and Cancel
                        // then follows Ignore after spaceInterButtons.
                        this.buttonCancel.Left = this.buttonIgnore.Right + spaceInterButtons;
                        this.buttonCancel.Top = this.buttonIgnore.Top;

                        this.buttonIgnore.Visible = true;
                        this.buttonCancel.Visible = true;

                        this.buttonIgnore.Enabled = true;
                        this.buttonCancel.Enabled = true;
                        break;

                    case DialogBoxUtility.DialogBoxStyle.OkCancelStyle:
                        // Chained assignments hide and disable Continue, Ignore and Help, one
                        // statement for each property.
                        this.buttonContinue.Enabled = this.buttonIgnore.Enabled = this.buttonHelp.Enabled = false;
                        this.buttonContinue.Visible = this.buttonIgnore.Visible = this.buttonHelp.Visible = false;

                        // Buttons OK / Cancel
                        this.buttonOk.Left = (this.Width - (this.buttonOk.Width + this.buttonCancel.Width)) / 2;
                        this.buttonCancel.Left = this.buttonOk.Right + spaceInterButtons;
                        this.buttonCancel.Top = this.buttonOk.Top;

                        this.buttonOk.Visible = this.buttonCancel.Visible = true;
                        this.buttonOk.Enabled = this.buttonCancel.Enabled = true;
                        break;

                    case DialogBoxUtility.DialogBoxStyle.ContinueIgnoreCancelHelp:

                        this.buttonOk.Enabled = false;
                        this.buttonOk.Visible = false;

                        // Four-button row: for Width 400 and four 75-pixel buttons, Continue.Left
                        // is (400 - 300 + 6) / 2 = 53, followed by Ignore at 134, Cancel at 215
                        // and Help at 296.
                        this.buttonContinue.Left = (this.Width - (this.buttonContinue.Width + this.buttonIgnore.Width + this.buttonCancel.Width + this.buttonHelp.Width) + spaceInterButtons) / 2;
                        this.buttonIgnore.Left = this.buttonContinue.Right + spaceInterButtons;
                        this.buttonCancel.Left = this.buttonIgnore.Right + spaceInterButtons;
                        this.buttonHelp.Left = this.buttonCancel.Right + spaceInterButtons;

                        this.buttonIgnore.Top = this.buttonCancel.Top = this.buttonHelp.Top = this.buttonContinue.Top;

                        this.buttonCancel.Visible = true;
                        this.buttonContinue.Visible = true;
                        this.buttonIgnore.Visible = true;
                        this.buttonHelp.Visible = true;

                        this.buttonCancel.Enabled = true;
                        this.buttonContinue.Enabled = true;
                        this.buttonIgnore.Enabled = true;
                        this.buttonHelp.Enabled = true; 
                        break;

                    case DialogBoxUtility.DialogBoxStyle.ContinueIgnoreCancel:
                        this.buttonOk.Enabled = false;
                        this.buttonHelp.Enabled = false;

                        this.buttonOk.Visible = false;
                        this.buttonHelp.Visible = false;
                        
                        // Three-button row without the extra gap: for Width 400 and three 75-pixel
                        // buttons, Continue.Left is (400 - 225) / 2 = 87, then Ignore at 168 and
                        // Cancel at 249.
                        this.buttonContinue.Left = (this.Width - (this.buttonContinue.Width + this.buttonIgnore.Width + this.buttonCancel.Width)) / 2;
                        this.buttonIgnore.Left = this.buttonContinue.Right + spaceInterButtons;
                        this.buttonCancel.Left = this.buttonIgnore.Right + spaceInterButtons;

                        this.buttonContinue.Top = this.buttonIgnore.Top = this.buttonCancel.Top;


                        this.buttonContinue.Visible = true;
                        this.buttonIgnore.Visible = true;
                        this.buttonCancel.Visible = true;

                        this.buttonContinue.Enabled = true;
                        this.buttonIgnore.Enabled = true;
                        this.buttonCancel.Enabled = true;
                        break;
	            }

            }
            catch (System.Exception EPaint)
            {
                Debug.Fail("ERROR : " + EPaint.Message);
            }
        }

        #endregion

        #region privateMembers

        /// <summary>
        /// Horizontal gap in pixels placed between adjacent visible buttons by every layout case.
        /// </summary>
        private int spaceInterButtons = 6;
        /// <summary>
        /// Backing field for DialogBoxStyle, read only by OnPaint. Assigning it directly would not
        /// move any button until the next repaint.
        /// </summary>
        DialogBoxUtility.DialogBoxStyle dialogBoxStyle;

        #endregion

        #region public members

        [System.ComponentModel.Description("Predefined DialogResult Box")]
        public DialogBoxUtility.DialogBoxStyle DialogBoxStyle
        {
            get
            {
                return dialogBoxStyle;
            }
            set
            {
                this.dialogBoxStyle = value;
                // Refresh forces an immediate repaint, and OnPaint is where the button layout is
                // rebuilt for the new style. Without it the bar would keep its old buttons until
                // something else invalidated it.
                this.Refresh(); 
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Public so a host form can attach it to its own KeyDown. Return raises Ignore if the
        /// Ignore button is visible and OK if the OK button is visible, with each check made
        /// separately. Escape raises Cancel and F1 raises Help whatever buttons the current style
        /// shows.
        /// </summary>
        public void OnKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Return)
                {
                    if (this.buttonIgnore.Visible == true)
                    {
                        this.ButtonClickedEvent(sender, (int)DialogBoxUtility.DialogBoxResult.Ignore);
                    }
                    if (this.buttonOk.Visible == true)
                    {
                        this.ButtonClickedEvent(sender, (int)DialogBoxUtility.DialogBoxResult.OK);
                    }
                }
                if (e.KeyCode == Keys.Escape)
                {
                    this.ButtonClickedEvent(sender, (int)DialogBoxUtility.DialogBoxResult.Cancel);
                }
                if (e.KeyCode == Keys.F1)
                {
                    this.ButtonClickedEvent(sender, (int)DialogBoxUtility.DialogBoxResult.Help);
                }
            }
            catch (System.Exception eKeyDown)
            {
                Debug.Fail("Error on Key Down management " + eKeyDown);
            }
        }

        #endregion

        /// <summary>
        /// On button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClick(object sender, EventArgs e)
        {
            // Only a Button sender produces an event; any other sender is ignored silently.
            Button clickedButton = sender as Button;
            if (clickedButton != null)
            {
                // Cancel is the starting value, so a button that matches no branch reports Cancel.
                DialogBoxUtility.DialogBoxResult result = DialogBoxUtility.DialogBoxResult.Cancel;

                // This test stands apart from the chain below. For the OK button none of the
                // following branches match, so OK is kept.
                if (clickedButton == this.buttonOk)
                {
                    result= DialogBoxUtility.DialogBoxResult.OK;
                }

                if (clickedButton == this.buttonIgnore)
                {
                    result = DialogBoxUtility.DialogBoxResult.Ignore;
                }
                else if (clickedButton == this.buttonCancel)
                {
                    result = DialogBoxUtility.DialogBoxResult.Cancel;
                }
                else if (clickedButton == this.buttonContinue)
                {
                    result = DialogBoxUtility.DialogBoxResult.Continue;
                }
                else if (clickedButton == this.buttonHelp)
                {
                    result = DialogBoxUtility.DialogBoxResult.Help;
                }


                // The null-conditional invoke drops the click when there is no subscriber.
                this.ButtonClickedEvent?.Invoke(sender, (int)result);
            }
        }
	}
}
