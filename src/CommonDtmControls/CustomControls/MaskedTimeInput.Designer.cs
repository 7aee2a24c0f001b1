namespace CommonDtmControls.CustomControls
{
    partial class MaskedTimeInput
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblCaption = new System.Windows.Forms.Label();
            this.lblMandatory = new System.Windows.Forms.Label();
            this.timeTextbox = new System.Windows.Forms.MaskedTextBox();
            this.SuspendLayout();
            // 
            // lblCaption
            // 
            this.lblCaption.AutoSize = true;
            this.lblCaption.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCaption.Location = new System.Drawing.Point(4, 8);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new System.Drawing.Size(0, 15);
            this.lblCaption.TabIndex = 0;
            // 
            // lblMandatory
            // 
            this.lblMandatory.AutoSize = true;
            this.lblMandatory.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMandatory.ForeColor = System.Drawing.Color.Red;
            this.lblMandatory.Location = new System.Drawing.Point(77, 4);
            this.lblMandatory.Name = "lblMandatory";
            this.lblMandatory.Size = new System.Drawing.Size(12, 15);
            this.lblMandatory.TabIndex = 1;
            this.lblMandatory.Text = "*";
            // 
            // timeTextbox
            // 
            this.timeTextbox.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.timeTextbox.Location = new System.Drawing.Point(96, 4);
            this.timeTextbox.Mask = "00:00";
            this.timeTextbox.Name = "timeTextbox";
            this.timeTextbox.Size = new System.Drawing.Size(100, 21);
            this.timeTextbox.TabIndex = 2;
            this.timeTextbox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.timeTextbox.TextChanged += new System.EventHandler(this.timeTextbox_TextChanged);
            this.timeTextbox.Enter += new System.EventHandler(this.timeTextbox_Enter);
            this.timeTextbox.Leave += new System.EventHandler(this.timeTextbox_Leave);
            // 
            // MaskedTimeInput
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.timeTextbox);
            this.Controls.Add(this.lblMandatory);
            this.Controls.Add(this.lblCaption);
            this.Name = "MaskedTimeInput";
            this.Size = new System.Drawing.Size(209, 33);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblCaption;
        private System.Windows.Forms.Label lblMandatory;
        private System.Windows.Forms.MaskedTextBox timeTextbox;
    }
}
