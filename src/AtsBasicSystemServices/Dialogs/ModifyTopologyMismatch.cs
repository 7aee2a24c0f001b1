/*
 * Dialog that compares the reference and firmware version stored in the DTM with those reported by
 * the device. Each pair is colored red when the values differ and black when they match. A
 * compatibility panel appears when the device's running firmware differs from the firmware it is
 * to be updated to.
 */
using GUIDeviceLibrary.SafetyPopup;
using GUILibraryInterfaces.DialogBox;
using System;
using System.Windows.Forms;

namespace AtsBasicSystemServices.Dialogs
{
    /// <summary>
    /// Modify topology mismatch
    /// </summary>
    public partial class ModifyTopologyMismatch : PSDialogBoxStandard
    {
        /// <summary>
        /// Initialize a new instance of ModifyTopologyMismatch
        /// </summary>
        public ModifyTopologyMismatch()
		{
			InitializeComponent();
        }

        /// <summary>
        /// Method used to update the dialog box with user data.
        /// </summary>
        public override void SetUserData(params object[] userData)
        {
            try
            {
                base.SetUserData(userData);
            // Expects userData[0] to be the DTM information and userData[1] the device
            // information. Fewer items, or other types, leave the designer texts in place.
            if (userData != null && userData.Length >= 2)
            {
                TopologyInformation dtmInformation = userData[0] as TopologyInformation;
                if (dtmInformation!= null)
                {
                    TopologyInformation deviceInformation = userData[1] as TopologyInformation;
                    if (deviceInformation != null)
                    {
                        lblDtmReferencValue.Text = dtmInformation.Reference;
                        lblDtmFirmwareVersionValue.Text = dtmInformation.FirmwareVersion;
                        lblDeviceReferenceValue.Text = deviceInformation.Reference;

                        // The label's designer text serves as a format string: placeholder 0
                        // receives FWToUpdate and placeholder 1 receives the device's current
                        // firmware.
                        if (deviceInformation.FirmwareVersion != deviceInformation.FWToUpdate)
                        {
                            pnlfwCompatibility.Visible = true;
                            lblfwComaptibility.Text = string.Format(lblfwComaptibility.Text, deviceInformation.FWToUpdate, deviceInformation.FirmwareVersion);
                        }
                     
                        // The device column shows FWToUpdate rather than the running version, and
                        // the firmware comparison below uses the same value.
                        lblDeviceFirmwareVersionValue.Text = deviceInformation.FWToUpdate;

                        if (dtmInformation.Reference == deviceInformation.Reference)
                        {
                            lblDtmReferencValue.ForeColor = System.Drawing.Color.Black;
                            lblDeviceReferenceValue.ForeColor = System.Drawing.Color.Black;
                        }
                        else
                        {
                            lblDtmReferencValue.ForeColor = System.Drawing.Color.Red;
                            lblDeviceReferenceValue.ForeColor = System.Drawing.Color.Red;
                        }

                        // Example: when the DTM firmware equals FWToUpdate, both labels are black
                        // even if the device currently runs another version; that version then
                        // appears only in the compatibility panel.
                        if (dtmInformation.FirmwareVersion == deviceInformation.FWToUpdate)
                        {
                            lblDtmFirmwareVersionValue.ForeColor = System.Drawing.Color.Black;
                            lblDeviceFirmwareVersionValue.ForeColor = System.Drawing.Color.Black;
                        }
                        else
                        {
                            lblDtmFirmwareVersionValue.ForeColor = System.Drawing.Color.Red;
                            lblDeviceFirmwareVersionValue.ForeColor = System.Drawing.Color.Red;
                        }
                    }
                }
            }
            }
            catch (Exception)
            {
            }
        }
        }
}
