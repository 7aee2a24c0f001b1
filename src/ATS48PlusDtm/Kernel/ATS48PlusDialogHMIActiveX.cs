using System.Runtime.InteropServices;
using TechnologicalKernel.Functions;

namespace ATS48PlusDtm.Kernel
{
  /// <summary>
  /// The COM controls of the dialogs of ATS48PlusDtmKernel's panel map that show a registered panel:
  /// each has the GUID and ProgId the kernel gives for its panel id, and shows that panel.
  /// </summary>
  [Guid("47D8D40D-78C2-423E-8EEF-28C29DFB525E")]
  [ProgId("ATS480.ExecuteFactorySettingsId.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusExecuteFactorySettingsHMIActiveX : HMIActiveX
  {
  }

  [Guid("26DE0C5D-06A4-43BC-9ECF-7E44176FE802")]
  [ProgId("ATS480.AlarmGroupSettingsDialogBox.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusAlarmGroupSettingsHMIActiveX : HMIActiveX
  {
  }

  [Guid("9149872D-01FF-40C2-A2E2-2F744B1D8B28")]
  [ProgId("ATS480.EditTopologyDialog.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusEditTopologyDialogHMIActiveX : HMIActiveX
  {
  }

  [Guid("942C660D-04F7-48F1-B35D-C2BD0CF2241E")]
  [ProgId("ATS480.LocalStopWarningScreen.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusLocalStopWarningScreenHMIActiveX : HMIActiveX
  {
  }

  [Guid("1258A3DE-3D70-4CDC-815D-8106CDB218AE")]
  [ProgId("ATS480.ControlPanelDisableDangerScreen.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusControlPanelDisableDangerScreenHMIActiveX : HMIActiveX
  {
  }

  [Guid("CB9063CB-6098-4F47-A3D2-0ABAAA0E97EE")]
  [ProgId("ATS480.LocalForcingWarningScreen.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusLocalForcingWarningScreenHMIActiveX : HMIActiveX
  {
  }

  [Guid("F4FACB6B-5EE4-440B-85A7-FE018DC55AEE")]
  [ProgId("ATS480.CALLoginDialog.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusCALLoginDialogHMIActiveX : HMIActiveX
  {
  }

  [Guid("BB116B8F-FEAD-4E48-858E-F51C6797C9B4")]
  [ProgId("ATS480.CALLoginCancelDialog.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusCALLoginCancelDialogHMIActiveX : HMIActiveX
  {
  }

  [Guid("72993B95-F0BF-4F69-ACB9-478312B6C0E7")]
  [ProgId("ATS480.CALModifyPasswordDialog.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusCALModifyPasswordDialogHMIActiveX : HMIActiveX
  {
  }

  [Guid("034937D3-C75D-4480-B6F8-CD8E8F5BCEED")]
  [ProgId("ATS480.CALPasswordChangeConfirmationDialog.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusCALPasswordChangeConfirmationDialogHMIActiveX : HMIActiveX
  {
  }

  [Guid("EC2E8551-6333-462B-892D-7E9A174D4379")]
  [ProgId("ATS480.CALPasswordResetConfirmDialog.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusCALPasswordResetConfirmDialogHMIActiveX : HMIActiveX
  {
  }

  [Guid("D782A9CF-D517-438D-97BB-B4F911D76B76")]
  [ProgId("ATS480.CALPolicyUpdatePwdResetConfirmDialog.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusCALPolicyUpdatePwdResetConfirmDialogHMIActiveX : HMIActiveX
  {
  }

  [Guid("34ABD55A-6688-45AE-81F0-5070678E439C")]
  [ProgId("ATS480.CALPasswordDoItLaterSafetyDialog.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusCALPasswordDoItLaterSafetyDialogHMIActiveX : HMIActiveX
  {
  }

  [Guid("5DF48179-9315-4351-A2E5-8395FC91C0AC")]
  [ProgId("ATS480.CALPasswordAccessMgmtSafetyScreenDialog.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusCALPasswordAccessMgmtSafetyScreenDialogHMIActiveX : HMIActiveX
  {
  }

  [Guid("E7BB8680-FD8A-407C-8FF1-E131376E8834")]
  [ProgId("ATS480.CALProfinetChannelPolicyChangeDialog.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusCALProfinetChannelPolicyChangeDialogHMIActiveX : HMIActiveX
  {
  }

  [Guid("E700B0FB-B40A-493F-9CBD-3D9030253E8D")]
  [ProgId("ATS480.CALConnectionNotAllowedDialog.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusCALConnectionNotAllowedDialogHMIActiveX : HMIActiveX
  {
  }

  [Guid("DA4D0D06-23A0-4EBD-9F58-942352A5EE2B")]
  [ProgId("ATS480.Ats48PlusCompareResult.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusCompareResultHMIActiveX : HMIActiveX
  {
  }

  [Guid("2A433936-AA9F-4D1D-96D2-72C959C12C44")]
  [ProgId("ATS480.DeviceConversionSummaryDialog.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusDeviceConversionSummaryDialogHMIActiveX : HMIActiveX
  {
  }

  [Guid("FC0E9FA2-FF95-41D1-A62F-F5DBBD821428")]
  [ProgId("ATS480.ModifyTopologyMismatch.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusModifyTopologyMismatchHMIActiveX : HMIActiveX
  {
  }

  [Guid("31898732-4024-4D01-8B65-E6627AA63B3A")]
  [ProgId("ATS480.ModifyTopologySafetyDialogBox.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusModifyTopologySafetyDialogBoxHMIActiveX : HMIActiveX
  {
  }

  [Guid("4D6A4113-92BA-41A2-A197-94EC1AB2A543")]
  [ProgId("ATS480.DriveInFaultAskToContinueDialogBox.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusDriveInFaultAskToContinueDialogBoxHMIActiveX : HMIActiveX
  {
  }

  [Guid("0E5784CB-8C62-4FCD-93E1-3D14273F794E")]
  [ProgId("ATS480.IdentifyInformation.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusIdentifyInformationHMIActiveX : HMIActiveX
  {
  }

  [Guid("BFE34398-3CF8-4DD0-93D5-10A8DF71424C")]
  [ProgId("ATS480.IOScanParamSelectionDialog.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusIOScanParamSelectionDialogHMIActiveX : HMIActiveX
  {
  }

  [Guid("1F8A516C-FCCE-4731-B348-1D707C887042")]
  [ProgId("ATS480.IOScanParamSelectionModifyDialog.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusIOScanParamSelectionModifyDialogHMIActiveX : HMIActiveX
  {
  }

  [Guid("196DA368-4E13-47C3-ABA9-72D6A777167B")]
  [ProgId("ATS480.PSParameterSelectionDialogExtendedId.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusPSParameterSelectionDialogExtendedHMIActiveX : HMIActiveX
  {
  }

  [Guid("EC7141E1-4668-401B-B629-E322702D1C24")]
  [ProgId("ATS480.SafetyWarningDialogId.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusSafetyWarningDialogHMIActiveX : HMIActiveX
  {
  }

  [Guid("6E39A251-5FDC-49D1-A8C0-626D4A0C98AD")]
  [ProgId("ATS480.FirstActivationDangerScreen.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusFirstActivationDangerScreenHMIActiveX : HMIActiveX
  {
  }

  [Guid("207C76F1-B38F-4104-B80A-5B8B6BC456E8")]
  [ProgId("ATS480.CommandFirstActivationDangerScreen.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusCommandFirstActivationDangerScreenHMIActiveX : HMIActiveX
  {
  }

  [Guid("6B0F2C1E-5A7D-4E83-9C41-2D8E7F3A1B95")]
  [ProgId("ATS480.UnitCustomizationDialogBox.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusUnitCustomizationDialogBoxHMIActiveX : HMIActiveX
  {
  }

  [Guid("03C72950-C3B1-407E-9274-5628A0F81218")]
  [ProgId("ATS480.SaveConfigurationScreen.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusSaveConfigurationScreenHMIActiveX : HMIActiveX
  {
  }

  [Guid("F8D4BC82-3952-4948-912D-9DE8486AB71F")]
  [ProgId("ATS480.RestoreConfigurationScreen.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusRestoreConfigurationScreenHMIActiveX : HMIActiveX
  {
  }

  [Guid("A1763EBB-35BF-4BCE-AE52-EE39D0754305")]
  [ProgId("ATS480.ConfigurationConfirmationBox.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusConfigurationConfirmationBoxHMIActiveX : HMIActiveX
  {
  }

  [Guid("EB527697-2CF7-4C6F-B97A-C001D41EB5DC")]
  [ProgId("ATS480.FileDialog.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusFileDialogHMIActiveX : HMIActiveX
  {
  }

  [Guid("9EC4C817-39E8-403B-8033-B2E8858F7E7C")]
  [ProgId("ATS480.RestartDeviceWarningDialog.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusRestartDeviceWarningDialogHMIActiveX : HMIActiveX
  {
  }
}
