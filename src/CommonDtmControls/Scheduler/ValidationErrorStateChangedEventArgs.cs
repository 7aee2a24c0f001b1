namespace CommonDtmControls.Scheduler
{
    using System;

    /// <summary>
    /// Provides data when a control's validation error state changes.
    /// </summary>
    public class ValidationErrorStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationErrorStateChangedEventArgs"/> class.
        /// </summary>
        /// <param name="hasError">A value indicating whether a validation error is currently present.</param>
        public ValidationErrorStateChangedEventArgs(bool hasError)
        {
            // Captures the state at construction and does not follow later changes.
            // SchedulerExceptionUserControl raises its state event with EventArgs.Empty, not this
            // type.
            this.HasError = hasError;
        }

        /// <summary>
        /// Gets a value indicating whether a validation error is currently present.
        /// </summary>
        public bool HasError { get; private set; }
    }
}
