/*
 * Handles the family tiles, the reset button and the three option-board drop-downs of the topology
 * panel, and builds the data sent back when OK is pressed. A family click reads the family text
 * from the sender's Tag and clears the previous filters. It then re-reads the power, voltage,
 * current and IP choices, applies them through SetFilterForFamily and rebuilds the three
 * option-board lists. Each board list is refilled from its master list, then trimmed by the
 * firmware text, the shadow-reference state and the safety rules for each reference, and it leaves
 * out the item picked on its partner board. Several firmware checks read the three characters
 * after the first one of the version text as an invariant-culture decimal, so "V4.3.0" gives 4.3.
 * ClickingButtonOK packs the reference, firmware, voltage, power, hardware type and boards into a
 * SelectedReferenceData and hands it to the presenter.
 */
#region namespace

using HMIDeviceLibrary.TopologyPanel;
using K2Dtm.Common.TopologyDataModel;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Resources;
using FortisDtmKernelPresenters.Helpers;
using Microsoft.VisualBasic.PowerPacks;
using System.Globalization;

#endregion namespace

namespace FortisDtmKernelPanels.TopologyPanel
{  
    /// <summary>
    /// Creation and Ref2Set Mode Topology View creation codebehind.
    /// </summary>
    public partial class FortisTopology : TopologyHMIPanel
    {
        /// <summary>
        /// Action to carry on mouse leave over control.
        /// </summary>
        /// <param name="sender">Any Type of object which supports the click event mouse</param>
        /// <param name="e">Event data</param>
        private void ActionOnMouseLeaveFromFamily(object sender, EventArgs e)
        {
            // Only Label, Button and Panel senders are read; any other sender, or a null Tag,
            // leaves no matching case, so the leave does nothing.
            var senderText = string.Empty;
            if (sender is Label)
            {
                senderText = (sender as Label)?.Tag?.ToString();
            }
            if (sender is Button)
            {
                senderText = (sender as Button)?.Tag?.ToString();
            }

            if (sender is Panel)
            {
                senderText = (sender as Panel)?.Tag?.ToString();
            }

            // Both gradient colours go back to the window colour so the hover highlight is gone,
            // and Invalidate forces the repaint. Two tags can share one tile, for example
            // "Standard" and "IP21" both reset pnlStdFly. APM tags have no case here, so leaving
            // those tiles changes no colour.
            switch (senderText)
            {
                case "Standard":
                case "IP21":
                    pnlStdFly.BackColor = pnlStdFly.BackColor2 = SystemColors.Window;
                    pnlStdFly.Invalidate();
                    break;
                case "MCE Compact":
                case "High Performance":
                    pnlMCECompact.BackColor = pnlMCECompact.BackColor2 = SystemColors.Window;
                    pnlMCECompact.Invalidate();
                    break;
                case "FSP":
                    pnlFSP.BackColor = pnlFSP.BackColor2 = SystemColors.Window;
                    pnlFSP.Invalidate();
                    break;
                case "MCE LH":
                case "Regenerative":
                    pnlMCELH.BackColor = pnlMCELH.BackColor2 = SystemColors.Window;
                    pnlMCELH.Invalidate();
                    break;
                case MULTIDRIVE:
                    pnlMultiDrive.BackColor = pnlMultiDrive.BackColor2 = SystemColors.Window;
                    pnlMultiDrive.Invalidate();
                    break;
            }
        }

        /// <summary>
        /// Cick Event occured over Family IP21/IP21LHD/FSP/MCE Compact/MCELHD.
        /// </summary>
        /// <param name="sender">
        /// Sender object for the event.
        /// </param>
        /// <param name="e">
        /// Event data for the event.
        /// </param>
        private void ActionOnMouseClickOverFamily(object sender, EventArgs e)
        {

            ////Disables disabled reference to be selected
            EnableReferenceFiltering(true);
            // These hold the user's current filter choices; each is overwritten below before use,
            // and the power and voltage pairs carry two values each.
            string enteredItem = string.Empty;
            string[] enteredPowerItem = { string.Empty, string.Empty };
            string[] enteredVoltIem = { string.Empty, string.Empty };
            var enteredCurrentItem = string.Empty;
            string enteredIpItem = string.Empty;

            //Clears border from all the families.
            ClearBorderFromAllFamilies();

            // Checks which Radio Button sent the action.
            if (sender is Label)
            {
                // Unlike the mouse-leave handler, RadioButton senders are accepted here too; the
                // last matching type check wins, and an unknown sender leaves the item empty so no
                // switch case runs.
                enteredItem = (sender as Label)?.Tag?.ToString();
            }

            if (sender is RadioButton)
            {
                enteredItem = (sender as RadioButton)?.Tag?.ToString();
            }
            if (sender is Button)
            {
                enteredItem = (sender as Button)?.Tag?.ToString();
            }

            if (sender is Panel)
            {
                enteredItem = (sender as Panel)?.Tag?.ToString();
            }

            UpdateStandardButtonImage(FortisDtmKernelPanels.Properties.Resources.Topology);

            // Clears the filters of the previously selected family.
            if (!string.IsNullOrEmpty(m_SelectedFamily))
            {
                ClearAllFilters();
            }
            // The version choice is dropped before the voltage options are rebuilt for the new
            // family, so a firmware from the old family is not carried over.
            cmbBoxVersion.SelectedItem = null;
            PopulateVoltageOptionsBasedOnFamily(enteredItem);
            // The power, voltage, current and IP choices are read after the voltage list has been
            // rebuilt, so the voltage pair reflects the new family's options.
            enteredPowerItem = CheckForSelectionOfPower();

            //// Gets the voltage selected in dropdown box.
            enteredVoltIem =  CheckForSelectionOfVoltage();
            enteredCurrentItem = CheckForSelectionOfCurrent();
            enteredIpItem = CheckForSelectionOfIp();
            // Stored here so the next family click knows a family was active and clears its
            // filters first.
            m_SelectedFamily = enteredItem;
            // Turn on IP as default
            lblIP.Visible = true;
            cmbBoxIP.Visible = true;
            // Based on the current selection enableds the radio button control.
            switch (enteredItem)
            {
                // Each tag is mapped to the filter key SetFilterForFamily expects: "IP21" maps to
                // "Standard", "High Performance" to "MCECompact" and "Regenerative" to "MCELHD".
                // Each case checks its own radio button, unchecks the others and repaints its
                // tile.
                case "IP21":
                case "Standard":
                    SetFilterForFamily("Standard", enteredVoltIem[0], enteredVoltIem[1], enteredPowerItem[0], enteredPowerItem[1], enteredCurrentItem, enteredIpItem);
                    radioButtonStd.Checked = true;
                    rbAPMRegen.Checked = false;
                    radioButtonFSP.Checked = false;
                    rbAPMStandard.Checked = false;
                    radioBtnMCECompact.Checked = false;
                    radioBtnMCELH.Checked = false;
                    rbMultiDrive.Checked = false;
                    rbAPMLiquid.Checked = false;
                    rdBtnHP.Enabled = true;
                    rdBtnHP.Visible = true;
                    rdBtnKW.Visible = true;
                    rdBtnKW.Enabled = true;
                    pnlStdFly.Invalidate();
                    break;
                // "IP21 LHD" filters under the "IP21" key but leaves the MCE radio buttons and the
                // power unit controls as they were, and repaints the MCE Compact tile.
                case "IP21 LHD":
                    SetFilterForFamily("IP21", enteredVoltIem[0], enteredVoltIem[1], enteredPowerItem[0], enteredPowerItem[1], enteredCurrentItem, enteredIpItem);
                    radioButtonStd.Checked = false;
                    rbAPMRegen.Checked = false;
                    rbAPMStandard.Checked = false;
                    radioButtonFSP.Checked = false;
                    rbMultiDrive.Checked = false;
                    rbAPMLiquid.Checked = false;
                    pnlMCECompact.Invalidate();
                    break;
                // FSP shows both units but forces kW; ToggleDisplayKWtoHP is called with null
                // arguments so the shown power values follow the forced unit.
                case "FSP":
                    SetFilterForFamily("FSP", enteredVoltIem[0], enteredVoltIem[1], enteredPowerItem[0], enteredPowerItem[1], enteredCurrentItem, enteredIpItem);
                    radioButtonFSP.Checked = true;
                    rbAPMRegen.Checked = false;
                    radioButtonStd.Checked = false;
                    rbAPMStandard.Checked = false;
                    radioBtnMCECompact.Checked = false;
                    radioBtnMCELH.Checked = false;
                    rbMultiDrive.Checked = false;
                    rdBtnHP.Enabled = true;
                    rdBtnHP.Visible = true;
                    rdBtnKW.Visible = true;
                    rdBtnKW.Enabled = true;
                    rdBtnKW.Checked = true;
                    rbAPMLiquid.Checked = false;
                    ToggleDisplayKWtoHP(null, null);
                    pnlFSP.Invalidate();
                    break;
                // The HP button is hidden and disabled for this family, so kW is checked and the
                // display refreshed to avoid being left in HP.
                case "MCE Compact":
                case "High Performance":
                    SetFilterForFamily("MCECompact", enteredVoltIem[0], enteredVoltIem[1], enteredPowerItem[0], enteredPowerItem[1], enteredCurrentItem, enteredIpItem);
                    radioButtonStd.Checked = false;
                    rbAPMRegen.Checked = false;
                    radioBtnMCELH.Checked = false;
                    rbAPMStandard.Checked = false;
                    radioButtonFSP.Checked = false;
                    rdBtnKW.Visible = true;
                    rdBtnKW.Enabled = true;
                    radioBtnMCECompact.Checked = true;
                    rbMultiDrive.Checked = false;
                    rdBtnHP.Enabled =false;
                    rdBtnHP.Visible =false;
                    rdBtnKW.Checked = true;
                    rbAPMLiquid.Checked = false;
                    ToggleDisplayKWtoHP(null, null);
                    pnlMCECompact.Invalidate();
                    break;
                case "MCE LH":
                case "Regenerative":
                    SetFilterForFamily("MCELHD", enteredVoltIem[0], enteredVoltIem[1], enteredPowerItem[0], enteredPowerItem[1], enteredCurrentItem, enteredIpItem);
                    radioButtonStd.Checked = false;
                    rbAPMRegen.Checked = false;
                    radioBtnMCELH.Checked = true;
                    rbAPMStandard.Checked = false;
                    radioButtonFSP.Checked = false;
                    rdBtnKW.Visible = true;
                    rdBtnKW.Enabled = true;
                    radioBtnMCECompact.Checked = false;
                    rbMultiDrive.Checked = false;
                    rdBtnHP.Enabled =false;
                    rdBtnHP.Visible =false;
                    rdBtnKW.Checked = true;
                    rbAPMLiquid.Checked = false;
                    ToggleDisplayKWtoHP(null, null);
                    pnlMCELH.Invalidate();
                    break;
                case MULTIDRIVE:
                    SetFilterForFamily(MULTIDRIVE, enteredVoltIem[0], enteredVoltIem[1], enteredPowerItem[0], enteredPowerItem[1], enteredCurrentItem, enteredIpItem);
                    radioButtonStd.Checked = false;
                    rbAPMRegen.Checked = false;
                    radioBtnMCELH.Checked = false;
                    rbAPMStandard.Checked = false;
                    radioButtonFSP.Checked = false;
                    radioBtnMCECompact.Checked = false;
                    rbMultiDrive.Checked = true;
                    rdBtnHP.Enabled = false;
                    rdBtnKW.Visible = true;
                    rdBtnKW.Enabled = true;
                    rdBtnHP.Visible = false;
                    rdBtnKW.Checked = true;
                    rbAPMLiquid.Checked = false;
                    ToggleDisplayKWtoHP(null, null);
                    pnlMultiDrive.Invalidate();
                    break;
                // APM families pass an empty IP to the filter regardless of the IP combo, which
                // matches hiding the IP label and combo below.
                case "APM Standard":
                case "Standard APM Single Drive":
                    SetFilterForFamily(APMSTD, enteredVoltIem[0], enteredVoltIem[1], enteredPowerItem[0], enteredPowerItem[1], enteredCurrentItem, string.Empty);
                    rbAPMStandard.Checked = true;
                    rbAPMRegen.Checked = false;
                    radioButtonStd.Checked = false;
                    radioBtnMCELH.Checked = false;
                    radioButtonFSP.Checked = false;
                    radioBtnMCECompact.Checked = false;
                    rbMultiDrive.Checked = false;
                    rdBtnHP.Enabled = true;
                    rdBtnKW.Visible = true;
                    rdBtnKW.Enabled = true;
                    rdBtnHP.Visible = true;
                    rbAPMLiquid.Checked = false;
                    ToggleDisplayKWtoHP(null, null);
                    lblIP.Visible = false;
                    cmbBoxIP.Visible = false;
                    pnlAPMStandard.Invalidate();
                    break;
                case "APM Low Harmonic":
                case "APM Low Harmonic/Regen":
                    SetFilterForFamily(APMLH, enteredVoltIem[0], enteredVoltIem[1], enteredPowerItem[0], enteredPowerItem[1], enteredCurrentItem, string.Empty);
                    rbAPMRegen.Checked = true;
                    rbAPMStandard.Checked = false;
                    radioButtonStd.Checked = false;
                    radioBtnMCELH.Checked = false;
                    radioButtonFSP.Checked = false;
                    radioBtnMCECompact.Checked = false;
                    rbMultiDrive.Checked = false;
                    rdBtnHP.Enabled = true;
                    rdBtnKW.Visible = true;
                    rdBtnKW.Enabled = true;
                    rdBtnHP.Visible = true;
                    ToggleDisplayKWtoHP(null, null);
                    lblIP.Visible = false;
                    cmbBoxIP.Visible = false;
                    rbAPMLiquid.Checked = false;
                    pnlAPMLowHarmonic.Invalidate();
                    break;
                case APMLSTD:
                    SetFilterForFamily(APMLSTD, enteredVoltIem[0], enteredVoltIem[1], enteredPowerItem[0], enteredPowerItem[1], enteredCurrentItem, string.Empty);
                    rbAPMLiquid.Checked = true;
                    rbAPMRegen.Checked = false;
                    rbAPMStandard.Checked = false;
                    radioButtonStd.Checked = false;
                    radioBtnMCELH.Checked = false;
                    radioButtonFSP.Checked = false;
                    radioBtnMCECompact.Checked = false;
                    rbMultiDrive.Checked = false;
                    rdBtnHP.Enabled = true;
                    rdBtnKW.Visible = true;
                    rdBtnKW.Enabled = true;
                    rdBtnHP.Visible = true;
                    ToggleDisplayKWtoHP(null, null);
                    lblIP.Visible = false;
                    cmbBoxIP.Visible = false;
                    pnlAPMLC.Invalidate();
                    break;
            }

            //// Change (add/delete) the item from dropdown based on different family.
            ChangeComboItems(COMBO_OPTION_BOARD1, optionBoard1List);
            ChangeComboItems(COMBO_OPTION_BOARD2, optionBoard2List);
            ChangeComboItems(COMBO_OPTION_BOARD3, optionBoard3List);
        }

        /// <summary>
        /// Mouse event
        /// </summary>
        /// <param name="sender">This contains all the information related to the sender object</param>
        /// <param name="e">Event mouse argument containing all details about the event.</param>
        private void ActionOnMouseClickOverFamily(object sender, MouseEventArgs e)
        {
            // The cast chooses the EventArgs overload; without it, MouseEventArgs would bind this
            // same overload again and the call would recurse without end.
            ActionOnMouseClickOverFamily(sender, (EventArgs)e);
        }

        /// <summary>
        /// Checks for selection of Firmware and if nothing gets selected returns an empty string.
        /// </summary>
        /// <returns>Selected firmware</returns>
        private string CheckForSelectionOfFirmware()
        {
            // An empty string, not null, comes back when nothing is selected, which is what the
            // IsNullOrEmpty checks in callers expect.
            var returnValue = string.Empty;
            if (cmbBoxVersion.SelectedItem != null)
            {
                returnValue = cmbBoxVersion.SelectedItem?.ToString();
            }

            return returnValue;
        }

        /// <summary>
        /// Check if the firmware version supports Option Card Slot A V2 i.e Profinet V2
        /// </summary>
        /// <param name="firmwareVersion">Selected firmware version</param>
        /// <returns>True if firmware is 3.9 or above else false</returns>
        private bool IsProfinetV2SupportedFirmware(string firmwareVersion)
        {
            try
            {
                // Length must exceed 3 so Substring(1, 3) fits; "V3.8" gives 3.8 and returns
                // false, "V4.0" gives 4.0 and returns true.
                if (firmwareVersion != null && firmwareVersion.Length > 3)
                {
                    var firmwareVersionNumber =
                        Convert.ToDecimal(firmwareVersion?.Substring(1, 3), CultureInfo.InvariantCulture);
                    if (firmwareVersionNumber >= 3.9m)
                    {
                        return true;
                    }
                }
            }
            catch (Exception exception)
            {
                // A text that does not parse as a decimal is logged to the console and treated as
                // not supporting Profinet V2.
                Console.WriteLine(exception);
            }

            return false;
        }

        /// <summary>
        /// This method is to reset the combo boxes to none
        /// </summary>
        private void ResetComboBoxOptionBoards()
        {
            // Each board is set to the None item, which clears the option choice without emptying
            // the list.
            if (comboBoxOptionBoard1 != null)
            {
                comboBoxOptionBoard1.SelectedItem = None;
            }
            if (comboBoxOptionBoard2 != null)
            {
                comboBoxOptionBoard2.SelectedItem = None;
            }
            if (comboBoxOptionBoard3 != null)
            {
                comboBoxOptionBoard3.SelectedItem = None;
            }
        }
       
        /// <summary>
        /// Resets all selections of the topology view and repopulates the references
        /// for the selected family.
        /// </summary>
        /// <param name="sender">Object that fired the event</param>
        /// <param name="e">Event Args</param> 
        private void ClickOnResetButton(object sender, EventArgs e)
        {
            ////Disables disabled reference to be selected
            EnableReferenceFiltering(true);

            // Calls the method to reset the reference to null.
            SetReferenceSelection(string.Empty);
            // The star strings are placeholders shown while no reference is chosen.
            lblReferencePowerSelection.Text = "***";
            lblReferenceVoltageSelection.Text = "**";

            ResetComboBoxOptionBoards();
            // In create mode the family picture and the standard family button go back to their
            // default state.
            if (IsCreateModeActivated)
            {
                UpdateStandardButtonImage(FortisDtmKernelPanels.Properties.Resources.Topology);
                radioButtonStd.Checked = false;
            }
            
            // Power, current and IP are cleared and kW forced, so the values read just below are
            // the ones left after the reset.
            ClearAllVoltageSelections();

            // CCB - all drop down should be reset with reference values
            cmbBoxPower.SelectedItem = null;
            cmbBoxCurrent.SelectedItem = null;
            cmbBoxIP.SelectedItem = null;

            rdBtnKW.Checked = true;
            rdBtnKW.Visible = true;
            rdBtnKW.Enabled = true;
            ToggleDisplayKWtoHP(null, null);

            // Getting only the Family i.e Standard/IP/FSP etc.
            string familyItem = CheckForSelectionOfFamily();
            string[] familyRefPowerItems = CheckForSelectionOfPower();

            string ipRefItem = CheckForSelectionOfIp();
            var currentRefItem = CheckForSelectionOfCurrent();

            // In this mode the firmware cannot be changed, so an empty firmware choice falls back
            // to the last saved version and is written back to the selector.
            if (!IsCreateModeActivated)
            {
                var campList = new List<ReferenceInfo>();
                var firmwareItem = CheckForSelectionOfFirmware();

                //// This is required in designmode where changing the firmware is not allowed also so resetting the firmware always back to last selection
                if (string.IsNullOrEmpty(firmwareItem))
                {
                    firmwareItem = _lastSelectedData.Version;
                    SetFirmwareVersionOnLastSelection(firmwareItem);
                }

                // References are rebuilt only when both family and firmware are known; otherwise
                // the lists are left as the clearing left them.
                if (!string.IsNullOrEmpty(familyItem) && !string.IsNullOrEmpty(firmwareItem))
                {
                    // A shadow reference changes the family image and is passed on so
                    // SetReferencesBasedOnFirmware can take it into account.
                    var shadowCheck = IsLastSelectedShadowReference();
                    if (shadowCheck)
                    {
                        UpdateStandardButtonImage(FortisDtmKernelPanels.Properties.Resources.ATV9xx_Shadow_Small);
                    }
                    campList = referenceFilterUtility.SetReferencesBasedOnFirmware(familyItem, firmwareItem, string.Empty, string.Empty, familyRefPowerItems[0], familyRefPowerItems[1], string.Empty, string.Empty, shadowCheck);

                    // OK is disabled at once because the reset removes any chosen reference.
                    _fortisTopologyHmiPresenter?.SendSetInfoRequest(CREATE_TOPOLOGY_BTN_MANAGEMENT, false);
                    if (campList != null)
                    {
                        // The reference, power, current and IP lists are all rebuilt from the same
                        // filtered list, then the selection is cleared again so no reference stays
                        // chosen after the refill.
                        PopulateReferencesBasedOnFilteredList(campList);
                        PopulatePowerOptionsBasedOnReference(campList, familyRefPowerItems[0], familyRefPowerItems[1]);
                        PopulateCurrentOptionsBasedOnReference(campList, currentRefItem);
                        PopulateIpOptionsBasedOnReference(campList, ipRefItem);

                        SetReferenceSelection(string.Empty);
                        UpdateReferenceSelectionBasedOnPower(familyRefPowerItems[0], familyRefPowerItems[1]);
                        UpdateReferenceSelectionBasedOnVoltage(string.Empty);
                        ManageVisibilityOfReferenceSelectionLabels(true);

                    }

                    // This runs even when the filtered list is null.
                    CheckForSingleReference();
                }
            }
            else
            {
                // In create mode the firmware is cleared too; only the power and IP choices are
                // kept when the family filter is applied again.
                cmbBoxVersion.SelectedItem = null;
                if (!string.IsNullOrEmpty(familyItem))
                {
                    SetFilterForFamily(familyItem, string.Empty, string.Empty, familyRefPowerItems[0], familyRefPowerItems[1], string.Empty, ipRefItem);
                }
                else
                {
                    // This is reached only for an empty family text; a null family skips both
                    // branches and leaves the lists alone.
                    if (familyItem == string.Empty)
                    {
                        PopulateReferenceDependancies("All");
                    }
                }
            }

            // OK stays disabled after any reset path until a reference is picked again.
            _fortisTopologyHmiPresenter?.SendSetInfoRequest(CREATE_TOPOLOGY_BTN_MANAGEMENT, false);
        }


        /// <summary>
        /// Updates the item slots int the option board list
        /// </summary>
        /// <param name="comboBox">Contains the details about the updated combo box</param>
        private void UpdateOptionBoardSlotList(ComboBox comboBox)
        {
            // The partner board is board 2 for board 1 and board 1 for boards 2 and 3, so boards 2
            // and 3 both leave out board 1's choice.
            ComboBox choppedComboBox = comboBox == comboBoxOptionBoard1 ? comboBoxOptionBoard2 : comboBoxOptionBoard1;
            // The list is refilled in place so the combo's data source stays the same object; the
            // CurrencyManager refresh below makes the combo show the new contents.
            var tempListItems = comboBox.DataSource as List<string>;
            // The shown text is saved before the list is cleared so the same choice can be
            // restored if it survives the rebuild.
            var selectedItem = comboBox.Text;

            ////// Getting the binding context for the combo box items.
            var cm = comboBox.BindingContext[tempListItems] as CurrencyManager;

            // Getting only the Family i.e Standard/IP/FSP etc.
            string familyItem = CheckForSelectionOfFamily();
            string firmwareItem = CheckForSelectionOfFirmware();
            tempListItems?.Clear();

            // With no family chosen, board 1 offers only None.
            if (comboBox == comboBoxOptionBoard1 && string.IsNullOrEmpty(familyItem))
            {
                tempListItems?.Add(None);
            }
            else if (comboBox == comboBoxOptionBoard1)
            {
                foreach (var opt in optionBoard1List)
                {
                    // The invariant empty item of the master list is never shown.
                    if (opt.ToString() != INVARIANT_EMPTY_ITEM)
                    {
                        tempListItems?.Add(opt.ToString());
                    }
                }

                //// Sets the Options as per CCB release note 
                if (!string.IsNullOrEmpty(cmbBoxVersion.Text))
                {
                    // The version is matched by substring, so a version text containing "1.1" to
                    // "1.7" removes the items of the V18 list, unless the reference list contains
                    // a shadow reference.
                    if (cmbBoxVersion.Text.Contains("1.1") || cmbBoxVersion.Text.Contains("1.2") || cmbBoxVersion.Text.Contains("1.3") || cmbBoxVersion.Text.Contains("1.4") || cmbBoxVersion.Text.Contains("1.5") || cmbBoxVersion.Text.Contains("1.6") || cmbBoxVersion.Text.Contains("1.7"))
                    {
                        if (!IsReferenceListContainsShadowReference())
                        {
                            foreach (var opt in optionBoard1ListNotAllowedInLowerVersionsV18)
                            {
                                if (tempListItems != null && tempListItems.Contains(opt))
                                {
                                    tempListItems.Remove(opt);
                                }
                            }
                        }
                    }
                }

                // When IsBrivoliaModuletobeDisplayed returns false for the version text, the items
                // of the V38 list are removed as well.
                if (!IsBrivoliaModuletobeDisplayed(cmbBoxVersion.Text))
                {
                    foreach (var opt in optionBoard1ListNotAllowedInLowerVersionsV38)
                    {
                        if (tempListItems != null && tempListItems.Contains(opt))
                        {
                            tempListItems.Remove(opt);
                        }
                    }
                }
                
                if(tempListItems != null){
                    ////Based on the selected firmware version it will update the Slot-A accordingly 
                    SetProfinetV2ForSlotA(tempListItems);
                }
            }
            else if (comboBox == comboBoxOptionBoard2)
            {
                // Board 2 drops its own item lists for versions containing "1.1" or "1.2", and
                // keeps them when the reference list contains a shadow reference.
                foreach (var opt in optionBoard2List)
                {
                    if (opt.ToString() != INVARIANT_EMPTY_ITEM)
                    {
                        tempListItems?.Add(opt.ToString());
                    }
                }

                //// Sets the Option2 Option as per CCB release note for version V1.* 
                if (cmbBoxVersion.Text.Contains("1.1") && !IsReferenceListContainsShadowReference())
                {
                    foreach (var opt in optionBoard2ListNotAllowedInV1)
                    {
                        if (tempListItems != null && tempListItems.Contains(opt))
                        {
                            tempListItems.Remove(opt);
                        }
                    }
                }

                if (cmbBoxVersion.Text.Contains("1.2") && !IsReferenceListContainsShadowReference())
                {
                    foreach (var opt in optionBoard2ListNotAllowedInV2)
                    {
                        if (tempListItems != null && tempListItems.Contains(opt))
                        {
                            tempListItems.Remove(opt);
                        }
                    }
                }

            }
            else if (comboBox == comboBoxOptionBoard3)
            {
                foreach (var opt in optionBoard3List)
                {
                    if (opt.ToString() != INVARIANT_EMPTY_ITEM)
                    {
                        tempListItems?.Add(opt.ToString());
                    }
                }

                ////Safety module is not supported for the Versions below V2.1.
                if (!string.IsNullOrEmpty(cmbBoxVersion.Text) && !IsSafetySupportedFirmware(cmbBoxVersion.Text))
                { 
                    // When a version is set but does not support safety, the safety items are
                    // removed and board 3 and its label are hidden; UpdateComboBox3Visibility can
                    // later set visibility again.
                    foreach (var opt in optionBoard3ListNotAllowedInVersionsBelowV21)
                    {
                        if (tempListItems != null && tempListItems.Contains(opt))
                        {
                            tempListItems.Remove(opt);
                        }
                    }
                    comboBoxOptionBoard3.Visible = lblOptionBoard3.Visible = false;
                }

                //// Based on Reference Power and Voltage Rating to support HW Safety
                if (IsSafetySupportedFirmware(firmwareItem) && !CheckIfHardwiredSafetyAllowedReference(familyItem))
                {
                    if (tempListItems != null && tempListItems.Contains(SafetyModule))
                    {
                        tempListItems.Remove(SafetyModule);
                    }
                }

                //// Based on Reference Power and Voltage Rating to support CIP Safety
                if (IsSafetySupportedFirmware(firmwareItem) && !CheckIfCipSafetyAllowedReference(familyItem))
                {
                    if (tempListItems != null && tempListItems.Contains(CIPSafety))
                    {
                        tempListItems.Remove(CIPSafety);
                    }
                }

                ////Based on the selected firmware version and requirement for profisafe in safety module. it will be enabled
                if (IsProfisafeSupported(firmwareItem))
                {                    
                    if (!tempListItems.Contains(Profisafe))                      
                    {
                        tempListItems.Add(Profisafe);
                        SortOptionBoardValues(tempListItems);
                    }
                }
                else
                {
                    tempListItems.Remove(Profisafe);
                }
            }

            // The item chosen on the partner board is removed so the same option cannot be picked
            // on both boards; None is never removed this way.
            if (choppedComboBox.Text != None && tempListItems != null && tempListItems.Contains(choppedComboBox.Text))
            {
                tempListItems.Remove(choppedComboBox.Text);
            }
            ////<region> For Binding the source to the combo boxes

            cm?.Refresh();
            if (cm != null && tempListItems != null)
            {
                // If the saved choice is gone, the position moves to None; otherwise it returns to
                // the saved choice.
                if (-1 == tempListItems.IndexOf(selectedItem))
                {
                    cm.Position = tempListItems.IndexOf(None); // used for setting NONE after changing to bypass which contains certain option(s)
                }
                else
                {
                    if (tempListItems.Contains(selectedItem))
                    {
                        cm.Position = tempListItems.IndexOf(selectedItem);
                    }
                }
            }

            ////</region>
            ManageOkButtonBasedOnOptionBoard();
        }

       
        /// <summary>
        /// Checks whether the selected firmware no longer requires the slot C validation.
        /// </summary>
        /// <returns>True if the selected firmware is at or above the version without slot C validation.</returns>
        private bool IsSlotCValidationNotRequired()
        {
            // Stays false when no firmware is chosen, the text is three characters or fewer, or
            // parsing fails.
            var received = false;

            try
            {
                var versionFirmware = CheckForSelectionOfFirmware();
                if (versionFirmware != null && versionFirmware.Length > 3)
                {
                    // The same three-character parse as the other firmware checks, compared with
                    // SlotCValidationNotRequiredFrom cast to decimal.
                    if (Convert.ToDecimal(versionFirmware?.Substring(1, 3), CultureInfo.InvariantCulture) >= (decimal)SlotCValidationNotRequiredFrom)
                    {
                        received = true;
                    }
                }
            }
            catch (Exception)
            {
            }

            return received;
        }

        /// <summary>
        /// Shows option board 3 only if the selected firmware supports safety or Profinet V2,
        /// the chosen reference is not a shadow reference and the board offers more than none.
        /// </summary>
        private void UpdateComboBox3Visibility()
        {
            // The firmware test only sets the first result; the two checks after it can only hide
            // the board, so a shadow reference or a list holding just None always hides it.
            if (IsSafetySupportedFirmware(cmbBoxVersion.Text)
                || IsProfinetV2SupportedFirmware(cmbBoxVersion.Text))
            {
                comboBoxOptionBoard3.Visible =
                        lblOptionBoard3.Visible = true;
            }
            else
            {
                comboBoxOptionBoard3.Visible =
                        lblOptionBoard3.Visible = false;
            }

            if (chosenReference?.Reference!= null && chosenReference.Reference.StartsWith(ShadowReferencePrefix))
            {
                comboBoxOptionBoard3.Visible =
                        lblOptionBoard3.Visible = false;             
            }

            if (comboBoxOptionBoard3.Items.Count == 1 && comboBoxOptionBoard3.Items[0].ToString() == None)
            {
                comboBoxOptionBoard3.Visible =
                        lblOptionBoard3.Visible = false;
            }
        }

        /// <summary>
        /// Enables the OK button when a reference is chosen from the list, unless the option boards
        /// of the last selected reference are unchanged.
        /// </summary>
        private void ManageOkButtonBasedOnOptionBoard()
        {
            // With saved data, OK is enabled only when a reference is chosen and at least one
            // board differs; for example saved boards A, B, C with current A, B, C keep it
            // disabled. A null saved board counts as changed.
            var enableOkButton = false;
            if (_lastSelectedData?.Reference != null)
            {
                var optionBoardsUnchanged = _lastSelectedData?.OptionBoard1 != null
                    && _lastSelectedData.OptionBoard1.Equals(comboBoxOptionBoard1?.SelectedItem?.ToString())
                    && _lastSelectedData.OptionBoard2 != null
                    && _lastSelectedData.OptionBoard2.Equals(comboBoxOptionBoard2?.SelectedItem?.ToString())
                    && _lastSelectedData.OptionBoard3 != null
                    && _lastSelectedData.OptionBoard3.Equals(comboBoxOptionBoard3?.SelectedItem?.ToString());

                if (!optionBoardsUnchanged && IsReferenceChosenFromList())
                {
                    enableOkButton = true;
                }
            }
            else if (IsReferenceChosenFromList())
            {
                enableOkButton = true;
            }

            _fortisTopologyHmiPresenter?.SendSetInfoRequest(CREATE_TOPOLOGY_BTN_MANAGEMENT, enableOkButton);
        }

        /// <summary>
        /// Checks whether a reference has been searched and chosen from the reference list.
        /// </summary>
        /// <returns>True if a reference is chosen else false</returns>
        private bool IsReferenceChosenFromList()
        {
            // All four must hold: search text entered, a non-empty chosen reference and a selected
            // list row.
            return txtBoxSearch.Text != string.Empty
                && chosenReference?.Reference != null
                && chosenReference.Reference != string.Empty
                && lstBox.SelectedIndex != -1;
        }

        /// <summary>
        /// Safety is accepted for exactly 2.1 or for 4.3 and above, read from the three characters
        /// after the first one; "V2.1" and "V4.3" give true, "V3.0" and "V2.2" give false, and a
        /// parse error gives false.
        /// </summary>
        private bool IsSafetySupportedFirmware(string firmwareVersion)
        {
            try
            {
                
                    if (firmwareVersion != null && firmwareVersion.Length > 3)
                    {
                        var firmwareVersionNumber =
                            Convert.ToDecimal(firmwareVersion?.Substring(1, 3), CultureInfo.InvariantCulture);
                        if (firmwareVersionNumber == 2.1m || firmwareVersionNumber >= 4.3m)
                        {
                            return true;
                        }
                    }
            }
            catch (Exception)
            {
            }

            return false;
        }
        /// <summary>
        /// This method checks option Board3 value as PROFISAVE to support / not.
        /// Profisafe is supported from firmware 4.3 with Profinet V2 in slot A, for the references listed as Profisafe references.
        /// </summary>
        /// <param name="firmwareVersion">Selected firmware version</param>
        /// <returns>True if Profisafe is supported else false</returns>
        private bool IsProfisafeSupported(string firmwareVersion)
        {
            try
            {
                if (firmwareVersion != null && firmwareVersion.Length > 3)
                {
                    // The Profisafe reference list comes from the presenter; the chosen reference
                    // must be in it, board 1 must hold Profinet V2 and the version must be 4.3 or
                    // above.
                    var profisafereferencelist = new List<string>();
                    profisafereferencelist = (List<string>)(_fortisTopologyHmiPresenter?.SendGetInfoRequest(GET_PROFISAFEREFERENCE_LIST));
                    string selectedReferenceData = chosenReference?.Reference;
                    bool isReferencePresent = (selectedReferenceData != null && (profisafereferencelist.Count > 0) && profisafereferencelist.Contains(selectedReferenceData));
                    decimal firmwareVersionNumber = Convert.ToDecimal(firmwareVersion.Substring(1, 3), CultureInfo.InvariantCulture);
                    
                    if (((comboBoxOptionBoard1.SelectedItem.ToString().Equals(ProfinetV2) && firmwareVersionNumber >= 4.3m)) && isReferencePresent == true)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// On the selection of all the option board combo index changed will generate event.
        /// This will change the view of all option board combobox on selection
        /// 
        /// The Scenario will be :
        /// for e.g. for option board 1 if Comm EtherNet is selected then the option board 2 and 3
        /// will update the list item to contain all the value except the ethernet. Same will happen 
        /// for all 3 option board items.
        /// </summary>
        /// <param name="sender">The object that fired the event.</param>
        /// <param name="e">Event parameters</param>
        private void OnComboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
                // Order matters: board 2 is rebuilt from board 1's choice, then board 1 from board
                // 2's, and board 3 last so its Profisafe check sees board 1's final choice.
                // Visibility of board 3 is decided only after its list is complete.
                UpdateOptionBoardSlotList(comboBoxOptionBoard2);
                UpdateOptionBoardSlotList(comboBoxOptionBoard1);
                UpdateOptionBoardSlotList(comboBoxOptionBoard3);
                UpdateComboBox3Visibility();


            // Runs after all three boards are settled so it sees their final choices.
            CheckIfModifyTopologyCreationForNewModule();
        }

        /// <summary>
        /// Validate all fields and verify the selected reference is valid.
        /// If not display error messages allowing to perform corrective actions
        /// </summary>
        /// <returns>True if a reference is selected else shows error message and return false </returns>
        protected override bool ValidateDialog()
        {
            bool valid = true;
            // When the module changed, a downgrade is pending or a partial factory message is due,
            // the presenter is asked to confirm with moduleModified; a false answer blocks the
            // dialog.
            if (moduleModified || ShowDowngradeTopoMsg || showPartialFactoryMsg)
            {
                if (!(bool)_fortisTopologyHmiPresenter.SendSetInfoRequest(PARTIAL_FACTORY_SETTINGS_MSG, moduleModified))
                {
                    valid = false;
                }
                else
                {
                    // A confirmed answer clears the module, firmware and downgrade flags so the
                    // question is not asked again.
                    moduleModified = false;
                    firmwareModified = false;
                    ShowDowngradeTopoMsg = false;
                }
            }
            
                // Base validation runs only when the confirmation passed, because && stops on
                // false.
                return (valid && base.ValidateDialog());
        }

        /// <summary>
        /// This method gets invoked on clicking of the topology button.
        /// </summary>
        protected override void ClickingButtonOK()
        {
            var returnData = new SelectedReferenceData();
            var family = CheckForSelectionOfFamily();
            returnData.Family = family;
            // Reference stays unset when no reference is chosen.
            if (chosenReference != null)
            {
                returnData.Reference = chosenReference.Reference;
            }
            
            if (cmbBoxVersion.SelectedItem != null)
            {
                // A shadow reference, or no reference at all, gets "_Shadow" appended to the
                // version text.
                if (chosenReference?.Reference != null && !chosenReference.Reference.StartsWith(ShadowReferencePrefix))
                {
                    returnData.Version = cmbBoxVersion.SelectedItem?.ToString();
                }
                else
                {
                    returnData.Version = $"{cmbBoxVersion.SelectedItem}_Shadow";
                }
                
            }
            
            var volt = CheckForSelectionOfVoltage();
            // The voltage is sent as "first/second" only when the voltage check returns exactly
            // two parts.
            if (volt.Length == 2)
            {
                returnData.Voltage = volt[0] + "/" + volt[1];
            }

            // Standard power is sent as "shown value/converted value", with its own conversion for
            // the "500...690V" range; in HP mode a "600V" reference sends HP alone. For example kW
            // "5.5" becomes "5.5/" followed by TogglekWtoHp("5.5").
            if (family.Equals("Standard"))
            {
                if (rdBtnKW.Checked)
                {
                    if (chosenReference != null)
                    {
                        if (chosenReference.ThreePhase.Equals("500...690V"))
                        {
                            returnData.Power = chosenReference.Power + "/" +
                                               referenceFilterUtility.TogglekWtoHp690V(chosenReference.Power);
                        }
                        else
                        {
                            returnData.Power = chosenReference.Power + "/" +
                                               referenceFilterUtility.TogglekWtoHp(chosenReference.Power);
                        }
                    }
                }
                else if (rdBtnHP.Checked)
                {
                    if (chosenReference != null)
                    {
                        if (chosenReference.ThreePhase.Equals("600V"))
                        {
                            returnData.Power = chosenReference.HP;
                        }
                        else if (chosenReference.ThreePhase.Equals("500...690V"))
                        {
                            returnData.Power = chosenReference.HP + "/" +
                                               referenceFilterUtility.ToggleHPtokW690V(chosenReference.HP);
                        }
                        else
                        {
                            returnData.Power = chosenReference.HP + "/" +
                                               referenceFilterUtility.ToggleHPtokW(chosenReference.HP);
                        }
                    }
                }
            }
            else
            {
                ////For APM Standard and APM Low Harmonic
                if ((family.Equals(APMSTD) || family.Equals(APMLH) || family.Equals(APMLSTD)) && (chosenReference != null))
                {
                    if (rdBtnKW.Checked)
                    {
                        if (!string.IsNullOrEmpty(chosenReference.HP))
                        {
                            returnData.Power = chosenReference.Power + "/" + referenceFilterUtility.TogglekWtoHp(chosenReference.Power);
                        }
                        else
                        {
                            returnData.Power = chosenReference.Power;
                        }
                    }
                    else if (rdBtnHP.Checked)
                    {
                        if (!string.IsNullOrEmpty(chosenReference.Power))
                        {
                            returnData.Power = chosenReference.HP + "/" + referenceFilterUtility.ToggleHPtokW(chosenReference.HP);
                        }
                        else
                        {
                            returnData.Power = chosenReference.HP;
                        }
                    }
                }
                else
                {
                    // Other families send kW alone, but HP with its kW conversion.
                    if (rdBtnKW.Checked)
                    {
                        if (chosenReference != null)
                        {
                            returnData.Power = chosenReference.Power;
                        }
                    }
                    else if (rdBtnHP.Checked)
                    {
                        if (chosenReference != null)
                        {
                            returnData.Power = chosenReference.HP + "/" + referenceFilterUtility.ToggleHPtokW(chosenReference.HP);
                        }
                    }
                }
            }

            // Current and IP come straight from the chosen reference and are null when none is
            // chosen.
            returnData.Current = chosenReference?.Current;
            returnData.IP = chosenReference?.IP;

            returnData.DeviceName = txtBoxDeviceName.Text;
            // The family keys match those used by SetFilterForFamily; Standard and APM Liquid use
            // fixed text, the others use the Tag of their radio button, and an unknown family
            // gives an empty type.
            switch (CheckForSelectionOfFamily())
            {
                case "Standard":
                    returnData.HardwareType = "Standard Drive Wall Mounting";
                    break;
                case "FSP":
                    returnData.HardwareType = radioButtonFSP.Tag.ToString();
                    break;
                case "MCECompact":
                    returnData.HardwareType = radioBtnMCECompact.Tag.ToString();
                    break;
                case "MCELHD":
                    returnData.HardwareType = radioBtnMCELH.Tag.ToString();
                    break;
                case MULTIDRIVE:
                    returnData.HardwareType = rbMultiDrive.Tag.ToString();
                    break;
                case APMSTD:
                    returnData.HardwareType = rbAPMStandard.Tag.ToString();
                    break;
                case APMLH:
                    returnData.HardwareType = rbAPMRegen.Tag.ToString();
                    break;
                case APMLSTD:
                    returnData.HardwareType = "APM Liquid";
                    break;
                default:
                    returnData.HardwareType = string.Empty;
                    break;
            }
            // Boards are set only when something is selected, so unselected boards keep the
            // defaults of SelectedReferenceData.
            if (comboBoxOptionBoard1?.SelectedItem != null)
            {
                returnData.OptionBoard1 = comboBoxOptionBoard1?.SelectedItem?.ToString();
            }

            if (comboBoxOptionBoard2?.SelectedItem != null)
            {
                returnData.OptionBoard2 = comboBoxOptionBoard2?.SelectedItem?.ToString();
            }

            if (comboBoxOptionBoard3?.SelectedItem != null)
            {
                returnData.OptionBoard3 = comboBoxOptionBoard3?.SelectedItem?.ToString();
            }

            // The model update is sent first, then board 3's visibility so the presenter knows
            // whether slot 3 was offered.
            _fortisTopologyHmiPresenter?.SendSetInfoRequest(UPDATE_VALUE_TO_MODEL, returnData);

            _fortisTopologyHmiPresenter?.SendSetInfoRequest("OB3_Slot_Visible", comboBoxOptionBoard3?.Visible);
        }
    }
}
