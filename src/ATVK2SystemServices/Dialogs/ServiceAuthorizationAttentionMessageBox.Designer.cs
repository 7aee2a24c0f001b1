using GUILibraryInterfaces.DialogBox;
namespace ATVK2SystemServices.Dialogs
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
	using GUILibraryInterfaces.DialogBox;
	
	partial class ServiceAuthorizationAttentionMessageBox
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support – do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServiceAuthorizationAttentionMessageBox));
			this.resultPictureBox = new System.Windows.Forms.PictureBox();
			this.confirmationLabel = new System.Windows.Forms.Label();
			this.question = new System.Windows.Forms.Label();
			this.commandBar = new GUILibraryInterfaces.DialogBox.CommandBar();
			((System.ComponentModel.ISupportInitialize)(this.resultPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// resultPictureBox
			// 
			this.resultPictureBox.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.resultPictureBox, "resultPictureBox");
			this.resultPictureBox.Image = global::ATVK2SystemServices.Properties.Resources.ServiceAuthorizationInfo;
			this.resultPictureBox.Name = "resultPictureBox";
			this.resultPictureBox.TabStop = false;
			// 
			// confirmationLabel
			// 
			resources.ApplyResources(this.confirmationLabel, "confirmationLabel");
			this.confirmationLabel.Name = "confirmationLabel";
			// 
			// question
			// 
			resources.ApplyResources(this.question, "question");
			this.question.Name = "question";
			// 
			// commandBar
			// 
			this.commandBar.BackColor = System.Drawing.SystemColors.Control;
			this.commandBar.DialogBoxStyle = GUILibraryInterfaces.DialogBox.DialogBoxStyle.Ok;
			resources.ApplyResources(this.commandBar, "commandBar");
			this.commandBar.Name = "commandBar";
			// 
			// ServiceAuthorizationAttentionMessageBox
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.commandBar);
			this.Controls.Add(this.question);
			this.Controls.Add(this.confirmationLabel);
			this.Controls.Add(this.resultPictureBox);
			this.Name = "ServiceAuthorizationAttentionMessageBox";
			this.PSBackColor.AttributeName = "";
			this.PSBackColor.AttributeType = "";
			this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Replace;
			this.PSVisible.AttributeName = "";
			this.PSVisible.AttributeType = "";
			this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Replace;
			this.PSWidgetIdentifer.AttributeName = "";
			this.PSWidgetIdentifer.AttributeType = "";
			this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Replace;
			this.Title = "Command Mode";
			((System.ComponentModel.ISupportInitialize)(this.resultPictureBox)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion
        private PictureBox resultPictureBox;
        private Label confirmationLabel;
        private Label question;
        protected CommandBar commandBar;

    }
}
