/*
 * Hosts a WinForms topology panel where the user picks a device reference, firmware version,
 * maximum current and option board, and names the device. Each user choice is sent to the
 * presenter as a named rule context through ExecuteRuleContext. PopulateTopologyData rebinds every
 * list from a topology model while _uiUpdateInProgress is set, so the selection events raised by
 * that rebinding are not sent back as rule contexts. The public Update methods can be called from
 * any thread because they re-post themselves to the UI thread. On OK, ValidateDialog may ask for a
 * partial factory-setting confirmation before ClickingButtonOK writes values back to the model.
 */
namespace AtsOptimumDtmKernelPanels.TopologyPanel
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using System.Reflection;
	using HMIDeviceLibrary.TopologyPanel;
	using System.Windows.Forms;
	using System.Text.RegularExpressions;
    using System.Globalization;
    using UIMessagesLibrary;
	using GUILibraryInterfaces.UIPresenter;
	using AtsOptimumDtmModel;

    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Not applicable")]

	public class AtsOptimumTopology : TopologyHMIPanel
	{
		/// <summary>
		/// Shown in the reference highlight label from construction until
		/// UpdateCurrentReferenceLabel replaces it.
		/// </summary>
		private const string DefaultReference = "--";

		private const string AdvancedOptionBoard = "EtherNet/IP - ModbusTCP";

		private const string CREATE_TOPOLOGY_BTN_MANAGEMENT = "createTopologyButtonManagement";

		/// <summary>
		/// Set by ValidateDeviceName to the outcome of the most recent key press in the device name
		/// box: true if that key was rejected. txtBoxDeviceName_TextChanged reads it.
		/// </summary>
		private bool _suppressKeyPressForDeviceName;
		/// <summary>
		/// Holds the model's current reference after UpdateReferences, or empty if the model has
		/// none. It decides whether pressing Enter or editing the device name may enable the
		/// topology button.
		/// </summary>
		private string _chosenReference = string.Empty;
		/// <summary>
		/// Null until BuildLayout runs, and also null if the base presenter is not an
		/// AtsOptimumTopologyHmiPresenter. Some handlers guard it with ?. and others dereference it
		/// directly.
		/// </summary>
		private AtsOptimumTopologyHmiPresenter _atsOptimumsTopologyHmiPresenter;
		/// <summary>
		/// True only while PopulateTopologyData runs. Assigning DataSource and SelectedItem raises
		/// selection and text events, and the handlers check this flag so that those programmatic
		/// changes are not treated as user input.
		/// </summary>
		private bool _uiUpdateInProgress;
		/// <summary>
		/// The model last passed to PopulateTopologyData, or null before the first call. The Update
		/// helpers, ValidateDialog and ClickingButtonOK all read it.
		/// </summary>
		private AtsOptimumDtmTopologyModel _currentTopologyObj;

		/// <summary>
		/// Gets or sets the blacklist regex.
		/// </summary>
		/// <value>
		/// The blacklist regex.
		/// </value>
		private Regex BlackListRegex { get; set; } = new Regex("[`{}|*<>]");

		/// <summary>
		/// Initializes a new instance of the <see cref="AtsOptimumTopology"/> class.
		/// </summary>
		public AtsOptimumTopology()
		{
			// Must run first, because it creates every control that the next two lines touch.
			this.InitializeComponent();
			this.lblReferenceHighlight.Text = DefaultReference;
			this.psButtonHelp.Click += new EventHandler(this.buttonHelp_Click);
		}
		/// <summary>
		/// Build the layout for the current panel.
		/// </summary>
		/// <param name="context">The context.</param>
		public override void BuildLayout(string context)
		{        
			// The base layout runs before the presenter field is read.
			base.BuildLayout(context);
			// The as-cast gives null for any other presenter type.
			// SetSepInformationPanelVisibility checks for that null.
			this._atsOptimumsTopologyHmiPresenter = this.topologyHMIPresenter as AtsOptimumTopologyHmiPresenter;
			this.SetSepInformationPanelVisibility();
			this.EnableDeviceNameControl();
		}
		/// <summary>
		/// Handle OK button click event.
		/// </summary>
		protected override void ClickingButtonOK()
		{
			// An empty device name box leaves the model's existing name unchanged rather than
			// clearing it.
			if (this._currentTopologyObj != null && !string.IsNullOrEmpty(this.txtBoxDeviceName.Text))
			{
				this._currentTopologyObj.DeviceName = this.txtBoxDeviceName.Text;
			}

			// The device name is written to the model first, so this push includes it.
			this._atsOptimumsTopologyHmiPresenter?.UpdateValueToModel();
		}
		/// <summary>
		/// Validates the dialog.
		/// </summary>
		/// <returns>Boolean.</returns>
		protected override bool ValidateDialog()
		{
			bool status = true;
			if (this.IsPartialFactorySettingRequired())
			{
				// Compares the model's current firmware with its previous firmware. If the model
				// is null, both sides are null and the flag is false.
				bool isFirmWareVersionChanged = this._currentTopologyObj?.CurrentFirmwareVersion != this._currentTopologyObj?.PreviousFirmwareVersion;

				// A declined confirmation makes validation fail.
				if (!this._atsOptimumsTopologyHmiPresenter.ShowPartialFactorySettingSafetyDialogue(isFirmWareVersionChanged))
				{
					status = false;
				}
			}

			// && short-circuits, so base.ValidateDialog is not called at all when the user
			// declined the confirmation.
			return status && base.ValidateDialog();
		}
		/// <summary>
		/// Set sep information panel visibility details.
		/// </summary>
		private void SetSepInformationPanelVisibility()
		{
			if (this._atsOptimumsTopologyHmiPresenter != null)
			{
				bool isSingleEntryPoint = this._atsOptimumsTopologyHmiPresenter.GetSingleEntryPointStatus();
				bool isPS3FDT = this._atsOptimumsTopologyHmiPresenter.IsPS3FDT();
				// The SEP information panel is visible only when the presenter reports neither
				// PS3FDT nor single-entry-point mode.
				this.pnlSEPInformatioin.Visible = !isPS3FDT && !isSingleEntryPoint;
			}
		}
		/// <summary>
		/// Update firmware version combo box data.
		/// </summary>
		private void UpdateFirmwareComboBox()
		{
			// Clearing DataSource first forces a rebind even when the model returns the same list
			// instance as before.
			this.comboBoxfwVersion.DataSource = null;
			this.comboBoxfwVersion.DataSource = this._currentTopologyObj?.AvailableFirmwareVersions;


			// A lone firmware version is always selected. Otherwise the model's current version is
			// selected when it has one, and if it has none the selection stays wherever the
			// binding put it.
			if (this.comboBoxfwVersion.Items.Count == 1)
			{
				this.comboBoxfwVersion.SelectedItem = this.comboBoxfwVersion.Items[0];
			}

			else if(!string.IsNullOrEmpty(this._currentTopologyObj?.CurrentFirmwareVersion))
			{
				this.comboBoxfwVersion.SelectedItem = this._currentTopologyObj?.CurrentFirmwareVersion;
			}
		}
		/// <summary>
		/// Update references in left list box.
		/// </summary>
		private void UpdateReferences()
		{
			if (this._currentTopologyObj != null)
			{
				this.referenceListBox.DataSource = null;
				// Rebinding raises SelectedIndexChanged, which _uiUpdateInProgress suppresses
				// during population.
				this.referenceListBox.DataSource = this._currentTopologyObj?.AvailableReferenceList;

				if (!string.IsNullOrEmpty(this._currentTopologyObj?.CurrentReference))
				{
					this.referenceListBox.SelectedItem = this._currentTopologyObj?.CurrentReference;
					// Writing the search box raises TextChanged. During population
					// ChangeReferenceName ignores it, so no search rule runs.
					this.txtBox_Search.Text = this._currentTopologyObj?.CurrentReference;
					this._chosenReference = this._currentTopologyObj?.CurrentReference;
				}
				else
				{
					// Clearing the selection sets SelectedIndex to -1, which
					// referenceListBox_SelectedValueChanged skips.
					this.referenceListBox.SelectedItem = null;
					this._chosenReference = string.Empty;
				}

				// Makes the topology button state reflect whether the model holds a current
				// reference.
				this.CheckForSingleReference(this._currentTopologyObj);
			}
		}

		/// <summary>
		/// Check for single reference
		/// </summary>
		/// <param name="currentTopology">Provides the current topology details</param>
		private void CheckForSingleReference(AtsOptimumDtmTopologyModel currentTopology)
		{
			// currentTopology is not null-checked here. The only shown caller checks it first.
			if (this._atsOptimumsTopologyHmiPresenter != null)
			{
				if (!string.IsNullOrEmpty(currentTopology.CurrentReference))
				{
					this._atsOptimumsTopologyHmiPresenter.SetTopologyButtonState(true);
				}
				else
				{
					this._atsOptimumsTopologyHmiPresenter.SetTopologyButtonState(false);
				}
			}
		}

		/// <summary>
		/// Update max current combo box data.
		/// </summary>
		private void UpdateMaxCurrentComboBox()
		{
			if (this._currentTopologyObj != null && this.comboBoxmaxCurrent != null)
			{
				this.comboBoxmaxCurrent.DataSource = null;
				this.comboBoxmaxCurrent.DataSource = this._currentTopologyObj.AvailableMaxCurrent;
				// A null or empty current value clears the selection instead of leaving the first
				// item selected.
				this.comboBoxmaxCurrent.SelectedItem = !string.IsNullOrEmpty(this._currentTopologyObj.CurrentMaxCurrent) ? this._currentTopologyObj.CurrentMaxCurrent : null;
			}
		}


		/// <summary>
		/// Update the drop-down list to reflect the current state of the item cards.
		/// </summary>
		private void UpdateOptionBoardItems()
		{
			if (this.comboBoxOptionBoard1 != null && this._currentTopologyObj != null)
			{
				// The combo's displayed text is captured before DataSource is reset below, because
				// the reset clears it. It is used only when the model has no current card.
				var currentOptionCardValue = this._currentTopologyObj.CurrentOptionCard ?? this.comboBoxOptionBoard1.Text;

				this.comboBoxOptionBoard1.DataSource = null;

				this.comboBoxOptionBoard1.DataSource = this._currentTopologyObj.AvailableOptionCards;

				// FindString returns the first item that starts with the text, ignoring case. A
				// stored value can therefore select a longer item that shares its prefix.
				if (this.comboBoxOptionBoard1.DataSource != null && !string.IsNullOrEmpty(currentOptionCardValue) && this.comboBoxOptionBoard1.FindString(currentOptionCardValue) > -1)
				{
					this.comboBoxOptionBoard1.SelectedIndex = this.comboBoxOptionBoard1.FindString(currentOptionCardValue);
				}
				else if (this.comboBoxOptionBoard1.DataSource != null && this.comboBoxOptionBoard1.Items.Count >= 1)
				{
					// With no usable stored card, the last item is selected. For example, with 3
					// items SelectedIndex becomes 2.
					this.comboBoxOptionBoard1.SelectedIndex = this.comboBoxOptionBoard1.Items.Count >= 1 ? this.comboBoxOptionBoard1.Items.Count - 1 : this.comboBoxOptionBoard1.SelectedIndex;
					// This rule context is sent even during population, because
					// _uiUpdateInProgress is not checked here. That lets the rules learn the
					// defaulted card.
					this._atsOptimumsTopologyHmiPresenter?.ExecuteRuleContext("OptionBoardRuleContext", this.comboBoxOptionBoard1?.SelectedItem?.ToString());
				}
			}
		}

		/// <summary>
		/// This method will check whether partial factory setting is required
		/// </summary>
		/// <returns>Will return a bool status</returns>
		private bool IsPartialFactorySettingRequired()
		{
			bool status = false;
			if (this._currentTopologyObj != null)
			{
				// A field counts as changed only if it has a non-null previous value. For example,
				// PreviousReference null with CurrentReference "A" does not trigger the reference
				// clause.
				if ((this._currentTopologyObj.PreviousReference != null && this._currentTopologyObj.CurrentReference != this._currentTopologyObj.PreviousReference) ||
				    (this._currentTopologyObj.PreviousOptionCard != null && this._currentTopologyObj.CurrentOptionCard != this._currentTopologyObj.PreviousOptionCard) ||
				    (this._currentTopologyObj.PreviousFirmwareVersion != null && this._currentTopologyObj.CurrentFirmwareVersion != this._currentTopologyObj.PreviousFirmwareVersion))
				{
					status = true;
				}
			}

			return status;
		}
		/// <summary>
		/// This method will invoke when we are changing reference name or partial reference name in txtBox_Search.
		/// The changed reference will be filtered from AvailableReferenceList and display the result in the 
		/// ReferenceListBox based on the changed reference name or partial name.
		/// And also, it will change the font color in txtBox_Search based on the reference existence on AvailableReferenceList.
		/// </summary>
		/// <param name="sender">sender object</param>
		/// <param name="e">event argument</param>
		private void ChangeReferenceName(object sender, EventArgs e)
		{
			if (!this._uiUpdateInProgress)
			{
				// Upper-casing with the invariant culture means the presenter always receives the
				// search text in upper case, whatever the user typed.
				string txtBox_Search = this.txtBox_Search.Text.ToUpper(CultureInfo.InvariantCulture);
				// Repainting of the list box is suspended while the rule runs, so any item changes
				// are drawn once at EndUpdate.
				this.referenceListBox.BeginUpdate();

				if (string.IsNullOrEmpty(txtBox_Search))
				{
					// An empty search resets the topology and disables the topology button.
					this._atsOptimumsTopologyHmiPresenter?.ExecuteRuleContext("ResetTopologyRuleContext", txtBox_Search);
					this._atsOptimumsTopologyHmiPresenter?.SetTopologyButtonState(false);
				}
				else
				{
					this._atsOptimumsTopologyHmiPresenter?.ExecuteRuleContext("SearchReferenceRuleContext", txtBox_Search);
				}

				this.referenceListBox.EndUpdate();

				// The text turns red when the model's reference list is empty after the rule runs.
				// If the model itself is null, null == 0 is false and the normal colour is kept.
				this.txtBox_Search.ForeColor = this._currentTopologyObj?.AvailableReferenceList.Count == 0 ? Color.Red : Color.FromArgb(51, 51, 51);
			}
		}
		/// <summary>
		/// Enable / disable The device name control
		/// </summary>
		private void EnableDeviceNameControl()
		{
			// The device name box is editable only when no communication protocol exists and the
			// control parameter status is false.
			this.txtBoxDeviceName.Enabled = !this._atsOptimumsTopologyHmiPresenter.IsCommunicationProtocolExists() &&
				!this._atsOptimumsTopologyHmiPresenter.GetControlParameterStatus();
		}
		/// <summary>
		/// Text box search key press
		/// </summary>
		/// <param name="sender">Sender object</param>
		/// <param name="e">Key press event arguments</param>
		private void TxtBox_Search_KeyPress(object sender, KeyPressEventArgs e)
		{
			// '\r' is the Enter key. It enables the topology button only once a reference has been
			// chosen.
			if (e.KeyChar == '\r' && !string.IsNullOrEmpty(this._chosenReference))
			{
				this._atsOptimumsTopologyHmiPresenter.SetTopologyButtonState(true);
			}
		}
		
		/// <summary>
		/// Reference list box selected value changed
		/// </summary>
		/// <param name="sender">Sender object</param>
		/// <param name="e">Event arguments</param>
		private void referenceListBox_SelectedValueChanged(object sender, EventArgs e)
		{
			// The designer wires this to SelectedIndexChanged. Index -1 means no selection, such
			// as after UpdateReferences clears it.
			if (this.referenceListBox != null && this.referenceListBox.SelectedIndex != -1)
			{
				string selectedItem = this.referenceListBox.SelectedItem?.ToString();

				if (this._atsOptimumsTopologyHmiPresenter != null && !this._uiUpdateInProgress && !string.IsNullOrEmpty(selectedItem))
				{
					this._atsOptimumsTopologyHmiPresenter.ExecuteRuleContext("ReferenceRuleContext", selectedItem);
				}
			}
		}

		/// <summary>
		/// Raised only when the user commits a choice, not on programmatic changes. The selected
		/// item's text, which is null if nothing is selected, goes to FirmwareVersionRuleContext.
		/// </summary>
		private void comboBoxfwVersion_SelectionChangeCommitted(object sender, EventArgs e)
		{
			// Read from SelectedItem rather than Text, which still holds the previous item here.
			var selectedValue = this.comboBoxfwVersion.SelectedItem?.ToString();

			if (this._atsOptimumsTopologyHmiPresenter != null && !this._uiUpdateInProgress)
			{
				this._atsOptimumsTopologyHmiPresenter.ExecuteRuleContext("FirmwareVersionRuleContext", selectedValue);
			}

		}

		/// <summary>
		/// Text box device name text changed
		/// </summary>
		/// <param name="sender">Sender object</param>
		/// <param name="e">Event arguments</param>
		private void txtBoxDeviceName_TextChanged(object sender, EventArgs e)
		{
			// Skipped when the last key pressed in the box was rejected by ValidateDeviceName.
			if (!this._suppressKeyPressForDeviceName)
			{
				// This handler can enable the topology button but never disables it.
				if (this._chosenReference != string.Empty && this.txtBox_Search.Text != string.Empty)
				{
					this._atsOptimumsTopologyHmiPresenter.SetTopologyButtonState(true);
				}
			}
		}

		/// <summary>
		/// Reference list box draw item
		/// </summary>
		/// <param name="sender">Sender object</param>
		/// <param name="e">Event arguments</param>
		private void referenceListBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			// An index of -1 can arrive when the list has no items, and nothing is drawn for it.
			if (e.Index >= 0)
			{
				var referenceListBoxValue = sender as ListBox;

				if (referenceListBoxValue != null)
				{
					// Unselected items use the panel's colours. A selected item gets a dark grey
					// background with white text.
					Color backGroundColor = this.BackColor;
					Color foreGroundColor = this.ForeColor;

					var itemText = referenceListBoxValue.GetItemText(referenceListBoxValue.Items[e.Index]);
					if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
					{
						backGroundColor = Color.FromArgb(90, 100, 105);
						foreGroundColor = Color.White;
					}

					// The brush is disposed as soon as the fill is done.
					using (SolidBrush backGroundBroush = new SolidBrush(backGroundColor))
					{
						e.Graphics.FillRectangle(backGroundBroush, e.Bounds);
					}

					// TextRenderer draws the text vertically centred within the item bounds, and
					// no focus rectangle is drawn.
					TextRenderer.DrawText(e.Graphics, itemText, referenceListBoxValue.Font, e.Bounds, foreGroundColor, TextFormatFlags.VerticalCenter);
				}
			}
		}

		/// <summary>
		/// Combo box maxCurrent Selected Value changed
		/// </summary>
		/// <param name="sender">Sender object</param>
		/// <param name="e">Event arguments</param>
		private void CmbBoxMaxCurrentSelectionChangeCommitted(object sender, EventArgs e)
		{
			var maxCurrentValue = sender as ComboBox;

			if (maxCurrentValue != null)
			{
				if (!this._uiUpdateInProgress)
				{
					// Sends the committed maximum current value, or null when nothing is selected.
					this._atsOptimumsTopologyHmiPresenter?.ExecuteRuleContext("MaxCurrentRuleContext", maxCurrentValue?.SelectedItem?.ToString());
				}
			}
		}
		/// <summary>
		/// comboBoxOptionBoard1 SelectionChangeCommitted
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Event Arguments</param>
		private void comboBoxOptionBoard1_SelectionChangeCommitted(object sender, EventArgs e)
		{
			var optionBoard1 = sender as ComboBox;

			if (optionBoard1 != null)
			{
				if (!this._uiUpdateInProgress)
				{
					// Empty or null selections are never sent to the rules.
					if (!string.IsNullOrEmpty(optionBoard1?.SelectedItem?.ToString()))
					{
						this._atsOptimumsTopologyHmiPresenter?.ExecuteRuleContext("OptionBoardRuleContext", optionBoard1?.SelectedItem?.ToString());
					}
				}
			}
		}

		/// <summary>
		/// Clearing the search text raises TextChanged, which for empty text already resets the
		/// topology. The explicit calls that follow make sure the reset also happens when the box
		/// was already empty and no event fires.
		/// </summary>
		private void ClickOnResetButton(object sender, EventArgs e)
		{
			if (this._atsOptimumsTopologyHmiPresenter != null)
			{
				this.txtBox_Search.Text = string.Empty;
				this._atsOptimumsTopologyHmiPresenter.ExecuteRuleContext("ResetTopologyRuleContext", string.Empty);
				this._atsOptimumsTopologyHmiPresenter.SetTopologyButtonState(false);
			}
		}

		private void ValidateDeviceName(object sender, KeyPressEventArgs e)
		{
			// The regex matches any single one of the characters `{}|*<>. For example, typing '*'
			// matches, so the key is discarded and a tooltip is shown.
			if (this.BlackListRegex.IsMatch(e.KeyChar.ToString()))
			{
				e.Handled = true;
				this._suppressKeyPressForDeviceName = true;
				this.toolTip.Show(Properties.Resources.ENTERED_WRONG_CHARACTER, this);
			}
			else
			{
				this._suppressKeyPressForDeviceName = false;
			}
		}
		/// <summary>
		/// buttonHelp_Click
		/// </summary>
		/// <param name="sender">Sender object</param>
		/// <param name="e">Event arguments</param>
		private void buttonHelp_Click(object sender, EventArgs e)
		{
			// Tag must be non-null when Help is clicked, because ToString is called on it.
			this._atsOptimumsTopologyHmiPresenter.ShowHelp(this.Tag.ToString());
		}

		
		/// <summary>
		/// Populates the panel controls with the given topology model.
		/// </summary>
		/// <param name="currentTopology">current topology model</param>
		public void PopulateTopologyData(AtsOptimumDtmTopologyModel currentTopology)
		{
			try
			{
				// Set before the model is swapped, so every event raised by the four updates below
				// is ignored by the handlers.
				this._uiUpdateInProgress = true;
				this._currentTopologyObj = currentTopology;

				// Updates run in order: firmware, references, max current, option board. An
				// exception is swallowed, so the controls after the failing step keep their old
				// contents.
				this.UpdateFirmwareComboBox();
				this.UpdateReferences();
				this.UpdateMaxCurrentComboBox();
				this.UpdateOptionBoardItems();
			}
			catch (Exception)
			{
			}
			finally
			{
				// Cleared in finally, so user events work again even after a failure.
				this._uiUpdateInProgress = false;
			}
		}
		/// <summary>
		/// Update device name
		/// </summary>
		/// <param name="deviceName">Device name</param>
		public void UpdateDeviceName(string deviceName)
		{
			try
			{
				if (this.InvokeRequired)
				{
					// BeginInvoke posts the call and returns immediately. The same method then
					// runs again on the UI thread and takes the else branch.
					this.BeginInvoke(new MethodInvoker(() => { this.UpdateDeviceName(deviceName); }));
				}
				else
				{
					this.txtBoxDeviceName.Text = deviceName;
				}
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Update control parameter status
		/// </summary>
		/// <param name="isEnable">True or False</param>
		public void UpdateControlParamStatus(bool isEnable)
		{
			try
			{
				if (this.InvokeRequired)
				{
					this.BeginInvoke(new MethodInvoker(() => { this.UpdateControlParamStatus(isEnable); }));
				}
				else
				{
					// The flag is inverted, so true disables the device name box.
					this.txtBoxDeviceName.Enabled = !isEnable;
				}
			}
			catch (Exception)
			{
			}
		}

        /// <summary>
        /// Update Current Reference Label
        /// </summary>
        /// <param name="referenceValue">Reference label</param>
        public void UpdateCurrentReferenceLabel(string referenceValue)
		{
			try
			{
				if (this.InvokeRequired)
				{
                    this.BeginInvoke(new MethodInvoker(() => { this.UpdateCurrentReferenceLabel(referenceValue); }));
                }
				else
				{
					this.lblReferenceHighlight.Text = referenceValue;
					// Besides the reference, the use-case label is switched to the ModifyTopology
					// resource text.
					this.lblTopologyUseCase.Text = Properties.Resources.ModifyTopology;
                }
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Create presenter instance
		/// </summary>
		/// <param name="id">id</param>
		/// <returns>Instance of presenter</returns>
		public override HMIPresenter CreateHMIPresenter(string id)
		{
			// The presenter is created lazily and only once. Later calls return that same instance
			// whatever id they pass.
			return this.topologyHMIPresenter ?? (this.topologyHMIPresenter = new AtsOptimumTopologyHmiPresenter(id, this));
		}

		/// <summary>
		/// To Get HMI Presenter
		/// </summary>
		/// <param name="id">Topology HMI Presenter</param>
		/// <returns>Topology HMI Presenter</returns>
		public override HMIPresenter GetHMIPresenter(string id)
		{
			// Does not create a presenter, so it returns null if none has been created yet.
			return this.topologyHMIPresenter;
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        [SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly", Justification = "Not applicable")]
		protected override void Dispose(bool disposing)
		{
			// Components are disposed only on explicit disposal, not from the finalizer path.
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AtsOptimumTopology));
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.txtBoxDeviceName = new System.Windows.Forms.TextBox();
            this.lblDeviceName = new System.Windows.Forms.Label();
            this.pnlSEPInformatioin = new System.Windows.Forms.Panel();
            this.lbl_info = new System.Windows.Forms.Label();
            this.pictureBox_Infoimg = new System.Windows.Forms.PictureBox();
            this.panelMain = new GUILibrary.Controls.WindowsForms.CollapsablePanel.CustomPanel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.btnReset = new System.Windows.Forms.Button();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.referenceListBox = new System.Windows.Forms.ListBox();
            this.txtBox_Search = new System.Windows.Forms.TextBox();
            this.lbl_MaxCurrent = new System.Windows.Forms.Label();
            this.pnlFirmwareVersion = new System.Windows.Forms.Panel();
            this.comboBoxfwVersion = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.pnlMaxCurrent = new System.Windows.Forms.Panel();
            this.comboBoxmaxCurrent = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.lbl_fwVersion = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblReferenceHighlight = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.pnlOb1 = new System.Windows.Forms.Panel();
            this.comboBoxOptionBoard1 = new System.Windows.Forms.ComboBox();
            this.lbl_OptionBoard1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblTopologyUseCase = new System.Windows.Forms.Label();
            this.panelTopologyActions.SuspendLayout();
            this.pnlSEPInformatioin.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Infoimg)).BeginInit();
            this.panelMain.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.pnlFirmwareVersion.SuspendLayout();
            this.pnlMaxCurrent.SuspendLayout();
            this.pnlOb1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // panelTopologyActions
            // 
            resources.ApplyResources(this.panelTopologyActions, "panelTopologyActions");
            // 
            // psButtonHelp
            // 
            this.psButtonHelp.EVTClick.ActionType = GUILibraryInterfaces.Common.ActionType.SYNC;
            this.psButtonHelp.EVTClick.SynchronousServiceId = "";
            resources.ApplyResources(this.psButtonHelp, "psButtonHelp");
            this.psButtonHelp.PSBitmap.AttributeName = "";
            this.psButtonHelp.PSBitmap.AttributeType = "";
            this.psButtonHelp.PSBitmap.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.GET;
            this.psButtonHelp.PSEnabled.AttributeName = "";
            this.psButtonHelp.PSEnabled.AttributeType = "";
            this.psButtonHelp.PSEnabled.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.GET;
            this.psButtonHelp.PSLabel.AttributeName = "";
            this.psButtonHelp.PSLabel.AttributeType = "";
            this.psButtonHelp.PSLabel.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.GET;
            this.psButtonHelp.PSToolTip.AttributeName = "";
            this.psButtonHelp.PSToolTip.AttributeType = "";
            this.psButtonHelp.PSToolTip.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.GET;
            this.psButtonHelp.PSVisible.AttributeName = "";
            this.psButtonHelp.PSVisible.AttributeType = "";
            this.psButtonHelp.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.GET;
            // 
            // psButtonCancel
            // 
            this.psButtonCancel.EVTClick.ActionType = GUILibraryInterfaces.Common.ActionType.SYNC;
            this.psButtonCancel.EVTClick.SynchronousServiceId = "";
            resources.ApplyResources(this.psButtonCancel, "psButtonCancel");
            this.psButtonCancel.PSBitmap.AttributeName = "";
            this.psButtonCancel.PSBitmap.AttributeType = "";
            this.psButtonCancel.PSBitmap.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.GET;
            this.psButtonCancel.PSEnabled.AttributeName = "";
            this.psButtonCancel.PSEnabled.AttributeType = "";
            this.psButtonCancel.PSEnabled.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.GET;
            this.psButtonCancel.PSLabel.AttributeName = "";
            this.psButtonCancel.PSLabel.AttributeType = "";
            this.psButtonCancel.PSLabel.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.GET;
            this.psButtonCancel.PSToolTip.AttributeName = "";
            this.psButtonCancel.PSToolTip.AttributeType = "";
            this.psButtonCancel.PSToolTip.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.GET;
            this.psButtonCancel.PSVisible.AttributeName = "";
            this.psButtonCancel.PSVisible.AttributeType = "";
            this.psButtonCancel.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.GET;
            // 
            // psButtonOK
            // 
            this.psButtonOK.EVTClick.ActionType = GUILibraryInterfaces.Common.ActionType.SYNC;
            this.psButtonOK.EVTClick.SynchronousServiceId = "";
            resources.ApplyResources(this.psButtonOK, "psButtonOK");
            this.psButtonOK.PSBitmap.AttributeName = "";
            this.psButtonOK.PSBitmap.AttributeType = "";
            this.psButtonOK.PSBitmap.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.GET;
            this.psButtonOK.PSEnabled.AttributeName = "";
            this.psButtonOK.PSEnabled.AttributeType = "";
            this.psButtonOK.PSEnabled.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.GET;
            this.psButtonOK.PSLabel.AttributeName = "";
            this.psButtonOK.PSLabel.AttributeType = "";
            this.psButtonOK.PSLabel.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.GET;
            this.psButtonOK.PSToolTip.AttributeName = "";
            this.psButtonOK.PSToolTip.AttributeType = "";
            this.psButtonOK.PSToolTip.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.GET;
            this.psButtonOK.PSVisible.AttributeName = "";
            this.psButtonOK.PSVisible.AttributeType = "";
            this.psButtonOK.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.GET;
            // 
            // txtBoxDeviceName
            // 
            this.txtBoxDeviceName.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.txtBoxDeviceName, "txtBoxDeviceName");
            this.txtBoxDeviceName.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.txtBoxDeviceName.Name = "txtBoxDeviceName";
            this.txtBoxDeviceName.TextChanged += new System.EventHandler(this.txtBoxDeviceName_TextChanged);
            this.txtBoxDeviceName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ValidateDeviceName);
            // 
            // lblDeviceName
            // 
            resources.ApplyResources(this.lblDeviceName, "lblDeviceName");
            this.lblDeviceName.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.lblDeviceName.Name = "lblDeviceName";
            // 
            // pnlSEPInformatioin
            // 
            this.pnlSEPInformatioin.Controls.Add(this.lbl_info);
            this.pnlSEPInformatioin.Controls.Add(this.pictureBox_Infoimg);
            resources.ApplyResources(this.pnlSEPInformatioin, "pnlSEPInformatioin");
            this.pnlSEPInformatioin.Name = "pnlSEPInformatioin";
            // 
            // lbl_info
            // 
            resources.ApplyResources(this.lbl_info, "lbl_info");
            this.lbl_info.ForeColor = System.Drawing.Color.FromArgb(79, 166, 0);
            this.lbl_info.Name = "lbl_info";
            // 
            // pictureBox_Infoimg
            // 
            resources.ApplyResources(this.pictureBox_Infoimg, "pictureBox_Infoimg");
            this.pictureBox_Infoimg.Name = "pictureBox_Infoimg";
            this.pictureBox_Infoimg.TabStop = false;
            // 
            // panelMain
            // 
            resources.ApplyResources(this.panelMain, "panelMain");
            this.panelMain.BackColor = System.Drawing.Color.White;
            this.panelMain.BackColor2 = System.Drawing.Color.White;
            this.panelMain.BorderColor = System.Drawing.Color.White;
            this.panelMain.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelMain.Controls.Add(this.panel2);
            this.panelMain.Controls.Add(this.pnlSEPInformatioin);
            this.panelMain.Controls.Add(this.lbl_MaxCurrent);
            this.panelMain.Controls.Add(this.pnlFirmwareVersion);
            this.panelMain.Controls.Add(this.label6);
            this.panelMain.Controls.Add(this.pnlMaxCurrent);
            this.panelMain.Controls.Add(this.label5);
            this.panelMain.Controls.Add(this.lbl_fwVersion);
            this.panelMain.Controls.Add(this.panel1);
            this.panelMain.Controls.Add(this.lblReferenceHighlight);
            this.panelMain.Controls.Add(this.label4);
            this.panelMain.Controls.Add(this.label3);
            this.panelMain.Controls.Add(this.pnlOb1);
            this.panelMain.Controls.Add(this.txtBoxDeviceName);
            this.panelMain.Controls.Add(this.lbl_OptionBoard1);
            this.panelMain.Controls.Add(this.pictureBox1);
            this.panelMain.Controls.Add(this.lblDeviceName);
            this.panelMain.Controls.Add(this.lblTopologyUseCase);
            this.panelMain.Curvature = 6;
            this.panelMain.CurveMode = GUILibrary.Controls.WindowsForms.CollapsablePanel.CornerCurveMode.ALL;
            this.panelMain.Name = "panelMain";
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.FromArgb(247, 247, 247);
            this.panel2.Controls.Add(this.btnReset);
            this.panel2.Controls.Add(this.pictureBox2);
            this.panel2.Controls.Add(this.referenceListBox);
            this.panel2.Controls.Add(this.txtBox_Search);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // btnReset
            // 
            resources.ApplyResources(this.btnReset, "btnReset");
            this.btnReset.FlatAppearance.BorderSize = 0;
            this.btnReset.Image = global::AtsOptimumDtmKernelPanels.Properties.Resources.data_refresh_stroke;
            this.btnReset.Name = "btnReset";
            this.btnReset.UseVisualStyleBackColor = true;
            this.btnReset.Click += new System.EventHandler(this.ClickOnResetButton);
            // 
            // pictureBox2
            // 
            this.pictureBox2.BackColor = System.Drawing.Color.White;
            this.pictureBox2.Image = global::AtsOptimumDtmKernelPanels.Properties.Resources.action_search_stroke;
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // referenceListBox
            // 
            this.referenceListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            resources.ApplyResources(this.referenceListBox, "referenceListBox");
            this.referenceListBox.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.referenceListBox.FormattingEnabled = true;
            this.referenceListBox.Name = "referenceListBox";
            this.referenceListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.referenceListBox_DrawItem);
            this.referenceListBox.SelectedIndexChanged += new System.EventHandler(this.referenceListBox_SelectedValueChanged);
            // 
            // txtBox_Search
            // 
            this.txtBox_Search.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.txtBox_Search, "txtBox_Search");
            this.txtBox_Search.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.txtBox_Search.Name = "txtBox_Search";
            this.txtBox_Search.TextChanged += new System.EventHandler(this.ChangeReferenceName);
            // 
            // lbl_MaxCurrent
            // 
            resources.ApplyResources(this.lbl_MaxCurrent, "lbl_MaxCurrent");
            this.lbl_MaxCurrent.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.lbl_MaxCurrent.Name = "lbl_MaxCurrent";
            // 
            // pnlFirmwareVersion
            // 
            this.pnlFirmwareVersion.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlFirmwareVersion.Controls.Add(this.comboBoxfwVersion);
            resources.ApplyResources(this.pnlFirmwareVersion, "pnlFirmwareVersion");
            this.pnlFirmwareVersion.Name = "pnlFirmwareVersion";
            // 
            // comboBoxfwVersion
            // 
            this.comboBoxfwVersion.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.comboBoxfwVersion, "comboBoxfwVersion");
            this.comboBoxfwVersion.DropDownHeight = 50;
            this.comboBoxfwVersion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxfwVersion.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.comboBoxfwVersion.FormattingEnabled = true;
            this.comboBoxfwVersion.Name = "comboBoxfwVersion";
            this.comboBoxfwVersion.SelectionChangeCommitted += new System.EventHandler(this.comboBoxfwVersion_SelectionChangeCommitted);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.label6.Name = "label6";
            // 
            // pnlMaxCurrent
            // 
            this.pnlMaxCurrent.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlMaxCurrent.Controls.Add(this.comboBoxmaxCurrent);
            resources.ApplyResources(this.pnlMaxCurrent, "pnlMaxCurrent");
            this.pnlMaxCurrent.Name = "pnlMaxCurrent";
            // 
            // comboBoxmaxCurrent
            // 
            this.comboBoxmaxCurrent.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.comboBoxmaxCurrent, "comboBoxmaxCurrent");
            this.comboBoxmaxCurrent.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxmaxCurrent.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.comboBoxmaxCurrent.FormattingEnabled = true;
            this.comboBoxmaxCurrent.Name = "comboBoxmaxCurrent";
            this.comboBoxmaxCurrent.SelectionChangeCommitted += new System.EventHandler(this.CmbBoxMaxCurrentSelectionChangeCommitted);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.label5.Name = "label5";
            // 
            // lbl_fwVersion
            // 
            resources.ApplyResources(this.lbl_fwVersion, "lbl_fwVersion");
            this.lbl_fwVersion.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.lbl_fwVersion.Name = "lbl_fwVersion";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // lblReferenceHighlight
            // 
            resources.ApplyResources(this.lblReferenceHighlight, "lblReferenceHighlight");
            this.lblReferenceHighlight.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.lblReferenceHighlight.Name = "lblReferenceHighlight";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.label3.Name = "label3";
            // 
            // pnlOb1
            // 
            this.pnlOb1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlOb1.Controls.Add(this.comboBoxOptionBoard1);
            resources.ApplyResources(this.pnlOb1, "pnlOb1");
            this.pnlOb1.Name = "pnlOb1";
            // 
            // comboBoxOptionBoard1
            // 
            this.comboBoxOptionBoard1.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.comboBoxOptionBoard1, "comboBoxOptionBoard1");
            this.comboBoxOptionBoard1.DropDownHeight = 200;
            this.comboBoxOptionBoard1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxOptionBoard1.DropDownWidth = 108;
            this.comboBoxOptionBoard1.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.comboBoxOptionBoard1.FormattingEnabled = true;
            this.comboBoxOptionBoard1.Name = "comboBoxOptionBoard1";
            this.comboBoxOptionBoard1.Tag = "OptionBoard1";
            this.comboBoxOptionBoard1.SelectionChangeCommitted += new System.EventHandler(this.comboBoxOptionBoard1_SelectionChangeCommitted);
            // 
            // lbl_OptionBoard1
            // 
            resources.ApplyResources(this.lbl_OptionBoard1, "lbl_OptionBoard1");
            this.lbl_OptionBoard1.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.lbl_OptionBoard1.Name = "lbl_OptionBoard1";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::AtsOptimumDtmKernelPanels.Properties.Resources.ATS490;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // lblTopologyUseCase
            // 
            resources.ApplyResources(this.lblTopologyUseCase, "lblTopologyUseCase");
            this.lblTopologyUseCase.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.lblTopologyUseCase.Name = "lblTopologyUseCase";
            // 
            // AtsOptimumTopology
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.White;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.panelMain);
            this.Name = "AtsOptimumTopology";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.GET;
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.GET;
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.GET;
            this.Controls.SetChildIndex(this.panelTopologyActions, 0);
            this.Controls.SetChildIndex(this.panelMain, 0);
            this.panelTopologyActions.ResumeLayout(false);
            this.pnlSEPInformatioin.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Infoimg)).EndInit();
            this.panelMain.ResumeLayout(false);
            this.panelMain.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.pnlFirmwareVersion.ResumeLayout(false);
            this.pnlMaxCurrent.ResumeLayout(false);
            this.pnlOb1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        /// <summary>
        /// The container that owns the tooltip and is disposed in Dispose.
        /// </summary>
        private IContainer components;
        private ToolTip toolTip;
        private TextBox txtBoxDeviceName;
        private Label lblDeviceName;
        private Panel pnlSEPInformatioin;
        private Label lbl_info;
        private PictureBox pictureBox_Infoimg;
        private GUILibrary.Controls.WindowsForms.CollapsablePanel.CustomPanel panelMain;
		private PictureBox pictureBox1;
		private Panel pnlOb1;
		/// <summary>
		/// Its designer Tag is "OptionBoard1". It is rebuilt by UpdateOptionBoardItems and reports
		/// user commits as OptionBoardRuleContext.
		/// </summary>
		private ComboBox comboBoxOptionBoard1;
		private Label lbl_OptionBoard1;
		/// <summary>
		/// Owner-drawn with fixed item height, and painted by referenceListBox_DrawItem.
		/// </summary>
		private ListBox referenceListBox;
		private TextBox txtBox_Search;
		private Label lbl_MaxCurrent;
		private Panel pnlFirmwareVersion;
		private ComboBox comboBoxfwVersion;
		private Panel pnlMaxCurrent;
		private ComboBox comboBoxmaxCurrent;
		private Label lbl_fwVersion;
		private Label lblTopologyUseCase;
		private Label label3;
		private Label label4;
		private Label lblReferenceHighlight;
		private Panel panel1;
		private Label label5;
		private Label label6;
		private PictureBox pictureBox2;
		private Panel panel2;
		/// <summary>
		/// Wired to ClickOnResetButton, which clears the search and resets the topology.
		/// </summary>
		private Button btnReset;
	}
}
