namespace CommonDtmControls.Scheduler
{
    using System;

    /// <summary>
    /// Provides data for the scheduler season validation completed event.
    /// </summary>
    public class SeasonValidationCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SeasonValidationCompletedEventArgs"/> class.
        /// </summary>
        /// <param name="isValid">True if the date displayed is a valid season date</param>
        /// <param name="hasValue">True if the date input was populated</param>
        /// <param name="startDate">Date in focus.</param>
        public SeasonValidationCompletedEventArgs(bool isValid, bool hasValue, string startDate)
        {
            // Values are stored as given. StartDate is text, not a parsed date, and may be null or
            // empty. HasValue can be true while IsValid is false, for a populated but rejected
            // date.
            this.IsValid = isValid;
            this.HasValue = hasValue;
            this.StartDate = startDate;
        }

        /// <summary>
        /// Gets a value indicating whether the displayed value is valid and has passed validation.
        /// </summary>
        /// <value>
        /// <c>true</c> if the input is valid and validation completed successfully; otherwise, <c>false</c>.
        /// </value>
        public bool IsValid { get; private set; }

        /// <summary>
        /// Gets a value indicating whether a value has been assigned to the underlying date property,
        /// regardless of whether that value is considered valid.
        /// </summary>
        /// <value>
        /// <c>true</c> if a date value has been populated; otherwise, <c>false</c>.
        /// </value>
        public bool HasValue { get; private set; }

        /// <summary>
        /// Gets the start date associated with the scheduler season selection.
        /// </summary>
        public string StartDate { get; private set; }
    }
}
