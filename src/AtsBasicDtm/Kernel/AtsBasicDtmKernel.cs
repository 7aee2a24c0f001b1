/*
 * Supplies the ATS430 identity to the DtmWrapper base: a fixed COM Guid, ProgId and application
 * id, plus a table that maps each panel id to the ActiveX control hosting it, with the default
 * control returned for any id not in the table. GetArchiveList builds the archive descriptor,
 * whose last entry is an integrity check. The key file next to the assembly is decrypted through
 * CertificatePersistenceManager, data.zip in the same folder is hashed with GenerateHashKey, and
 * the two byte sequences are compared element by element. The table is filled once in the
 * constructor and only read afterwards.
 */
using DD.CertificateManager.PersistenceManagement;
using DD.CertificateManager.PersistenceManagement.Utility;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;
using TechnologicalKernel.DtmCore;
using System.Windows.Forms;
using TechnologicalKernel.Functions;

namespace AtsBasicDtm.Kernel
{
    [Guid("4ED08826-B7E7-48F6-ABA9-205819B41A41")]
    [ComVisible(true)]
    [ProgId("ATS430")]
    public class AtsBasicDtmKernel : DtmWrapper
    {

        /// <summary>
        /// Pairs the COM ProgId and Guid strings of the control for one panel; the lookup methods
        /// return both unchanged.
        /// </summary>
        private class PanelProgGuid
        {
            public string ProgId { get; set; }
            public string Guid { get; set; }
        }
        
        /// <summary>
        /// Extension appended to the derived driver name to form the key file name in
        /// DecryptDataZipBytes.
        /// </summary>
        private const string KeyFileExt = ".sek";
        /// <summary>
        /// Appended to the digit-only assembly version to build the driver name, so the key file
        /// name changes whenever the assembly version does.
        /// </summary>
        private const string DtmTypeId = "9536E1BE-216A-4BF9-96B2-730A4DBE29F5";
        /// <summary>
        /// Begins with a backslash because it is concatenated directly to the assembly's directory,
        /// which Path.GetDirectoryName returns without a trailing separator.
        /// </summary>
        private const string DataZipFolderPath = @"\data.zip";
        /// <summary>
        /// Keys are panel ids as the host passes them, compared with the default case-sensitive
        /// string comparer; a missing key falls back to the default control rather than failing.
        /// </summary>
        private readonly Dictionary<string, PanelProgGuid> panelProgIdGuid = new Dictionary<string, PanelProgGuid>();

        /// <summary>
        /// Each panel id is assigned with the indexer, so a repeated key would overwrite the
        /// earlier entry instead of throwing as Add would.
        /// </summary>
        public AtsBasicDtmKernel() : base()
        {
            panelProgIdGuid["ATS430DeviceFunctionDialogBox"] = new PanelProgGuid() { ProgId = "ATS430.ATS430DeviceFunctionDialogBox.ActiveX", Guid = "A59BEDF9-721A-4DE4-9DD5-485EA07095A3" };
            panelProgIdGuid["EditTopologyDialog"] = new PanelProgGuid() { Guid = "69FCAD16-DC0C-4997-83C7-2468A22A483E", ProgId = "ATS430.EditTopologyDialog.ActiveX" };
            panelProgIdGuid["ModifyTopologySafetyDialogBox"] = new PanelProgGuid() { Guid = "A8204FBC-5DCF-49DE-B9DE-1CCE832ABEE4", ProgId = "ATS430.ModifyTopologySafetyDialogBox.ActiveX" };
            panelProgIdGuid["SaveFileDialog"] = new PanelProgGuid() { Guid = "29F4F847-14E7-403A-BDAE-E8D59D409485", ProgId = "ATS430.FileDialog.ActiveX" };
            panelProgIdGuid["SafetyWarningDialogId"] = new PanelProgGuid() { Guid = "665F9489-8D33-41FB-8388-D95123CBA778", ProgId = "ATS430.SafetyWarningDialogId.ActiveX" };
            panelProgIdGuid["OperateParamSelectionDialog"] = new PanelProgGuid() { Guid = "B55892B2-02C1-4D5C-A18A-F4D48A99B755", ProgId = "ATS430.OperateParamSelectionDialog.ActiveX" };
            panelProgIdGuid["ExecuteFactorySettingsId"] = new PanelProgGuid() { Guid = "1ACAE683-F041-413F-AD33-0FA20E72535E", ProgId = "ATS430.ExecuteFactorySettingsId.ActiveX" };
            panelProgIdGuid["SafetyScreenId"] = new PanelProgGuid() { Guid = "7C847E52-6082-4C37-B033-3A4AE79FB465", ProgId = "ATS430.SafetyScreenId.ActiveX" };
            panelProgIdGuid["TransferInterruptionDangerScreen"] = new PanelProgGuid() { Guid = "3942A979-52AC-4B63-B44F-F20EF2A9300E", ProgId = "ATS430.TransferInterruptionDangerScreen.ActiveX" };
            panelProgIdGuid["InconsistentTopology"] = new PanelProgGuid() { Guid = "FBD4B889-2D04-44F8-92F3-E064C32F0E9A", ProgId = "ATS430.InconsistentTopology.ActiveX" };
            panelProgIdGuid["ErrorMessageDialog"] = new PanelProgGuid() { Guid = "6EFF7D45-82EA-42AB-B230-F6FACCEA5A4A", ProgId = "ATS430.ErrorMessageDialog.ActiveX" };
            panelProgIdGuid["ModifyTopologyMismatch"] = new PanelProgGuid() { Guid = "26AC820A-5398-4D09-ADD9-A8A63916CF53", ProgId = "ATS430.ModifyTopologyMismatch.ActiveX" };
            panelProgIdGuid["CompatibilityConfirmationDialogue"] = new PanelProgGuid() { Guid = "0EA13278-6D63-4330-85AE-B7897D7E8F74", ProgId = "ATS430.CompatibilityConfirmationDialogue.ActiveX" };
            panelProgIdGuid["UploadEthernetWarningDialog"] = new PanelProgGuid() { Guid = "54F641EF-5C2B-4D2C-B460-6EF8B899ADCA", ProgId = "ATS430.UploadEthernetWarningDialog.ActiveX" };
            panelProgIdGuid["SafetyPopup.FirstActivationDangerScreen"] = new PanelProgGuid() { Guid = "2E6EEB62-6611-43A4-BB85-8E3A7752567F", ProgId = "ATS430.FirstActivationDangerScreen.ActiveX" };
            panelProgIdGuid["PrintManagerScreen"] = new PanelProgGuid() { Guid = "D8F998B1-D206-4F19-A7F8-5368C709A0B3", ProgId = "ATS430.PrintManagerScreen.ActiveX" };
            panelProgIdGuid["AtsBasicCompareResult"] = new PanelProgGuid() {  Guid = "DC6BF53B-E096-477C-BBDE-69E4E73C4FCA", ProgId = "ATS430.AtsBasicCompareResult.ActiveX" };
            panelProgIdGuid["RestartDeviceWarningDialog"] = new PanelProgGuid() {  Guid = "F427AEB4-6C35-4E14-A574-B9B873B21D92", ProgId = "ATS430.RestartDeviceWarningDialog.ActiveX" };
            panelProgIdGuid["CALLoginDialog"] = new PanelProgGuid() { Guid = "51431DF3-5423-4325-BF5B-A7ECE7F1E824", ProgId = "ATS430.CALLoginDialog.ActiveX" };
            panelProgIdGuid["CALModifyPasswordDialog"] = new PanelProgGuid() { Guid = "63ECE01F-84C8-40F8-B058-8DAF4C6A6A88", ProgId = "ATS430.CALModifyPasswordDialog.ActiveX" };
            panelProgIdGuid["CALPasswordChangeConfirmationDialog"] = new PanelProgGuid() { Guid = "FC7D2846-BC02-4AAA-996E-4BFAC9E800CB", ProgId = "ATS430.CALPasswordChangeConfirmationDialog.ActiveX" };
            panelProgIdGuid["CALLoginCancelDialog"] = new PanelProgGuid() {  Guid = "AFB4CA9E-A6A8-4994-8F3B-EA1F9DC96FFF", ProgId = "ATS430.CALLoginCancelDialog.ActiveX" };
            panelProgIdGuid["CALPasswordResetConfirmDialog"] = new PanelProgGuid() { Guid = "486314C7-C5D2-46BA-AA4F-740ED2D47270", ProgId = "ATS430.CALPasswordResetConfirmDialog.ActiveX" };
            panelProgIdGuid["CALPasswordDoItLaterSafetyDialog"] = new PanelProgGuid() { Guid = "9D06A5E6-166C-4AC3-ABA3-11736570F9D6", ProgId = "ATS430.CALPasswordDoItLaterSafetyDialog.ActiveX" };
            panelProgIdGuid["CALPasswordAccessMgmtSafetyScreenDialog"] = new PanelProgGuid() {  Guid = "65CFB1D4-A579-4040-B630-98E8E8253503", ProgId = "ATS430.CALPasswordAccessMgmtSafetyScreenDialog.ActiveX" };
            panelProgIdGuid["CALPolicyUpdatePwdResetConfirmDialog"] = new PanelProgGuid() {  Guid = "5CF4BD1D-3A46-49DE-A4E6-3FB04F68B713", ProgId = "ATS430.CALPolicyUpdatePwdResetConfirmDialog.ActiveX" };
            panelProgIdGuid["CommandActiveUnauthorizedMessageBox"] = new PanelProgGuid() {  Guid = "904CB7E1-C02E-477C-AB1A-ACDF369A710F", ProgId = "ATS430.CommandActiveUnauthorizedMessageBox.ActiveX" };
            panelProgIdGuid["PleaseWaitDialogBoxId"] = new PanelProgGuid() {  Guid = "E82FC230-A78E-42F5-B702-E01C27A441AE", ProgId = "ATS430.PleaseWaitDialogBox.ActiveX" };
            panelProgIdGuid["FPUMainLauncherDialog"] = new PanelProgGuid() { Guid = "167E9F1C-6D7E-4CA4-9CE1-6E1BFF12AAD3", ProgId = "ATS430.FpuMainLauncherDialog.ActiveX" };
            panelProgIdGuid["FPULauncherDialog"] = new PanelProgGuid() { Guid = "259431DD-924F-4E3E-8188-DB2388A4C809", ProgId = "ATS430.FpuLauncherDialog.ActiveX" };
            panelProgIdGuid["FPUUserProfileCreation"] = new PanelProgGuid() { Guid = "7FA6532D-69B5-4492-B5AD-6B4FA2EB738C", ProgId = "ATS430.FPUUserProfileCreation.ActiveX" };
            // OpenFileDialog reuses the same Guid and ProgId as SaveFileDialog, so both panel ids
            // are served by one control.
            panelProgIdGuid["OpenFileDialog"] = new PanelProgGuid() { Guid = "29F4F847-14E7-403A-BDAE-E8D59D409485", ProgId = "ATS430.FileDialog.ActiveX" };
            panelProgIdGuid["AlarmGroupSettingsDialogBox"] = new PanelProgGuid() {  Guid = "BAE653FB-4B88-4CB0-ACAD-F9664FCA4001", ProgId = "ATS430.AlarmGroupSettingsDialogBox.ActiveX" };
            panelProgIdGuid["CreateUserDialog"] = new PanelProgGuid() {  Guid = "895F70EF-8109-4D85-BA6B-A314EE3E0F44", ProgId = "ATS430.CreateUserDialog.ActiveX" };
            panelProgIdGuid["UpdateUserDialog"] = new PanelProgGuid() {  Guid = "23544C01-4D1F-4B70-9BFD-7053467F2CCA", ProgId = "ATS430.UpdateUserDialog.ActiveX" };
            panelProgIdGuid["DeviceView.CommandPanel.ControlPanelDisableDangerScreen"] = new PanelProgGuid() { Guid = "0E4549F2-62D2-4E88-8E0D-1F648BA450C4", ProgId = "ATS430.ControlPanelDisableDangerScreen.ActiveX" };
            panelProgIdGuid["DriveInFaultAskToContinueDialogBox"] = new PanelProgGuid() { Guid = "661514BF-AD2C-4D26-9F5E-5D94CAEBF17C", ProgId = "ATS430.DriveInFaultAskToContinueDialogBox.ActiveX" };
            panelProgIdGuid["ChangeUserPasswordDialog"] = new PanelProgGuid() { Guid = "B71FC5CC-66C3-458B-B6F6-1133D69010F7", ProgId = "ATS430.ChangeUserPasswordDialog.ActiveX" };
            panelProgIdGuid["SaveConfigurationScreen"] = new PanelProgGuid() { Guid = "DDE0F637-C3B5-4C63-8285-F6F38C152277" , ProgId = "ATS430.SaveConfigurationScreen.ActiveX" };
            panelProgIdGuid["ConfigurationConfirmationBox"] = new PanelProgGuid() {  Guid = "89E813B0-F235-4E3A-BFEA-DFDF0F1DBFDF", ProgId = "ATS430.ConfigurationConfirmationBox.ActiveX" };
            panelProgIdGuid["RestoreConfigurationScreen"] = new PanelProgGuid() { Guid = "33DFBC63-858F-4977-92CF-D0FF74520CE0", ProgId = "ATS430.RestoreConfigurationScreen.ActiveX" };
            panelProgIdGuid["IdentifyInformation"] = new PanelProgGuid() {  Guid = "B2BE6303-B8BB-46A2-BF89-5B1F5BA530D4", ProgId = "ATS430.IdentifyInformation.ActiveX" };
            // ChangePinDialog and the SetPinDialog entry below share one control in the same way.
            panelProgIdGuid["ChangePinDialog"] = new PanelProgGuid() {  Guid = "9E618B56-A21B-4B85-8B8B-66C39C435541", ProgId = "ATS430.PinManagementDialog.ActiveX" };
            panelProgIdGuid["SetPinDialog"] = new PanelProgGuid() {  Guid = "9E618B56-A21B-4B85-8B8B-66C39C435541", ProgId = "ATS430.PinManagementDialog.ActiveX" };
            panelProgIdGuid["DeviceView.CommandPanel.LocalStopWarningScreen"] = new PanelProgGuid() {  Guid = "B93F4971-86AE-4BF5-AB9A-B0AFAEA4B504", ProgId = "ATS430.LocalStopWarningScreen.ActiveX" };
            panelProgIdGuid["DeviceView.CommandPanel.LocalForcingWarningScreen"] = new PanelProgGuid() {  Guid = "46422C33-2B35-402B-ABC9-FAACADAB4841", ProgId = "ATS430.LocalForcingWarningScreen.ActiveX" };
            panelProgIdGuid["SessionTimeOutResetNotificationView"] = new PanelProgGuid() { Guid = "48924631-E958-4678-93CE-CAF2AD6299B6",  ProgId = "ATS430.SessionTimeOutResetNotificationView.ActiveX" };
            panelProgIdGuid["DiagnosticServicesPasswordDialogBox"] = new PanelProgGuid() { Guid = "33DE74D2-6593-4D26-825E-3FC515586B30", ProgId = "ATS430.DiagnosticServicesPasswordDialogBox.ActiveX" };
            panelProgIdGuid["ServicePasswordRequest"] = new PanelProgGuid() { Guid = "128C0566-6E74-4575-8176-F2EAF0D5D103", ProgId = "ATS430.ServicePasswordRequest.ActiveX" };
            panelProgIdGuid["PriviewOfSafetyBannerView"] = new PanelProgGuid() { Guid = "5CAF82A0-594B-4700-A54D-90660EADD1D1", ProgId = "ATS430.PriviewOfSafetyBannerView.ActiveX" };
            panelProgIdGuid["SetParameterVisibilityModeDialog"] = new PanelProgGuid() { Guid = "3F690755-2F72-4202-90C0-1797BDFD031E", ProgId = "ATS430.SetParameterVisibilityModeDialog.ActiveX" };
            panelProgIdGuid["DeviceFirmwareCompatibilityInfomation"] = new PanelProgGuid() { Guid = "924F9B16-F107-491B-B81F-AB622D48A4AF", ProgId = "ATS430.DeviceFirmwareCompatibilityInfomation.ActiveX" };
        }
        /// <summary>
        /// Matches the Guid attribute on Ats430HMIActiveX, the control used for any panel absent
        /// from the table.
        /// </summary>
        public override string GetActiveXGuid()
        {
            return "E5740B0B-AE04-43CA-9BDE-30AAE1D93E16";
        }
        
        public override string GetActiveXProgId()
        {
            return "ATS430.ActiveX";            
        }
        
        /// <summary>
        /// The same text appears as an entry in the array built by GetArchiveList.
        /// </summary>
        protected override string GetAppId()
        {
            return "ATS430";
        }

        /// <summary>
        /// Uses ContainsKey and then the indexer. For example, 'SetPinDialog' yields the
        /// PinManagementDialog Guid, while an id not in the table yields the default control's
        /// Guid. A null panelId makes ContainsKey throw ArgumentNullException.
        /// </summary>
        public override string GetActiveXGuidForPanel(string panelId)
        {
            if (!panelProgIdGuid.ContainsKey(panelId))
            {
                return GetActiveXGuid();
            }
            return panelProgIdGuid[panelId].Guid;
        }

        /// <summary>
        /// Mirrors GetActiveXGuidForPanel, so the Guid and ProgId returned for one panel id always
        /// name the same control.
        /// </summary>
        public override string GetActiveXProgIdForPanel(string panelId)
        {
            if (!panelProgIdGuid.ContainsKey(panelId))
            {
                return GetActiveXProgId();
            }
            return panelProgIdGuid[panelId].ProgId;
        }

        /// <summary>
        /// The array is rebuilt on every call, so the key file is decrypted and data.zip is hashed
        /// again each time the list is requested. The final entry is true only when the decrypted
        /// key bytes equal the data.zip hash exactly. It is false whenever the two differ in any
        /// byte or in length, or when either helper returns null.
        /// </summary>
        protected override object[] GetArchiveList()
        {
            return new object[5]
            {
                true,
                @"data.zip",
                true,
                @"ATS430",
                SequenceEqual(DecryptDataZipBytes(), ExtractDataZipCheckSum(), null)
            };
        }

        /// <summary>
        /// Builds the driver name from the executing assembly's version with its dots removed, so a
        /// version a.b.c.d becomes the digits of a, b, c and d run together, followed by DtmTypeId
        /// and "_D". The key file is that name plus ".sek" in the assembly's folder. Initialize is
        /// given the same driver name and folder before DecryptKeyFile reads the file.
        /// </summary>
        private byte[] DecryptDataZipBytes()
        {
            string dtmName = Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace(".", "") + DtmTypeId;
            CertificatePersistenceManager certificatePersistenceManager = new CertificatePersistenceManager();
            var folderPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string driverName = string.Format("{0}{1}", dtmName, "_D");
            string keyFileName = string.Format("{0}{1}{2}{3}", folderPath, @"\", driverName, KeyFileExt);
            certificatePersistenceManager?.Initialize(driverName, folderPath);
            return certificatePersistenceManager.DecryptKeyFile(keyFileName);
        }

        private byte[] ExtractDataZipCheckSum()
        {
            // Hashes the archive at the assembly folder followed by \data.zip; GetArchiveList
            // compares the resulting bytes with the decrypted key file.
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + DataZipFolderPath;
            GenerateHashKey generateHashKey = new GenerateHashKey();
            return generateHashKey.CreateHashKey(path);
        }

        /// <summary>
        /// Compares two byte sequences in order. It returns false if either is null and true for
        /// two empty sequences; otherwise it returns true only when both have the same length and
        /// every pair of bytes matches under the comparer.
        /// </summary>
        private bool SequenceEqual(
        IEnumerable<byte> first,
        IEnumerable<byte> second,
        IEqualityComparer<byte> comparer)
        {
            bool areEqual = false;
            // A null comparer falls back to default byte equality, which is how GetArchiveList
            // calls it.
            if (comparer == null)
                comparer = EqualityComparer<byte>.Default;
            if (first != null && second != null)
            {
                using (IEnumerator<byte> firstEnumerator = first.GetEnumerator())
                {
                    using (IEnumerator<byte> secondEnumerator = second.GetEnumerator())
                    {
                        // Starts as true and is cleared on the first mismatch or when the second
                        // sequence runs out first.
                        areEqual = true;
                        while (firstEnumerator.MoveNext())
                        {
                            // Example: with first {1,2,3} and second {1,2}, MoveNext on the second
                            // enumerator fails at the third step, so the result is false without
                            // reading further.
                            if (!secondEnumerator.MoveNext() || !comparer.Equals(firstEnumerator.Current, secondEnumerator.Current))
                            {
                                areEqual = false;
                                break;
                            }
                        }
                        // After the first sequence ends, any element left in the second means it
                        // is longer; for example, {1,2} against {1,2,3} ends here with false.
                        if (areEqual)
                            areEqual = !secondEnumerator.MoveNext();
                    }
                }
            }
            // Stays false when either input was null, since the enumeration block never runs.
            return areEqual;
        }
    }
}
