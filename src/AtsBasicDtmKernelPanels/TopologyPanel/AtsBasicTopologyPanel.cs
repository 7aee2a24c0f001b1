/*
 * Drives a device topology dialog panel that shows firmware versions, a searchable reference list,
 * maximum current choices and a device name, and forwards user choices to a presenter as named
 * rule contexts. The presenter is created lazily by CreateHMIPresenter and cached in the typed
 * field only during BuildLayout, so handlers that fire before then skip presenter calls.
 * PopulateTopologyData rebinds the controls from a TopologyModel while a shared flag keeps change
 * handlers from reporting those programmatic changes back. On OK, ValidateDialog may ask the
 * presenter for a factory-setting confirmation, then ClickingButtonOK copies the device name into
 * the model and asks the presenter to push values to the model.
 */
using AtsBasicDtmKernelPanels.Properties;
using AtsBasicDtmModel;
using GUILibrary.Controls.WindowsForms.CollapsablePanel;
using HMIDeviceLibrary.TopologyPanel;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GUILibraryInterfaces.Common;

namespace AtsBasicDtmKernelPanels.TopologyPanel
{
	public class AtsBasicTopologyPanel : TopologyHMIPanel
	{
		/// <summary>
		/// Text shown in the highlight label from construction until UpdateCurrentReferenceLabel
		/// replaces it.
		/// </summary>
		private const string DefaultReference = "--";

		/// <summary>
		/// Used to check the BlackList character in device name field
		/// </summary>
		private bool _suppressKeyPressForDeviceName = false;

		/// <summary>
		/// Used to add blacklist character which are not allowed in device name
		/// </summary>
		private Regex BlackListRegex { get; set; } = new Regex(@"[`{}|*<>]");

		/// <summary>
		/// Typed copy of the base presenter, taken in BuildLayout; it is null if no presenter
		/// existed yet or it is another type, so every use is null-guarded.
		/// </summary>
		private AtsBasicTopologyHMIPresenter _ats430TopologyHmiPresenter;

		/// <summary>
		/// Set while PopulateTopologyData rebinds controls, because rebinding raises events such as
		/// the list box's SelectedIndexChanged and the search box's TextChanged, which would
		/// otherwise run rule contexts.
		/// </summary>
		private bool _uiUpdateInProgress;

		/// <summary>
		/// Model last passed to PopulateTopologyData; OK writes the device name into it, and
		/// validation compares its current and previous values.
		/// </summary>
		private TopologyModel _currentTopologyObj;

		/// <summary>
		/// Used to the keep track the selected reference
		/// </summary>
		private string _chosenReference = string.Empty;

		/// <summary>
		/// AtsBasicTopologyPanel Constructor
		/// </summary>
		public AtsBasicTopologyPanel()
		{
			InitializeComponent();
			// Assigned after InitializeComponent so it overrides any label text applied from
			// resources there.
			lblReferenceHighlight.Text = DefaultReference;
		}

		/// <summary>
		/// Initialize UI
		/// </summary>
		/// <param name="context"></param>
		public override void BuildLayout(string context)
		{
			base.BuildLayout(context);
			// The as cast yields null if the presenter is absent or of another type, which leaves
			// the panel without presenter behaviour.
			_ats430TopologyHmiPresenter = topologyHMIPresenter as AtsBasicTopologyHMIPresenter;
			// Must follow the cast, since visibility depends on the presenter being set.
			SetSepInformationPanelVisibility();
		}

		/// <summary>
		/// Updates device name
		/// </summary>
		/// <param name="deviceName"></param>
		public void UpdateDeviceName(string deviceName)
		{
			// BeginInvoke queues the call on the UI thread and returns at once, so the text is set
			// later, not before this method returns.
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(() => UpdateDeviceName(deviceName)));
				return;
			}

			txtBoxDeviceName.Text = deviceName;
		}

		/// <summary>
		/// To enable/disable UI controls based on device status. 
		/// </summary>
		/// <param name="isEnable"></param>
		public void UpdateControlParamStatus(bool isEnable)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(() => UpdateControlParamStatus(isEnable)));
				return;
			}

			txtBoxDeviceName.Enabled = isEnable == false; // invert requested state for device name text box control.
		}

		/// <summary>
		/// To populate UI with the topology information
		/// </summary>
		/// <param name="currentTopology"></param>
		public void PopulateTopologyData(TopologyModel currentTopology)
		{
			try
			{
				//Don't need to update the model's value
				_uiUpdateInProgress = true;

				// Firmware is bound first, then references, which also set the Topology button
				// state, then maximum current.
				_currentTopologyObj = currentTopology;

				UpdateFirmwareComboBox();
				UpdateReferences();
				UpdateMaxCurrentComboBox();

			}
			catch (Exception)
			{
			}
			finally
			{
				// The flag is cleared whether or not a step throws. The empty catch swallows any
				// exception, and every handler guarded by the flag still reaches the presenter.
				_uiUpdateInProgress = false;
			}
		}

		/// <summary>
		/// To update the current reference label if PS3 don't have the device details
		/// </summary>
		/// <param name="referenceValue"></param>
		public void UpdateCurrentReferenceLabel(string referenceValue)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(() => UpdateCurrentReferenceLabel(referenceValue)));
				return;
			}

			lblReferenceHighlight.Text = referenceValue;

			// Besides the reference text, the use-case label switches to the modify-topology
			// resource text.
			lblTopologyUseCase.Text = Properties.Resources.ModifyTopology;
		}
		
		#region Overriden methods

		/// <summary>
		/// Update attribute value once OK button is pressed
		/// </summary>
		protected override void ClickingButtonOK()
		{
			// An empty name is not written, so the model keeps its earlier name; the presenter
			// still pushes the other values.
			if(_currentTopologyObj != null && !string.IsNullOrEmpty(txtBoxDeviceName.Text))
			{
				_currentTopologyObj.DeviceName = txtBoxDeviceName.Text;
			}
			_ats430TopologyHmiPresenter?.UpdateValueToModel();			
		}

		/// <summary>
		/// Overriden method to show safety dialogue in terms of warning about Factory Setting
		/// </summary>
		/// <returns></returns>
		protected override bool ValidateDialog()
		{
			// The return uses &&, so base validation is skipped when the user declines the
			// warning. Example: previous reference "A", current "B", both firmware values equal: a
			// warning is shown with fwInformation false.
			var isValid = true;
			if (_ats430TopologyHmiPresenter != null && IsPartialFactorySettingRequired())
			{
				// True whenever the two versions differ, including a null previous version with a
				// set current one, even though IsPartialFactorySettingRequired ignores firmware in
				// that case.
				bool fwInformation = _currentTopologyObj?.CurrentFirmwareVersion != _currentTopologyObj?.PreviousFirmwareVersion;
				//Show warning dialog once OK is clicked
				if (!_ats430TopologyHmiPresenter.ShowPartialFactorySettingSafetyDialogue(fwInformation))
					isValid = false;
			}

			//This should be last in if block
			return (isValid && base.ValidateDialog());
		}

		/// <summary>
		/// Create presenter reference for the ATS430 presenter
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public override GUILibraryInterfaces.UIPresenter.HMIPresenter CreateHMIPresenter(string id)
		{
			// Repeat calls return the first presenter; the id only matters on the first call.
			return topologyHMIPresenter ?? (topologyHMIPresenter = new AtsBasicTopologyHMIPresenter(id, this));
		}

		/// <summary>
		/// Retrieve the presenter
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public override GUILibraryInterfaces.UIPresenter.HMIPresenter GetHMIPresenter(string id)
		{
			// Returns null until CreateHMIPresenter has run; the id is not used.
			return topologyHMIPresenter;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Used to update the value once max current is selected from dropdown list - Indirectly invoking business logic activities
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CmbBoxMaxCurrentSelectionChangeCommitted(object sender, EventArgs e)
		{
			var comboBoxMaxCurrent = sender as ComboBox;
			if (comboBoxMaxCurrent != null && !_uiUpdateInProgress)
			{
				// The selected item's text, or null if nothing is selected, is passed to the
				// maximum current rule.
				_ats430TopologyHmiPresenter?.ExecuteRuleContext("MaxCurrentRuleContext", comboBoxMaxCurrent?.SelectedItem?.ToString());
			}
		}

		/// <summary>
		/// Validate topology parameter value are different from device for checking partial factory setting required or not
		/// </summary>
		/// <returns></returns>
		private bool IsPartialFactorySettingRequired()
		{
			// A value counts only when its previous value is non-null. Example: previous reference
			// null, current "X", firmware unchanged: result false.
			bool isPartialType = false;
			if (_currentTopologyObj?.PreviousReference != null)
			{
				if (_currentTopologyObj?.CurrentReference != _currentTopologyObj?.PreviousReference)
				{
					isPartialType = true;
				}
			}

			if (_currentTopologyObj?.PreviousFirmwareVersion != null)
			{
				if (_currentTopologyObj?.CurrentFirmwareVersion != _currentTopologyObj?.PreviousFirmwareVersion)
				{
					isPartialType = true;
				}
			}
			return isPartialType;
		}

		/// <summary>
		/// Clearing the highlighted reference from bottom of the panel
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ClickOnResetButton(object sender, EventArgs e)
		{
			// Without a presenter the button does nothing, not even clear the search text.
			if (_ats430TopologyHmiPresenter != null)
			{
				// Clearing the text raises TextChanged, so ChangeReferenceName also runs the reset
				// rule and disables the button unless the text was already empty or an update is
				// running.
				txtBox_Search.Text = string.Empty;
				_ats430TopologyHmiPresenter.ExecuteRuleContext("ResetTopologyRuleContext", string.Empty);
				_ats430TopologyHmiPresenter.SetTopologyButtonState(false);
			}
		}

		/// <summary>
		/// Enable the Topology button when enter key is pressed in search field
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TxtBox_Search_KeyPress(object sender, KeyPressEventArgs e)
		{
			//Enable the topology button if atleast one reference is selected
			if (e.KeyChar == '\r' && !string.IsNullOrEmpty(_chosenReference))
			{
				// '\r' is the Enter key; _chosenReference is only set by UpdateReferences from the
				// model's current reference.
				_ats430TopologyHmiPresenter?.SetTopologyButtonState(true);
			}
		}

		/// <summary>
		/// Called when user clicks on any reference list item
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void referenceListBox_SelectedValueChanged(object sender, EventArgs e)
		{
			// Index is -1 when nothing is selected, for example while the data source is being
			// replaced.
			if (referenceListBox.SelectedIndex != -1)
			{
				string selectedReference = referenceListBox?.SelectedItem?.ToString();

				//Store the reference value which is under highlight
				if (_ats430TopologyHmiPresenter != null && !_uiUpdateInProgress && !string.IsNullOrEmpty(selectedReference))
				{
					// Wired to SelectedIndexChanged, so programmatic selection also lands here;
					// the update flag filters those during PopulateTopologyData.
					_ats430TopologyHmiPresenter.ExecuteRuleContext("ReferenceRuleContext", selectedReference);
				}
			}
		}

		/// <summary>
		/// Called when user selects the value from firmware version
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboBoxfwVersion_SelectionChangeCommitted(object sender, EventArgs e)
		{
			// The selected item is read before the guard, but it is only used when the presenter
			// exists and no UI update is running. Text would still hold the previous item here.
			string selectedFirmwareValue = comboBoxfwVersion.SelectedItem?.ToString();
			if (_ats430TopologyHmiPresenter != null && !_uiUpdateInProgress)
			{
				_ats430TopologyHmiPresenter.ExecuteRuleContext("FirmwareVersionRuleContext", selectedFirmwareValue);
			}
		}

		/// <summary>
		/// To enable the topology button if device name changed from UI while a reference is chosen
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void txtBoxDeviceName_TextChanged(object sender, EventArgs e)
		{
			// The flag reflects only the last key press; text set through UpdateDeviceName also
			// reaches this check and can enable the button.
			if (!_suppressKeyPressForDeviceName && _chosenReference != string.Empty && txtBox_Search.Text != string.Empty)
			{
				_ats430TopologyHmiPresenter?.SetTopologyButtonState(true);
			}
		}

		/// <summary>
		/// To add styling for listing items like alignment, label's color, background color for selected items
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void referenceListBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			// Index is below zero when the list has no items to draw.
			if (e.Index < 0)
				return;

			if ((sender is ListBox lbx))
			{
				// Unselected rows use the panel's own colors rather than the list box's.
				var bgColor = BackColor;
				var txtColor = ForeColor;
				string text = lbx.GetItemText(lbx.Items[e.Index]);

				if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
				{
					bgColor = Color.FromArgb(90, 100, 105);
					txtColor = Color.White;
				}

				// draws the background color...
				using (SolidBrush bgBrush = new SolidBrush(bgColor))
				{
					// The brush is disposed right after filling so each draw call releases its GDI
					// handle.
					e.Graphics.FillRectangle(bgBrush, e.Bounds);
				}

				// text aligned middle
				TextRenderer.DrawText(e.Graphics, text, lbx.Font, e.Bounds, txtColor, TextFormatFlags.VerticalCenter);
			}
		}

		/// <summary>
		/// Search matching references for the entered text, reset the topology if the search field is empty
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ChangeReferenceName(object sender, EventArgs e)
		{
			if (_ats430TopologyHmiPresenter != null && !_uiUpdateInProgress)
			{
				// The pattern is upper-cased with the invariant culture, e.g. "ab1" becomes "AB1".
				var searchPattern = txtBox_Search.Text.ToUpper(CultureInfo.InvariantCulture);

				// Repainting is suspended while the rule context may change the bound list, and
				// resumed after it.
				referenceListBox.BeginUpdate();

				if (string.IsNullOrEmpty(searchPattern))
				{
					_ats430TopologyHmiPresenter.ExecuteRuleContext("ResetTopologyRuleContext", searchPattern);
					_ats430TopologyHmiPresenter.SetTopologyButtonState(false);
				}
				else
				{
					_ats430TopologyHmiPresenter.ExecuteRuleContext("SearchReferenceRuleContext", searchPattern);
				}

				referenceListBox.EndUpdate();

				// Red marks a search with no matches; if no model is set, the null count is not
				// equal to 0 and the text stays gray.
				txtBox_Search.ForeColor = _currentTopologyObj?.AvailableReferenceList.Count == 0 ? Color.Red : Color.FromArgb(51, 51, 51);
			}
		}

		/// <summary>
		/// Validate device name for allowing special characters, show toolip with wrong character message
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ValidateDeviceName(object sender, KeyPressEventArgs e)
		{
			// Each typed character is checked alone; e.g. '*' is dropped and the tooltip shown,
			// while Backspace passes and clears the flag.
			if (BlackListRegex.IsMatch(e.KeyChar.ToString()))
			{
				e.Handled = true;
				_suppressKeyPressForDeviceName = true;
				toolTip.Show(Resources.ENTERED_WRONG_CHARACTER, this);
			}
			else
				_suppressKeyPressForDeviceName = false;
		}

		/// <summary>
		/// Enable the topology button if a current reference is set
		/// </summary>
		/// <param name="currentTopology"></param>
		private void CheckForSingleReference(TopologyModel currentTopology)
		{
			if (_ats430TopologyHmiPresenter != null)
			{
				if (!string.IsNullOrEmpty(currentTopology.CurrentReference))
				{
					// The Topology button is enabled exactly when the model has a non-empty
					// current reference.
					_ats430TopologyHmiPresenter.SetTopologyButtonState(true);
				}
				else
				{
					_ats430TopologyHmiPresenter.SetTopologyButtonState(false);
				}
			}
		}

		/// <summary>
		/// To set the visibility of panel of SEP information based on FDT bahaviour
		/// </summary>
		private void SetSepInformationPanelVisibility()
		{
			if (_ats430TopologyHmiPresenter != null)
			{
				var isPs3Fdt = _ats430TopologyHmiPresenter.IsPS3FDT();
				// The SEP information panel is hidden in a PS3 FDT and shown otherwise; without a
				// presenter its designer visibility stays.
				pnlSEPInformatioin.Visible = !isPs3Fdt;
			}
		}

		/// <summary>
		/// Populate max current dropdown values
		/// </summary>
		private void UpdateMaxCurrentComboBox()
		{
			// Clearing the data source first forces a rebind even when the model hands back the
			// same list instance.
			comboBoxmaxCurrent.DataSource = null;
			comboBoxmaxCurrent.DataSource = _currentTopologyObj?.AvailableMaxCurrent;
			// An empty current value clears the selection instead of keeping the binding's default
			// item.
			comboBoxmaxCurrent.SelectedItem = !string.IsNullOrEmpty(_currentTopologyObj?.CurrentMaxCurrent) ? _currentTopologyObj?.CurrentMaxCurrent : null;
		}

		/// <summary>
		/// Populate reference listbox based on matching pattern
		/// </summary>
		private void UpdateReferences()
		{
			// With no model the list keeps its old items and the button state is left unchanged.
			if (_currentTopologyObj != null)
			{
				referenceListBox.DataSource = null;
				referenceListBox.DataSource = _currentTopologyObj?.AvailableReferenceList;

				if (!string.IsNullOrEmpty(_currentTopologyObj?.CurrentReference))
				{
					referenceListBox.SelectedItem = _currentTopologyObj?.CurrentReference;
					// This raises TextChanged, but ChangeReferenceName returns early because the
					// update flag is set.
					txtBox_Search.Text = _currentTopologyObj?.CurrentReference;
					// The search text is only overwritten when the model has a current reference.
					// Otherwise it stays as it was, and the chosen reference is cleared.
					_chosenReference = _currentTopologyObj?.CurrentReference;
				}
				else
				{
					referenceListBox.SelectedItem = null;
					_chosenReference = string.Empty;
				}

				// deciding to populate 'Topology' button or not
				CheckForSingleReference(_currentTopologyObj);
			}
		}

		/// <summary>
		/// Populate firmware version dropdown values
		/// </summary>
		private void UpdateFirmwareComboBox()
		{
			comboBoxfwVersion.DataSource = null;
			comboBoxfwVersion.DataSource = _currentTopologyObj?.AvailableFirmwareVersions;

			// With no current firmware version, the combo keeps whichever item the new binding
			// selected.
			if (!string.IsNullOrEmpty(_currentTopologyObj?.CurrentFirmwareVersion))
			{
				comboBoxfwVersion.SelectedItem = _currentTopologyObj?.CurrentFirmwareVersion;
			}
		}

		private void buttonHelp_Click(object sender, EventArgs e)
		{
			// The help topic is the panel's Tag as a string, or null when no Tag is set.
			_ats430TopologyHmiPresenter?.ShowHelp(((Control)this).Tag?.ToString());
		}

		#endregion

		#region IDisposable methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// The designer container owns the tooltip, so disposing it releases that component
			// before base disposal.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AtsBasicTopologyPanel));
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
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// panelTopologyActions
			// 
			resources.ApplyResources(this.panelTopologyActions, "panelTopologyActions");
			// 
			// psButtonHelp
			// 
			this.psButtonHelp.EVTClick.ActionType = GUILibraryInterfaces.Common.ActionType.synchronous;
			this.psButtonHelp.EVTClick.SynchronousServiceId = "";
			resources.ApplyResources(this.psButtonHelp, "psButtonHelp");
			this.psButtonHelp.PSBitmap.AttributeName = "";
			this.psButtonHelp.PSBitmap.AttributeType = "";
			this.psButtonHelp.PSBitmap.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.osDefaultOperation;
			this.psButtonHelp.PSEnabled.AttributeName = "";
			this.psButtonHelp.PSEnabled.AttributeType = "";
			this.psButtonHelp.PSEnabled.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.osDefaultOperation;
			this.psButtonHelp.PSLabel.AttributeName = "";
			this.psButtonHelp.PSLabel.AttributeType = "";
			this.psButtonHelp.PSLabel.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.osDefaultOperation;
			this.psButtonHelp.PSToolTip.AttributeName = "";
			this.psButtonHelp.PSToolTip.AttributeType = "";
			this.psButtonHelp.PSToolTip.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.osDefaultOperation;
			this.psButtonHelp.PSVisible.AttributeName = "";
			this.psButtonHelp.PSVisible.AttributeType = "";
			this.psButtonHelp.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.osDefaultOperation;
			this.psButtonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// psButtonCancel
			// 
			this.psButtonCancel.EVTClick.ActionType = GUILibraryInterfaces.Common.ActionType.synchronous;
			this.psButtonCancel.EVTClick.SynchronousServiceId = "";
			resources.ApplyResources(this.psButtonCancel, "psButtonCancel");
			this.psButtonCancel.PSBitmap.AttributeName = "";
			this.psButtonCancel.PSBitmap.AttributeType = "";
			this.psButtonCancel.PSBitmap.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.osDefaultOperation;
			this.psButtonCancel.PSEnabled.AttributeName = "";
			this.psButtonCancel.PSEnabled.AttributeType = "";
			this.psButtonCancel.PSEnabled.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.osDefaultOperation;
			this.psButtonCancel.PSLabel.AttributeName = "";
			this.psButtonCancel.PSLabel.AttributeType = "";
			this.psButtonCancel.PSLabel.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.osDefaultOperation;
			this.psButtonCancel.PSToolTip.AttributeName = "";
			this.psButtonCancel.PSToolTip.AttributeType = "";
			this.psButtonCancel.PSToolTip.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.osDefaultOperation;
			this.psButtonCancel.PSVisible.AttributeName = "";
			this.psButtonCancel.PSVisible.AttributeType = "";
			this.psButtonCancel.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.osDefaultOperation;
			// 
			// psButtonOK
			// 
			this.psButtonOK.EVTClick.ActionType = GUILibraryInterfaces.Common.ActionType.synchronous;
			this.psButtonOK.EVTClick.SynchronousServiceId = "";
			resources.ApplyResources(this.psButtonOK, "psButtonOK");
			this.psButtonOK.PSBitmap.AttributeName = "";
			this.psButtonOK.PSBitmap.AttributeType = "";
			this.psButtonOK.PSBitmap.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.osDefaultOperation;
			this.psButtonOK.PSEnabled.AttributeName = "";
			this.psButtonOK.PSEnabled.AttributeType = "";
			this.psButtonOK.PSEnabled.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.osDefaultOperation;
			this.psButtonOK.PSLabel.AttributeName = "";
			this.psButtonOK.PSLabel.AttributeType = "";
			this.psButtonOK.PSLabel.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.osDefaultOperation;
			this.psButtonOK.PSToolTip.AttributeName = "";
			this.psButtonOK.PSToolTip.AttributeType = "";
			this.psButtonOK.PSToolTip.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.osDefaultOperation;
			this.psButtonOK.PSVisible.AttributeName = "";
			this.psButtonOK.PSVisible.AttributeType = "";
			this.psButtonOK.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.osDefaultOperation;
			// 
			// txtBoxDeviceName
			// 
			this.txtBoxDeviceName.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.txtBoxDeviceName, "txtBoxDeviceName");
			this.txtBoxDeviceName.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.txtBoxDeviceName.Name = "txtBoxDeviceName";
			this.txtBoxDeviceName.TextChanged += new System.EventHandler(this.txtBoxDeviceName_TextChanged);
			this.txtBoxDeviceName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ValidateDeviceName);
			// 
			// lblDeviceName
			// 
			resources.ApplyResources(this.lblDeviceName, "lblDeviceName");
			this.lblDeviceName.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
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
			this.lbl_info.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(166)))), ((int)(((byte)(0)))));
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
			this.panelMain.Controls.Add(this.txtBoxDeviceName);
			this.panelMain.Controls.Add(this.pictureBox1);
			this.panelMain.Controls.Add(this.lblDeviceName);
			this.panelMain.Controls.Add(this.lblTopologyUseCase);
			this.panelMain.Curvature = 6;
			this.panelMain.CurveMode = GUILibrary.Controls.WindowsForms.CollapsablePanel.CornerCurveMode.PanelAll;
			this.panelMain.Name = "panelMain";
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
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
			this.btnReset.Name = "btnReset";
			this.btnReset.UseVisualStyleBackColor = true;
			this.btnReset.Click += new System.EventHandler(this.ClickOnResetButton);
			// 
			// pictureBox2
			// 
			this.pictureBox2.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.pictureBox2, "pictureBox2");
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.TabStop = false;
			// 
			// referenceListBox
			// 
			this.referenceListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			resources.ApplyResources(this.referenceListBox, "referenceListBox");
			this.referenceListBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.referenceListBox.FormattingEnabled = true;
			this.referenceListBox.Name = "referenceListBox";
			this.referenceListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.referenceListBox_DrawItem);
			this.referenceListBox.SelectedIndexChanged += new System.EventHandler(this.referenceListBox_SelectedValueChanged);
			// 
			// txtBox_Search
			// 
			this.txtBox_Search.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.txtBox_Search, "txtBox_Search");
			this.txtBox_Search.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.txtBox_Search.Name = "txtBox_Search";
			this.txtBox_Search.TextChanged += new System.EventHandler(this.ChangeReferenceName);
			// 
			// lbl_MaxCurrent
			// 
			resources.ApplyResources(this.lbl_MaxCurrent, "lbl_MaxCurrent");
			this.lbl_MaxCurrent.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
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
			this.comboBoxfwVersion.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.comboBoxfwVersion.FormattingEnabled = true;
			this.comboBoxfwVersion.Name = "comboBoxfwVersion";
			this.comboBoxfwVersion.SelectionChangeCommitted += new System.EventHandler(this.comboBoxfwVersion_SelectionChangeCommitted);
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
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
			this.comboBoxmaxCurrent.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.comboBoxmaxCurrent.FormattingEnabled = true;
			this.comboBoxmaxCurrent.Name = "comboBoxmaxCurrent";
			this.comboBoxmaxCurrent.SelectionChangeCommitted += new System.EventHandler(this.CmbBoxMaxCurrentSelectionChangeCommitted);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.label5.Name = "label5";
			// 
			// lbl_fwVersion
			// 
			resources.ApplyResources(this.lbl_fwVersion, "lbl_fwVersion");
			this.lbl_fwVersion.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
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
			this.lblReferenceHighlight.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.lblReferenceHighlight.Name = "lblReferenceHighlight";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.label4.Name = "label4";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = global::AtsBasicDtmKernelPanels.Properties.Resources.Ats430;
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// lblTopologyUseCase
			// 
			resources.ApplyResources(this.lblTopologyUseCase, "lblTopologyUseCase");
			this.lblTopologyUseCase.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
			this.lblTopologyUseCase.Name = "lblTopologyUseCase";
			// 
			// AtsBasicTopologyPanel
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.Color.White;
			this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Controls.Add(this.panelMain);
			this.Name = "AtsBasicTopologyPanel";
			this.PSBackColor.AttributeName = "";
			this.PSBackColor.AttributeType = "";
			this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.osDefaultOperation;
			this.PSVisible.AttributeName = "";
			this.PSVisible.AttributeType = "";
			this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.osDefaultOperation;
			this.PSWidgetIdentifer.AttributeName = "";
			this.PSWidgetIdentifer.AttributeType = "";
			this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.osDefaultOperation;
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
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;
		/// <summary>
		/// Designer-created controls; their event handlers are attached in InitializeComponent, so
		/// renaming a handler method must be matched there.
		/// </summary>
		private ToolTip toolTip;
		private TextBox txtBoxDeviceName;
		private Label lblDeviceName;
		private Panel pnlSEPInformatioin;
		private Label lbl_info;
		private PictureBox pictureBox_Infoimg;
		private CustomPanel panelMain;
		private PictureBox pictureBox1;
		private ListBox referenceListBox;
		private TextBox txtBox_Search;
		private Label lbl_MaxCurrent;
		private Panel pnlFirmwareVersion;
		private ComboBox comboBoxfwVersion;
		private Panel pnlMaxCurrent;
		private ComboBox comboBoxmaxCurrent;
		private Label lbl_fwVersion;
		private Label lblTopologyUseCase;
		private Label label4;
		private Label lblReferenceHighlight;
		private Panel panel1;
		private Label label5;
		private Label label6;
		private PictureBox pictureBox2;
		private Panel panel2;
		private Button btnReset;
	}
}
