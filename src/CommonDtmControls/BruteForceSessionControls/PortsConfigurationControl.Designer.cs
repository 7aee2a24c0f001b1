namespace CommonDtmControls.BruteForceSessionControls
{
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// Ports Configuration Control.
    /// </summary>
    public partial class PortsConfigurationControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Highlight selected panel.
        /// </summary>
        private Panel pnlHighLight;

        /// <summary>
        /// Port information button.
        /// </summary>
        private Button btnPortInformation;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PortsConfigurationControl));
            this.btnPortInformation = new System.Windows.Forms.Button();
            this.pnlHighLight = new System.Windows.Forms.Panel();
            this.SuspendLayout();

            // btnPortInformation
            resources.ApplyResources(this.btnPortInformation, "btnPortInformation");
            this.btnPortInformation.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btnPortInformation.ForeColor = System.Drawing.Color.Black;
            this.btnPortInformation.Name = "btnPortInformation";
            this.btnPortInformation.UseVisualStyleBackColor = true;
            this.btnPortInformation.Click += new System.EventHandler(this.PortEditClick);

            // pnlHighLight
            resources.ApplyResources(this.pnlHighLight, "pnlHighLight");
            this.pnlHighLight.Name = "pnlHighLight";

            // PortsConfigurationControl
            resources.ApplyResources(this, "$this");
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.btnPortInformation);
            this.Controls.Add(this.pnlHighLight);
            this.DoubleBuffered = true;
            this.Name = "PortsConfigurationControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
