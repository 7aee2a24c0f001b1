using System;
using System.Drawing;
using System.Windows.Forms;
using GUILibrary.Controls.WindowsForms.CollapsablePanel;
using FortisDtmKernelPanels.Properties;

namespace FortisDtmKernelPanels.TopologyPanel
{
    /// <summary>
    /// The topology screen's layout in its plainest working form: the families, the reference
    /// filters and list, the option board slots and the device name, one section under another
    /// above the OK, Cancel and Help buttons. The tags are the keys the screen's code reads (the
    /// family names, the phase of each voltage button, the stored field each combo is compared
    /// with).
    /// </summary>
    public partial class FortisTopology
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip = new ToolTip(this.components);
            this.SuspendLayout();

            // Families: one tile (panel, button, label, radio button) a family, each tagged with
            // the family it selects.
            this.pnlFamily = new CustomPanel { Name = "pnlFamily", Size = new Size(760, 200) };
            this.pnlHeaderFamily = new CustomPanel { Name = "pnlHeaderFamily", Dock = DockStyle.Top, Height = 24 };
            this.lblNeraFamily = new Label { Name = "lblNeraFamily", Text = "Family", AutoSize = true, Location = new Point(4, 4) };
            this.pnlHeaderFamily.Controls.Add(this.lblNeraFamily);
            this.pnlFamily.Controls.Add(this.pnlHeaderFamily);
            this.pnlStdFly = FamilyTile("Standard", 0, out this.btnStd, out this.lblStandard, out this.radioButtonStd);
            this.btnStd.BackgroundImage = Resources.Topology;
            this.pnlFSP = FamilyTile("FSP", 1, out this.btnFSP, out this.lblFSP, out this.radioButtonFSP);
            this.pnlMCECompact = FamilyTile("MCE Compact", 2, out this.btnMCECompact, out this.lblMCECompact, out this.radioBtnMCECompact);
            this.pnlMCELH = FamilyTile("MCE LH", 3, out this.btnMCELHD, out this.lblMCE, out this.radioBtnMCELH);
            this.pnlMultiDrive = FamilyTile(MULTIDRIVE, 4, out this.btnMultiDrive, out this.lblMultiDrive, out this.rbMultiDrive);
            this.pnlAPMStandard = FamilyTile("APM Standard", 5, out this.btnAPMStandard, out this.lblAPMStandard, out this.rbAPMStandard);
            this.pnlAPMLowHarmonic = FamilyTile("APM Low Harmonic", 6, out this.btnAPMRegen, out this.lblAPMRegen, out this.rbAPMRegen);
            this.pnlAPMLC = FamilyTile(APMLSTD, 7, out this.btnAPMLC, out this.lblAPMLC, out this.rbAPMLiquid);
            this.radioBtnMCE = new RadioButton { Name = "radioBtnMCE", Visible = false };
            this.pnlFamily.Controls.Add(this.radioBtnMCE);

            // Reference: the filters, the search box and the list of references.
            this.pnlReference = new CustomPanel { Name = "pnlReference", Size = new Size(760, 330) };
            this.pnlHeaderReference = new CustomPanel { Name = "pnlHeaderReference", Dock = DockStyle.Top, Height = 24 };
            this.lblReferenceFilter = new Label { Name = "lblReferenceFilter", Text = "Reference", AutoSize = true, Location = new Point(4, 4) };
            this.pictureBoxRefMinimize = new PictureBox { Name = "pictureBoxRefMinimize", Image = Resources.Up_Arrow, SizeMode = PictureBoxSizeMode.Zoom, Size = new Size(20, 20), Location = new Point(734, 2) };
            this.pictureBoxRefMinimize.Click += new EventHandler(this.ToggleExpandCollapseOfRefernceSection);
            this.pnlHeaderReference.Controls.AddRange(new Control[] { this.lblReferenceFilter, this.pictureBoxRefMinimize });

            this.lblVoltage = new Label { Name = "lblVoltage", Text = "Voltage", AutoSize = true, Location = new Point(8, 32) };
            this.grpBox3phase = new GroupBox { Name = "grpBox3phase", Text = "3 phase", Location = new Point(8, 50), Size = new Size(360, 80) };
            this.flowLayoutPanel3Phase = new FlowLayoutPanel { Name = "flowLayoutPanel3Phase", Dock = DockStyle.Fill };
            this.radioBtn3phaseO1 = VoltageButton("radioBtn3phaseO1", "200...240V");
            this.radioBtn3phaseO2 = VoltageButton("radioBtn3phaseO2", "380...480V");
            this.radioBtn3phaseO3 = VoltageButton("radioBtn3phaseO3", "480V");
            this.radioBtn3phaseO4 = VoltageButton("radioBtn3phaseO4", "600V");
            this.radioBtn3phaseO5 = VoltageButton("radioBtn3phaseO5", "500...690V");
            this.radioBtn3phaseO6 = VoltageButton("radioBtn3phaseO6", "690V");
            this.flowLayoutPanel3Phase.Controls.AddRange(new Control[] { this.radioBtn3phaseO1, this.radioBtn3phaseO2, this.radioBtn3phaseO3, this.radioBtn3phaseO4, this.radioBtn3phaseO5, this.radioBtn3phaseO6 });
            this.grpBox3phase.Controls.Add(this.flowLayoutPanel3Phase);
            this.flowLayoutPanelVoltage = new FlowLayoutPanel { Name = "flowLayoutPanelVoltage", Location = new Point(8, 136), Size = new Size(360, 180), FlowDirection = FlowDirection.TopDown };

            this.lblPower = new Label { Name = "lblPower", Text = "Power", AutoSize = true };
            this.rdBtnKW = new RadioButton { Name = "rdBtnKW", Text = "kW", AutoSize = true };
            this.rdBtnHP = new RadioButton { Name = "rdBtnHP", Text = "HP", AutoSize = true };
            this.rdBtnKW.Click += new EventHandler(this.ToggleDisplayKWtoHP);
            this.rdBtnHP.Click += new EventHandler(this.ToggleDisplayKWtoHP);
            this.cmbBoxPower = FilterCombo("cmbBoxPower", "Power", this.SetFilterForPower);
            this.lblCurrent = new Label { Name = "lblCurrent", Text = "Current", AutoSize = true };
            this.cmbBoxCurrent = FilterCombo("cmbBoxCurrent", "Current", this.SetFilterForCurrent);
            this.lblIP = new Label { Name = "lblIP", Text = "IP", AutoSize = true };
            this.cmbBoxIP = FilterCombo("cmbBoxIP", null, this.SetFilterForIP);
            this.lblVersion = new Label { Name = "lblVersion", Text = "Version", AutoSize = true };
            this.cmbBoxVersion = FilterCombo("cmbBoxVersion", null, this.cmbBoxVersion_SelectionChangeCommitted);
            this.flowLayoutPanelVoltage.Controls.AddRange(new Control[] { this.lblPower, this.rdBtnKW, this.rdBtnHP, this.cmbBoxPower, this.lblCurrent, this.cmbBoxCurrent, this.lblIP, this.cmbBoxIP, this.lblVersion, this.cmbBoxVersion });

            this.txtBoxSearch = new TextBox { Name = "txtBoxSearch", Location = new Point(380, 32), Size = new Size(250, 20), CharacterCasing = CharacterCasing.Upper };
            this.txtBoxSearch.TextChanged += new EventHandler(this.ChangeReferenceName);
            this.txtBoxSearch.KeyPress += new KeyPressEventHandler(this.txtBoxSearch_KeyPress);
            this.btnReset = new Button { Name = "btnReset", Text = "Reset", Location = new Point(640, 30), Size = new Size(70, 24) };
            this.btnReset.Click += new EventHandler(this.ClickOnResetButton);
            this.lstBox = new ListBox { Name = "lstBox", Location = new Point(380, 60), Size = new Size(330, 200) };
            this.lstBox.SelectedValueChanged += new EventHandler(this.lstBox_SelectedValueChanged);
            this.pnlSeperator = new Panel { Name = "pnlSeperator", Location = new Point(380, 266), Size = new Size(330, 1), BackColor = SystemColors.ControlDark };
            this.lblRefereneATV = ReferenceLabel("lblRefereneATV", "ATV", 380);
            this.lblReference630 = ReferenceLabel("lblReference630", "630", 420);
            this.lblReferenceHardwareSelection = ReferenceLabel("lblReferenceHardwareSelection", "*", 460);
            this.lblReferencePowerSelection = ReferenceLabel("lblReferencePowerSelection", "***", 490);
            this.lblReferenceVoltageSelection = ReferenceLabel("lblReferenceVoltageSelection", "**", 540);
            this.lblReferenceHighlight = ReferenceLabel("lblReferenceHighlight", string.Empty, 380);
            this.lblReferenceHighlight.Visible = false;
            this.pnlReference.Controls.AddRange(new Control[] { this.pnlHeaderReference, this.lblVoltage, this.grpBox3phase, this.flowLayoutPanelVoltage, this.txtBoxSearch, this.btnReset, this.lstBox, this.pnlSeperator, this.lblRefereneATV, this.lblReference630, this.lblReferenceHardwareSelection, this.lblReferencePowerSelection, this.lblReferenceVoltageSelection, this.lblReferenceHighlight });

            // Option boards: slots A, B and C.
            this.panelOBMain = new CustomPanel { Name = "panelOBMain", Size = new Size(760, 120) };
            this.panelOBHeader = new CustomPanel { Name = "panelOBHeader", Dock = DockStyle.Top, Height = 24 };
            this.lblOptionBoards = new Label { Name = "lblOptionBoards", Text = "Option boards", AutoSize = true, Location = new Point(4, 4) };
            this.pictureBoxOBMinimize = new PictureBox { Name = "pictureBoxOBMinimize", Image = Resources.Up_Arrow, SizeMode = PictureBoxSizeMode.Zoom, Size = new Size(20, 20), Location = new Point(734, 2) };
            this.pictureBoxOBMinimize.Click += new EventHandler(this.ToggleCollapseExpandOfOptionBoard);
            this.panelOBHeader.Controls.AddRange(new Control[] { this.lblOptionBoards, this.pictureBoxOBMinimize });
            this.labelOptionBoard = new Label { Name = "labelOptionBoard", AutoSize = true, Location = new Point(8, 28) };
            this.lblOptionBoard1 = new Label { Name = "lblOptionBoard1", Text = "Slot A", AutoSize = true, Location = new Point(8, 48) };
            this.comboBoxOptionBoard1 = OptionBoardCombo("comboBoxOptionBoard1", "OptionBoard1", 80, 44);
            this.lblOptionBoard2 = new Label { Name = "lblOptionBoard2", Text = "Slot B", AutoSize = true, Location = new Point(8, 72) };
            this.comboBoxOptionBoard2 = OptionBoardCombo("comboBoxOptionBoard2", "OptionBoard2", 80, 68);
            this.lblOptionBoard3 = new Label { Name = "lblOptionBoard3", Text = "Slot C", AutoSize = true, Location = new Point(8, 96) };
            this.comboBoxOptionBoard3 = OptionBoardCombo("comboBoxOptionBoard3", "OptionBoard3", 80, 92);
            this.panelOBMain.Controls.AddRange(new Control[] { this.panelOBHeader, this.labelOptionBoard, this.lblOptionBoard1, this.comboBoxOptionBoard1, this.lblOptionBoard2, this.comboBoxOptionBoard2, this.lblOptionBoard3, this.comboBoxOptionBoard3 });

            // Device name.
            this.panelDeviceName = new CustomPanel { Name = "panelDeviceName", Size = new Size(760, 32) };
            this.lblDeviceName = new Label { Name = "lblDeviceName", Text = "Device name", AutoSize = true, Location = new Point(8, 8) };
            this.txtBoxDeviceName = new TextBox { Name = "txtBoxDeviceName", Location = new Point(120, 4), Size = new Size(300, 20) };
            this.txtBoxDeviceName.KeyDown += new KeyEventHandler(this.ValidateDeviceName);
            this.txtBoxDeviceName.TextChanged += new EventHandler(this.txtBoxDeviceName_TextChanged);
            this.panelDeviceName.Controls.AddRange(new Control[] { this.lblDeviceName, this.txtBoxDeviceName });

            // The single entry point information.
            this.pnlSEPInformatioin = new Panel { Name = "pnlSEPInformatioin", Size = new Size(760, 28) };
            this.pictureBox1 = new PictureBox { Name = "pictureBox1", Image = Resources.Info_icon, SizeMode = PictureBoxSizeMode.Zoom, Size = new Size(20, 20), Location = new Point(4, 4) };
            this.label1 = new Label { Name = "label1", AutoSize = true, Location = new Point(28, 6) };
            this.label3 = new Label { Name = "label3", AutoSize = true, Location = new Point(400, 6) };
            this.pnlSEPInformatioin.Controls.AddRange(new Control[] { this.pictureBox1, this.label1, this.label3 });

            this.flowLayoutPnlMain = new FlowLayoutPanel { Name = "flowLayoutPnlMain", Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
            this.flowLayoutPnlMain.Controls.AddRange(new Control[] { this.pnlFamily, this.pnlReference, this.panelOBMain, this.panelDeviceName, this.pnlSEPInformatioin });
            this.Controls.Add(this.flowLayoutPnlMain);
            this.flowLayoutPnlMain.BringToFront();
            this.Name = "FortisTopology";
            this.Size = new Size(800, 780);
            this.ResumeLayout(false);
        }

        /// <summary>A family's tile in the families section; every part of it selects the family.</summary>
        private CustomPanel FamilyTile(string family, int index, out Button button, out Label label, out RadioButton radioButton)
        {
            var panel = new CustomPanel { Name = "pnl" + family.Replace(" ", string.Empty), Tag = family, Size = new Size(88, 160), Location = new Point(4 + index * 94, 30), BackColor = SystemColors.Window, BackColor2 = SystemColors.Window };
            button = new Button { Tag = family, Size = new Size(80, 100), Location = new Point(4, 4), BackgroundImageLayout = ImageLayout.Zoom };
            label = new Label { Tag = family, Text = family, Size = new Size(80, 30), Location = new Point(4, 106) };
            radioButton = new RadioButton { Tag = family, Size = new Size(20, 20), Location = new Point(34, 136) };
            foreach (Control control in new Control[] { panel, button, label })
            {
                control.Click += new EventHandler(this.ActionOnMouseClickOverFamily);
                control.MouseHover += new EventHandler(this.ActionOnMouseHoverOverFamily);
                control.MouseLeave += new EventHandler(this.ActionOnMouseLeaveFromFamily);
            }
            radioButton.Click += new EventHandler(this.ActionOnMouseClickOverFamily);
            panel.Controls.AddRange(new Control[] { button, label, radioButton });
            this.pnlFamily.Controls.Add(panel);
            return panel;
        }

        /// <summary>A three-phase voltage button; its tag is the phase the reference filter reads.</summary>
        private RadioButton VoltageButton(string name, string text)
        {
            var radioButton = new RadioButton { Name = name, Text = text, Tag = "ThreePhase", AutoSize = true };
            radioButton.Click += new EventHandler(this.SetFilterForVoltage);
            return radioButton;
        }

        private ComboBox FilterCombo(string name, string tag, EventHandler committed)
        {
            var comboBox = new ComboBox { Name = name, Tag = tag, DropDownStyle = ComboBoxStyle.DropDownList, Size = new Size(200, 21) };
            comboBox.SelectionChangeCommitted += committed;
            return comboBox;
        }

        private ComboBox OptionBoardCombo(string name, string tag, int x, int y)
        {
            var comboBox = new ComboBox { Name = name, Tag = tag, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(x, y), Size = new Size(400, 21) };
            comboBox.SelectionChangeCommitted += new EventHandler(this.OptionBoardSelectionChangeCommitted);
            comboBox.SelectionChangeCommitted += new EventHandler(this.OnComboBoxSelectedIndexChanged);
            return comboBox;
        }

        private Label ReferenceLabel(string name, string text, int x)
        {
            return new Label { Name = name, Text = text, AutoSize = true, Location = new Point(x, 276), Font = new Font(FontFamily.GenericSansSerif, 12F, FontStyle.Bold) };
        }
    }
}
