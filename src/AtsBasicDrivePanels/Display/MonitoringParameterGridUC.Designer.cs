namespace AtsBasicDrivePanels.Display
{
    partial class MonitoringParameterGridUC
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes resources used by the control.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// This method is required for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MonitoringParameterGridUC));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            this.MonitoringParameterGridView = new System.Windows.Forms.DataGridView();
            this.Code = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.LongLabel = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CurrentValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MinValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MaxValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.MonitoringParameterGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.MonitoringParameterGridView.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.MonitoringParameterGridView.AllowUserToAddRows = false;
            this.MonitoringParameterGridView.AllowUserToDeleteRows = false;
            this.MonitoringParameterGridView.AllowUserToResizeColumns = false;
            this.MonitoringParameterGridView.AllowUserToResizeRows = false;
            dataGridViewCellStyle5.BackColor = System.Drawing.Color.Gainsboro;
            dataGridViewCellStyle5.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle5.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle5.SelectionBackColor = System.Drawing.Color.Gainsboro;
            dataGridViewCellStyle5.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            this.MonitoringParameterGridView.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle5;
            this.MonitoringParameterGridView.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.MonitoringParameterGridView.BackgroundColor = System.Drawing.Color.White;
            this.MonitoringParameterGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.MonitoringParameterGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Arial", 9F);
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(98)))), ((int)(((byte)(100)))), ((int)(((byte)(105)))));
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.MonitoringParameterGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.MonitoringParameterGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.MonitoringParameterGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Code,
            this.LongLabel,
            this.CurrentValue,
            this.MinValue,
            this.MaxValue});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Arial", 9F);
            dataGridViewCellStyle2.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.White;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.MonitoringParameterGridView.DefaultCellStyle = dataGridViewCellStyle2;
            resources.ApplyResources(this.MonitoringParameterGridView, "dataGridView1");
            this.MonitoringParameterGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.MonitoringParameterGridView.EnableHeadersVisualStyles = false;
            this.MonitoringParameterGridView.GridColor = System.Drawing.Color.White;
            this.MonitoringParameterGridView.MultiSelect = false;
            this.MonitoringParameterGridView.Name = "dataGridView1";
            this.MonitoringParameterGridView.ReadOnly = true;
            this.MonitoringParameterGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle3.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Arial", 9F);
            dataGridViewCellStyle3.ForeColor = System.Drawing.Color.DarkGreen;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.Color.White;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.Color.Black;
            this.MonitoringParameterGridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.MonitoringParameterGridView.RowHeadersVisible = false;
            this.MonitoringParameterGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.Color.White;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.Color.Black;
            this.MonitoringParameterGridView.RowsDefaultCellStyle = dataGridViewCellStyle4;
            this.MonitoringParameterGridView.RowTemplate.Height = 25;
            this.MonitoringParameterGridView.RowTemplate.ReadOnly = true;
            this.MonitoringParameterGridView.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.MonitoringParameterGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.MonitoringParameterGridView.ShowCellErrors = false;
            this.MonitoringParameterGridView.ShowCellToolTips = false;
            this.MonitoringParameterGridView.ShowEditingIcon = false;
            this.MonitoringParameterGridView.ShowRowErrors = false;
            this.MonitoringParameterGridView.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.MonitoringParameterGridView_ColumnHeaderMouseClick);
            this.MonitoringParameterGridView.SelectionChanged += new System.EventHandler(this.MonitoringParameterGridView_SelectionChanged);
            // 
            // Code
            // 
            this.Code.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.Code.DataPropertyName = "Code";
            this.Code.Frozen = true;
            resources.ApplyResources(this.Code, "Code");
            this.Code.Name = "Code";
            this.Code.ReadOnly = true;
            // 
            // LongLabel
            // 
            this.LongLabel.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.LongLabel.DataPropertyName = "LongLabel";
            resources.ApplyResources(this.LongLabel, "LongLabel");
            this.LongLabel.Name = "LongLabel";
            this.LongLabel.ReadOnly = true;
            // 
            // CurrentValue
            // 
            this.CurrentValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.CurrentValue.DataPropertyName = "CurrentValue";
            dataGridViewCellStyle6.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle6.ForeColor = System.Drawing.Color.FromArgb(79, 166, 0);
            dataGridViewCellStyle6.SelectionBackColor = System.Drawing.Color.White;
            dataGridViewCellStyle6.SelectionForeColor = System.Drawing.Color.FromArgb(79, 166, 0);
            this.CurrentValue.DefaultCellStyle = dataGridViewCellStyle6;
            resources.ApplyResources(this.CurrentValue, "CurrentValue");
            this.CurrentValue.Name = "CurrentValue";
            this.CurrentValue.ReadOnly = true;
            // 
            // MinValue
            // 
            this.MinValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.MinValue.DataPropertyName = "MinValue";
            resources.ApplyResources(this.MinValue, "MinValue");
            this.MinValue.Name = "MinValue";
            this.MinValue.ReadOnly = true;
            // 
            // MaxValue
            // 
            this.MaxValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.MaxValue.DataPropertyName = "MaxValue";
            resources.ApplyResources(this.MaxValue, "MaxValue");
            this.MaxValue.Name = "MaxValue";
            this.MaxValue.ReadOnly = true;
            // 
            // MonitoringParameterGridUC
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.MonitoringParameterGridView);
            this.Name = "MonitoringParameterGridUC";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.DIRECT;
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.DIRECT;
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.DIRECT;
            ((System.ComponentModel.ISupportInitialize)(this.MonitoringParameterGridView)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        private System.Windows.Forms.DataGridView MonitoringParameterGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn Code;
        private System.Windows.Forms.DataGridViewTextBoxColumn LongLabel;
        private System.Windows.Forms.DataGridViewTextBoxColumn CurrentValue;
        private System.Windows.Forms.DataGridViewTextBoxColumn MinValue;
        private System.Windows.Forms.DataGridViewTextBoxColumn MaxValue;
    }
}
