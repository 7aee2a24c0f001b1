using System.Collections.Generic;
namespace ATS48PlusServicesCommon.Dialogs
{
    partial class DeviceConversionSummary
    {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceConversionSummary));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.lblOnlyParams = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btn_ok = new System.Windows.Forms.Button();
            this.dgViewSummary = new System.Windows.Forms.DataGridView();
            this.columnParameterCode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnParameterValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnRemark = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgViewSummary)).BeginInit();
            this.SuspendLayout();
            // 
            // lblOnlyParams
            // 
            this.lblOnlyParams.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(149)))), ((int)(((byte)(48)))));
            resources.ApplyResources(this.lblOnlyParams, "lblOnlyParams");
            this.lblOnlyParams.ForeColor = System.Drawing.Color.White;
            this.lblOnlyParams.Name = "lblOnlyParams";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btn_ok);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // btn_ok
            // 
            resources.ApplyResources(this.btn_ok, "btn_ok");
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.UseVisualStyleBackColor = true;
            this.btn_ok.Click += new System.EventHandler(this.btn_ok_Click);
            // 
            // dgViewSummary
            // 
            this.dgViewSummary.AllowUserToAddRows = false;
            this.dgViewSummary.AllowUserToDeleteRows = false;
            this.dgViewSummary.BackgroundColor = System.Drawing.Color.White;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Segoe UI Semibold", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(149)))), ((int)(((byte)(48)))));
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.White;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(149)))), ((int)(((byte)(48)))));
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgViewSummary.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            resources.ApplyResources(this.dgViewSummary, "dgViewSummary");
            this.dgViewSummary.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dgViewSummary.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnParameterCode,
            this.columnParameterValue,
            this.columnRemark});
            this.dgViewSummary.EnableHeadersVisualStyles = false;
            this.dgViewSummary.MultiSelect = false;
            this.dgViewSummary.Name = "dgViewSummary";
            this.dgViewSummary.ReadOnly = true;
            this.dgViewSummary.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgViewSummary.RowTemplate.Height = 24;
            // 
            // columnParameterCode
            // 
            this.columnParameterCode.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.columnParameterCode.DataPropertyName = "ParameterCode";
            resources.ApplyResources(this.columnParameterCode, "columnParameterCode");
            this.columnParameterCode.Name = "columnParameterCode";
            this.columnParameterCode.ReadOnly = true;
            // 
            // columnParameterValue
            // 
            this.columnParameterValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.columnParameterValue.DataPropertyName = "ParameterValue";
            resources.ApplyResources(this.columnParameterValue, "columnParameterValue");
            this.columnParameterValue.Name = "columnParameterValue";
            this.columnParameterValue.ReadOnly = true;
            // 
            // columnRemark
            // 
            this.columnRemark.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.columnRemark.DataPropertyName = "FailureRemark";
            resources.ApplyResources(this.columnRemark, "columnRemark");
            this.columnRemark.Name = "columnRemark";
            this.columnRemark.ReadOnly = true;
            // 
            // DeviceConversionSummary
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.dgViewSummary);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.lblOnlyParams);
            this.Name = "DeviceConversionSummary";
            // 
            // PSBackColor
            // 
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = ((GUILibraryInterfaces.Common.PropertyModel.OperationValue)(0));
            // 
            // PSVisible
            // 
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = ((GUILibraryInterfaces.Common.PropertyModel.OperationValue)(0));
            // 
            // PSWidgetIdentifer
            // 
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = ((GUILibraryInterfaces.Common.PropertyModel.OperationValue)(0));
            resources.ApplyResources(this, "$this");
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgViewSummary)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lblOnlyParams;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btn_ok;
        private System.Windows.Forms.DataGridView dgViewSummary;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnParameterCode;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnParameterValue;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnRemark;

    }
}
