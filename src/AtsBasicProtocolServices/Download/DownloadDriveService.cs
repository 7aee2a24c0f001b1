/*
 * Downloads the drive configuration in several steps. It checks the bundled minizip.exe against
 * known hashes and checks firmware compatibility. It then builds a sorted map of package paths to
 * file bytes from the device parameter model and writes them as one length-prefixed Conf.pck, with
 * root files beside it, in a fresh temp directory. minizip runs there to produce ConfPackage.cfg,
 * which is sent through the protocols manager's DownloadFile service. BeforeExecute resets the
 * transfer flag and fills the list of common files that DoExecute needs. EndExecute warns and
 * notifies the FDT only after a successful transfer and counter update.
 */
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using ArchitectureLayer.Utilities.Services;
using AtsBasicBaseProtocolService.Base;
using AtsBasicChecksumManager;
using AtsBasicDtmConstants;
using AtsBasicParameterManager;
using AtsBasicProtocolServices.Properties;
using AtsBasicServicesCommon.BaseTransferService;
using AtsBasicServicesCommon.ServicesHandlers;
using CommonDtmComponent;
using CommonDtmFunctions;
using CommonDtmShared;
using CommonDtmShared.DeviceConfigurationCountersImpl;
using RENLAVO.FM;
using RENLAVO.FM.Architecture;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using DllCheckSumManager;
using FMP.FileTransfert;
using KernelInterfaces.Architecture;
using KernelInterfaces.Techno;
using ParametersManager.Valorizations.Attributes;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using CommonParametersManager;

namespace AtsBasicProtocolServices.Download
{
    [DefaultService(true)]
    public class DownloadDriveService : ConfigurationTransferAtlasService
    {
        /// <summary>
        /// Appended to the kernel's domain id to form the element key of the drive parameter model.
        /// </summary>
        private const string ParamModel = "#DEV#Drive#DeviceModule.CD.ParameterModel";

        private const string DownloadDeviceServiceId = "DownloadDevice";
        private const string CfgFileExtension = ".cfg";
        private const string PrdConfigPackCompatCfg = "PrdConfigPackCompat.cfg";
        private const string ConfPresetIni = "ConfPreset.ini";
        private const string ManifestMf = "MANIFEST.MF";
        /// <summary>
        /// Filled in BeforeExecute and read with Contains while paths are built, so BeforeExecute
        /// must run before DoExecute.
        /// </summary>
        private List<string> _confCommonFiles;
        /// <summary>
        /// Written only by DownloadToDrive and read by EndExecute to decide whether to warn and
        /// notify.
        /// </summary>
        private bool _transferStatus;
        private readonly AtlasParametersManagerPort _atsBasicParameterManagerPort;
        private readonly UploadCompatibilityHandler _uploadCompatibilityHandlerObject;

        /// <summary>
        /// The compatibility handler gets a port on the drive's parameter model, built around null
        /// when the kernel holds no such model.
        /// </summary>
        public DownloadDriveService(IDeviceBrick serviceOwner) : base(DownloadDeviceServiceId, serviceOwner)
        {
            // The same brick, or null, is passed as both arguments of the port.
            ParametersManager.Architecture.ParametersManagerBrick dmiTranslater = SystemDeviceBrick.Kernel.ElementsProvider.ContainsElement(SystemDeviceBrick.Kernel.DomainId + ParamModel) ? SystemDeviceBrick.Kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(SystemDeviceBrick.Kernel.DomainId + ParamModel) : null;
            _atsBasicParameterManagerPort = new AtlasParametersManagerPort(dmiTranslater, dmiTranslater);
            // An explicit cast, so construction throws if the port does not implement
            // IDtmParametersManagerPort.
            _uploadCompatibilityHandlerObject = new UploadCompatibilityHandler(SystemDeviceBrick,
                (IDtmParametersManagerPort) _atsBasicParameterManagerPort);
        }
        /// <summary>
        /// Before execute
        /// </summary>
        public override bool BeforeExecute()
        {
            var result = false;
            try
            {
                // Reset first so that a run that fails or is skipped does not let EndExecute act
                // on the success of an earlier run.
                _transferStatus = false;
                UpdateProgressDocument();
                UpdateCurrentOperationLabel(Resource.DownloadingParameters);

                // These names, with their .cfg extension, go under /Custom/ConfCmn and are left
                // out of the per-slot copies for Conf1 to Conf3.
                _confCommonFiles = new List<string>
                {
                    "CfgCommonNotFactVar.cfg",
                    "CfgCommonPrm.cfg",
                    "CfgParametersProtectionVar.cfg",
                    "CfgHmiConfigurationsNameVar.cfg",
                    "CfgBaseNotFactVar.cfg"
                };
            }
            catch (Exception)
            {
                // Ignore!
            }
            finally
            {
                // Runs in finally, so the base result is returned even when the setup above
                // throws.
                result = base.BeforeExecute();
            }
            return result;
        }
        /// <summary>
        /// End execute
        /// </summary>
        public override void EndExecute()
        {
            try
            {
                // Because && short-circuits, the device configuration counters are updated only
                // when a UC attribute exists and the transfer succeeded.
                if (CurrentUcAttribute != null && _transferStatus &&
                    DeviceConfigStateCounterUtility.UpdateDeviceConfigCounters(DeviceBrickInstance,
                        DeviceConfigStateCounterUtility.StateOperation.BeforeExit))
                {
                    // Comparing the nullable result with false skips the block when
                    // SystemDeviceBrick is null.
                    if (SystemDeviceBrick?.IsPS3FDT() == false)
                    {
                        if (kernel != null && kernel.IsControlInterfacePlus)
                        {
                            string messageStr;
                            if (GetFdtIdentification() != null &&
                                GetFdtIdentification().AsString().Contains("Unity"))
                                messageStr = Resource.Message_Download_Warn_Signature_Update_Unity_Message;
                            else
                                messageStr = Resource.Message_Download_Warn_Signature_Update_Message;
                            var config = new MsgConf(MsgIco.Warn, MsgStyle.FromFdtMain, MsgBt.Ok,
                                Resource.Message_Title_Download_Status);
                            ((DeviceBrick) DeviceBrickInstance)?.functionManager
                                ?.DisplayMessageDialogBox(config, new List<string> {messageStr});
                        }

                        // The change event is raised only when ValidateModification accepts a
                        // multiple-parameter modification.
                        NotifyToFdtOnParameterChanged();
                    }
                }
            }
            catch (Exception)
            {
                // Ignore!
            }
            finally
            {
                // base.EndExecute runs even when the checks above throw.
                base.EndExecute();
            }
        }

        /// <summary>
        /// DoExecute
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            object[] returnValue = null;
            try
            {
                // When kernel is null, Path.Combine receives null and throws, so the catch leaves
                // returnValue null.
                var pluginPath = Path.Combine(kernel?.GetFullAbsoluteBinPath(string.Empty), "minizip.exe");

                // If the copy of minizip fails the hash check, nothing is downloaded and null is
                // returned instead of a status array.
                if (!string.IsNullOrEmpty(pluginPath) &&
                    new ValidateDllCheckSum().ValidateChecksum(pluginPath,
                        AtsBasicChecksumManager.AtsBasicChecksumManager.PossibleExeHashKeys))
                {
                    bool downloadStatus = false;
                    // An incompatible firmware still yields the array {false}.
                    if (_uploadCompatibilityHandlerObject != null &&
                        _uploadCompatibilityHandlerObject.CheckForFirmwareCompatibility())
                    {
                        UpdateCurrentOperationLabel(Resource.DownloadingParameters);
                        downloadStatus = DownloadToDrive();
                    }
                    UpdateCurrentOperationLabel(string.Empty);
                    returnValue = new object[] {downloadStatus};
                }
            }
            catch (Exception)
            {
                // Ignore!
            }
            // Null means the checksum failed or an exception occurred; otherwise the array holds a
            // single download status.
            return returnValue;
        }

        private void NotifyToFdtOnParameterChanged()
        {
            if (ValidateModification(TypeOfDatasetChange.MultipleParameterModification))
                kernel?.ServicesManager?.NotifyEvent("OnParameterChanged", "<OnParameterChanged />");
        }

        /// <summary>
        /// Method to download configuration
        /// </summary>
        /// <returns>false/true</returns>
        private bool DownloadToDrive()
        {
            var result = false;
            // The progress maximum is the number of file-version entries, and the steps use
            // integer division. With 10 entries the steps are 0, then 10/2/2 = 2 after encoding,
            // 10/2 = 5 after packaging, and 10 after the download. With 1 entry they are 0, 0, 0,
            // 1.
            ProgressValue = 1;
            var maxProgress = Convert.ToUInt32(DictionaryOfFileNamesAndTheirVersion.Count);
            uint actualProgress = 0;
            uint numberOfDevisions = 2;
           
            NotifyProgress(Resource.Message_Download_Data, maxProgress, actualProgress);

            EncodeTheDataToDownload();
            actualProgress = maxProgress / numberOfDevisions;
            actualProgress /= numberOfDevisions;
            NotifyProgress(Resource.Message_Download_Data, maxProgress, actualProgress);

            var bufferToDownload = PrepareConfPackageFile();
            actualProgress = maxProgress / numberOfDevisions;
            NotifyProgress(Resource.Message_Download_Data, maxProgress, actualProgress);

            // A null or empty package skips the download and leaves the result false.
            if (bufferToDownload != null && bufferToDownload.Length > 0)
            {
                result = DownloadConfPackageFile(bufferToDownload);
                NotifyProgress(Resource.Message_Download_Data, maxProgress, maxProgress);
            }
            _transferStatus = result;
            return result;
        }

        private void EncodeTheDataToDownload()
        {
            // Sorted with the default string comparer, so the pack records follow key order, not
            // insertion order.
            if (DictionaryOfFileNameAndData == null)
                DictionaryOfFileNameAndData = new SortedDictionary<string, byte[]>();
            else DictionaryOfFileNameAndData.Clear();

            // If no file versions are known, the map stays empty, and the package is built from no
            // entries.
            if (DictionaryOfFileNamesAndTheirVersion != null)
            {
                GetDictionaryDataList();
                ExecuteSecurityService("UploadSecurityServices");
                // The same two-byte content is used as Consistent.log for Conf0 and for each
                // enabled slot from Conf1 to Conf3.
                byte[] fileCountData = {0, 13};
                var fileCountString = "/Custom/Conf0/Consistent.log";
                // These fixed Add calls cannot hit a duplicate key from GetDictionaryDataList,
                // which produces only names ending in .cfg under /Custom/ or
                // PrdConfigPackCompat.cfg at the root.
                DictionaryOfFileNameAndData.Add(fileCountString, fileCountData);
                DownLoadSavedConfigurationData(fileCountData);
                DictionaryOfFileNameAndData.Add(
                    "/Common/CfgBaseNotFactVar.cfg",
                    new byte[]
                    {
                        0, 1, 7, 16, 0, 3, 0, 1, 0, 61, 60, 15, 23
                    });
                var manifestMfFile = Resource.MANIFEST;
                DictionaryOfFileNameAndData.Add(ManifestMf, manifestMfFile);
            }
        }

        private void GetDictionaryDataList()
        {
            foreach (var kvp in DictionaryOfFileNamesAndTheirVersion)
            {
                // The ComOption entry is never packaged for Conf0 or the common area.
                if (kvp.Key != "ComOption")
                {
                    var fileName = kvp.Key + CfgFileExtension;
                    var fileVersion = kvp.Value;
                    var keyValuePairKey = kvp.Key;

                    // For key K, CfgCommonPrm gives /Custom/ConfCmn/CfgCommonPrm.cfg,
                    // PrdConfigPackCompat stays PrdConfigPackCompat.cfg at the root, and any other
                    // K gives /Custom/Conf0/K.cfg.
                    if (_confCommonFiles.Contains(fileName))
                        fileName = "/Custom/ConfCmn/" + fileName;
                    else if (!fileName.Equals(PrdConfigPackCompatCfg) && !fileName.Equals(ConfPresetIni))
                        fileName = "/Custom/Conf0/" + fileName;


                    if (!DictionaryOfFileNameAndData.ContainsKey(fileName))
                    {
                        // An empty target path is passed here, while the slot copies pass their
                        // full package path.
                        byte[] fileContent = DeviceParameterModel.GetFileContent(keyValuePairKey, fileVersion, "");

                        // Entries the model returns no content for are left out of the package.
                        if (fileContent != null)
                            DictionaryOfFileNameAndData.Add(fileName, fileContent);
                    }
                }
            }
        }

        private void DownLoadSavedConfigurationData(byte[] fileCountData)
        {
            DriveFunctionsUtility driveFunctionsUtility = new DriveFunctionsUtility();
            // Each slot whose state parameter reads true offline gets its own copy of the
            // configuration files.
            bool conf1Status = driveFunctionsUtility.ReadDeviceStateParamOffline(DeviceBrickInstance,
                "CusConf1Value");
            bool conf2Status = driveFunctionsUtility.ReadDeviceStateParamOffline(DeviceBrickInstance,
                "CusConf2Value");
            bool conf3Status = driveFunctionsUtility.ReadDeviceStateParamOffline(DeviceBrickInstance,
                "CusConf3Value");

            if (conf1Status)
            {
                BuildConfigDependentFiles("/Custom/Conf1/");
                // The ContainsKey guard keeps Add from throwing on a name that is already present.
                if (!DictionaryOfFileNameAndData.ContainsKey("/Custom/Conf1/Consistent.log"))
                    DictionaryOfFileNameAndData.Add("/Custom/Conf1/Consistent.log",
                        fileCountData);
            }
            if (conf2Status)
            {
                BuildConfigDependentFiles("/Custom/Conf2/");
                if (!DictionaryOfFileNameAndData.ContainsKey("/Custom/Conf2/Consistent.log"))
                    DictionaryOfFileNameAndData.Add("/Custom/Conf2/Consistent.log",
                        fileCountData);
            }
            if (conf3Status)
            {
                BuildConfigDependentFiles("/Custom/Conf3/");
                if (!DictionaryOfFileNameAndData.ContainsKey("/Custom/Conf3/Consistent.log"))
                    DictionaryOfFileNameAndData.Add("/Custom/Conf3/Consistent.log",
                        fileCountData);
            }
        }

        private void BuildConfigDependentFiles(string confName)
        {
            foreach (var kvp in DictionaryOfFileNamesAndTheirVersion)
            {
                var fileName = kvp.Key + CfgFileExtension;
                var fileVersion = kvp.Value;
                // Unlike Conf0, each slot also takes ComOption, but never the common files or
                // PrdConfigPackCompat.cfg. With key K and slot /Custom/Conf2/, the name becomes
                // /Custom/Conf2/K.cfg.
                if (!fileName.Equals(PrdConfigPackCompatCfg) && !_confCommonFiles.Contains(fileName))
                {
                    fileName = confName + fileName;
                    AddValuesToDictionaryOfFileNameAndData(fileName, kvp.Key, fileVersion);
                }
            }
        }

        private void AddValuesToDictionaryOfFileNameAndData(string fileName, string keyValuePairKey, string fileVersion)
        {
            // Names already present are skipped, so repeated calls cannot throw on duplicate keys.
            if (!DictionaryOfFileNameAndData.ContainsKey(fileName))
            {
                byte[] fileContent =
                    DeviceParameterModel.GetFileContent(keyValuePairKey, fileVersion, fileName);

                if (fileContent != null)
                    DictionaryOfFileNameAndData.Add(fileName, fileContent);
            }
        }

        private byte[] PrepareConfPackageFile()
        {
            byte[] bufferToDownload = null;
            var confPackageCreationSucceeded = false;
            string confPackageParentPath = null;

            if (kernel != null)
            {
                var pluginPath = kernel.GetFullAbsoluteBinPath(string.Empty);
                try
                {
                    // A GUID-named directory under the temp path keeps each run's files apart; any
                    // directory with that name is deleted before it is created.
                    var tempDirectoryString = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                    if (Directory.Exists(tempDirectoryString))
                        Directory.Delete(tempDirectoryString, true);

                    Directory.CreateDirectory(tempDirectoryString);

                    confPackageParentPath = tempDirectoryString;

                    // Copy minizip into the working directory
                    var miniZipToCopy = Path.Combine(pluginPath, "minizip.exe");
                    var miniZipExecutablePath = Path.Combine(tempDirectoryString, "minizip.exe");
                    // Overwrites a copy left from an earlier run in the same directory.
                    File.Copy(miniZipToCopy, miniZipExecutablePath, true);
                    var permission = new FileSecurityHandler();
                    permission.SetPermissionForResource(miniZipExecutablePath);

                    // Passed false and null; the return value is the zipped package, or null.
                    bufferToDownload = DownloadConfigFile(confPackageParentPath, confPackageCreationSucceeded,
                        miniZipExecutablePath, bufferToDownload);
                }
                catch (Exception)
                {
                    // Ignore!
                }
            }
            return bufferToDownload;
        }

        private byte[] DownloadConfigFile(string confPackageParentPath, bool confPackageCreationSucceeded, string miniZipExecutablePath,
            byte[] bufferToDownload)
        {
            if (confPackageParentPath != null)
            {
                // minizip writes its output here; this file is what is read back and downloaded.
                var confPackageZippedFilePath = Path.Combine(confPackageParentPath, "ConfPackage.cfg");

                var atsBasicBaseTransferHelper = new AtsBasicBaseTransferHelper();
                var processArguments =
                    atsBasicBaseTransferHelper.GetProcessArguments(confPackageZippedFilePath,
                        confPackageParentPath);

                var packString = new List<byte>();
                if (DictionaryOfFileNameAndData != null)
                {
                    foreach (var keyValuePair in DictionaryOfFileNameAndData)
                    {
                        var newFileName = new StringBuilder();
                        
                        newFileName.Append(keyValuePair.Key);
                        
                        // Root entries are also written as real files in the working directory,
                        // and they get a leading slash, so MANIFEST.MF is packed as /MANIFEST.MF.
                        switch (keyValuePair.Key)
                        {
                            //Inserting "/" for root directory file only
                            case PrdConfigPackCompatCfg:
                            case ManifestMf:
                            case ConfPresetIni:
                                    using (var createdFile = File.Create(Path.Combine(confPackageParentPath,
                                        keyValuePair.Key), keyValuePair.Value.Length))
                                    {
                                        createdFile.Write(keyValuePair.Value, 0, keyValuePair.Value.Length);
                                    }
                                    newFileName.Insert(0, "/");
                                    break;
                        }
                       
                        // Each record has four parts: one byte for the name length including the
                        // terminating NUL, the ASCII name with NUL, the data length as four bytes,
                        // and the data. /MANIFEST.MF gives a name length of 13. On little-endian
                        // hosts the reversal makes the data length big-endian, so 300 bytes become
                        // 00 00 01 2C. Names must stay under 256 bytes, because the length cast to
                        // a byte keeps only the low eight bits.
                        newFileName.Append("\0");
                       
                        var keyValuePairKeyArrayBytes = Encoding.ASCII.GetBytes(newFileName.ToString());
                        var keyValuePairValueArrayBytes = BitConverter.GetBytes(keyValuePair.Value.Length);
                        Array.Reverse(keyValuePairValueArrayBytes);
                        packString.Add((byte) keyValuePairKeyArrayBytes.Length);
                        packString.AddRange(keyValuePairKeyArrayBytes);
                        packString.AddRange(keyValuePairValueArrayBytes);
                        packString.AddRange(keyValuePair.Value);
                    }
                }

                // Conf.pck holds every record in one file.
                using (var createdFile =
                    File.Create(Path.Combine(confPackageParentPath, "Conf.pck"),
                        packString.Count))
                {
                    createdFile.Write(packString.ToArray(), 0, packString.Count);
                }
                
                var finalProcessArguments = processArguments.ToString().Trim();
                confPackageCreationSucceeded = VerifyConfigFileIsPresent(miniZipExecutablePath,
                    finalProcessArguments, confPackageParentPath, confPackageZippedFilePath,
                    confPackageCreationSucceeded);

                // The zip is read back only when minizip exited with code 0.
                if (confPackageCreationSucceeded)
                    bufferToDownload = File.ReadAllBytes(confPackageZippedFilePath);
            }
            return bufferToDownload;
        }

        private bool VerifyConfigFileIsPresent(string miniZipExecutablePath, 
            string args, string confPackageParentPath, string confPackageZippedFilePath,
            bool confPackageCreationSucceeded)
        {
            var startInfo = new ProcessStartInfo(miniZipExecutablePath, args)
            {
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                UseShellExecute = false,
                WorkingDirectory = confPackageParentPath
            };
            using (var processToExecute = new Process {StartInfo = startInfo})
            {
                // Deleting any old output first means an earlier package cannot be read as this
                // run's result.
                if (File.Exists(confPackageZippedFilePath))
                    File.Delete(confPackageZippedFilePath);

                try
                {
                    processToExecute.Start();
                    // Output and error are read asynchronously so that full pipes cannot block the
                    // child process.
                    processToExecute.BeginErrorReadLine();
                    processToExecute.BeginOutputReadLine();
                }
                catch (Exception)
                {
                    //Ignore
                }
                
                // If Start threw, no process is associated, and HasExited throws
                // InvalidOperationException. That exception reaches the catch in
                // PrepareConfPackageFile, which then returns null.
                while (!processToExecute.HasExited)
                    processToExecute.WaitForExit(5);

                if (processToExecute.HasExited && processToExecute.ExitCode == 0)
                    confPackageCreationSucceeded = true;
            }
            return confPackageCreationSucceeded;
        }

        private bool DownloadConfPackageFile(byte[] bufferToDownload)
        {
            bool confPackageDownloadStatus = true;
            bool transferIsSuccessful = false;
            var inTimeout = false;
            string errorMessage = null;
            object[] transferResult = null;
            // Opens the package path on the drive in write mode.
            var fileArguments = new FileTransferArgs
            {
                FileOpenMode = "w",
                FilePath = "User:/Drive/Conf/ConfPackage.cfg",
                OperationAborted = false,
                DataToTransfer = bufferToDownload
            };

            // Nothing is sent while the protocol is in timeout.
            if (!ProtocolsManager.IsInTimeout())
                transferResult = ProtocolsManager.ExecuteCommunicationService("DownloadFile", fileArguments);

            else
                inTimeout = true;

            if (transferResult != null)
            {
                // A transfer result is read as [success, error message]. An array with one
                // element, or an unparsable first element, leaves the transfer marked as failed
                // with no message to show.
                if (transferResult.Length > 1)
                {
                    bool.TryParse(transferResult[0].ToString(), out transferIsSuccessful);
                    if (!transferIsSuccessful)
                        errorMessage = transferResult[1] as string;
                }
            }
            confPackageDownloadStatus = VerifyDownloadTransferStatus(inTimeout, confPackageDownloadStatus,
                transferIsSuccessful, errorMessage);
            return confPackageDownloadStatus;
        }

        private bool VerifyDownloadTransferStatus(bool inTimeout, bool confPackageDownloadStatus, bool transferIsSuccessful,
            string errorMessage)
        {
            // The non-short-circuit | always calls IsInTimeout, so a timeout that starts during
            // the transfer is also treated as an interruption.
            if (ProtocolsManager.IsInTimeout() | inTimeout)
            {
                if (_uploadCompatibilityHandlerObject != null)
                {
                    _uploadCompatibilityHandlerObject.DisplayModalDialogBox("TransferInterruptionDangerScreen",
                        false, null);
                }
                confPackageDownloadStatus = false;
            }
            else if (!transferIsSuccessful)
            {
                confPackageDownloadStatus = false;
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    // Resource.Culture is static, so setting it here also changes every later
                    // resource lookup in this assembly.
                    var cultureInfo = kernel.ServicesManager.GetUICulture();
                    if(cultureInfo != null)
                        Resource.Culture = cultureInfo;
                    
                    var config = new MsgConf(MsgIco.Error, MsgStyle.FromFdtMain, MsgBt.Ok,
                        Resource.Message_Title_Download_Status);
                    var args = new List<string> { errorMessage };
                    ((DeviceBrick)DeviceBrickInstance).functionManager.DisplayMessageDialogBox(config, args);
                }
            }
            // The result is true only when there was no timeout and the transfer reported success.
            return confPackageDownloadStatus;
        }
    }
}
