/*
 * Shows a Restart/Cancel dialog for a drive found in an inconsistent state while online, with a
 * message supplied by the caller. BuildLayout sets Result[0] to Cancel before any button is
 * clicked. SetUserData then puts the message text into the label. Both buttons share
 * OnButtonClicked, which stores the user's choice in Result[0] and closes the dialog.
 */
using System;
using System.Windows.Forms;
using GUILibraryInterfaces.DialogBox;
using FortisDtmKernelPanels.Properties;

namespace FortisDtmKernelPanels.TopologyPanel
{
    public class DriveInInconsistentStateOnlineDialogBox : PSDialogBoxGeneric
    {
        #region private member

        private System.ComponentModel.IContainer components;
        private Button btReset;
        private Button btCancel;
        private Label label1;

        #endregion

        #region public enum

        public enum ResultDialogBox
        {
            Cancel,
            Restart,
        }

        #endregion

        #region constructor

        public DriveInInconsistentStateOnlineDialogBox()
        {
            InitializeComponent();
            Dock = DockStyle.Fill;
            Title = Resources.TITLE_INFORMATION;
        }
        #endregion

        #region protected methods

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Draws an etched line along the top edge of a band 50 pixels above the bottom. At the
            // designed height of 211, the line sits at y=161, just above the buttons at y=179.
            ControlPaint.DrawBorder3D(e.Graphics, 0, Height - 50, Width, Height - 50, Border3DStyle.Etched, Border3DSide.Top);
        }

        #endregion

        #region public methods

        public override void BuildLayout(string context)
        {
            Result[0] = ResultDialogBox.Cancel;
        }

        public override void SetUserData(params object[] userData)
        {
            base.SetUserData(userData);
            // The first user-data item becomes the message text. An empty array or a null first
            // item throws here.
            label1.Text = userData[0].ToString();
        }

        #endregion

        #region private methods

        /// <summary>
        /// A sender that is neither button leaves Result[0] unchanged, but the dialog still closes.
        /// </summary>
        private void OnButtonClicked(object sender, EventArgs e)
        {
            if (sender == btReset)
            {
                Result[0] = ResultDialogBox.Restart;
            }
            else if (sender == btCancel)
            {
                Result[0] = ResultDialogBox.Cancel;
            }
            CloseDialogBox();
        }


        #endregion

        #region Win Code


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btReset = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btReset
            // 
            this.btReset.Location = new System.Drawing.Point(52, 179);
            this.btReset.Name = "btReset";
            this.btReset.Size = new System.Drawing.Size(155, 26);
            this.btReset.TabIndex = 1;
            this.btReset.Text = "Restart";
            this.btReset.UseVisualStyleBackColor = true;
            this.btReset.Click += new System.EventHandler(this.OnButtonClicked);
            // 
            // btCancel
            // 
            this.btCancel.Location = new System.Drawing.Point(248, 179);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(126, 26);
            this.btCancel.TabIndex = 2;
            this.btCancel.Text = "Cancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.OnButtonClicked);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(14, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(418, 146);
            this.label1.TabIndex = 3;
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // DriveInInconsistentStateOnlineDialogBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btReset);
            this.Name = "DriveInInconsistentStateOnlineDialogBox";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Increase;
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Increase;
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Increase;
            this.Size = new System.Drawing.Size(454, 211);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
