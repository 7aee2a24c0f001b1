using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using CommonDtmControls.CustomControls;
using GUILibraryInterfaces;
using GUILibraryInterfaces.Common;
using CommonDtmShared;
using CommonDtmShared.Scheduler;

namespace CommonDtmControls.Scheduler
{
        /// <summary>
        /// Event arguments that hold exception validation data.
        /// </summary>
        public class ExceptionValidationEventArgs : EventArgs
        {
            /// <summary>
            /// Constructs the event arguments.
            /// </summary>
            /// <param name="startDate">Represents the start date.</param>
            /// <param name="duration">Represents the duration.</param>
            /// <param name="endDate">Represents the end date.</param>
            public ExceptionValidationEventArgs(string startDate, int duration, string endDate)
            {
                StartDate = startDate;
                Duration = duration;
                EndDate = endDate;
            }

            /// <summary>
            /// Gets the start date.
            /// </summary>
            public string StartDate
            {
                get;
                private set;
            }

            /// <summary>
            /// Gets the duration.
            /// </summary>
            public int Duration
            {
                get;
                private set;
            }

            /// <summary>
            /// Gets the end date.
            /// </summary>
            public string EndDate
            {
                get;
                private set;
            }
        }
    
    /// <summary>
    /// User control for entering the start date of a season.
    /// </summary>
    public partial class SchedulerSeasonUserControl : UserControl
    {
        #region Constants

        /// <summary>
        /// The day/month value that is never accepted as a season start date.
        /// </summary>
        private const string InvalidLeapYearDate = "29/02";

        /// <summary>
        /// The separator between day and month in the date mask.
        /// </summary>
        private const string DateSeparator = "/";

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the reset button is visible to the user.
        /// </summary>
        [Browsable(true), DefaultValue(true)]
        [Description("Gets or sets a value indicating whether the reset button is visible to the user.")]
        public bool ResetVisible
        {
            get { return ResetPictureBox.Visible; }
            set { ResetPictureBox.Visible = value; }
        }

        /// <summary>
        /// Gets or sets the parameter code associated with the season, which can be used for linking purposes.
        /// </summary>
        [Browsable(true)]
        [Description("Gets or sets the parameter code associated with the season, which can be used for linking purposes.")]
        public string LinkedParameterCode { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when season validation is triggered by the user.  
        /// Allows external classes to handle validation logic.
        /// </summary>
        public event EventHandler<SeasonValidationCompletedEventArgs> SeasonValidationCompleted;

        /// <summary>
        /// Occurs when the season start date is cleared by the user.
        /// Allows external classes to handle season-specific reset logic.
        /// </summary>
        public event EventHandler SeasonReset;

        #endregion

        #region Members

        // Suppresses the notifications raised from the text changed handler.
        private bool _suppressNotifications;

        // True while the date is being cleared by an explicit reset.
        private bool _isExplicitReset;

        // Holds the last configured season start date.
        private string _lastConfiguredDate = string.Empty;

        /// <summary>
        /// Constructs the season user control.
        /// </summary>
        public SchedulerSeasonUserControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Clears whatever dates might be visible on this control
        /// </summary>
        /// <param name="raiseResetEvent">True, if the action is an explicit Reset operation; otherwise - false.</param>
        public void ClearDate(bool raiseResetEvent)
        {
            // The prior suppression state is saved so that a ClearDate call made while SetDate or
            // another clear is running does not re-enable notifications early; the finally block
            // restores it.
            bool wasSuppressed = _suppressNotifications;

            try
            {
                // Only allow SeasonReset when this is a deliberate user action.
                _isExplicitReset = raiseResetEvent;
                // A programmatic clear (raiseResetEvent false) suppresses the TextChanged
                // handler's events. An explicit reset leaves notifications on so that the handler
                // can raise SeasonReset.
                _suppressNotifications = !raiseResetEvent;

                // Clear raises TextChanged synchronously. Both flags must therefore be set before
                // this call, or the handler reads stale values.
                DateMonthTextBox.Clear();

                DateErrorProvider.SetError(DateMonthTextBox, string.Empty);
                // The reset button is hidden after every clear. Nothing shown in this control
                // makes it visible again.
                ResetVisible = false;

                // Reset the flag after the suppressed TextChanged has fired.
                if (!raiseResetEvent)
                {
                    // On an explicit reset the flag is left set. DateMonthTextBox_Leave clears it
                    // when focus moves on, so a Leave straight after the reset does not also
                    // report an empty value.
                    _isExplicitReset = false;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                _suppressNotifications = wasSuppressed;
            }
        }

        /// <summary>
        /// Attempts to extract the start date from the current control state as text.
        /// </summary>
        /// <param name="startDate">The date as text (or - string.Empty, when not valid).</param>
        /// <returns>True, when the date conversion and extraction succeeded; otherwise - false.</returns>
        public bool TryGetValidStartDate(out string startDate)
        {
            startDate = string.Empty;
            bool isValid = false;

            try
            {
                string errorMessage;

                // The checks run in order. The provider must exist before its count is read, and
                // the mask must be complete before the DateMonthMaskedTextBox validation runs.
                // With mask "00/00", an untouched box has zero assigned positions and fails here.
                if (DateMonthTextBox.MaskedTextProvider != null &&
                    DateMonthTextBox.MaskedTextProvider.AssignedEditPositionCount != 0 &&
                    DateMonthTextBox.MaskCompleted &&
                    DateMonthTextBox.Text != InvalidLeapYearDate &&
                    DateMonthTextBox.TryValidateDateMonth(out errorMessage))
                {
                    // On success the out value is the masked display text, for example "15/03",
                    // and not a converted date. On any failure or exception it stays string.Empty
                    // and the method returns false.
                    startDate = DateMonthTextBox.Text;
                    isValid = true;

                }
            }
            catch (Exception)
            {
            }

            return isValid;
        }

        /// <summary>
        /// Sets a date error to the start date text box on the control.
        /// </summary>
        /// <param name="errorMessage">The date error to set.</param>
        public void SetDateError(string errorMessage)
        {
            try
            {
                // A null message is mapped to string.Empty, which clears the error icon instead of
                // passing null to the ErrorProvider.
                DateErrorProvider.SetError(DateMonthTextBox, errorMessage ?? string.Empty);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Populates the season user control with a given date
        /// </summary>
        /// <param name="startDate">The date used to populate the season user control.</param>
        public void SetDate(string startDate)
        {
            bool wasSuppressed = _suppressNotifications;

            try
            {
                // Suppress the TextChanged-triggered validation while the date is set programmatically.
                _suppressNotifications = true;
                DateMonthTextBox.TextChanged -= DateMonthTextBox_TextChanged;
                DateMonthTextBox.Text = startDate ?? string.Empty;
                // The handler is re-attached right after the assignment. If the assignment throws,
                // the re-attach is skipped and later user edits are no longer validated.
                DateMonthTextBox.TextChanged += DateMonthTextBox_TextChanged;

                DateErrorProvider.SetError(DateMonthTextBox, string.Empty);
                _isExplicitReset = false;
                // A null startDate is stored as string.Empty, matching the text placed in the box.
                _lastConfiguredDate = startDate ?? string.Empty;
            }
            catch (Exception)
            {
            }
            finally
            {
                _suppressNotifications = wasSuppressed;
            }
        }

        #endregion

        #region Event handling

        /// <summary>
        /// Gets triggered when the underlying masked text box signals that the date text has changed
        /// in one way or another (either due to user input or due to an external trigger).
        /// </summary>
        /// <param name="sender">The object triggering the event.</param>
        /// <param name="e">Additional event arguments.</param>
        private void DateMonthTextBox_TextChanged(object sender, EventArgs e)
        {
            // The branches are evaluated in a fixed order, and at most one acts per change: empty,
            // incomplete, 29/02, then full validation. Each later check relies on the earlier ones
            // having failed.
            bool handled = false;

            // No input or fully cleared input should clear any existing errors and treat the empty date as valid.
            if (IsDateTextEffectivelyEmpty(DateMonthTextBox.Text) ||
                DateMonthTextBox.MaskedTextProvider == null ||
                DateMonthTextBox.MaskedTextProvider.AssignedEditPositionCount == 0)
            {
                DateErrorProvider.SetError(DateMonthTextBox, string.Empty);
                // Only a deliberate user-triggered reset is announced.
                // Programmatic clears must not fire this event.
                if (!_suppressNotifications && _isExplicitReset)
                {
                    OnSeasonReset();
                }
                handled = true;
            }

            // Empty mask means the user has not entered a full date yet.
            if (!handled &&
                !DateMonthTextBox.MaskCompleted)
            {
                DateErrorProvider.SetError(DateMonthTextBox, string.Empty);
                handled = true;
            }

            // The literal input 29/02 can arrive with a completed mask but is never a valid season date.
            if (!handled &&
                string.Equals(DateMonthTextBox.Text, InvalidLeapYearDate, System.StringComparison.InvariantCultureIgnoreCase))
            {
                DateErrorProvider.SetError(DateMonthTextBox, Properties.Resources.SeasonStartDate);
                OnSeasonValidationCompleted(false, true, string.Empty);
                handled = true;
            }

            // Only run the mask-to-date conversion for a fully completed, non leap-day value.
            if (!handled)
            {
                string errorMessage;
                // Only a successful validation updates _lastConfiguredDate. Invalid text leaves
                // the last good value in place.
                if (DateMonthTextBox.TryValidateDateMonth(out errorMessage))
                {
                    DateErrorProvider.SetError(DateMonthTextBox, string.Empty);
                    _lastConfiguredDate = DateMonthTextBox.Text;
                    _isExplicitReset = false;
                    // hasValue is true on both outcomes because a complete date was typed. Only
                    // the empty-on-leave path reports hasValue false.
                    OnSeasonValidationCompleted(true, true, DateMonthTextBox.Text);
                }
                else
                {
                    DateErrorProvider.SetError(DateMonthTextBox, errorMessage);
                    OnSeasonValidationCompleted(false, true, string.Empty);
                }
            }
        }

        /// <summary>
        /// Triggered when the reset button is clicked
        /// </summary>
        /// <param name="sender">The object invoking the event</param>
        /// <param name="e">Additional event arguments</param>
        private void ResetPictureBox_Click(object sender, EventArgs e)
        {
            ClearDate(true);
        }

        /// <summary>
        /// Triggered when the focus leaves the season date control.
        /// </summary>
        /// <param name="sender">The object triggering the event.</param>
        /// <param name="e">Additional event arguments.</param>
        private void DateMonthTextBox_Leave(object sender, System.EventArgs e)
        {
            // The Leave handler reports the states that typing does not: incomplete input gets
            // validated, and an empty box is reported as having no value.
            bool hasIncompleteInput = this.HasIncompleteDateInput();
            // After an explicit reset the empty report is skipped, because SeasonReset already
            // announced the clear.
            bool isEmptyNonExplicit = !this._isExplicitReset
                                      && !hasIncompleteInput
                                      && this.IsDateTextEffectivelyEmpty(this.DateMonthTextBox.Text);

            if (hasIncompleteInput)
            {
                this.ValidateIncompleteDateInput();
            }
            else if (isEmptyNonExplicit)
            {
                // An empty date on leaving is reported as having no value.
                this.OnSeasonValidationCompleted(false, false, string.Empty);
            }

            // The flag is cleared on every leave, so an earlier reset cannot suppress the empty
            // report the next time focus leaves the box.
            this._isExplicitReset = false;
        }

        /// <summary>
        /// Determines whether the user has started entering a date but left the mask incomplete.
        /// </summary>
        /// <returns>True when only part of the date mask has been entered; otherwise false.</returns>
        private bool HasIncompleteDateInput()
        {
            bool hasIncompleteInput = false;

            // This is true only when some digits were typed and the "00/00" mask is not yet full.
            // Text that is empty or just the separator returns false.
            if (!this.IsDateTextEffectivelyEmpty(this.DateMonthTextBox.Text) &&
                this.DateMonthTextBox.MaskedTextProvider != null &&
                this.DateMonthTextBox.MaskedTextProvider.AssignedEditPositionCount != 0 &&
                !this.DateMonthTextBox.MaskCompleted)
            {
                hasIncompleteInput = true;
            }

            return hasIncompleteInput;
        }

        /// <summary>
        /// Validates an incomplete date entry using the existing mask-driven implicit validation rule.
        /// </summary>
        private void ValidateIncompleteDateInput()
        {
            string errorMessage;

            // An incomplete value that passes TryValidateDateMonth leaves the error state and the
            // events unchanged.
            if (!this.DateMonthTextBox.TryValidateDateMonth(out errorMessage))
            {
                this.DateErrorProvider.SetError(this.DateMonthTextBox, errorMessage);
                this.OnSeasonValidationCompleted(false, true, string.Empty);
            }
        }

        /// <summary>
        /// Determines whether the entered date text is effectively empty, including the common masked separator placeholder.
        /// </summary>
        /// <param name="dateText">The current displayed season date text.</param>
        /// <returns>True when the text is empty or contains only the date separator placeholder.</returns>
        private bool IsDateTextEffectivelyEmpty(string dateText)
        {
            bool isEmpty = false;
            // Spaces are removed before comparing, so mask prompt characters shown as spaces still
            // count as empty. For example, " / " becomes "/", which matches DateSeparator.
            string normalizedText = dateText == null ? string.Empty : dateText.Replace(" ", string.Empty);

            if (string.IsNullOrEmpty(normalizedText) ||
                string.Equals(normalizedText, DateSeparator, System.StringComparison.InvariantCultureIgnoreCase))
            {
                isEmpty = true;
            }

            return isEmpty;
        }

        #endregion

        #region Event invocation
        /// <summary>
        /// Invokes the Season Validation Completed event.
        /// </summary>
        /// <param name="isValid">Whether the season information is valid.</param>
        /// <param name="hasValue">Whether the season has been filled in.</param>
        /// <param name="startDate">The start date for the season as text.</param>
        private void OnSeasonValidationCompleted(bool isValid, bool hasValue, string startDate)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            EventHandler<SeasonValidationCompletedEventArgs> handler = SeasonValidationCompleted;

            if (handler != null)
            {
                handler(this, new SeasonValidationCompletedEventArgs(isValid, hasValue, startDate));
            }
        }

        /// <summary>
        /// Invokes the Season Reset event.
        /// </summary>
        private void OnSeasonReset()
        {
            EventHandler handler = SeasonReset;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox ResetPictureBox;
        private CommonDtmControls.CustomControls.DateMonthMaskedTextBox DateMonthTextBox;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ErrorProvider DateErrorProvider;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ResetPictureBox = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.DateMonthTextBox = new CommonDtmControls.CustomControls.DateMonthMaskedTextBox();
            this.DateErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.ResetPictureBox)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DateErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // ResetPictureBox
            // 
            this.ResetPictureBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.ResetPictureBox.Image = global::CommonDtmControls.Properties.Resources.SCReset;
            this.ResetPictureBox.Location = new System.Drawing.Point(77, 3);
            this.ResetPictureBox.Name = "ResetPictureBox";
            this.ResetPictureBox.Size = new System.Drawing.Size(20, 18);
            this.ResetPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.ResetPictureBox.TabIndex = 4;
            this.ResetPictureBox.TabStop = false;
            this.ResetPictureBox.Visible = false;
            this.ResetPictureBox.Click += new System.EventHandler(this.ResetPictureBox_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.ResetPictureBox);
            this.panel1.Controls.Add(this.DateMonthTextBox);
            this.panel1.Location = new System.Drawing.Point(15, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(107, 26);
            this.panel1.TabIndex = 3;
            // 
            // DateMonthTextBox
            // 
            this.DateMonthTextBox.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.DateMonthTextBox.Location = new System.Drawing.Point(4, 3);
            this.DateMonthTextBox.Mask = "00/00";
            this.DateMonthTextBox.Name = "DateMonthTextBox";
            this.DateMonthTextBox.Size = new System.Drawing.Size(56, 20);
            this.DateMonthTextBox.TabIndex = 2;
            this.DateMonthTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.DateMonthTextBox.TextChanged += new System.EventHandler(this.DateMonthTextBox_TextChanged);
            this.DateMonthTextBox.Leave += new System.EventHandler(this.DateMonthTextBox_Leave);
            // 
            // DateErrorProvider
            // 
            this.DateErrorProvider.ContainerControl = this;
            // 
            // SchedulerSeasonUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "SchedulerSeasonUserControl";
            this.Size = new System.Drawing.Size(140, 32);
            ((System.ComponentModel.ISupportInitialize)(this.ResetPictureBox)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DateErrorProvider)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
