namespace CommonDtmControls.CustomControls
{
    using System;
    using System.Globalization;
    using System.Windows.Forms;
    using CommonDtmControls.Properties;

    /// <summary>
    /// Represents a user control that combines a <see cref="NumericUpDown"/> and a <see cref="TextBox"/> to provide
    /// a dual-mode input for duration values.
    /// </summary>
    /// <remarks>
    /// This control allows entering duration either through numeric value selection or via keyboard text input representing days.
    /// Switching between modes is seamless, providing flexibility and ease of use.
    /// </remarks>
    public partial class DurationNumericUpDown : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DurationNumericUpDown"/> class.
        /// </summary>
        /// <remarks>
        /// This constructor sets up the dual-mode control, including its numeric and text input components.
        /// The text box is set to read-only by default, and the control begins in text box mode.
        /// </remarks>
        public DurationNumericUpDown()
        {
            this.InitializeComponent();

            // The text box only shows the duration. Entering it switches to the numeric box, where
            // the value is edited.
            this.DurationTextBox.ReadOnly = true;
            // Starts with Value at the minimum and blank text. Callers read a blank DurationText
            // as no duration, since Value alone cannot tell blank from 1.
            this.Clear();
            this.ShowTextBoxMode();
        }

        /// <summary>
        /// Gets or sets the numeric value of the duration.
        /// </summary>
        /// <value>
        /// The numeric representation of the duration in days, ensuring it falls within the allowable range.
        /// </value>
        /// <remarks>
        /// This property syncs the numeric input and text box representations of the duration.
        /// It enforces the minimum and maximum values defined by the internal <see cref="NumericUpDown"/>.
        /// </remarks>
        [System.ComponentModel.Browsable(true)]
        public decimal Value
        {
            get => this.NumericUpDown.Value;
            // Clamped to the inner box range, 1 to 60 in the designer, so 0 becomes 1 and 90
            // becomes 60. Assigning an out-of-range value directly to NumericUpDown would throw
            // ArgumentOutOfRangeException.
            set
            {
                if (value < this.NumericUpDown.Minimum)
                {
                    this.NumericUpDown.Value = this.NumericUpDown.Minimum;
                }
                else if (value > this.NumericUpDown.Maximum)
                {
                    this.NumericUpDown.Value = this.NumericUpDown.Maximum;
                }
                else
                {
                    this.NumericUpDown.Value = value;
                }

                // On a blank box, as after Clear, an unchanged value raised nothing: it is shown
                // and reported here.
                if (string.IsNullOrEmpty(this.DurationTextBox.Text))
                {
                    this.DurationNumericUpDown_ValueChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Clears the duration value in both the numeric and text modes.
        /// </summary>
        /// <remarks>
        /// This method resets the duration to its default state (no value). It is useful for scenarios where
        /// the duration input needs to be reinitialized or cleared explicitly.
        /// </remarks>
        public void Clear()
        {
            try
            {
                // Re-runs itself on the UI thread; Invoke waits for it to finish.
                if (this.InvokeRequired)
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        this.Clear();
                    }));
                    return;
                }
                
                // Reset the numeric value
                this.NumericUpDown.Value = this.NumericUpDown.Minimum;
                
                // Clear the text directly since this is how the initial state should be
                this.DurationTextBox.Text = string.Empty;
                
                // Ensure we're in text box mode
                this.ShowTextBoxMode();
            }
            catch (Exception)
            {
                // Suppress errors when duration control is not ready
            }
        }

        /// <summary>
        /// Gets the text representation of the duration.
        /// </summary>
        /// <value>
        /// The text representation of the duration, such as "5 days" or "1 day".
        /// </value>
        /// <remarks>
        /// This property can be used to display the duration in a user-friendly format or for external validation.
        /// </remarks>
        public string DurationText => this.DurationTextBox.Text;

        /// <summary>
        /// Refreshes the display text to update it with current language translations.
        /// </summary>
        /// <remarks>
        /// This method should be called when the application language changes to ensure
        /// the control displays text in the correct language.
        /// </remarks>
        public void RefreshDisplay()
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        this.RefreshDisplay();
                    }));
                    return;
                }
                
                // Update the display text with new language translations
                this.UpdateDisplayText();
                
                // Ensure we're in text box mode after refresh
                this.ShowTextBoxMode();
            }
            catch (Exception)
            {
                // Suppress errors when duration control is not ready
            }
        }

        /// <summary>
        /// Occurs when the <see cref="Value"/> is changed, either through user interaction or programmatically.
        /// </summary>
        /// <remarks>
        /// This event provides an opportunity to respond to changes in the duration value, such as updating dependent
        /// controls or triggering validation. The event arguments do not include specific duration details. It is meant to be
        /// used as a signal that the value has been changed in the UI.
        /// </remarks>
        public event EventHandler ValueChanged;

        /// <summary>
        /// Handles the behavior when the focus enters to the <see cref="DurationTextBox"/>, switching to numeric input mode if necessary.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void DurationTextBox_Enter(object sender, EventArgs e)
        {
            // If Text box is empty set default value.
            if (string.IsNullOrEmpty(this.DurationTextBox.Text))
            {
                // Setting an unchanged value raises nothing, so the text and ValueChanged are
                // produced explicitly. The first focus on a blank box therefore shows '1 day' and
                // reports it as a change.
                this.NumericUpDown.Value = this.NumericUpDown.Minimum;
                this.UpdateDisplayText();
                if (this.ValueChanged != null)
                {
                    this.ValueChanged(this, e);
                }
            }
            // Moves focus to the numeric box; its Leave handler switches back to text mode.
            this.ShowNumericMode();
        }

        /// <summary>
        /// Handles the behavior when focus leaves the <see cref="NumericUpDown"/>, switching to text box input mode.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void DurationNumericUpDown_Leave(object sender, EventArgs e)
        {
            this.ShowTextBoxMode();
        }

        /// <summary>
        /// Handles changes in the numeric value by updating the corresponding text display.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void DurationNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            // Update display text when the numeric value changes
            this.UpdateDisplayText();

            // Forwards the inner event with this control as sender.
            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, e);
            }
        }

        /// <summary>
        /// Switches the control to numeric input mode, making the <see cref="NumericUpDown"/> visible and hiding the text box.
        /// </summary>
        private void ShowNumericMode()
        {
            this.DurationTextBox.Visible = false;
            this.NumericUpDown.Visible = true;
            this.NumericUpDown.Focus();
            // Selects the whole number so typing replaces it.
            this.NumericUpDown.Select(0, this.NumericUpDown.Text.Length);
        }

        /// <summary>
        /// Switches the control to text box input mode, making the <see cref="DurationTextBox"/> visible and hiding the numeric input.
        /// </summary>
        private void ShowTextBoxMode()
        {
            this.NumericUpDown.Visible = false;
            this.DurationTextBox.Visible = true;
        }

        /// <summary>
        /// Updates the text box with the current numeric value formatted as "X day" or "X days".
        /// </summary>
        private void UpdateDisplayText()
        {
            // 1 gives the singular label, for example '1 day', and 5 gives '5 days'. The number is
            // formatted with the invariant culture.
            var label = this.NumericUpDown.Value == 1 ? Resources.Day : Resources.Days;
            this.DurationTextBox.Text = string.Format(CultureInfo.InvariantCulture, "{0} {1}", this.NumericUpDown.Value, label);
        }
    }
}
