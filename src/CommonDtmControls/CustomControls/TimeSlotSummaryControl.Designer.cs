namespace CommonDtmControls.CustomControls
{
    partial class TimeSlotSummaryControl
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
            this.OveriviewPanel = new System.Windows.Forms.Panel();
            this.slotsviewPanel = new System.Windows.Forms.Panel();
            this.LblSeasonValue = new System.Windows.Forms.Label();
            this.LblSeason = new System.Windows.Forms.Label();
            this.LblExeceptionValue = new System.Windows.Forms.Label();
            this.LblExceptionGroup = new System.Windows.Forms.Label();
            this.LblSlotDays = new System.Windows.Forms.Label();
            this.LblSlotTime = new System.Windows.Forms.Label();
            this.LblSlotNumber = new System.Windows.Forms.Label();
            this.OveriviewPanel.SuspendLayout();
            this.slotsviewPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // OveriviewPanel
            // 
            this.OveriviewPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.OveriviewPanel.Controls.Add(this.slotsviewPanel);
            this.OveriviewPanel.Location = new System.Drawing.Point(3, 3);
            this.OveriviewPanel.Name = "OveriviewPanel";
            this.OveriviewPanel.Size = new System.Drawing.Size(264, 60);
            this.OveriviewPanel.TabIndex = 0;
            // 
            // slotsviewPanel
            // 
            this.slotsviewPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.slotsviewPanel.BackColor = System.Drawing.Color.White;
            this.slotsviewPanel.Controls.Add(this.LblSeasonValue);
            this.slotsviewPanel.Controls.Add(this.LblSeason);
            this.slotsviewPanel.Controls.Add(this.LblExeceptionValue);
            this.slotsviewPanel.Controls.Add(this.LblExceptionGroup);
            this.slotsviewPanel.Controls.Add(this.LblSlotDays);
            this.slotsviewPanel.Controls.Add(this.LblSlotTime);
            this.slotsviewPanel.Controls.Add(this.LblSlotNumber);
            this.slotsviewPanel.Location = new System.Drawing.Point(3, 2);
            this.slotsviewPanel.Name = "slotsviewPanel";
            this.slotsviewPanel.Size = new System.Drawing.Size(258, 55);
            this.slotsviewPanel.TabIndex = 0;
            // 
            // LblSeasonValue
            // 
            this.LblSeasonValue.AutoSize = true;
            this.LblSeasonValue.Location = new System.Drawing.Point(229, 28);
            this.LblSeasonValue.Name = "LblSeasonValue";
            this.LblSeasonValue.Size = new System.Drawing.Size(0, 13);
            this.LblSeasonValue.TabIndex = 6;
            // 
            // LblSeason
            // 
            this.LblSeason.AutoSize = true;
            this.LblSeason.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LblSeason.Location = new System.Drawing.Point(177, 28);
            this.LblSeason.Name = "LblSeason";
            this.LblSeason.Size = new System.Drawing.Size(53, 15);
            this.LblSeason.TabIndex = 5;
            this.LblSeason.Text = "Season:";
            // 
            // LblExeceptionValue
            // 
            this.LblExeceptionValue.AutoSize = true;
            this.LblExeceptionValue.Location = new System.Drawing.Point(227, 7);
            this.LblExeceptionValue.Name = "LblExeceptionValue";
            this.LblExeceptionValue.Size = new System.Drawing.Size(0, 13);
            this.LblExeceptionValue.TabIndex = 4;
            // 
            // LblExceptionGroup
            // 
            this.LblExceptionGroup.AutoSize = true;
            this.LblExceptionGroup.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LblExceptionGroup.Location = new System.Drawing.Point(130, 7);
            this.LblExceptionGroup.Name = "LblExceptionGroup";
            this.LblExceptionGroup.Size = new System.Drawing.Size(98, 15);
            this.LblExceptionGroup.TabIndex = 3;
            this.LblExceptionGroup.Text = "Exception group:";
            // 
            // LblSlotDays
            // 
            this.LblSlotDays.AutoSize = true;
            this.LblSlotDays.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LblSlotDays.Location = new System.Drawing.Point(69, 28);
            this.LblSlotDays.Name = "LblSlotDays";
            this.LblSlotDays.Size = new System.Drawing.Size(0, 15);
            this.LblSlotDays.TabIndex = 2;
            this.LblSlotDays.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // LblSlotTime
            // 
            this.LblSlotTime.AutoSize = true;
            this.LblSlotTime.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LblSlotTime.Location = new System.Drawing.Point(1, 28);
            this.LblSlotTime.Name = "LblSlotTime";
            this.LblSlotTime.Size = new System.Drawing.Size(0, 15);
            this.LblSlotTime.TabIndex = 1;
            // 
            // LblSlotNumber
            // 
            this.LblSlotNumber.AutoSize = true;
            this.LblSlotNumber.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LblSlotNumber.Location = new System.Drawing.Point(2, 7);
            this.LblSlotNumber.Name = "LblSlotNumber";
            this.LblSlotNumber.Size = new System.Drawing.Size(0, 15);
            this.LblSlotNumber.TabIndex = 0;
            // 
            // TimeSlotSummaryControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.OveriviewPanel);
            this.Name = "TimeSlotSummaryControl";
            this.Size = new System.Drawing.Size(283, 70);
            this.OveriviewPanel.ResumeLayout(false);
            this.slotsviewPanel.ResumeLayout(false);
            this.slotsviewPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel OveriviewPanel;
        private System.Windows.Forms.Panel slotsviewPanel;
        private System.Windows.Forms.Label LblSeasonValue;
        private System.Windows.Forms.Label LblSeason;
        private System.Windows.Forms.Label LblExeceptionValue;
        private System.Windows.Forms.Label LblExceptionGroup;
        private System.Windows.Forms.Label LblSlotDays;
        private System.Windows.Forms.Label LblSlotTime;
        private System.Windows.Forms.Label LblSlotNumber;
    }
}
