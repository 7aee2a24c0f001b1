using System;
using System.Windows.Forms;
using CommonDtmShared.PortsAndServices.Models.UserInterfaceDataTransfer;
using CommonDtmControls.Properties;
using System.Drawing;

namespace CommonDtmControls.PortsAndService
{
    public partial class ServiceControl : UserControl
    {
        /// <summary>
        /// This marker is shown next to services that are static.
        /// </summary>
        const string StaticServiceIndicatorString = "*";
        public delegate void ServiceStatusApplied(object serviceModel,ServiceControl invokerControl);
        private PortAndServiceDataModel _portServiceModel;
        public ServiceControl()
        {
            InitializeComponent();
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("Width of the tabulation added to the Service Label")]
        public int TabulationWidth { get; set; } = 15;

        public event ServiceStatusApplied OnServiceStatusApplied;

        /// <summary>
        /// A null model is ignored and the previous contents stay. Any exception while filling the
        /// controls is swallowed, which can leave them partly updated.
        /// </summary>
        public void PopulateControl(PortAndServiceDataModel portService)
        {
            try
            {
                if (portService != null)
                {
                    this._portServiceModel = portService;
                    this.ServiceLabel.Text = portService.Name;
                    // The indent grows by TabulationWidth for each level. With a width of 15 and a
                    // TabulationCount of 2, the left padding is 30 pixels.
                    this.ServiceLabel.Padding = new Padding(this.TabulationWidth * portService.TabulationCount, 0, 0, 0);
                    this.childServiceStatusToggleControl.Checked = portService.Status;
                    // Tag keeps the status as loaded; the change handler acts only once it is set.
                    this.childServiceStatusToggleControl.Tag = portService.Status;
                    //Switch is not editable if the service is locked
                    this.ServiceLabel.Enabled = this.childServiceStatusToggleControl.Enabled = !portService.IsServiceLocked;
                    this.lockImagePictureBox.Image = portService.IsServiceLocked ? Resources.BlackLock : null;
                    this.isStaticServiceIdentifierLabel.Text = portService.IsStaticService ? StaticServiceIndicatorString : string.Empty;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// The new status is the toggle's Checked value. Tag is not updated here, so it keeps the
        /// loaded status until PopulateControl runs again.
        /// </summary>
        private void OnStatusCheckChanged(object sender, EventArgs e)
        {
            CustomControls.ToggleButton toggleButton = sender as CustomControls.ToggleButton;

            if (toggleButton != null)
            {
                if (toggleButton.Tag is bool)
                {
                    //Apply the user selected status
                    this._portServiceModel.Status = toggleButton.Checked;

                    //Dispatch the OnServiceStatusApplied Event
                    this.OnServiceStatusApplied?.Invoke(this._portServiceModel, this);
                }

            }
        }
    }
}
