/*
 * Runs the reference search area of the topology panel. Typed text, list selection, firmware
 * choice and IP choice each narrow the shared tempReferenceList and lstBox.
 * CheckForSingleReference selects a reference as soon as one entry remains. That reference is
 * cloned into chosenReference, which fills the family, voltage, power unit, current, IP and
 * firmware controls and tells the presenter whether the create button may be enabled. In create
 * mode a fully typed shadow reference replaces the list for a while: the other references are
 * parked in _tempReferenceListHolder and merged back by UpdateTempReferenceList.
 */
using HMIDeviceLibrary;
using HMIDeviceLibrary.TopologyPanel;
using K2Dtm.Common.TopologyDataModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace FortisDtmKernelPanels.TopologyPanel
{
    /// <summary>
    /// This class contains logic related to Topology Internal search box functionality.
    /// </summary>
    public partial class FortisTopology : TopologyHMIPanel
    {
        /// <summary>
        /// Search for reference based on internal reference.
        /// </summary>
        /// <param name="sender">search textbox.</param>
        /// <param name="e">Mouse double click event args.</param>
        private void ChangeReferenceName(object sender, EventArgs e)
        {
            // Filtering is re-enabled and the list emptied first. A shadow reference shown earlier
            // leaves the filter controls disabled and the list holding only that entry.
            EnableReferenceFiltering(true);
            lstBox.Items.Clear();
            // The standard image is restored first. It is replaced by the shadow image only if the
            // last selected device was a shadow reference.
            UpdateStandardButtonImage(FortisDtmKernelPanels.Properties.Resources.Topology);

            if (IsLastSelectedShadowReference())
            {
                UpdateStandardButtonImage(FortisDtmKernelPanels.Properties.Resources.ATV9xx_Shadow_Small);
            }

            ClearAllFilters();

            // Upper-casing lets lower-case typing match. The StartsWith below still compares
            // case-sensitively against the stored reference names.
            string referenceToSearch = txtBoxSearch.Text.ToUpper(CultureInfo.InvariantCulture);

            // Each search starts in kW mode, and ToggleDisplayKWtoHP rebuilds the power combo from
            // powerList in that unit.
            rdBtnKW.Visible = true;
            rdBtnKW.Enabled = true;
            rdBtnKW.Checked = true;
            ToggleDisplayKWtoHP(null, null);

            // An empty box restores the full filtered view instead of listing nothing.
            if (string.IsNullOrEmpty(referenceToSearch))
            {
                /* Logic to display all references. */
                /* Logic to check which filters have been selected to take only those values for filtering. */
                string familySelected = CheckForSelectionOfFamily();
                string[] powerSelected = CheckForSelectionOfPower();
                string ipSelected = CheckForSelectionOfIp();

                // Voltage and current arguments are passed empty. Only the family, power and IP
                // choices survive a cleared search.
                SetFilterForFamily(familySelected, string.Empty, string.Empty, powerSelected[0], powerSelected[1], string.Empty, ipSelected);
                SetReferenceSelection(string.Empty);
                ManageVisibilityOfReferenceSelectionLabels(true);
            }
            else
            {
                // BeginUpdate and EndUpdate hold back redrawing while the matches are added one by
                // one.
                lstBox.BeginUpdate();
                // Matches by prefix: typing "ATV9" lists every reference in tempReferenceList that
                // begins with it, and SortReferences then regroups them.
                foreach (ReferenceInfo reference in tempReferenceList)
                {
                    if (reference.Reference.StartsWith(referenceToSearch))
                    {
                        lstBox.Items.Add(reference.Reference);
                    }
                }

                lstBox.EndUpdate();
                SortReferences(lstBox);

                lblReferenceHighlight.Text = string.Empty;
                ManageVisibilityOfReferenceSelectionLabels(true);
            }

            // Red tells the user nothing matched; any match turns the text green.
            txtBoxSearch.ForeColor = lstBox.Items.Count == 0 ? Color.Red : Color.FromArgb(0x4F, 0xA6, 0x00);
            // The create button is disabled on every search. Only CheckForSingleReference or a
            // later list selection turns it back on.
            _fortisTopologyHmiPresenter?.SendSetInfoRequest(CREATE_TOPOLOGY_BTN_MANAGEMENT, false);

            // Auto-selection needs an exact match. A prefix that happens to leave one longer
            // reference is not selected until the full name is typed.
            if (lstBox.Items.Count == 1 && referenceToSearch == lstBox.Items[0].ToString())
            {
                CheckForSingleReference();
            }

            // Display of a shadow reference is tried only in create mode, and only for an
            // unmatched, full-length entry that carries the shadow prefix.
            if (IsShadowReferenceNotToBeDisplayed(referenceToSearch))
            {
                return;
            }

            if (IsCreateModeActivated)
            {
                DisplayShadowReference(referenceToSearch);
            }
        }

        /// <summary>
        /// Check if the shadow reference has to be displayed or no based on the reference entered.
        /// </summary>
        /// <param name="referenceToSearch">Reference entered.</param>
        /// <returns>True if shadow reference is not to be displayed.</returns>
        private bool IsShadowReferenceNotToBeDisplayed(string referenceToSearch)
        {
            const int minLen = 11;
            const int maxLen = 12;

            // Returns false only when all three hold: nothing in the list matched, the raw text is
            // 11 or 12 characters long, and the upper-cased text starts with
            // ShadowReferencePrefix. Any visible match or any other length returns true. For
            // example, an unmatched 12-character entry with the prefix returns false, so
            // ChangeReferenceName goes on to DisplayShadowReference.
            if (lstBox.Items.Count == 0)
            {
                if (txtBoxSearch.Text.Length == minLen || txtBoxSearch.Text.Length == maxLen)
                {
                    return !referenceToSearch.StartsWith(ShadowReferencePrefix);
                }
            }

            return true;
        }

        /// <summary>
        /// Displays shadow reference populated based on the reference being typed.
        /// </summary>
        /// <param name="shadowReferenceToSearch">Shadow reference to search.</param>
        private void DisplayShadowReference(string shadowReferenceToSearch)
        {
            // The utility builds the shadow reference's dependencies from the typed text. Nothing
            // is shown unless it returns an object whose Reference equals that text exactly.
            _shadowRefInfo = referenceFilterUtility.PopulateShadowReferenceDependencies(shadowReferenceToSearch);

            if (_shadowRefInfo == null || _shadowRefInfo.Reference != shadowReferenceToSearch)
            {
                return;
            }

            // The order matters here. UpdateShadowReferenceInfo leaves tempReferenceList holding
            // only the shadow entry, and CheckForSingleReference needs that to find it by name and
            // clone it into chosenReference.
            UpdateStandardButtonImage(FortisDtmKernelPanels.Properties.Resources.ATV9xx_Shadow_Small);
            UpdateShadowReferenceInfo();
            CheckForSingleReference();
            EnableReferenceFiltering(false);

            // Then the shadow entry is taken out of tempReferenceList and the parked references
            // are merged back. Later searches see the normal list while lstBox still shows only
            // the shadow reference.
            tempReferenceList.Remove(_shadowRefInfo);
            UpdateTempReferenceList();
        }

        /// <summary>
        /// Updates the image of standard button based on the passed image.
        /// </summary>
        /// <param name="backgroundImage">Image to be set.</param>
        private void UpdateStandardButtonImage(Image backgroundImage)
        {
            btnStd.BackgroundImage = backgroundImage;
        }

        /// <summary>
        /// Updates all the filter options with shadow reference details.
        /// </summary>
        private void UpdateShadowReferenceInfo()
        {
            // Populate the list holder.
            _tempReferenceListHolder.AddRange(tempReferenceList);

            // The current references were parked in _tempReferenceListHolder just before this
            // clearing, because UpdateTempReferenceList later restores tempReferenceList from that
            // holder.
            lstBox.Items.Clear();
            cmbBoxIP.Items.Clear();
            cmbBoxCurrent.Items.Clear();
            ipList.Clear();
            powerList.Clear();
            tempReferenceList.Clear();

            // Each option list is cut to the shadow reference's single value, so the filter
            // controls can only offer that entry.
            ipList.Add(_shadowRefInfo.IP);
            powerList.Add(_shadowRefInfo.Power);
            lstBox.Items.Add(_shadowRefInfo.Reference);
            tempReferenceList.Add(_shadowRefInfo);
            cmbBoxIP.Items.Add(_shadowRefInfo.IP);
            cmbBoxCurrent.Items.Add(_shadowRefInfo.Current);
        }

        /// <summary>
        /// Method to enable/disable the reference selection filtering panel.
        /// </summary>
        /// <param name="enabled">Status to be enabled or disabled.</param>
        private void EnableReferenceFiltering(bool enabled)
        {
            // Called with false while a shadow reference is shown, and with true at the start of
            // the next search.
            cmbBoxPower.Enabled = enabled;
            cmbBoxCurrent.Enabled = enabled;
            cmbBoxIP.Enabled = enabled;
            flowLayoutPanel3Phase.Enabled = enabled;
        }

        /// <summary>
        /// Checks if only a single reference is left and selects it.
        /// </summary>
        private void CheckForSingleReference()
        {
            // With zero or several entries nothing is selected, and the else branch disables the
            // create button.
            if (lstBox.Items.Count == 1)
            {
                lstBox.SelectedItem = lstBox.Items[0];
                SetReferenceSelection(lstBox.Items[0].ToString());
                ManageVisibilityOfReferenceSelectionLabels(false);

                /* Get reference Info */
                string referenceName = lstBox.Items[0].ToString();
                // The last entry in tempReferenceList with that exact name is cloned. If none
                // matches, chosenReference keeps whatever it held before.
                foreach (ReferenceInfo reference in tempReferenceList)
                {
                    if (reference.Reference == referenceName)
                    {
                        chosenReference = (ReferenceInfo)reference.Clone();
                    }
                }

                // A "Standard" reference whose ThreePhase is "600V" is shown in HP only. The kW
                // button is hidden and the power combo is rebuilt in HP.
                if (chosenReference != null && chosenReference.Family.Equals("Standard") && chosenReference.ThreePhase.Equals("600V"))
                {
                    rdBtnKW.Visible = false;
                    rdBtnHP.Enabled = true;
                    rdBtnHP.Visible = true;
                    rdBtnHP.Checked = true;
                    rdBtnKW.Checked = false;
                    ToggleDisplayKWtoHP(null, null);
                }
                else if (chosenReference != null && (chosenReference.Family.Equals("Standard") || chosenReference.Family.Equals(APMSTD) ||
                chosenReference.Family.Equals(APMLH) || chosenReference.Family.Equals(APMLSTD)))
                {
                    // The other standard-type families keep the user's current unit; this branch
                    // only makes sure kW is available.
                    rdBtnKW.Visible = true;
                    rdBtnKW.Enabled = true;
                }
                else
                {
                    // Any other family is forced to kW.
                    rdBtnKW.Visible = true;
                    rdBtnKW.Enabled = true;
                    rdBtnKW.Checked = true;
                    ToggleDisplayKWtoHP(null, null);
                }

                if (chosenReference != null)
                {
                    BackPopulateFamilyAndVoltage(chosenReference);
                    ManageHpRadioButton(chosenReference);

                    // The family is read back from the controls just set by
                    // BackPopulateFamilyAndVoltage, so the voltage options follow the chosen
                    // reference.
                    m_SelectedFamily = CheckForSelectionOfFamily();
                    PopulateVoltageOptionsBasedOnFamily(m_SelectedFamily);

                    // The power value is picked in whichever unit is now checked: Power for kW, HP
                    // for HP.
                    if (rdBtnKW.Checked)
                    {
                        cmbBoxPower.SelectedItem = chosenReference.Power;
                    }
                    else if (rdBtnHP.Checked)
                    {
                        cmbBoxPower.SelectedItem = chosenReference.HP;
                    }

                    cmbBoxCurrent.SelectedItem = chosenReference.Current;
                }

                // Firmware is chosen after the family, voltage and power, so SelectFwVersion works
                // on the final chosenReference.
                SelectFwVersion();

                if (_fortisTopologyHmiPresenter != null)
                {
                    // When option boards are being selected, ManageOkButtonBasedOnOptionBoard
                    // decides the create button. Otherwise a single reference is enough to enable
                    // it.
                    if ((bool)_fortisTopologyHmiPresenter.SendGetInfoRequest(OPTION_BOARD_SELECTION))
                    {
                        ManageOkButtonBasedOnOptionBoard();
                    }
                    else
                    {
                        _fortisTopologyHmiPresenter.SendSetInfoRequest(CREATE_TOPOLOGY_BTN_MANAGEMENT, true);
                    }
                }
            }
            else
            {
                _fortisTopologyHmiPresenter?.SendSetInfoRequest(CREATE_TOPOLOGY_BTN_MANAGEMENT, false);
            }
        }

        /// <summary>
        /// Search text key press event.if Enter is pressed will search for the references if there is only one reference left after typing.
        /// </summary>
        /// <param name="sender">Search text box.</param>
        /// <param name="e">Key press Event.</param>
        private void txtBoxSearch_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only Enter acts. The comparison uses the text as typed, not upper-cased, so it must
            // match a reference name exactly, including case.
            if (e.KeyChar == '\r')
            {
                foreach (ReferenceInfo reference in tempReferenceList)
                {
                    if (reference.Reference == txtBoxSearch.Text)
                    {
                        // Unlike CheckForSingleReference, this path sets no radio-button
                        // visibility. It also enables the create button without checking option
                        // boards.
                        chosenReference = (ReferenceInfo)reference.Clone();

                        SetReferenceSelection(chosenReference.Reference);
                        ManageVisibilityOfReferenceSelectionLabels(false);
                        BackPopulateFamilyAndVoltage(chosenReference);
                        ManageHpRadioButton(chosenReference);

                        if (rdBtnKW.Checked)
                        {
                            cmbBoxPower.SelectedItem = chosenReference?.Power;
                        }
                        else if (rdBtnHP.Checked)
                        {
                            cmbBoxPower.SelectedItem = chosenReference?.HP;
                        }

                        // The firmware list is rebuilt straight from the chosen reference, without
                        // the modify-mode handling in SelectFwVersion.
                        SelectLatestFermwareVersion(chosenReference);

                        if (_fortisTopologyHmiPresenter != null)
                        {
                            _fortisTopologyHmiPresenter.SendSetInfoRequest(CREATE_TOPOLOGY_BTN_MANAGEMENT, true);
                        }
                    }
                }
            }

            // Runs on every key press, Enter or not, so any typing resets the option board combos.
            ResetComboBoxOptionBoards();
        }

        /// <summary>
        /// Method to set firmware version on reference change.
        /// </summary>
        private void SelectFwVersion()
        {
            if (chosenReference != null)
            {
                // A non-null _lastSelectedData.Version marks a device that already exists, that
                // is, modify mode.
                bool isDeviceCreatedModifiedDtm = false;
                if (_lastSelectedData != null && _lastSelectedData.Version != null)
                {
                    isDeviceCreatedModifiedDtm = true;
                }

                // select latest firmware
                SelectLatestFermwareVersion(chosenReference);
                if (isDeviceCreatedModifiedDtm)
                {
                    // this is to enable ok button during modifying a device.
                    CheckIfModifyTopologyCreationForNewModule();

                    // this is to show selected device's firmware during device modification if selected reference has lower firmware above shown code.
                    if (cmbBoxVersion.SelectedItem == null)
                    {
                        // If SelectLatestFermwareVersion left nothing selected, the existing
                        // device's version is selected again. IndexOf returns -1 when that version
                        // is not offered, which leaves the combo empty.
                        cmbBoxVersion.SelectedIndex = cmbBoxVersion.Items.IndexOf(_lastSelectedData.Version);
                    }
                }
            }
        }

        /// <summary>
        /// Reference listbox selection changed event.
        /// </summary>
        /// <param name="sender">Reference listbox.</param>
        /// <param name="e">Event arguments.</param>
        private void lstBox_SelectedValueChanged(object sender, EventArgs e)
        {
            // Called before the index check, so the modify-mode button state is re-checked even
            // when the selection is cleared.
            CheckIfModifyTopologyCreationForReference(sender);
            if (lstBox.SelectedIndex != -1)
            {
                string referenceName = lstBox.SelectedItem?.ToString();
                // The selected name is looked up in tempReferenceList and the last match is
                // cloned. chosenReference keeps its previous value when no entry matches.
                foreach (ReferenceInfo reference in tempReferenceList)
                {
                    if (reference.Reference == referenceName)
                    {
                        chosenReference = (ReferenceInfo)reference.Clone();
                    }
                }

                // These are the same unit rules as in CheckForSingleReference, with one
                // difference. For the standard-type families, each unit button is shown only when
                // the reference has a value in that unit.
                if (chosenReference != null && chosenReference.Family.Equals("Standard") && chosenReference.ThreePhase.Equals("600V"))
                {
                    rdBtnKW.Visible = false;
                    rdBtnHP.Enabled = true;
                    rdBtnHP.Visible = true;
                    rdBtnHP.Checked = true;
                    rdBtnKW.Checked = false;
                    ToggleDisplayKWtoHP(null, null);
                }
                else if (chosenReference != null && (chosenReference.Family.Equals("Standard") || chosenReference.Family.Equals(APMSTD) ||
                    chosenReference.Family.Equals(APMLH) || chosenReference.Family.Equals(APMLSTD)))
                {
                    if (!string.IsNullOrEmpty(chosenReference.Power))
                    {
                        rdBtnKW.Visible = true;
                        rdBtnKW.Enabled = true;
                    }
                    else
                    {
                        rdBtnKW.Visible = false;
                        rdBtnKW.Enabled = false;
                    }

                    if (!string.IsNullOrEmpty(chosenReference.HP))
                    {
                        rdBtnHP.Visible = true;
                        rdBtnHP.Enabled = true;
                    }
                    else
                    {
                        rdBtnHP.Visible = false;
                        rdBtnHP.Enabled = false;
                    }
                }
                else
                {
                    rdBtnKW.Visible = true;
                    rdBtnKW.Enabled = true;
                    rdBtnKW.Checked = true;
                    ToggleDisplayKWtoHP(null, null);
                }

                // If the checked unit has no value for this reference, the other unit is checked
                // instead. For example, kW checked with an empty Power and a non-empty HP switches
                // to HP and selects the HP value.
                if (rdBtnKW.Checked)
                {
                    if (!string.IsNullOrEmpty(chosenReference?.Power))
                    {
                        ToggleDisplayKWtoHP(null, null);
                        cmbBoxPower.SelectedItem = chosenReference.Power;
                    }
                    else if (!string.IsNullOrEmpty(chosenReference.HP))
                    {
                        rdBtnHP.Checked = true;
                        ToggleDisplayKWtoHP(null, null);
                        cmbBoxPower.SelectedItem = chosenReference.HP;
                    }
                }
                else if (rdBtnHP.Checked)
                {
                    if (!string.IsNullOrEmpty(chosenReference.HP))
                    {
                        ToggleDisplayKWtoHP(null, null);
                        cmbBoxPower.SelectedItem = chosenReference.HP;
                    }
                    else if (!string.IsNullOrEmpty(chosenReference.Power))
                    {
                        rdBtnKW.Checked = true;
                        ToggleDisplayKWtoHP(null, null);
                        cmbBoxPower.SelectedItem = chosenReference.Power;
                    }
                }

                cmbBoxCurrent.SelectedItem = chosenReference?.Current;
                cmbBoxIP.SelectedItem = chosenReference?.IP;

                // Here m_SelectedFamily comes straight from chosenReference, whereas
                // CheckForSingleReference reads it back from the family controls.
                SetReferenceSelection(chosenReference?.Reference);
                ManageVisibilityOfReferenceSelectionLabels(false);
                m_SelectedFamily = chosenReference?.Family;
                PopulateVoltageOptionsBasedOnFamily(m_SelectedFamily);
                BackPopulateFamilyAndVoltage(chosenReference);
                ManageHpRadioButton(chosenReference);

                // based on the option board selection change the firmware version list
                SelectFwVersion();

                // Each option board combo is refreshed from its list after the firmware has been
                // chosen.
                ChangeComboItems(COMBO_OPTION_BOARD1, optionBoard1List);
                ChangeComboItems(COMBO_OPTION_BOARD2, optionBoard2List);
                ChangeComboItems(COMBO_OPTION_BOARD3, optionBoard3List);
                if (_fortisTopologyHmiPresenter != null)
                {
                    // The button is enabled first. In create mode,
                    // ManageOkButtonBasedOnOptionBoard may then change that state depending on the
                    // option boards.
                    _fortisTopologyHmiPresenter.SendSetInfoRequest(CREATE_TOPOLOGY_BTN_MANAGEMENT, true);
                    if (!IsCreateModeActivated)
                    {
                        if (buildReferenceObjectsForModifyComplete)
                        {
                            _fortisTopologyHmiPresenter.SendSetInfoRequest(CREATE_TOPOLOGY_BTN_MANAGEMENT, true);
                        }
                    }
                    else
                    {
                        ManageOkButtonBasedOnOptionBoard();
                    }
                }
            }
            else
            {
                // A cleared selection (index -1) unticks all voltage and family choices and blanks
                // the selection label.
                ClearAllVoltageSelections();
                ClearAllFamilySelections();
                SetReferenceSelection(string.Empty);
            }

            // In modify mode referenceUpdateComplete is set after every selection change, selected
            // item or not, so anything waiting on it is released.
            if (!IsCreateModeActivated)
            {
                // Set Automation Event for reference update in modify mode
                referenceUpdateComplete.Set();
            }
        }

        /// <summary>
        /// Select the latest firmware version available for the selected reference.
        /// </summary>
        /// <param name="reference">Reference info.</param>
        private void SelectLatestFermwareVersion(ReferenceInfo reference)
        {
            // The combo is refilled with distinct versions, sorted by SortComboBoxItems (highest
            // first for this control) and left with no selection. The code below then picks one.
            List<string> firmwareList = referenceFilterUtility.GetFirmWareListForReference(reference);

            cmbBoxVersion.Items.Clear();
            cmbBoxVersion.BeginUpdate();
            foreach (string fw in firmwareList)
            {
                if (!cmbBoxVersion.Items.Contains(fw))
                {
                    cmbBoxVersion.Items.Add(fw);
                }
            }

            if (cmbBoxVersion.Items.Count > 0)
            {
                SortComboBoxItems(cmbBoxVersion);
                cmbBoxVersion.SelectedIndex = -1;
            }

            cmbBoxVersion.EndUpdate();

            // With one version, that version is selected. With several, the version the user last
            // chose, saved in Tag, is kept when the new reference offers it; otherwise the version
            // ranked highest by StringCompare is chosen. For example, a Tag of "2.0" with offered
            // versions "1.0", "2.0" and "3.0" keeps "2.0".
            if (firmwareList != null)
            {
                if (firmwareList.Count == 1)
                {
                    if (cmbBoxVersion.SelectedItem == null && cmbBoxVersion.Items.Contains(firmwareList[0]))
                    {
                        cmbBoxVersion.SelectedIndex = cmbBoxVersion.Items.IndexOf(firmwareList[0]);
                    }
                    else if (cmbBoxVersion.SelectedItem != null)
                    {
                        if (cmbBoxVersion.SelectedItem?.ToString() != firmwareList[0])
                        {
                            cmbBoxVersion.SelectedIndex = cmbBoxVersion.Items.IndexOf(firmwareList[0]);
                        }
                    }
                }
                else if (firmwareList.Count > 1)
                {
                    if (cmbBoxVersion.Tag != null)
                    {
                        // Calculate firmware list contains same item selected before clicking on new reference.
                        string preservedOldTag = IsReferenceListContainsShadowReference()
                            ? GetFirmwareRemovingShadow(cmbBoxVersion.Tag?.ToString())
                            : cmbBoxVersion.Tag?.ToString();

                        if (firmwareList.Contains(preservedOldTag))
                        {
                            if (cmbBoxVersion.SelectedItem == null)
                            {
                                cmbBoxVersion.SelectedIndex = cmbBoxVersion.Items.IndexOf(preservedOldTag);
                            }
                        }
                        else
                        {
                            // A remembered version that the new reference lacks is dropped, so the
                            // highest version is picked below.
                            cmbBoxVersion.SelectedItem = null;
                            cmbBoxVersion.SelectedIndex = -1;
                        }
                    }

                    if (cmbBoxVersion.SelectedItem == null)
                    {
                        // Sorting ascending and then reversing puts the highest version, as ranked
                        // by StringCompare, at index 0. This reorders the list returned by the
                        // utility.
                        firmwareList.Sort(new StringCompare());

                        // Sort in descending order so that latest version is displayed.
                        firmwareList.Reverse();

                        if (cmbBoxVersion.Items.Contains(firmwareList[0]))
                        {
                            cmbBoxVersion.SelectedIndex = cmbBoxVersion.Items.IndexOf(firmwareList[0]);
                        }
                    }
                }

                // Runs whenever a firmware list was returned, after the selection has settled.
                UpdateComboBox3Visibility();
            }
        }

        /// <summary>
        /// Toggle between HP and KW.
        /// </summary>
        /// <param name="sender">rdBtnKW/rdBtnHP.</param>
        /// <param name="e">Mouse Click Event Arguments.</param>
        private void ToggleDisplayKWtoHP(object sender, EventArgs e)
        {
            // The value selected in the old unit is converted to the new unit through
            // referenceFilterUtility. The combo is then refilled from powerList (kW) or hpList
            // (HP), and the converted value is selected, being added first if the list lacks it.
            string toConvertValueToDisplay = string.Empty;
            string currentValue = string.Empty;
            if (rdBtnKW.Checked)
            {
                rdBtnHP.Checked = false;

                if (powerList != null && powerList.Count >= 0)
                {
                    if (cmbBoxPower != null)
                    {
                        if (cmbBoxPower?.SelectedItem != null)
                        {
                            currentValue = cmbBoxPower?.SelectedItem?.ToString();
                            // When radioBtn3phaseO5 and radioButtonStd are both checked, the 690V
                            // conversions are used instead.
                            if (radioBtn3phaseO5?.Checked == true && radioButtonStd.Checked)
                            {
                                toConvertValueToDisplay = referenceFilterUtility?.ToggleHPtokW690V(cmbBoxPower?.SelectedItem?.ToString());
                                // For this one listed reference, the kW value is fixed to "3kW"
                                // instead of the converted result.
                                if (lstBox?.SelectedItem != null && lstBox.SelectedItem.Equals("ATV930U30Y6"))
                                {
                                    toConvertValueToDisplay = "3kW";
                                }
                            }
                            else
                            {
                                toConvertValueToDisplay = referenceFilterUtility?.ToggleHPtokW(cmbBoxPower?.SelectedItem?.ToString());
                            }
                        }
                    }

                    cmbBoxPower?.Items.Clear();
                    foreach (string power in powerList)
                    {
                        if (!string.IsNullOrEmpty(power))
                        {
                            cmbBoxPower?.Items.Add(power);
                        }
                    }

                    // A converted value missing from powerList is appended so the selection can
                    // still show it.
                    if (cmbBoxPower != null && !string.IsNullOrEmpty(toConvertValueToDisplay) && cmbBoxPower.Items.Contains(toConvertValueToDisplay))
                    {
                        cmbBoxPower.SelectedItem = toConvertValueToDisplay;
                    }
                    else if (cmbBoxPower != null && !string.IsNullOrEmpty(toConvertValueToDisplay) && !cmbBoxPower.Items.Contains(toConvertValueToDisplay))
                    {
                        cmbBoxPower.Items.Add(toConvertValueToDisplay);
                        cmbBoxPower.SelectedItem = toConvertValueToDisplay;
                    }
                    else if (cmbBoxPower != null)
                    {
                        cmbBoxPower.SelectedItem = currentValue;
                    }
                }
            }
            else if (rdBtnHP.Checked)
            {
                // The HP branch mirrors the kW one. It converts with TogglekWtoHp or
                // TogglekWtoHp690V, fills from hpList, and has no special case for a single
                // reference.
                rdBtnKW.Checked = false;

                if (hpList != null && hpList.Count >= 0)
                {
                    if (cmbBoxPower.SelectedItem != null)
                    {
                        currentValue = cmbBoxPower.SelectedItem.ToString();
                        if (radioBtn3phaseO5?.Checked == true && radioButtonStd.Checked)
                        {
                            toConvertValueToDisplay = referenceFilterUtility.TogglekWtoHp690V(cmbBoxPower.SelectedItem.ToString());
                        }
                        else
                        {
                            toConvertValueToDisplay = referenceFilterUtility.TogglekWtoHp(cmbBoxPower.SelectedItem.ToString());
                        }
                    }

                    cmbBoxPower.Items.Clear();
                    foreach (string hp in hpList)
                    {
                        if (!string.IsNullOrEmpty(hp))
                        {
                            cmbBoxPower.Items.Add(hp);
                        }
                    }

                    if (!string.IsNullOrEmpty(toConvertValueToDisplay) && cmbBoxPower.Items.Contains(toConvertValueToDisplay))
                    {
                        cmbBoxPower.SelectedItem = toConvertValueToDisplay;
                    }
                    else if (!string.IsNullOrEmpty(toConvertValueToDisplay) && !cmbBoxPower.Items.Contains(toConvertValueToDisplay))
                    {
                        cmbBoxPower.Items.Add(toConvertValueToDisplay);
                        cmbBoxPower.SelectedItem = toConvertValueToDisplay;
                    }
                    else
                    {
                        cmbBoxPower.SelectedItem = currentValue;
                    }
                }
            }

            // SortComboBoxItems clears and re-adds the items, which drops the selection, so the
            // converted value is set again afterwards.
            SortComboBoxItems(cmbBoxPower);
            cmbBoxPower.SelectedItem = toConvertValueToDisplay;
        }

        /// <summary>
        /// Expands or Collapses Reference Search panel.
        /// </summary>
        /// <param name="sender">ImageBox.</param>
        /// <param name="e">Mouse Click Event Arguments.</param>
        private void ToggleExpandCollapseOfRefernceSection(object sender, EventArgs e)
        {
            // Collapsing keeps the original width and shrinks the panel to its header's height.
            // Expanding restores only the height stored in ReferenceSectionOriginalSize.
            if (isReferenceMinimized)
            {
                pnlReference.Height = ReferenceSectionOriginalSize.Height;
                pictureBoxRefMinimize.Image = FortisDtmKernelPanels.Properties.Resources.Up_Arrow;
            }
            else
            {
                pnlReference.Size = new Size(ReferenceSectionOriginalSize.Width, pnlHeaderReference.Height);
                pictureBoxRefMinimize.Image = FortisDtmKernelPanels.Properties.Resources.Down_Arrow;
            }

            isReferenceMinimized = !isReferenceMinimized;
        }

        /// <summary>
        /// This method displays the Option board panel in collapsed and expanded form.
        /// </summary>
        /// <param name="sender">Picture box object double tapped to expand collapse the panel.</param>
        /// <param name="e">argument list.</param>
        private void ToggleCollapseExpandOfOptionBoard(object sender, EventArgs e)
        {
            // Uses the same collapse scheme as the reference panel, with the option board header's
            // height.
            if (isOptionBoardMinimized)
            {
                panelOBMain.Height = OptionBoardSectionOriginalSize.Height;
                pictureBoxOBMinimize.Image = FortisDtmKernelPanels.Properties.Resources.Up_Arrow;
            }
            else
            {
                panelOBMain.Size = new Size(OptionBoardSectionOriginalSize.Width, panelOBHeader.Height);
                pictureBoxOBMinimize.Image = FortisDtmKernelPanels.Properties.Resources.Down_Arrow;
            }

            isOptionBoardMinimized = !isOptionBoardMinimized;
        }

        /// <summary>
        /// Validates the charater entered and creation or modification of device.
        /// </summary>
        /// <param name="sender">Control firing the event.</param>
        /// <param name="e">Object encapsulating event details.</param>
        private void ValidateDeviceName(object sender, KeyEventArgs e)
        {
            // Shift with the 2 key is blocked and a tooltip is shown. The flag is read by
            // txtBoxDeviceName_TextChanged, which skips enabling the button while it is set.
            if (e.KeyCode == Keys.D2 && e.Shift)
            {
                e.SuppressKeyPress = true;
                _suppressKeyPressForDeviceName = true;
                toolTip.Show(FortisDtmKernelPanels.Properties.Resources.ENTERED_WRONG_CHARACTER, this);
            }
            else
            {
                _suppressKeyPressForDeviceName = false;
                // In modify mode (a stored reference exists), the create button is enabled once a
                // search text is present and the name differs from the stored device name.
                if (_lastSelectedData.Reference != null)
                {
                    if (chosenReference?.ToString() != string.Empty && txtBoxSearch.Text != string.Empty && !txtBoxDeviceName.Text.Equals(_lastSelectedData.DeviceName))
                    {
                        _fortisTopologyHmiPresenter.SendSetInfoRequest(CREATE_TOPOLOGY_BTN_MANAGEMENT, true);
                    }
                }
            }
        }

        /// <summary>
        /// Update device name.
        /// </summary>
        /// <param name="deviceName">Device Name.</param>
        private void UpdateDeviceName(string deviceName)
        {
            if (deviceName != null)
            {
                // Off the UI thread, the call is re-posted with BeginInvoke and returns at once.
                // The re-entered call then runs on the UI thread and sets the text.
                if (InvokeRequired)
                {
                    // method called from a thread, invoke.
                    BeginInvoke((MethodInvoker)(() =>
                    {
                        UpdateDeviceName(deviceName);
                    }));
                    return;
                }

                txtBoxDeviceName.Text = deviceName;
            }
        }

        /// <summary>
        /// This checks if modify topology stucture is permitted, only if any selection happen in option board combo.
        /// </summary>
        /// <param name="sender">ombo box object which gen change.</param>
        /// <param name="e">Event object</param>
        private void OptionBoardSelectionChangeCommitted(object sender, EventArgs e)
        {
            // SelectionChangeCommitted fires only for a user's choice, so programmatic refills of
            // the option board combos do not trigger this check.
            CheckIfModifyTopologyCreation(sender);
        }

        /// <summary>
        /// Firmware version dropdown selection changed.
        /// </summary>
        /// <param name="sender">Version combo box.</param>
        /// <param name="e">Firmware selection change event arguments.</param>
        private void cmbBoxVersion_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // The version text is saved in Tag so that SelectLatestFermwareVersion can keep it
            // after the reference changes. It is the selected item's: Text still holds the
            // previous item here.
            cmbBoxVersion.Tag = cmbBoxVersion.GetItemText(cmbBoxVersion.SelectedItem);
            // The current filters are gathered here. In modify mode the family comes from the
            // device being modified instead of the family controls.
            string[] powerSelected = CheckForSelectionOfPower();
            string[] voltageSelected = CheckForSelectionOfVoltage();
            string familySelected = CheckForSelectionOfFamily();
            if (!IsCreateModeActivated)
            {
                familySelected = _lastSelectedData.Family;
            }

            string currentSelected = CheckForSelectionOfCurrent();
            string ipSelected = CheckForSelectionOfIp();

            // Shadow references stay in the result only when the last device or the current
            // selection is a shadow one.
            bool isShadowAllowed = IsLastSelectedShadowReference() || IsReferenceListContainsShadowReference();
            List<ReferenceInfo> filteredList = referenceFilterUtility.SetReferencesBasedOnFirmware(familySelected, (string)cmbBoxVersion.Tag,
                voltageSelected[0], voltageSelected[1], powerSelected[0], powerSelected[1], currentSelected, ipSelected, isShadowAllowed);

            if (filteredList != null)
            {
                // The list is rebuilt, the parked references are restored if a shadow entry came
                // back, and the selection label is blanked. CheckForSingleReference can then
                // select a lone remaining reference.
                PopulateReferencesBasedOnFilteredList(filteredList);
                UpdateTempReferenceList(filteredList);
                PopulatePowerOptionsBasedOnReference(filteredList, powerSelected[0], powerSelected[1]);
                SetReferenceSelection(string.Empty);
            }

            CheckForSingleReference();

            // Option board slot lists are refreshed only when a family is known.
            if (!string.IsNullOrEmpty(familySelected))
            {
                UpdateOptionBoardSlotList(comboBoxOptionBoard1);
                UpdateOptionBoardSlotList(comboBoxOptionBoard2);
                UpdateOptionBoardSlotList(comboBoxOptionBoard3);
            }

            // In modify mode a selected reference means the changed firmware can be saved, so the
            // button is enabled.
            if (!IsCreateModeActivated && lstBox.SelectedItem != null && _fortisTopologyHmiPresenter != null)
            {
                _fortisTopologyHmiPresenter.SendSetInfoRequest(CREATE_TOPOLOGY_BTN_MANAGEMENT, true);
            }
        }

        /// <summary>
        /// Updates the temp reference list based on the items in the filtered list.
        /// </summary>
        /// <param name="filteredList">List of references matching filter criteria.</param>
        private void UpdateTempReferenceList(List<ReferenceInfo> filteredList)
        {
            // Acts only in create mode and only when the filtered result contains a shadow entry.
            // tempReferenceList is emptied and refilled from _tempReferenceListHolder, so it then
            // holds just what was parked there.
            if (IsCreateModeActivated && IsFilteredListContainsShadowReference(filteredList))
            {
                tempReferenceList.Clear();
                UpdateTempReferenceList();
            }
        }

        /// <summary>
        /// Update temp reference list to contains all references and clear the holder.
        /// </summary>
        private void UpdateTempReferenceList()
        {
            // Holder entries already present, by ReferenceInfo equality, are skipped. The holder
            // is always emptied, so a second call adds nothing.
            foreach (ReferenceInfo item in _tempReferenceListHolder)
            {
                if (!tempReferenceList.Contains(item))
                {
                    tempReferenceList.Add(item);
                }
            }

            _tempReferenceListHolder.Clear();
        }

        /// <summary>
        /// Checks if the filtered list contains shadow reference.
        /// </summary>
        /// <param name="filteredList">List of references matching the filter criteria.</param>
        /// <returns>True if shadow reference present in filtered list else false.</returns>
        private bool IsFilteredListContainsShadowReference(List<ReferenceInfo> filteredList)
        {
            bool containsShadowReference = false;
            // Every entry is scanned, and an empty list returns false.
            foreach (ReferenceInfo item in filteredList)
            {
                if (item.Reference.StartsWith(ShadowReferencePrefix))
                {
                    containsShadowReference = true;
                }
            }

            return containsShadowReference;
        }

        /// <summary>
        /// Check if the selected reference is a shadow reference.
        /// </summary>
        /// <returns>True if shadow reference else false.</returns>
        private bool IsReferenceListContainsShadowReference()
        {
            // Despite the name, only the selected item is checked. The result is true when an item
            // is selected and it starts with ShadowReferencePrefix.
            bool isShadowReferenceSelected = lstBox.SelectedItem?.ToString().StartsWith(ShadowReferencePrefix) ?? false;
            return lstBox.Items.Count > 0 && lstBox.SelectedItem != null && isShadowReferenceSelected;
        }

        /// <summary>
        /// Method to sort items in combo box.
        /// </summary>
        /// <param name="cmbBox">Combobox to be sorted.</param>
        private void SortComboBoxItems(ComboBox cmbBox)
        {
            // Items are copied as strings (a non-string item becomes null), sorted with
            // StringCompare and written back. The control named "cmbBoxVersion" is reversed so its
            // highest version comes first. Re-adding the items clears the current selection.
            ComboBox.ObjectCollection itemCollection = cmbBox.Items;
            List<string> lst = new List<string>();
            foreach (object item in itemCollection)
            {
                lst.Add(item as string);
            }

            lst.Sort(new StringCompare());

            if (cmbBox.Name == "cmbBoxVersion")
            {
                lst.Reverse();
            }

            cmbBox?.Items?.Clear();
            cmbBox?.Items?.AddRange(lst.ToArray());
        }

        /// <summary>
        /// Sorts the references based as per given standard.
        /// </summary>
        /// <param name="lstReferenceBox">Listbox of references to be sorted.</param>
        private void SortReferences(ListBox lstReferenceBox)
        {
            // References are grouped by the letter after three digits, or after "ATV9", a letter
            // and "0". The group order is U, D, C, M, then all others, and each group is sorted
            // with the default string comparer. For example, "ATV123D1" comes before "ATV123C1"
            // even though C sorts first alphabetically, and unmatched names go last.
            List<string> referenceList = new List<string>();
            if (lstReferenceBox != null)
            {
                foreach (var item in lstReferenceBox.Items)
                {
                    referenceList.Add(item.ToString());
                }

                List<string> referenceStartingWithUListOne = new List<string>();
                List<string> referenceStartingWithDListOne = new List<string>();
                List<string> referenceStartingWithCListOne = new List<string>();
                List<string> referenceStartingWithMListOne = new List<string>();
                List<string> referenceListOne = new List<string>();

                foreach (string str in referenceList)
                {
                    if (!string.IsNullOrEmpty(Regex.Match(str, "ATV[0-9][0-9][0-9][u|U]").Value) || !string.IsNullOrEmpty(Regex.Match(str, "ATV[9][a-zA-Z][0][u|U]").Value))
                    {
                        referenceStartingWithUListOne.Add(str);
                    }
                    else if (!string.IsNullOrEmpty(Regex.Match(str, "ATV[0-9][0-9][0-9][d|D]").Value) || !string.IsNullOrEmpty(Regex.Match(str, "ATV[9][a-zA-Z][0][d|D]").Value))
                    {
                        referenceStartingWithDListOne.Add(str);
                    }
                    else if (!string.IsNullOrEmpty(Regex.Match(str, "ATV[0-9][0-9][0-9][c|C]").Value) || !string.IsNullOrEmpty(Regex.Match(str, "ATV[9][a-zA-Z][0][c|C]").Value))
                    {
                        referenceStartingWithCListOne.Add(str);
                    }
                    else if (!string.IsNullOrEmpty(Regex.Match(str, "ATV[0-9][0-9][0-9][m|M]").Value) || !string.IsNullOrEmpty(Regex.Match(str, "ATV[9][a-zA-Z][0][m|M]").Value))
                    {
                        referenceStartingWithMListOne.Add(str);
                    }
                    else
                    {
                        referenceListOne.Add(str);
                    }
                }

                referenceList.Clear();

                referenceStartingWithUListOne.Sort();
                referenceStartingWithDListOne.Sort();
                referenceStartingWithCListOne.Sort();
                referenceStartingWithMListOne.Sort();
                referenceListOne.Sort();

                referenceList.AddRange(referenceStartingWithUListOne);
                referenceList.AddRange(referenceStartingWithDListOne);
                referenceList.AddRange(referenceStartingWithCListOne);
                referenceList.AddRange(referenceStartingWithMListOne);
                referenceList.AddRange(referenceListOne);

                // The box is cleared and refilled, so any selection is lost.
                lstReferenceBox.Items.Clear();
                lstReferenceBox.Items.AddRange(referenceList.ToArray());
            }
        }

        /// <summary>
        /// Filter based on IP.
        /// </summary>
        /// <param name="sender">combobox object.</param>
        /// <param name="e">Event arguments.</param>
        private void SetFilterForIP(object sender, EventArgs e)
        {
            // Filters by the IP chosen in the sending combo, together with the current family,
            // voltage, power and current. The create button is disabled first and re-enabled by
            // CheckForSingleReference if one reference remains.
            ComboBox comboBoxSelected = sender as ComboBox;
            string[] powerSelected = CheckForSelectionOfPower();
            string[] voltageSelected = CheckForSelectionOfVoltage();
            string familySelected = CheckForSelectionOfFamily();
            string currentSelected = CheckForSelectionOfCurrent();

            if (comboBoxSelected != null)
            {
                List<ReferenceInfo> filteredList = referenceFilterUtility.SetReferencesBasedOnIp(familySelected, voltageSelected[0], voltageSelected[1],
                    powerSelected[0], powerSelected[1], currentSelected, comboBoxSelected.SelectedItem.ToString());

                _fortisTopologyHmiPresenter?.SendSetInfoRequest(CREATE_TOPOLOGY_BTN_MANAGEMENT, false);
                if (filteredList != null)
                {
                    PopulateReferencesBasedOnFilteredList(filteredList);
                    PopulatePowerOptionsBasedOnReference(filteredList, powerSelected[0], powerSelected[1]);
                    PopulateCurrentOptionsBasedOnReference(filteredList, currentSelected);
                }
            }

            // Runs even when the sender is not a ComboBox.
            CheckForSingleReference();
        }

        /// <summary>
        /// Device name text box text change event.
        /// </summary>
        /// <param name="sender">device name textbox.</param>
        /// <param name="e">event arguments.</param>
        private void txtBoxDeviceName_TextChanged(object sender, EventArgs e)
        {
            // Skipped while ValidateDeviceName has flagged a blocked key. Otherwise the same
            // modify-mode rule enables the create button.
            if (!_suppressKeyPressForDeviceName && _lastSelectedData.Reference != null)
            {
                if (chosenReference?.ToString() != string.Empty && txtBoxSearch.Text != string.Empty && !txtBoxDeviceName.Text.Equals(_lastSelectedData.DeviceName))
                {
                    _fortisTopologyHmiPresenter.SendSetInfoRequest(CREATE_TOPOLOGY_BTN_MANAGEMENT, true);
                }
            }
        }

        /// <summary>
        /// Set visibility of SEP Information panel.
        /// </summary>
        private void SetSEPInformationPanalVisibility()
        {
            if (_fortisTopologyHmiPresenter != null)
            {
                // The panel is shown only when the presenter is not PS3FDT and reports SEPStatus
                // as false. Without a presenter, the panel's visibility is left unchanged.
                var isSepPresent = (bool)_fortisTopologyHmiPresenter.SendGetInfoRequest("SEPStatus");
                var isPS3FDT = _fortisTopologyHmiPresenter.IsPS3FDT();
                pnlSEPInformatioin.Visible = !isPS3FDT && !isSepPresent;
            }
        }

        /// <summary>
        /// Remove Shadow from firmware.
        /// </summary>
        /// <param name="firmwareVersion">firmware version holding shadow.</param>
        /// <returns>Firmware version removing shadow.</returns>
        private string GetFirmwareRemovingShadow(string firmwareVersion)
        {
            // When the version ends with ShadowFamily, as many characters as "_Shadow" holds
            // (seven) are cut from the end. Other versions, and null, are returned unchanged.
            if (firmwareVersion != null && firmwareVersion.EndsWith(ShadowFamily))
            {
                string shadow = "_Shadow";
                String cleanVersion = firmwareVersion.Substring(0, firmwareVersion.Length - shadow.Length);
                firmwareVersion = cleanVersion;
            }

            return firmwareVersion;
        }

        /// <summary>
        /// Adds or removes the PROFINETV2 entry in the given slot list according to the selected
        /// firmware. The entry is removed when the firmware is not in profinetV2SupportedVersions
        /// or a shadow reference is selected, and added otherwise. With no firmware selected, the
        /// entry is left as it is.
        /// </summary>
        private void SetProfinetV2ForSlotA(List<string> list)
        {
            string firmware = CheckForSelectionOfFirmware();

            if (!string.IsNullOrEmpty(firmware))
            {
                if (!profinetV2SupportedVersions.Contains(firmware) || IsReferenceListContainsShadowReference())
                {
                    if (list.Contains(FortisDtmKernelPanels.Properties.Resources.PROFINETV2))
                    {
                        list.Remove(FortisDtmKernelPanels.Properties.Resources.PROFINETV2);
                    }
                }
                else if (!list.Contains(FortisDtmKernelPanels.Properties.Resources.PROFINETV2))
                {
                    list.Add(FortisDtmKernelPanels.Properties.Resources.PROFINETV2);
                }
            }

            // None is removed and added again so that an entry None ends up last, and it is
            // present even if it was missing.
            list.Remove(None);
            list.Add(None);
        }

        /// <summary>
        /// Checks whether the remote display module is to be displayed based on the firmware selected.
        /// </summary>
        /// <param name="version">Firmware selected from combo box</param>
        /// <returns>False if the firmware matches one of the listed versions or a shadow reference is selected; otherwise true.</returns>
        private bool IsBrivoliaModuletobeDisplayed(string version)
        {
            // Returns false when version contains any entry of versions as a substring, or when a
            // shadow reference is selected. An empty version is decided by the shadow check alone.
            var isDisplayed = true;
            if (!string.IsNullOrEmpty(version) && versions.Any(version.Contains))
            {
                isDisplayed = false;
            }
            else if (IsReferenceListContainsShadowReference())
            {
                isDisplayed = false;
            }

            return isDisplayed;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components holds the designer-created components. They are disposed only on an
            // explicit Dispose, before the base panel releases its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
