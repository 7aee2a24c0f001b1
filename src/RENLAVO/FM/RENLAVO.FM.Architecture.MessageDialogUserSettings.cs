using RENLAVO.FM.Architecture;


namespace RENLAVO.FM
{ 
    /// <summary>
    /// Define icons which can be displayed
    /// within a message box.
    /// </summary>
    public enum MsgIco
    {
        /// <summary>
        /// Values are explicit and start at zero; keep them stable if they are passed as numbers.
        /// </summary>
        Exclamation = 0,  // Fires an exclamation-point icon.
        Information = 1,  // Fires a message box that contains a symbol consisting of a lowercase letter i in a circle.
        Question = 2,     // Fires a message box that contains a question-mark icon
        Stop = 3,         // Fires a message box that contains a stop sign.
        IcoInfo = Information,  // Another name of Information.
        Error = Stop,  // Another name of Stop.
        MsgIcoError = Stop,  // Another name of Stop.
        Warning = Exclamation, msgIcoExcl = Exclamation, Msg0_None = Exclamation,  // Other names of Exclamation.
        Info = Information, Msg1_Ok = Information, MsgIcoInfo = Information,  // Other names of Information.
        Msg3_Nok = Stop,  // Another name of Stop.
        ICO_QUESTION = Question, question = Question,  // Other names of Question.
        Ico_Error = Stop, error = Stop,  // Other names of Stop.
        Ico_Information = Information, iconInformation = Information, informationIcon = Information,  // Other names of Information.
        MsgIco_Error = Stop, MsgIco_Question = Question, MsgIco_Warning = Exclamation, MsgIco_Information = Information,  // Other names.
        WARNING = Exclamation, icWarning = Exclamation, IconWarning = Exclamation, Warn = Exclamation, ico_warning = Exclamation,  // Other names of Exclamation.
        icInformation = Information, MSG_ICO_INFO = Information, Inf_S_2 = Information,  // Other names of Information.
        icError = Stop, ICOERROR = Stop, MsgSymbolError = Stop,  // Other names of Stop.
        none = Msg0_None, eNONE = Msg0_None,  // Other names of Msg0_None.
        eINFO = Information,  // Another name of Information.
        MSG_IN = Information, MSG_OK = Information,  // Other names of Information.
        MsgIcoWarning = Exclamation,  // Another name of Exclamation.
        MIC_INFORMATION = Information, eInformation = Information, Err = Stop, eError = Stop, ICO_WARNING = Exclamation, eWarning = Exclamation, MsgWarning = Exclamation,  // The Fortis services' names (159).
        InformationIcon = Information,  // Another name of Information (083).
        msgIco_MsgBoxIco_Information = Information  // Another name of Information (158).
    }


    /// <summary>
    /// Define buttons which can be displayed
    /// within a message box.
    /// </summary>
    public enum MsgBt
    {
        /// <summary>
        /// A returned button is one of these values, and it need not match the button set chosen by
        /// MsgStyle.
        /// </summary>
        Abort = 0,  // Aborts process.
        Retry = 1,  // Retries process.
        Ignore = 2,  // Ignores error and continues process.
        Ok = 3,  // Fires OK button.
        Cancel = 4,  // Fires cancel button.
        Yes = 5,   // Fires Yes button.
        No = 6,       // Fires No button.
        BtOK = Ok, BTOK = Ok, eOK = Ok,     // Other names of Ok.
        MsgBtOk = Ok, MsgButtonOK = Ok,  // Other names of Ok.
        NoButton = -1,  // No button is answered by default.
        bt0 = Abort,  // Another name of Abort.
        bt3 = Ok, OK = Ok, IDOK = Ok, MsgB2_Ok = Ok, OkCancel = Ok,  // Other names of Ok.
        MsgB3_YesNo = Yes, MsgB6_Yes = Yes, Btn_Yes = Yes, yes = Yes, MsgB5_Continue = Yes,  // Other names of Yes; Continue is the Yes of the restore warning (CommonDtmShared.Common.DisplayConfigurationNotification).
        BT_OK = Ok, Btn_OK = Ok, Button_OK = Ok, ok = Ok, resultOK = Ok,  // Other names of Ok.
        cancel = Cancel, resultCancel = Cancel,  // Other names of Cancel.
        MsgBt_OK = Ok, MsgBt_Ok = Ok, MsgBt_Yes = Yes, MsgBt_No = No,  // Other names.
        BTYES = Yes, MSG_BT_YES = Yes, MSG_BT_NO = No,  // Other names of Yes and No.
        OKCANCEL = Ok, btOKCancel = Ok, Btn1 = Ok, B1 = Ok,  // Other names of Ok (the default button of an OK or OK-Cancel box).
        MsgOK = Ok,  // Another name of Ok.
        Btn_None = NoButton, resultNONE = NoButton,  // Other names of NoButton.
        MSGBT_OK = Ok,  // Another name of Ok.
        MsgBtYes = Yes, MsgBtYesNo = Yes,  // Other names of Yes (the default button of a Yes-No box).
        MBT_OK = Ok, BT_YES = Yes, MsgYes = Yes, MsgNo = No,  // The Fortis services' names (159).
        btn01 = Yes, btn02 = No,  // The first and second buttons of a Yes-No box (013).
        msgBt_MsgBoxBt_Ok = Ok  // Another name of Ok (158).
    }


    /// <summary>
    /// Define styles of message box to display.
    /// </summary>
    public enum MsgStyle
    {
        /// <summary>
        /// ContinueCancel and AcceptCancel have no Windows Forms MessageBoxButtons counterpart, so
        /// they cannot be mapped one to one onto it.
        /// </summary>
        AbortRetryIgnore = 0,
        Ok = 1,
        OkCancel = 2,
        RetryCancel = 3,
        YesNo = 4,
        YesNoCancel = 5,
        ContinueCancel = 6,
        AcceptCancel = 7,
        StyleAppModal = Ok, APPLMODAL = Ok, eModal = Ok, // An application-modal box with the OK button.
        DlgHorizontal = Ok, NoButton = Ok, // Other names of Ok.
        ModalApplication = Ok, // Another name of StyleAppModal.
        OK = Ok, // Another name of Ok.
        Standard = Ok, buttonsDefault = Ok, None = Ok, InformationModal = Ok, Msg1_Information = Ok, // Other names of Ok.
        QuestionModal = OkCancel, // Another name of OkCancel.
        Msg4_Warning = YesNo, // Another name of YesNo.
        Warning = YesNo, // Another name of YesNo.
        BT_OK = Ok, Btn_OK = Ok, Buttons_OK = Ok, MsgOk = Ok, ok = Ok, // Other names of Ok.
        OKCancelWarning = OkCancel, // Another name of OkCancel.
        MsgStyle_OK = Ok, MsgStyle_YesNo = YesNo, // Other names.
        YES_NO_CANCEL = YesNoCancel, MSG_STYLE_YESNO = YesNo, // Other names of YesNoCancel and YesNo.
        OKOnly = Ok, OkOnly = Ok, OK_ONLY = Ok, PLAIN = Ok, RightAligned = Ok, CancelIt = Ok, // Other names of Ok: a box with the OK button alone.
        OKCancel = OkCancel, OkCancelStyle = OkCancel, DefaultStyle = OkCancel, // Other names of OkCancel.
        MsgBtModal = Ok, // A modal box with the OK button.
        yesno = YesNo, // Another name of YesNo.
        Modal = Ok, FromFdtMain = Ok, // Other names of Ok: a modal box, or one over the frame's main window, with the OK button.
        yesNoCancel = YesNoCancel, // Another name of YesNoCancel.
        MSGSTL_DIAG = Ok, ApplicationModal = Ok, OneLineWrap = Ok, // Other names of Ok.
        OK_No = OkCancel, // A box that asks OK or no.
        Information = Ok, // An information box with the OK button.
        MsgStyleWarning = YesNo, MsgStyleError = YesNo, // Other names of YesNo: a warning or error box that asks Yes or No.
        OkCancelButtons = OkCancel, // Another name of OkCancel (083).
        MST_MODAL = Ok, Titled = Ok, eOKCancel = OkCancel, STYLE_BT_YESNO = YesNo, MsgYesNo = YesNo, // The Fortis services' names (159).
        STYLE_BT_DEFAULT2 = 0, // The Fortis services' flag for the second button as default: it adds no button, the default button is the MsgBt given.
        msgStyle_MsgBoxStyle_System = Ok, // A system-modal box with the OK button (158).
        vbYesNo = YesNo, vbQuestion = 0 // The Fortis topology presenter's names (115): vbQuestion asks for the question icon and adds no button.
    }
}
