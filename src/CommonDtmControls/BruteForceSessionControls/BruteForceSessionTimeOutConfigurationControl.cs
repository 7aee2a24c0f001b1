using System;
using System.ComponentModel;
using System.Windows.Forms;
using CommonDtmControls.Properties;

namespace CommonDtmControls.BruteForceSessionControls
{
    /// <summary>
    /// Brute force session time out configuration control.
    /// </summary>
    public partial class BruteForceSessionTimeOutConfigurationControl : UserControl
    {
        private int maxValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="BruteForceSessionTimeOutConfigurationControl"/> class with Default Parameters.
        /// </summary>
        public BruteForceSessionTimeOutConfigurationControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Policy value changed.
        /// </summary>
        [Browsable(true)]
        [Description("Policy Value Changed")]
        public event EventHandler PolicyValueHasChanged;

        /// <summary>
        /// Gets or sets policy name.
        /// </summary>
        [Browsable(true)]
        [Description("Policy Name Label")]
        public string PolicyNameLabel
        {
            get
            {
                return this.policyNameLabel.Text;
            }

            set
            {
                this.policyNameLabel.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets the range label.
        /// </summary>
        [Browsable(true)]
        [Description("Range Label Value")]
        public string RangeLabelValue
        {
            get
            {
                return this.policyRangeLabel.Text;
            }

            set
            {
                this.policyRangeLabel.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets the policy value.
        /// </summary>
        [Browsable(true)]
        [Description("Policy Value")]
        public string PolicyValue
        {
            get
            {
                return this.policyValueTextBox.Text;
            }

            set
            {
                this.policyValueTextBox.Text = value;

                // Runs after the text is set, so the TextChanged validation has already run; the
                // error icon is cleared here while IsValidValue keeps the result of that
                // validation.
                this.ConstructRangeLabel();
            }
        }

        /// <summary>
        /// Gets or sets the policy default values.
        /// </summary>
        [Browsable(true)]
        [Description("Policy Default Value")]
        public string PolicyDefaultValue { get; set; }

        /// <summary>
        /// Gets or sets the value of the property mapped to the model.
        /// </summary>
        [Browsable(true)]
        [Description("To be inline with property mapped to the control")]
        public string ModelId { get; set; }

        /// <summary>
        /// Gets or sets the value of Minimum Range.
        /// </summary>
        [Browsable(true)]
        [Description("Minimum Range Value")]
        public int MinRange { get; set; }

        /// <summary>
        /// Gets or sets the value of Maximum Range.
        /// </summary>
        [Browsable(true)]
        [Description("Maximum Range Value")]
        public int MaxRange
        {
            get
            {
                return this.maxValue;
            }

            set
            {
                this.maxValue = value;
                // The text box length follows the digit count of MaxRange, e.g. 3600 gives
                // MaxLength 4. Values above MaxRange with that many digits, such as 9999, can
                // still be typed and are caught by the range check.
                this.policyValueTextBox.MaxLength = this.maxValue.ToString().Length;
            }
        }

        /// <summary>
        /// Gets or sets the value of Range Unit.
        /// </summary>
        [Browsable(true)]
        [Description("Range Label Value")]
        public string RangeUnit { get; set; }

        /// <summary>
        /// Rejects every key press that is neither a digit nor a control character.
        /// </summary>
        /// <param name="sender">
        /// Sender.
        /// </param>
        /// <param name="e">
        /// Event args.
        /// </param>
        private void PolicyValueOnKeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                // Control characters pass so Backspace and clipboard shortcuts keep working;
                // pasted text is not filtered here.
                if (char.IsControl(e.KeyChar) == false && char.IsDigit(e.KeyChar) == false)
                {
                    e.Handled = true;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Validates the input value when it is changed by the user.
        /// </summary>
        /// <param name="sender">
        /// Object of the Source which has triggered this event.
        /// </param>
        /// <param name="e">
        /// Event args corresponding to this event.
        /// </param>
        private void PolicyValueTextChanged(object sender, EventArgs e)
        {
            try
            {
                // Validation runs before the event so subscribers read the updated IsValidValue.
                // Exceptions thrown by subscribers are swallowed.
                this.PolicyValueValidating(sender);
                this.PolicyValueHasChanged?.Invoke(this, e);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Construct Range Label.
        /// </summary>
        private void ConstructRangeLabel()
        {
            // The label is built only while it is empty, so later MinRange, MaxRange or RangeUnit
            // changes do not refresh it. Format arguments are {0} MinRange, {1} RangeUnit, {2}
            // MaxRange, {3} RangeUnit.
            if (string.IsNullOrEmpty(this.policyRangeLabel.Text))
            {
                this.policyRangeLabel.Text = string.Format(
                    Resources.BruteForceRangeLableFormat,
                    this.MinRange.ToString(),
                    this.RangeUnit,
                    this.MaxRange.ToString(),
                    this.RangeUnit);
                this.unitLabel.Text = this.RangeUnit;
            }

            this.errorProviderInformation.Clear();
        }

        /// <summary>
        /// Policy value validating.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        private void PolicyValueValidating(object sender)
        {
            // Only a TextBox sender is checked; any other sender leaves the flags unchanged.
            TextBox textBoxSender = sender as TextBox;

            if (textBoxSender != null)
            {
                if (!string.IsNullOrEmpty(textBoxSender.Text))
                {
                    // A value equal to a nonzero device value is accepted without the range check,
                    // e.g. device value 5 with range 10 to 20. When the device value is 0 the
                    // range is always checked.
                    if (!string.Equals(this.CurrentDeviceValue.ToString(), textBoxSender.Text) || this.CurrentDeviceValue == 0)
                    {
                        int userInputValue;
                        if (int.TryParse(textBoxSender.Text, out userInputValue))
                        {
                            if (userInputValue >= this.MinRange && userInputValue <= this.MaxRange)
                            {
                                this.SetValidationFlagsAndErrorProvider(sender, true);
                            }
                            else
                            {
                                this.SetValidationFlagsAndErrorProvider(sender, false);
                            }
                        }
                        else
                        {
                            this.SetValidationFlagsAndErrorProvider(sender, false);
                        }
                    }
                    else
                    {
                        this.SetValidationFlagsAndErrorProvider(sender, true);
                    }
                }
                else
                {
                    // Empty text is always invalid.
                    this.SetValidationFlagsAndErrorProvider(sender, false);
                }
            }
        }

        /// <summary>
        /// Set Validation flags and error provider.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="isValid">True if valid, false if not.</param>
        private void SetValidationFlagsAndErrorProvider(object sender, bool isValid)
        {
            this.IsValidValue = isValid;
            // IsErrorProviderEnabled is always the inverse of IsValidValue.
            this.IsErrorProviderEnabled = !this.IsValidValue;
            
            Control senderControl = sender as Control;
            if (senderControl != null)
            {
                this.errorProviderInformation.SetIconPadding(senderControl, 15);
                // An empty message removes the error icon.
                this.errorProviderInformation.SetError(senderControl, this.IsValidValue ? string.Empty : Resources.ErrorInformation);
            }
        }
    }
}
