using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using AtvK2BaseProtocolService;
using RENLAVO.FM;
using ST.Log;
using ArchitectureLayer.Services;
using System.Globalization;
using System.Diagnostics;
using KernelInterfaces.Techno;
using ST.Log.Custom;
using FMP;
using FMP.FileTransfert;
using CommonDtmServices.BaseTransferService.ServicesHandlers;
using AtvK2DtmConstants;
using DllCheckSumManager;
using CommonDtmComponent;
using RENLAVO.SysDev.Architecture;

namespace AtvK2ProtocolServices.Download
{
    /// <summary>
    /// This Class provides the services involved in Downloading to drive.
    /// </summary>
    public class DownloadDriveService : ConfigurationTransferK2Service
    {
        private const string DownloadDeviceServiceId = "DownloadDevice";
        private List<string> _confCommonFiles;

        private bool _transferStatus;

        private readonly K2ParametersManager.K2ParametersManagerPort _k2ParameterManagerPort;
        private readonly UploadCompatibilityHandler _uploadCompatibilityHandlerObject;
        private readonly ATVK2ServicesCommon.BaseTransferService.ConfigurationDataHandler _configurationDataHandler;

        /// <summary>
        /// This is a constructor of the class DownloadDriveService
        /// </summary>
        public DownloadDriveService(IDeviceBrick serviceOwner) : base(DownloadDeviceServiceId, serviceOwner)
        {
            // The port is built around the drive's parameter model, or around null when it is absent.
            string pmElementId = SystemDeviceBrick.Kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel";
            ParametersManager.Architecture.ParametersManagerBrick atvK2ParameterManagerBrick = SystemDeviceBrick.Kernel.ElementsProvider.ContainsElement(pmElementId) ? SystemDeviceBrick.Kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(pmElementId) : null;
            _k2ParameterManagerPort = new K2ParametersManager.K2ParametersManagerPort(atvK2ParameterManagerBrick, atvK2ParameterManagerBrick);
            _uploadCompatibilityHandlerObject = new UploadCompatibilityHandler(SystemDeviceBrick,
                (CommonParametersManager.IDtmParametersManagerPort)_k2ParameterManagerPort);
            _configurationDataHandler = new ATVK2ServicesCommon.BaseTransferService.ConfigurationDataHandler(serviceOwner);
        }

        /// <summary>
        /// This method performs all the activities prior to launching the Download to drive service.
        /// </summary>
        public override bool BeforeExecute()
        {
            try
            {
                // Reset on every run so EndExecute only updates counters after a transfer in this
                // run succeeded.
                _transferStatus = false;
                UpdateProgressDocument();
                UpdateCurrentOperationLabel(Properties.Resources.DownloadingParameters);
                _confCommonFiles = CommonServicesConstants.ConfCommonFiles;
            }
            catch (Exception)
            {
                // This catch prevents the execution from getting interrupted 
                // if some unexpected error occurs while performing any activity in this method
            }
            
            return base.BeforeExecute();
        }

        /// <summary>
        /// This method executes all the activities post to Download to drive service execution.
        /// </summary>
        public override void EndExecute()
        {
            try
            {
                // Counters, the signature warning and the change notification are skipped when no
                // transfer succeeded.
                if (CurrentUcAttribute != null && _transferStatus)
                {
                    //Call the API to Update the Counters.
                    if (CommonDtmShared.DeviceConfigurationCountersImpl.DeviceConfigStateCounterUtility.UpdateDeviceConfigCounters(DeviceBrickInstance,
                        CommonDtmShared.DeviceConfigurationCountersImpl.DeviceConfigStateCounterUtility.StateOperation.Download))
                    {
                        if (SystemDeviceBrick != null && !SystemDeviceBrick.IsPS3FDT())
                        {
                            if ((kernel != null) && kernel.IsControlInterfacePlus)
                            {
                                String messageToDispaly;
                                // The Unity host gets its own wording of the signature warning;
                                // any other host identification gets the generic one.
                                if ((GetFdtIdentification() != null) && (GetFdtIdentification().AsString().Contains("Unity")))
                                {
                                    messageToDispaly = Properties.Resources.Message_Download_Warn_Signature_Update_Unity_Message;
                                }
                                else
                                {
                                    messageToDispaly = Properties.Resources.Message_Download_Warn_Signature_Update_Message;
                                }

                                MsgConf messageBoxConfiguration = new MsgConf(MsgIco.MsgNone, MsgStyle.Modal,MsgBt.MsgOk, Properties.Resources.Message_Title_Download_Status);

                                List<string> messageToDisplay = new List<string>
                            {
                                messageToDispaly
                            };
                                (DeviceBrickInstance as DeviceBrick)?.functionManager?.DisplayMessageDialogBox(messageBoxConfiguration, messageToDisplay);
                            }
                            // Runs whether or not the warning was shown, as long as the counters
                            // were updated and the host is not PS3 FDT.
                            NotifyToFdtOnParameterChanged();
                        }
                    }                    
                }
            }
            catch (Exception)
            {
                // This catch prevents the execution from getting interrupted 
                // if some unexpected error occurs while performing any activity in this method
            }
            base.EndExecute();
        }
        

        #region DownloadProcessMethod

        /// <summary>
        /// This function executes the download to drive process.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            object[] returnObjectOfDoexecute = null;
            try
            {
                // Path.Combine throws on a null part, so a null kernel ends up in the catch and
                // DoExecute returns null.
                string minizipFilename = Path.Combine(kernel?.GetFullAbsoluteBinPath(string.Empty), "minizip.exe");
                if (!string.IsNullOrEmpty(minizipFilename))
                {
                    // The bundled zip tool is only run when its hash matches one of the accepted
                    // keys; otherwise DoExecute returns null.
                    bool isChecksumValid = new ValidateDllCheckSum().ValidateChecksum(minizipFilename, K2DtmChecksumManager.K2DtmChecksumManager.PossibleExeHashKeys);

                    if (isChecksumValid)
                    {
                        bool downloadResult = false;
                        if (_uploadCompatibilityHandlerObject != null && _uploadCompatibilityHandlerObject.CheckForFirmwareCompatibility())
                        {
                            UpdateCurrentOperationLabel(Properties.Resources.DownloadingParameters);
                            downloadResult = DownloadToDrive();
                        }

                        // Cleared even when the firmware check failed and nothing was sent.
                        UpdateCurrentOperationLabel(string.Empty);

                        // A failed firmware check still returns an array, holding false, which
                        // differs from the null returned on a checksum or path failure.
                        returnObjectOfDoexecute = new object[] { downloadResult };
                    }
                }
            }
            catch (Exception)
            {
                // This catch prevents the execution from getting interrupted 
                // if some unexpected error occurs while performing any activity in this method
            }

            return returnObjectOfDoexecute;
        }

        #endregion DownloadProcessMethod

        #region NotifyToFdtOnParameterChanged
        /// <summary>
        ///Notifies FDT on Parameter changed.
        /// </summary>
        private void NotifyToFdtOnParameterChanged()
        {
            // Listeners are only told of a parameter change when the dataset change is accepted as
            // a download.
            if (ValidateModification(TypeOfDatasetChange.Download))
            {
                kernel?.ServicesManager?.NotifyEvent("OnParameterChanged", "<OnParameterChanged />");
            }
        }
        #endregion NotifyToFdtOnParameterChanged


        #region DownloadConfPackage

        /// <summary>
        /// This method Downloads the Configuration package file into the Drive
        /// </summary>
        /// <returns>true/false</returns>
        private bool DownloadToDrive()
        {
            int minimumBufferLimit = 0;
            bool returnStatus = false;
            ProgressValue = 1;
            // Progress is counted in units of the number of known files. With 10 files the steps
            // report 0, 2, 5, then 10.
            uint totalWorkOfLoop = Convert.ToUInt32(DictionaryOfFileNamesAndTheirVersion.Count);
            uint firstSectionWork = 0;
            uint increaseStepFactor = 2;
            NotifyProgress(Properties.Resources.Message_Download_Data, totalWorkOfLoop, firstSectionWork);

            // The encoded data must be in place before PrepareConfPackageFile, which writes it to
            // Conf.pck.
            DictionaryOfFileNameAndData = _configurationDataHandler?.EncodeTheDataToDownload();

            ExecuteSecurityService("UploadSecurityServices");

            // Integer division twice gives a quarter of the total, rounded down.
            uint secondSectionWork = totalWorkOfLoop / increaseStepFactor;
            secondSectionWork = secondSectionWork / increaseStepFactor;

            NotifyProgress(Properties.Resources.Message_Download_Data, totalWorkOfLoop, secondSectionWork);

            byte[] bufferToDownload = PrepareConfPackageFile();
            firstSectionWork = totalWorkOfLoop / increaseStepFactor;
            NotifyProgress(Properties.Resources.Message_Download_Data, totalWorkOfLoop, firstSectionWork);

            // An empty or null package is never sent, and _transferStatus stays false.
            if (bufferToDownload != null && bufferToDownload.Length > minimumBufferLimit)
            {
                returnStatus = DownloadConfPackageFile(bufferToDownload);
                if (returnStatus)
                {
                    EndExecuteEtherNetService("AdvancedEthernetService", null);
                }
                NotifyProgress(Properties.Resources.Message_Download_Data, totalWorkOfLoop, totalWorkOfLoop);
            }
            
            _transferStatus = returnStatus;
            return returnStatus;
        }

        /// <summary>
        /// This method prepares the custom fromat file spawned from the buffer loaded with the configuration package
        /// </summary>
        /// <returns>The buffer containig the configuration data that is downloaded.</returns>
        private byte[] PrepareConfPackageFile()
        {
            byte[] bufferToDownload = null;
            bool exceptionOccured = false;
            string tempDirectory = null;

            string confPackageParentPath = null;

            // First create a temporary directory and get the path of the MINIZIP to be copied to the temp folder
            if (kernel != null)
            {
                try
                {
                    // A fresh GUID folder per run keeps concurrent or earlier packages from
                    // mixing.
                    string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

                    if (Directory.Exists(path))
                    {
                        Directory.Delete(path, true);
                    }

                    Directory.CreateDirectory(path);

                    confPackageParentPath = path;

                    // Copy the minizip.exe executable to the temp directory
                    tempDirectory = GetZipFilePath(path);
                }
                catch (Exception)
                {
                    // Any failure here means no buffer is prepared and the download is skipped.
                    exceptionOccured = true;
                }
            }

            // Get the buffer to be downloaded to the drive
            if (!exceptionOccured && confPackageParentPath != null)
            {
                AddPckFileContents(confPackageParentPath);
                bufferToDownload = GetDownloadBuffer(confPackageParentPath, tempDirectory);
            }

            return bufferToDownload;
        }

        /// <summary>
        /// Creates a processs with the information given and starts the process
        /// </summary>
        /// <param name="confPackageParentPath">The path of the folder containig the configuration package file</param>
        /// <param name="miniZipExecutablePath">The path of the minizip executable to be started for creation of the configuration package file</param>
        /// <returns>The buffer created from the configuration package file, if any error occurs, null is returned</returns>
        private byte[] GetDownloadBuffer(string confPackageParentPath, string miniZipExecutablePath)
        {
            int successAmount = 0;
            // This method creates the process with information such as file name, working directory to be executed
            byte[] bufferToDownload = null;
            bool returnValue = false;
            string confFilePath = Path.Combine(confPackageParentPath, "ConfPackage.cfg");
            string processArgumentString = _configurationDataHandler.GetProcessArguments(confFilePath, confPackageParentPath);
            // ToString on a string returns that same string; only the Trim changes the arguments.
            string miniZipProcessArguments = processArgumentString.ToString().Trim();

            ProcessStartInfo startInfo = new ProcessStartInfo(miniZipExecutablePath, miniZipProcessArguments)
            {
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                UseShellExecute = false,
                WorkingDirectory = confPackageParentPath
            };
            using (var startMiniZip = new Process { StartInfo = startInfo })
            {
                try
                {
                    // Delete any existing file before starting to generate a new file
                    if (File.Exists(confFilePath))
                    {
                        // A leftover output must be removed so that a failed run cannot be
                        // mistaken for fresh output.
                        File.Delete(confFilePath);
                    }
                    startMiniZip.Start();
                    // The output streams are redirected, so they are read asynchronously to stop
                    // the child from blocking on a full pipe.
                    startMiniZip.BeginErrorReadLine();
                    startMiniZip.BeginOutputReadLine();
                }
                catch (Exception)
                {
                }

                // Wait till the process starts and completes execution
                while (!startMiniZip.HasExited)
                {
                    // Polls in 5 ms steps. If Start threw, HasExited itself throws here and the
                    // exception leaves this method.
                    startMiniZip.WaitForExit(5);
                }
                // Only exit code 0 counts as success.
                if (startMiniZip.HasExited && (startMiniZip.ExitCode == successAmount))
                {
                    returnValue = true;
                }
            }

            // If the MINIZIP process execution is successful, load the Conf package file into a buffer to be downloaded
            if (returnValue)
            {
                bufferToDownload = File.ReadAllBytes(confFilePath);
            }

            return bufferToDownload;
        }

        /// <summary>
        /// Adds the contents of the present data buffer to a text file to be further processed by MINIZIP
        /// </summary>
        /// <param name="confPackageParentPath">The path of the folder containig the configuration package file</param>
        private void AddPckFileContents(string confPackageParentPath)
        {
            List<byte> confData = new List<byte>();

            // Iterate through all the data stored in DictionaryOfFileNameAndData and store it as per the custom encoded pattern in a file
            //      in the temporary folder
            if (!string.IsNullOrEmpty(confPackageParentPath) && DictionaryOfFileNameAndData != null)
            {
                foreach (KeyValuePair<string, byte[]> fileAndData in DictionaryOfFileNameAndData)
                {
                    StringBuilder tempBuilder = new StringBuilder();
                    tempBuilder.Append(fileAndData.Key);
                    // These three entries are also written as plain files, and their names in the
                    // index get a leading slash.
                    if (fileAndData.Key == "PrdConfigPackCompat.cfg" ||
                        fileAndData.Key == "ConfPreset.ini" ||
                        fileAndData.Key == "MANIFEST.MF")
                    {
                        using (var writeFile = File.Create(Path.Combine(confPackageParentPath, fileAndData.Key),
                            fileAndData.Value.Length))
                        {
                            writeFile.Write(fileAndData.Value, 0, fileAndData.Value.Length);
                        }

                        tempBuilder.Insert(0, "/");
                    }
                    // Each name is null terminated, and the terminator counts toward its one-byte
                    // length prefix.
                    tempBuilder.Append("\0");

                    byte[] fileNameInBytes = Encoding.ASCII.GetBytes(tempBuilder.ToString());
                    byte[] dataLength = BitConverter.GetBytes(fileAndData.Value.Length);
                    // The length is written big-endian. For example, a length of 300 becomes 00 00
                    // 01 2C.
                    Array.Reverse(dataLength);

                    // Casting to byte truncates, so names of 256 bytes or more, counting the
                    // terminator, give a wrong prefix.
                    confData.Add((byte)fileNameInBytes.Length);
                    confData.AddRange(fileNameInBytes);
                    confData.AddRange(dataLength);
                    confData.AddRange(fileAndData.Value);
                }
            }

            // Conf.pck is always written, and it is empty when there is no data.
            using (var writeFile = File.Create(Path.Combine(confPackageParentPath, "Conf.pck"),
                confData.Count))
            {
                writeFile.Write(confData.ToArray(), 0, confData.Count);
            }
        }

        /// <summary>
        /// Retreives the path to the zip file, copies it into the given path
        /// </summary>
        /// <param name="temDirectoryPath">The target path where the MINIZIP to be copied into</param>
        /// <returns>The path of the file descroptor Minizip with the executable permission</returns>
        private string GetZipFilePath(string temDirectoryPath)
        {
            string miniZipSource = Path.Combine(kernel.GetFullAbsoluteBinPath(""), "minizip.exe");

            string tempDestLocation = Path.Combine(temDirectoryPath, "minizip.exe");

            // Permissions are set on the destination path before the copy overwrites it.
            new FileSecurityHandler().SetPermissionForResource(tempDestLocation);
            File.Copy(miniZipSource, tempDestLocation, true);
            return tempDestLocation;
        }

        /// <summary>
        /// This method downloads the custom formatted configuration package file to the drive
        /// </summary>
        /// <param name="bufferToDownload">The buffer containing the configuration package data to be downloaded to the drive</param>
        /// <returns>True, if the download is a success else false</returns>
        private bool DownloadConfPackageFile(byte[] bufferToDownload)
        {
            FileTransferArgs fileTransferArgs = new FileTransferArgs
            {
                FileOpenMode = "w",
                FilePath = "User:/Drive/Conf/ConfPackage.cfg",
                OperationAborted = false,
                DataToTransfer = bufferToDownload
            };

            var returnStatus = ExecuteDownloadFileService(fileTransferArgs);

            return returnStatus;
        }

        /// <summary>
        /// This method is used to execute a Download file Service.
        /// </summary>
        /// <param name="fileTransferArgs">The file transfer arguments containing all the required information for transfer</param>
        /// <returns>True/False</returns>
        private bool ExecuteDownloadFileService(FileTransferArgs fileTransferArgs)
        {
            bool returnResult = true;
            object[] result = null;
            bool isSuccessFull = false;
            bool isNotConnectedDownLoadExecution = false;
            string errorMessage = null;
            // Nothing is sent while the protocol is in timeout; that case reports an interrupted
            // transfer instead.
            if (!ProtocolsManager.IsInTimeout())
            {
                result = ProtocolsManager.ExecuteCommunicationService("DownloadFile", new object[] { fileTransferArgs });
            }
            else
            {
                isNotConnectedDownLoadExecution = true;
            }

            if (result != null && result.Length > 1)
            {
                // The first element holds the success flag and the second an error text. A reply
                // with fewer than two elements counts as a failure with no message.
                bool.TryParse(result[0].ToString(), out isSuccessFull);

                if (!isSuccessFull)
                {
                    errorMessage = result[1] as string;
                }
            }

            // The timeout is checked again because it can begin during the transfer itself.
            if (this.ProtocolsManager.IsInTimeout() || isNotConnectedDownLoadExecution)
            {
                _uploadCompatibilityHandlerObject?.DisplayModalDialogBox("TransferInterruptionDangerScreen", false, null);
                returnResult = false;
            }
            else if (!isSuccessFull)
            {
                returnResult = false;
                // When there is no error text, the failure is returned without any dialog being
                // shown.
                ShowDownloadUnsuccessfulErrorMessage(errorMessage);
            }

            return returnResult;
        }

        /// <summary>
        /// This method is used to Display the Download unsuccessful error message.
        /// </summary>
        /// <param name="errorMessage"></param>
        private void ShowDownloadUnsuccessfulErrorMessage(string errorMessage)
        {
            if (!string.IsNullOrEmpty(errorMessage))
            {
                CultureInfo currentFrameworkCultureInfo = kernel.ServicesManager.GetUICulture();
                if (currentFrameworkCultureInfo != null)
                {
                    // Setting the culture affects every later lookup of these resources.
                    Properties.Resources.Culture = currentFrameworkCultureInfo;
                }

                // Create a object of the class msgConf to customize the icons present inthe message box
                MsgConf messageBoxConfiguration = new MsgConf(MsgIco.MsgInformation, MsgStyle.Modal,
                    MsgBt.MsgOk, Properties.Resources.Message_Title_Download_Status);

                List<string> messageToDisplay = new List<string>
                {
                    errorMessage
                };

                (DeviceBrickInstance as DeviceBrick)?.functionManager.DisplayMessageDialogBox(messageBoxConfiguration, messageToDisplay);
            }
        }
        #endregion DownloadConfPackage
    }
}
