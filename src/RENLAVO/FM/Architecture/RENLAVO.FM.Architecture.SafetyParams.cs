using System;


namespace RENLAVO.FM.Architecture
{
    /// <summary>
    /// Class containing the data needed to display a pop-up window concerning the safety messages.
    /// </summary>
    public class SafetyParams
    {
        /// <summary>
        /// Enum that contains the types of pop up that can be displayed.
        /// </summary>
        public enum ePopupButtonType
        {
            /// <summary>
            /// The numeric values are explicit; keep them if the values are passed on or stored as
            /// numbers.
            /// </summary>
            Ok_Cancel = 0,
            AltF_Cancel = 1,
            Ok = 2,
            Ok_Cancel_CB = 3,
            Continue_Cancel = 4,
            Ok_CB = 5,
            Confirm_Cancel = 6,
            Accept_Cancel = 7,
            YES_NO = 8, // The Fortis drives' confirmation: yes or no.
            Yes_No = YES_NO, Yes_Cancel = Ok_Cancel, // The names the Fortis topology's safety dialog uses.
            // The names the safety popup (GUIDeviceLibrary) uses.
            OK = Ok,
            OKCancel = Ok_Cancel,
            OkCancel = Ok_Cancel,
            OKCANCEL = Ok_Cancel,
            // An error's confirmation: the user confirms the change or cancels it.
            ErrorConfirmation = Confirm_Cancel,
            ePopupButtonType_OKCancel = Ok_Cancel, // Another name of Ok_Cancel.
            ePopupButtonType_Close = Ok, // A box closed by its one button.
            eValidationCancel = Ok_Cancel, // A validation and a cancel button.
            CancelValidate = Ok_Cancel, // The same two buttons, as the AtsOptimum grid names them.
            // Not a button set: the dialog's answer when the user cancels (UserChoice.CANCEL).
            Cancel = (int)UserChoice.CANCEL
        };


        /// <summary>
        /// Enum that contains the safety levels.
        /// </summary>
        public enum eSafetyType
        {
            /// <summary>
            /// Ordinal values are not ordered by severity (Danger is 1, Warning is 2), so do not
            /// compare levels numerically.
            /// </summary>
            Notice = 0,
            Danger = 1,
            Warning = 2,
            Caution = 3,
            CautionWithoutExclam = 4,
            // The names the safety popup and its messages (GUIDeviceLibrary) use.
            SafetyNotice = Notice,
            SafetyDanger = Danger,
            SafetyWarning = Warning,
            SafetyCaution = Caution,
            SafetyCautionWithoutExclamationMark = CautionWithoutExclam,
            warning = Warning,
            eSafetyType_Warning = Warning,
            InformationPopUp = Notice // An information popup, as the Fortis topology's safety dialog names it.
        };

        /// <summary>
        /// The button the user pressed, as the safety dialog box answers it (the values of the
        /// dialog box results OK and Cancel).
        /// </summary>
        public enum UserChoice
        {
            OK = 1,
            CANCEL = 3
        };


        /// <summary>
        /// Safety level of the message.
        /// </summary>
        public eSafetyType SafetyType;

        
        /// <summary>
        /// Title of the safety Pop up.
        /// </summary>
        public string Title;
        
        /// <summary>
        /// Type of the safety popup window.
        /// </summary>
        public ePopupButtonType PopupButtonType;

        /// <summary>
        /// Statement of hazard of the safety message.
        /// It explains the criticallity of the potential risk.
        /// </summary>
        public string StatementOfHazard;

        /// <summary>
        /// Statement of avoidance of the safety message.
        /// </summary>
        public string StatementOfAvoidance;

        /// <summary>
        /// Statement of consequence of the safety message.
        /// </summary>
        public string StatementOfConsequence;

        /// <summary>
        /// Statement of user action of the safety message.
        /// It explains what needs to be done by the user.
        /// </summary>
        public string StatementOfUserAction;


        /// <summary>
        /// Stores the given values as they are; null strings are accepted.
        /// </summary>
        public SafetyParams(eSafetyType safetyType, string title, ePopupButtonType popupButtonType, string statementOfHazard, string statementOfAvoidance, string statementOfConsequence, string statementOfUserAction)
        {
            SafetyType            = safetyType;
            Title                 = title;
            PopupButtonType       = popupButtonType;
            StatementOfHazard     = statementOfHazard;
            StatementOfAvoidance  = statementOfAvoidance;
            StatementOfConsequence= statementOfConsequence;
            StatementOfUserAction = statementOfUserAction;
        }        
    }
}
