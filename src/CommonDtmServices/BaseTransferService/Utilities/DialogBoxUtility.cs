/*
 * Defines integer-backed enums for the button sets a dialog box can show and the button a user
 * picks.
 */
namespace CommonDtmServices.BaseTransferService.Utilities
{
    public static class DialogBoxUtility
    {
        public enum DialogBoxStyle
        {
            OK = 0,

            OKHelp = 1,

            IgnoreCancel = 2,

            IgnoreCancelHelp = 3,

            ContinueIgnoreCancel = 4,

            ContinueIgnoreCancelHelp = 5,

            OkCancelStyle = 6,

            MessageOk = OK, // The name the protocol services (059) give it.
        }

        /// <summary>
        /// Results are numbered apart from styles; OK is 0 as a style but 3 as a result.
        /// </summary>
        public enum DialogBoxResult
        {
            Cancel = 0,

            Continue = 1,

            Ignore = 2,

            OK = 3,

            Help = 4
        }
    }
}
