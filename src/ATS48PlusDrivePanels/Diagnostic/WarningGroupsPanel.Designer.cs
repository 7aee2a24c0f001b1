namespace ATS48PlusDrivePanels.Diagnostic {
    partial class WarningGroupsPanel {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WarningGroupsPanel));
            this.settingsButton = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._warningGroupNameControl5 = new ATS48PlusDrivePanels.Diagnostic.WarningGroupNameControl();
            this._warningGroupNameControl1 = new ATS48PlusDrivePanels.Diagnostic.WarningGroupNameControl();
            this._warningGroupNameControl4 = new ATS48PlusDrivePanels.Diagnostic.WarningGroupNameControl();
            this._warningGroupNameControl3 = new ATS48PlusDrivePanels.Diagnostic.WarningGroupNameControl();
            this._warningGroupNameControl2 = new ATS48PlusDrivePanels.Diagnostic.WarningGroupNameControl();
            this._warningGroupNameControlNoGroup = new ATS48PlusDrivePanels.Diagnostic.WarningGroupNameControl();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // settingsButton
            // 
            resources.ApplyResources(this.settingsButton, "settingsButton");
            this.settingsButton.Image = global::ATS48PlusDrivePanels.Properties.Resource.Settings;
            this.settingsButton.Name = "settingsButton";
            this.settingsButton.UseVisualStyleBackColor = true;
            this.settingsButton.Click += new System.EventHandler(this.settingsButton_Click);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Name = "panel1";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._warningGroupNameControl5, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this._warningGroupNameControl1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._warningGroupNameControl4, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this._warningGroupNameControl3, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this._warningGroupNameControl2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.settingsButton, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this._warningGroupNameControlNoGroup, 1, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _warningGroupNameControl5
            // 
            resources.ApplyResources(this._warningGroupNameControl5, "_warningGroupNameControl5");
            this._warningGroupNameControl5.BackColor = System.Drawing.Color.White;
            this._warningGroupNameControl5.BackgroundColor = System.Drawing.Color.White;
            this._warningGroupNameControl5.BorderColor = System.Drawing.Color.Silver;
            this._warningGroupNameControl5.BorderColorHighlight = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            this._warningGroupNameControl5.BorderColorNonHighlight = System.Drawing.Color.Silver;
            this._warningGroupNameControl5.BorderWidth = 1;
            this._warningGroupNameControl5.LabelText = "";
            this._warningGroupNameControl5.Name = "_warningGroupNameControl5";
            this._warningGroupNameControl5.PbHighlightImage = global::ATS48PlusDrivePanels.Properties.Resource.Alarm_24;
            this._warningGroupNameControl5.PbImage = null;
            this._warningGroupNameControl5.PbNonHighlightImage = global::ATS48PlusDrivePanels.Properties.Resource.Alarm_gray;
            this._warningGroupNameControl5.TextColor = System.Drawing.SystemColors.ControlText;
            // 
            // _warningGroupNameControl1
            // 
            resources.ApplyResources(this._warningGroupNameControl1, "_warningGroupNameControl1");
            this._warningGroupNameControl1.BackColor = System.Drawing.Color.White;
            this._warningGroupNameControl1.BackgroundColor = System.Drawing.Color.White;
            this._warningGroupNameControl1.BorderColor = System.Drawing.Color.Silver;
            this._warningGroupNameControl1.BorderColorHighlight = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            this._warningGroupNameControl1.BorderColorNonHighlight = System.Drawing.Color.Silver;
            this._warningGroupNameControl1.BorderWidth = 1;
            this._warningGroupNameControl1.LabelText = "";
            this._warningGroupNameControl1.Name = "_warningGroupNameControl1";
            this._warningGroupNameControl1.PbHighlightImage = global::ATS48PlusDrivePanels.Properties.Resource.Alarm_24;
            this._warningGroupNameControl1.PbImage = null;
            this._warningGroupNameControl1.PbNonHighlightImage = global::ATS48PlusDrivePanels.Properties.Resource.Alarm_gray;
            this._warningGroupNameControl1.TextColor = System.Drawing.SystemColors.ControlText;
            // 
            // _warningGroupNameControl4
            // 
            resources.ApplyResources(this._warningGroupNameControl4, "_warningGroupNameControl4");
            this._warningGroupNameControl4.BackColor = System.Drawing.Color.White;
            this._warningGroupNameControl4.BackgroundColor = System.Drawing.Color.White;
            this._warningGroupNameControl4.BorderColor = System.Drawing.Color.Silver;
            this._warningGroupNameControl4.BorderColorHighlight = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            this._warningGroupNameControl4.BorderColorNonHighlight = System.Drawing.Color.Silver;
            this._warningGroupNameControl4.BorderWidth = 1;
            this._warningGroupNameControl4.LabelText = "";
            this._warningGroupNameControl4.Name = "_warningGroupNameControl4";
            this._warningGroupNameControl4.PbHighlightImage = global::ATS48PlusDrivePanels.Properties.Resource.Alarm_24;
            this._warningGroupNameControl4.PbImage = null;
            this._warningGroupNameControl4.PbNonHighlightImage = global::ATS48PlusDrivePanels.Properties.Resource.Alarm_gray;
            this._warningGroupNameControl4.TextColor = System.Drawing.SystemColors.ControlText;
            // 
            // _warningGroupNameControl3
            // 
            resources.ApplyResources(this._warningGroupNameControl3, "_warningGroupNameControl3");
            this._warningGroupNameControl3.BackColor = System.Drawing.Color.White;
            this._warningGroupNameControl3.BackgroundColor = System.Drawing.Color.White;
            this._warningGroupNameControl3.BorderColor = System.Drawing.Color.Silver;
            this._warningGroupNameControl3.BorderColorHighlight = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            this._warningGroupNameControl3.BorderColorNonHighlight = System.Drawing.Color.Silver;
            this._warningGroupNameControl3.BorderWidth = 1;
            this._warningGroupNameControl3.LabelText = "";
            this._warningGroupNameControl3.Name = "_warningGroupNameControl3";
            this._warningGroupNameControl3.PbHighlightImage = global::ATS48PlusDrivePanels.Properties.Resource.Alarm_24;
            this._warningGroupNameControl3.PbImage = null;
            this._warningGroupNameControl3.PbNonHighlightImage = global::ATS48PlusDrivePanels.Properties.Resource.Alarm_gray;
            this._warningGroupNameControl3.TextColor = System.Drawing.SystemColors.ControlText;
            // 
            // _warningGroupNameControl2
            // 
            resources.ApplyResources(this._warningGroupNameControl2, "_warningGroupNameControl2");
            this._warningGroupNameControl2.BackColor = System.Drawing.Color.White;
            this._warningGroupNameControl2.BackgroundColor = System.Drawing.Color.White;
            this._warningGroupNameControl2.BorderColor = System.Drawing.Color.Silver;
            this._warningGroupNameControl2.BorderColorHighlight = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            this._warningGroupNameControl2.BorderColorNonHighlight = System.Drawing.Color.Silver;
            this._warningGroupNameControl2.BorderWidth = 1;
            this._warningGroupNameControl2.LabelText = "";
            this._warningGroupNameControl2.Name = "_warningGroupNameControl2";
            this._warningGroupNameControl2.PbHighlightImage = global::ATS48PlusDrivePanels.Properties.Resource.Alarm_24;
            this._warningGroupNameControl2.PbImage = null;
            this._warningGroupNameControl2.PbNonHighlightImage = global::ATS48PlusDrivePanels.Properties.Resource.Alarm_gray;
            this._warningGroupNameControl2.TextColor = System.Drawing.SystemColors.ControlText;
            // 
            // _warningGroupNameControlNoGroup
            // 
            resources.ApplyResources(this._warningGroupNameControlNoGroup, "_warningGroupNameControlNoGroup");
            this._warningGroupNameControlNoGroup.BackColor = System.Drawing.Color.White;
            this._warningGroupNameControlNoGroup.BackgroundColor = System.Drawing.Color.White;
            this._warningGroupNameControlNoGroup.BorderColor = System.Drawing.Color.Silver;
            this._warningGroupNameControlNoGroup.BorderColorHighlight = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            this._warningGroupNameControlNoGroup.BorderColorNonHighlight = System.Drawing.Color.Silver;
            this._warningGroupNameControlNoGroup.BorderWidth = 1;
            this._warningGroupNameControlNoGroup.LabelText = "";
            this._warningGroupNameControlNoGroup.Name = "_warningGroupNameControlNoGroup";
            this._warningGroupNameControlNoGroup.PbHighlightImage = global::ATS48PlusDrivePanels.Properties.Resource.Alarm_24;
            this._warningGroupNameControlNoGroup.PbImage = null;
            this._warningGroupNameControlNoGroup.PbNonHighlightImage = global::ATS48PlusDrivePanels.Properties.Resource.Alarm_gray;
            this._warningGroupNameControlNoGroup.TextColor = System.Drawing.SystemColors.ControlText;
            // 
            // WarningGroupsPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.panel1);
            this.Name = "WarningGroupsPanel";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Set;
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Set;
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.Set;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button settingsButton;
        private WarningGroupNameControl _warningGroupNameControl1;
        private WarningGroupNameControl _warningGroupNameControlNoGroup;
        private WarningGroupNameControl _warningGroupNameControl3;
        private WarningGroupNameControl _warningGroupNameControl2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private WarningGroupNameControl _warningGroupNameControl5;
        private WarningGroupNameControl _warningGroupNameControl4;
    }
}
