using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CommonDtmShared.BruteForceMitigationAndSessionTimeOut.Model;
using CommonDtmShared.PortsAndServices.Models.ProductConfiguration;

namespace CommonDtmControls.BruteForceSessionControls
{
    /// <summary>
    /// Ports configuration control.
    /// </summary>
    public partial class PortsConfigurationControl : UserControl
    {
        private bool _isSelected;

        /// <summary>
        /// Delegate to create port configuraion session.
        /// </summary>
        /// <param name="portConfigurationControl">Port configuration session.</param>
        /// <param name="portInformation">Port informations.</param>
        public delegate void PortsConfigurationControlClicked(PortsConfigurationControl portConfigurationControl, KeyValuePair<Interface, PortHeader> portInformation);

        /// <summary>
        /// Port configuration control click.
        /// </summary>
        public PortsConfigurationControlClicked PortConfigurationControlClick;

        /// <summary>
        /// Initializes a new instance of the <see cref="PortsConfigurationControl"/> class with Default Parameters.
        /// </summary>
        public PortsConfigurationControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets a value indicating whether is selected.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }

            set
            {
                this._isSelected = value;
                // The colors are reapplied on every set, even when the value is unchanged.
                this.SetControlUi(_isSelected);
            }
        }

        /// <summary>
        /// Populate control.
        /// </summary>
        /// <param name="labelText">Label Text.</param>
        public void PopulateControl(string labelText)
        {
            try
            {
                // Any exception while setting the text is swallowed, leaving the previous text in
                // place.
                this.SetPortNameLabelText(labelText);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gets the linked panel id.
        /// </summary>
        public string LinkedPanelId => this.btnPortInformation.Text;

        /// <summary>
        /// Set port name label text.
        /// </summary>
        /// <param name="labelText">Port information label text.</param>
        public void SetPortNameLabelText(string labelText)
        {
            if (this.InvokeRequired)
            {
                // Invoke blocks until the UI thread has run the call, which re-enters this method
                // and sets the text there.
                this.Invoke(new MethodInvoker(() => this.SetPortNameLabelText(labelText)));
                return;
            }

            // This text is also what LinkedPanelId returns.
            this.btnPortInformation.Text = labelText;
        }

        /// <summary>
        /// Port edit click.
        /// </summary>
        /// <param name="sender">Port edit click sender.</param>
        /// <param name="e">Event arguments.</param>
        private void PortEditClick(object sender, EventArgs e)
        {
            object senderObject = this.Tag;
            // Tag must hold a KeyValuePair<Interface, PortHeader>; any other Tag, including null,
            // makes the click do nothing.
            if (senderObject is KeyValuePair<Interface, PortHeader>)
            {
                KeyValuePair<Interface, PortHeader> portInformation = (KeyValuePair<Interface, PortHeader>)senderObject;
                this.PortConfigurationControlClick?.Invoke(this, portInformation);
            }
        }

        /// <summary>
        /// Set control UI.
        /// </summary>
        /// <param name="isSelected">True if is selected, false if not.</param>
        private void SetControlUi(bool isSelected)
        {
            if (isSelected)
            {
                // Selected shows a light gray button with a green highlight panel; unselected
                // turns both white.
                this.btnPortInformation.BackColor = Color.FromArgb(230,230,230);
                this.pnlHighLight.BackColor = Color.FromArgb(61, 205, 88);
            }
            else
            {
                this.btnPortInformation.BackColor = Color.White;
                this.pnlHighLight.BackColor = Color.White;
            }
        }
    }
}
