namespace CommonDtmControls.BruteForceSessionControls
{
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// Brute force session time out configuration control.
    /// </summary>
    public partial class BruteForceSessionTimeOutConfigurationControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// policy name lable.
        /// </summary>
        private Label policyNameLabel;

        /// <summary>
        /// policy value text box.
        /// </summary>
        private TextBox policyValueTextBox;

        /// <summary>
        /// Policy range label.
        /// </summary>
        private Label policyRangeLabel;

        /// <summary>
        /// Brute Force session time out user control panel.
        /// </summary>
        private Panel BruteForceSessionTimeOutUserControlPanel;

        /// <summary>
        /// Component Error Provider for error prompt.
        /// </summary>
        private ErrorProvider errorProviderInformation;

        /// <summary>
        /// Unit label.
        /// </summary>
        private Label unitLabel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// true if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region UserControl Generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        /// <SecurityIntegration name="InputValidation">
        ///  Since no decision is made based on the resource string resources, this method is secure.
        /// </SecurityIntegration>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BruteForceSessionTimeOutConfigurationControl));
            this.policyNameLabel = new System.Windows.Forms.Label();
            this.policyValueTextBox = new System.Windows.Forms.TextBox();
            this.policyRangeLabel = new System.Windows.Forms.Label();
            this.BruteForceSessionTimeOutUserControlPanel = new System.Windows.Forms.Panel();
            this.unitLabel = new System.Windows.Forms.Label();
            this.errorProviderInformation = new System.Windows.Forms.ErrorProvider(this.components);
            this.BruteForceSessionTimeOutUserControlPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderInformation)).BeginInit();
            this.SuspendLayout();

            // policyNameLabel
            resources.ApplyResources(this.policyNameLabel, "policyNameLabel");
            this.policyNameLabel.Name = "policyNameLabel";

            // policyValueTextBox
            this.policyValueTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.policyValueTextBox, "policyValueTextBox");
            this.policyValueTextBox.Name = "policyValueTextBox";
            this.policyValueTextBox.TabStop = false;
            this.policyValueTextBox.TextChanged += new System.EventHandler(this.PolicyValueTextChanged);
            this.policyValueTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.PolicyValueOnKeyPress);

            // policyRangeLabel
            resources.ApplyResources(this.policyRangeLabel, "policyRangeLabel");
            this.policyRangeLabel.Name = "policyRangeLabel";

            // BruteForceSessionTimeOutUserControlPanel
            this.BruteForceSessionTimeOutUserControlPanel.Controls.Add(this.policyRangeLabel);
            this.BruteForceSessionTimeOutUserControlPanel.Controls.Add(this.unitLabel);
            this.BruteForceSessionTimeOutUserControlPanel.Controls.Add(this.policyValueTextBox);
            this.BruteForceSessionTimeOutUserControlPanel.Controls.Add(this.policyNameLabel);
            resources.ApplyResources(this.BruteForceSessionTimeOutUserControlPanel, "BruteForceSessionTimeOutUserControlPanel");
            this.BruteForceSessionTimeOutUserControlPanel.Name = "BruteForceSessionTimeOutUserControlPanel";

            // unitLabel
            resources.ApplyResources(this.unitLabel, "unitLabel");
            this.unitLabel.Name = "unitLabel";

            // Error Provider
            this.errorProviderInformation.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            this.errorProviderInformation.ContainerControl = this;

            // UserControl
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.BruteForceSessionTimeOutUserControlPanel);
            this.errorProviderInformation.SetIconAlignment(this, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("$this.IconAlignment"))));
            this.Name = "BruteForceSessionTimeOutConfigurationControl";

            this.BruteForceSessionTimeOutUserControlPanel.ResumeLayout(false);
            this.BruteForceSessionTimeOutUserControlPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderInformation)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Gets or sets a value indicating whether is valid value.
        /// </summary>
        public bool IsValidValue { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether error provider is enabled.
        /// </summary>
        public bool IsErrorProviderEnabled { get; set; }

        /// <summary>
        /// Gets or sets the current device value.
        /// </summary>
        public int CurrentDeviceValue { get; set; }
        #endregion
    }
}
