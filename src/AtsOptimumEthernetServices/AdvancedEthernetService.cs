/*
 * Transfers the Ethernet encoder configuration of a communication card to and from the drive, and
 * does so only when BeforeExecute has found such a card. BeforeExecute binds the parameter manager
 * port, the protocols manager and the "DeviceParameters" model, and records the card flag that
 * every later step checks. DoExecute picks one of three actions from the shape of its arguments:
 * adding the encoder file and its MD5 hash to a download set, reporting the upload-refresh
 * validation, or storing uploaded content and checking it against the drive's signature file.
 * EndExecute reads the signature file back from the drive and records it as the option Ethernet
 * signature before the base cleanup runs. Each entry point swallows exceptions and returns its
 * default result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using AtsOptimumParameterManager;
using AtsOptimumServicesCommon;
using AtsOptimumServicesCommon.Utilities;
using CommonDtmServices.BaseTransferService.Ethernet;
using CommonDtmShared.DeviceConfigurationCountersImpl;
using CommonParameterTemplates;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;

namespace AtsOptimumEthernetServices
{
    /// <summary>
    /// Represents the Advanced Ethernet service.
    /// </summary>
    public class AdvancedEthernetService : AdvancedEthernetConfigurationTransferBase
    {
        /// <summary>
        /// Only BeforeExecute sets this flag, so every card-dependent branch stays inactive until
        /// BeforeExecute has run.
        /// </summary>
        private bool _isCommunicationCardExists = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="AdvancedEthernetService"/> class with the specified service owner.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public AdvancedEthernetService(IDeviceBrick serviceOwner) : base("AdvancedEthernetService", serviceOwner)
        {
        }

        /// <summary>
        /// Methods called before Execute.
        /// </summary>
        /// <returns>true if the execution can be launched, false instead.</returns>
        public override bool BeforeExecute()
        {
            bool canLoadData = false;

            try
            {
                // The "as" cast gives null when the manager is not a ParametersManagerPort, and
                // the null-conditional chain then leaves DeviceParameterModel null as well.
                DtmParameterManagerPort = DeviceBrickInstance?.ParentDevice?.ParametersManager as ParametersManagerPort;
                ProtocolsManager = DeviceBrickInstance?.ProtocolsManager;
                DeviceParameterModel = DtmParameterManagerPort?.GetModel("DeviceParameters");
                _isCommunicationCardExists = IsCommunicationCardExists();
                InitializeDictOfFileNamesAndTheirVersions();

                // With no card present, the file info is never set and the method returns false.
                if (_isCommunicationCardExists)
                {
                    SetEthernetFilesInfo(EncoderFileNameParameter, EncoderFilePathParameter, EncoderFileSignatureParameter);
                    canLoadData = CanDownloadEthernetConfiguration();
                }
            }
            catch (Exception)
            {
            }

            // Any exception thrown above leaves canLoadData at false.
            return canLoadData;
        }

        /// <summary>
        /// Execute the functionality of this service. DO NOT CALLED DIRECTLY ! Call execute instead.
        /// </summary>
        /// <param name="arguments">The parameter of the service execute function</param>
        /// <returns>depends on the inheritance</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            object[] results = null;

            try
            {
                // This branch is tested first, but it cannot clash with the command branches,
                // because a string first argument never matches SortedDictionary.
                if (arguments != null && arguments.Length >= 3 &&
                    (arguments[0] is SortedDictionary<string, byte[]> dictOfLDrive) &&
                    (arguments[1] is string fileNameDownload) &&
                    (arguments[2] is string fileVersion))
                {
                    if (_isCommunicationCardExists)
                    {
                        results = DownloadEthernetModule(dictOfLDrive, fileNameDownload, fileVersion);
                    }
                }
                else if (arguments != null && (arguments.Length != 0 && (arguments[0] is string textValidationRefresh) &&
                                               textValidationRefresh.Equals("ValidateUploadRefresh")))
                {
                    if (_isCommunicationCardExists)
                    {
                        bool isUpdateDone = ValidateUploadRefresh(out var isSignatureValidity);
                        results = new object[] { isUpdateDone, isSignatureValidity };
                    }
                    else
                    {
                        // Without a card, the update is reported as done and the signature as not
                        // valid.
                        results = new object[] { true, false };
                    }
                }
                else if (arguments != null && (arguments.Length >= 3 && (arguments[0] is string textUploadRefresh) &&
                                               textUploadRefresh.Equals("UploadRefreshEthernet")))
                {
                    if ((arguments[1] is string fileName) &&
                        (arguments[2] is byte[] encoderFileContent))
                    {
                        // The file name must already be a key in the name-to-version dictionary,
                        // because its version is passed to SetFileContent.
                        if (_isCommunicationCardExists && DictionaryOfFileNamesAndTheirVersion.ContainsKey(fileName))
                        {
                            string modelDataName = fileName;
                            // IP-related info is read before the model content is overwritten, and
                            // CheckIpRelatedInfoAfterUpload is called later during validation.
                            ReadIpRelatedInfoBeforeUpload();
                            DeviceParameterModel.SetFileContent(fileName, DictionaryOfFileNamesAndTheirVersion[fileName], encoderFileContent,
                                modelDataName, CurrentUcAttribute?.AsString());
                            results = new object[] { ValidateAndUpdateEthernetSignature(encoderFileContent) };
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Null means that no branch matched, that the card was absent on the download or
            // upload path, that the file was unknown, or that an exception was caught.
            return results;
        }

        /// <summary>
        /// Methods called at the end of Execute - always called.
        /// </summary>
        /// <returns>No return.</returns>
        public override void EndExecute()
        {
            try
            {
                if (_isCommunicationCardExists)
                {
                    string signatureFileContent = string.Empty;
                    // The drive path is "Proc:/Mod" joined with the signature file path. If
                    // nothing comes back, the recorded signature is an empty string.
                    byte[] sigFileContent = new UploadFileUtility(this.ProtocolsManager).UploadConfPackageFile("Proc:/Mod" + DriveSignatureFileFullPath);
                    if (sigFileContent != null)
                    {
                        // BitConverter.ToString formats bytes as hyphen-separated hex pairs, for
                        // example { 0x0A, 0x1B } becomes "0A-1B".
                        signatureFileContent = BitConverter.ToString(sigFileContent);
                    }
                    DeviceConfigStateCounterUtility.UpdateOptionEthernetSignature(GetDeviceConfigStateParam(), signatureFileContent,
                        DeviceConfigStateCounterUtility.StateOperation.Download);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Placed in finally, so the base cleanup runs even when the upload or the update
                // throws.
                base.EndExecute();
            }
        }
        protected override string EncoderFileNameParameter => "ADV_BOARD_EncoderFile_Name";
        protected override string EncoderFilePathParameter => "ADV_BOARD_File_Path";

        protected override string EncoderFileSignatureParameter => "ADV_BOARD_Signature_File_Path";
        /// <summary>
        /// Gets the Ethernet signature file from the drive.
        /// </summary>
        /// <param name="path">The path of the file on the drive.</param>
        /// <returns>content of the file.</returns>
        private byte[] GetEthernetSignatureFile(string path)
        {
            return (new UploadFileUtility(this.ProtocolsManager).UploadConfPackageFile(path));
        }

        /// <summary>
        /// Downloads the Ethernet configuration module onto the drive.
        /// </summary>
        /// <param name="dictionaryOfFileNameAndData">The file name and the content</param>
        /// <param name="fileNameDownload">Name of the file to be downloaded.</param>
        /// <param name="fileVersion">Version of the file.</param>
        /// <returns>execution results.</returns>
        private object[] DownloadEthernetModule(SortedDictionary<string, byte[]> dictionaryOfFileNameAndData,
            string fileNameDownload, string fileVersion)
        {
            object[] results = null;
            // Keys in the download set are "/Modules" followed by the drive path of the encoder
            // file or of its signature file.
            string filePath = "/Modules" + DriveFilePath;
            string fileSignaturePath = "/Modules" + DriveSignatureFileFullPath;
            // If the encoder file is already in the set, nothing is added and the result is null.
            // This check also keeps the Add below from throwing on a duplicate key.
            if (!dictionaryOfFileNameAndData.ContainsKey(filePath))
            {
                // A null model or missing content leaves the result null.
                byte[] encoderFileContent = DeviceParameterModel?.GetFileContent(fileNameDownload, fileVersion, string.Empty);

                if (encoderFileContent != null)
                {                    
                    dictionaryOfFileNameAndData.Add(filePath, encoderFileContent);
                    // The indexer adds the 16-byte MD5 hash of the content under the signature
                    // key, or overwrites the hash if that key already exists.
                    dictionaryOfFileNameAndData[fileSignaturePath] = MD5.Create().ComputeHash(encoderFileContent);

                    results = new object[] { true };
                }
            }

            return results;
        }

        /// <summary>
        /// Validate the file content which is the encoder file.
        /// </summary>
        /// <param name="fileContent">The file content.</param>
        /// <returns>true if the validation is successful, false otherwise.</returns>
        private bool ValidateAndUpdateEthernetSignature(byte[] fileContent)
        {
            bool isValidationSuccess = false;
            // The current signature file is read from the drive and compared with the uploaded
            // encoder content.
            byte[] sigFileContent = GetEthernetSignatureFile("Proc:/Mod" + DriveSignatureFileFullPath);
            if (DeviceConfigStateCounterUtility.CompareEthSignature(fileContent, sigFileContent))
            {
                // The signature is written and the IP info is checked only when that comparison
                // succeeds. Because the && operator short-circuits, the IP check is skipped if the
                // write fails.
                isValidationSuccess = UpdateEthernetSignature(sigFileContent) && CheckIpRelatedInfoAfterUpload();
            }

            return isValidationSuccess;
        }
        /// <summary>
        /// Update the signature file parameter.
        /// </summary>
        /// <param name="ethernetSignature"> ethernet signature.</param>
        /// <returns>True if written successfully.</returns>
        private bool UpdateEthernetSignature(byte[] ethernetSignature)
        {
            bool isSignatureWritten = false;
            // The signature is stored as hyphenated hex text, in the same format EndExecute uses.
            var ethernetSignatureStr = BitConverter.ToString(ethernetSignature);

            DeviceConfigStateParameters deviceConfigStateParameters = GetDeviceConfigStateParam();
            // If no device configuration state parameters are available, nothing is written and
            // the method returns false.
            if (deviceConfigStateParameters != null)
            {
                isSignatureWritten = DeviceConfigStateCounterUtility.UpdateOptionEthernetSignature(deviceConfigStateParameters, ethernetSignatureStr,
                    DeviceConfigStateCounterUtility.StateOperation.Download);
            }

            return isSignatureWritten;
        }
    }
}
