/*
 * Asks the user whether to go on with an operation while the drive is in a fault state, and
 * records the choice in Result[0] as a DriveInFaultResultDialogBox value. BuildLayout sets
 * Continue first. A button click overwrites that value and closes the dialog. OnPaint adds an
 * etched border near the bottom edge.
 */
using static ATVK2SystemServices.ServiceHelper.CommonUtilities;
using System;
using System.Drawing;
using System.Windows.Forms;
using GUILibraryInterfaces.DialogBox;

namespace ATVK2SystemServices.Dialogs
{
    public partial class DriveInFaultAskToContinueDialogBox : PSDialogBoxGeneric
    {
        public DriveInFaultAskToContinueDialogBox()
        {
            try
            {
                InitializeComponent();
                Dock = DockStyle.Fill;
                Title = Properties.Resources.DriveInError;
            }
            catch (Exception)
            {
            }
        }

        #region Override Members


        /// <summary>
        /// Overloads BuildLayout
        /// </summary>
        /// <param name="context"></param>
        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);
            try
            {
                // Continue stays the stored answer until a button click replaces it.
                Result[0] = DriveInFaultResultDialogBox.Continue;
            }
            catch (Exception)
            {
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                // Use standard drawing
                base.OnPaint(e);

                // At the designed 607 by 183 size, with a client height of 183, the etched
                // rectangle starts at y 133, which is 50 pixels above the bottom edge.
                ControlPaint.DrawBorder3D(e.Graphics, 0, ClientSize.Height - ClientRectangle.Y - 50,
                    ClientSize.Width, Size.Height - ClientRectangle.Y - 50, Border3DStyle.Etched,
                    Border3DSide.All);

            }
            catch (Exception)
            {
            }
        }


        #endregion Override Members

        private void btn_Click(object sender, EventArgs e)
        {
            // btnResetToFactory, whose text reads Continue, maps to ResetToFactory. Any other
            // sender, which can only be btnCancel, maps to Continue.
            if (sender == btnResetToFactory)
                Result[0] = DriveInFaultResultDialogBox.ResetToFactory;
            else
                Result[0] = DriveInFaultResultDialogBox.Continue;

            CloseDialogBox();
        }
    }
}
