namespace ATVK2SystemServices.Dialogs
{
    using System.Collections.Generic;
    using GUILibraryInterfaces.DialogBox;

    using ServiceHelper;

    /// <summary>
    /// Dialog showing the differences between the dtm topology and the device topology.
    /// </summary>
    public partial class ModifyTopologyMismatch : PSDialogBoxStandard
    {
        #region Fields

        /// <summary>
        /// Ref. option board for conversion.
        /// </summary>
        private readonly Dictionary<string, string> _optionBoardInfo = new Dictionary<string, string>() { {"0", "None"},{"40", "PROFINET"},{"133", "Digital and analogic I/O Module"},{"134", "Output relay module"},{"135", "EtherNet/IP - ModbusTCP"},{"145", "BACnet/IP"},{"1", "Unknown"}};

        #endregion

        public ModifyTopologyMismatch()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set the user data
        /// </summary>
        /// <param name="userData">the informations</param>
        /// <remarks>Expected Data Type: first item is the dtm topology information, second item is the device topology information.</remarks>
        public override void SetUserData(params object[] userData)
        {
            base.SetUserData(userData);
            // Both items must be present and be TopologyInformation; otherwise nothing is updated
            // and the labels keep the text and colours set by the designer.
            if (userData != null && userData.Length >= 2)
            {
                TopologyInformation dtmDataInfo = userData[0] as TopologyInformation;
                if (dtmDataInfo != null)
                {
                    TopologyInformation deviceDataInfo = userData[1] as TopologyInformation;
                    {
                        if (deviceDataInfo != null)
                        {
                            UpdateDtmInformation(dtmDataInfo);
                            UpdateDeviceInformation(deviceDataInfo);
                            // Colours are applied only after both sides are filled, and each row
                            // is compared field by field, not as a whole.
                            UpdateForeColor(dtmDataInfo, deviceDataInfo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Display device's details.
        /// </summary>
        /// <param name="deviceDataInfo">The device infos.</param>
        private void UpdateDeviceInformation(TopologyInformation deviceDataInfo)
        {
            lblDeviceReferenceValue.Text = deviceDataInfo.Reference;

            // The compatibility panel appears only when the device's running firmware differs from
            // the firmware to update.
            if (deviceDataInfo.FirmwareVersion != deviceDataInfo.FwToUpdate)
            {
                pnlfwCompatibility.Visible = true;
                // The label's current text is the format string: {0} receives FwToUpdate and {1}
                // FirmwareVersion. Formatting overwrites that text, so the template is only
                // available for the first call.
                lblfwComaptibility.Text = string.Format(lblfwComaptibility.Text, deviceDataInfo.FwToUpdate, deviceDataInfo.FirmwareVersion);
            }

            // The device column shows FwToUpdate, not FirmwareVersion, so the firmware colour
            // check compares against this same value.
            lblDeviceFirmwareVersionValue.Text = deviceDataInfo.FwToUpdate;
            string slotAVal;
            // Option board codes are looked up as strings, e.g. "40" shows "PROFINET". A code
            // missing from the table leaves the label text unchanged.
            if (_optionBoardInfo.TryGetValue(deviceDataInfo.SlotA,out slotAVal))
            {
                lblDeviceSlotAValue.Text = slotAVal;
            }
        }

        /// <summary>
        /// Display dtm's details.
        /// </summary>
        /// <param name="dtmDataInfo">The dtm infos.</param>
        private void UpdateDtmInformation(TopologyInformation dtmDataInfo)
        {
            lblDtmReferencValue.Text = dtmDataInfo.Reference;
            lblDtmFirmwareVersionValue.Text = dtmDataInfo.FirmwareVersion;
            string slotAVal;
            // Same lookup as the device side. An unknown code keeps the designer text, while the
            // slot colour still reflects the raw code comparison.
            if (_optionBoardInfo.TryGetValue(dtmDataInfo.SlotA,out slotAVal))
            {
                lblDtmSlotAValue.Text = slotAVal;
            }
        }

        /// <summary>
        /// Update Dialog forecolor
        /// </summary>
        /// <param name="dtmDataInfo">The dtm infos.</param>
        /// <param name="deviceDataInfo">The device infos</param>
        private void UpdateForeColor(TopologyInformation dtmDataInfo, TopologyInformation deviceDataInfo)
        {
            if (dtmDataInfo != null && deviceDataInfo != null)
            {
                SetReferenceLabelForeColor(dtmDataInfo, deviceDataInfo);
                SetFirmwareVersionLabelForeColor(dtmDataInfo, deviceDataInfo);
                SetSlotALabelForeColor(dtmDataInfo, deviceDataInfo);
            }
        }

        /// <summary>
        /// Set the foreColor(Red/Black) of the SlotA labels based on match/Not-match.
        /// </summary>
        /// <param name="dtmDataInfo">The dtm infos.</param>
        /// <param name="deviceDataInfo">The device infos</param>
        private void SetSlotALabelForeColor(TopologyInformation dtmDataInfo, TopologyInformation deviceDataInfo)
        {
            // Compares the raw codes ordinally and case-sensitively, so two null codes count as a
            // match and are shown in black.
            if (string.Equals(dtmDataInfo.SlotA, deviceDataInfo.SlotA))
            {
                lblDtmSlotAValue.ForeColor = System.Drawing.Color.Black;
                lblDeviceSlotAValue.ForeColor = System.Drawing.Color.Black;
            }
            else
            {
                lblDtmSlotAValue.ForeColor = System.Drawing.Color.Red;
                lblDeviceSlotAValue.ForeColor = System.Drawing.Color.Red;
            }

        }

        /// <summary>
        /// Set the foreColor(Red/Black) of the Firmware version labels based on match/Not-match.
        /// </summary>
        /// <param name="dtmDataInfo">The dtm infos.</param>
        /// <param name="deviceDataInfo">The device infos</param>
        private void SetFirmwareVersionLabelForeColor(TopologyInformation dtmDataInfo, TopologyInformation deviceDataInfo)
        {
            // Compares the configured firmware with the device's FwToUpdate, which are the two
            // values displayed, not the device's running version.
            if (dtmDataInfo.FirmwareVersion == deviceDataInfo.FwToUpdate)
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

        /// <summary>
        /// Set the foreColor(Red/Black) of the Reference labels based on match/Not-match.
        /// </summary>
        /// <param name="dtmDataInfo">The dtm infos.</param>
        /// <param name="deviceDataInfo">The device infos</param>
        private void SetReferenceLabelForeColor(TopologyInformation dtmDataInfo, TopologyInformation deviceDataInfo)
        {
            // A mismatch turns both labels of the row red, so the user sees the difference in
            // either column.
            if (dtmDataInfo.Reference == deviceDataInfo.Reference)
            {
                lblDtmReferencValue.ForeColor = System.Drawing.Color.Black;
                lblDeviceReferenceValue.ForeColor = System.Drawing.Color.Black;
            }
            else
            {
                lblDtmReferencValue.ForeColor = System.Drawing.Color.Red;
                lblDeviceReferenceValue.ForeColor = System.Drawing.Color.Red;
            }
        }
    }
}
