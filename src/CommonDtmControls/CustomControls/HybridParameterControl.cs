/*
 * Shows one parameter as a single 880-pixel row: an inner SettingParameterControl fills the left
 * side for editing, and a table docked on the right holds a read-only text box and an info icon.
 * The constructor only builds the designer layout. SetHybridParameterControl then copies a
 * HybridParameterControlInfo into the inner control, fixes its widths and font, hooks its events
 * and fills the icon's tooltip. Private handlers forward the inner control's events to this row's
 * own events. ActualValue writes straight into the text box, while the limit properties only hold
 * strings.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using CommonDtmShared.Common;
using Operate.Common;
using Operate.HMIControls;
using Label = Operate.HMIControls.Label;
using Padding = System.Windows.Forms.Padding;
using Point = System.Drawing.Point;

namespace CommonDtmControls.CustomControls
{
    /// <summary>
    /// One parameter row. The editable setting fills the left side, and a right-docked table holds
    /// the read-only actual value and an info icon whose tooltip shows the limits.
    /// </summary>
    public class HybridParameterControl : UserControl
    {
        #region Events

        /// <summary>
        /// Every public event is re-raised with this row as sender, so subscribers get the row
        /// rather than the inner setting control.
        /// </summary>
        public event EventHandler<EventArgs<string>> ValueIncremented;

        public event EventHandler<EventArgs<string>> ValueDecremented;

        public event EventHandler<CancelEventArgs> ControlEnter;

        public event EventHandler<EventArgs> ControlNotValidatedChanged;

        public event EventHandler<EventArgs> ControlGotFocus;

        public event EventHandler<EventArgs> ControlValidated;
        #endregion Events

        #region Public Properties
        /// <summary>
        /// Nothing else in this file sets the read-only text box, so this setter is the only thing
        /// here that changes the shown actual value.
        /// </summary>
        public string ActualValue
        {
            get { return this.txtBoxActualValue.Text; }
            // A null value is stored as empty text, so the getter never returns null.
            set { this.txtBoxActualValue.Text = value ?? string.Empty; }
        }

        public string MinValue
        {
            get { return this.minValue; }
            // Null becomes an empty string. The field stays null until first assigned.
            set { this.minValue = value ?? string.Empty; }
        }

        public string MaxValue
        {
            get { return this.maxValue; }
            set { this.maxValue = value ?? string.Empty; }
        }

        /// <summary>
        /// This is separate from the tooltip's "Default Value" line, which shows
        /// controlInfo.FactoryValue instead.
        /// </summary>
        public string DefaultValue
        {
            get { return this.defaultValue; }
            set { this.defaultValue = value ?? string.Empty; }
        }
        #endregion Public Properties

        #region Constructor
        /// <summary>
        /// Leaves placeholder texts such as "Long Label" and "Code" in the inner control. The row
        /// shows real data only after SetHybridParameterControl has run.
        /// </summary>
        public HybridParameterControl()
        {
            this.InitializeComponent();
        }
        #endregion
   
        /// <summary>
        /// Sets the font of the whole inner control, not just its label, and creates a new Font
        /// object on each call.
        /// </summary>
        private void SetLabelFont(SettingParameterControl lblForHybridParameterControl)
        {
            lblForHybridParameterControl.Font = new System.Drawing.Font("Arial", 9, System.Drawing.FontStyle.Regular);
        }
        #region Public Methods
        /// <summary>
        /// Handlers are added again on every call, so calling this more than once makes each
        /// forwarded event fire once per call.
        /// </summary>
        public void SetHybridParameterControl(HybridParameterControlInfo controlInfo, bool allowedModification, bool isDirectMode)
        {
            // Any exception is swallowed, including the NullReferenceException a null controlInfo
            // raises at the first assignment. The steps after the failing one are skipped, so the
            // row keeps whatever was set up to that point.
            try
            {
                this.settingParameterControl.Name = controlInfo.Id;
                this.settingParameterControl.Code = controlInfo.Code;
                this.settingParameterControl.LongLabel = controlInfo.LongLabel;
                this.settingParameterControl.ValueControlType = controlInfo.ValueControlType;
                this.settingParameterControl.EnumItems = controlInfo.EnumItems;
                this.settingParameterControl.ValueControlEnabled = controlInfo.ValueControlEnabled;
                this.settingParameterControl.AllowModification = allowedModification;
                this.settingParameterControl.Value = controlInfo.Value;
                // This expects the inner control's first child to be a TableLayoutPanel; any other
                // type leaves the width unchanged. The row is 880 wide and the right table is 146,
                // leaving 734 for the setting side, of which 730 is used.
                var control = this.settingParameterControl.Controls[0] as TableLayoutPanel;
                if (control != null)
                {
                    control.Width = 730;
                }
              
               
                // Of the 730, 480 + 120 = 600 go to label and value. With the designer's 62 code
                // width, 730 − 600 − 62 = 68 are left.
                this.settingParameterControl.LongLabelWidth = 480f;
                this.settingParameterControl.ValueControlWidth = 120f;
                this.settingParameterControl.IsDirectMode = isDirectMode;
                this.settingParameterControl.ModifiedCv = controlInfo.ModifiedCv;
                this.settingParameterControl.ModifiedFs = controlInfo.ModifiedFs;
                this.settingParameterControl.RemoveButtonEnabled = false;
                this.settingParameterControl.RemoveButtonVisible = false;
                this.settingParameterControl.Validated += this.SettingParameterControl_Validated;
                this.settingParameterControl.GotFocus += this.SettingParameterControl_GotFocus;
                this.settingParameterControl.Enter += this.SettingParameterControl_Enter;
                // For non-numeric types, ValueIncremented, ValueDecremented and
                // ControlNotValidatedChanged never fire.
                if (this.settingParameterControl.ValueControlType == ValueControlType.NumericUpDown)
                {
                    this.settingParameterControl.NumericNotValidatedChanged += this.SettingParameterControl_NumericNotValidatedChanged;
                    this.settingParameterControl.NumericIncremented += this.SettingParameterControl_NumericIncremented;
                    this.settingParameterControl.NumericDecremented += this.SettingParameterControl_NumericDecremented;
                }
                // Regular Arial 9 pt replaces the designer's 8.25 pt.
                SetLabelFont(this.settingParameterControl);
                // This runs last, so it is reached only when every step above succeeded. Otherwise
                // this call sets no tooltip text.
                this.SetToolTipInfo(controlInfo);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Private
        private void SettingParameterControl_NumericDecremented(object sender, EventArgs<string> e)
        {
            this.ValueDecremented?.Invoke(this, e);
        }

        /// <summary>
        /// Passes the inner control's EventArgs through unchanged, unlike the Enter handler below.
        /// </summary>
        private void SettingParameterControl_NumericNotValidatedChanged(object sender, EventArgs e)
        {
            this.ControlNotValidatedChanged?.Invoke(this, e);
        }

        private void SettingParameterControl_Enter(object sender, CancelEventArgs e)
        {
            // Subscribers get a fresh args object, so a Cancel they set never reaches the inner
            // control's arguments.
            CancelEventArgs cancelEventArgs = new CancelEventArgs { Cancel = false };
            this.ControlEnter?.Invoke(this, cancelEventArgs);
        }

        private void SettingParameterControl_GotFocus(object sender, EventArgs e)
        {
            this.ControlGotFocus?.Invoke(this, e);
        }

        private void SettingParameterControl_Validated(object sender, EventArgs e)
        {
            this.ControlValidated?.Invoke(this, e);
        }

        private void SettingParameterControl_NumericIncremented(object sender, EventArgs<string> e)
        {
            this.ValueIncremented?.Invoke(this, e);
        }

        private delegate void SetControlValueDelegate(object value);

        private void SetToolTipInfo(HybridParameterControlInfo controlInfo)
        {
            // The tooltip is built from controlInfo, not from this control's MinValue, MaxValue or
            // DefaultValue. A null controlInfo gives the captions with empty values.
            this.toolTip1.SetToolTip(
                this.picInfoIcon,
                "MinValue: " + controlInfo?.MinValue + Environment.NewLine +
                "MaxValue: " + controlInfo?.MaxValue + Environment.NewLine +
                "Default Value: " + controlInfo?.FactoryValue + Environment.NewLine +
                "Logical Address: " + controlInfo?.LogicalAddress);
        }
        #endregion

        #region Designer
        /// <summary>
        /// components holds toolTip1, so disposing it releases the tooltip. The child controls are
        /// disposed by the base class through the Controls collection.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The table is added to Controls after the fill control, so docking places it at the right
        /// edge first and the fill control gets the remaining 880 − 146 = 734 pixels. With
        /// ColumnCount 2, only the first two column styles apply: 76.84 % and 23.16 % of 146 give
        /// about 112 and 34 pixels. The text box at x 5, 105 wide with a right margin of 2, ends at
        /// 112, and the icon, with a left margin of 5, starts at 117.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(HybridParameterControl));
            this.picInfoIcon = new PictureBox();
            this.tblHybridParamtblLayoutPanel = new TableLayoutPanel();
            this.txtBoxActualValue = new TextBox();
            this.toolTip1 = new ToolTip(this.components);
            this.settingParameterControl = new SettingParameterControl();
            ((ISupportInitialize)this.picInfoIcon).BeginInit();
            this.tblHybridParamtblLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // picInfoIcon
            // 
            this.picInfoIcon.Image = global::CommonDtmControls.Properties.Resources.Info;
            this.picInfoIcon.Location = new Point(117, 2);
            this.picInfoIcon.Margin = new Padding(5, 2, 0, 0);
            this.picInfoIcon.Name = "picInfoIcon";
            this.picInfoIcon.Size = new System.Drawing.Size(20, 20);
            this.picInfoIcon.SizeMode = PictureBoxSizeMode.StretchImage;
            this.picInfoIcon.TabIndex = 0;
            this.picInfoIcon.TabStop = false;
            // 
            // tblHybridParamtblLayoutPanel
            // 
            this.tblHybridParamtblLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tblHybridParamtblLayoutPanel.ColumnCount = 2;
            this.tblHybridParamtblLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 76.84332f));
            this.tblHybridParamtblLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 23.15668f));
            this.tblHybridParamtblLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 38f));
            this.tblHybridParamtblLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 30f));
            this.tblHybridParamtblLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 192f));
            this.tblHybridParamtblLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 29f));
            this.tblHybridParamtblLayoutPanel.Controls.Add(this.txtBoxActualValue, 0, 0);
            this.tblHybridParamtblLayoutPanel.Controls.Add(this.picInfoIcon, 1, 0);
            this.tblHybridParamtblLayoutPanel.Dock = DockStyle.Right;
            this.tblHybridParamtblLayoutPanel.Location = new Point(734, 0);
            this.tblHybridParamtblLayoutPanel.Margin = new Padding(0);
            this.tblHybridParamtblLayoutPanel.Name = "tblHybridParamtblLayoutPanel";
            this.tblHybridParamtblLayoutPanel.RowCount = 1;
            this.tblHybridParamtblLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
            this.tblHybridParamtblLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
            this.tblHybridParamtblLayoutPanel.Size = new System.Drawing.Size(146, 24);
            this.tblHybridParamtblLayoutPanel.TabIndex = 0;
            // 
            // txtBoxActualValue
            // 
            this.txtBoxActualValue.Anchor = AnchorStyles.Right;
            this.txtBoxActualValue.Font = new System.Drawing.Font("Arial", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.txtBoxActualValue.Location = new Point(5, 1);
            this.txtBoxActualValue.Margin = new Padding(5, 0, 2, 0);
            this.txtBoxActualValue.Name = "txtBoxActualValue";
            this.txtBoxActualValue.ReadOnly = true;
            this.txtBoxActualValue.Size = new System.Drawing.Size(105, 21);
            this.txtBoxActualValue.TabIndex = 4;
            this.txtBoxActualValue.TextAlign = HorizontalAlignment.Center;
            // 
            // settingParameterControl
            // 
            this.settingParameterControl.AllowModification = false;
            this.settingParameterControl.AutoSize = true;
            this.settingParameterControl.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.settingParameterControl.BackColor = System.Drawing.Color.Transparent;
            this.settingParameterControl.Code = "Code";
            this.settingParameterControl.CodeLabelWidth = 62f;
            this.settingParameterControl.Dock = DockStyle.Fill;
            this.settingParameterControl.EnumItems = (System.Collections.ObjectModel.Collection<string>)resources.GetObject("settingParameterControl.EnumItems");
            this.settingParameterControl.Font = new System.Drawing.Font("Arial", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.settingParameterControl.IsDirectMode = false;
            this.settingParameterControl.Location = new Point(0, 0);
            this.settingParameterControl.LongLabel = "Long Label";
            this.settingParameterControl.LongLabelWidth = 212f;
            this.settingParameterControl.Margin = new Padding(1);
            this.settingParameterControl.ModifiedCv = false;
            this.settingParameterControl.ModifiedFs = true;
            this.settingParameterControl.Name = "settingParameterControl";
            this.settingParameterControl.RemoveButtonEnabled = false;
            this.settingParameterControl.RemoveButtonVisible = true;
            this.settingParameterControl.Size = new System.Drawing.Size(734, 24);
            this.settingParameterControl.TabIndex = 1;
            this.settingParameterControl.Value = "";
            this.settingParameterControl.ValueControlEnabled = false;
            this.settingParameterControl.ValueControlType = default(ValueControlType);
            this.settingParameterControl.ValueControlWidth = 0f;
            // 
            // HybridParameterControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.settingParameterControl);
            this.Controls.Add(this.tblHybridParamtblLayoutPanel);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.Margin = new Padding(5);
            this.Name = "HybridParameterControl";
            this.Size = new System.Drawing.Size(880, 24);
            ((ISupportInitialize)this.picInfoIcon).EndInit();
            this.tblHybridParamtblLayoutPanel.ResumeLayout(false);
            this.tblHybridParamtblLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// This and the next two fields back the limit properties, and nothing in this file reads
        /// them except those getters.
        /// </summary>
        private string minValue;

        private string maxValue;

        private string defaultValue;

        private IContainer components;

        /// <summary>
        /// The tooltip from SetToolTipInfo is attached here, and the icon takes no tab stop.
        /// </summary>
        private PictureBox picInfoIcon;

        private TableLayoutPanel tblHybridParamtblLayoutPanel;

        /// <summary>
        /// Read-only and centered, and filled only through ActualValue.
        /// </summary>
        private TextBox txtBoxActualValue;

        /// <summary>
        /// Its Validated, GotFocus, Enter and numeric events are the source of every event this row
        /// raises.
        /// </summary>
        private SettingParameterControl settingParameterControl;

        private ToolTip toolTip1;
    }
}
