namespace CommonDtmControls.Scheduler
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows.Forms;
    using CommonDtmControls.Properties;
    using CommonDtmShared.Scheduler;

    /// <summary>
    /// Represents a user control that allows end-users to configure scheduling exceptions, 
    /// including a start date, duration (in days), and a calculated end date.
    /// </summary>
    /// <remarks>
    /// This control provides functionality for managing date-based exceptions in scheduling systems.
    /// It supports input validation, automatic end-date calculation, and handles 29th February cases intelligently.
    /// The control can be linked to specific parameters for advanced use cases.
    /// </remarks>
    /// <example>
    /// <code lang="cs">
    /// var exceptionControl = new SchedulerExceptionUserControl();
    /// exceptionControl.ResetVisible = true; // Allows users to reset the exception inputs.
    /// exceptionControl.ExceptionValidationCompleted += (sender, args) =>
    /// {
    ///     MessageBox.Show($"Exception from {args.StartDate} for {args.DurationInDays} days ending on {args.EndDate}.");
    /// };
    /// </code>
    /// </example>
    public partial class SchedulerExceptionUserControl : UserControl
    {
        /// <summary>
        /// The format string used to parse start date input from the MaskedTextBox.
        /// </summary>
        private const string StartDateParseFormat = "dd/MM/yyyy";

        /// <summary>
        /// The separator character used between day and month in date inputs.
        /// </summary>
        private const string StartDateYearSeparator = "/";

        /// <summary>
        /// The format string used for displaying end dates.
        /// </summary>
        private const string EndDateDisplayFormat = "dd/MM";

        /// <summary>
        /// The default duration value in days.
        /// </summary>
        private const int DefaultDuration = 1;

        /// <summary>
        /// The minimum value allowed for duration inputs.
        /// </summary>
        private const int MinimumValue = 0;

        /// <summary>
        /// Indicates whether validation notifications are currently suppressed.
        /// </summary>
        private bool _suppressValidationNotification;

        /// <summary>
        /// Stores the current duration value in days for calculations.
        /// </summary>
        private int _durationDays = DefaultDuration;

        /// <summary>
        /// Stores the most recent input validation error message.
        /// </summary>
        private string _inputValidationErrorMessage = string.Empty;

        /// <summary>
        /// Stores the most recent overlap validation error message.
        /// </summary>
        private string _overlapValidationErrorMessage = string.Empty;

        /// <summary>
        /// Gets or sets a value indicating whether the reset button is visible to the user.
        /// </summary>
        /// <value>
        /// <c>true</c> if the reset button is visible; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// The reset button allows users to clear all exception inputs back to their default state.
        /// By default, the reset button is hidden until some input is provided.
        /// </remarks>
        [Browsable(true)]
        [DefaultValue(true)]
        [Description("Gets or sets a value indicating whether the reset button is visible to the user.")]
        public bool ResetVisible
        {
            // Control.Visible reads false while this control or a parent is not shown, so this can
            // return false right after being set to true. UpdateEndDate and ClearExceptionValues
            // also overwrite the value on every edit and on reset.
            get => this.ResetPictureBox.Visible;
            set => this.ResetPictureBox.Visible = value;
        }

        /// <summary>
        /// Gets or sets the label text for the exception control.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(true)]
        public string ExceptionLabelText
        {
            get => this.ExceptionLabel.Text;
            set => this.ExceptionLabel.Text = value;
        }

        /// <summary>
        /// Gets or sets the start date parameter code associated with the exception, which can be used for linking purposes.
        /// </summary>
        /// <value>
        /// A string representing the parameter code for the start date, or <c>null</c> if not linked.
        /// </value>
        /// <remarks>
        /// This property is typically used in advanced scenarios where the exception control is part of
        /// a larger parameter management system. The linked parameter code helps coordinate updates
        /// between the UI control and the underlying data model.
        /// </remarks>
        [Browsable(true)]
        [Description("Gets or sets the start date parameter code associated with the exception, which can be used for linking purposes.")]
        public string StartDateLinkedParameterCode { get; set; }

        /// <summary>
        /// Gets or sets the duration parameter code associated with the exception, which can be used for linking purposes.
        /// </summary>
        /// <value>
        /// A string representing the parameter code for the duration, or <c>null</c> if not linked.
        /// </value>
        /// <remarks>
        /// This property is typically used in advanced scenarios where the exception control is part of
        /// a larger parameter management system. The linked parameter code helps coordinate updates
        /// between the UI control and the underlying data model.
        /// </remarks>
        [Browsable(true)]
        [Description("Gets or sets the duration parameter code associated with the exception, which can be used for linking purposes.")]
        public string DurationLinkedParameterCode { get; set; }

        /// <summary>
        /// Gets or sets a snapshot of the exception values used for change detection prior to configuration.
        /// </summary>
        /// <value>
        /// The snapshot exception, or <c>null</c> when no snapshot has been stored.
        /// </value>
        public SchedulerException SavedExceptionSnapshot { get; set; }

        /// <summary>
        /// Gets a value indicating whether the control currently contains a valid date/duration configuration.
        /// </summary>
        public bool HasConfiguredValue =>
            !string.IsNullOrEmpty(this.StartDateTextBox.Text) &&
            !string.IsNullOrEmpty(this.DurationNumericUpDown.DurationText) &&
            !string.IsNullOrEmpty(this.EndDateTextBox.Text) &&
            !this.HasValidationError;

        /// <summary>
        /// Gets a value indicating whether the control currently has a validation error,
        /// including manually assigned overlap errors.
        /// </summary>
        public bool HasValidationError => !string.IsNullOrEmpty(this.ExceptionErrorProvider.GetError(this.EndDateTextBox));

        /// <summary>
        /// Occurs when the scheduling exception information has been successfully validated.
        /// </summary>
        /// <remarks>
        /// This event is triggered when the start date, duration, and calculated end date are all valid.
        /// </remarks>
        public event EventHandler<ExceptionValidationEventArgs> ExceptionValidationCompleted;

        /// <summary>
        /// Occurs when the validation error state of this control changes.
        /// </summary>
        public event EventHandler ValidationErrorStateChanged;

        /// <summary>
        /// Occurs when the exception inputs are reset to their default state.
        /// </summary>
        public event EventHandler ExceptionReset;

        /// <summary>
        /// Initializes a new instance of the <see cref="SchedulerExceptionUserControl"/> class.
        /// </summary>
        /// <remarks>
        /// This constructor sets up the user control and prepares it for defining scheduling exceptions
        /// with start dates, durations, and calculated end dates. The control handles 29th February cases
        /// intelligently and provides validation and error feedback for user inputs.
        /// </remarks>
        public SchedulerExceptionUserControl()
        {
            this.InitializeComponent();
            // The designer's Value of 1 shows '1 day'; the duration starts blank.
            this.DurationNumericUpDown.Clear();
        }

        /// <summary>
        /// Updates the exception control controls with the provided start date and duration.
        /// </summary>
        /// <param name="startDate">The start date in "dd/MM" format.</param>
        /// <param name="duration">The duration in days.</param>
        /// <remarks>
        /// This helper method is used during pattern changes to ensure exception controls
        /// maintain their values while being updated to the new pattern state.
        /// </remarks>
        public void SetExceptionValues(string startDate, int duration)
        {
            // Notifications are off while the fields are written, because each write re-runs
            // UpdateEndDate through TextChanged or ValueChanged with half-updated values. An error
            // state change made in that window is not raised later; only the final UpdateEndDate
            // call below can raise events.
            try
            {
                this._suppressValidationNotification = true;

                // Assigning the text runs UpdateEndDate at once, still using the previous
                // _durationDays.
                this.StartDateTextBox.Text = string.IsNullOrEmpty(startDate) ? string.Empty : startDate;

                // Zero or negative means no duration, so the picker is blanked rather than set,
                // since its Value is clamped to at least 1.
                if (duration > 0)
                {
                    this.DurationNumericUpDown.Value = duration;
                    // Returns the picker to its text mode.
                    this.DurationNumericUpDown.RefreshDisplay();
                }
                else
                {
                    this.DurationNumericUpDown.Clear();
                }

                // Written after the picker because its ValueChanged handler first copies the
                // clamped picker value into _durationDays. The end date uses the argument as
                // given, except for 29/02, whose duration is forced to 1.
                this._durationDays = duration;

                // Turned back on before the recalculation so ExceptionValidationCompleted can be
                // raised for the restored values.
                this._suppressValidationNotification = false;

                // Trigger end date calculation
                this.UpdateEndDate();
            }
            catch (Exception)
            {
                // Suppress errors when duration control is not ready
                this._suppressValidationNotification = false;
            }
        }

        /// <summary>
        /// Clears all exception values in the control, effectively resetting the start date,
        /// duration, and end date to their default (empty) states.
        /// </summary>
        /// <remarks>
        /// This helper method is used during pattern changes to ensure exception controls
        /// are reset to clean state when the pattern type changes.
        /// </remarks>
        public void ClearExceptionValues()
        {
            // Clearing field by field re-runs UpdateEndDate in between, for example with an empty
            // date and a duration still shown. That raises the incomplete configuration error and
            // shows the reset button. The explicit hide and error clear at the end undo those
            // intermediate results.
            try
            {
                this._suppressValidationNotification = true;

                // Clear all input fields
                this.StartDateTextBox.Text = string.Empty;
                this.DurationNumericUpDown.Clear();
                // Set after Clear, whose ValueChanged copies the minimum of 1 into _durationDays.
                // A value of 0 keeps TryGetConfiguredExceptionValidationArgs from reporting a
                // duration.
                this._durationDays = 0;
                this.EndDateTextBox.Text = string.Empty;

                // Hide reset button and clear any validation errors
                this.ResetPictureBox.Visible = false;
                // Clears overlap errors as well as input errors. The error state change is not
                // announced because notifications are still off here.
                this.ClearAllValidationErrors();

                this._suppressValidationNotification = false;
            }
            catch (Exception)
            {
                // Suppress errors when controls are not ready
                this._suppressValidationNotification = false;
            }
        }

        /// <summary>
        /// Clears any validation error displayed for this exception control.
        /// </summary>
        public void ClearError()
        {
            try
            {
                this.ClearAllValidationErrors();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets a validation error message on this exception control.
        /// </summary>
        /// <param name="errorMessage">The validation error message to display.</param>
        public void SetError(string errorMessage)
        {
            try
            {
                // An input error hides any overlap error until it is cleared. The two messages are
                // kept separately.
                this.SetInputValidationError(errorMessage);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets a cross-exception overlap validation error message on this exception control.
        /// </summary>
        /// <param name="errorMessage">The overlap validation error message to display.</param>
        public void SetOverlapError(string errorMessage)
        {
            try
            {
                // Shown only while no input error is set. Otherwise it is stored and appears once
                // the input error clears.
                this.SetOverlapValidationError(errorMessage);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clears any cross-exception overlap validation error displayed for this exception control.
        /// </summary>
        public void ClearOverlapError()
        {
            try
            {
                // Leaves any input error in place.
                this.SetOverlapValidationError(string.Empty);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Attempts to build validation event arguments from the currently configured values.
        /// </summary>
        /// <param name="validationArgs">When successful, contains valid event arguments.</param>
        /// <returns><c>true</c> when the control currently has a complete configuration.</returns>
        public bool TryGetConfiguredExceptionValidationArgs(out ExceptionValidationEventArgs validationArgs)
        {
            // Unlike HasConfiguredValue, this ignores the error provider. An overlap error does
            // not clear the end date, so this still succeeds while one is shown.
            bool isConfigured = false;
            validationArgs = null;

            try
            {
                bool hasStartDate = this.StartDateTextBox.MaskCompleted &&
                                    !string.IsNullOrEmpty(this.StartDateTextBox.Text);
                // Both the display text and the stored day count must show a duration.
                // ClearExceptionValues leaves the count at 0.
                bool hasDuration = !string.IsNullOrEmpty(this.DurationNumericUpDown.DurationText) &&
                                   this._durationDays > 0;
                bool hasEndDate = !string.IsNullOrEmpty(this.EndDateTextBox.Text);

                if (hasStartDate && hasDuration && hasEndDate)
                {
                    validationArgs = new ExceptionValidationEventArgs(
                        this.StartDateTextBox.Text,
                        this._durationDays,
                        this.EndDateTextBox.Text);
                    isConfigured = true;
                }
            }
            catch (Exception)
            {
                // Suppress errors while validation args are not available.
            }

            return isConfigured;
        }

        #region Event Handlers

        /// <summary>
        /// User is changing start date of an exception.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void StartDateTextBox_TextChanged(object sender, EventArgs e)
        {
            // Always update end date for immediate user feedback
            // The UpdateEndDate method handles all validation logic
            this.UpdateEndDate();
        }

        /// <summary>
        /// User is leaving start date field.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void StartDateTextBox_Leave(object sender, EventArgs e)
        {
            // Check for validation when user leaves the field with incomplete input
            this.ValidateIncompleteStartDateOnLeave();
        }

        /// <summary>
        /// User is changing duration of an exception.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void DurationNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            // Update duration days for end date calculation
            this._durationDays = Convert.ToInt32(this.DurationNumericUpDown.Value);
            // Update end date
            this.UpdateEndDate();
        }

        #endregion

        #region Updating End Date

        /// <summary>
        /// Updates the end date based on the current start date and duration.
        /// </summary>
        private void UpdateEndDate()
        {
            // The steps run in this order, and the first one whose condition holds sets
            // isProcessed so later steps are skipped. A start of '31/04' stops at
            // ValidateStartDate with the invalid date error. '12/03' with no duration stops at the
            // incomplete configuration check. '12/03' with duration 3 reaches the calculation and
            // shows '14/03'.
            string validationMessage = string.Empty;
            bool isProcessed = false;
            bool isValid = false;
            string startDateText;
            bool hasStartDateInput;
            bool hasDurationInput;
            bool hasBothInputs;
            bool hasPartialConfiguration;
            bool hasIncompleteStartDate;

            this.InitializeInputState(
                out startDateText,
                out hasStartDateInput,
                out hasDurationInput,
                out hasBothInputs,
                out hasPartialConfiguration,
                out hasIncompleteStartDate);

            // Runs before any step can stop processing, so the reset button follows any typed
            // character or duration, even an invalid one.
            this.SetResetVisibility(hasStartDateInput, hasDurationInput);

            this.HandleEmptyInputs(hasStartDateInput, hasDurationInput, ref isProcessed);
            this.HandleIncompleteStartDate(hasIncompleteStartDate, ref isProcessed);
            this.ValidateStartDate(ref isProcessed, out validationMessage);
            this.ValidateConfigurationOfRequiredFields(hasPartialConfiguration, ref isProcessed);
            this.ValidateInputsAndCalculateEndDate(hasBothInputs, ref isProcessed, ref isValid);

            // Trigger event when validation is completed
            if (isValid)
            {
                // Only raised after a successful end date calculation, and not while notifications
                // are suppressed.
                this.OnExceptionValidationCompleted();
            }
        }

        /// <summary>
        /// Initializes the state of inputs including start date, duration, and their relationship.
        /// </summary>
        /// <param name="startDateText">The normalized text input for the start date.</param>
        /// <param name="hasStartDateInput">Indicates whether the start date input has valid text.</param>
        /// <param name="hasDurationInput">Indicates whether the duration input has valid text.</param>
        /// <param name="hasBothInputs">Indicates whether both start date and duration have valid text.</param>
        /// <param name="hasPartialConfiguration">Indicates whether the configuration is partially filled.</param>
        /// <param name="hasIncompleteStartDate">Indicates whether the start date input is incomplete.</param>
        private void InitializeInputState(
            out string startDateText,
            out bool hasStartDateInput,
            out bool hasDurationInput,
            out bool hasBothInputs,
            out bool hasPartialConfiguration,
            out bool hasIncompleteStartDate)
        {
            // The '/' literal and spaces are removed so a box showing only the mask counts as
            // empty.
            startDateText = this.GetNormalizedStartDateText();
            hasStartDateInput = this.HasStartDateInput(startDateText);
            hasDurationInput = this.HasDurationInput();
            hasBothInputs = hasStartDateInput && hasDurationInput;

            // Check if we have an incomplete masked input (user is actively typing)
            hasIncompleteStartDate = hasStartDateInput && !this.StartDateTextBox.MaskCompleted;

            // Check if we have some configuration (either completed start date OR duration) but not both
            hasPartialConfiguration = (this.StartDateTextBox.MaskCompleted && !hasDurationInput) ||
                                      (hasDurationInput && !hasStartDateInput);
        }

        /// <summary>
        /// Handles the case where the start date input is incomplete.
        /// Ensures the end date is cleared.
        /// </summary>
        /// <param name="hasIncompleteStartDate">Indicates whether the start date input is incomplete.</param>
        /// <param name="isProcessed">A reference to the flag indicating whether input processing has been completed.</param>
        private void HandleIncompleteStartDate(bool hasIncompleteStartDate, ref bool isProcessed)
        {
            if (!isProcessed && hasIncompleteStartDate)
            {
                // No error is set or removed here, so an earlier message stays shown while the
                // user types.
                this.EndDateTextBox.Text = string.Empty;
                isProcessed = true;
            }
        }

        /// <summary>
        /// Handles the case where both start date and duration inputs are empty.
        /// Clears the end date and marks the input as processed.
        /// </summary>
        /// <param name="hasStartDateInput">Indicates whether the start date input is valid.</param>
        /// <param name="hasDurationInput">Indicates whether the duration input is valid.</param>
        /// <param name="isProcessed">A reference to the flag indicating whether input processing has been completed.</param>
        private void HandleEmptyInputs(bool hasStartDateInput, bool hasDurationInput, ref bool isProcessed)
        {
            if (!isProcessed && !hasStartDateInput && !hasDurationInput)
            {
                // Removes the input error but keeps any overlap error.
                this.ClearEndDate();
                isProcessed = true;
            }
        }

        /// <summary>
        /// Validates the start date input for correctness and ensures completeness.
        /// Clears the end date and updates the validation state if the input is invalid.
        /// </summary>
        /// <param name="isProcessed">A reference to the flag indicating whether input processing has been completed.</param>
        /// <param name="validationMessage">Outputs a message indicating why the start date is invalid.</param>
        private void ValidateStartDate(ref bool isProcessed, out string validationMessage)
        {
            validationMessage = string.Empty;

            // This validation parses with year 2000, so '29/02' passes and reaches the
            // calculation.
            if (!isProcessed && this.StartDateTextBox.MaskCompleted)
            {
                // Validate the entered day and month combination
                if (!this.StartDateTextBox.TryValidateDateMonth(out validationMessage))
                {
                    this.ClearEndDate();
                    this.SetValidationError(validationMessage);
                    isProcessed = true;
                }
            }
        }

        /// <summary>
        /// Ensures that the required configuration fields (start date and duration) are properly filled.
        /// Clears the end date and sets an error message if one is missing.
        /// </summary>
        /// <param name="hasPartialConfiguration">Indicates whether only one of the required fields is filled.</param>
        /// <param name="isProcessed">A reference to the flag indicating whether input processing has been completed.</param>
        private void ValidateConfigurationOfRequiredFields(bool hasPartialConfiguration, ref bool isProcessed)
        {
            if (!isProcessed && hasPartialConfiguration)
            {
                this.EndDateTextBox.Text = string.Empty;
                this.SetValidationError(Resources.IncompleteConfigurationError);
                isProcessed = true;
            }
        }

        /// <summary>
        /// Validates the start date and duration inputs and calculates the end date if valid.
        /// Updates the validation state to indicate whether the inputs are valid and processed.
        /// </summary>
        /// <param name="hasBothInputs">Indicates whether both start date and duration inputs are valid.</param>
        /// <param name="isProcessed">A reference to the flag indicating whether input processing has been completed.</param>
        /// <param name="isValid">A reference to the flag indicating whether the inputs are valid and end date calculation was successful.</param>
        private void ValidateInputsAndCalculateEndDate(bool hasBothInputs, ref bool isProcessed, ref bool isValid)
        {
            if (!isProcessed && hasBothInputs)
            {
                // For '29/02' this call also sets the duration to 1. That re-enters UpdateEndDate
                // through ValueChanged before the end date below is written, so _durationDays is 1
                // by then.
                if (this.TryGetStartDate(out DateTime startDate))
                {
                    // Only the input error is cleared; an overlap error stays.
                    this.ClearEndDateError();
                    this.SetCalculatedEndDate(startDate);
                    isValid = true;
                }
                else
                {
                    // If start date parsing fails, clear end date
                    this.ClearEndDate();
                }

                isProcessed = true;
            }
        }

        /// <summary>
        /// User is leaving start date field - check if user entered invalid input that needs error display.
        /// </summary>
        private void ValidateIncompleteStartDateOnLeave()
        {
            bool hasPartialInput = false;

            // Without a provider the box is treated as having no partial input.
            if (this.StartDateTextBox.MaskedTextProvider != null)
            {
                hasPartialInput = this.StartDateTextBox.MaskedTextProvider.AssignedEditPositionCount > 0 &&
                                  !this.StartDateTextBox.MaskCompleted;
            }

            string validationMessage;
            // Complete dates were already checked on TextChanged. For a partial date,
            // TryValidateDateMonth always fails with the complete-date message, so any partly
            // filled box gets that error.
            if (hasPartialInput && !this.StartDateTextBox.TryValidateDateMonth(out validationMessage))
            {
                // Clear the end date display since start date is invalid
                this.EndDateTextBox.Text = string.Empty;

                // Show validation error
                this.SetValidationError(validationMessage);
            }
        }

        /// <summary>
        /// Updates the visibility state of the reset button based on input state.
        /// </summary>
        /// <param name="hasStartDateInput">Indicates whether the start date input has valid text.</param>
        /// <param name="hasDurationInput">Indicates whether the duration input has valid text.</param>
        private void SetResetVisibility(bool hasStartDateInput, bool hasDurationInput)
        {
            // Show reset button if user has entered any data
            this.ResetPictureBox.Visible = hasStartDateInput || hasDurationInput;
        }

        /// <summary>
        /// Gets the normalized text for the start date input by removing separators and trimming whitespace.
        /// </summary>
        /// <returns>The normalized start date text, or <see cref="string.Empty"/> if the input is null.</returns>
        private string GetNormalizedStartDateText()
        {
            return this.StartDateTextBox.Text?
                .Replace(StartDateYearSeparator, string.Empty)
                .Trim() ?? string.Empty;
        }

        /// <summary>
        /// Determines whether the normalized start date text represents valid user input.
        /// </summary>
        /// <param name="startDateText">The normalized start date text.</param>
        /// <returns><c>true</c> if the start date text contains valid input; otherwise, <c>false</c>.</returns>
        private bool HasStartDateInput(string startDateText)
        {
            return !string.IsNullOrEmpty(startDateText);
        }

        /// <summary>
        /// Determines whether the duration input contains valid text.
        /// </summary>
        /// <returns><c>true</c> if the duration input contains valid text; otherwise, <c>false</c>.</returns>
        private bool HasDurationInput()
        {
            return !string.IsNullOrEmpty(this.DurationNumericUpDown.DurationText);
        }

        /// <summary>
        /// Clears the end date display and removes any validation error state.
        /// </summary>
        private void ClearEndDate()
        {
            this.EndDateTextBox.Text = string.Empty;
            this.SetValidationError(string.Empty);
        }

        private void ClearEndDateError()
        {
            this.SetValidationError(string.Empty);
        }

        private void SetInputValidationError(string errorMessage)
        {
            // Null counts as no error.
            this._inputValidationErrorMessage = errorMessage ?? string.Empty;
            this.ApplyValidationErrorMessage();
        }

        private void SetOverlapValidationError(string errorMessage)
        {
            this._overlapValidationErrorMessage = errorMessage ?? string.Empty;
            this.ApplyValidationErrorMessage();
        }

        private void ClearAllValidationErrors()
        {
            this._inputValidationErrorMessage = string.Empty;
            this._overlapValidationErrorMessage = string.Empty;
            this.ApplyValidationErrorMessage();
        }

        private void ApplyValidationErrorMessage()
        {
            // HasValidationError reads the error provider, so the old state must be taken before
            // SetError changes it. The event fires only when the state moves between no message
            // and some message, not when one message replaces another.
            bool hadValidationError = this.HasValidationError;

            string effectiveErrorMessage = this.GetEffectiveValidationErrorMessage();

            this.ExceptionErrorProvider.SetError(this.EndDateTextBox, effectiveErrorMessage);

            if (hadValidationError != this.HasValidationError)
            {
                this.OnValidationErrorStateChanged();
            }
        }

        private string GetEffectiveValidationErrorMessage()
        {
            // Input errors take precedence over overlap errors; the provider shows one message at
            // a time.
            string effectiveErrorMessage = this._inputValidationErrorMessage;
            if (string.IsNullOrEmpty(effectiveErrorMessage))
            {
                effectiveErrorMessage = this._overlapValidationErrorMessage;
            }

            return effectiveErrorMessage ?? string.Empty;
        }

        private void SetValidationError(string errorMessage)
        {
            this.SetInputValidationError(errorMessage);
        }

        private void OnValidationErrorStateChanged()
        {
            EventHandler handler = this.ValidationErrorStateChanged;
            // Changes made while notifications are suppressed are not replayed later.
            if (handler != null && !this._suppressValidationNotification)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Tries to get the start date from the start date <see cref="MaskedTextBox"/>.
        /// </summary>
        /// <param name="startDate">The parsed start date when successful; otherwise <see langword="default"/>.</param>
        /// <returns><see langword="true"/> when the masked start date text is present and valid; otherwise, <see langword="false"/>.</returns>
        private bool TryGetStartDate(out DateTime startDate)
        {
            bool success = false;
            string startDateText = this.StartDateTextBox.Text;

            // Whitespace-only text counts as no date.
            if (!string.IsNullOrEmpty(startDateText) && startDateText.Trim().Length > 0)
            {
                // Parse with a reference year, handling the special 29/02 case
                success = this.TryParseWithReferenceYear(startDateText, out startDate);
            }
            else
            {
                startDate = default;
            }

            return success;
        }

        private void SetCalculatedEndDate(DateTime startDate)
        {
            // The duration includes the start day: '12/03' for 5 days ends '16/03', and 1 day ends
            // on the start date. Dates other than 29/02 are placed in 2001, a non-leap year, so
            // '27/02' for 3 days ends '01/03', and '30/12' for 5 days wraps to '03/01'.
            DateTime endDate = startDate.AddDays(this._durationDays - 1);

            // The invariant culture keeps '/' as the separator so the text fits the '00/00' mask
            // of the end date box.
            this.EndDateTextBox.Text = endDate.ToString(EndDateDisplayFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Raises the ExceptionValidationCompleted event.
        /// </summary>
        private void OnExceptionValidationCompleted()
        {
            EventHandler<ExceptionValidationEventArgs> handler = this.ExceptionValidationCompleted;

            if (handler != null && !this._suppressValidationNotification)
            {
                handler(this, new ExceptionValidationEventArgs(
                    this.StartDateTextBox.Text,
                    this._durationDays,
                    this.EndDateTextBox.Text));
            }
        }

        /// <summary>
        /// Handles the reset picture box click event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void ResetPictureBox_Click(object sender, EventArgs e)
        {
            // ClearExceptionValues raises nothing itself. ExceptionReset is the only notification
            // of a reset, and it is raised only from this click.
            this.ClearExceptionValues();
            this.OnExceptionReset();
        }

        /// <summary>
        /// Raises the ExceptionReset event.
        /// </summary>
        private void OnExceptionReset()
        {
            EventHandler handler = this.ExceptionReset;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Additional Methods

        /// <summary>
        /// Determines whether the given date text represents the special case of 29th February.
        /// </summary>
        /// <param name="dateText">The date text to check.</param>
        /// <returns><c>true</c> if the date represents 29th February; otherwise, <c>false</c>.</returns>
        private bool IsInput29February(string dateText)
        {
            // Matches the start of the masked text, which has the '/' literal at this position
            // under the invariant culture.
            return dateText.StartsWith("29/02", StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Attempts to parse the start date text using the reference year 2001, and if unsuccessful,
        /// checks whether the input represents February 29th. If the text corresponds to February 29th,
        /// re-attempts parsing with the reference year 2000, automatically set <see cref="DurationNumericUpDown"/> control
        /// to 1, and return true. Otherwise, it returns the result of the initial parsing attempt.
        /// </summary>
        /// <param name="text">The text representing the start date. Expected to be in the format "dd/MM".</param>
        /// <param name="startDate">When this method returns true, contains the parsed start date.</param>
        /// <returns>
        /// True if parsing succeeds (either with 2001 as the reference year or with 2000 for February 29th cases);
        /// otherwise, false.
        /// </returns>
        private bool TryParseWithReferenceYear(string text, out DateTime startDate)
        {
            // Every valid day and month except 29/02 parses in 2001. 29/02 exists only in the leap
            // year 2000, and it is then accepted with the duration forced to 1, so its end date is
            // always 29/02.
            bool success = false;

            // First attempt using the reference year 2001.
            startDate = this.TryParseDate(text, 2001);

            // A failed parse leaves DateTime.MinValue, which is year 1 and cannot come from a
            // successful parse with year 2001 or 2000, so it marks failure.
            if (startDate == default)
            {
                // If parsing fails and the text represents February 29th, use the reference year 2000 instead.
                if (this.IsInput29February(text))
                {
                    startDate = this.TryParseDate(text, 2000);

                    if (startDate != default)
                    {
                        // Raises ValueChanged when the duration was not already 1, which
                        // recalculates the end date.
                        this.DurationNumericUpDown.Value = 1;
                        this._durationDays = 1;
                        success = true;
                    }
                }
            }
            else
            {
                success = true;
            }

            return success;
        }

        /// <summary>
        /// Attempts to parse a date string in the format "dd/MM/yyyy" using the specified year.
        /// </summary>
        /// <param name="text">The date string in the format "dd/MM" to be parsed.</param>
        /// <param name="year">The year to append to the date string.</param>
        /// <returns>
        /// The parsed date as a <see cref="DateTime"/> if successful; otherwise, default date.
        /// </returns>
        private DateTime TryParseDate(string text, int year)
        {
            // The result flag is discarded. On failure the out value is default(DateTime), which
            // callers test for.
            DateTime.TryParseExact(
                text + StartDateYearSeparator + year.ToString(CultureInfo.InvariantCulture),
                StartDateParseFormat,
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out DateTime date);

            return date;
        }

        #endregion
    }
}
