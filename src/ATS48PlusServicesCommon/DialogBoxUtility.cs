/*
 * Declares the result and button-style enumerations for dialog boxes; the code here only defines
 * them.
 */
namespace ATS48PlusServicesCommon
{
    public static class DialogBoxUtility
    {
        public enum DialogBoxResult
        {
            Cancel,
            Continue,
            Ignore,
            OK,
            Help
        }

        public enum DialogBoxStyle
        {
            OK,
            OKHelp,
            IgnoreCancel,
            IgnoreCancelHelp,
            ContinueIgnoreCancel,
            ContinueIgnoreCancelHelp,
            Information
        }
    }
}
