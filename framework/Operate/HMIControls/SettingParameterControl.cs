using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Operate.Common;

namespace Operate.HMIControls
{
    /// <summary>
    /// One setting parameter row: its code, its long label, its value editor (a combo box of
    /// EnumItems, a numeric spin box, or a text box), the CV / FS modified marks and a remove
    /// button, laid out in one table row (Controls[0]).
    /// </summary>
    public class SettingParameterControl : UserControl
    {
        private const int ValueColumn = 2;

        private readonly TableLayoutPanel table = new TableLayoutPanel { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, ColumnCount = 6, RowCount = 1 };
        private readonly System.Windows.Forms.Label codeLabel = new System.Windows.Forms.Label { Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
        private readonly System.Windows.Forms.Label longLabel = new System.Windows.Forms.Label { Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleLeft, AutoEllipsis = true };
        private readonly System.Windows.Forms.Label cvMark = new System.Windows.Forms.Label { Text = "CV", AutoSize = true, Visible = false };
        private readonly System.Windows.Forms.Label fsMark = new System.Windows.Forms.Label { Text = "FS", AutoSize = true, Visible = false };
        private readonly Button removeButton = new Button { Text = "X", Width = 24 };
        private ValueControlType valueControlType;
        private Control editor;
        private Collection<string> enumItems = new Collection<string>();
        private bool valueControlEnabled;
        private bool allowModification;
        private bool numericNotValidated;

        public SettingParameterControl()
        {
            // The row takes the size of its cells.
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            for (int column = 0; column < table.ColumnCount; column++)
                table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.Controls.Add(codeLabel, 0, 0);
            table.Controls.Add(longLabel, 1, 0);
            table.Controls.Add(cvMark, 3, 0);
            table.Controls.Add(fsMark, 4, 0);
            table.Controls.Add(removeButton, 5, 0);
            Controls.Add(table);
            removeButton.Click += (sender, e) => ControlRemoved?.Invoke(this, e);
            CreateEditor();
        }

        public new event EventHandler<EventArgs> Validated;

        public new event EventHandler<EventArgs> GotFocus;

        /// <summary>Raised when the remove button is clicked.</summary>
        public new event EventHandler<EventArgs> ControlRemoved;

        /// <summary>Raised when the editor is entered; a subscriber setting Cancel sends the focus back to the label.</summary>
        public new event EventHandler<CancelEventArgs> Enter;

        /// <summary>Raised when the numeric editor's text turns invalid or valid again.</summary>
        public event EventHandler<EventArgs> NumericNotValidatedChanged;

        public event EventHandler<EventArgs<string>> NumericIncremented;

        public event EventHandler<EventArgs<string>> NumericDecremented;

        public string Code
        {
            get => codeLabel.Text;
            set => codeLabel.Text = value;
        }

        public string LongLabel
        {
            get => longLabel.Text;
            set => longLabel.Text = value;
        }

        public float CodeLabelWidth
        {
            get => table.ColumnStyles[0].Width;
            set => SetColumnWidth(0, value);
        }

        public float LongLabelWidth
        {
            get => table.ColumnStyles[1].Width;
            set => SetColumnWidth(1, value);
        }

        public float ValueControlWidth
        {
            get => table.ColumnStyles[ValueColumn].Width;
            set => SetColumnWidth(ValueColumn, value);
        }

        public bool IsDirectMode { get; set; }

        public bool ModifiedCv
        {
            get => cvMark.Visible;
            set => cvMark.Visible = value;
        }

        public bool ModifiedFs
        {
            get => fsMark.Visible;
            set => fsMark.Visible = value;
        }

        public bool RemoveButtonEnabled
        {
            get => removeButton.Enabled;
            set => removeButton.Enabled = value;
        }

        public bool RemoveButtonVisible
        {
            get => removeButton.Visible;
            set => removeButton.Visible = value;
        }

        /// <summary>The editor the value shows in; changing it keeps the value.</summary>
        public ValueControlType ValueControlType
        {
            get => valueControlType;
            set
            {
                if (valueControlType == value)
                    return;
                object current = Value;
                valueControlType = value;
                CreateEditor();
                Value = current;
            }
        }

        /// <summary>The choices of the combo box editor.</summary>
        public Collection<string> EnumItems
        {
            get => enumItems;
            set
            {
                enumItems = value ?? new Collection<string>();
                if (editor is ComboBox comboBox)
                    FillItems(comboBox);
            }
        }

        /// <summary>Whether the parameter may be edited; the editor is enabled only when modification is allowed too.</summary>
        public bool ValueControlEnabled
        {
            get => valueControlEnabled;
            set
            {
                valueControlEnabled = value;
                editor.Enabled = valueControlEnabled && allowModification;
            }
        }

        public bool AllowModification
        {
            get => allowModification;
            set
            {
                allowModification = value;
                editor.Enabled = valueControlEnabled && allowModification;
            }
        }

        /// <summary>The value as the editor shows it: the selected item, the number or the text.</summary>
        public object Value
        {
            get => editor is ComboBox comboBox ? comboBox.SelectedItem as string ?? string.Empty : editor.Text;
            set
            {
                string text = value?.ToString();
                if (editor is ComboBox comboBox)
                    comboBox.SelectedItem = text;
                else if (editor is NumericEditor numeric)
                    numeric.SetValue(text);
                else
                    editor.Text = text ?? string.Empty;
            }
        }

        /// <summary>Whether the numeric editor's text is not a number.</summary>
        public bool NumericNotValidated => numericNotValidated;

        private void SetColumnWidth(int column, float width)
        {
            table.ColumnStyles[column] = width > 0 ? new ColumnStyle(SizeType.Absolute, width) : new ColumnStyle(SizeType.AutoSize);
        }

        private void CreateEditor()
        {
            if (editor != null)
            {
                table.Controls.Remove(editor);
                editor.Dispose();
            }
            switch (valueControlType)
            {
                case ValueControlType.Combobox:
                    var comboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
                    FillItems(comboBox);
                    comboBox.SelectionChangeCommitted += (sender, e) => Validated?.Invoke(this, e);
                    editor = comboBox;
                    break;
                case ValueControlType.NumericUpDown:
                    var numeric = new NumericEditor();
                    numeric.Stepped += (sender, up) => (up ? NumericIncremented : NumericDecremented)?.Invoke(this, new EventArgs<string>(numeric.Text));
                    numeric.TextChanged += (sender, e) => CheckNumericText(numeric.Text);
                    numeric.ValueChanged += (sender, e) => Validated?.Invoke(this, e);
                    editor = numeric;
                    break;
                default:
                    var textBox = new TextBox();
                    textBox.Leave += (sender, e) => Validated?.Invoke(this, e);
                    textBox.KeyDown += (sender, e) =>
                    {
                        if (e.KeyCode == Keys.Return)
                            Validated?.Invoke(this, e);
                    };
                    editor = textBox;
                    break;
            }
            editor.Dock = DockStyle.Fill;
            editor.Enabled = valueControlEnabled && allowModification;
            editor.GotFocus += (sender, e) => GotFocus?.Invoke(this, e);
            editor.Enter += OnEditorEnter;
            table.Controls.Add(editor, ValueColumn, 0);
        }

        private void FillItems(ComboBox comboBox)
        {
            object selected = comboBox.SelectedItem;
            comboBox.Items.Clear();
            foreach (string item in enumItems)
                comboBox.Items.Add(item);
            comboBox.SelectedItem = selected;
        }

        private void OnEditorEnter(object sender, EventArgs e)
        {
            var enter = new CancelEventArgs();
            Enter?.Invoke(this, enter);
            if (enter.Cancel)
                longLabel.Select();
        }

        private void CheckNumericText(string text)
        {
            bool notValidated = !decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out _);
            if (notValidated == numericNotValidated)
                return;
            numericNotValidated = notValidated;
            NumericNotValidatedChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>A spin box over the whole decimal range that tells which button stepped it.</summary>
        private class NumericEditor : NumericUpDown
        {
            public NumericEditor()
            {
                Minimum = decimal.MinValue;
                Maximum = decimal.MaxValue;
            }

            public event EventHandler<bool> Stepped;

            /// <summary>The text shows the new number before ValueChanged tells of it, so that its handlers read it.</summary>
            protected override void OnValueChanged(EventArgs e)
            {
                UpdateEditText();
                base.OnValueChanged(e);
            }

            public void SetValue(string text)
            {
                if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal number))
                {
                    DecimalPlaces = (decimal.GetBits(number)[3] >> 16) & 0xFF;
                    Value = number;
                }
                else
                {
                    Text = text ?? string.Empty;
                }
            }

            /// <summary>
            /// Shows the value; the next change of the text is the user's typing, also when the
            /// value's text was already shown (Mono then leaves ChangingText set, and takes the user's first key for its own).
            /// </summary>
            protected override void UpdateEditText()
            {
                base.UpdateEditText();
                ChangingText = false;
            }

            public override void UpButton()
            {
                base.UpButton();
                Stepped?.Invoke(this, true);
            }

            public override void DownButton()
            {
                base.DownButton();
                Stepped?.Invoke(this, false);
            }
        }
    }
}
