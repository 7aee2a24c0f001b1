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
    /// Concrete service to transfer the Embedded Ethernet setup of our Optimum DTM
    /// </summary>
    public class EmbeddedEthernetService : EmbeddedEthernetConfigurationTransferBase
    {
        /// <summary>
        /// Declared but never assigned in this class.
        /// </summary>
        private AtlasParametersManagerPort _atsOptimumParameterManagerPort = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="EmbeddedEthernetService"/> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public EmbeddedEthernetService(IDeviceBrick serviceOwner) : base("EmbeddedEthernetService", serviceOwner)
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
                // The base result is used as is while a card is present; only without a card is it
                // replaced by the download check.
                canLoadData = base.BeforeExecute();
                // Set before the card check so paths are ready for either card state.
                SetEthernetFilesInfo(EncoderFileNameParameter, EncoderFilePathParameter, EncoderFileSignatureParameter);
                // The embedded port's download check applies only when no communication card is
                // fitted.
                if (!IsCommunicationCardExists())
                {
                    canLoadData = CanDownloadEthernetConfiguration();
                }
            }
            catch (Exception)
            {
            }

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
                // Unlike the advanced service, no card check here: download, refresh and upload
                // always run.
                if (arguments != null && arguments.Length >= 3 &&
                    (arguments[0] is SortedDictionary<string, byte[]> dictOfLDrive) &&
                    (arguments[1] is string fileNameDownload) &&
                    (arguments[2] is string fileVersion))
                {
                    // Returns null if the file is already in the dictionary or the model has no
                    // content for it.
                    results = DownloadEthernetModule(dictOfLDrive, fileNameDownload, fileVersion);
                }
                else if (arguments != null && (arguments.Length != 0 && (arguments[0] is string textValidationRefresh) &&
                                               textValidationRefresh.Equals("ValidateUploadRefresh")))
                {
                    // isSignatureValidity is filled by the base; both flags go back in this order.
                    bool isUpdateDone = ValidateUploadRefresh(out var isSignatureValidity);
                    results = new object[] { isUpdateDone, isSignatureValidity };
                }
                else if (arguments != null && (arguments.Length >= 3 && (arguments[0] is string textUploadRefresh) &&
                                               textUploadRefresh.Equals("UploadRefreshEthernet")))
                {
                    if ((arguments[1] is string fileName) &&
                        (arguments[2] is byte[] encoderFileContent))
                    {
                        // Unknown file names leave results null.
                        if (DictionaryOfFileNamesAndTheirVersion.ContainsKey(fileName))
                        {
                            string modelDataName = fileName;
                            // Captures the IP values before SetFileContent replaces them, for the
                            // check after upload.
                            ReadIpRelatedInfoBeforeUpload();
                            DeviceParameterModel.SetFileContent(fileName, DictionaryOfFileNamesAndTheirVersion[fileName], encoderFileContent,
                                modelDataName, CurrentUcAttribute?.AsString());
                            // True only if the signature matches, is stored, and the IP check
                            // passes.
                            results = new object[] { ValidateAndUpdateEthernetSignature(encoderFileContent) };
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Null when nothing matched or an exception was swallowed.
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
                //Read ethernet signature file
                string signatureFileContent = string.Empty;
                // Read from "Proc:/Mod", while download packages the file under "/Modules".
                byte[] sigFileContent = new UploadFileUtility(this.ProtocolsManager).UploadConfPackageFile("Proc:/Mod" + DriveSignatureFileFullPath);
                if (sigFileContent != null)
                {
                    // Hyphenated hex, e.g. "0A-FF"; stays empty if the device returned nothing,
                    // and empty is still written below.
                    signatureFileContent = BitConverter.ToString(sigFileContent);
                }
                //Update device config state parameter
                DeviceConfigStateCounterUtility.UpdateEthernetSignature(GetDeviceConfigStateParam(), signatureFileContent,
                   DeviceConfigStateCounterUtility.StateOperation.Download);
            }
            catch (Exception)
            {
            }
            finally
            {
                // Always reached, even if the signature upload threw.
                base.EndExecute();
            }
        }
        /// <summary>
        /// These names pick the built-in port's file entries; the advanced service uses ADV_BOARD
        /// names.
        /// </summary>
        protected override string EncoderFileNameParameter => "BASIC_BOARD_EncoderFile_Name";
        protected override string EncoderFilePathParameter => "BASIC_BOARD_File_Path";

        protected override string EncoderFileSignatureParameter => "BASIC_BOARD_Signature_File_Path";
        /// <summary>
        /// Gets the Ethernet Signature file from the active drive.
        /// </summary>
        /// <param name="path">The path of the file on the active drive.</param>
        /// <returns>Ethernet Signature file content.</returns>
        private byte[] GetEthernetSignatureFile(string path)
        {
            return new UploadFileUtility(this.ProtocolsManager).UploadConfPackageFile(path);
        }
        /// <summary>
        /// Downloads the Ethernet configuration module onto the active drive.
        /// </summary>
        /// <param name="dictionaryOfFileNameAndData">The file name and the content</param>
        /// <param name="fileNameDownload">Name of the file to be downloaded.</param>
        /// <param name="fileVersion">Version of the file.</param>
        /// <returns>Execution results.</returns>
        private object[] DownloadEthernetModule(SortedDictionary<string, byte[]> dictionaryOfFileNameAndData,
            string fileNameDownload, string fileVersion)
        {
            object[] results = null;
            string filePath = "/Modules" + DriveFilePath;
            string fileSignaturePath = "/Modules" + DriveSignatureFileFullPath;
            // Already present means nothing is added and null is returned.
            if (!dictionaryOfFileNameAndData.ContainsKey(filePath))
            {
                byte[] encoderFileContent = DeviceParameterModel?.GetFileContent(fileNameDownload, fileVersion, string.Empty);

                if (encoderFileContent != null)
                {
                    dictionaryOfFileNameAndData.Add(filePath, encoderFileContent);
                    // Indexer overwrites any earlier signature so it pairs with the content just
                    // added; MD5 gives 16 bytes.
                    dictionaryOfFileNameAndData[fileSignaturePath] = MD5.Create().ComputeHash(encoderFileContent);
                    results = new object[] { true };
                }
            }

            return results;
        }

        /// <summary>
        /// Validates and updates the encoder file in the drive.
        /// </summary>
        /// <param name="fileContent">Encoder file content.</param>
        /// <returns>Validation results.</returns>
        private bool ValidateAndUpdateEthernetSignature(byte[] fileContent)
        {
            bool isValidationSuccess = false;
            byte[] sigFileContent = GetEthernetSignatureFile("Proc:/Mod" + DriveSignatureFileFullPath);
            // Nothing is written unless the uploaded content matches the device signature.
            if (DeviceConfigStateCounterUtility.CompareEthSignature(fileContent, sigFileContent))
            {
                // The IP check is skipped if the signature write failed.
                isValidationSuccess = UpdateEthernetSignature(sigFileContent) && CheckIpRelatedInfoAfterUpload();
            }

            return isValidationSuccess;
        }

        /// <summary>
        /// Updates the Ethernet Signature.
        /// </summary>
        /// <param name="ethernetSignature"> ethernet signature.</param>
        /// <returns>True if update is success.</returns>
        private bool UpdateEthernetSignature(byte[] ethernetSignature)
        {
            bool isSignatureWritten = false;
            // Same hyphenated hex form as EndExecute, so both paths store comparable strings.
            var ethernetSignatureStr = BitConverter.ToString(ethernetSignature);
     
            DeviceConfigStateParameters deviceConfigStateParameters = GetDeviceConfigStateParam();
            if (deviceConfigStateParameters != null)
            {
                // Writes the base Ethernet signature, not the option card one.
                isSignatureWritten = DeviceConfigStateCounterUtility.UpdateEthernetSignature(deviceConfigStateParameters, ethernetSignatureStr,
                   DeviceConfigStateCounterUtility.StateOperation.Download);
            }

            return isSignatureWritten;
        }
    }
}
