using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using CommonDtmPanels.Common;
using CommonDtmShared.Common;
using LanratraSketchViewCommon;
using LordeVel.Properties;

namespace LordeVel
{
    /// <summary>
    ///     UserControl that serves as the base for all the user controls used in maintenance panels.
    /// </summary>
    public partial class MntReportUserControl : UserControl
    {
        /// <summary>
        /// The m_ set control enabled.
        /// </summary>
        private readonly SetControlEnabledDelegate m_SetControlEnabledDelegate;

        /// <summary>
        ///     The delegate method to set the control value
        /// </summary>
        private readonly SetControlValueDelegate m_SetControlValueDelegate;

        /// <summary>
        ///     The delegate method to set the items of a combo or radio control
        /// </summary>
        private readonly SetControlEnumItemsDelegate m_SetControlEnumItemsDelegate;

        /// <summary>
        ///     The delegate to set. visibility of Pencil Picture box
        /// </summary>
        private readonly SetPenVisibilityDelegate m_SetPenVisibleDelegate;

        /// <summary>
        ///     The type of the value control
        /// </summary>
        private ValueControlType valueControlType;

        /// <summary>
        ///     The type of the optinal value control
        /// </summary>
        private ValueControlType optValueControlType;

        /// <summary>
        ///     The value of the control
        /// </summary>
        private object value;

        /// <summary>
        ///     The value of the control
        /// </summary>
        private object optControlValue;

        /// <summary>
        ///     The combo box
        /// </summary>
        private ComboBox combobox;

        /// <summary>
        ///     The radio control
        /// </summary>
        private RadioControl radioControl;

        /// <summary>
        ///     The text box
        /// </summary>
        private TextBox textBox;

        /// <summary>
        ///     The date-time picker control
        /// </summary>
        private DateTimePicker dtpCurrentTime;

        /// <summary>
        ///     The Optional date-time picker control
        /// </summary>
        private DateTimePicker optDateTimePicker;

        /// <summary>
        ///     The min value of the control
        /// </summary>
        private object minValue;

        /// <summary>
        ///     The max value of the control
        /// </summary>
        private object maxValue;

        /// <summary>
        ///     The mutex.
        /// </summary>
        private readonly object mutex;

        private SketchviewUserControlType _controlType;

        private Control _Pencil;

        private Control _Panel;

        private Control _Label;

        private Control _OptionalPanel;

        private float _TempWidth;

        private float? LabelWidthStored;

        /// <summary>
        ///     The margin applied to the value controls
        /// </summary>
        private Padding margin = new Padding(2);

        /// <summary>
        ///     The name of the linked parameter
        /// </summary>
        private string linkedParameterName = string.Empty;

        /// <summary>
        /// Gets or sets GroupName says 77 Panel Name
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        ///     Gets or sets whether the control is marked as modified (pencil shown)
        /// </summary>
        [Description("The text of the label")]
        [Browsable(true)]
        public bool Modified
        {
            // Control.Visible reports whether the pencil is actually shown, so this reads false
            // while this control or any parent is hidden, even after Modified was set to true.
            get => picPencil.Visible;
            set => SetPicPencilVisibility(value);
        }

        /// <summary>
        /// Same pencil as Modified; both names read and write one state.
        /// </summary>
        [Description("The text of the label")]
        [Browsable(true)]
        public bool ModifiedCv
        {
            get => picPencil.Visible;
            set => SetPicPencilVisibility(value);
        }

        /// <summary>
        ///     The text in the corresponding combo box item to identify when to show optDatePicker & hide the picker
        /// </summary>
        [Description("The text of the label")]
        [Browsable(true)]
        public string ComboTextToShowOptValue { get; set; }

        /// <summary>
        ///     Control is in Direct mode or Not
        /// </summary>
        public bool IsDirectMode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is accept discard.
        /// </summary>
        public bool IsAcceptDiscard { get; set; }

        /// <summary>
        ///     Occurs when the input of this form field has been validated.
        /// </summary>
        public event EventHandler<EventArgs> Validated;

        /// <summary>
        ///     Occurs when the control gets focus.
        /// </summary>
        public event EventHandler<EventArgs> GotFocus;

        /// <summary>
        ///     Occurs when the numeric control is incremented with the actual value of the control
        /// </summary>
        public event EventHandler<EventArgs<string>> NumericIncremented;

        /// <summary>
        ///     Occurs when the numeric control is decremented with the actual value of the control
        /// </summary>
        public event EventHandler<EventArgs<string>> NumericDecremented;

        /// <summary>
        ///     Raised when the user control is entered(clicked) and ready for selecting(CNTAPP_050)
        /// </summary>
        public event EventHandler<CancelEventArgs> Enter;

        /// <summary>
        /// Occurs when [control not validated changed].
        /// </summary>
        public event EventHandler<EventArgs> ControlNotValidatedChanged;

        /// <summary>
        ///     Initializes a new instance of the <see cref="MntReportUserControl" /> class.
        /// </summary>
        public MntReportUserControl()
        {
            this.InitializeComponent();
            // mutex serializes SetControlValue and SetOptControlValue; both run on the UI thread
            // once marshalled.
            this.mutex = new object();

            // The marshalling delegates are built once here, so every cross-thread call through
            // BeginInvoke reuses the same instance.
            this.m_SetControlEnabledDelegate = this.SetControlEnabled;
            this.m_SetControlValueDelegate = this.SetControlValue;
            this.m_SetControlEnumItemsDelegate = this.SetControlEnumItems;
            this.m_SetPenVisibleDelegate = this.SetPicPencilVisibility;
            // A new control starts unmodified; the pencil appears only through Modified or
            // ModifiedCv.
            this.picPencil.Visible = false;

            this._Label = this.lblName;
            this._Pencil = this.picPencil;
            this._Panel = this.panel;
            this._OptionalPanel = this.optionalPanel;
        }

        /// <summary>
        ///     The text of the label
        /// </summary>
        [Description("The text of the label")]
        [Browsable(true)]
        public string LabelText
        {
            get => this.lblName.Text;
            set => this.SetText(value);
        }

        /// <summary>
        ///     The type of the value control
        /// </summary>
        [Description("The type of the value control")]
        [Browsable(true)]
        public ValueControlType ValueControlType
        {
            get => this.valueControlType;
            set
            {
                // Assigning the current type again keeps the existing value control with its
                // items, value and handlers.
                if (this.valueControlType == value)
                {
                    return;
                }

                this.valueControlType = value;

                // Switching type discards the previous control and nulls every typed field, so
                // only the field for the new type is non-null. Value, ValueControlEnabled and
                // SetControlValue read the field that matches valueControlType. A tooltip set
                // earlier reaches the new control only when WTooltipText is assigned again.
                this.panel.Controls.Clear();
                this.combobox = null;
                this.radioControl = null;
                this.textBox = null;
                this.dtpCurrentTime = null;

                switch (this.valueControlType)
                {
                    case ValueControlType.ComboBox:
                        // DropDownList limits the selection to the items from EnumItems, so Value
                        // can only select one of them.
                        this.combobox = new ComboBox { Margin = this.margin, Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
                        this.combobox.GotFocus += this.OnControlGotFocus;
                        this.combobox.KeyDown += this.OnControlKeyDown;
                        this.combobox.Enter += this.OnControlEnter;
                        // SelectionChangeCommitted fires only for user selections, so assigning
                        // Value neither toggles the optional picker nor raises Validated.
                        this.combobox.SelectionChangeCommitted += this.OnComboBoxSelectionChangeCommitted;
                        // setting location & size for combobox just to avoid 'drawing' effect on the combobox.
                        this.panel.Location = new Point(this.panel.Location.X, 0);
                        this.panel.Size = new Size(this.panel.Size.Width, 25);
                        this.panel.Controls.Add(this.combobox);
                        break;

                    case ValueControlType.RadioControl:
                        this.radioControl = new RadioControl { Margin = this.margin, Dock = DockStyle.Fill };
                        this.radioControl.Enter += this.OnControlEnter;
                        this.radioControl.Validated += this.OnControlValidated;
                        this.radioControl.Dock = DockStyle.Fill;
                        // setting location & size for combobox just to avoid 'drawing' effect on the combobox.
                        this.panel.Location = new Point(this.panel.Location.X, 3);
                        this.panel.Size = new Size(this.panel.Size.Width, 22);
                        this.panel.Controls.Add(this.radioControl);
                        break;

                    case ValueControlType.TextBox:
                        this.textBox = new TextBox { Margin = this.margin, Dock = DockStyle.Fill };
                        this.textBox.Leave += this.OnTextboxLeave;
                        this.textBox.KeyPress += this.OnTextboxKeyPress;
                        this.textBox.Anchor = AnchorStyles.Left;
                        this.textBox.Dock = DockStyle.Fill;
                        this.panel.Location = new Point(this.panel.Location.X, 3);
                        this.panel.Size = new Size(this.panel.Size.Width, 22);
                        this.panel.Controls.Add(this.textBox);
                        break;

                    case ValueControlType.DateTimePicker:
                        this.dtpCurrentTime = new DateTimePicker { Margin = this.margin, Dock = DockStyle.Fill };
                        this.dtpCurrentTime.Format = DateTimePickerFormat.Custom;
                        // Only the date is shown, but Value still carries the time of day, e.g.
                        // the current time when an empty value was set.
                        this.dtpCurrentTime.CustomFormat = "yyyy.MM.dd";
                        this.dtpCurrentTime.Validated += this.OnControlValidated;
                        this.dtpCurrentTime.KeyDown += this.DtpCurrentTimeOnKeyDown;
                        this.panel.Location = new Point(this.panel.Location.X, 3);
                        this.panel.Size = new Size(this.panel.Size.Width, 22);
                        this.panel.Controls.Add(this.dtpCurrentTime);
                        break;
                }
            }
        }

        /// <summary>
        ///     The type of the value control
        /// </summary>
        [Description("The type of the value control")]
        [Browsable(true)]
        public ValueControlType OptValueControlType
        {
            get => this.optValueControlType;
            set
            {
                if (this.optValueControlType == value)
                {
                    return;
                }

                this.optValueControlType = value;
                this.optionalPanel.Controls.Clear();
                this.optDateTimePicker = null;

                // Only DateTimePicker is supported as optional control; any other type leaves
                // optionalPanel empty, OptValueControlVisible reads false and OptControlValue
                // returns its cached value or string.Empty.
                if (this.optValueControlType == ValueControlType.DateTimePicker)
                {
                    this.optDateTimePicker = new DateTimePicker { Margin = this.margin, Dock = DockStyle.Fill };
                    this.optDateTimePicker.Format = DateTimePickerFormat.Custom;
                    this.optDateTimePicker.CustomFormat = "yyyy.MM.dd";
                    this.optionalPanel.Location = new Point(this.optionalPanel.Location.X, 3);
                    this.optionalPanel.Size = new Size(this.optionalPanel.Size.Width, 22);
                    this.optionalPanel.Controls.Add(this.optDateTimePicker);
                }
            }
        }

        /// <summary>
        ///     The value of the control
        /// </summary>
        [Description("The value of the control")]
        [Browsable(false)]
        public object Value
        {
            get
            {
                // Refreshes the cached value from the live control, so this getter must run on the
                // UI thread; unlike the setter it does not marshal. A combo box without selection
                // yields string.Empty rather than null.
                switch (this.valueControlType)
                {
                    case ValueControlType.ComboBox:
                        this.value = this.combobox.SelectedItem;
                        break;
                    case ValueControlType.RadioControl:
                        this.value = this.radioControl.Value;
                        break;
                    case ValueControlType.TextBox:
                        this.value = this.textBox.Text;
                        break;
                    case ValueControlType.DateTimePicker:
                        this.value = this.dtpCurrentTime.Value;
                        break;
                }

                // making sure blank is returned in case like locale decimal separator which might not be numeric strings
                return this.value ?? string.Empty;
            }

            set => this.SetControlValue(value);
        }

        /// <summary>
        ///     The optional value of the control
        /// </summary>
        [Description("The value of the control")]
        [Browsable(false)]
        public object OptControlValue
        {
            get
            {
                // Reads the picker directly and must run on the UI thread.
                if (this.optValueControlType == ValueControlType.DateTimePicker)
                {
                    this.optControlValue = this.optDateTimePicker.Value;
                }

                return this.optControlValue ?? string.Empty;
            }

            set => this.SetOptControlValue(value);
        }

        /// <summary>
        ///     Gets or sets the width of the label column
        /// </summary>
        [Description("Gets or sets the width of the label column")]
        [Browsable(true)]
        public float LabelWidth
        {
            // Column 0 holds the label, 1 the pencil, 2 the value panel and 3 the optional panel;
            // widths are in the unit of each column's SizeType from the resources.
            get => this.tableLayoutPanel.ColumnStyles[0].Width;
            set => this.tableLayoutPanel.ColumnStyles[0].Width = value;
        }

        /// <summary>
        ///     Gets or sets the visibility of long label.
        /// </summary>
        /// <remarks>Labelwidth is removed when label will be invisible.</remarks>
        [Description("Gets or sets the visibility of long label.")]
        [Browsable(true)]
        public bool HideLongLabel
        {
            get => this.lblName.Visible;
            set
            {
                // true shows the label and restores the width saved by the last hide; false saves
                // the current width and collapses the column to 0. Example: width 120, set false
                // gives 0 with 120 stored, set true gives 120 again.
                this.lblName.Visible = value;

                if (value)
                {
                    if (this.LabelWidthStored.HasValue)
                    {
                        this.LabelWidth = this.LabelWidthStored.Value;
                        this.LabelWidthStored = null;
                    }
                }
                else
                {
                    if (!this.LabelWidthStored.HasValue)
                    {
                        this.LabelWidthStored = this.LabelWidth;
                    }

                    this.LabelWidth = 0;
                }
            }
        }

        /// <summary>
        ///     Gets or sets the width of the value control column
        /// </summary>
        [Description("Gets or sets the width of the value control column")]
        [Browsable(true)]
        public float ValueControlWidth
        {
            get => this.tableLayoutPanel.ColumnStyles[2].Width;
            set
            {
                this.tableLayoutPanel.ColumnStyles[2].Width = value;

                // The panel is resized only when the column is wider than both 2 pixel margins,
                // i.e. more than 4. Convert.ToInt32 rounds half to even, so 120.5 with zero
                // padding gives 120.
                if (value - (this.margin.All * 2) > 0)
                {
                    this.panel.Width = Convert.ToInt32(value - this.panel.Padding.Left + this.panel.Padding.Right);
                }
            }
        }

        /// <summary>
        ///     Gets or sets the width of the optional value control column
        /// </summary>
        [Description("Gets or sets the width of the optional value control column")]
        [Browsable(true)]
        public float OptValueControlWidth
        {
            get => this.tableLayoutPanel.ColumnStyles[3].Width;
            set
            {
                this.tableLayoutPanel.ColumnStyles[3].Width = value;

                // Same rule as ValueControlWidth, applied to the optional panel.
                if (value - (this.margin.All * 2) > 0)
                {
                    this.optionalPanel.Width =
                        Convert.ToInt32(value - this.optionalPanel.Padding.Left + this.optionalPanel.Padding.Right);
                }
            }
        }

        /// <summary>
        ///     Gets or sets the items in the combo box / radio control
        /// </summary>
        [Description("Gets or sets the items in the combo box / radio control")]
        [Browsable(false)]
        public Collection<string> EnumItems
        {
            get
            {
                if (this.ValueControlType == ValueControlType.ComboBox)
                {
                    List<string> items = new List<string>(this.combobox.Items.Count);

                    foreach (object item in this.combobox.Items)
                    {
                        // Only string items are returned; SetControlEnumItems only adds strings.
                        if (item is string)
                        {
                            items.Add(Convert.ToString(item, CultureInfo.CurrentCulture));
                        }
                    }

                    return new Collection<string>(items);
                }

                if (this.ValueControlType == ValueControlType.RadioControl)
                {
                    // Order is No then Yes, matching SetControlEnumItems. Remove drops only the
                    // first empty entry, so NoText "Off" with an empty YesText gives ["Off"],
                    // while two empty texts still leave one empty entry.
                    Collection<string> retVal = new Collection<string>();
                    retVal.Add(this.radioControl.NoText);
                    retVal.Add(this.radioControl.YesText);
                    retVal.Remove(string.Empty);

                    return retVal;
                }

                return new Collection<string>();
            }

            set => this.SetControlEnumItems(value);
        }

        /// <summary>
        ///     Gets or sets the parameter for which the control is tatching
        /// </summary>
        [Description("Linked Parameter Name")]
        [Browsable(true)]
        public string LinkedParameterName
        {
            get => this.linkedParameterName;
            set => this.linkedParameterName = value ?? string.Empty;
        }

        /// <summary>
        ///     Gets or sets the Minimum item value for the controls
        /// </summary>
        [Description("Min Parameter Value")]
        [Browsable(false)]
        public object MinValue
        {
            get
            {
                // Min and max are kept only for NumericUpDown; for other types the setter ignores
                // the value and the getter returns string.Empty.
                if (this.ValueControlType != ValueControlType.NumericUpDown)
                {
                    return string.Empty;
                }

                return this.minValue;
            }

            set
            {
                if (this.ValueControlType == ValueControlType.NumericUpDown)
                {
                    this.minValue = value ?? string.Empty;
                }
            }
        }

        /// <summary>
        ///     Gets or sets the Maximum item value for the controls
        /// </summary>
        [Description("Max Parameter Value")]
        [Browsable(false)]
        public object MaxValue
        {
            get
            {
                if (this.ValueControlType != ValueControlType.NumericUpDown)
                {
                    return string.Empty;
                }

                return this.maxValue;
            }

            set
            {
                if (this.ValueControlType == ValueControlType.NumericUpDown)
                {
                    this.maxValue = value ?? string.Empty;
                }
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether the value control can respond to user interaction
        /// </summary>
        [Description("Gets or sets a value indicating whether the value control can respond to user interaction")]
        [Browsable(true)]
        public bool ValueControlEnabled
        {
            get
            {
                bool retValue = false;
                // Types without a value control report false.
                switch (this.valueControlType)
                {
                    case ValueControlType.ComboBox:
                        retValue = this.combobox.Enabled;
                        break;
                    case ValueControlType.RadioControl:
                        retValue = this.radioControl.Enabled;
                        break;
                    case ValueControlType.TextBox:
                        retValue = this.textBox.Enabled;
                        break;
                    case ValueControlType.DateTimePicker:
                        retValue = this.dtpCurrentTime.Enabled;
                        break;
                }

                return retValue;
            }

            set
            {
                this.SetControlEnabled(value);
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether the optional value control is visible
        /// </summary>
        [Description("Gets or sets a value indicating whether the value control can respond to user interaction")]
        [Browsable(true)]
        public bool OptValueControlVisible
        {
            get
            {
                bool retValue = false;

                if (this.optValueControlType == ValueControlType.DateTimePicker)
                {
                    // Visible reads false while this control or a parent is hidden, even after
                    // SetOptControlVisible(true) was applied.
                    retValue = this.optDateTimePicker.Visible;
                }

                return retValue;
            }

            set => this.SetOptControlVisible(value);
        }

        /// <summary>
        ///     The TooltipText of the control
        /// </summary>
        [Description("The TooltipText of the control")]
        [Browsable(true)]
        public string WTooltipText
        {
            // Reads the text from tableLayoutPanel only; SetTooltip gives every visited control
            // the same text, so this one lookup stands for all.
            get => this.toolTipUsrCtrl.GetToolTip(this.tableLayoutPanel);
            set => this.SetTooltip(value);
        }

        #region private methods

        /// <summary>
        ///     Sets the text of the label
        /// </summary>
        /// <param name="text">The text.</param>
        private void SetText(string text)
        {
            // BeginInvoke needs a window handle; without one the text is assigned on the calling
            // thread.
            if (this.InvokeRequired && this.IsHandleCreated)
            {
                this.BeginInvoke(new MethodInvoker(() => this.SetText(text)));
                return;
            }

            this.lblName.Text = text ?? string.Empty;
        }

        /// <summary>
        ///     Sets the enabled status of the control
        /// </summary>
        /// <param name="enabled">True to enable control else false</param>
        private void SetControlEnabled(bool enabled)
        {
            if (this.InvokeRequired)
            {
                // BeginInvoke returns at once; the change is applied later on the UI thread, in
                // posting order with the other posted setters.
                this.BeginInvoke(this.m_SetControlEnabledDelegate, new object[] { enabled });
                return;
            }

            switch (this.valueControlType)
            {
                case ValueControlType.ComboBox:
                    this.combobox.Enabled = enabled;
                    break;
                case ValueControlType.RadioControl:
                    this.radioControl.Enabled = enabled;
                    break;
                case ValueControlType.TextBox:
                    this.textBox.Enabled = enabled;
                    break;
                case ValueControlType.DateTimePicker:
                    this.dtpCurrentTime.Enabled = enabled;
                    break;
            }
        }

        /// <summary>
        ///     Sets the visibility of the control
        /// </summary>
        /// <param name="visible"> True to show the control else not</param>
        private void SetOptControlVisible(bool visible)
        {
            if (this.InvokeRequired)
            {
                // Invoke, unlike most setters here, blocks the calling thread until the UI thread
                // has applied the visibility.
                this.Invoke(new MethodInvoker(() => this.SetOptControlVisible(visible)));
                return;
            }

            if (this.optValueControlType == ValueControlType.DateTimePicker)
            {
                this.optDateTimePicker.Visible = visible;
            }
        }

        /// <summary>
        /// Sets the tooltip.
        /// </summary>
        /// <param name="toolTipValue">The tool tip value.</param>
        /// <remarks>
        /// The usr control has 3 Panels. Hence the controls inside
        /// the panels also need to be looped
        /// </remarks>
        private void SetTooltip(string toolTipValue)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() => this.SetTooltip(toolTipValue)));
                return;
            }

            // Walks three levels: this control's children (the table), their children (label,
            // pencil, panels) and the value controls inside the panels. Children of the value
            // controls themselves get no tooltip.
            foreach (var control in this.Controls)
            {
                Control controlObj = control as Control;

                if (controlObj != null)
                {
                    // Panel level
                    this.toolTipUsrCtrl.SetToolTip(controlObj, toolTipValue);

                    foreach (var innerControl in controlObj.Controls)
                    {
                        Control innerControlObj = innerControl as Control;

                        if (innerControlObj != null)
                        {
                            // Control Level
                            this.toolTipUsrCtrl.SetToolTip(innerControlObj, toolTipValue);

                            foreach (var innerControlItem in innerControlObj.Controls)
                            {
                                Control innerControlItemObj = innerControlItem as Control;

                                if (innerControlItemObj != null)
                                {
                                    // Items of control level
                                    this.toolTipUsrCtrl.SetToolTip(innerControlItemObj, toolTipValue);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Sets the value of the control
        /// </summary>
        /// <param name="newValue">The new value.</param>
        private void SetControlValue(object newValue)
        {
            if (this.InvokeRequired)
            {
                // Posted without waiting, so a Value read straight after a cross-thread set may
                // still return the old value.
                this.BeginInvoke(this.m_SetControlValueDelegate, new object[] { newValue });
                return;
            }

            lock (this.mutex)
            {
                switch (this.valueControlType)
                {
                    case ValueControlType.ComboBox:
                        {
                            // Matched by Equals against the string items, so the value must be the
                            // item string itself.
                            this.combobox.SelectedItem = newValue;
                            break;
                        }

                    case ValueControlType.RadioControl:
                        {
                            // newValue might be Int
                            if (newValue != null)
                            {
                                // Numbers are converted with the current culture, e.g. 1 becomes
                                // "1"; the control is only assigned when the text differs.
                                string newValueStr = Convert.ToString(newValue, CultureInfo.CurrentCulture);

                                if (!string.Equals(this.radioControl.Value, newValueStr))
                                {
                                    this.radioControl.Value = newValueStr;
                                }
                            }
                            else
                            {
                                this.radioControl.Value = string.Empty;
                            }

                            break;
                        }

                    case ValueControlType.TextBox:
                        {
                            // newValue may be null while the panel is being shown; the text box is reset in that case.
                            this.textBox.Text = newValue?.ToString() ?? string.Empty;
                            break;
                        }

                    case ValueControlType.DateTimePicker:
                        {
                            DateTime tempDateTime;

                            // Only strings are parsed. null, "" or any non-string value, including
                            // a boxed DateTime, shows the current time; a string TryParse rejects
                            // leaves the picker unchanged. Parsing uses the current culture.
                            if (string.IsNullOrEmpty(newValue as string))
                            {
                                tempDateTime = DateTime.Now;
                                this.dtpCurrentTime.Value = tempDateTime;
                            }
                            else if (DateTime.TryParse(newValue as string, out tempDateTime))
                            {
                                this.dtpCurrentTime.Value = tempDateTime;
                            }

                            break;
                        }

                    default:
                        break;
                }
            }
        }

        /// <summary>
        ///     Sets the Optional value of the control
        /// </summary>
        /// <param name="newValue">The new value.</param>
        private void SetOptControlValue(object newValue)
        {
            if (this.InvokeRequired)
            {
                // Blocks the calling thread until the UI thread has applied the value.
                this.Invoke(new MethodInvoker(() => this.SetOptControlValue(newValue)));
                return;
            }

            lock (this.mutex)
            {
                if (this.optValueControlType != ValueControlType.DateTimePicker)
                {
                    return;
                }

                // Only a boxed DateTime is applied; strings and null are ignored here, unlike
                // SetControlValue.
                if (newValue is DateTime)
                {
                    this.optDateTimePicker.Value = (DateTime)newValue;
                }
            }
        }

        /// <summary>
        ///     Sets a picture box visibility
        /// </summary>
        /// <param name="visibleVal">The visible.</param>
        private void SetPicPencilVisibility(bool visibleVal)
        {
            if (this.InvokeRequired)
            {
                // Posted to the UI thread, so reading Modified right after a cross-thread set may
                // still return the old state.
                this.BeginInvoke(this.m_SetPenVisibleDelegate, new object[] { visibleVal });
                return;
            }

            this.picPencil.Visible = visibleVal;
        }

        /// <summary>
        ///     Sets the items of a combo or radio control
        /// </summary>
        /// <param name="enumItems">A collection of items to set</param>
        private void SetControlEnumItems(Collection<string> enumItems)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(this.m_SetControlEnumItemsDelegate, new object[] { enumItems });
                return;
            }

            // null leaves the current items untouched; an empty collection clears a combo box but
            // changes nothing on a radio control.
            if (enumItems == null)
            {
                return;
            }

            switch (this.ValueControlType)
            {
                case ValueControlType.ComboBox:
                    // BeginUpdate and EndUpdate suppress repainting while the list is rebuilt.
                    this.combobox.BeginUpdate();
                    this.combobox.Items.Clear();
                    int maxWidth = 0;
                    foreach (string item in enumItems)
                    {
                        if (item != null)
                        {
                            string str = Convert.ToString(item, CultureInfo.CurrentCulture);
                            this.combobox.Items.Add(str);
                            int textWidth = TextRenderer.MeasureText(str, this.Font).Width;
                            if (textWidth > maxWidth)
                            {
                                maxWidth = textWidth;
                            }
                        }
                    }

                    // setting the drop down width for the maximum width possibility
                    if (maxWidth != 0)
                    {
                        this.combobox.DropDownWidth = maxWidth;
                    }

                    this.combobox.EndUpdate();
                    break;

                case ValueControlType.RadioControl:
                    {
                        // Exactly two items set No then Yes, one item sets only NoText; three or
                        // more are ignored and the radio texts stay as they were.
                        if (enumItems.Count > 0)
                        {
                            if (enumItems.Count == 2)
                            {
                                this.radioControl.NoText = enumItems[0];
                                this.radioControl.YesText = enumItems[1];
                            }
                            else if (enumItems.Count == 1)
                            {
                                this.radioControl.NoText = enumItems[0];
                            }
                        }

                        break;
                    }
            }
        }

        /// <summary>
        ///     Handles the GotFocus event of the control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnControlGotFocus(object sender, EventArgs e)
        {
            // GotFocus, Validated and Enter declared here hide the inherited Control events of the
            // same names; only subscribers using this class's type receive them, while code
            // holding a plain Control reference subscribes to the base events.
            this.GotFocus?.Invoke(this, e);
        }

        /// <summary>
        ///     Handles the Validated event of the control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnControlValidated(object sender, EventArgs e)
        {
            if (this.Validated != null)
            {
                // Validation from a SpinEditExt is not forwarded.
                if (sender is SpinEditExt)
                {
                    return;
                }

                this.Validated(this, e);
            }
        }

        /// <summary>
        ///     Handles the KeyDown event of the control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="keyEventArgs">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
        private void OnControlKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            if (keyEventArgs != null)
            {
                // Return, Tab and Escape count as confirming the combo box; Validated is raised
                // with the key arguments before the label is selected.
                if (keyEventArgs.KeyCode == Keys.Return || keyEventArgs.KeyCode == Keys.Tab ||
                    keyEventArgs.KeyCode == Keys.Escape)
                {
                    this.OnControlValidated(sender, keyEventArgs);

                    this.lblName.Select();
                }
            }
        }

        /// <summary>
        /// The on control enter.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The EventArgs.</param>
        private void OnControlEnter(object sender, EventArgs e)
        {
            // Subscribers may set Cancel to refuse entry, and the label is then selected instead;
            // without subscribers entry is always allowed.
            if (this.Enter != null)
            {
                CancelEventArgs chk = new CancelEventArgs();
                chk.Cancel = false;

                this.Enter(this, chk);
                if (chk.Cancel)
                {
                    this.lblName.Select();
                }
            }
        }

        /// <summary>
        ///     Shows the optional date picker when the selected combo box item matches
        ///     <see cref="ComboTextToShowOptValue" />, hides it otherwise, and raises Validated.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnComboBoxSelectionChangeCommitted(object sender, EventArgs e)
        {
            if (this.optDateTimePicker != null &&
                this.optValueControlType == ValueControlType.DateTimePicker)
            {
                // Compared as strings with ==; with no selection and ComboTextToShowOptValue null,
                // both sides are null and the picker is shown.
                if (this.combobox?.SelectedItem?.ToString() == this.ComboTextToShowOptValue)
                {
                    this.optDateTimePicker.Visible = true;
                }
                else
                {
                    this.optDateTimePicker.Visible = false;
                }
            }

            // Raised on every committed selection, even when there is no optional picker.
            this.Validated?.Invoke(this, e);
        }

        /// <summary>
        ///     Called when [leave].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void OnTextboxLeave(object sender, EventArgs e)
        {
            // Raised each time focus leaves, whether or not the text changed.
            if (this.Validated != null)
            {
                this.Validated(this, e);
            }
        }

        /// <summary>
        ///     Called when [key press].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void OnTextboxKeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter, Tab and Escape characters raise Validated; other keys only edit the text.
            if (e.KeyChar == (char)Keys.Enter || e.KeyChar == (char)Keys.Enter || e.KeyChar == (char)Keys.Tab ||
                e.KeyChar == (char)Keys.Escape)
            {
                if (this.Validated != null)
                {
                    this.Validated(this, e);
                }
            }
        }

        /// <summary>
        ///     Handles the Key Event of the DateTimePicker.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="keyEventArgs">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
        private void DtpCurrentTimeOnKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            if (keyEventArgs != null)
            {
                if (keyEventArgs.KeyCode == Keys.Return || keyEventArgs.KeyCode == Keys.Tab ||
                    keyEventArgs.KeyCode == Keys.Escape)
                {
                    // Focus stays on the picker; when it later leaves, the picker's own Validated
                    // event raises Validated again through OnControlValidated.
                    this.Validated?.Invoke(this, keyEventArgs);
                }
            }
        }

        #endregion

        #region private delegates

        private delegate void SetControlEnabledDelegate(bool enabled);

        private delegate void SetControlEnumItemsDelegate(Collection<string> enumItems);

        private delegate void SetControlValueDelegate(object values);

        private delegate void SetPenVisibilityDelegate(bool visible);
        #endregion
    }
}
