namespace CommonDtmControls.CustomControls
{
    using System;
    using System.Globalization;
    using System.Windows.Forms;
    using CommonDtmControls.Properties;

    /// <summary>
    /// Represents a customizable <see cref="MaskedTextBox"/> control designed specifically for date month input.
    /// </summary>
    /// <remarks>
    /// This class extends <see cref="MaskedTextBox"/> to provide a predefined mask and behavior for day-month date inputs (DD/MM format)
    /// without year component. It ensures that user input adheres to the specified format
    /// and handles special cases like February 29th through the parent control logic.
    /// </remarks>
    public partial class DateMonthMaskedTextBox : MaskedTextBox
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DateMonthMaskedTextBox"/> class.
        /// </summary>
        /// <remarks>
        /// The constructor sets the culture, predefined mask for DD/MM format input,
        /// and text alignment for centered text.
        /// </remarks>
        public DateMonthMaskedTextBox()
        {
            this.InitializeComponent();
            // The invariant culture makes the '/' mask placeholder show as a literal slash. The
            // "dd/MM/yyyy" parsing here and in SchedulerExceptionUserControl depends on this.
            this.Culture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Attempts to validate the date month entered in the <see cref="DateMonthMaskedTextBox"/> control and provides a validation message if the input is invalid.
        /// </summary>
        /// <param name="validationMessage">
        /// When this method returns, contains an error message if the date is invalid; otherwise, an empty string.
        /// </param>
        /// <returns>
        /// <c>true</c> if the date month entered is valid or the control is empty; <c>false</c> if validation fails or an exception occurs.
        /// </returns>
        public bool TryValidateDateMonth(out string validationMessage)
        {
            // Validate date month entered.
            validationMessage = string.Empty;
            bool valid = false;
            // An empty box counts as valid, so callers must check for input separately.
            try
            {
                // Check if the MaskedTextBox is empty (no meaningful content)
                if (this.MaskedTextProvider == null || this.MaskedTextProvider.AssignedEditPositionCount == 0)
                {
                    // Empty is valid
                    valid = true;
                }
                else if (!this.MaskCompleted)
                {
                    // Incomplete input is invalid
                    validationMessage = Resources.CompleteDate;
                    valid = false;
                }
                else
                {
                    // Parse with the leap year 2000 so that 29th February is accepted
                    DateTime enteredDate;
                    // 2000 is a leap year, so '29/02' passes here, while combinations such as
                    // '31/04' or '30/02' fail.
                    string dateWithYear = $"{this.Text}/2000";
                    if (!DateTime.TryParseExact(dateWithYear, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out enteredDate))
                    {
                        // The day and month combination does not exist
                        validationMessage = Resources.ValidDate;
                        valid = false;
                    }
                    else
                    {
                        valid = true;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception is reported as an invalid date rather than thrown.
                validationMessage = "An error occurred during date validation.";
                valid = false;
            }

            return valid;
        }
    }
}
