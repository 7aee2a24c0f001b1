/*
 * Drives the reference-filter part of a topology panel. When the user picks a family, a voltage
 * radio button, or a power or current combo item, a handler asks referenceFilterUtility for a
 * narrowed list of ReferenceInfo. It then rebuilds the reference list box and the other option
 * combos from that list and ends with CheckForSingleReference. Before filtering, a
 * CheckIfModifyTopologyCreation* method compares the new pick with _lastSelectedData and sets the
 * shared flags showPartialFactoryMsg, firmwareModified, moduleModified and ShowDowngradeTopoMsg.
 * BuildReferenceFilteringObjects is the entry point: it waits for a window handle, moves to the UI
 * thread, loads the binary configuration, and then either fills everything for create mode or
 * restores the previous selection for modify mode.
 */
namespace FortisDtmKernelPanels.TopologyPanel
{
    using K2Dtm.Common.TopologyDataModel;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using System.Text.RegularExpressions;

    using FortisDtmKernelPresenters.Helpers;
    using HMIDeviceLibrary.TopologyPanel;
    using GUILibrary.Controls.WindowsForms.CollapsablePanel;

    public partial class FortisTopology : TopologyHMIPanel
    {
        /// <summary>
        /// Filters by family together with the current voltage, power, current and IP picks. The
        /// presenter gets a false CREATE_TOPOLOGY_BTN_MANAGEMENT request whether or not a list
        /// comes back. On a non-null list, firmware versions, references and the dependent combos
        /// are rebuilt in that order, and the labels are then recomputed. CheckForSingleReference
        /// runs even when the utility returns null.
        /// </summary>
        private void SetFilterForFamily(string selectedFamily, string selectedVoltage, string selectedVoltageOption, string selectedPower, string selectedPowerOption, string selectedCurrent, string selectedIp)
        {
            // Computed once and passed to both the filter call and the firmware population, so
            // both apply the same shadow rule.
            var isLastSelectedShadowReference = this.IsLastSelectedShadowReference();

            var filteredList = referenceFilterUtility.SetFilterForFamily(selectedFamily, selectedVoltage, selectedVoltageOption, selectedPower, selectedPowerOption, selectedCurrent, selectedIp, isLastSelectedShadowReference);

            if (_fortisTopologyHmiPresenter != null)
            {
                _fortisTopologyHmiPresenter.SendSetInfoRequest(CREATE_TOPOLOGY_BTN_MANAGEMENT, false);
            }

            if (filteredList != null)
            {
                this.PopulateFirmwareVersionsBasedOnFamily(selectedFamily, isLastSelectedShadowReference);
                this.PopulateReferencesBasedOnFilteredList(filteredList);
                this.PopulatePowerOptionsBasedOnReference(filteredList, selectedPower, selectedPowerOption);
                this.PopulateCurrentOptionsBasedOnReference(filteredList, selectedCurrent);
                this.PopulateIpOptionsBasedOnReference(filteredList, selectedIp);
                // Of the three option-board combos, only the third one's slot list is refreshed
                // here.
                UpdateOptionBoardSlotList(comboBoxOptionBoard3);
                // The highlighted reference is cleared before the power and voltage labels are
                // recomputed, so those labels follow the new filter rather than the old pick.
                this.SetReferenceSelection(string.Empty);
                this.UpdateReferenceSelectionBasedOnPower(selectedPower, selectedPowerOption);
                this.UpdateReferenceSelectionBasedOnVoltage(selectedVoltage);
                this.ManageVisibilityOfReferenceSelectionLabels(true);
            }

            CheckForSingleReference();
        }

        /// <summary>
        /// True only in modify mode (IsCreateModeActivated false) when the previous reference
        /// starts with ShadowReferencePrefix. Create mode, a null _lastSelectedData or a null
        /// reference all give false.
        /// </summary>
        private bool IsLastSelectedShadowReference()
        {
            if (!IsCreateModeActivated)
            {
                if (this._lastSelectedData?.Reference != null)
                {
                    return this._lastSelectedData.Reference.StartsWith(ShadowReferencePrefix);
                }
            }

            return false;
        }

        /// <summary>
        /// Rebuilds cmbBoxVersion from the versions the utility returns for the family; a null list
        /// leaves the combo as it was. Duplicates are skipped, so ["2.1","2.1","1.0"] yields two
        /// items. After sorting, SelectedIndex -1 leaves no version chosen.
        /// </summary>
        private void PopulateFirmwareVersionsBasedOnFamily(string selectedFamily, bool isLastSelectedShadowReference = false)
        {
            List<string> firmwareVersions = referenceFilterUtility.SetFirmwareVersionsBasedOnFamily(selectedFamily, isLastSelectedShadowReference);

            if (firmwareVersions != null)
            {
                // The clear runs before BeginUpdate, so only the adds and the sort are batched
                // into one repaint.
                cmbBoxVersion.Items.Clear();

                cmbBoxVersion.BeginUpdate();
                foreach (string firmVersion in firmwareVersions)
                {
                    if (!cmbBoxVersion.Items.Contains(firmVersion))
                    {
                        cmbBoxVersion.Items.Add(firmVersion);
                    }
                }

                if (cmbBoxVersion.Items.Count > 0)
                {
                    SortComboBoxItems(cmbBoxVersion);
                    cmbBoxVersion.SelectedIndex = -1;
                }

                cmbBoxVersion.EndUpdate();
            }
        }

        /// <summary>
        /// Handler for the power combo; it does nothing past the modification check when the sender
        /// is not a ComboBox. The power option key sent to the utility is "Power" while the kW
        /// radio is checked and "HP" otherwise.
        /// </summary>
        private void SetFilterForPower(object sender, EventArgs e)
        {
            this.CheckIfModifyTopologyCreation(sender);
            string powerOptions = string.Empty;
            ComboBox combo = (sender as ComboBox);
            if (combo != null)
            {
                if (rdBtnKW.Checked)
                {
                    powerOptions = "Power";
                }
                else
                {
                    powerOptions = "HP";
                }

                string currentSelection = CheckForSelectionOfCurrent();
                // Only elements 0 and 1 are read, as voltage and voltage option, so the returned
                // array must have at least two entries.
                string[] voltageSelectionSplit = CheckForSelectionOfVoltage();
                string family = CheckForSelectionOfFamily();
                string ipSelection = CheckForSelectionOfIp();

                // With nothing selected in the combo, the null-conditional passes null as the
                // power value.
                List<ReferenceInfo> filteredList = referenceFilterUtility.SetReferencesBasedOnPower(family, voltageSelectionSplit[0], voltageSelectionSplit[1], combo.SelectedItem?.ToString(), powerOptions, currentSelection, ipSelection);

                if (_fortisTopologyHmiPresenter != null)
                {
                    _fortisTopologyHmiPresenter?.SendSetInfoRequest(CREATE_TOPOLOGY_BTN_MANAGEMENT, false);
                }

                if (filteredList != null)
                {
                    // The power combo itself is not repopulated here; only references, current and
                    // IP are, so the list the user just picked from stays intact.
                    this.PopulateReferencesBasedOnFilteredList(filteredList);
                    this.PopulateCurrentOptionsBasedOnReference(filteredList, currentSelection);
                    this.PopulateIpOptionsBasedOnReference(filteredList, ipSelection);
                    this.SetReferenceSelection(string.Empty);
                    this.ManageVisibilityOfReferenceSelectionLabels(true);
                    UpdateReferenceSelectionBasedOnPower(combo.SelectedItem.ToString(), powerOptions);
                }

                CheckForSingleReference();
            }
        }

        /// <summary>
        /// Handler for the voltage radio buttons. It clears every voltage button and the filters,
        /// then re-checks the sender so it is the only one selected. It switches power units to
        /// suit the voltage and filters with the button's Tag as the voltage option. The trailing
        /// power-label block runs even when the sender is not a RadioButton.
        /// </summary>
        private void SetFilterForVoltage(object sender, EventArgs e)
        {
            string radiobuttonTag = string.Empty;
            this.CheckIfModifyTopologyCreationForVoltage(sender);
            RadioButton radioButton = (sender as RadioButton);
            if (radioButton != null)
            {
                string voltage = radioButton.Text;
                // Keeps the raw button text in _cipVoltageCheck for use outside this method.
                _cipVoltageCheck = radioButton.Text;
                radiobuttonTag = radioButton.Tag?.ToString();
                ClearAllVoltageSelections();
                // Both branches clear the filters; modify mode also empties the power and current
                // combo selections.
                if (IsCreateModeActivated)
                {
                    ClearAllFilters();
                }
                else
                {
                    this.ClearAllFilters();
                    cmbBoxPower.SelectedItem = null;
                    cmbBoxCurrent.SelectedItem = null;
                }

                // Re-checks the sender after the clearing above.
                radioButton.Checked = true;
                // For "600V", HP is shown, enabled and checked, while kW is unchecked and hidden.
                // Any other text, such as "400V", checks and shows kW and leaves HP visibility as
                // it was. ToggleDisplayKWtoHP is called with nulls in both cases to refresh the
                // power display.
                if (voltage != null && voltage.Equals("600V"))
                {
                    this.rdBtnHP.Visible = true;
                    this.rdBtnHP.Enabled = true;
                    this.rdBtnHP.Checked = true;
                    this.rdBtnKW.Checked = false;
                    rdBtnKW.Visible = false;
                    this.ToggleDisplayKWtoHP(null, null);
                }
                else
                {
                    this.rdBtnKW.Checked = true;
                    this.rdBtnKW.Visible = true;
                    this.rdBtnKW.Enabled = true;
                    this.ToggleDisplayKWtoHP(null, null);
                }

                // These reads happen after the unit switch and the clearing, so they reflect the
                // reset state, not the picks from before the click.
                string[] powerOptionSplit = CheckForSelectionOfPower();
                string currentOption = CheckForSelectionOfCurrent();
                string familyOption = CheckForSelectionOfFamily();
                string ipOption = CheckForSelectionOfIp();
                var filteredList = referenceFilterUtility.SetReferencesBasedOnVoltage(familyOption, voltage, radiobuttonTag, powerOptionSplit[0], powerOptionSplit[1], currentOption, ipOption);

                if (_fortisTopologyHmiPresenter != null)
                {
                    _fortisTopologyHmiPresenter.SendSetInfoRequest(CREATE_TOPOLOGY_BTN_MANAGEMENT, false);
                }

                if (filteredList != null)
                {
                    PopulateReferencesBasedOnFilteredList(filteredList);
                    PopulatePowerOptionsBasedOnReference(filteredList, powerOptionSplit[0], powerOptionSplit[1]);
                    PopulateCurrentOptionsBasedOnReference(filteredList, currentOption);
                    PopulateIpOptionsBasedOnReference(filteredList, ipOption);
                    SetReferenceSelection(string.Empty);
                    // When the filter leaves no reference, the voltage label shows "**" instead of
                    // a computed value.
                    if (lstBox.Items.Count > 0)
                    {
                        UpdateReferenceSelectionBasedOnVoltage(voltage);
                    }
                    else
                    {
                        this.lblReferenceVoltageSelection.Text = "**";
                    }
                }

                CheckForSingleReference();
                // Runs whether or not the filtered list was null or empty.
                UpdateReferenceSelectionBasedOnVoltage(radioButton.Text);
            }

            // The unit is taken from the selected power item's text: it becomes "kW" if the text
            // contains kW, otherwise "HP" if it contains HP, otherwise it stays empty. For
            // example, "5.5kW" gives "kW". This unit string differs from the "Power"/"HP" keys
            // that SetFilterForPower passes.
            string powerString = string.Empty;

            if (cmbBoxPower != null && cmbBoxPower.SelectedItem != null)
            {
                if (this.cmbBoxPower.SelectedItem.ToString().Contains("kW"))
                {
                    powerString = "kW";
                }
                else if (this.cmbBoxPower.SelectedItem.ToString().Contains("HP"))
                {
                    powerString = "HP";
                }

                this.UpdateReferenceSelectionBasedOnPower(cmbBoxPower?.SelectedItem.ToString(), powerString);
            }

            this.ManageVisibilityOfReferenceSelectionLabels(true);
        }

        /// <summary>
        /// Handler for the current combo. The other selections are read before filtering by the
        /// chosen current. A non-null list refreshes references, power and IP, but not the current
        /// combo itself. CheckForSingleReference runs even when the sender is not a ComboBox.
        /// </summary>
        private void SetFilterForCurrent(object sender, EventArgs e)
        {
            this.CheckIfModifyTopologyCreation(sender);
            ComboBox currentOptionCombo = (sender as ComboBox);
            string[] powerOptionSplit = CheckForSelectionOfPower();
            string[] voltageSelectionSplit = CheckForSelectionOfVoltage();
            string familyOption = CheckForSelectionOfFamily();
            string ipOption = CheckForSelectionOfIp();
            if (currentOptionCombo != null)
            {
                List<ReferenceInfo> filteredList = referenceFilterUtility.SetReferencesBasedOnCurrent(familyOption, voltageSelectionSplit[0], voltageSelectionSplit[1], powerOptionSplit[0], powerOptionSplit[1], currentOptionCombo.SelectedItem.ToString(), ipOption);
                if (_fortisTopologyHmiPresenter != null)
                {
                    _fortisTopologyHmiPresenter.SendSetInfoRequest(CREATE_TOPOLOGY_BTN_MANAGEMENT, false);
                }

                if (filteredList != null)
                {
                    this.PopulateReferencesBasedOnFilteredList(filteredList);
                    this.PopulatePowerOptionsBasedOnReference(filteredList, powerOptionSplit[0], powerOptionSplit[1]);
                    this.PopulateIpOptionsBasedOnReference(filteredList, ipOption);
                    this.SetReferenceSelection(string.Empty);
                }
            }

            CheckForSingleReference();
        }

        /// <summary>
        /// Rebuilds the modify-mode view from the previous selection. It filters only by family and
        /// firmware, with empty voltage, power, current and IP and "Power" as the power key, so the
        /// list box holds every reference for that family and version. The remaining steps then
        /// select version, voltage, reference, option boards and device name. The family panel is
        /// disabled at the end, so the family cannot be changed in modify mode.
        /// </summary>
        private void PopulateAllInformationBasedOnLastSelection(SelectedReferenceData lastSelectedReferenceData)
        {
            var isLastSelectedShadowReference = IsLastSelectedShadowReference();

            var filteredList = referenceFilterUtility.SetReferencesBasedOnFirmware(lastSelectedReferenceData.Family, lastSelectedReferenceData.Version,string.Empty, string.Empty, string.Empty, "Power", string.Empty, string.Empty, isLastSelectedShadowReference);

            if (filteredList != null)
            {
                this.PopulateReferencesBasedOnFilteredList(filteredList);
                // A shadow previous reference swaps the standard button image for the small shadow
                // image.
                if (isLastSelectedShadowReference)
                {
                    this.UpdateStandardButtonImage(Properties.Resources.ATV9xx_Shadow_Small);
                }
            }

            SetFirmwareVersionOnLastSelection(lastSelectedReferenceData.Version);
            this.PopulateVoltageOptionsBasedOnFamily(lastSelectedReferenceData.Family);
            SetSelectedReference(lastSelectedReferenceData.Reference);

            // The three APM families go through SetAPMVolt, which does not clear the other voltage
            // buttons. All other families go through SetVoltageBasedOnLastSelection, which clears
            // them first.
            if (lastSelectedReferenceData.Family.Equals(APMSTD) || lastSelectedReferenceData.Family.Equals(APMLH) || lastSelectedReferenceData.Family.Equals(APMLSTD))
            {
                this.SetAPMVolt(lastSelectedReferenceData.Voltage);
            }
            else
            {
                this.SetVoltageBasedOnLastSelection(lastSelectedReferenceData.Voltage);
            }

            this.SetOptionBoardBasedOnLastSelection(lastSelectedReferenceData.OptionBoard1, lastSelectedReferenceData.OptionBoard2, lastSelectedReferenceData.OptionBoard3);
            this.SetDeviceNameBasedOnLastSelection(lastSelectedReferenceData.DeviceName);
            this.pnlFamily.Enabled = false;
        }

        /// <summary>
        /// Off the UI thread, this re-posts itself with BeginInvoke and returns at once, so the
        /// selection happens after the caller's later steps. The version is selected only if it is
        /// already an item; otherwise the current selection stays.
        /// </summary>
        private void SetFirmwareVersionOnLastSelection(string firmwareVersion)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() => SetFirmwareVersionOnLastSelection(firmwareVersion)));
                return;
            }

            if (firmwareVersion != null)
            {
                if (cmbBoxVersion.Items.Contains(firmwareVersion))
                {
                    cmbBoxVersion.SelectedItem = firmwareVersion;
                }
            }
        }

        /// <summary>
        /// Maps the text before the first '/' to a radio button after clearing all of them; for
        /// example, "440V/…" checks radioBtn3phaseO2. Several ranges share a button: "200...240V"
        /// and "400V" map to O1, and "380...440V", "380...480V" and "440V" map to O2. An unlisted
        /// value leaves every button cleared.
        /// </summary>
        private void SetVoltageBasedOnLastSelection(string lastSelectedVoltage)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() => SetVoltageBasedOnLastSelection(lastSelectedVoltage)));
                return;
            }

            if (lastSelectedVoltage != null)
            {
                this.ClearAllVoltageSelections();
                string voltageSubstring = lastSelectedVoltage.Split('/')[0];
                switch (voltageSubstring)
                {
                    case "200...240V":
                        radioBtn3phaseO1.Checked = true;
                        break;
                    case "380...440V":
                        radioBtn3phaseO2.Checked = true;
                        break;
                    case "380...480V":
                        radioBtn3phaseO2.Checked = true;
                        break;
                    case "400V":
                        radioBtn3phaseO1.Checked = true;
                        break;
                    case "480V":
                        radioBtn3phaseO3.Checked = true;
                        break;
                    case "440V":
                        radioBtn3phaseO2.Checked = true;
                        break;
                    case "600V":
                        radioBtn3phaseO4.Checked = true;
                        break;
                    case "500...690V":
                        radioBtn3phaseO5.Checked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Handles only "400V", "440V", "480V", "600V" and "500...690V". It sets Checked only when
        /// the button is not already checked and never clears other buttons, so any other value
        /// changes nothing.
        /// </summary>
        private void SetAPMVolt(string lastSelectedVoltage)
        {
            string voltageSubstring = lastSelectedVoltage.Split('/')[0];
            switch (voltageSubstring)
            {
                case "400V":
                    if (!radioBtn3phaseO1.Checked)
                    {
                        radioBtn3phaseO1.Checked = true;
                    }

                    break;

                case "440V":
                    if (!radioBtn3phaseO2.Checked)
                    {
                        radioBtn3phaseO2.Checked = true;
                    }

                    break;

                case "480V":
                    if (!radioBtn3phaseO3.Checked)
                    {
                        radioBtn3phaseO3.Checked = true;
                    }

                    break;

                case "600V":
                    if (!radioBtn3phaseO4.Checked)
                    {
                        radioBtn3phaseO4.Checked = true;
                    }

                    break;

                case "500...690V":
                    if (!radioBtn3phaseO5.Checked)
                    {
                        radioBtn3phaseO5.Checked = true;
                    }

                    break;
            }
        }

        /// <summary>
        /// Selects the reference only if lstBox contains it. The selection labels are hidden and
        /// lblReferenceHighlight shows the reference text even when it was not found in the list.
        /// </summary>
        private void SetSelectedReference(string lastSelectedReference)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() => this.SetSelectedReference(lastSelectedReference)));
                return;
            }

            if (this.lstBox.Items.Contains(lastSelectedReference))
            {
                this.lstBox.SelectedItem = lastSelectedReference;
            }

            this.ManageVisibilityOfReferenceSelectionLabels(false);
            lblReferenceHighlight.Text = lastSelectedReference;
        }

        /// <summary>
        /// The order matters. Slot 1's list is rebuilt and its saved value applied first. Slots 2
        /// and 3 have their lists rebuilt only when slot 1 ends up at index 0. Saved values for
        /// slots 2 and 3 are applied only if their current items contain them.
        /// </summary>
        private void SetOptionBoardBasedOnLastSelection(string optionBoard1, string optionBoard2, string optionBoard3)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() => this.SetOptionBoardBasedOnLastSelection(optionBoard1, optionBoard2, optionBoard3)));
                return;
            }

            UpdateOptionBoardSlotList(comboBoxOptionBoard1);
            if (comboBoxOptionBoard1.Items.Contains(optionBoard1))
            {
                comboBoxOptionBoard1.SelectedItem = optionBoard1;
            }

            if (comboBoxOptionBoard1.SelectedIndex == 0)
            {
                UpdateOptionBoardSlotList(comboBoxOptionBoard2);
                UpdateOptionBoardSlotList(comboBoxOptionBoard3);
            }
            if (comboBoxOptionBoard2.Items.Contains(optionBoard2))
            {
                comboBoxOptionBoard2.SelectedItem = optionBoard2;
            }
            if (comboBoxOptionBoard3.Items.Contains(optionBoard3))
            {
                comboBoxOptionBoard3.SelectedItem = optionBoard3;
            }
        }

        private void SetDeviceNameBasedOnLastSelection(string deviceName)
        {
            this.txtBoxDeviceName.Text = deviceName;
        }

        /// <summary>
        /// Reports whether the list-box reference differs from the previous reference.
        /// showPartialFactoryMsg is reset first so an earlier true does not carry over. If versions
        /// exist but none is selected, the version stored in cmbBoxVersion.Tag is restored; IndexOf
        /// gives -1 when the tag is not an item, which leaves nothing selected.
        /// </summary>
        private bool CheckIfModifyTopologyCreationForReference(object sender)
        {
            bool isReferenceModified = false;
            this.showPartialFactoryMsg = false;

            ListBox listBoxControl = sender as ListBox;
            if (listBoxControl != null && listBoxControl.SelectedItem != null)
            {
                isReferenceModified = listBoxControl.SelectedItem.ToString() != this._lastSelectedData?.Reference;
            }

            if (cmbBoxVersion.Items?.Count > 0 && cmbBoxVersion.SelectedItem == null)
            {
                cmbBoxVersion.SelectedIndex = cmbBoxVersion.Items.IndexOf(cmbBoxVersion.Tag);
            }

            // The partial-factory message is flagged only when all of these hold: modify mode, the
            // reference changed, the message not yet shown, and the selected firmware equals the
            // previous version with its shadow marker removed.
            if (!IsCreateModeActivated && isReferenceModified && !isPartialFactoryMsgShown)
            {
                if (cmbBoxVersion.SelectedItem?.ToString() == this.GetFirmwareRemovingShadow(this._lastSelectedData?.Version))
                {
                    showPartialFactoryMsg = true;
                }
            }

            return isReferenceModified;
        }

        /// <summary>
        /// Compares the selected version with the raw previous version, without removing the shadow
        /// marker, unlike the other checks. It does not reset showPartialFactoryMsg. In modify
        /// mode, with a change and the message not yet shown, it sets both firmwareModified and
        /// showPartialFactoryMsg.
        /// </summary>
        private bool CheckIfModifyTopologyCreationForFirmware()
        {
            bool isFirmWareModified = false;

            if (cmbBoxVersion.SelectedItem != null)
            {
                isFirmWareModified = cmbBoxVersion.SelectedItem?.ToString() != _lastSelectedData.Version;
            }

            if (!IsCreateModeActivated && isFirmWareModified && !isPartialFactoryMsgShown)
            {
                firmwareModified = true;
                showPartialFactoryMsg = true;
            }

            return isFirmWareModified;
        }


        /// <summary>
        /// Builds "text/tag" from the button, for example "400V" with tag "3" gives "400V/3", and
        /// compares it with the previous voltage. A matching voltage still counts as modified when
        /// the reference list is empty.
        /// </summary>
        private bool CheckIfModifyTopologyCreationForVoltage(object sender)
        {
            bool isVoltageModified = false;
            showPartialFactoryMsg = false;
            RadioButton radioButton = sender as RadioButton;
            if (sender is RadioButton && radioButton != null)
            {
                string selectedVoltageStr = radioButton.Text + "/" + radioButton.Tag?.ToString();
                isVoltageModified = selectedVoltageStr != _lastSelectedData.Voltage;
                if (selectedVoltageStr == _lastSelectedData.Voltage && lstBox.Items.Count == 0)
                {
                    isVoltageModified = true;
                }

                // When text and tag match the previous voltage and phase from
                // SplitVoltageAndPhase, all voltage buttons are cleared and the sender is
                // re-checked.
                string[] voltageSplit = this.SplitVoltageAndPhase(_lastSelectedData.Voltage);
                if (voltageSplit[0] == radioButton.Text && voltageSplit[1] == radioButton.Tag.ToString())
                {
                    ClearAllVoltageSelections();
                    RadioButton radioButtontemp = (sender as RadioButton);
                    if (radioButtontemp != null)
                    {
                        radioButtontemp.Checked = true;
                    }
                }
            }

            if (!IsCreateModeActivated && isVoltageModified && !isPartialFactoryMsgShown)
            {
                if (this.cmbBoxVersion.SelectedItem?.ToString() == this.GetFirmwareRemovingShadow(this._lastSelectedData?.Version))
                {
                    this.showPartialFactoryMsg = true;
                }
            }

            return isVoltageModified;
        }

        /// <summary>
        /// The combo's Tag string ("Power", "Current" or "OptionBoard1" to "OptionBoard3") picks
        /// which field of _lastSelectedData to compare against. Any other tag, a non-ComboBox
        /// sender or an empty selection gives false. showPartialFactoryMsg is reset before the
        /// check.
        /// </summary>
        private bool CheckIfModifyTopologyCreation(object sender)
        {
            showPartialFactoryMsg = false;
            bool isModified = false;
            ComboBox combo = (sender as ComboBox);
            if (combo != null && combo.SelectedItem != null)
            {
                if ((string)combo.Tag == "Power")
                {
                    isModified = combo.SelectedItem.ToString() != _lastSelectedData.Power;
                }
                else if ((string)combo.Tag == "Current")
                {
                    isModified = combo.SelectedItem.ToString() != _lastSelectedData.Current;
                }
                else if ((string)combo.Tag == "OptionBoard1")
                {
                    isModified = combo.SelectedItem.ToString() != _lastSelectedData.OptionBoard1;
                }
                else if ((string)combo.Tag == "OptionBoard2")
                {
                    isModified = combo.SelectedItem.ToString() != _lastSelectedData.OptionBoard2;
                }
                else if ((string)combo.Tag == "OptionBoard3")
                {
                    isModified = combo.SelectedItem.ToString() != _lastSelectedData.OptionBoard3;
                }
            }

            if (IsPartialFactoryMsgCheck(isModified))
            {
                showPartialFactoryMsg = true;
            }

            return isModified;
        }

        /// <summary>
        /// Same rule as the inline checks: true only in modify mode, with a change, the message not
        /// yet shown, and the selected firmware equal to the previous version without its shadow
        /// marker. Every other path gives false.
        /// </summary>
        private bool IsPartialFactoryMsgCheck(bool isModified)
        {
            bool result = false;
            if (!IsCreateModeActivated && isModified && !isPartialFactoryMsgShown)
            {
                if (this.cmbBoxVersion.SelectedItem?.ToString() == this.GetFirmwareRemovingShadow(this._lastSelectedData?.Version))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// ShowDowngradeTopoMsg is reset first. The module counts as modified when the selected
        /// version differs from the previous version without its shadow marker, and both must be
        /// non-null. In modify mode, with a change and the message not yet shown, a downgrade sets
        /// ShowDowngradeTopoMsg; otherwise showPartialFactoryMsg is cleared. moduleModified is set
        /// in both cases.
        /// </summary>
        private bool CheckIfModifyTopologyCreationForNewModule()
        {
            ShowDowngradeTopoMsg = false;
            bool isnewModuleModified = false;

            if (cmbBoxVersion.SelectedItem != null)
            {
                if (_lastSelectedData?.Version != null)
                {
                    isnewModuleModified = cmbBoxVersion.SelectedItem?.ToString() != GetFirmwareRemovingShadow(this._lastSelectedData.Version);
                }
            }

            if (!IsCreateModeActivated && isnewModuleModified && !isPartialFactoryMsgShown)
            {
                // The raw previous version is passed here; IsFWDowngrade's regex strips the shadow
                // marker's non-numeric characters anyway.
                if (IsFWDowngrade(cmbBoxVersion.SelectedItem?.ToString(), this._lastSelectedData.Version))
                {
                    ShowDowngradeTopoMsg = true;
                }
                else
                {
                    showPartialFactoryMsg = false;
                }
                moduleModified = true;
            }

            return isnewModuleModified;
        }

        /// <summary>
        /// Keeps only digits and dots, parses each side as a float, and reports a downgrade when
        /// the previous value is greater than the current one. For example, "V3.2" becomes 3.2 and
        /// "V2.9" becomes 2.9, and 3.2 &gt; 2.9 gives true. A failed parse leaves its out value at
        /// 0. An unparsable previous version therefore gives false, while an unparsable current
        /// version against 3.2 gives true.
        /// </summary>
        private bool IsFWDowngrade(string currentFW, string lastSelectedFW)
        {
            bool checkForDowngrade = false;

            if (currentFW != null && lastSelectedFW != null)
            {
                float f;

                if (!float.TryParse(Regex.Replace(lastSelectedFW, "[^0-9.]", ""), out f))
                {
                    checkForDowngrade = false;
                }

                float t;
                if (!float.TryParse(Regex.Replace(currentFW, "[^0-9.]", ""), out t))
                {
                    checkForDowngrade = false;
                }

                if (f > t)
                {
                    checkForDowngrade = true;
                }
            }

            return checkForDowngrade;
        }

        /// <summary>
        /// Before the handle exists, this only stores the path, and OnHandleCreated replays the
        /// call later. Off the UI thread, it re-posts itself. After that it needs the file to
        /// exist, the utility to be set and the loaded mapping to be non-null. The presenter's
        /// creation-mode reply is unboxed to bool, so it must return a bool.
        /// </summary>
        public void BuildReferenceFilteringObjects(string binaryConfigurationFilePath)
        {
            if (!IsHandleCreated)
            {
                BinaryConfigurationFilePath = binaryConfigurationFilePath;
                return;
            }

            if (InvokeRequired)
            {
                // This is being called on the wrong thread, so re-invoke on the UI thread
                BeginInvoke((MethodInvoker)(() => BuildReferenceFilteringObjects(binaryConfigurationFilePath)));

                return; // Stop execution here, as the actual logic will run on the UI thread
            }

            if (System.IO.File.Exists(binaryConfigurationFilePath))
            {
                if (referenceFilterUtility != null)
                {
                    referenceFilterUtility.LoadReferenceDependancies(binaryConfigurationFilePath);
                    if (this.referenceFilterUtility.FamilyFirmWareReferenceInfoMapping != null)
                    {
                        IsCreateModeActivated = (bool)this._fortisTopologyHmiPresenter.SendGetInfoRequest(CreationModeActivated);
                        if (IsCreateModeActivated)
                        {
                            // In create mode, every family ("All") is offered, and the device name
                            // is applied only when the presenter returns a string.
                            this.PopulateReferenceDependancies("All");
                            if (this._fortisTopologyHmiPresenter.SendGetInfoRequest(GET_DEVICE_NAME) is string deviceName)
                            {
                                this.UpdateDeviceName(deviceName);
                            }
                        }
                        else
                        {
                            // In modify mode, the presenter's previous selection replaces
                            // _lastSelectedData, which every later modification check compares
                            // against.
                            this._lastSelectedData = (SelectedReferenceData)this._fortisTopologyHmiPresenter.SendGetInfoRequest(GET_PREVIOUS_SELECTION);

                            // A Standard family at 600V is forced to HP units, matching the 600V
                            // branch in SetFilterForVoltage.
                            if (this._lastSelectedData != null && this._lastSelectedData.Family.Equals("Standard") && this._lastSelectedData.Voltage.Contains("600V"))
                            {
                                this.rdBtnKW.Visible = false;
                                this.rdBtnHP.Visible = true;
                                this.rdBtnHP.Enabled = true;
                                this.rdBtnHP.Checked = true;
                                this.rdBtnKW.Checked = false;
                                ToggleDisplayKWtoHP(null, null);
                            }

                            // The unit radio then follows the stored power's part before the first
                            // '/': kW if it contains "kW", HP otherwise.
                            if (this._lastSelectedData.Power.Split('/')[0].Contains("kW"))
                            {
                                this.rdBtnKW.Checked = true;
                            }
                            else
                            {
                                this.rdBtnHP.Checked = true;
                            }

                            // Standard, IP21LHD, FSP, APMSTD and APMLH show and enable HP. MCELHD,
                            // MULTIDRIVE, MCECompact and APMLSTD hide and disable it. Any other
                            // family keeps the HP state set above.
                            switch (_lastSelectedData.Family)
                            {
                                case "Standard":
                                    rdBtnHP.Enabled = true;
                                    this.rdBtnHP.Visible = true;
                                    break;
                                case "IP21LHD":
                                    rdBtnHP.Enabled = true;
                                    this.rdBtnHP.Visible = true;
                                    break;
                                case "MCELHD":
                                case MULTIDRIVE:
                                case "MCECompact":
                                case APMLSTD:
                                    rdBtnHP.Enabled = false;
                                    this.rdBtnHP.Visible = false;
                                    break;
                                case "FSP":
                                    rdBtnHP.Enabled = true;
                                    this.rdBtnHP.Visible = true;
                                    break;
                                case APMSTD:
                                case APMLH:
                                    rdBtnHP.Enabled = true;
                                    this.rdBtnHP.Visible = true;
                                    break;
                            }

                            this.PopulateReferenceDependancies(_lastSelectedData.Family);

                            if (_lastSelectedData.Version != null)
                            {
                                // The tag holds the previous version so
                                // CheckIfModifyTopologyCreationForReference can restore it when no
                                // version is selected.
                                cmbBoxVersion.Tag = _lastSelectedData.Version;
                            }

                            // The stored reference is trimmed in place. A suffix of X1 to X5 loses
                            // two characters, so "…X3" drops "X3". A bare trailing "X" is removed
                            // only for references starting with one of the three prefixes tested.
                            // Later comparisons against _lastSelectedData.Reference use the
                            // trimmed form.
                            if (_lastSelectedData.Reference.EndsWith("X1") || _lastSelectedData.Reference.EndsWith("X2") ||
                                _lastSelectedData.Reference.EndsWith("X3") || _lastSelectedData.Reference.EndsWith("X4") ||
                                _lastSelectedData.Reference.EndsWith("X5"))
                            {
                                _lastSelectedData.Reference = _lastSelectedData.Reference.Remove(_lastSelectedData.Reference.Length - 2);
                            }
                            else if (_lastSelectedData.Reference.EndsWith("X"))
                            {
                                if (_lastSelectedData.Reference.StartsWith("ATV960") || _lastSelectedData.Reference.StartsWith("ATV980") ||
                                    _lastSelectedData.Reference.StartsWith("ATV993"))
                                {
                                    _lastSelectedData.Reference = _lastSelectedData.Reference.Remove(_lastSelectedData.Reference.Length - 1);
                                }
                            }

                            this.PopulateAllInformationBasedOnLastSelection(_lastSelectedData);
                            // When populating reference information based on last selection, wait for the 'selectedIndexChange' event to complete
                            // and then send the SET request
                            referenceUpdateComplete.WaitOne();
                            _fortisTopologyHmiPresenter.SendSetInfoRequest(CREATE_TOPOLOGY_BTN_MANAGEMENT, false);

                            // Set only after the wait and the set request, so it marks that the
                            // modify-mode restore has finished.
                            this.buildReferenceObjectsForModifyComplete = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replays the build deferred by BuildReferenceFilteringObjects when a path was stored,
        /// that is, when BinaryConfigurationFilePath is not the empty string.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (BinaryConfigurationFilePath != "")
            {
                BuildReferenceFilteringObjects(BinaryConfigurationFilePath);
            }
        }

        /// <summary>
        /// Replaces the baseline used by all modification checks; it does not refresh any control.
        /// </summary>
        public void UpdatePreviousSelection(SelectedReferenceData lastSelectedData)
        {
            _lastSelectedData = lastSelectedData;
        }
    }
}
