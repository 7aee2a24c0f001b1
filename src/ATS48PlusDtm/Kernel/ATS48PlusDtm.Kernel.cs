/*
 * Supplies the ATS480 device kernel, a COM-visible DtmWrapper subclass that tells its base which
 * ActiveX control to use for the whole device and for each named panel, plus the key for its
 * properties cache and its archive list. The constructor fills one dictionary from panel id to a
 * ProgId/GUID pair, and the map is only read after that. The two per-panel getters look up that
 * map and fall back to the device-wide ProgId and GUID. Those fallback values name
 * ATS48PlusHMIActiveX, the empty HMIActiveX subclass declared at the end of the file.
 */
using System;
using System.Collections.Generic;
using TechnologicalKernel.DtmCore;
using System.Runtime.InteropServices;
using TechnologicalKernel.Functions;

namespace ATS48PlusDtm.Kernel
{
  /// <summary>
  /// ATS480's DtmWrapper implementation.
  /// </summary>
  [Guid("F5E7885A-947F-4052-AE05-D60C3C4B28E3")]
  [ProgId("ATS480")]
  [ComVisible(true)]
  public class ATS48PlusDtmKernel : DtmWrapper
  {
    /// <summary>
    /// Map between Panel prog Ids and their corresponding guids.
    /// </summary>
    readonly Dictionary<string, PanelProgGuid> panelProgIdGuid = new Dictionary<string, PanelProgGuid>();

    /// <summary>
    /// Default constructor.
    /// </summary>
    public ATS48PlusDtmKernel()
    {
      // Entries are stored through the indexer, not Add, so a repeated key overwrites the earlier
      // pair instead of throwing, and the last assignment for a key is the one lookups see. Keys
      // use the default ordinal, case-sensitive string comparer, so a panel id must match exactly,
      // for example "HelpDocument" and not "helpdocument".
      panelProgIdGuid["TopologyConversionDialog"] = new PanelProgGuid { ProgId = "ATS480.TopologyConversionDialog.ActiveX", Guid = "4B4BDBF6-CD98-44D6-9133-B8AB6DF873E7" };
      panelProgIdGuid["ExecuteFactorySettingsId"] = new PanelProgGuid { ProgId = "ATS480.ExecuteFactorySettingsId.ActiveX", Guid = "47D8D40D-78C2-423E-8EEF-28C29DFB525E" };
      panelProgIdGuid["SafetyScreenId"] = new PanelProgGuid { ProgId = "ATS480.SafetyScreenId.ActiveX", Guid = "F567CB62-D6BA-459F-B208-760B191DA732" };
      panelProgIdGuid["SafetyWarningDialogId"] = new PanelProgGuid { ProgId = "ATS480.SafetyWarningDialogId.ActiveX", Guid = "EC7141E1-4668-401B-B629-E322702D1C24" };
      panelProgIdGuid["OpenFileDialog"] = new PanelProgGuid { ProgId = "ATS480.FileDialog.ActiveX", Guid = "EB527697-2CF7-4C6F-B97A-C001D41EB5DC" };
      // This entry and the OpenFileDialog entry above hold the same ProgId and GUID, so both panel
      // ids resolve to one control.
      panelProgIdGuid["SaveFileDialog"] = new PanelProgGuid { ProgId = "ATS480.FileDialog.ActiveX", Guid = "EB527697-2CF7-4C6F-B97A-C001D41EB5DC" };
      panelProgIdGuid["OperateParamSelectionDialog"] = new PanelProgGuid { ProgId = "ATS480.OperateParamSelectionDialog.ActiveX", Guid = "A3DCFB88-D043-4E45-A240-058C8ED25E00" };
      panelProgIdGuid["SafetyPopup.FirstActivationDangerScreen"] = new PanelProgGuid { ProgId = "ATS480.FirstActivationDangerScreen.ActiveX", Guid = "6E39A251-5FDC-49D1-A8C0-626D4A0C98AD" };
      panelProgIdGuid["DeviceView.CommandPanel.ControlPanelDisableDangerScreen"] = new PanelProgGuid { ProgId = "ATS480.ControlPanelDisableDangerScreen.ActiveX", Guid = "1258A3DE-3D70-4CDC-815D-8106CDB218AE" };
      panelProgIdGuid["UpwardCompatibility"] = new PanelProgGuid { ProgId = "ATS480.UpwardCompatibility.ActiveX", Guid = "44B1BAE6-8A18-4B87-80FE-730675A9362F" };
      panelProgIdGuid["ModifyTopologyMismatch"] = new PanelProgGuid { ProgId = "ATS480.ModifyTopologyMismatch.ActiveX", Guid = "FC0E9FA2-FF95-41D1-A62F-F5DBBD821428" };
      panelProgIdGuid["ModifyTopologySafetyDialogBox"] = new PanelProgGuid { ProgId = "ATS480.ModifyTopologySafetyDialogBox.ActiveX", Guid = "31898732-4024-4D01-8B65-E6627AA63B3A" };
      // The ProgId is not always built as "ATS480." plus the key plus ".ActiveX": here the key is
      // ModifiedParameterDialog but the ProgId says ModifiedParametersDialog. Callers must pass
      // the key, not a name taken from the ProgId.
      panelProgIdGuid["ModifiedParameterDialog"] = new PanelProgGuid { ProgId = "ATS480.ModifiedParametersDialog.ActiveX", Guid = "7712346F-DF7B-42F0-B5C2-1F0085813A51" };
      panelProgIdGuid["DriveInFaultAskToContinueDialogBox"] = new PanelProgGuid { ProgId = "ATS480.DriveInFaultAskToContinueDialogBox.ActiveX", Guid = "4D6A4113-92BA-41A2-A197-94EC1AB2A543" };
      panelProgIdGuid["EnterPasswordForFCS"] = new PanelProgGuid { ProgId = "ATS480.EnterPasswordForFCS.ActiveX", Guid = "D071E8D9-EFD8-4497-A028-044BEAD992DE" };
      panelProgIdGuid["AddressMismatchWarningDialog"] = new PanelProgGuid { ProgId = "ATS480.AddressMismatchWarningDialog.ActiveX", Guid = "2EACC9B8-E67D-414B-86BA-00404ED35416" };
      panelProgIdGuid["TransferInterruptionDangerScreen"] = new PanelProgGuid { ProgId = "ATS480.TransferInterruptionDangerScreen.ActiveX", Guid = "5FA88888-22B2-42B5-B138-E9FC03532E76" };
      panelProgIdGuid["TransferInterruptionDangerScreen"] = new PanelProgGuid { ProgId = "ATS480.TransferInterruptionDangerScreen.ActiveX", Guid = "5FA88888-22B2-42B5-B138-E9FC03532E76" };
      panelProgIdGuid["CompatConfirmDialogBox"] = new PanelProgGuid { ProgId = "ATS480.CompatConfirmDialogBox.ActiveX", Guid = "AFC9754D-BDB9-47AD-9E37-8FB01370AF67" };
      panelProgIdGuid["UploadEthernetWarningDialog"] = new PanelProgGuid { ProgId = "ATS480.UploadEthernetWarningDialog.ActiveX", Guid = "D84B65FA-5988-4D38-A689-09454CC9565D" };
      panelProgIdGuid["DownloadEthernetWarningDialog"] = new PanelProgGuid { ProgId = "ATS480.DownloadEthernetWarningDialog.ActiveX", Guid = "BBB9E94E-DFF2-4BA2-9B78-E9010319AF2F" };
      panelProgIdGuid["InconsistentTopology"] = new PanelProgGuid { ProgId = "ATS480.InconsistentTopology.ActiveX", Guid = "3BA28CF1-2BB4-4255-90BE-8DF7AB1B8896" };
      panelProgIdGuid["EditTopologyDialog"] = new PanelProgGuid { ProgId = "ATS480.EditTopologyDialog.ActiveX", Guid = "9149872D-01FF-40C2-A2E2-2F744B1D8B28" };
      panelProgIdGuid["IOScanParamSelectionDialog"] = new PanelProgGuid { ProgId = "ATS480.IOScanParamSelectionDialog.ActiveX", Guid = "BFE34398-3CF8-4DD0-93D5-10A8DF71424C" };
      panelProgIdGuid["IOScanParamSelectionModifyDialog"] = new PanelProgGuid { ProgId = "ATS480.IOScanParamSelectionModifyDialog.ActiveX", Guid = "1F8A516C-FCCE-4731-B348-1D707C887042" };
      panelProgIdGuid["PSParameterSelectionDialogExtendedId"] = new PanelProgGuid { ProgId = "ATS480.PSParameterSelectionDialogExtendedId.ActiveX", Guid = "196DA368-4E13-47C3-ABA9-72D6A777167B" };
      panelProgIdGuid["CALConnectionNotAllowedDialog"] = new PanelProgGuid { ProgId = "ATS480.CALConnectionNotAllowedDialog.ActiveX", Guid = "E700B0FB-B40A-493F-9CBD-3D9030253E8D" };
      panelProgIdGuid["CALLoginCancelDialog"] = new PanelProgGuid { ProgId = "ATS480.CALLoginCancelDialog.ActiveX", Guid = "BB116B8F-FEAD-4E48-858E-F51C6797C9B4" };
      panelProgIdGuid["CALLoginDialog"] = new PanelProgGuid { ProgId = "ATS480.CALLoginDialog.ActiveX", Guid = "F4FACB6B-5EE4-440B-85A7-FE018DC55AEE" };
      panelProgIdGuid["CALModifyPasswordDialog"] = new PanelProgGuid { ProgId = "ATS480.CALModifyPasswordDialog.ActiveX", Guid = "72993B95-F0BF-4F69-ACB9-478312B6C0E7" };
      panelProgIdGuid["CALPasswordAccessMgmtSafetyScreenDialog"] = new PanelProgGuid { ProgId = "ATS480.CALPasswordAccessMgmtSafetyScreenDialog.ActiveX", Guid = "5DF48179-9315-4351-A2E5-8395FC91C0AC" };
      panelProgIdGuid["CALPasswordChangeConfirmationDialog"] = new PanelProgGuid { ProgId = "ATS480.CALPasswordChangeConfirmationDialog.ActiveX", Guid = "034937D3-C75D-4480-B6F8-CD8E8F5BCEED" };
      panelProgIdGuid["CALPasswordResetConfirmDialog"] = new PanelProgGuid { ProgId = "ATS480.CALPasswordResetConfirmDialog.ActiveX", Guid = "B196A555-0A5F-4C4F-9EAB-859A4F3DED45" };
      panelProgIdGuid["CALPasswordDoItLaterSafetyDialog"] = new PanelProgGuid { ProgId = "ATS480.CALPasswordDoItLaterSafetyDialog.ActiveX", Guid = "34ABD55A-6688-45AE-81F0-5070678E439C" };
      // This key was already set a few lines earlier with a different GUID. Because the indexer
      // overwrites, lookups for CALPasswordResetConfirmDialog return the EC2E8551 GUID set here.
      panelProgIdGuid["CALPasswordResetConfirmDialog"] = new PanelProgGuid { ProgId = "ATS480.CALPasswordResetConfirmDialog.ActiveX", Guid = "EC2E8551-6333-462B-892D-7E9A174D4379" };
      panelProgIdGuid["CALPolicyUpdatePwdResetConfirmDialog"] = new PanelProgGuid { ProgId = "ATS480.CALPolicyUpdatePwdResetConfirmDialog.ActiveX", Guid = "D782A9CF-D517-438D-97BB-B4F911D76B76" };
      panelProgIdGuid["CALProfinetChannelPolicyChangeDialog"] = new PanelProgGuid { ProgId = "ATS480.CALProfinetChannelPolicyChangeDialog.ActiveX", Guid = "E7BB8680-FD8A-407C-8FF1-E131376E8834" };
      panelProgIdGuid["RestartDeviceWarningDialog"] = new PanelProgGuid { ProgId = "ATS480.RestartDeviceWarningDialog.ActiveX", Guid = "9EC4C817-39E8-403B-8033-B2E8858F7E7C" };
      panelProgIdGuid["AlarmGroupSettingsDialogBox"] = new PanelProgGuid { ProgId = "ATS480.AlarmGroupSettingsDialogBox.ActiveX", Guid = "26DE0C5D-06A4-43BC-9ECF-7E44176FE802" };
      // Keys may contain dots, as in this DeviceView.CommandPanel path. The dictionary treats the
      // whole string as one opaque key, with no splitting or prefix matching.
      panelProgIdGuid["DeviceView.CommandPanel.FirstActivationDangerScreen"] = new PanelProgGuid { ProgId = "ATS480.CommandFirstActivationDangerScreen.ActiveX", Guid = "207C76F1-B38F-4104-B80A-5B8B6BC456E8" };
      panelProgIdGuid["DeviceView.CommandPanel.LocalForcingWarningScreen"] = new PanelProgGuid { ProgId = "ATS480.LocalForcingWarningScreen.ActiveX", Guid = "CB9063CB-6098-4F47-A3D2-0ABAAA0E97EE" };
      panelProgIdGuid["DeviceView.CommandPanel.LocalStopWarningScreen"] = new PanelProgGuid { ProgId = "ATS480.LocalStopWarningScreen.ActiveX", Guid = "942C660D-04F7-48F1-B35D-C2BD0CF2241E" };
      panelProgIdGuid["CommandActiveUnauthorizedMessageBox"] = new PanelProgGuid { ProgId = "ATS480.CommandActiveUnauthorizedMessageBox.ActiveX", Guid = "27CFA4FA-6048-4595-A02F-599717CB0CCB" };
      panelProgIdGuid["DeviceConversionSummaryDialog"] = new PanelProgGuid { ProgId = "ATS480.DeviceConversionSummaryDialog.ActiveX", Guid = "2A433936-AA9F-4D1D-96D2-72C959C12C44" };
      panelProgIdGuid["Ats48PlusCompareResult"] = new PanelProgGuid { ProgId = "ATS480.Ats48PlusCompareResult.ActiveX", Guid = "DA4D0D06-23A0-4EBD-9F58-942352A5EE2B" };
      // The key spells FPULauncherDialog while the ProgId spells FpuLauncherDialog. Lookups go by
      // the key only, so the ProgId's casing does not affect which entry is found.
      panelProgIdGuid["FPULauncherDialog"] = new PanelProgGuid { ProgId = "ATS480.FpuLauncherDialog.ActiveX", Guid = "FB99B0AD-1FFA-41A6-AF4E-C037C501F8AA" };
      panelProgIdGuid["FPUUserProfileCreation"] = new PanelProgGuid { ProgId = "ATS480.FPUUserProfileCreation.ActiveX", Guid = "FC8A65FB-9297-4090-A31A-6056ECDF0718" };
      // The key ends in "Id" but the ProgId does not. As with the other entries, only the key on
      // the left is matched against the panel id.
      panelProgIdGuid["PleaseWaitDialogBoxId"] = new PanelProgGuid { ProgId = "ATS480.PleaseWaitDialogBox.ActiveX", Guid = "96C3CA51-D476-40F8-803A-7177B5FF2208" };
      panelProgIdGuid["AdminLogSelectWindow"] = new PanelProgGuid { ProgId = "ATS480.AdminLogSelectWindow.ActiveX", Guid = "45C7B9F7-37E5-4FF4-8106-6C0450B30FAB" };
      panelProgIdGuid["DriveInCFF2FaultAskToContinueDialogBox"] = new PanelProgGuid { ProgId = "ATS480.DriveInCFF2FaultAskToContinueDialogBox.ActiveX", Guid = "25730291-D9C1-4BCF-8D99-725CE15E0AE2" };
      panelProgIdGuid["HelpDocument"] = new PanelProgGuid { ProgId = "ATS480.HelpDocument.ActiveX", Guid = "94B05049-4FBA-41C6-8A0A-1CD56FDAE881" };
      panelProgIdGuid["SaveConfigurationScreen"] = new PanelProgGuid { ProgId = "ATS480.SaveConfigurationScreen.ActiveX", Guid = "03C72950-C3B1-407E-9274-5628A0F81218" };
      panelProgIdGuid["RestoreConfigurationScreen"] = new PanelProgGuid { ProgId = "ATS480.RestoreConfigurationScreen.ActiveX", Guid = "F8D4BC82-3952-4948-912D-9DE8486AB71F" };
      panelProgIdGuid["PrintManagerScreen"] = new PanelProgGuid { ProgId = "ATS480.PrintManagerScreen.ActiveX", Guid = "DBAB6970-3F7A-4836-81E7-C72C9745B098" };
      panelProgIdGuid["ConfigurationConfirmationBox"] = new PanelProgGuid { ProgId = "ATS480.ConfigurationConfirmationBox.ActiveX", Guid = "A1763EBB-35BF-4BCE-AE52-EE39D0754305" };
      panelProgIdGuid["IdentifyInformation"] = new PanelProgGuid { ProgId = "ATS480.IdentifyInformation.ActiveX", Guid = "0E5784CB-8C62-4FCD-93E1-3D14273F794E" };
      panelProgIdGuid["SetParameterVisibilityModeDialog"] = new PanelProgGuid { ProgId = "ATS480.SetParameterVisibilityModeDialog.ActiveX", Guid = "093ABE13-53D7-41B3-97E2-16A11536C843" };
      // This is the last entry added. A panel id absent from this map is not an error: the
      // per-panel getters then return the device-wide GUID and ProgId instead.
      panelProgIdGuid["UnitCustomizationDialogBox"] = new PanelProgGuid { ProgId = "ATS480.UnitCustomizationDialogBox.ActiveX", Guid = "6B0F2C1E-5A7D-4E83-9C41-2D8E7F3A1B95" };
    }

    /// <summary>
    /// Gets the ActiveX's GUID specific for the device.
    /// </summary>
    /// <returns>Specific GUID.</returns>
    public override string GetActiveXGuid()
    {
      // This GUID is the same as the Guid attribute on ATS48PlusHMIActiveX at the end of this
      // file, so the device-level control is that class. If one value changes, the other must
      // change with it, or the fallback GUID would name no class here.
      return "D9A37CB7-B208-4002-82C2-D70E5BEDB440";
    }

    /// <summary>
    /// Returns the ActiveX Guid specific for each panel.
    /// </summary>
    /// <param name="panelId">Panel's Id.</param>
    /// <returns>The corresponding Guid for the panel according to the Panel Id.</returns>
    public override string GetActiveXGuidForPanel(string panelId)
    {
      // If the id is not in the map, the method falls back to the device GUID. For example,
      // "HelpDocument" returns "94B05049-4FBA-41C6-8A0A-1CD56FDAE881", while an unknown id such as
      // "Foo" returns "D9A37CB7-B208-4002-82C2-D70E5BEDB440". A null panelId makes ContainsKey
      // throw ArgumentNullException rather than fall back.
      return !panelProgIdGuid.ContainsKey(panelId) ? GetActiveXGuid() : panelProgIdGuid[panelId].Guid;
    }

    /// <summary>
    /// Gets the ActiveX's ProgId specific for the device.
    /// </summary>
    /// <returns>Specific ProgId.</returns>
    public override string GetActiveXProgId()
    {
      // This matches the ProgId attribute on ATS48PlusHMIActiveX below. It is also the fallback
      // the per-panel ProgId getter uses for ids that are not in the map.
      return "ATS480.ActiveX";
    }

    /// <summary>
    /// Returns the ActiveX prog Id specific for each panel.
    /// </summary>
    /// <param name="panelId">Panel's Id.</param>
    /// <returns>The corresponding prog Id for the panel according to the Panel Id.</returns>
    public override string GetActiveXProgIdForPanel(string panelId)
    {
      // This mirrors the GUID lookup, so for any given id both getters pick from the same entry.
      // For example, "SaveFileDialog" gives "ATS480.FileDialog.ActiveX", and an unmapped id gives
      // "ATS480.ActiveX". A null id throws here as well.
      return !panelProgIdGuid.ContainsKey(panelId) ? GetActiveXProgId() : panelProgIdGuid[panelId].ProgId;
    }

    /// <summary>
    /// Gets the properties cache key used to save and restore the kernel's state.
    /// </summary>
    /// <returns>A key that identifies the string within the properties cache.</returns>
    protected override string GetAppId()
    {
      // This returns the same "ATS480" string used in the kernel's ProgId attribute and as the
      // last element of the archive list.
      return "ATS480";
    }

    /// <summary>
    /// Gets a list with every archive that should be saved along with the DTM.
    /// </summary>
    /// <returns>List (zero based) of archive names to save.</returns>
    protected override object[] GetArchiveList()
    {
      // The array mixes types: a boolean, a string, a boolean, then a string. Positions matter, so
      // entries must keep this order and type at each index. The final "ATS480" equals the value
      // GetAppId returns.
      return new object[] { true, "data.zip", false, "ATS480" };
    }
  }

  /// <summary>
  /// Represents a panel's progId and guid.
  /// </summary>
  class PanelProgGuid
  {
    /// <summary>
    /// Gets or Sets panel's progId.
    /// </summary>
    public string ProgId { get; set; }

    /// <summary>
    /// Gets or Sets panel's guid.
    /// </summary>
    public string Guid { get; set; }
  }

  /// <summary>
  /// Helper class to allow communication between HMI scripts and C# code. This class is exposed via ActiveX.
  /// </summary>
  [Guid("D9A37CB7-B208-4002-82C2-D70E5BEDB440")]
  [ProgId("ATS480.ActiveX")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  public class ATS48PlusHMIActiveX : HMIActiveX
  {
  }
}
