/*
 * Shows a drive's hardware structure (the device itself, its control, power and embedded
 * communication boards, and option-board slots) as rows of a read-only grid bound to a binding
 * list, along with the assembly version and an information group box. Values arrive as (control
 * id, text) pairs through UpdateGridData, which is driven by the presenter that CreateHMIPresenter
 * creates; each id picks one row and one property. Row indices are fixed constants plus an offset
 * that grows by one when an Apm panel serial-number row is inserted at the top, so every row
 * lookup goes through the Row* properties. A third option-board slot row is added at the end of
 * the list or removed from it, depending on firmware checks. Clicking a help icon builds a help
 * topic id and asks the presenter to show it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using CommonDtmPanels.MyDevice.InformationTopology;
using CommonDtmShared.HelpMaintenance;
using CommonDtmShared.PanelBuilder;
using FortisDtmKernelPanels.Properties;
using GUILibraryInterfaces.FunctionalPanel;

namespace FortisDtmKernelPanels.InformationTopologyPanel
{
    /// <summary>
    /// The presenter must exist before BuildLayout for the PS3 flag and the information box
    /// visibility to be read; without it both keep their defaults.
    /// </summary>
    public class FortisInformationTopologyPanel2 : FunctionalPanel
    {
        #region private constants

        // This constant defines the default value to use for the rows below the devicePattern
        //  registered SerialNumberRowTag
        private int TOP_ROW_ADDED = 0;

        // Here is defined the number of the row
        // device name
        public int RowDevice { get { return ROW_DEVICE + TOP_ROW_ADDED; } }
        // control board
        public int RowControlBoard { get { return ROW_CONTROL_BOARD + TOP_ROW_ADDED; } }
        // power board
        public int RowPowerBoard { get { return ROW_POWER_BOARD + TOP_ROW_ADDED; } }
        // embedded board
        public int RowEmbeddedBoard { get { return ROW_EMBEDDED_BOARD + TOP_ROW_ADDED; } }
        // option board 1
        public int RowOb1 { get { return ROW_OB1 + TOP_ROW_ADDED; } }
        // optoin board 2
        public int RowOb2 { get { return ROW_OB2 + TOP_ROW_ADDED; } }
        // optoin board 3
        public int RowOb3 { get { return ROW_OB3 + TOP_ROW_ADDED; } }

        /// <summary>
        /// Index of each row in infoList before the top offset is added. These values must match
        /// the order of the Add calls in InitGrid; ROW_OB3 is the slot C row, which is appended
        /// later as index 6.
        /// </summary>
        private const int ROW_DEVICE = 0;
        private const int ROW_CONTROL_BOARD = 1;
        private const int ROW_POWER_BOARD = 2;
        private const int ROW_EMBEDDED_BOARD = 3;
        private const int ROW_OB1 = 4;
        private const int ROW_OB2 = 5;
        private const int ROW_OB3 = 6;

        /// <summary>
        /// Column indexes that follow the AddRange order in InitializeComponent: colCard is 1,
        /// colReference is 2 and colHelp is 7. Reordering the columns there breaks OnCellClick.
        /// </summary>
        private const int COL_CARD_NAME = 1;
        private const int COL_CARD_REFERENCE = 2;
        private const int COL_HELP_LINK = 7;
        /// <summary>
        /// The first element returned by the option-board help action is unboxed as this enum, so
        /// member order sets the numbers: mrCancel 0, mrOk 1, mrNone 2, mrError 3.
        /// </summary>
        private enum ModalResult { mrCancel, mrOk, mrNone, mrError };

        /// <summary>
        /// A firmware version ending with this text marks shadow firmware, which hides slot C and
        /// blocks updates to the slot C name and reference.
        /// </summary>
        private const string ShadowFamily = "Shadow";

        /// <summary>
        /// The device row's help topic id is this prefix plus the programming manual context, which
        /// gives "HHID=ProgrammingManual".
        /// </summary>
        private const string HELPID_PREFIX = "HHID=";

        /// <summary>
        /// Option-board and embedded-board help topic ids are this prefix followed by the board
        /// reference or "EmbeddedEthernet".
        /// </summary>
        private const string HELPID_PREFIXOB = "HHID=OptionBoard::";

        private const string SHOW_OPTION_BOARD_HELP = "ShowOptionBoardHelp";

        private const string PROGRAMMING_MANUAL_HELP_CONTEXT = "ProgrammingManual";

        /// <summary>
        /// Compared by exact string equality with the device row's version in IsProfisafeSupported.
        /// </summary>
        private const string PROFISAFE_SUPPORTED_FIRMWARE = "V4.3IEXX";

        /// <summary>
        /// Compared by exact string equality with the slot A row's reference in
        /// IsProfisafeSupported.
        /// </summary>
        private const string PROFISAFE_V2_REFRENCE = "VW3A3647";

        private const string GET_DRIVE_FAMILY = "GET_DRIVE_FAMILY";
        #endregion
        #region private members
        /// <summary>
        /// Original device reference list
        /// </summary>
        private IList deviceReferencesList;

        /// <summary>
        /// Original device versions list
        /// </summary>
        private IList deviceVersionsList;

        /// <summary>
        /// HMI presenter.
        /// </summary>
        private FortisTopologyInformationHMIPresenter2 topologyInformationHMIPresenter;

        /// <summary>
        /// Revised or not Ps3_Fdt
        /// </summary>
        private bool isPS3Fdt = false;

        /// <summary>
        /// Set on every FIRMWARE_VERSION_PATH update from the shadow suffix test and read by the
        /// slot C logic.
        /// </summary>
        private bool isShadowFW = false;

        /// <summary>
        /// Makes sure the Apm serial-number row is inserted at most once, so TOP_ROW_ADDED never
        /// goes above 1.
        /// </summary>
        private bool isPanelSerialNumberRowExists = false;

        #endregion

        #region designer members

        private IContainer components;
        private GroupBox gbStructure;
        private GroupBox gbConfiguration;
        private Label lblSoftwareRelease;
        private Label label24;
        private DataGridView dataGridViewStructure;
        private DataGridViewTextBoxColumn colSlot;
        private DataGridViewTextBoxColumn colCard;
        private DataGridViewTextBoxColumn colReference;
        private DataGridViewTextBoxColumn colSerialNumber;
        private DataGridViewTextBoxColumn colFieldbus;
        private DataGridViewTextBoxColumn colAddress;
        private DataGridViewTextBoxColumn colVersion;
        private DataGridViewImageColumn colHelp;
        private GroupBox gpBoxSEPInformation;
        private PictureBox pictureBox1;
        private Label label1;

        #endregion

        #region constructor and initialization

        /// <summary>
        /// InitGrid runs after InitializeComponent because it sets up the columns created there.
        /// </summary>
        public FortisInformationTopologyPanel2()
        {
            InitializeComponent();
            InitGrid();
        }

        /// <summary>
        /// Backing list of the grid. Rows stay in the ROW_* order, shifted by TOP_ROW_ADDED, with
        /// the slot C row always last when present; RemoveAt(RowOb3) depends on that.
        /// </summary>
        private readonly BindingList<CommonDtmPanels.MyDevice.InformationTopology.CommonDeviceInformation> infoList =
            new BindingList<CommonDtmPanels.MyDevice.InformationTopology.CommonDeviceInformation>();
        #endregion

        #region public properties

        /// <summary>
        /// Sets the device reference name
        /// </summary>
        public IList ReferenceList
        {
            set => deviceReferencesList = value;
        }

        /// <summary>
        /// Sets the version name
        /// </summary>
        public IList FirmwareList
        {
            set => deviceVersionsList = value;
        }
        #endregion //public properties

        #region public methods
        /// <summary>
        /// isPS3Fdt must be read before SetSEPInformationPanalVisibility, which uses it. The grid
        /// is bound here and unbound in Unload, so each BuildLayout and Unload pair reattaches the
        /// same list.
        /// </summary>
        public override void BuildLayout(string context)
        {
            base.BuildLayout(context);
            if (topologyInformationHMIPresenter != null)
            {
                isPS3Fdt = (bool)this.topologyInformationHMIPresenter.GetInfo("IsPS3FDT");
            }

            dataGridViewStructure.DataSource = infoList;

            // The label shows the panel assembly's four-part version, and the same text is then
            // passed to the presenter's SetDTMVersion action.
            var version = this.GetType().Assembly.GetName().Version;
            lblSoftwareRelease.Text = version.ToString();
            this.topologyInformationHMIPresenter?.PerformAction("SetDTMVersion", lblSoftwareRelease.Text);
            SetSEPInformationPanalVisibility();
        }

        public override void Unload()
        {
            base.Unload();
            // Detaching the data source leaves infoList and its rows intact for a later
            // BuildLayout.
            dataGridViewStructure.DataSource = null;
        }

        /// <summary>
        /// Initializes the grid panel.
        /// </summary>
        void InitGrid()
        {
            // Columns are bound by hand through DataPropertyName, so automatic column generation
            // is turned off to keep the designer columns as the only ones.
            dataGridViewStructure.AllowUserToAddRows = false;
            dataGridViewStructure.AutoGenerateColumns = false;

            // Six rows in ROW_DEVICE to ROW_OB2 order. Only the device and embedded board rows
            // start with a help icon, and the option-board rows get one when their name is set.
            infoList.Add(new CommonDeviceInformation { Card = Resources.DEVICE, HelpLink = Resources.HelpManualIcon });
            infoList.Add(new CommonDeviceInformation { Card = Resources.CONTROL_BOARD });
            infoList.Add(new CommonDeviceInformation { Card = Resources.POWER_BOARD });
            infoList.Add(new CommonDeviceInformation { Card = Resources.EMBEDDED_COMM_BOARD, HelpLink = Resources.HelpManualIcon });
            infoList.Add(new CommonDeviceInformation { Slot = Resources.SLOT_A });
            infoList.Add(new CommonDeviceInformation { Slot = Resources.SLOT_B });

            colSlot.DataPropertyName = nameof(CommonDeviceInformation.Slot);
            colCard.DataPropertyName = nameof(CommonDeviceInformation.Card);
            colReference.DataPropertyName = nameof(CommonDeviceInformation.Reference);
            colSerialNumber.DataPropertyName = nameof(CommonDeviceInformation.SerialNumber);
            colFieldbus.DataPropertyName = "Fieldbus";
            colAddress.DataPropertyName = nameof(CommonDeviceInformation.Address);
            colVersion.DataPropertyName = nameof(CommonDeviceInformation.Version);
            colHelp.DataPropertyName = nameof(CommonDeviceInformation.HelpLink);
            // A null NullValue makes rows without a HelpLink show an empty cell rather than the
            // image column's default placeholder image.
            colHelp.DefaultCellStyle.NullValue = null;
        }

        /// <summary>
        /// Creates the HMI presenter.
        /// </summary>
        /// <param name="id">
        /// The  id.
        /// </param>
        /// <returns>
        /// The
        /// <see cref="GUILibraryInterfaces.UIPresenter.HMIPresenter"/>
        /// .
        /// </returns>
        public override GUILibraryInterfaces.UIPresenter.HMIPresenter CreateHMIPresenter(string id)
        {
            // The presenter is created once; later calls return the first instance and ignore the
            // new id.
            if (this.topologyInformationHMIPresenter == null)
            {
                this.topologyInformationHMIPresenter = new FortisTopologyInformationHMIPresenter2(id, this);
            }

            return this.topologyInformationHMIPresenter;
        }

        /// <summary>
        /// Returns null until CreateHMIPresenter has run.
        /// </summary>
        public override GUILibraryInterfaces.UIPresenter.HMIPresenter GetHMIPresenter(string id)
        {
            return this.topologyInformationHMIPresenter;
        }

        /// <summary>
        /// Changes the LabelValue control description.
        /// </summary>
        /// <param name="controlId">
        /// Id of control.
        /// </param>
        /// <param name="value">
        /// New description.
        /// </param>
        public void ChangeLabelValue(string controlId, string value)
        {
            // Calls from other threads are queued to the UI thread with BeginInvoke, and the
            // method runs again there, so the caller does not wait for the update.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    this.ChangeLabelValue(controlId, value);
                }));

                return;
            }

            // Only REFERENCE_PATH is handled, and it is forwarded to UpdateGridData; other ids are
            // ignored.
            switch (controlId)
            {
                case "REFERENCE_PATH":
                    this.UpdateGridData(controlId, value);
                    break;
            }
        }

        /// <summary>
        /// Refreshes the Apm serial-number row only when the status asks for it; any exception from
        /// the presenter or the list is swallowed and the grid keeps its previous state.
        /// </summary>
        internal void OnSetRegistrationStatus(RegistrationStatusInfo registrationInfo)
        {
            try
            {
                if (registrationInfo?.ShowRegistraionStatus == true)
                {
                    UpdateApmPanelSerialNumberRowData();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads the serial number from the model that the POPULATE_MODEL action returns and passes
        /// it, possibly null, to the presenter before the row check. The first non-null value
        /// inserts a row at index 0 and raises the offset to 1, so RowDevice becomes 1 and RowOb3
        /// becomes 7. Later values do not update that row.
        /// </summary>
        private void UpdateApmPanelSerialNumberRowData()
        {
            string apmSerialNumber = string.Empty;
            apmSerialNumber = ((this.topologyInformationHMIPresenter?.PerformAction("POPULATE_MODEL", null) as ApmInfoModel)?.RegistrationInfo?.PanelInfo.PanelSerialNo);
            this.topologyInformationHMIPresenter.PerformAction("UpdateApmSerialNumberAttrib", apmSerialNumber);
            if (apmSerialNumber != null && !isPanelSerialNumberRowExists)
            {
                infoList.Insert(this.TOP_ROW_ADDED, new CommonDeviceInformation { Card = Resources.ApmPanelSerialNumber, SerialNumber = apmSerialNumber });
                this.TOP_ROW_ADDED += 1;
                isPanelSerialNumberRowExists = true;
            }
        }

        /// <summary>
        /// Updates the data in HardwareDescription data grid.
        /// </summary>
        /// <param name="controlId">
        /// Control id.
        /// </param>
        /// <param name="value">
        /// Value text.
        /// </param>
        public void UpdateGridData(string controlId, string value)
        {
            // Same UI-thread marshalling as ChangeLabelValue. Each control id writes a single
            // property of one row found through the Row* properties, so ids keep pointing at the
            // right row after the Apm row is inserted. Any exception stops the update and is
            // swallowed, and unknown ids do nothing.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    this.UpdateGridData(controlId, value);
                }));
                return;
            }

            try
            {
                switch (controlId)
                {
                    case "REFERENCE_PATH":
                        infoList[this.RowDevice].Reference = value;
                        break;
                    case "PRODUCT_SERIALNUMBER_PATH":
                        infoList[this.RowDevice].SerialNumber = value;
                        break;
                    case "APM_PANEL_SERIALNUMBER_PATH":
                        // The value is ignored here because the serial number is read from the
                        // presenter model instead.
                        UpdateApmPanelSerialNumberRowData();
                        break;
                    case "FIRMWARE_VERSION_PATH":
                        // For example "V1.2_Shadow" sets the flag and stores "V1.2"; any other
                        // value clears the flag and is stored unchanged.
                        if (value.EndsWith(ShadowFamily))
                        {
                            this.isShadowFW = true;
                            value = GetFirmwareRemovingShadow(value);
                        }
                        else
                        {
                            this.isShadowFW = false;
                        }

                        infoList[this.RowDevice].Version = value;
                        break;
                    // One vendor name is copied to the device, control board, power board and
                    // embedded board rows.
                    case "VENDORNAME_PATH":
                        infoList[this.RowDevice].VendorName = value;
                        infoList[this.RowControlBoard].VendorName = value;
                        infoList[this.RowPowerBoard].VendorName = value;
                        infoList[this.RowEmbeddedBoard].VendorName = value;
                        break;
                    case "FIELDBUS_PATH":
                        infoList[this.RowDevice].FieldBus = value;
                        break;
                    case "FIELDBUS_ADDRESS_PATH":
                        infoList[this.RowDevice].Address = value;
                        break;
                    case "CTRL_REFERENCE_SELECTED_ITEM_PATH":
                        infoList[this.RowControlBoard].Reference = value;
                        break;
                    case "CTRL_SERIALNUMBER_SELECTED_ITEM_PATH":
                        infoList[this.RowControlBoard].SerialNumber = value;
                        break;
                    case "CTRL_FIRMWARE_VERSION_SELECTED_ITEM_PATH":
                        infoList[this.RowControlBoard].Version = value;
                        break;
                    case "PWR_REFERENCE_SELECTED_ITEM_PATH":
                        infoList[this.RowPowerBoard].Reference = value;
                        break;
                    case "PWR_SERIALNUMBER_SELECTED_ITEM_PATH":
                        infoList[this.RowPowerBoard].SerialNumber = value;
                        break;
                    case "PWR_FIRMWARE_VERSION_SELECTED_ITEM_PATH":
                        infoList[this.RowPowerBoard].Version = value;
                        break;
                    case "OB1_NAME_SELECTED_ITEM_PATH":
                        // A name containing either Profinet resource text is cut at its first
                        // space, so "X Y" becomes "X"; other names are kept whole before the
                        // display-name trimming below.
                        infoList[this.RowOb1].Card = value.Contains(Resources.PROFINETV1) || value.Contains(Resources.PROFINETV2) ? value.Remove(value.IndexOf(' ')) : value;
                        // A "none" board gets a 1x1 bitmap instead of the help icon, so its help
                        // cell shows nothing clickable, while any other board shows the icon.
                        if (infoList[this.RowOb1].Card.Equals(Resources.OPTION_BOARD_NONE, StringComparison.InvariantCulture))
                        {
                            infoList[this.RowOb1].HelpLink = new Bitmap(1, 1);
                        }
                        else
                        {
                            infoList[this.RowOb1].HelpLink = Resources.HelpManualIcon;
                        }

                        // Trimming runs after the "none" test, so the test sees the name before
                        // any parenthesised part is removed.
                        infoList[this.RowOb1].Card = ChangeOptionBoardDisplayName(infoList[this.RowOb1].Card);
                        break;
                    case "OB1_REFERENCE_SELECTED_ITEM_PATH":
                        infoList[this.RowOb1].Reference = value;
                        break;
                    case "OB1_SERIALNUMBER_SELECTED_ITEM_PATH":
                        infoList[this.RowOb1].SerialNumber = value;
                        break;
                    case "OB1_FIRMWARE_VERSION_SELECTED_ITEM_PATH":
                        infoList[this.RowOb1].Version = value;
                        break;
                    case "OB1_VENDORNAME_SELECTED_ITEM_PATH":
                        infoList[this.RowOb1].VendorName = value;
                        break;
                    case "OB1_FIELDBUS_PATH":
                        infoList[this.RowOb1].FieldBus = value;
                        break;
                    case "OB1_FIELDBUS_ADDRESS_PATH":
                        infoList[this.RowOb1].Address = value;
                        break;
                    case "OB2_NAME_SELECTED_ITEM_PATH":
                        infoList[this.RowOb2].Card = value;
                        if (infoList[this.RowOb2].Card.Equals(Resources.OPTION_BOARD_NONE, StringComparison.InvariantCulture))
                        {
                            infoList[this.RowOb2].HelpLink = new Bitmap(1, 1);
                        }
                        else
                        {
                            infoList[this.RowOb2].HelpLink = Resources.HelpManualIcon;
                        }

                        infoList[this.RowOb2].Card = ChangeOptionBoardDisplayName(infoList[this.RowOb2].Card);
                        break;
                    case "OB2_REFERENCE_SELECTED_ITEM_PATH":
                        infoList[this.RowOb2].Reference = value;
                        break;
                    case "OB2_SERIALNUMBER_SELECTED_ITEM_PATH":
                        infoList[this.RowOb2].SerialNumber = value;
                        break;
                    case "OB2_FIRMWARE_VERSION_SELECTED_ITEM_PATH":
                        infoList[this.RowOb2].Version = value;
                        break;
                    case "OB2_VENDORNAME_SELECTED_ITEM_PATH":
                        infoList[this.RowOb2].VendorName = value;
                        break;
                    case "OB2_FIELDBUS_PATH":
                        infoList[this.RowOb2].FieldBus = value;
                        break;
                    case "OB2_FIELDBUS_ADDRESS_PATH":
                        infoList[this.RowOb2].Address = value;
                        break;
                    case "OB3_NAME_SELECTED_ITEM_PATH":
                        // With shadow firmware the return leaves UpdateGridData completely, so the
                        // slot C name update is dropped.
                        if (isShadowFW)
                        {
                            return;
                        }

                        // The slot C row may not exist, so ElementAtOrDefault returns null instead
                        // of throwing and the update is skipped. The same guard is used for every
                        // OB3 id.
                        if (infoList?.ElementAtOrDefault(this.RowOb3) is { } b)
                        {
	                        b.Card = value;
	                        if (b.Card.Equals(Resources.OPTION_BOARD_NONE, StringComparison.InvariantCulture))
	                        {
		                        b.HelpLink = new Bitmap(1, 1);
	                        }
	                        else
	                        {
		                        b.HelpLink = Resources.HelpManualIcon;
	                        }

	                        b.Card = ChangeOptionBoardDisplayName(b.Card);
                        }

                        break;
                    case "OB3_REFERENCE_SELECTED_ITEM_PATH":
                        // Like the name, the slot C reference is dropped while shadow firmware is
                        // active.
                        if (this.isShadowFW)
                        {
                            return;
                        }

                        if (infoList?.ElementAtOrDefault(this.RowOb3) is { } c)
                        {
	                        infoList[this.RowOb3].Reference = value;
                        }
                        break;
                    case "OB3_SERIALNUMBER_SELECTED_ITEM_PATH":
                        if (infoList?.ElementAtOrDefault(this.RowOb3) is { } d)
                        {
	                        infoList[this.RowOb3].SerialNumber = value;
                        }
                        break;
                    case "OB3_FIRMWARE_VERSION_SELECTED_ITEM_PATH":
                        if (infoList?.ElementAtOrDefault(this.RowOb3) is { } da)
                        {
	                        infoList[this.RowOb3].Version = value;
                        }
                        break;
                    case "OB3_VENDORNAME_SELECTED_ITEM_PATH":
                        if (infoList?.ElementAtOrDefault(this.RowOb3) is { } db)
                        {
	                        infoList[this.RowOb3].VendorName = value;
                        }
                        break;
                    case "OB3_FIELDBUS_PATH":
                        if (infoList?.ElementAtOrDefault(this.RowOb3) is { } dc)
                        {
	                        infoList[this.RowOb3].FieldBus = value;
                        }
                        break;
                    case "OB3_FIELDBUS_ADDRESS_PATH":
                        if (infoList?.ElementAtOrDefault(this.RowOb3) is { } dd)
                        {
	                        infoList[this.RowOb3].Address = value;
                        }
                        break;
                    case "EMBEDDED_COMM_FIELDBUS_ADDRESS_PATH":
                        infoList[this.RowEmbeddedBoard].Address = value;
                        break;
                    case "EMBEDDED_COMM_FIELDBUS_PATH":
                        infoList[this.RowEmbeddedBoard].FieldBus = value;
                        break;
                    case "ETHERNET_CARD_FIRMWARE_VERSION_SELECTED_ITEM_PATH":
                        infoList[this.RowEmbeddedBoard].Version = value;
                        break;
                    case "ETHERNET_CARD_SERIALNUMBER_SELECTED_ITEM_PATH":
                        infoList[this.RowEmbeddedBoard].SerialNumber = value;
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// True appends a slot C row whose card is "none" if none exists; false removes the row at
        /// RowOb3 if a slot C row exists. Both directions are no-ops when the list already matches,
        /// so repeated calls add no duplicates.
        /// </summary>
        internal void AddOrRemoveOB3Slot(bool state)
        {
            try
            {
                if (state == true)
                {
                    if (!infoList.Where(s => s.Slot == Resources.SLOT_C).Any())
                    {
                        infoList.Add(new CommonDeviceInformation { Slot = Resources.SLOT_C, Card = Resources.OPTION_BOARD_NONE });
                    }
                }

                if (state == false)
                {
                    if (infoList.Where(s => s.Slot == Resources.SLOT_C).Any())
                    {
                        infoList.RemoveAt(this.RowOb3);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Slot C is removed when neither safety firmware nor Profisafe support is found. Otherwise
        /// it is added when either holds and the firmware is not shadow, and shadow firmware
        /// removes it anyway. The result depends on the version and slot A reference already being
        /// written by UpdateGridData, so call this after those updates.
        /// </summary>
        internal void ValidateOB3SlotVisible()
        {
            try
            {
                if (!this.IsSafetySupportedFirmware() && !this.IsProfisafeSupported())
                {
                    if (infoList.Where(s => s.Slot == Resources.SLOT_C).Any())
                    {
                        infoList.RemoveAt(this.RowOb3);
                    }
                }

                if (!this.isShadowFW)
                {
                    if (IsSafetySupportedFirmware())
                    {
                        if (!infoList.Where(s => s.Slot == Resources.SLOT_C).Any())
                        {
                            infoList.Add(new CommonDeviceInformation { Slot = Resources.SLOT_C });
                        }
                    }

                    if (IsProfisafeSupported())
                    {
                        if (!infoList.Where(s => s.Slot == Resources.SLOT_C).Any())
                        {
                            infoList.Add(new CommonDeviceInformation { Slot = Resources.SLOT_C });
                        }
                    }
                }
                else
                {
                    if (infoList.Where(s => s.Slot == Resources.SLOT_C).Any())
                    {
                        infoList.RemoveAt(this.RowOb3);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// True only when the presenter reports the drive family flag, the device version equals
        /// PROFISAFE_SUPPORTED_FIRMWARE exactly and the slot A reference equals
        /// PROFISAFE_V2_REFRENCE exactly. A missing presenter or any exception yields false.
        /// </summary>
        private bool IsProfisafeSupported()
        {
            var isProfiSafeSupported = false;
            try
            {
	            if (this.topologyInformationHMIPresenter is not null)
	            {
		            var isV4 = (bool)this.topologyInformationHMIPresenter.GetInfo(GET_DRIVE_FAMILY);
		            isProfiSafeSupported = isV4 &&
		                                   infoList[this.RowDevice]?.Version == PROFISAFE_SUPPORTED_FIRMWARE &&
		                                   infoList[this.RowOb1]?.Reference == PROFISAFE_V2_REFRENCE;
	            }
            }
            catch (Exception)
            {
            }

            return isProfiSafeSupported;
        }

        /// <summary>
        /// Parses characters 1 to 3 of the device version as an invariant decimal. For example
        /// "V2.1IE01" gives 2.1, which returns true, "V4.3IE05" gives 4.3, true, and "V4.2IE01"
        /// gives 4.2, false. Versions of three characters or fewer, and text that does not parse,
        /// return false.
        /// </summary>
        private bool IsSafetySupportedFirmware()
        {
            try
            {
	            if (infoList[this.RowDevice].Version != null && infoList[this.RowDevice].Version.Length > 3)
	            {
		            var dtmFirmwareVersion = Convert.ToDecimal(infoList[this.RowDevice].Version.Substring(1, 3),
			            CultureInfo.InvariantCulture);
		            if (dtmFirmwareVersion == (decimal)2.1 || dtmFirmwareVersion >= (decimal)4.3)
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

        #endregion

        private void dataGridViewStructure_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
        }

        /// <summary>
        /// Reacts only to clicks in the help column on the device, embedded board or option-board
        /// rows. The device row always uses the programming manual topic, option boards use the
        /// reference in column 2, and the embedded board ends with a fixed topic whatever its
        /// reference. Empty option-board references produce no topic and nothing is shown.
        /// </summary>
        private void OnCellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == COL_HELP_LINK)
            {
                if (e.RowIndex == RowOb1 ||
                    e.RowIndex == RowOb2 ||
                    e.RowIndex == RowOb3 ||
                    e.RowIndex == RowEmbeddedBoard ||
                    e.RowIndex == RowDevice)
                {
                    var helpTopicId = string.Empty;
                    var referenceName = e.RowIndex == RowDevice
                        ? PROGRAMMING_MANUAL_HELP_CONTEXT
                        : this.dataGridViewStructure[COL_CARD_REFERENCE, e.RowIndex].Value as string;
                    if (!string.IsNullOrEmpty(referenceName) && e.RowIndex == RowDevice)
                    {
                        helpTopicId = HELPID_PREFIX + referenceName;
                    }
                    else if (!string.IsNullOrEmpty(referenceName))
                    {
                        helpTopicId = HELPID_PREFIXOB + referenceName;
                    }

                    if (e.RowIndex == RowEmbeddedBoard)
                    {
                        helpTopicId = HELPID_PREFIXOB + "EmbeddedEthernet";
                    }

                    if (!string.IsNullOrEmpty(helpTopicId))
                    {
                        // ShowHelp3 is expected to overwrite result; if it stays -1, the presenter
                        // is asked through SHOW_OPTION_BOARD_HELP with the topic id and help file
                        // path, and help is shown only when that action returns an array whose
                        // first element is mrOk.
                        var result = -1;
                        this.topologyInformationHMIPresenter.ShowHelp3(helpTopicId, out result);
                        var chm = this.topologyInformationHMIPresenter.HelpManager.HelpFilePath;

                        if (result == -1)
                        {
                            // help file not exist
                            var args = new object[] { helpTopicId, chm };
                            var returnResult =
                                this.topologyInformationHMIPresenter.PerformAction(SHOW_OPTION_BOARD_HELP, args);
                            if (returnResult != null)
                            {
                                var returnValues = returnResult as object[];
                                if (returnValues != null && returnValues.Length > 0 &&
                                    (ModalResult)returnValues[0] == ModalResult.mrOk)
                                {
                                    this.topologyInformationHMIPresenter.ShowHelp(helpTopicId);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The information box is visible only when the device is neither a PS3 FDT nor a SEP
        /// device; with no presenter its visibility is left as designed.
        /// </summary>
        private void SetSEPInformationPanalVisibility()
        {
            if (this.topologyInformationHMIPresenter is not null)
            {
                var isSepDevice = (bool)this.topologyInformationHMIPresenter.GetInfo("SEPStatus");
                gpBoxSEPInformation.Visible = !this.isPS3Fdt && !isSepDevice;
            }
        }

        /// <summary>
        /// Removes as many characters as "_Shadow" has, seven, from the end of the text.
        /// </summary>
        private string GetFirmwareRemovingShadow(string firmware)
        {
            var extendedFw = "_Shadow";
            return firmware.Substring(0, firmware.Length - extendedFw.Length);
        }

        /// <summary>
        /// Change OptionBoard DisplayName For MMD Flow Eg : Old DisplayName - VW3A37202 (Preferred Firmware
        /// V1.1IE05)(Discontinued) The function will change the Displayname to VW3A37202
        /// </summary>
        /// <param name="cardName">Return filtered cardName based on requirement</param>
        private string ChangeOptionBoardDisplayName(string cardName)
        {
            // A name with both "(" and "VW" is cut before the first "(" and trimmed, so "VWX
            // (A)(B)" becomes "VWX". Any other name is only trimmed. A null name throws, which
            // UpdateGridData swallows.
            string obCardnameBeforeStringManipulation;
            int indexOfPattern = cardName.IndexOf("(", StringComparison.InvariantCulture);
            if (indexOfPattern != -1 && cardName.IndexOf("VW", StringComparison.InvariantCulture) != -1)
            {
                obCardnameBeforeStringManipulation = cardName.Substring(0, indexOfPattern).Trim();
            }
            else
            {
                obCardnameBeforeStringManipulation = cardName.Trim();
            }

            return obCardnameBeforeStringManipulation;
        }

        /// <summary>
        /// Disposes designer components only on an explicit dispose, then hands the rest to the
        /// base panel.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The column order given to AddRange defines the COL_* indexes, and
        /// CellContentClick is wired to OnCellClick, so help opens when a click lands on the cell
        /// content.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle alternatingRowsStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle columnHeadersStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle rowsStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle slotColumnStyle = new DataGridViewCellStyle();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FortisInformationTopologyPanel2));
            DataGridViewCellStyle cardColumnStyle = new DataGridViewCellStyle();
            this.gbStructure = new GroupBox();
            this.dataGridViewStructure = new DataGridView();
            this.colSlot = new DataGridViewTextBoxColumn();
            this.colCard = new DataGridViewTextBoxColumn();
            this.colReference = new DataGridViewTextBoxColumn();
            this.colSerialNumber = new DataGridViewTextBoxColumn();
            this.colFieldbus = new DataGridViewTextBoxColumn();
            this.colAddress = new DataGridViewTextBoxColumn();
            this.colVersion = new DataGridViewTextBoxColumn();
            this.colHelp = new DataGridViewImageColumn();
            this.pictureBox1 = new PictureBox();
            this.gbConfiguration = new GroupBox();
            this.lblSoftwareRelease = new Label();
            this.label24 = new Label();
            this.gpBoxSEPInformation = new GroupBox();
            this.label1 = new Label();
            this.gbStructure.SuspendLayout();
            ((ISupportInitialize)this.dataGridViewStructure).BeginInit();
            ((ISupportInitialize)this.pictureBox1).BeginInit();
            this.gbConfiguration.SuspendLayout();
            this.gpBoxSEPInformation.SuspendLayout();
            this.SuspendLayout();
            //
            // gbStructure
            //
            this.gbStructure.Controls.Add(this.dataGridViewStructure);
            resources.ApplyResources(this.gbStructure, "gbStructure");
            this.gbStructure.ForeColor = Color.FromArgb(79, 166, 0);
            this.gbStructure.Name = "gbStructure";
            this.gbStructure.TabStop = false;
            //
            // dataGridViewStructure
            //
            this.dataGridViewStructure.AllowUserToResizeColumns = false;
            this.dataGridViewStructure.AllowUserToResizeRows = false;
            alternatingRowsStyle.BackColor = Color.WhiteSmoke;
            alternatingRowsStyle.ForeColor = Color.Black;
            alternatingRowsStyle.SelectionBackColor = Color.WhiteSmoke;
            alternatingRowsStyle.SelectionForeColor = Color.Black;
            this.dataGridViewStructure.AlternatingRowsDefaultCellStyle = alternatingRowsStyle;
            this.dataGridViewStructure.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            this.dataGridViewStructure.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            this.dataGridViewStructure.BackgroundColor = Color.White;
            this.dataGridViewStructure.BorderStyle = BorderStyle.None;
            this.dataGridViewStructure.CellBorderStyle = DataGridViewCellBorderStyle.None;
            this.dataGridViewStructure.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            columnHeadersStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            columnHeadersStyle.BackColor = Color.WhiteSmoke;
            columnHeadersStyle.Font = new Font("Arial", 11F, FontStyle.Bold);
            columnHeadersStyle.ForeColor = Color.FromArgb(79, 166, 0);
            columnHeadersStyle.WrapMode = DataGridViewTriState.False;
            this.dataGridViewStructure.ColumnHeadersDefaultCellStyle = columnHeadersStyle;
            this.dataGridViewStructure.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewStructure.Columns.AddRange(new DataGridViewColumn[]
            {
                this.colSlot,
                this.colCard,
                this.colReference,
                this.colSerialNumber,
                this.colFieldbus,
                this.colAddress,
                this.colVersion,
                this.colHelp
            });
            resources.ApplyResources(this.dataGridViewStructure, "dataGridViewStructure");
            this.dataGridViewStructure.EnableHeadersVisualStyles = false;
            this.dataGridViewStructure.GridColor = Color.White;
            this.dataGridViewStructure.MultiSelect = false;
            this.dataGridViewStructure.Name = "dataGridViewStructure";
            this.dataGridViewStructure.ReadOnly = true;
            this.dataGridViewStructure.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this.dataGridViewStructure.RowHeadersVisible = false;
            rowsStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            rowsStyle.BackColor = Color.White;
            rowsStyle.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            rowsStyle.ForeColor = SystemColors.ControlText;
            rowsStyle.SelectionBackColor = Color.White;
            rowsStyle.SelectionForeColor = SystemColors.ControlText;
            rowsStyle.WrapMode = DataGridViewTriState.False;
            this.dataGridViewStructure.RowsDefaultCellStyle = rowsStyle;
            this.dataGridViewStructure.RowTemplate.Height = 24;
            this.dataGridViewStructure.CellContentClick += new DataGridViewCellEventHandler(this.OnCellClick);
            //
            // colSlot
            //
            this.colSlot.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            slotColumnStyle.Font = new Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            slotColumnStyle.ForeColor = Color.FromArgb(79, 166, 0);
            this.colSlot.DefaultCellStyle = slotColumnStyle;
            this.colSlot.FillWeight = 25F;
            resources.ApplyResources(this.colSlot, "colSlot");
            this.colSlot.MaxInputLength = 2;
            this.colSlot.Name = "colSlot";
            this.colSlot.ReadOnly = true;
            //
            // colCard
            //
            this.colCard.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            cardColumnStyle.Font = new Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            cardColumnStyle.ForeColor = Color.Black;
            this.colCard.DefaultCellStyle = cardColumnStyle;
            this.colCard.FillWeight = 280F;
            resources.ApplyResources(this.colCard, "colCard");
            this.colCard.Name = "colCard";
            this.colCard.ReadOnly = true;
            //
            // colReference
            //
            this.colReference.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.colReference, "colReference");
            this.colReference.Name = "colReference";
            this.colReference.ReadOnly = true;
            //
            // colSerialNumber
            //
            this.colSerialNumber.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.colSerialNumber.FillWeight = 180F;
            resources.ApplyResources(this.colSerialNumber, "colSerialNumber");
            this.colSerialNumber.Name = "colSerialNumber";
            this.colSerialNumber.ReadOnly = true;
            //
            // colFieldbus
            //
            this.colFieldbus.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.colFieldbus.FillWeight = 170F;
            resources.ApplyResources(this.colFieldbus, "colFieldbus");
            this.colFieldbus.Name = "colFieldbus";
            this.colFieldbus.ReadOnly = true;
            //
            // colAddress
            //
            this.colAddress.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.colAddress, "colAddress");
            this.colAddress.Name = "colAddress";
            this.colAddress.ReadOnly = true;
            this.colAddress.Resizable = DataGridViewTriState.True;
            this.colAddress.SortMode = DataGridViewColumnSortMode.NotSortable;
            //
            // colVersion
            //
            this.colVersion.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.colVersion, "colVersion");
            this.colVersion.Name = "colVersion";
            this.colVersion.ReadOnly = true;
            this.colVersion.SortMode = DataGridViewColumnSortMode.NotSortable;
            //
            // colHelp
            //
            this.colHelp.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.colHelp, "colHelp");
            this.colHelp.Name = "colHelp";
            this.colHelp.ReadOnly = true;
            //
            // pictureBox1
            //
            this.pictureBox1.Image = Resources.Info_icon;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            //
            // gbConfiguration
            //
            this.gbConfiguration.Controls.Add(this.lblSoftwareRelease);
            this.gbConfiguration.Controls.Add(this.label24);
            resources.ApplyResources(this.gbConfiguration, "gbConfiguration");
            this.gbConfiguration.ForeColor = Color.FromArgb(79, 166, 0);
            this.gbConfiguration.Name = "gbConfiguration";
            this.gbConfiguration.TabStop = false;
            //
            // lblSoftwareRelease
            //
            resources.ApplyResources(this.lblSoftwareRelease, "lblSoftwareRelease");
            this.lblSoftwareRelease.ForeColor = SystemColors.ControlText;
            this.lblSoftwareRelease.Name = "lblSoftwareRelease";
            //
            // label24
            //
            resources.ApplyResources(this.label24, "label24");
            this.label24.ForeColor = SystemColors.ControlDarkDark;
            this.label24.Name = "label24";
            //
            // gpBoxSEPInformation
            //
            this.gpBoxSEPInformation.Controls.Add(this.label1);
            this.gpBoxSEPInformation.Controls.Add(this.pictureBox1);
            this.gpBoxSEPInformation.ForeColor = Color.FromArgb(79, 166, 0);
            resources.ApplyResources(this.gpBoxSEPInformation, "gpBoxSEPInformation");
            this.gpBoxSEPInformation.Name = "gpBoxSEPInformation";
            this.gpBoxSEPInformation.TabStop = false;
            //
            // label1
            //
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = Color.FromArgb(79, 166, 0);
            this.label1.Name = "label1";
            //
            // FortisInformationTopologyPanel2
            //
            this.AutoScaleMode = AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.BackColor = Color.White;
            this.Controls.Add(this.gpBoxSEPInformation);
            this.Controls.Add(this.gbConfiguration);
            this.Controls.Add(this.gbStructure);
            this.Name = "FortisInformationTopologyPanel2";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = default(GUILibraryInterfaces.Common.PropertyModel.OperationValue);
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = default(GUILibraryInterfaces.Common.PropertyModel.OperationValue);
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = default(GUILibraryInterfaces.Common.PropertyModel.OperationValue);
            this.gbStructure.ResumeLayout(false);
            ((ISupportInitialize)this.dataGridViewStructure).EndInit();
            ((ISupportInitialize)this.pictureBox1).EndInit();
            this.gbConfiguration.ResumeLayout(false);
            this.gbConfiguration.PerformLayout();
            this.gpBoxSEPInformation.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
