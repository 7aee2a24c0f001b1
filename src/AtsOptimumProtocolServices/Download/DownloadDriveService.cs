/*
 * Implements the default "DownloadDevice" service, which writes the drive configuration.
 * BeforeExecute resets the transfer flag and progress. DoExecute verifies minizip.exe against
 * known hashes and checks firmware compatibility. DownloadToDrive then encodes the parameters,
 * writes Conf.pck into a temp folder, zips it with minizip into ConfPackage.cfg and sends it
 * through the protocol manager's "DownloadFile" service. The outcome is stored in _transferStatus,
 * and EndExecute reads it to update configuration counters, warn about signatures and notify FDT,
 * so the three phases must run in that order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using AtsOptimumParameterManager;
using AtsOptimumServicesCommon.BaseTransferService;
using ArchitectureLayer.Architecture.Attributes;
using AtsOptimumBaseProtocolService.Base;
using KernelInterfaces.Techno;
using AtsOptimumDtmChecksumManager;
using RENLAVO.FM;
using CommonDtmComponent;
using CommonDtmShared;
using RENLAVO.SysDev.Architecture;
using FMP.FileTransfert;
using RENLAVO.ProtMgr.Architecture;
using AtsOptimumProtocolServices.ServicesHandlers;
using AtsOptimumProtocolServices.Properties;

namespace AtsOptimumProtocolServices.Download
{
    [DefaultService(true)]
    public class DownloadDriveService : ConfigurationTransferAtlasService
    {
        #region Private Constants
        private const string DownloadDeviceServiceId = "DownloadDevice";
        private const string PrdConfigPackCompatCfg = "PrdConfigPackCompat.cfg";
        private const string ConfPresetIni = "ConfPreset.ini";
        private const string ManifestMf = "MANIFEST.MF";
        #endregion
            
        #region Private Variables
        private List<String> _confCommonFiles;
        /// <summary>
        /// Reset in BeforeExecute and set only at the end of DownloadToDrive. EndExecute does its
        /// post-download work only when it is true.
        /// </summary>
        private bool _transferStatus;
        private readonly AtlasParametersManagerPort _atsOptimumParameterManagerPort;
        private readonly UploadCompatibilityHandler _uploadCompatibilityHandlerObject;
        private readonly ConfigurationDataHandler _configurationDataHandler;
        #endregion

        #region Constructor
        /// <summary>
        /// The compatibility handler gets a port on the drive's parameter model, built around null
        /// when the kernel holds no such model.
        /// </summary>
        public DownloadDriveService(IDeviceBrick serviceOwner) : base(DownloadDeviceServiceId, serviceOwner)
        {
            string parameterModelId = SystemDeviceBrick.Kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel";
            ParametersManager.Architecture.ParametersManagerBrick parametersManagerBrick = SystemDeviceBrick.Kernel.ElementsProvider.ContainsElement(parameterModelId) ? SystemDeviceBrick.Kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(parameterModelId) : null;
            _atsOptimumParameterManagerPort = new AtlasParametersManagerPort(parametersManagerBrick, parametersManagerBrick);
            _uploadCompatibilityHandlerObject = new UploadCompatibilityHandler(SystemDeviceBrick, _atsOptimumParameterManagerPort);
            _configurationDataHandler = new ConfigurationDataHandler(serviceOwner);
        }
        #endregion
        #region Public Methods
        public override bool BeforeExecute()
        {
            var retVal = default(bool);
            try
            {
                // Clearing the flag first ensures that a skipped or failed download leaves
                // EndExecute inert.
                _transferStatus = false;
                UpdateProgressDocument();
                UpdateCurrentOperationLabel(Properties.Resources.DownloadingParameters);
                _confCommonFiles = new List<String>()
                {
                    "CfgCommonNotFactVar.cfg", "CfgCommonPrm.cfg", "CfgParametersProtectionVar.cfg",
                    "CfgHmiConfigurationsNameVar.cfg", "CfgBaseNotFactVar.cfg"
                };

            }
            catch (Exception ex)
            {
            }
            finally
            {
                // The base setup runs in finally, so it happens even if the local setup throws,
                // and its result becomes this method's result.
                retVal = base.BeforeExecute();
            }

            return retVal;
        }


        public override void EndExecute()
        {
            try
            {
                // Short-circuiting means the CompleteWrite counter update is attempted only when a
                // UC attribute exists and the transfer succeeded. The rest proceeds only if that
                // update returns true.
                if (CurrentUcAttribute != null && _transferStatus &&
                    CommonDtmShared.DeviceConfigurationCountersImpl.DeviceConfigStateCounterUtility.UpdateDeviceConfigCounters(
                        DeviceBrickInstance,
                        CommonDtmShared.DeviceConfigurationCountersImpl.DeviceConfigStateCounterUtility.StateOperation.CompleteWrite))
                {
                    // A null SystemDeviceBrick yields null here, which is not false, so the block
                    // is skipped. It runs only when IsPS3FDT is explicitly false.
                    if (SystemDeviceBrick?.IsPS3FDT() == false)
                    {

                            if (kernel != null && kernel.IsControlInterfacePlus)
                            {
                                // The Unity variant of the warning is chosen when the FDT
                                // identification string contains "Unity".
                                var args = GetFdtIdentification() != null && GetFdtIdentification().AsString().Contains("Unity") ? Properties.Resources.Message_Download_Warn_Signature_Update_Unity_Message : Properties.Resources.Message_Download_Warn_Signature_Update_Message;
                                (DeviceBrickInstance as DeviceBrick)?.functionManager?.DisplayMessageDialogBox(new MsgConf(MsgIco.Warning, MsgStyle.DlgHorizontal, MsgBt.Ok, Properties.Resources.Message_Title_Download_Status), new List<string>
                                {
                                    args
                                });
                            }
                            // The parameter-changed notification is sent whether or not the
                            // signature warning was shown.
                            NotifyToFdtOnParameterChanged();
                    }

                }
            }
            catch (Exception e)
            {
            }
            finally
            {
                // Base teardown runs in finally, even when the block above throws.
                base.EndExecute();
            }
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            object[] returnValue = null;
            try
            {
                    // With a null kernel, Path.Combine receives null and throws. The catch then
                    // leaves the return value null.
                    var miniZipExecutablePath = System.IO.Path.Combine(kernel?.GetFullAbsoluteBinPath(string.Empty), "minizip.exe");
                    if (!string.IsNullOrEmpty(miniZipExecutablePath))
                    {
                        var validateDllChecksumObject = new DllCheckSumManager.ValidateDllCheckSum();
                        // A checksum mismatch also leaves the return value null, as opposed to an
                        // array holding false.
                        if (validateDllChecksumObject.ValidateChecksum(miniZipExecutablePath, AtsOptimumDtmChecksumManager.AtsOptimumDtmChecksumManager.PossibleExeHashKeys))
                        {
                            var operationResult = false;
                            // A failed compatibility check still returns an array holding false,
                            // with the label cleared.
                            if (_uploadCompatibilityHandlerObject != null && _uploadCompatibilityHandlerObject.CheckForFirmwareCompatibility())
                            {
                                UpdateCurrentOperationLabel(Properties.Resources.DownloadingParameters);
                                operationResult = DownloadToDrive();
                            }
                            UpdateCurrentOperationLabel(string.Empty);
                            returnValue = new object[] { operationResult };

                        }
                    }
            }
            catch (Exception e)
            {

            }

            return returnValue;
        }
        #endregion

        #region Private Methods
        private void NotifyToFdtOnParameterChanged()
        {

            // The event is raised only when the parameter dataset change validates.
            if (ValidateModification(TypeOfDatasetChange.Parameter))
            {
                kernel?.ServicesManager?.NotifyEvent("OnParameterChanged", "<OnParameterChanged />");
            }
        }
        private bool DownloadToDrive()
        {
            var operationResult = false;
            // Progress is reported in four steps over the entry count. With 10 entries it reports
            // 0, then 10/2/2 = 2 after encoding, 5 after packaging and 10 after the transfer,
            // using integer division.
            ProgressValue = 1;
            var totalTaskCount = Convert.ToUInt32(DictionaryOfFileNamesAndTheirVersion.Count);
            var presentTaskCount = (uint)0;
            const int defaultNotificationCount = 2;
            NotifyProgress(Properties.Resources.Message_Download_Data, totalTaskCount, presentTaskCount);
            if (_configurationDataHandler != null)
            {
                // Replaces the inherited data dictionary, which PrepareConfPackageFile and
                // AddPckFileContents then read.
                DictionaryOfFileNameAndData = _configurationDataHandler.EncodeTheDataToDownload();
                ExecuteSecurityService("UploadSecurityServices");
                var notificationCount = totalTaskCount / (uint)defaultNotificationCount;
                notificationCount /= (uint)defaultNotificationCount;
                NotifyProgress(Properties.Resources.Message_Download_Data, totalTaskCount, notificationCount);
                var streamOfBuffer = PrepareConfPackageFile();
                presentTaskCount = totalTaskCount / (uint)defaultNotificationCount;
                NotifyProgress(Properties.Resources.Message_Download_Data, totalTaskCount, presentTaskCount);
                // A null or empty package skips the transfer and the final progress report,
                // leaving the result false.
                if (streamOfBuffer != null && streamOfBuffer.Length != 0)
                {
                    operationResult = DownloadConfPackageFile(streamOfBuffer);
                    if (operationResult)
                    {
                        // The Ethernet services are ended only after a successful transfer.
                        EndExecuteEtherNetService("EmbeddedEthernetService", null);
                        EndExecuteEtherNetService("AdvancedEthernetService", null);
                    }
                    NotifyProgress(Properties.Resources.Message_Download_Data, totalTaskCount, totalTaskCount);
                }
                _transferStatus = operationResult;
            }

            return operationResult;
        }

        /// <summary>
        /// Each package is built in its own GUID-named temp folder together with a copy of minizip.
        /// Any failure while setting up the folder, or an encoding that failed (no data), skips
        /// packaging and returns null.
        /// </summary>
        private byte[] PrepareConfPackageFile()
        {
            byte[] pck = null;
            var hasError = false;
            string miniZipExecutablePath = null;
            string confPackageParentPath = null;
            if (kernel != null && DictionaryOfFileNameAndData != null)
                try
                {
                    // A fresh GUID name keeps each run in its own folder. The delete only clears a
                    // folder that already has that name.
                    var confPackageDirectoryPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                    if (Directory.Exists(confPackageDirectoryPath))
                    {
                        Directory.Delete(confPackageDirectoryPath, true);
                    }
                    Directory.CreateDirectory(confPackageDirectoryPath);
                    confPackageParentPath = confPackageDirectoryPath;
                    // The copy of minizip placed inside the folder is the executable that
                    // GetDownloadBuffer runs.
                    miniZipExecutablePath = GetZipFilePath(confPackageDirectoryPath);
                }
                catch (Exception exp)
                {
                    hasError = true;
                }

            // Packaging proceeds only when the kernel and data existed and the folder setup did
            // not throw.
            if (!hasError && confPackageParentPath != null)
            {
                AddPckFileContents(confPackageParentPath);
                pck = GetDownloadBuffer(confPackageParentPath, miniZipExecutablePath);
            }
            return pck;
        }

        /// <summary>
        /// Runs minizip from inside the package folder with arguments built by the handler. It
        /// returns the bytes of ConfPackage.cfg only when minizip exits with code 0, and null
        /// otherwise.
        /// </summary>
        private byte[] GetDownloadBuffer(string confPackageParentPath, string miniZipExecutablePath)
        {
            byte[] pck = default(byte[]);
            bool operationResult = false;
            var confPackageFilePath = Path.Combine(confPackageParentPath, "ConfPackage.cfg");
            var processArguments = _configurationDataHandler.GetProcessArguments(confPackageFilePath, confPackageParentPath).ToString().Trim();
            var processStartInfo = new ProcessStartInfo(miniZipExecutablePath, processArguments)
            {
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                UseShellExecute = false,
                WorkingDirectory = confPackageParentPath
            };

            using (var miniZipExecutable = new Process { StartInfo = processStartInfo })
            {
                // A stale archive is deleted first, so any file read afterward comes from this
                // run.
                if (File.Exists(confPackageFilePath))
                {
                    File.Delete(confPackageFilePath);
                }

                try
                {
                    miniZipExecutable.Start();
                    miniZipExecutable.BeginErrorReadLine();
                    miniZipExecutable.BeginOutputReadLine();
                }
                catch (Exception)
                {
                }

                // Waits in 5 ms slices, with no upper limit, until minizip exits.
                while (!miniZipExecutable.HasExited)
                {
                    miniZipExecutable.WaitForExit(5);
                }

                if (miniZipExecutable.HasExited && miniZipExecutable.ExitCode == 0)
                {
                    operationResult = true;
                }
            }

            if (operationResult)
            {
                pck = File.ReadAllBytes(confPackageFilePath);
            }

            return pck;
        }

        /// <summary>
        /// Writes Conf.pck as a sequence of records, one per data entry. Each record holds a length
        /// byte, the ASCII name ending in NUL, the 4-byte size and then the data. Names
        /// PrdConfigPackCompat.cfg, ConfPreset.ini and MANIFEST.MF are also written as separate
        /// files in the folder and get a leading "/" in the record.
        /// </summary>
        private void AddPckFileContents(string confPackageParentPath)
        {
            var pckFileContent = new List<byte>();
            if (!string.IsNullOrEmpty(confPackageParentPath) && DictionaryOfFileNameAndData != null)
            {
                foreach (var keyValuePair in DictionaryOfFileNameAndData)
                {
                    var filenameStringBuilder = new StringBuilder();
                    filenameStringBuilder.Append(keyValuePair.Key);
                    switch (keyValuePair.Key)
                    {
                        case PrdConfigPackCompatCfg:
                        case ConfPresetIni:
                        case ManifestMf:
                            // The file is created with its buffer size equal to the data length.
                            using (var stream = File.Create(Path.Combine(confPackageParentPath, keyValuePair.Key), keyValuePair.Value.Length))
                            {
                                stream.Write(keyValuePair.Value, 0, keyValuePair.Value.Length);
                            }

                            filenameStringBuilder.Insert(0, "/");
                            break;
                    }

                    filenameStringBuilder.Append("\0");
                    var filename = Encoding.ASCII.GetBytes(filenameStringBuilder.ToString());
                    var fileSize = BitConverter.GetBytes(keyValuePair.Value.Length);
                    // BitConverter's order is reversed, so on a little-endian host the size is
                    // stored most significant byte first. For example, ConfPreset.ini with 300
                    // bytes gives a length byte of 16 for "/ConfPreset.ini\0", then 00 00 01 2C,
                    // then the 300 bytes.
                    Array.Reverse(fileSize);
                    // The (byte) cast keeps only the low 8 bits of the name length.
                    pckFileContent.Add((byte)filename.Length);
                    pckFileContent.AddRange(filename);
                    pckFileContent.AddRange(fileSize);
                    pckFileContent.AddRange(keyValuePair.Value);
                }
            }
            // Conf.pck is written even when there are no entries, in which case it is an empty
            // file.
            using (var stream = File.Create(Path.Combine(confPackageParentPath, "Conf.pck"), pckFileContent.Count))
            {
                stream.Write(pckFileContent.ToArray(), 0, pckFileContent.Count);
            }
        }

        private string GetZipFilePath(string temDirectoryPath)
        {
            // minizip is taken from the kernel's bin folder and copied into the package folder,
            // overwriting any earlier copy. Permission is set on the target path before the copy.
            var miniZipExecutablePath = Path.Combine(kernel.GetFullAbsoluteBinPath(""), "minizip.exe");
            var file = Path.Combine(temDirectoryPath, "minizip.exe");
            var fileSecurityObj = new FileSecurityHandler();
            fileSecurityObj.SetPermissionForResource(file);
            File.Copy(miniZipExecutablePath, file, true);

            return file;
        }

        private bool DownloadConfPackageFile(byte[] bufferToDownload)
        {
            // Mode "w" writes the package to the drive's fixed configuration path.
            FileTransferArgs fileTransferArgs =
                new FileTransferArgs
                {
                    FileOpenMode = "w",
                    FilePath = "User:/Drive/Conf/ConfPackage.cfg",
                    OperationAborted = false,
                    DataToTransfer = bufferToDownload
                };

            return ExecuteDownloadFileService(fileTransferArgs);
        }

        /// <summary>
        /// Returns true only when the protocol manager is not in timeout before or after the call,
        /// and the service result has at least two elements whose first parses as true. On timeout
        /// it shows the borderless interruption screen. On other failures it shows the returned
        /// error text.
        /// </summary>
        private bool ExecuteDownloadFileService(FileTransferArgs fileTransferArgs)
        {
            var canContinue = true;
            object[] successResult = null;
            var operationResult = false;
            var isTimeOut = false;
            string errorMessage = null;
            if (!ProtocolsManager.IsInTimeout())
            {
                successResult = ProtocolsManager.ExecuteCommunicationService("DownloadFile", fileTransferArgs);
            }
            else
            {
                isTimeOut = true;
            }
            if (successResult != null && successResult.Length > 1)
            {
                _ = bool.TryParse(successResult[0].ToString(), out operationResult);
                if (!operationResult)
                {
                    errorMessage = successResult[1] as string;
                }
            }

            // The non-short-circuit | always queries the timeout state again, so a timeout that
            // starts during the transfer is also caught.
            if (ProtocolsManager.IsInTimeout() | isTimeOut)
            {
                _ = _uploadCompatibilityHandlerObject?.DisplayModalDialogBox("TransferInterruptionDangerScreen", false, null);
                canContinue = false;
            }
            else if (!operationResult)
            {
                canContinue = false;
                ShowDownloadUnsuccessfulErrorMessage(errorMessage);
            }

            return canContinue;
        }

        private void ShowDownloadUnsuccessfulErrorMessage(string errorMessage)
        {
            // Without error text from the service, a failure shows no dialog.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                var currentCulture = kernel.ServicesManager.GetUICulture();
                if (currentCulture != null)
                {
                    // The resource culture is switched to the UI culture before the title string
                    // is read, so the dialog appears in the user's language.
                    Properties.Resources.Culture = currentCulture;
                }
                var messageConf = new MsgConf(MsgIco.Error, MsgStyle.DlgHorizontal, MsgBt.Ok, Properties.Resources.Message_Title_Download_Status);
                List<string> messages = new List<string>
                {
                    errorMessage
                };

                ((DeviceBrickInstance as DeviceBrick)?.functionManager)?
                    .DisplayMessageDialogBox(messageConf, messages);
            }
        }
        #endregion
    }
}
