using System.Runtime.InteropServices;
using TechnologicalKernel.Functions;

namespace AtsBasicDtm.Kernel
{
    /// <summary>
    /// The COM controls of the dialogs of AtsBasicDtmKernel's panel map that show a registered panel:
    /// each has the GUID and ProgId the kernel gives for its panel id, and shows that panel.
    /// </summary>
    [Guid("69FCAD16-DC0C-4997-83C7-2468A22A483E")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("ATS430.EditTopologyDialog.ActiveX")]
    public class Ats430EditTopologyDialogHMIActiveX : HMIActiveX
    {
    }

    [Guid("B93F4971-86AE-4BF5-AB9A-B0AFAEA4B504")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("ATS430.LocalStopWarningScreen.ActiveX")]
    public class Ats430LocalStopWarningScreenHMIActiveX : HMIActiveX
    {
    }

    [Guid("0E4549F2-62D2-4E88-8E0D-1F648BA450C4")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("ATS430.ControlPanelDisableDangerScreen.ActiveX")]
    public class Ats430ControlPanelDisableDangerScreenHMIActiveX : HMIActiveX
    {
    }

    [Guid("46422C33-2B35-402B-ABC9-FAACADAB4841")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("ATS430.LocalForcingWarningScreen.ActiveX")]
    public class Ats430LocalForcingWarningScreenHMIActiveX : HMIActiveX
    {
    }

    [Guid("51431DF3-5423-4325-BF5B-A7ECE7F1E824")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("ATS430.CALLoginDialog.ActiveX")]
    public class Ats430CALLoginDialogHMIActiveX : HMIActiveX
    {
    }

    [Guid("AFB4CA9E-A6A8-4994-8F3B-EA1F9DC96FFF")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("ATS430.CALLoginCancelDialog.ActiveX")]
    public class Ats430CALLoginCancelDialogHMIActiveX : HMIActiveX
    {
    }

    [Guid("63ECE01F-84C8-40F8-B058-8DAF4C6A6A88")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("ATS430.CALModifyPasswordDialog.ActiveX")]
    public class Ats430CALModifyPasswordDialogHMIActiveX : HMIActiveX
    {
    }

    [Guid("FC7D2846-BC02-4AAA-996E-4BFAC9E800CB")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("ATS430.CALPasswordChangeConfirmationDialog.ActiveX")]
    public class Ats430CALPasswordChangeConfirmationDialogHMIActiveX : HMIActiveX
    {
    }

    [Guid("486314C7-C5D2-46BA-AA4F-740ED2D47270")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("ATS430.CALPasswordResetConfirmDialog.ActiveX")]
    public class Ats430CALPasswordResetConfirmDialogHMIActiveX : HMIActiveX
    {
    }

    [Guid("5CF4BD1D-3A46-49DE-A4E6-3FB04F68B713")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("ATS430.CALPolicyUpdatePwdResetConfirmDialog.ActiveX")]
    public class Ats430CALPolicyUpdatePwdResetConfirmDialogHMIActiveX : HMIActiveX
    {
    }

    [Guid("9D06A5E6-166C-4AC3-ABA3-11736570F9D6")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("ATS430.CALPasswordDoItLaterSafetyDialog.ActiveX")]
    public class Ats430CALPasswordDoItLaterSafetyDialogHMIActiveX : HMIActiveX
    {
    }

    [Guid("65CFB1D4-A579-4040-B630-98E8E8253503")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("ATS430.CALPasswordAccessMgmtSafetyScreenDialog.ActiveX")]
    public class Ats430CALPasswordAccessMgmtSafetyScreenDialogHMIActiveX : HMIActiveX
    {
    }

    [Guid("0EA13278-6D63-4330-85AE-B7897D7E8F74")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("ATS430.CompatibilityConfirmationDialogue.ActiveX")]
    public class Ats430CompatibilityConfirmationDialogueHMIActiveX : HMIActiveX
    {
    }

    [Guid("DC6BF53B-E096-477C-BBDE-69E4E73C4FCA")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("ATS430.AtsBasicCompareResult.ActiveX")]
    public class Ats430CompareResultHMIActiveX : HMIActiveX
    {
    }

    [Guid("26AC820A-5398-4D09-ADD9-A8A63916CF53")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("ATS430.ModifyTopologyMismatch.ActiveX")]
    public class Ats430ModifyTopologyMismatchHMIActiveX : HMIActiveX
    {
    }

    [Guid("A8204FBC-5DCF-49DE-B9DE-1CCE832ABEE4")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("ATS430.ModifyTopologySafetyDialogBox.ActiveX")]
    public class Ats430ModifyTopologySafetyDialogBoxHMIActiveX : HMIActiveX
    {
    }

    [Guid("661514BF-AD2C-4D26-9F5E-5D94CAEBF17C")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("ATS430.DriveInFaultAskToContinueDialogBox.ActiveX")]
    public class Ats430DriveInFaultAskToContinueDialogBoxHMIActiveX : HMIActiveX
    {
    }

    [Guid("B2BE6303-B8BB-46A2-BF89-5B1F5BA530D4")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("ATS430.IdentifyInformation.ActiveX")]
    public class Ats430IdentifyInformationHMIActiveX : HMIActiveX
    {
    }

    [Guid("665F9489-8D33-41FB-8388-D95123CBA778")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("ATS430.SafetyWarningDialogId.ActiveX")]
    public class Ats430SafetyWarningDialogHMIActiveX : HMIActiveX
    {
    }

    [Guid("2E6EEB62-6611-43A4-BB85-8E3A7752567F")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("ATS430.FirstActivationDangerScreen.ActiveX")]
    public class Ats430FirstActivationDangerScreenHMIActiveX : HMIActiveX
    {
    }

    [Guid("1ACAE683-F041-413F-AD33-0FA20E72535E")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("ATS430.ExecuteFactorySettingsId.ActiveX")]
    public class Ats430ExecuteFactorySettingsHMIActiveX : HMIActiveX
    {
    }

    [Guid("DDE0F637-C3B5-4C63-8285-F6F38C152277")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("ATS430.SaveConfigurationScreen.ActiveX")]
    public class Ats430SaveConfigurationScreenHMIActiveX : HMIActiveX
    {
    }

    [Guid("33DFBC63-858F-4977-92CF-D0FF74520CE0")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("ATS430.RestoreConfigurationScreen.ActiveX")]
    public class Ats430RestoreConfigurationScreenHMIActiveX : HMIActiveX
    {
    }

    [Guid("89E813B0-F235-4E3A-BFEA-DFDF0F1DBFDF")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("ATS430.ConfigurationConfirmationBox.ActiveX")]
    public class Ats430ConfigurationConfirmationBoxHMIActiveX : HMIActiveX
    {
    }

    [Guid("29F4F847-14E7-403A-BDAE-E8D59D409485")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("ATS430.FileDialog.ActiveX")]
    public class Ats430FileDialogHMIActiveX : HMIActiveX
    {
    }

    [Guid("F427AEB4-6C35-4E14-A574-B9B873B21D92")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    [ProgId("ATS430.RestartDeviceWarningDialog.ActiveX")]
    public class Ats430RestartDeviceWarningDialogHMIActiveX : HMIActiveX
    {
    }
}
