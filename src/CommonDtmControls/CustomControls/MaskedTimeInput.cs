/*
 * Keeps a masked HH:MM text box to valid 24-hour times, beside a caption and an optional red
 * asterisk. Leaving the box normalizes a valid entry and remembers it in _lastValidTimeText, or
 * swaps an invalid one for that remembered value or an empty box. TimeText applies the same check
 * when set from code, and TimeValueChanged fires only for a complete, valid time.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace CommonDtmControls.CustomControls
{
    public partial class MaskedTimeInput : UserControl
    {
        /// <summary>
        /// Marks _lastValidTimeText as holding no accepted time; the Leave handler empties the box
        /// when it sees this marker.
        /// </summary>
        private const string DefaultTimeText = "__:__";
        /// <summary>
        /// Zero-pads both fields, so hour 7 and minute 5 become 07:05.
        /// </summary>
        private const string TimeFormatHHmm = "{0:00}:{1:00}";

        private string _lastValidTimeText = DefaultTimeText;

        public event EventHandler TimeValueChanged;

        public MaskedTimeInput()
        {
            InitializeComponent();
        }

        [Browsable(true), Category("Appearance"), Description("Caption text for the label.")]
        public string CaptionText
        {
            get { return this.lblCaption.Text; }
            set
            {
                this.lblCaption.Text = value;
                if (!string.IsNullOrEmpty(this.lblCaption.Text))
                {
                    // The caption auto-sizes, so one at Left 4 that is 60 pixels wide puts the
                    // asterisk at 64; an empty caption leaves the asterisk where it was.
                    this.lblMandatory.Left = this.lblCaption.Left + this.lblCaption.Width;
                }
            }
        }

        [Browsable(true), Category("Appearance"), Description("Show or hide the mandatory asterisk (*).")]
        public bool ShowMandatory
        {
            get { return this.lblMandatory.Visible; }
            set { lblMandatory.Visible = value; }
        }

        [Browsable(false), Description("Time value in HH:MM format.")]
        public string TimeText
        {
            get { return this.timeTextbox.Text; }
            set
            {
                // Invalid or null input resets both the box and the remembered value to
                // DefaultTimeText.
                if (IsValid24HourTime(value))
                {
                    var normalized = NormalizeTimeText(value);
                    this.timeTextbox.Text = normalized;
                    this._lastValidTimeText = normalized;
                }
                else
                {
                    this.timeTextbox.Text = DefaultTimeText;
                    this._lastValidTimeText = DefaultTimeText;
                }
            }
        }

        [Browsable(false)]
        public bool IsTimeValid
        {
            get { return this.timeTextbox.MaskFull && IsValid24HourTime(this.timeTextbox.Text); }
        }

        private void timeTextbox_Enter(object sender, EventArgs e)
        {
            // Moves the caret to the first editable position only when no digits are present,
            // leaving a partly typed time alone.
            if (string.IsNullOrEmpty(this.timeTextbox.Text.Replace(":", "").Trim('_')))
            {
                this.timeTextbox.SelectionStart =
                    this.timeTextbox.MaskedTextProvider.FindEditPositionFrom(0, true);
            }
        }

        private void timeTextbox_Leave(object sender, EventArgs e)
        {
            var currentText = this.timeTextbox.Text;
            if (IsValid24HourTime(currentText))
            {
                this._lastValidTimeText = NormalizeTimeText(currentText);
                this.timeTextbox.Text = this._lastValidTimeText;
            }
            else
            {
                if (string.Equals(this._lastValidTimeText, DefaultTimeText, StringComparison.CurrentCultureIgnoreCase))
                {
                    this.timeTextbox.Text = string.Empty;
                }
                else
                {
                    this.timeTextbox.Text = this._lastValidTimeText;
                }
            }
        }

        private void timeTextbox_TextChanged(object sender, EventArgs e)
        {
            // Writes to Text from TimeText and the Leave handler also land here when they change
            // the text.
            if (this.timeTextbox.MaskFull && IsValid24HourTime(this.timeTextbox.Text))
            {
                this.TimeValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private bool IsValid24HourTime(string input)
        {
            bool isValid = true;

            // Null, empty or underscore-bearing text fails; otherwise it needs one colon, two
            // integers, hour 0 to 23 and minute 0 to 59, so 23:59 passes and 24:00 fails.
            if (string.IsNullOrEmpty(input) || input.Contains("_"))
            {
                isValid = false;
            }
            else
            {
                var parts = input.Split(':');
                if (parts.Length != 2)
                {
                    isValid = false;
                }
                else
                {
                    int hour;
                    int minute;
                    if (!int.TryParse(parts[0], out hour) || !int.TryParse(parts[1], out minute))
                    {
                        isValid = false;
                    }
                    else
                    {
                        if (hour < 0 || hour > 23 || minute < 0 || minute > 59)
                        {
                            isValid = false;
                        }
                    }
                }
            }

            return isValid;
        }

        /// <summary>
        /// Expects text already accepted by IsValid24HourTime, which guarantees two parts that
        /// int.Parse can read.
        /// </summary>
        private string NormalizeTimeText(string input)
        {
            var parts = input.Split(':');
            var hour = int.Parse(parts[0]);
            var minute = int.Parse(parts[1]);
            return string.Format(TimeFormatHHmm, hour, minute);
        }
    }
}
