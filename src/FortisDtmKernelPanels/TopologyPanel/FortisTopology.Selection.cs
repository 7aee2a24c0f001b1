/*
 * Keeps the topology panel's drive-selection controls consistent with each other and with a chosen
 * reference. ChangeComboItems rebuilds the three option-board drop-downs in place. Each slot is
 * filtered by the other slot's text, by the family read back from the radio buttons and by the
 * firmware, and every supplied value is recorded in optionBoard1List, optionBoard2List or
 * optionBoard3List. The CheckForSelectionOf helpers turn radio and combo state into plain strings,
 * while BackPopulateFamilyAndVoltage and ManageHpRadioButton push a ReferenceInfo back into those
 * controls. BackPopulateFamilyAndVoltage stores the voltage in _cipVoltageCheck, which
 * CheckIfCipSafetyAllowedReference reads, so back-population has to come before slot 3 is rebuilt
 * for that voltage to count.
 */
using CommonDtmPanels;
using GUILibrary.Controls.WindowsForms;
using GUILibrary.Controls.WindowsForms.CollapsablePanel;
using HMIDeviceLibrary.TopologyPanel;
using KernelInterfaces;
using K2Dtm.Common.TopologyDataModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using DataTable = System.Data.DataTable;
using DialogResult = System.Windows.Forms.DialogResult;
using DataRow = System.Data.DataRow;
using Label = System.Windows.Forms.Label;
using Microsoft.VisualBasic.PowerPacks;
using UIMessagesLibrary;
using GUIDeviceLibrary;
using FortisDtmKernelPanels.TopologyPanel;

namespace FortisDtmKernelPanels.TopologyPanel
{
    /// <summary>
    /// Represents form for displaying the panel Topology
    /// </summary>
    public partial class FortisTopology : TopologyHMIPanel
    {
        /// <summary>
        /// Updates a combo box for Communication Modules
        /// </summary>
        /// <param name="comboId">Contains for combo box items</param>
        public void ChangeComboItems(string comboId, List<string> values)
        {
            bool isHandleCreated = (IsHandleCreated);

            // Calls from a worker thread are queued onto the UI thread with BeginInvoke, which
            // does not wait, so the caller returns before the drop-down changes. The queued call
            // re-enters this method and takes the else branch.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(delegate
                {
                    ChangeComboItems(comboId, values);
                }));
            }
            else
            {
                // The caller's list is changed in place. Removing the first None and re-adding it
                // when no other None is left moves it to the end, or appends it if it was absent,
                // so ["A","None","B"] becomes ["A","B","None"].
                if (values != null)
                    values.Remove(None);
                if (values != null && !values.Contains(None))
                {
                    values.Add(None);
                }
                // Read once for all three slots. It is empty when no family radio button is
                // checked, and an empty family stops slots 1 and 3 from receiving anything but
                // None.
                string selectedFamily = CheckForSelectionOfFamily();

                switch (comboId)
                {
                    //Add option boards
                    case COMBO_OPTION_BOARD1:
                        {
                            // The bound List<string> is rebuilt in place rather than replaced, so
                            // the combo text is captured first. The CurrencyManager for that same
                            // list is fetched to push the rebuilt contents to the control, since a
                            // plain List<T> raises no change notifications.
                            var list = comboBoxOptionBoard1.DataSource as List<string>;
                            var oldSelectedValue = comboBoxOptionBoard1.Text;
                            CurrencyManager currencyManager = comboBoxOptionBoard1.BindingContext[list] as CurrencyManager;
                            // If DataSource is not a List<string>, list is null and the drop-down
                            // stays as it was, although optionBoard1List is still filled below.
                            list?.Clear();
                            if (values != null)
                            {
                                // Sorting here puts None last, so it is the last entry added to
                                // the drop-down.
                                SortOptionBoardValues(values);

                                foreach (var value in values)
                                {
                                    // None is offered even when no family is selected.
                                    if (value == None)
                                    {
                                        if (list != null && !list.Contains(value))
                                        {
                                            list.Add(value);
                                        }
                                    }

                                    // A board currently shown in slot 2 is left out of slot 1, so
                                    // if slot 2 shows "X", "X" is skipped here. Values equal to
                                    // INVARIANT_EMPTY_ITEM are also skipped by this check.
                                    if ((value != INVARIANT_EMPTY_ITEM) &&
                                        !string.IsNullOrEmpty(selectedFamily) &&
                                       !comboBoxOptionBoard2.Text.Equals(value))
                                    {
                                        if (list != null && !list.Contains(value))
                                        {
                                            list.Add(value);
                                        }
                                    }
                                    // optionBoard1List gathers every supplied value, whether
                                    // filtered out or not, and nothing here clears it, so it grows
                                    // across calls.
                                    if (!optionBoard1List.Contains(value))
                                    {
                                        optionBoard1List.Add(value);
                                    }
                                }
                                // The literal board name goes only into optionBoard1List, not into
                                // the drop-down. It is placed just before the CANopen Daisy Chain
                                // entry, or at index 0 when that entry is absent, and the Contains
                                // check keeps it from being inserted twice.
                                if (optionBoard1List != null && !optionBoard1List.Contains("ATV dPAC (VW3A3530D)"))
                                {
                                    int insertIndex = optionBoard1List.IndexOf("CANopen Daisy Chain (VW3A3608)");
                                    insertIndex = (insertIndex == -1) ? 0 : insertIndex;
                                    optionBoard1List.Insert(insertIndex, "ATV dPAC (VW3A3530D)");
                                }
                            }
                            // SetProfinetV2ForSlotA receives the rebuilt list before the refresh,
                            // so whatever it changes is shown in the same update.
                            if (list != null) SetProfinetV2ForSlotA(list);
                            currencyManager?.Refresh();
                            // The previous selection is restored only when the rebuilt list still
                            // holds that text; otherwise the position is left where Refresh puts
                            // it.
                            if (currencyManager != null && list != null && list.Contains(oldSelectedValue))
                                currencyManager.Position = list.IndexOf(oldSelectedValue);
                            break;
                        }
                    case COMBO_OPTION_BOARD2:
                        {
                            // Slot 2 is filtered against slot 1's current text, so slot 1 should
                            // be refreshed first when both change. Unlike slots 1 and 3, this slot
                            // does not depend on the selected family.
                            var list = comboBoxOptionBoard2.DataSource as List<string>;
                            var oldSelectedValue = comboBoxOptionBoard2.Text;
                            var slotASelectedValue = comboBoxOptionBoard1.Text;
                            CurrencyManager currencyManager = comboBoxOptionBoard2.BindingContext[list] as CurrencyManager;
                            list?.Clear();
                            if (values != null)
                            {
                                SortOptionBoardValues(values);
                                foreach (var value in values)
                                {
                                    // With slot 1 at None, this adds None, and the check below
                                    // skips only None, so every other non-placeholder value is
                                    // offered. With slot 1 empty, only None is offered. With slot
                                    // 1 at "X", None and every value except "X" come from the
                                    // check below.
                                    if (slotASelectedValue == None ||
                                        string.IsNullOrEmpty(slotASelectedValue))
                                    {
                                        if (list != null && !list.Contains(None))
                                        {
                                            list.Add(None);
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(slotASelectedValue) &&
                                        !slotASelectedValue.Equals(value) &&
                                        (value != INVARIANT_EMPTY_ITEM))
                                    {
                                        if (list != null && !list.Contains(value))
                                        {
                                            list.Add(value);
                                        }
                                    }
                                    // Accumulates every supplied value, as optionBoard1List does
                                    // for slot 1.
                                    if (!optionBoard2List.Contains(value))
                                    {
                                        optionBoard2List.Add(value);
                                    }
                                }
                            }
                            currencyManager?.Refresh();
                            if (currencyManager != null && list != null && list.Contains(oldSelectedValue))
                                currencyManager.Position = list.IndexOf(oldSelectedValue);
                            break;
                        }
                    case COMBO_OPTION_BOARD3:
                        {
                            // The null-conditional reads let a missing combo, or a DataSource that
                            // is not a List<string>, skip the rebuild; UpdateComboBox3Visibility
                            // still runs afterwards.
                            var list = comboBoxOptionBoard3?.DataSource as List<string>;
                    string oldSelectedValue = comboBoxOptionBoard3?.Text;

                    if (list != null)
                    {
                        // Without a BindingContext there is no CurrencyManager to refresh, so the
                        // list is left untouched rather than cleared.
                        if (comboBoxOptionBoard3?.BindingContext != null)
                        {
                            CurrencyManager currencyManager =
                                comboBoxOptionBoard3?.BindingContext[list] as CurrencyManager;
                            list.Clear();
                            if (values != null)
                            {
                                SortOptionBoardValues(values);
                                foreach (var value in values)
                                {
                                    if (value == None)
                                    {
                                        if (!list.Contains(value))
                                        {
                                            //Make sure None item added to the end of the drop down list.
                                            list.Add(value);
                                            // Sorting the drop-down list itself after adding None
                                            // moves None behind the entries already added.
                                            SortOptionBoardValues(list);
                                        }
                                    }

                                    // Besides None, only SafetyModule, CIPSafety and Profisafe can
                                    // reach slot 3. Any other supplied value passes this check but
                                    // matches none of the additions below.
                                    if (value != INVARIANT_EMPTY_ITEM &&
                                        !string.IsNullOrEmpty(selectedFamily) &&
                                        value != None)
                                    {
                                        // Firmware is re-read for every value, and it decides
                                        // whether the three safety options are added or stripped.
                                        var firmware = CheckForSelectionOfFirmware();
                                        if (IsSafetySupportedFirmware(firmware) || IsProfinetV2SupportedFirmware(firmware))
                                        {
                                            // SafetyModule also needs the family to pass the
                                            // hardwired-safety family check.
                                            if (value == SafetyModule &&
                                                !list.Contains(SafetyModule) &&
                                                CheckIfHardwiredSafetyAllowedReference(selectedFamily))
                                            {
                                                list.Add(value);
                                            }
                                            // CIPSafety also needs the CIP Safety family check.
                                            // That check additionally rejects Standard when the
                                            // back-populated voltage is 500...690V.
                                            if (value == CIPSafety &&
                                                !list.Contains(CIPSafety) &&
                                                CheckIfCipSafetyAllowedReference(selectedFamily))
                                            {
                                                list.Add(value);
                                            }
                                            // Profisafe depends on the firmware rather than the
                                            // family.
                                            if (value == Profisafe && !list.Contains(Profisafe) && IsProfisafeSupported(firmware))
                                            {
                                                list.Add(value);
                                            }
                                        }
                                        else
                                        {
                                            // Firmware that supports neither safety nor PROFINET
                                            // V2 strips all three options, leaving only None in
                                            // this slot.
                                            if (list.Contains(SafetyModule))
                                            {
                                                list.Remove(SafetyModule);
                                            }
                                            if (list.Contains(CIPSafety))
                                            {
                                                list.Remove(CIPSafety);
                                            }
                                            if (list.Contains(Profisafe))
                                            {
                                                list.Remove(Profisafe);
                                            }
                                        }
                                    }
                                    // Accumulates every supplied value, including those that never
                                    // reach the drop-down.
                                    if (!optionBoard3List.Contains(value))
                                    {
                                        optionBoard3List.Add(value);
                                    }
                                }
                            }

                            currencyManager?.Refresh();
                            // The old text's index is applied only when the rebuilt list has
                            // items.
                            if (currencyManager != null && list.Count > 0)
                                currencyManager.Position = list.IndexOf(oldSelectedValue);
                        }
                    }
                            // Visibility is re-evaluated after every slot 3 update, including when
                            // the list could not be rebuilt.
                            UpdateComboBox3Visibility();
                            break;
                        }
                }
            }
        }
        /// <summary>
        /// Sorts option items and make sure None item added to the end of the drop down list.
        /// </summary>
        /// <param name="values"></param>
        private void SortOptionBoardValues(List<string> values)
        {
            // Sorts with the default string comparer, then moves the first None to the end or
            // appends one if missing, so every list passed here ends with None. For example,
            // ["b","None","a"] and ["b","a"] both become ["a","b","None"].
            if (values != null)
            {
                values.Sort();
                values.Remove(None);
                values.Add(None);
            }
        }

        /// <summary>
        /// Modifies labels
        /// </summary>
        /// <param name="labelId">Represents the identifier of the label</param>
        /// <param name="value">Represents the string with new text for the label</param>
        public void ChangeLabelValue(string labelId, string value)
        {
            // Despite its name, this appends the value to the matching option-board combo's Items
            // and selects it; an unknown id does nothing. Worker-thread calls are marshalled the
            // same way as in ChangeComboItems.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(delegate
                {
                    ChangeLabelValue(labelId, value);
                }));
            }
            else
            {
                switch (labelId)
                {
                    case COMBO_OPTION_BOARD1:
                        comboBoxOptionBoard1.Items.Add(value);
                        comboBoxOptionBoard1.SelectedItem = value;
                        break;
                    case COMBO_OPTION_BOARD2:
                        comboBoxOptionBoard2.Items.Add(value);
                        comboBoxOptionBoard2.SelectedItem = value;
                        break;
                    case COMBO_OPTION_BOARD3:
                        comboBoxOptionBoard3.Items.Add(value);
                        comboBoxOptionBoard3.SelectedItem = value;
                        break;
                }
            }
        }
        private void buttonHelp_Click(object sender, EventArgs e)
        {
            // The form's Tag, as text, picks the help topic; a null Tag passes null.
            topologyHMIPresenter.ShowHelp(Tag?.ToString());
        }
        /// <summary>
        /// Unchecks all six voltage radio buttons, leaving their captions as the last
        /// back-population set them.
        /// </summary>
        private void ClearAllVoltageSelections()
        {
            radioBtn3phaseO1.Checked = false;
            radioBtn3phaseO2.Checked = false;
            radioBtn3phaseO3.Checked = false;
            radioBtn3phaseO4.Checked = false;
            radioBtn3phaseO5.Checked = false;
            radioBtn3phaseO6.Checked = false;
        }
        /// <summary>
        /// Resets the border colour and style of the four family panels and invalidates each one so
        /// the change repaints at once.
        /// </summary>
        private void ClearBorderFromAllFamilies()
        {
            //Force clear Border for all families
            pnlMCELH.BorderColor = pnlFSP.BorderColor = pnlMCECompact.BorderColor = pnlStdFly.BorderColor = SystemColors.WindowFrame;
            pnlMCELH.BorderStyle = pnlFSP.BorderStyle = pnlMCECompact.BorderStyle = pnlStdFly.BorderStyle = BorderStyle.None;

            pnlStdFly.Invalidate();
            pnlMCECompact.Invalidate();
            pnlFSP.Invalidate();
            pnlMCELH.Invalidate();
        }
        /// <summary>
        /// Unchecks four family radio buttons; the multi-drive and APM radio buttons keep their
        /// state.
        /// </summary>
        private void ClearAllFamilySelections()
        {
            radioButtonStd.Checked = false;
            radioBtnMCECompact.Checked = false;
            radioButtonFSP.Checked = false;
            radioBtnMCE.Checked = false;
        }
        /// <summary>
        /// After this, CheckForSelectionOfVoltage, CheckForSelectionOfCurrent and
        /// CheckForSelectionOfIp return empty results, and the value part of
        /// CheckForSelectionOfPower is empty while its unit part still follows the kW/HP radios.
        /// </summary>
        private void ClearAllFilters()
        {
            //Clear voltage filter
            ClearAllVoltageSelections();

            //Clear Selected filter values
            cmbBoxPower.SelectedItem = null;
            cmbBoxCurrent.SelectedItem = null;
            cmbBoxVersion.SelectedItem = null;
            cmbBoxIP.SelectedItem = null;
        }
        /// <summary>
        /// Allowed unless slot-C validation applies and the family is on the CIP Safety exclusion
        /// list. It is also refused when the family is Standard and _cipVoltageCheck is
        /// "500...690V", and that case returns false even when validation is not required.
        /// </summary>
        private bool CheckIfCipSafetyAllowedReference(string selectedFamily)
        {
            bool result = true;
            // IsSlotCValidationNotRequired is negated, so the family list only blocks when
            // validation is required.
            if (!IsSlotCValidationNotRequired() &&
                            cipSafetyNotAllowedInFamiliesList.Contains(selectedFamily))
            {
                result = false;
            }
            if (selectedFamily.Equals("Standard") && _cipVoltageCheck.Equals("500...690V"))
                result = false;
            return result;
        }
        /// <summary>
        /// Allowed unless slot-C validation is required and the family appears in the
        /// hardwired-safety exclusion list; there is no voltage rule here.
        /// </summary>
        private bool CheckIfHardwiredSafetyAllowedReference(string selectedFamily)
        {
            bool result = true;
            if (!IsSlotCValidationNotRequired() &&
                            hardwiredSafetyNotAllowedInFamiliesList.Contains(selectedFamily))
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Returns the caption and Tag text of the first checked voltage radio, in order 1 to 6, or
        /// two empty strings when none is checked. The caption depends on the labels last set by
        /// back-population, for example "480V" for option 3 after SetVoltageForAPM.
        /// </summary>
        private string[] CheckForSelectionOfVoltage()
        {
            string[] _targetVoltageData = { string.Empty, string.Empty };
            if (radioBtn3phaseO1.Checked)
            {
                _targetVoltageData[0] = radioBtn3phaseO1.Text;
                _targetVoltageData[1] = radioBtn3phaseO1.Tag.ToString();
            }
            else if (radioBtn3phaseO2.Checked)
            {
                _targetVoltageData[0] = radioBtn3phaseO2.Text;
                _targetVoltageData[1] = radioBtn3phaseO2.Tag.ToString();
            }
            else if (radioBtn3phaseO3.Checked)
            {
                _targetVoltageData[0] = radioBtn3phaseO3.Text;
                _targetVoltageData[1] = radioBtn3phaseO3.Tag.ToString();
            }
            else if (radioBtn3phaseO4.Checked)
            {
                _targetVoltageData[0] = radioBtn3phaseO4.Text;
                _targetVoltageData[1] = radioBtn3phaseO4.Tag.ToString();
            }
            else if (radioBtn3phaseO5.Checked)
            {
                _targetVoltageData[0] = radioBtn3phaseO5.Text;
                _targetVoltageData[1] = radioBtn3phaseO5.Tag.ToString();
            }
            else if (radioBtn3phaseO6.Checked)
            {
                _targetVoltageData[0] = radioBtn3phaseO6.Text;
                _targetVoltageData[1] = radioBtn3phaseO6.Tag.ToString();
            }
            return _targetVoltageData;
        }
        /// <summary>
        /// Each check overwrites the previous one instead of using else, so if several radios were
        /// checked the last in this order wins; none checked gives an empty string. The returned
        /// names match the family cases in BackPopulateFamilyAndVoltage and the "Standard" test in
        /// the CIP Safety rule.
        /// </summary>
        private string CheckForSelectionOfFamily()
        {
            string selection = string.Empty;
            if (radioButtonStd.Checked)
            {
                selection = "Standard";
            }
            if (radioBtnMCECompact.Checked)
            {
                selection = "MCECompact";
            }
            if (radioButtonFSP.Checked)
            {
                selection = "FSP";
            }
            if (radioBtnMCELH.Checked)
            {
                selection = "MCELHD";
            }
            if (rbMultiDrive.Checked)
            {
                selection = MULTIDRIVE;
            }
            if (rbAPMStandard.Checked)
            {
                selection = APMSTD;
            }
            if (rbAPMRegen.Checked)
            {
                selection = APMLH;
            }
            if (rbAPMLiquid.Checked)
            {
                selection = APMLSTD;
            }
            return selection;
        }
        /// <summary>
        /// Returns [selected power value, unit]. The unit is "Power" when kW is checked and "HP"
        /// when horsepower is checked, and either part stays empty when nothing is chosen.
        /// </summary>
        private string[] CheckForSelectionOfPower()
        {
            string[] _powerValueUnitInfo = { string.Empty, string.Empty };
            if (rdBtnKW.Checked)
            {
                _powerValueUnitInfo[1] = "Power";
            }
            else if (rdBtnHP.Checked)
            {
                _powerValueUnitInfo[1] = "HP";
            }
            if (cmbBoxPower?.SelectedItem != null)
            {
                _powerValueUnitInfo[0] = cmbBoxPower?.SelectedItem?.ToString();
            }
            return _powerValueUnitInfo;
        }
        /// <summary>
        /// Returns the selected current's text, or an empty string when nothing is selected.
        /// </summary>
        private string CheckForSelectionOfCurrent()
        {
            string current = string.Empty;
            if (cmbBoxCurrent.SelectedItem != null)
            {
                current = cmbBoxCurrent.SelectedItem.ToString();
            }
            return current;
        }
        /// <summary>
        /// Returns the selected IP rating's text, or an empty string when nothing is selected.
        /// </summary>
        private string CheckForSelectionOfIp()
        {
            string selectedIP = string.Empty;
            if (cmbBoxIP.SelectedItem != null)
            {
                selectedIP = cmbBoxIP.SelectedItem.ToString();
            }
            return selectedIP;
        }
        /// <summary>
        /// The handler is detached while Text is assigned, so ChangeReferenceName does not run for
        /// this programmatic change, and it is re-attached afterwards. Removing a handler that is
        /// not attached is a no-op.
        /// </summary>
        private void SetReferenceSelection(string selectedReference)
        {
            //Clear putting hard text change event handler
            txtBoxSearch.TextChanged -= new EventHandler(ChangeReferenceName);
            //Set the selected lable value
            txtBoxSearch.Text = lblReferenceHighlight.Text = selectedReference;
            //Monitor if there is at least one item in the result list, then put green
            txtBoxSearch.ForeColor = lstBox.Items.Count == 0 ? Color.Red : Color.FromArgb(79, 166, 0);
            //Subscribe for hard text change event handler
            txtBoxSearch.TextChanged += new EventHandler(ChangeReferenceName);
        }
        /// <summary>
        /// The five individual labels and the common highlight label are kept mutually exclusive.
        /// Passing true shows the five and hides lblReferenceHighlight; passing false does the
        /// opposite.
        /// </summary>
        private void ManageVisibilityOfReferenceSelectionLabels(bool invidualLabelsVisibility)
        {
            //Individual labels visibility
            lblReferenceVoltageSelection.Visible = lblReferenceHardwareSelection.Visible
                                                    = lblReferencePowerSelection.Visible
                                                    = lblReference630.Visible
                                                    = lblRefereneATV.Visible = invidualLabelsVisibility;
            //make common label hide in case of individual labels visible
            lblReferenceHighlight.Visible = !(invidualLabelsVisibility);
        }
        /// <summary>
        /// Sets every radio button in the sequence to the same state; here it unchecks the families
        /// other than the one being selected.
        /// </summary>
        private void SelectUnselectFamilies(System.Collections.Generic.IEnumerable<RadioButton> radioButtons, bool selected)
        {
            foreach (RadioButton rb in radioButtons)
            {
                //Select or unselect based on input
                rb.Checked = selected;
            }
        }
        /// <summary>
        /// Checks the radio button for the reference's family, unchecks the others, then selects
        /// the voltage. The three APM families hide the IP filter, relabel voltages through
        /// SetVoltageForAPM and return early, so they skip the voltage switch and leave
        /// _cipVoltageCheck unchanged. An unrecognised family changes no family radio but still
        /// reaches the voltage switch.
        /// </summary>
        private void BackPopulateFamilyAndVoltage(ReferenceInfo selectedReference)
        {
            //Display IP2x drop-down list for Standard and FSP
            lblIP.Visible = true;
            cmbBoxIP.Visible = true;

            switch (selectedReference.Family)
            {
                case "Standard":
                    radioButtonStd.Checked = true;
                    SelectUnselectFamilies(new List<RadioButton>
                    {
                       radioButtonFSP,
                       radioBtnMCECompact,
                       radioBtnMCELH,
                       rbMultiDrive,
                       rbAPMStandard,
                       rbAPMRegen,
                       rbAPMLiquid,
                    }, false);
                    break;
                case "FSP":
                    radioButtonFSP.Checked = true;
                    SelectUnselectFamilies(new List<RadioButton>
                    {
                       radioButtonStd,
                       radioBtnMCECompact,
                       radioBtnMCELH,
                       rbMultiDrive,
                       rbAPMStandard,
                       rbAPMRegen,
                       rbAPMLiquid,
                    }, false);
                    break;
                case "MCECompact":
                    radioBtnMCECompact.Checked = true;
                    SelectUnselectFamilies(new List<RadioButton>
                    {
                       radioButtonStd,
                       radioButtonFSP,
                       radioBtnMCELH,
                       rbMultiDrive,
                       rbAPMStandard,
                       rbAPMRegen,
                       rbAPMLiquid,
                    }, false);
                    break;
                case "MCELHD":
                    radioBtnMCELH.Checked = true;
                    SelectUnselectFamilies(new List<RadioButton>
                    {
                       radioButtonStd,
                       radioButtonFSP,
                       radioBtnMCECompact,
                       rbMultiDrive,
                       rbAPMStandard,
                       rbAPMRegen,
                       rbAPMLiquid,
                    }, false);
                    break;
                case MULTIDRIVE:
                    rbMultiDrive.Checked = true;
                    SelectUnselectFamilies(new List<RadioButton>
                    {
                       radioButtonStd,
                       radioButtonFSP,
                       radioBtnMCELH,
                       radioBtnMCECompact,
                       rbAPMStandard,
                       rbAPMRegen,
                       rbAPMLiquid,
                    }, false);
                    break;
                case APMSTD:
                    //Hard coded IP20 for APM standard
                    lblIP.Visible = false;
                    cmbBoxIP.Visible = false;
                    rbAPMStandard.Checked = true;
                    SelectUnselectFamilies(new List<RadioButton>
                    {
                       radioButtonStd,
                       radioButtonFSP,
                       radioBtnMCECompact,
                       rbMultiDrive,
                       rbAPMRegen,
                       rbAPMLiquid,
                    }, false);
                    SetVoltageForAPM(selectedReference.ThreePhase);
                    return;
                case APMLH:
                    //Hard coded IP20 for APM LH
                    lblIP.Visible = false;
                    cmbBoxIP.Visible = false;
                    rbAPMRegen.Checked = true;
                    SelectUnselectFamilies(new List<RadioButton>
                    {
                       radioButtonStd,
                       radioButtonFSP,
                       radioBtnMCECompact,
                       rbMultiDrive,
                       rbAPMStandard,
                       rbAPMLiquid,
                    }, false);
                    SetVoltageForAPM(selectedReference.ThreePhase);
                    return;
                case APMLSTD:
                    //Hard coded IP20 for APM LSTD
                    lblIP.Visible = false;
                    cmbBoxIP.Visible = false;
                    rbAPMLiquid.Checked = true;
                    SelectUnselectFamilies(new List<RadioButton>
                    {
                       radioButtonStd,
                       radioButtonFSP,
                       radioBtnMCECompact,
                       rbMultiDrive,
                       rbAPMStandard,
                       rbAPMRegen,
                    }, false);
                    SetVoltageForAPM(selectedReference.ThreePhase);
                    return;
            }
            // Stored before the switch, so the CIP Safety rule sees this voltage even when it
            // matches no case below.
            _cipVoltageCheck = selectedReference.ThreePhase;
            //Select the voltage
            switch (selectedReference.ThreePhase)
            {
                // Each case checks one radio and may rewrite captions. For example, "200...240V"
                // checks option 1, labels options 1 and 2 with the two low ranges and hides option
                // 3. An unrecognised voltage checks nothing and keeps the previous selection.
                case "200...240V":
                    radioBtn3phaseO1.Checked = true;
                    radioBtn3phaseO1.Text = "200...240V";
                    radioBtn3phaseO2.Text = "380...480V";
                    radioBtn3phaseO3.Visible = false;
                    break;
                case "380...440V":
                    radioBtn3phaseO2.Checked = true;
                    radioBtn3phaseO2.Visible = true;
                    radioBtn3phaseO2.Text = "380...440V";
                    break;
                case "380...480V":
                    radioBtn3phaseO2.Checked = true;
                    radioBtn3phaseO1.Text = "200...240V";
                    radioBtn3phaseO2.Text = "380...480V";
                    radioBtn3phaseO3.Visible = false;
                    break;
                case "400V":
                    radioBtn3phaseO1.Checked = true;
                    radioBtn3phaseO1.Visible = true;
                    radioBtn3phaseO1.Text = "400V";
                    radioBtn3phaseO2.Text = "440V";
                    radioBtn3phaseO3.Text = "480V";
                    break;
                case "480V":
                    radioBtn3phaseO3.Checked = true;
                    radioBtn3phaseO3.Visible = true;
                    radioBtn3phaseO1.Text = "400V";
                    radioBtn3phaseO2.Text = "440V";
                    radioBtn3phaseO3.Text = "480V";
                    break;
                case "440V":
                    radioBtn3phaseO2.Checked = true;
                    radioBtn3phaseO2.Visible = true;
                    radioBtn3phaseO1.Text = "400V";
                    radioBtn3phaseO2.Text = "440V";
                    radioBtn3phaseO3.Text = "480V";
                    break;
                // "600V" and "500...690V" check options 4 and 5 respectively. They relabel options
                // 1 and 2 only for Standard, so other families keep the captions already shown.
                case "600V":
                    if (selectedReference.Family.Equals("Standard"))
                    {
                        radioBtn3phaseO1.Text = "200...240V";
                        radioBtn3phaseO2.Text = "380...480V";
                    }
                    radioBtn3phaseO4.Checked = true;
                    break;
                case "500...690V":
                    if (selectedReference.Family.Equals("Standard"))
                    {
                        radioBtn3phaseO1.Text = "200...240V";
                        radioBtn3phaseO2.Text = "380...480V";
                    }
                    radioBtn3phaseO5.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// Relabels all six voltage radios with fixed single voltages, then checks the one whose
        /// new caption equals the reference voltage, so "480V" checks option 3. Any other value
        /// checks nothing and leaves earlier checks in place.
        /// </summary>
        private void SetVoltageForAPM(string ThreePhase)
        {
            radioBtn3phaseO1.Text = "400V";
            radioBtn3phaseO2.Text = "440V";
            radioBtn3phaseO3.Text = "480V";
            radioBtn3phaseO4.Text = "500V";
            radioBtn3phaseO5.Text = "600V";
            radioBtn3phaseO6.Text = "690V";
            switch (ThreePhase)
            {
                case "400V":
                    if (!radioBtn3phaseO1.Checked)
                    {
                        radioBtn3phaseO1.Checked = true;
                    }
                    break;
                case "480V":
                    if (!radioBtn3phaseO3.Checked)
                    {
                        radioBtn3phaseO3.Checked = true;
                    }
                    break;
                case "440V":
                    if (!radioBtn3phaseO2.Checked)
                    {
                        radioBtn3phaseO2.Checked = true;
                    }
                    break;
                case "500V":
                    if (!radioBtn3phaseO4.Checked)
                    {
                        radioBtn3phaseO4.Checked = true;
                    }
                    break;
                case "600V":
                    if (!radioBtn3phaseO5.Checked)
                    {
                        radioBtn3phaseO5.Checked = true;
                    }
                    break;
                case "690V":
                    if (!radioBtn3phaseO6.Checked)
                    {
                        radioBtn3phaseO6.Checked = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// The HP radio is shown for Standard, IP21LHD and FSP, and hidden for MCELHD, MCECompact
        /// and multi-drive. For APM families, each unit radio is shown only when the reference has
        /// a value in that unit. An unlisted family leaves both radios unchanged, and non-APM
        /// families never change the kW radio here.
        /// </summary>
        private void ManageHpRadioButton(ReferenceInfo selectedReference)
        {
            //Enable/disable the filters
            switch (selectedReference.Family)
            {
                case "Standard":
                case "IP21LHD":
                case "FSP":
                    rdBtnHP.Enabled = true;
                    rdBtnHP.Visible = true;
                    break;

                case "MCELHD":
                case "MCECompact":
                case MULTIDRIVE:
                    rdBtnHP.Enabled = false;
                    rdBtnHP.Visible = false;
                    break;
                case APMSTD:
                case APMLH:
                case APMLSTD:
                    if (!string.IsNullOrEmpty(selectedReference.HP))
                    {
                        rdBtnHP.Enabled = true;
                        rdBtnHP.Visible = true;
                    }
                    else
                    {
                        rdBtnHP.Enabled = false;
                        rdBtnHP.Visible = false;
                        // For an APM reference with only a kW value, kW is checked and
                        // ToggleDisplayKWtoHP is called directly with null arguments. The power is
                        // then selected from chosenReference rather than from the parameter.
                        if (!string.IsNullOrEmpty(selectedReference.Power))
                        {
                            rdBtnKW.Checked = true;
                            ToggleDisplayKWtoHP(null, null);
                            cmbBoxPower.SelectedItem = chosenReference?.Power;
                        }
                    }

                    //Back populate KW/HP values only if there is a values
                    if (!string.IsNullOrEmpty(selectedReference.Power))
                    {
                        rdBtnKW.Enabled = true;
                        rdBtnKW.Visible = true;
                    }
                    else
                    {
                        rdBtnKW.Enabled = false;
                        rdBtnKW.Visible = false;
                        // This mirrors the kW case: an HP-only reference checks HP and selects
                        // chosenReference's HP value. With neither value, both radios end up
                        // hidden and disabled and no power is selected.
                        if (!string.IsNullOrEmpty(selectedReference.HP))
                        {
                            rdBtnHP.Checked = true;
                            ToggleDisplayKWtoHP(null, null);
                            cmbBoxPower.SelectedItem = chosenReference?.HP;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Splits at the first '/' into at most two parts: "400V/3ph" gives ["400V","3ph"] and
        /// "400V/3/x" gives ["400V","3/x"]. Non-empty text without '/' gives a one-element array,
        /// so index 1 exists only for null, empty or slash-containing input.
        /// </summary>
        private string[] SplitVoltageAndPhase(string voltagePhaseValue)
        {
            string[] combinedPowerVoltageFrequency = { string.Empty, string.Empty };
            if (!string.IsNullOrEmpty(voltagePhaseValue))
            {
                combinedPowerVoltageFrequency = voltagePhaseValue.Split(new[] { '/' }, 2);
            }
            return combinedPowerVoltageFrequency;
        }

        /// <summary>
        /// The family key comes from the Tag of a Label, Button or Panel sender; any other sender,
        /// or a null Tag, matches no case. A matching panel gets a horizontal
        /// Gainsboro-to-WhiteSmoke gradient and no border, and Invalidate forces the repaint. Other
        /// panels are not reset here.
        /// </summary>
        private void ActionOnMouseHoverOverFamily(object sender, EventArgs e)
        {
            string selectedPanel = string.Empty;
            if (sender is Label)
            {
                selectedPanel = (sender as Label)?.Tag?.ToString();
            }
            else if (sender is Button)
            {
                selectedPanel = (sender as Button)?.Tag?.ToString();
            }
            else if (sender is System.Windows.Forms.Panel)
            {
                selectedPanel = (sender as System.Windows.Forms.Panel)?.Tag?.ToString();
            }

            // The alternative tags "IP21", "High Performance" and "Regenerative" map onto the same
            // panels as "Standard", "MCE Compact" and "MCE LH".
            switch (selectedPanel)
            {
                case "Standard":
                case "IP21":
                    pnlStdFly.BackColor = Color.Gainsboro;
                    pnlStdFly.BackColor2 = Color.WhiteSmoke;
                    pnlStdFly.GradientMode = LinearGradientMode.Horizontal;
                    pnlStdFly.BorderStyle = BorderStyle.None;
                    pnlStdFly.Invalidate();
                    break;
                case "MCE Compact":
                case "High Performance":
                    pnlMCECompact.BackColor = Color.Gainsboro;
                    pnlMCECompact.BackColor2 = Color.WhiteSmoke;
                    pnlMCECompact.GradientMode = LinearGradientMode.Horizontal;
                    pnlMCECompact.BorderStyle = BorderStyle.None;
                    pnlMCECompact.Invalidate();
                    break;
                case "MCE LH":
                case "Regenerative":
                    pnlMCELH.BackColor = Color.Gainsboro;
                    pnlMCELH.BackColor2 = Color.WhiteSmoke;
                    pnlMCELH.GradientMode = LinearGradientMode.Horizontal;
                    pnlMCELH.BorderStyle = BorderStyle.None;
                    pnlMCELH.Invalidate();
                    break;
                case "FSP":
                    pnlFSP.BackColor = Color.Gainsboro;
                    pnlFSP.BackColor2 = Color.WhiteSmoke;
                    pnlFSP.GradientMode = LinearGradientMode.Horizontal;
                    pnlFSP.BorderStyle = BorderStyle.None;
                    pnlFSP.Invalidate();
                    break;
                case MULTIDRIVE:
                    pnlMultiDrive.BackColor = Color.Gainsboro;
                    pnlMultiDrive.BackColor2 = Color.WhiteSmoke;
                    pnlMultiDrive.GradientMode = LinearGradientMode.Horizontal;
                    pnlMultiDrive.BorderStyle = BorderStyle.None;
                    pnlMultiDrive.Invalidate();
                    break;
            }
        }
    }
}
