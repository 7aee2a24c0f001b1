using System;
using System.ComponentModel;
using System.Windows.Forms;
using CommonDtmShared.Scheduler;

namespace CommonDtmControls.Scheduler
{
    /// <summary>
    /// Base tab panel for the scheduler screens, offering save, cancel and help buttons.
    /// </summary>
    public class SchedulerTabControl : GUILibraryInterfaces.BaseClassContainer.PanelContainer
    {
        /// <summary>
        /// Defines the context help id for this user control.
        /// </summary>
        public string HelpContextId;

        /// <summary>
        /// Raised when validation failure state changes for the current tab host.
        /// </summary>
        public event EventHandler<ValidationErrorStateChangedEventArgs> ValidationErrorStateChanged;

        /// <summary>
        /// Gets a value indicating whether control should display the save button.
        /// </summary>
        protected virtual bool SaveButtonVisibility
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether control should display the cancel button.
        /// </summary>
        protected virtual bool CancelButtonVisibility
        {
            get { return true; }
        }

        /// <summary>
        /// Constructs the user control for the scheduler tab.
        /// </summary>
        public SchedulerTabControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the save button enabled value.
        /// </summary>
        [DefaultValue(false), Browsable(true)]
        public bool SaveButtonEnabled
        {
            // Both buttons start disabled in InitializeComponent, matching the false DefaultValue.
            // Derived tabs must set these to true to allow saving or cancelling.
            get { return this.SaveButton.Enabled; }
            set { this.SaveButton.Enabled = value; }
        }

        /// <summary>
        /// Gets or sets the cancel button enabled value.
        /// </summary>
        [DefaultValue(false), Browsable(true)]
        public bool CancelButtonEnabled
        {
            get { return this.CancelButton.Enabled; }
            set { this.CancelButton.Enabled = value; }
        }

        /// <summary>
        /// Builds the initial layout for this tab control.
        /// </summary>
        /// <param name="context">The context for building layout (typically the screen ID).</param>
        public override void BuildLayout(string context)
        {
            // Visibility comes from virtual properties that derived tabs override. It is applied
            // before base.BuildLayout, so the base layout sees the final visible buttons.
            SaveButton.Visible = SaveButtonVisibility;
            CancelButton.Visible = CancelButtonVisibility;

            base.BuildLayout(context);
        }

        /// <summary>
        /// Updates the write mode for this tab control.
        /// </summary>
        /// <param name="inWriteMode">True - when the screen is in write mode; otherwise false.</param>
        public virtual void UpdateWriteMode(bool inWriteMode)
        {
           
        }

        /// <summary>
        /// Defines what action to take, when the save button is clicked.
        /// </summary>
        /// <param name="sender">Calling object.</param>
        /// <param name="e">Additional event arguments.</param>
        protected virtual void SaveAction(Object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Defines what action to take, when the cancel button is clicked.
        /// </summary>
        /// <param name="sender">Calling object.</param>
        /// <param name="e">Additional event arguments.</param>
        protected virtual void CancelAction(Object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Updates the values which have been changed by the user to the model. 
        /// </summary>
        /// <param name="schedulerConfigModel">The scheduler configuration model.</param>
        public virtual void UpdateValuesToModel(ref SchedulerConfiguration schedulerConfigModel)
        {
            
        }

        /// <summary>
        /// Updates values from the model to the User Interface 
        /// </summary>
        /// <param name="schedulerConfigModel">Scheduler configuration model</param>
        public virtual void UpdateValuesFromModelToUI(ref SchedulerConfiguration schedulerConfigModel)
        {
            
        }

        /// <summary>
        /// Launches the help screen for the user control.
        /// </summary>
        /// <param name="sender">The calling object.</param>
        /// <param name="e">Additional event arguments.</param>
        private void LaunchHelp(Object sender, EventArgs e)
        {
            // With no HelpContextId set, the Help button does nothing. A derived tab must assign
            // the id for help to open.
            if (!String.IsNullOrEmpty(HelpContextId))
            {
                // The help keyword is the fixed "HHID=DTMHelp::" prefix followed by the id; for
                // example, id "42" gives "HHID=DTMHelp::42".
                this.ShowHelp("HHID=DTMHelp::" + HelpContextId);
            }
        }

        /// <summary>
        /// Raises the validation-error-state-changed event for the current tab.
        /// </summary>
        /// <param name="hasError">True when the current tab has visible validation errors; otherwise false.</param>
        protected void RaiseValidationErrorStateChanged(bool hasError)
        {
            // The handler is copied to a local before the null check, so a concurrent unsubscribe
            // cannot make the invocation throw.
            EventHandler<ValidationErrorStateChangedEventArgs> handler = ValidationErrorStateChanged;

            if (handler != null)
            {
                handler(this, new ValidationErrorStateChangedEventArgs(hasError));
            }
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel pnlActionArea;
        private System.Windows.Forms.Button CancelButton;
        private System.Windows.Forms.Button HelpButton;
        private System.Windows.Forms.Button SaveButton;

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

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlActionArea = new System.Windows.Forms.Panel();
            this.CancelButton = new System.Windows.Forms.Button();
            this.HelpButton = new System.Windows.Forms.Button();
            this.SaveButton = new System.Windows.Forms.Button();
            this.pnlActionArea.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlActionArea
            // 
            this.pnlActionArea.Controls.Add(this.CancelButton);
            this.pnlActionArea.Controls.Add(this.HelpButton);
            this.pnlActionArea.Controls.Add(this.SaveButton);
            this.pnlActionArea.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlActionArea.Location = new System.Drawing.Point(0, 429);
            this.pnlActionArea.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.pnlActionArea.Name = "pnlActionArea";
            this.pnlActionArea.Size = new System.Drawing.Size(758, 46);
            this.pnlActionArea.TabIndex = 198;
            // 
            // CancelButton
            // 
            this.CancelButton.Enabled = false;
            this.CancelButton.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CancelButton.Location = new System.Drawing.Point(585, 9);
            this.CancelButton.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new System.Drawing.Size(77, 28);
            this.CancelButton.TabIndex = 5;
            this.CancelButton.Text = "Cancel";
            this.CancelButton.UseVisualStyleBackColor = true;
            this.CancelButton.Click += new System.EventHandler(this.CancelAction);
            // 
            // HelpButton
            // 
            this.HelpButton.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HelpButton.Location = new System.Drawing.Point(673, 9);
            this.HelpButton.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.HelpButton.Name = "HelpButton";
            this.HelpButton.Size = new System.Drawing.Size(77, 28);
            this.HelpButton.TabIndex = 4;
            this.HelpButton.Tag = "IDH_FUNCTION";
            this.HelpButton.Text = "Help";
            this.HelpButton.UseVisualStyleBackColor = true;
            this.HelpButton.Click += new System.EventHandler(this.LaunchHelp);
            // 
            // SaveButton
            // 
            this.SaveButton.Enabled = false;
            this.SaveButton.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SaveButton.Location = new System.Drawing.Point(497, 9);
            this.SaveButton.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.Size = new System.Drawing.Size(77, 28);
            this.SaveButton.TabIndex = 3;
            this.SaveButton.Text = "Save";
            this.SaveButton.UseVisualStyleBackColor = true;
            this.SaveButton.Click += new System.EventHandler(this.SaveAction);
            // 
            // SchedulerTabControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.pnlActionArea);
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.Name = "SchedulerTabControl";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = default(GUILibraryInterfaces.Common.PropertyModel.OperationValue);
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = default(GUILibraryInterfaces.Common.PropertyModel.OperationValue);
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = default(GUILibraryInterfaces.Common.PropertyModel.OperationValue);
            this.Size = new System.Drawing.Size(758, 475);
            this.pnlActionArea.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
