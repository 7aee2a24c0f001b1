/*
 * Builds the drive topology panel, a Windows Forms view where the user picks a drive family and
 * then narrows down a reference by firmware version, power, current, IP rating and voltage.
 * BuildLayout must run first. It creates the ReferenceFilterUtility and gets the
 * FortisTopologyHMIPresenter, and it reads the control-parameter flag and the slot C version
 * threshold from that presenter. PopulateReferenceDependancies has the utility fill the shared
 * list fields by ref, then rebuilds every filter control and the reference list box from those
 * lists. The narrower Populate methods rebuild single controls from an already filtered reference
 * list and keep the user's current choice. UpdateReferenceSelectionBasedOnPower and
 * UpdateReferenceSelectionBasedOnVoltage turn choices into short code fragments shown in the
 * reference preview labels.
 */
#region [Usings...]
using FortisDtmKernelPresenters.Helpers;
using GUILibrary.Controls.WindowsForms.CollapsablePanel;
using GUILibraryInterfaces;
using GUILibraryInterfaces.UIPresenter;
using HMIDeviceLibrary;
using HMIDeviceLibrary.TopologyPanel;
using K2Dtm.Common.TopologyDataModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
#endregion

namespace FortisDtmKernelPanels.TopologyPanel
{
    public partial class FortisTopology : TopologyHMIPanel
    {
        #region [Private Variable]

        /// <summary>
        /// Name strings passed to the presenter's SendSetInfoRequest and SendGetInfoRequest calls,
        /// as BuildLayout does with REFERENCE_FILTERING_CONTENT.
        /// </summary>
        private const string REFERENCE_FILTERING_CONTENT = "referenceFilteringContent";
        private const string CREATE_TOPOLOGY_BTN_MANAGEMENT = "createTopologyButtonManagement";
        private const string OPTION_BOARD_SELECTION = "OPTION_BOARD_SELECTION";
        private const string UPDATE_VALUE_TO_MODEL = "updateValueToModel";
        private const string GET_PREVIOUS_SELECTION = "GET_PREVIOUS_SELECTION";
        private const string GET_DTM_TAG = "GET_DTM_TAG";
        private const string GET_DEVICE_NAME = "GET_DEVICE_NAME";
        /// <summary>
        /// Version numbers kept as strings in ascending order, so string comparisons against them
        /// stay exact.
        /// </summary>
        List<string> versions = new List<string>() { "1.0", "1.1", "1.2", "1.3", "1.4", "1.5", "1.6", "1.7",
                                                    "1.8", "1.9", "2.1", "2.2", "2.3", "3.1", "3.2", "3.3", "3.4", "3.5", "3.6", "3.7"};
        private const string CreationModeActivated = "CreationModeActivated";
        /// <summary>
        /// Receives the prior contents of tempReferenceList each time
        /// PopulateReferencesBasedOnFilteredList replaces them. Entries are appended on each call,
        /// not replaced.
        /// </summary>
        private readonly List<ReferenceInfo> _tempReferenceListHolder = new List<ReferenceInfo>();
        private const string PARTIAL_FACTORY_SETTINGS_MSG = "PARTIAL_FACTORY_SETTINGS_MSG";
        private const string DOWNGRADE_TOPOLOGY_MSG = "DOWNGRADE_TOPOLOGY_MSG";
        private const string UPGRADE_TOPOLOGY_MSG = "UPGRADE_TOPOLOGY_MSG";
        private const string COMBO_OPTION_BOARD1 = "comboBoxOptionBoard1";
        private const string COMBO_OPTION_BOARD2 = "comboBoxOptionBoard2";
        private const string COMBO_OPTION_BOARD3 = "comboBoxOptionBoard3";
        protected const string WIZARD_BUTTON_PRESSED_EVENT = "ButtonPressed";
        protected const string WIZARD_BUTTON_OK = "OK";
        private string _cipVoltageCheck = string.Empty;
        /// <summary>
        /// Full ReferenceInfo records behind the strings currently shown in lstBox.
        /// PopulateReferenceDependancies and PopulateReferencesBasedOnFilteredList replace its
        /// contents together with the list box.
        /// </summary>
        List<ReferenceInfo> tempReferenceList = new List<ReferenceInfo>();
        ReferenceInfo chosenReference = new ReferenceInfo();
        bool isPartialFactoryMsgShown = false;
        private bool isControlParametersExist = false;
        private bool _suppressKeyPressForDeviceName;
        private const string CONTROL_PARAMETERS_STATUS = "CONTROL_PARAMETERS_STATUS";
        private const string ShadowFamily = "Shadow";
        private const string GET_PROFISAFEREFERENCE_LIST = "GET_PROFISAFEREFERENCE_LIST";
        private const string INVARIANT_EMPTY_ITEM = "empty";
        bool showPartialFactoryMsg;
        bool IsCreateModeActivated;
        bool buildReferenceObjectsForModifyComplete;
        bool moduleModified;
        bool firmwareModified;
        bool ShowDowngradeTopoMsg;
        private const string APMSTD = "APMStandard";
        private const string APMLSTD = "APMLStandard";
        private const string APMLH = "APMLowHarmonic";
        private const string MULTIDRIVE = "MultiDrive";
        /// <summary>
        /// Version threshold read from the presenter in BuildLayout. It stays 0 when there is no
        /// presenter or the reply is not a double.
        /// </summary>
        private double SlotCValidationNotRequiredFrom;
        private const string ShadowReferencePrefix = "ATV955";
        private const string None = "None";

        private const string ProfinetV2 = "Profinet (VW3A3647)";
        private const string CIPSafety = "CIP Safety (VW3A3809)";
        private const string SafetyModule = "Safety Module Advanced (VW3A3802)";
        private const string Profisafe = "PROFIsafe (VW3A3807)";

        private List<string> optionBoard1List = new List<string>();
        private List<string> optionBoard2List = new List<string>();
        private List<string> optionBoard3List = new List<string>();
        /// <summary>
        /// Option-board exclusion lists keyed by firmware version or drive family. The entries are
        /// display strings, and the slot 3 list reuses the SafetyModule, CIPSafety and Profisafe
        /// constants so the text stays identical.
        /// </summary>
        List<string> optionBoard2ListNotAllowedInV1 = new List<string>() { "Analog Encoder interface", "Resolver", "HTL Encoder interface" };
        List<string> optionBoard2ListNotAllowedInV2 = new List<string>() { "HTL Encoder interface" };
        List<string> optionBoard1ListNotAllowedInLowerVersionsV18 = new List<string>() { "Powerlink" };
        List<string> optionBoard3ListNotAllowedInVersionsBelowV21 = new List<string>() { SafetyModule, CIPSafety, Profisafe };
        List<string> cipSafetyNotAllowedInFamiliesList = new List<string>() { APMSTD, APMLSTD, APMLH, MULTIDRIVE };
        List<string> hardwiredSafetyNotAllowedInFamiliesList = new List<string>() { APMLSTD };
        List<string> optionBoard1ListNotAllowedInLowerVersionsV38 = new List<string> { "ATV dPAC (VW3A3530D)" };
        List<string> profinetV2SupportedVersions = new List<string> { "V3.9IEXX", "V4.1IEXX", "V4.2IEXX","V4.3IEXX","V4.5IEXX","V4.6IEXX" };
        /// <summary>
        /// Version thresholds held as doubles, in contrast to the string version lists above.
        /// </summary>
        private const double ProfinetV2IsSupportedFomVersion = 3.9;
        private const double SafetyIsSupportedFomVersion = 4.3;
        private const double CIPandHardwiredIsSupportedInVersion = 2.1;

        ReferenceInfo referenceInfo = new ReferenceInfo();
        private ReferenceInfo _shadowRefInfo;
        bool isReferenceMinimized;
        bool isOptionBoardMinimized;
        /// <summary>
        /// Set in BuildLayout by casting the base presenter. It is null when the base presenter is
        /// of another type.
        /// </summary>
        FortisTopologyHMIPresenter _fortisTopologyHmiPresenter;
        /// <summary>
        /// Filled by ReferenceFilterUtility through ref parameters in
        /// PopulateReferenceDependancies. Any of them may be null, so each is checked before the
        /// controls are rebuilt from it.
        /// </summary>
        List<string> singlePhaseVoltageList;
        List<string> threePhaseVoltageList;
        List<string> powerList;
        List<string> hpList;
        List<string> currentList;
        List<string> firmwareList;
        List<string> ipList;
        List<ReferenceInfo> refInfoList;
        private ReferenceFilterUtility referenceFilterUtility;
        string m_SelectedFamily = string.Empty;
        FortisDtmKernelPresenters.Helpers.SelectedReferenceData _lastSelectedData = new FortisDtmKernelPresenters.Helpers.SelectedReferenceData();
        /// <summary>
        /// Created unsignaled, so a wait on it blocks until Set is called.
        /// </summary>
        ManualResetEvent referenceUpdateComplete = new ManualResetEvent(false);
        private string BinaryConfigurationFilePath = "";
        /// <summary>
        /// Captured in BuildLayout after the base layout has sized the panels.
        /// </summary>
        private Size ReferenceSectionOriginalSize {
      get; set;
    }

        private Size OptionBoardSectionOriginalSize {
      get; set;
    }

        #endregion

        #region [Controls]

        private IContainer components;
        private CustomPanel pnlFamily;
        private CustomPanel pnlHeaderFamily;
        private Label lblStandard;
        private Label lblNeraFamily;
        private Label lblMCECompact;
        private CustomPanel pnlMCECompact;
        private Button btnMCECompact;
        private Label lblMCE;
        private CustomPanel pnlMCELH;
        private CustomPanel pnlFSP;
        private Button btnFSP;
        private CustomPanel pnlStdFly;
        private Button btnStd;
        private Label lblFSP;
        private FlowLayoutPanel flowLayoutPnlMain;
        private CustomPanel pnlReference;
        private TextBox txtBoxSearch;
        private ListBox lstBox;
        private ComboBox cmbBoxVersion;
        private Label lblVersion;
        private ComboBox cmbBoxCurrent;
        private Label lblCurrent;
        private ComboBox cmbBoxPower;
        private RadioButton rdBtnHP;
        private RadioButton rdBtnKW;
        private Label lblPower;
        private GroupBox grpBox3phase;
        private Label lblVoltage;
        private PictureBox pictureBoxRefMinimize;
        private Label lblReferenceFilter;
        private RadioButton radioBtn3phaseO1;
        private RadioButton radioBtn3phaseO2;
        private RadioButton radioButtonStd;
        private RadioButton radioBtnMCE;
        private PictureBox pictureBoxOBMinimize;
        private Label lblOptionBoards;
        private Label lblOptionBoard2;
        private Label lblOptionBoard1;
        private ComboBox comboBoxOptionBoard2;
        private ComboBox comboBoxOptionBoard1;
        private TextBox txtBoxDeviceName;
        private Label lblDeviceName;
        private Label lblReferenceHighlight;
        private Button btnReset;
        private Label lblRefereneATV;
        private Label lblReference630;
        private Label lblReferenceVoltageSelection;
        private Label lblReferencePowerSelection;
        private Label lblReferenceHardwareSelection;
        private ToolTip toolTip;
        private Panel pnlSeperator;
        private FlowLayoutPanel flowLayoutPanel3Phase;
        private FlowLayoutPanel flowLayoutPanelVoltage;
        private CustomPanel pnlHeaderReference;
        private CustomPanel panelOBMain;
        private CustomPanel panelOBHeader;
        private CustomPanel panelDeviceName;
        private Label labelOptionBoard;
        private Button btnMCELHD;
        private RadioButton radioButtonFSP;
        private RadioButton radioBtnMCELH;
        private RadioButton radioBtnMCECompact;
        private ComboBox cmbBoxIP;
        private Label lblIP;
        private RadioButton radioBtn3phaseO3;
        private RadioButton rbMultiDrive;
        private Label lblMultiDrive;
        private CustomPanel pnlMultiDrive;
        private Button btnMultiDrive;
        private Panel pnlSEPInformatioin;
        private Label label1;
        private PictureBox pictureBox1;
        private RadioButton radioBtn3phaseO4;
        private RadioButton radioBtn3phaseO5;
        private RadioButton radioBtn3phaseO6;
        private RadioButton rbAPMStandard;
        private Label lblAPMStandard;
        private CustomPanel pnlAPMStandard;
        private Button btnAPMStandard;
        private RadioButton rbAPMRegen;
        private Label lblAPMRegen;
        private CustomPanel pnlAPMLowHarmonic;
        private Button btnAPMRegen;
        private ComboBox comboBoxOptionBoard3;
        private Label lblOptionBoard3;
        private RadioButton rbAPMLiquid;
        private Button btnAPMLC;
        private Label lblAPMLC;
        private CustomPanel pnlAPMLC;
        private Label label3;

        #endregion

        #region  [Constructor]
        /// <summary>
        /// Each option-board combo box is bound to an empty list, so it has a data source before
        /// any options are known. The help button click is routed to buttonHelp_Click.
        /// </summary>
        public FortisTopology()
        {
            InitializeComponent();
            comboBoxOptionBoard1.DataSource = new List<string> { };
            comboBoxOptionBoard2.DataSource = new List<string> { };
            comboBoxOptionBoard3.DataSource = new List<string> { };
            this.psButtonHelp.Click += buttonHelp_Click;
        }
        /// <summary>
        /// Builds layout by invoking Build layout of base class and process necessery data
        /// </summary>
        public override void BuildLayout(string context)
        {
            // The base layout runs first, and the presenter field is read only afterwards.
            base.BuildLayout(context);
            Stopwatch sw = new Stopwatch();
            sw.Start();

            // Created here, so every method that uses referenceFilterUtility must run after
            // BuildLayout.
            referenceFilterUtility = new ReferenceFilterUtility();
            // The as-cast gives null for any other presenter type. All info requests are then
            // skipped, and isControlParametersExist and SlotCValidationNotRequiredFrom keep their
            // defaults of false and 0.
            _fortisTopologyHmiPresenter = this.topologyHMIPresenter as FortisTopologyHMIPresenter;
            if (_fortisTopologyHmiPresenter != null)
            {
                _fortisTopologyHmiPresenter.SendSetInfoRequest(REFERENCE_FILTERING_CONTENT, null);
                var LhdObject = _fortisTopologyHmiPresenter.SendGetInfoRequest(CONTROL_PARAMETERS_STATUS);
                // The type test also covers a null reply, which leaves the flag false.
                if (LhdObject is bool)
                {
                    isControlParametersExist = (bool)LhdObject;
                }

                var slotCValidationNotRequiredFromValue = _fortisTopologyHmiPresenter.SendGetInfoRequest("SlotCValidationNotRequiredFrom");
                // The pattern matches only a boxed double, so an int or string reply leaves the
                // threshold at 0.
                if (slotCValidationNotRequiredFromValue is double version)
                {
                    SlotCValidationNotRequiredFrom = version;
                }
            }

            // kW is the default unit, so PopulateReferenceDependancies fills the power combo from
            // powerList rather than hpList.
            rdBtnKW.Checked = true;

            // The device name box is disabled only when control parameters exist. Otherwise its
            // Enabled state is left as the designer set it.
            if (isControlParametersExist)
            {
                txtBoxDeviceName.Enabled = !(isControlParametersExist);
            }

            // The original sizes are recorded after base.BuildLayout, so they reflect the laid-out
            // panels.
            this.OptionBoardSectionOriginalSize = this.panelOBMain.Size;
            this.ReferenceSectionOriginalSize = pnlReference.Size;
            sw.Stop();


            // Slot 3 combo and SEP panel visibility are set once the layout and the flags above
            // are known.
            UpdateComboBox3Visibility();
            SetSEPInformationPanalVisibility();

        }

        protected override Point ScrollToControl(Control activeControl)
        {
            return base.ScrollToControl(activeControl);
        }

        /// <summary>
        /// Creates HMI presenter
        /// </summary>
        public override HMIPresenter CreateHMIPresenter(string id)
        {
            // The presenter is created lazily and only once. Later calls return the first
            // instance, whatever id they pass.
            if (topologyHMIPresenter == null)
            {
                topologyHMIPresenter = new FortisTopologyHMIPresenter(id, this);
            }
            return topologyHMIPresenter;
        }

        /// <summary>
        /// Gets HMI presenter
        /// </summary>
        public override HMIPresenter GetHMIPresenter(string id)
        {
            // The id is ignored. The result is null until CreateHMIPresenter has run.
            return topologyHMIPresenter;
        }

        #endregion

        /// <summary>
        /// Rebuilds every filter control for a family. First the utility refills refInfoList,
        /// powerList, the voltage lists, hpList, firmwareList, currentList and ipList by ref,
        /// taking into account whether the last chosen reference is a shadow one. Then each
        /// non-null list repopulates its control with no selection. In create mode the first
        /// version is selected and its handler runs. This throws if referenceFilterUtility has not
        /// been created by BuildLayout.
        /// </summary>
        private void PopulateReferenceDependancies(string familySelected)
        {
            bool isSelectedReferenceShadow = IsLastSelectedShadowReference();
            referenceFilterUtility.PopulateReferenceDependancies(familySelected, ref this.refInfoList, ref this.powerList, ref this.singlePhaseVoltageList,
                                                         ref this.threePhaseVoltageList, ref this.hpList, ref this.firmwareList, 
                                                         ref this.currentList, ref this.ipList, isSelectedReferenceShadow);
            if (this.firmwareList != null)
            {
                // The items are cleared before BeginUpdate, and duplicate versions are skipped
                // through the Contains check.
                this.cmbBoxVersion.Items.Clear();
                cmbBoxVersion.BeginUpdate();
                foreach (var firmwarerecord in this.firmwareList)
                {
                    if (!this.cmbBoxVersion.Items.Contains(firmwarerecord.ToString()))
                    {
                        this.cmbBoxVersion.Items.Add(firmwarerecord.ToString());
                    }
                }
                // Sorting happens only when items exist, and SelectedIndex -1 leaves no version
                // chosen until the user or create mode picks one.
                if (this.cmbBoxVersion.Items.Count > 0)
                {
                    SortComboBoxItems(this.cmbBoxVersion);
                    this.cmbBoxVersion.SelectedIndex = -1;
                }
                cmbBoxVersion.EndUpdate();
            }
            if (this.refInfoList != null)
            {
                this.lstBox.Items.Clear();
                // tempReferenceList is made to hold the same ReferenceInfo objects as refInfoList.
                // lstBox shows only their distinct Reference strings.
                this.tempReferenceList.Clear();
                this.tempReferenceList.AddRange(refInfoList);
                this.lstBox.BeginUpdate();
                foreach (var refrecord in refInfoList)
                {
                    if (!this.lstBox.Items.Contains(refrecord.Reference))
                    {
                        this.lstBox.Items.Add(refrecord.Reference);
                    }
                }
                this.lstBox.EndUpdate();
                // The references are sorted after EndUpdate, and the selection is cleared so no
                // reference looks chosen after a family change.
                SortReferences(this.lstBox);
                this.lstBox.SelectedIndex = -1;
            }

            if (this.powerList != null)
            {
                this.cmbBoxPower.Items.Clear();
                cmbBoxPower.BeginUpdate();
                // The unit radio buttons decide which list is shown. When neither is checked, the
                // power combo stays empty. Empty power or HP strings are skipped, while current
                // and IP entries are added as they come.
                if (rdBtnKW.Checked)
                {
                    foreach (string powerrecord in this.powerList)
                    {
                        if (!string.IsNullOrEmpty(powerrecord))
                        {
                            this.cmbBoxPower.Items.Add(powerrecord);
                        }
                    }
                }
                else if (rdBtnHP.Checked)
                {
                    foreach (string hprecord in this.hpList)
                    {
                        if (!string.IsNullOrEmpty(hprecord))
                        {
                            this.cmbBoxPower.Items.Add(hprecord);
                        }
                    }
                }
                SortComboBoxItems(this.cmbBoxPower);
                cmbBoxPower.EndUpdate();
            }

            if (this.currentList != null)
            {
                this.cmbBoxCurrent.Items.Clear();
                cmbBoxCurrent.BeginUpdate();
                foreach (string currentrecord in this.currentList)
                {
                    this.cmbBoxCurrent.Items.Add(currentrecord);
                }
                SortComboBoxItems(this.cmbBoxCurrent);
                cmbBoxCurrent.EndUpdate();
            }
            if (this.ipList != null)
            {
                this.cmbBoxIP.Items.Clear();
                cmbBoxIP.BeginUpdate();
                foreach (string iprecord in this.ipList)
                {
                    this.cmbBoxIP.Items.Add(iprecord);
                }
                SortComboBoxItems(this.cmbBoxIP);
                cmbBoxIP.EndUpdate();
            }

            // SelectionChangeCommitted is raised only by user interaction, so in create mode the
            // first version is selected in code and the handler is called directly. Tag is set to
            // the chosen text before the handler runs.
            if (cmbBoxVersion.Items.Count > 0 && IsCreateModeActivated)
            {
                cmbBoxVersion.SelectedIndex = 0;
                cmbBoxVersion.Tag = cmbBoxVersion.Text;
                cmbBoxVersion_SelectionChangeCommitted(cmbBoxVersion, new EventArgs());
            }
        }

        
        /// <summary>
        /// Rebuilds the current combo from the distinct Current values of filteredList, then
        /// restores the choice. A selectedCurrent that is present is reselected. One that is
        /// missing is appended after sorting and selected, so it sits last: with filtered currents
        /// {A, B} and selected C, the items become sorted {A, B} then C. An empty choice leaves
        /// nothing selected.
        /// </summary>
        private void PopulateCurrentOptionsBasedOnReference(List<ReferenceInfo> filteredList, string selectedCurrent)
        {
            this.cmbBoxCurrent.Items.Clear();
            foreach (var reference in filteredList)
            {
                if (!cmbBoxCurrent.Items.Contains(reference.Current))
                {
                    cmbBoxCurrent.Items.Add(reference.Current);
                    // The selection is reset after each added item, so sorting starts with no
                    // selected index.
                    cmbBoxCurrent.SelectedIndex = -1;
                }
            }
            SortComboBoxItems(this.cmbBoxCurrent);
            if (!string.IsNullOrEmpty(selectedCurrent) && cmbBoxCurrent.Items.Contains(selectedCurrent))
            {
                cmbBoxCurrent.SelectedItem = selectedCurrent;
            }
            else if (!string.IsNullOrEmpty(selectedCurrent) && !(cmbBoxCurrent.Items.Contains(selectedCurrent)))
            {
                cmbBoxCurrent.Items.Add(selectedCurrent);
                cmbBoxCurrent.SelectedItem = selectedCurrent;
            }
            else if (string.IsNullOrEmpty(selectedCurrent))
            {
                if (cmbBoxCurrent.Items.Count > 0)
                    cmbBoxCurrent.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Works like PopulateCurrentOptionsBasedOnReference for the IP combo. References whose IP
        /// is null are skipped, while a non-empty selectedIp missing from the list is still
        /// appended and selected.
        /// </summary>
        private void PopulateIpOptionsBasedOnReference(List<ReferenceInfo> filteredList, string selectedIp)
        {
            this.cmbBoxIP.Items.Clear();
            foreach (var reference in filteredList)
            {
                if (reference.IP != null && !cmbBoxIP.Items.Contains(reference.IP))
                {
                    cmbBoxIP.Items.Add(reference.IP);
                    cmbBoxIP.SelectedIndex = -1;
                }
            }

            SortComboBoxItems(cmbBoxIP);

            if (!string.IsNullOrEmpty(selectedIp) && cmbBoxIP.Items.Contains(selectedIp))
            {
                cmbBoxIP.SelectedItem = selectedIp;
            }
            else if (!string.IsNullOrEmpty(selectedIp) && !(cmbBoxIP.Items.Contains(selectedIp)))
            {
                cmbBoxIP.Items.Add(selectedIp);
                cmbBoxIP.SelectedItem = selectedIp;
            }
            else if (string.IsNullOrEmpty(selectedIp))
            {
                if (cmbBoxIP.Items.Count > 0)
                    cmbBoxIP.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Fills the power combo from either the Power or the HP field, depending on whether
        /// selectedPowerOption is "Power" or "HP". Any other value leaves the combo empty. The
        /// shared powerList and hpList are rebuilt in place with the distinct non-empty values of
        /// both units, so a later unit switch can use them. If either list is null, nothing is
        /// added and only the selection restore below runs.
        /// </summary>
        private void PopulatePowerOptionsBasedOnReference(List<ReferenceInfo> filteredList, string selectedPower, string selectedPowerOption)
        {
            // A local copy of the requested choice, which the selection restore below uses after
            // the combo has been cleared.
            string selectedPowerTemp = selectedPower;

            cmbBoxPower.Items.Clear();
            if (hpList != null && powerList != null)
            {
                hpList.Clear();
                powerList.Clear();

                foreach (var reference in filteredList)
                {
                    if (selectedPowerOption == "Power")
                    {
                        if (!cmbBoxPower.Items.Contains(reference.Power) && !(string.IsNullOrEmpty(reference.Power)))
                        {
                            cmbBoxPower.Items.Add(reference.Power);
                            cmbBoxPower.SelectedIndex = -1;
                        }
                    }
                    else if (selectedPowerOption == "HP")
                    {
                        if (!cmbBoxPower.Items.Contains(reference.HP) && !(string.IsNullOrEmpty(reference.HP)))
                        {
                            cmbBoxPower.Items.Add(reference.HP);
                            cmbBoxPower.SelectedIndex = -1;
                        }
                    }
                    if (!powerList.Contains(reference.Power) && !(string.IsNullOrEmpty(reference.Power)))
                    {
                        powerList.Add(reference.Power);
                    }
                    if (!hpList.Contains(reference.HP) && !(string.IsNullOrEmpty(reference.HP)))
                    {
                        hpList.Add(reference.HP);
                    }
                }
            }
            SortComboBoxItems(this.cmbBoxPower);

            // The selection rule matches the current combo: present is reselected, missing is
            // appended last and selected, and empty means no selection.
            if (!string.IsNullOrEmpty(selectedPowerTemp) && cmbBoxPower.Items.Contains(selectedPowerTemp))
            {
                cmbBoxPower.SelectedItem = selectedPowerTemp;
            }
            else if (!string.IsNullOrEmpty(selectedPowerTemp) && !(cmbBoxPower.Items.Contains(selectedPowerTemp)))
            {
                cmbBoxPower.Items.Add(selectedPowerTemp);
                cmbBoxPower.SelectedItem = selectedPowerTemp;
            }
            else if (string.IsNullOrEmpty(selectedPowerTemp))
            {
                if (cmbBoxPower.Items.Count > 0)
                    cmbBoxPower.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Sets which of the six voltage radio buttons are visible and what they read for each
        /// family. Several spellings of the same family share a case. The default case leaves the
        /// texts and the visibility of buttons 4 and 5 untouched. Example: "Standard" shows buttons
        /// 1, 2, 4 and 5, but when the last chosen reference is a shadow one, only button 2,
        /// reading 380...480V, remains.
        /// </summary>
        private void PopulateVoltageOptionsBasedOnFamily(string selectedFamily)
        {
            switch (selectedFamily)
            {
                // Only buttons 1 and 2 are shown. Button 1 keeps whatever text the previous family
                // gave it.
                case "IP21 LHD":
                case "IP21LHD":
                    radioBtn3phaseO1.Visible = true;
                    radioBtn3phaseO2.Visible = true;
                    radioBtn3phaseO3.Visible = false;
                    radioBtn3phaseO2.Text = "380...480V";
                    radioBtn3phaseO4.Visible = radioBtn3phaseO5.Visible = false;
                    radioBtn3phaseO6.Visible = false;
                    break;
                case "MCE Compact":
                case "MCECompact":
                case "High Performance":
                case "MCE LH":
                case "MCELHD":
                case "Regenerative":
                    radioBtn3phaseO1.Visible = radioBtn3phaseO2.Visible = true;
                    radioBtn3phaseO3.Visible = true;
                    radioBtn3phaseO1.Text = "400V";
                    radioBtn3phaseO2.Text = "440V";
                    radioBtn3phaseO3.Text = "480V";
                    radioBtn3phaseO4.Visible = radioBtn3phaseO5.Visible = false;
                    radioBtn3phaseO6.Visible = false;
                    break;
                case MULTIDRIVE:
                    radioBtn3phaseO1.Visible = radioBtn3phaseO2.Visible = true;
                    radioBtn3phaseO3.Visible = true;
                    radioBtn3phaseO1.Text = "400V";
                    radioBtn3phaseO2.Text = "440V";
                    radioBtn3phaseO3.Text = "480V";
                    radioBtn3phaseO6.Visible = false;
                    radioBtn3phaseO4.Visible = false;
                    radioBtn3phaseO5.Visible = false;
                    break;
                case APMSTD:
                case "APM Standard":
                case "Standard APM Single Drive":
                    radioBtn3phaseO1.Visible = radioBtn3phaseO2.Visible = true;
                    radioBtn3phaseO3.Visible = true;
                    radioBtn3phaseO1.Text = "400V";
                    radioBtn3phaseO2.Text = "440V";
                    radioBtn3phaseO3.Text = "480V";
                    radioBtn3phaseO4.Visible = true;
                    radioBtn3phaseO5.Visible = true;
                    radioBtn3phaseO6.Visible = true;
                    radioBtn3phaseO4.Text = "500V";
                    radioBtn3phaseO5.Text = "600V";
                    radioBtn3phaseO6.Text = "690V";
                    break;
                case "APM Low Harmonic":
                case APMLH:
                case "APM Low Harmonic/Regen":
                    radioBtn3phaseO2.Visible = true;
                    radioBtn3phaseO3.Visible = true;
                    radioBtn3phaseO1.Text = "400V";
                    radioBtn3phaseO2.Text = "440V";
                    radioBtn3phaseO3.Text = "480V";
                    radioBtn3phaseO1.Visible = true;
                    radioBtn3phaseO4.Visible = true;
                    radioBtn3phaseO5.Visible = true;
                    radioBtn3phaseO6.Visible = true;
                    radioBtn3phaseO4.Text = "500V";
                    radioBtn3phaseO5.Text = "600V";
                    radioBtn3phaseO6.Text = "690V";
                    break;
                case "IP21":
                case "Standard":
                    radioBtn3phaseO1.Text = "200...240V";
                    radioBtn3phaseO2.Text = "380...480V";
                    radioBtn3phaseO4.Text = "600V";
                    radioBtn3phaseO5.Text = "500...690V";
                    radioBtn3phaseO3.Visible = false;
                    radioBtn3phaseO1.Visible = radioBtn3phaseO2.Visible = true;
                    radioBtn3phaseO4.Visible = radioBtn3phaseO5.Visible = true;
                    radioBtn3phaseO6.Visible = false;
                    if (IsLastSelectedShadowReference())
                    {
                        radioBtn3phaseO1.Visible = radioBtn3phaseO4.Visible = radioBtn3phaseO5.Visible = false;
                    }
                    break;
                // FSP shows a single voltage button.
                case "FSP":
                    radioBtn3phaseO1.Visible = false;
                    radioBtn3phaseO2.Visible = true;
                    radioBtn3phaseO2.Text = "380...440V";
                    radioBtn3phaseO3.Visible = false;
                    radioBtn3phaseO4.Visible = radioBtn3phaseO5.Visible = false;
                    radioBtn3phaseO6.Visible = false;
                    break;
                // This family gets the same six buttons and texts as the APM standard case.
                case APMLSTD:
                    radioBtn3phaseO1.Visible = radioBtn3phaseO2.Visible = true;
                    radioBtn3phaseO3.Visible = true;
                    radioBtn3phaseO1.Visible = true;
                    radioBtn3phaseO4.Visible = true;
                    radioBtn3phaseO5.Visible = true;
                    radioBtn3phaseO6.Visible = true;
                    radioBtn3phaseO4.Text = "500V";
                    radioBtn3phaseO5.Text = "600V";
                    radioBtn3phaseO6.Text = "690V";
                    radioBtn3phaseO1.Text = "400V";
                    radioBtn3phaseO2.Text = "440V";
                    radioBtn3phaseO3.Text = "480V";
                    break;
                default:
                    radioBtn3phaseO1.Visible = radioBtn3phaseO2.Visible = true;
                    radioBtn3phaseO3.Visible = false;
                    radioBtn3phaseO6.Visible = false;
                    break;
            }

            // Slot 3 visibility is refreshed after every family change, because it depends on the
            // family just applied.
            UpdateComboBox3Visibility();
        }

        /// <summary>
        /// Replaces the listed references with filteredList and moves the previous entries into
        /// _tempReferenceListHolder. Like PopulateReferenceDependancies, it shows distinct
        /// Reference strings, sorted, with nothing selected.
        /// </summary>
        private void PopulateReferencesBasedOnFilteredList(List<ReferenceInfo> filteredList)
        {
            _tempReferenceListHolder.AddRange(tempReferenceList);
            this.tempReferenceList.Clear();
            this.tempReferenceList.AddRange(filteredList);
            this.lstBox.Items.Clear();
            this.lstBox.BeginUpdate();
            foreach (var reference in filteredList)
            {
                if (!lstBox.Items.Contains(reference.Reference))
                {
                    lstBox.Items.Add(reference.Reference);
                }
            }
            this.lstBox.EndUpdate();
            SortReferences(this.lstBox);
            this.lstBox.SelectedIndex = -1;
        }

        /// <summary>
        /// Turns the chosen power into the power fragment of the reference preview. HP is first
        /// converted to kW with the plain conversion only when voltage button 5 and the Standard
        /// family radio are both checked, and otherwise with the 690V conversion. The kW number
        /// then picks a letter by magnitude with a scaled integer suffix.
        /// </summary>
        private void UpdateReferenceSelectionBasedOnPower(string selectedPower, string selectedPowerOption)
        {
            string selectedKWPower = string.Empty;
            if (selectedPowerOption == "HP")
            {
                if (this.radioBtn3phaseO5.Checked && this.radioButtonStd.Checked)
                {
                    selectedKWPower = referenceFilterUtility.ToggleHPtokW(selectedPower);
                }
                else
                {
                    selectedKWPower = referenceFilterUtility.ToggleHPtokW690V(selectedPower);
                }
            }
            else
            {
                selectedKWPower = selectedPower;
            }
            // With a null power the split result is null, and the label becomes "***". "5.5kW"
            // splits into "5.5" and an empty tail. Text without "kW" is kept whole as the first
            // part.
            string[] kw = selectedKWPower?.Split(new string[] { "kW" }, StringSplitOptions.None);

            // A value that does not parse as an invariant-culture float leaves the label
            // unchanged, as does a number outside every range below, such as 0.37 or 9.5.
            if (!string.IsNullOrEmpty(kw?[0]))
            {
                Double doublValue;
                if (Double.TryParse(kw[0], NumberStyles.Float, CultureInfo.InvariantCulture, out doublValue))
                {
                    // 0.75 is matched exactly and gives "U07".
                    if (doublValue == 0.75)
                    {
                        this.lblReferencePowerSelection.Text = "U07";
                    }
                    else if (doublValue >= 1 && doublValue <= 9 && doublValue != 0.75)
                    {
                        this.lblReferencePowerSelection.Text = "U" + Convert.ToInt32(doublValue * 10).ToString();
                    }
                    else if (doublValue >= 10 && doublValue <= 99)
                    {
                        this.lblReferencePowerSelection.Text = "D" + Convert.ToInt32(doublValue * 1).ToString();
                    }
                    else if (doublValue >= 100 && doublValue <= 999)
                    {
                        this.lblReferencePowerSelection.Text = "C" + Convert.ToInt32(Math.Floor(doublValue * 0.1)).ToString();
                    }
                    else if (doublValue >= 1000 && doublValue <= 9999)
                    {
                        this.lblReferencePowerSelection.Text = "M" + Convert.ToInt32(doublValue * 0.01).ToString();
                    }
                    else if (doublValue >= 10000 && doublValue <= 99999)
                    {
                        this.lblReferencePowerSelection.Text = "T" + Convert.ToInt32(doublValue * 0.001).ToString();
                    }
                }
            }
            else
            {
                this.lblReferencePowerSelection.Text = "***";
            }
        }
        /// <summary>
        /// Maps the voltage radio text to the voltage fragment of the reference preview. Any other
        /// text, including the per-volt labels, shows "**".
        /// </summary>
        private void UpdateReferenceSelectionBasedOnVoltage(string selectedVoltage)
        {
            switch (selectedVoltage)
            {
                case "200...240V":
                    this.lblReferenceVoltageSelection.Text = "M3";
                    break;
                case "380...480V":
                    this.lblReferenceVoltageSelection.Text = "N4";
                    break;
                case "600...690V":
                    this.lblReferenceVoltageSelection.Text = "Y";
                    break;
                default:
                    this.lblReferenceVoltageSelection.Text = "**";
                    break;
            }
        }
    }
}
