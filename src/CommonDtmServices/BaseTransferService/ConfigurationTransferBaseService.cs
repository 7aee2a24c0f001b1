/*
 * Runs the shared steps of a configuration upload from a drive. It fetches a package through the
 * protocols manager's "UploadFile" communication service and unzips it into a name-to-bytes
 * dictionary. It then splits any embedded Conf.pck container into separate files, kept in sorted
 * name order. BeforeExecute and EndExecute set and clear an UploadStarted environment flag and
 * reset the current-operation attribute, and a drive signature read before the upload can be
 * compared with one read afterwards. The decode step reads only what the unzip step stored, and
 * the unzip step reads the bytes the upload returned, so they depend on that sequence. Progress
 * reaches listeners only after UpdateProgressDocument has built the XML that NotifyProgress fills
 * in.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using ArchitectureLayer.Services;
using CommonDtmServices.BaseTransferService.ServicesHandlers;
using CommonDtmShared.Common;
using CommonDtmShared.DeviceConfigurationCountersImpl;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using FMP.FileTransfert;
using Ionic.Zip;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using CommonDtmServices.Properties;
using CommonParametersManager;
using ParametersManager.Services;
using ParametersManager.Valorizations.Attributes;

namespace CommonDtmServices.BaseTransferService
{
    /// <summary>
    /// DoExecute here only reports success, so the transfer work lives in the lifecycle overrides
    /// and the protected helpers below.
    /// </summary>
    public abstract class ConfigurationTransferBaseService : SynchronousService
    {
        #region "Private Fields"

        /// <summary>
        /// Boolean environment flag, set to true in BeforeExecute and back to false in EndExecute.
        /// </summary>
        private const string UploadStarted = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#UploadStarted";

        /// <summary>
        /// Both stay null until UpdateProgressDocument runs, and until then NotifyProgress sends no
        /// event.
        /// </summary>
        private XmlElement _onProgressElement;
        private XmlDocument _progressDocument;
        /// <summary>
        /// Maps supported file names to versions, loaded from the device parameter model;
        /// BeforeExecute fails while this is null.
        /// </summary>
        protected Dictionary<string, string> DictionaryOfFileNamesAndTheirVersion;
        /// <summary>
        /// Dictionary from uploaded file
        /// </summary>
        protected Dictionary<string, byte[]> DictionaryOfUploadedFilesAndData;

        /// <summary>
        /// Make sure that the order of the file name should be sorted
        /// </summary>
        protected SortedDictionary<string, byte[]> DictionaryOfFileNameAndData;

        /// <summary>
        /// Captured by ReadSignatureBeforeUpload and compared in ValidateDriveSignatureAfterUpload.
        /// </summary>
        private string _driveSignatureBeforeUpload;
        /// <summary>
        /// Attribute to get information on the current UC
        /// </summary>
        protected IAttribute CurrentUcAttribute;

        /// <summary>
        /// device Brick instance
        /// </summary>
        protected readonly IDeviceBrick DeviceBrickInstance;

        /// <summary>
        /// Reference of protocols manager
        /// </summary>
        protected IProtocolsManagerPort ProtocolsManager;

        /// <summary>
        /// Device parameters model
        /// </summary>
        protected ParametersManager.Valorizations.Model.IModel DeviceParameterModel;

        /// <summary>
        /// Reset to false just before the UploadFile call and set to true once it returns, so it
        /// stays false if that call throws.
        /// </summary>
        protected bool UploadFileExecutionCompleted;

        /// <summary>
        /// True while a packed file name is being copied, so it is left true when a name length
        /// runs past the end of the data and the copy throws.
        /// </summary>
        protected bool FailedReadingFilePath;
        protected SystemDeviceBrick SystemDeviceBrick;
        protected ParametersManagerPort DtmParameterManagerPort;
        /// <summary>
        /// Last percent sent; starting at 1 lets a first call that computes 0 (the hide request)
        /// still differ and be sent.
        /// </summary>
        protected ushort ProgressValue = 1;
        /// <summary>
        /// Set by UploadFile when the protocol is already in timeout. It is cleared at the start
        /// of each upload in UploadConfPackageFile.
        /// </summary>
        private bool timeoutOccured;
        #endregion

        /// <summary>
        /// The same resolution is repeated in BeforeExecute, so each execution sees the current
        /// bricks, ports and model.
        /// </summary>
        protected ConfigurationTransferBaseService(string serviceId, IDeviceBrick serviceOwner)
          : base(serviceId, serviceOwner)
        {
            DeviceBrickInstance = serviceOwner;
            InitializeMembers();
            InitializeDictOfFileNamesAndTheirVersions();
        }

        #region Overrides

        #region Public Overrides

        public override bool BeforeExecute()
        {
            var result = false;
            try
            {
                InitializeMembers();
                InitializeDictOfFileNamesAndTheirVersions();
                var uploadStartedAttr = this.SystemDeviceBrick?.ExtraDataParametersManager?.GetAttribute(UploadStarted);
                uploadStartedAttr?.ChangeFrom(this, true, true);
                // Short-circuits: base.BeforeExecute is not called when no supported-file
                // dictionary could be loaded.
                result = (DictionaryOfFileNamesAndTheirVersion != null) && base.BeforeExecute();
            }
            catch (Exception ex)
            {

            }
            // Any exception above leaves the result false, which refuses the execution.
            return result;
        }

        public override void EndExecute()
        {
            try
            {
                // An empty string clears the current DTM operation shown to the user.
                UpdateCurrentOperationAttribute(string.Empty);
                var uploadStartedAttr = this.SystemDeviceBrick?.ExtraDataParametersManager?.GetAttribute(UploadStarted);
                uploadStartedAttr?.ChangeFrom(this, false, true);
            }
            catch (Exception ex)
            {

            }
            finally
            {
                // Runs whether or not the attribute updates above succeeded.
                base.EndExecute();
            }
        }
        #endregion Public Overrides

        #region Virtual Methods
        protected virtual void ReadSignatureBeforeUpload()
        {
            try
            {
                // If the read throws, the previously stored signature is kept unchanged.
                _driveSignatureBeforeUpload = DeviceConfigStateCounterUtility.GetSignatureFromDrive(DeviceBrickInstance);
            }
            catch (Exception ex)
            {
            }
        }
        #endregion Virtual Methods

        #region Protected Overrides
        protected override object[] DoExecute(params object[] arguments)
        {
            return new object[] { true };
        }
        #endregion Protected Overrides

        #endregion Overrides

        /// <summary>
        /// Update UploadCurrentOperation attribute
        /// </summary>
        /// <param name="currentOperation"></param>
        protected void UpdateCurrentOperationLabel(string currentOperation)
        {
            try
            {
                // Only a StringAttribute is updated; an attribute of any other type is silently
                // left as is.
                var attribute = this.SystemDeviceBrick?.ExtraDataParametersManager?.GetAttribute(Utilities.DtmServiceConstants.CurrentOperationLabel);
                (attribute as StringAttribute)?.ChangeFrom(this, currentOperation, true);
            }
            catch (Exception ex)
            {

            }
        }

        protected IAttribute GetFdtIdentification()
        {
            IAttribute attribute = null;
            try
            {
                // Yields null when the attribute is missing or the lookup throws.
                attribute = this.SystemDeviceBrick?.ExtraDataParametersManager?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#FdtToolIdentification|ATB#Name");
            }
            catch (Exception ex)
            {

            }
            return attribute;
        }

        protected void UpdateOperateTimeStampAttribute()
        {
            try
            {
                // Uses local time and the current culture, on a 12-hour clock with an AM/PM
                // designator.
                var attribute = this.SystemDeviceBrick?.ExtraDataParametersManager?.GetAttribute(Utilities.DtmServiceConstants.OperateTimeStamp);
                (attribute as StringAttribute)?.ChangeFrom(this, System.DateTime.Now.ToString("d MMMM yyyy hh:mm:ss tt"), true);
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Conf.pck holds back-to-back records: a one-byte name length (0 to 255), that many ASCII
        /// name bytes, a 4-byte big-endian size, then the content. Example: 03 'a' 'b' 'c' 00 00 00
        /// 02 'x' 'y' gives name "abc" and 2 content bytes, leaving the offset at 10.
        /// </summary>
        protected void DecodeThePckAndCompatibilityFiles()
        {
            try
            {
                // Rebuilt on every call, so results from an earlier upload never remain.
                DictionaryOfFileNameAndData = new SortedDictionary<string, byte[]>();
                // Fewer than three uploaded entries leaves the dictionary empty.
                if (DictionaryOfUploadedFilesAndData != null && DictionaryOfUploadedFilesAndData.Count >= 3)
                {
                    foreach (KeyValuePair<string, byte[]> keyValuePair in DictionaryOfUploadedFilesAndData)
                    {
                        // Matched case-insensitively; every other entry is copied unchanged in the
                        // else branch.
                        if (keyValuePair.Key.Equals("Conf.pck", StringComparison.InvariantCultureIgnoreCase))
                        {
                            var fileData = keyValuePair.Value;
                            var currentOffSet = 0;
                            while (currentOffSet < fileData.Length)
                            {
                                var filenameLength = fileData[currentOffSet];
                                var destinationArray = new byte[filenameLength];
                                currentOffSet += 1;
                                FailedReadingFilePath = true;
                                Array.Copy(fileData, currentOffSet, destinationArray, 0, destinationArray.Length);
                                var filePath = Encoding.ASCII.GetString(destinationArray);
                                currentOffSet += filenameLength;

                                FailedReadingFilePath = false;
                                var fileSizeInBytes = new byte[4];
                                Array.Copy(fileData, currentOffSet, fileSizeInBytes, 0, fileSizeInBytes.Length);
                                // The size is stored most significant byte first; reversing lets
                                // BitConverter read it on little-endian hardware, so 00 00 01 00
                                // yields 256.
                                Array.Reverse(fileSizeInBytes);
                                var fileSize = BitConverter.ToUInt32(fileSizeInBytes, 0);
                                currentOffSet += fileSizeInBytes.Length;

                                // A size larger than the remaining bytes ends the whole method,
                                // keeping what was added so far and skipping entries not yet
                                // visited.
                                if (fileSize > (uint)(fileData.Length - currentOffSet))
                                {
                                    return;
                                }

                                var fileContent = new byte[fileSize];
                                Array.Copy(fileData, currentOffSet, fileContent, 0, fileContent.Length);
                                currentOffSet += fileContent.Length;

                                // Removes NUL padding and leading slashes, so "/dir/a.xml" becomes
                                // "dir/a.xml".
                                filePath = filePath.Trim(new char[] { (char)0 });
                                filePath = filePath.TrimStart(new char[] { '/' });

                                // On duplicate paths the first record wins.
                                if (!DictionaryOfFileNameAndData.ContainsKey(filePath))
                                {
                                    DictionaryOfFileNameAndData.Add(filePath, fileContent);
                                }
                            }
                        }
                        else
                        {
                            if (!DictionaryOfFileNameAndData.ContainsKey(keyValuePair.Key))
                            {
                                DictionaryOfFileNameAndData.Add(keyValuePair.Key, keyValuePair.Value);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }


        /// <summary>
        /// Asks ParametersManagerServices whether the given dataset change is allowed. Returns
        /// true for None; false when the service is not registered, when the reply is not a
        /// boolean, or on any exception.
        /// </summary>
        protected bool ValidateModification(TypeOfDatasetChange typeOfDataSetChange)
        {
            // The default is true only for None; any other change type must be confirmed by the
            // service.
            var dataSetModification = typeOfDataSetChange == TypeOfDatasetChange.None;
            try
            {
                if (typeOfDataSetChange != TypeOfDatasetChange.None)
                {
                    var serviceId = "ParametersManagerServices";
                    // An unregistered service leaves the false default in place.
                    if (this.DeviceBrickInstance?.Kernel?.ServicesManager != null && this.DeviceBrickInstance.Kernel.ServicesManager.SynchronousServiceRegistered(serviceId))
                    {
                        // Validate modifications
                        object[] arguments = { PMServicesType.ALLOW_MODIFICATIONS, typeOfDataSetChange };
                        var result = this.DeviceBrickInstance.Kernel.ServicesManager.ExecuteInternalService(serviceId, arguments);
                        if (result != null && result.Length > 0)
                        {
                            if (result[0] is bool)
                            {
                                dataSetModification = (bool)result[0];
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return dataSetModification;
        }

        /// <summary>
        /// Expects a reply of at least three elements: success flag, package bytes, failure
        /// message. Returns the bytes on success and null otherwise.
        /// </summary>
        protected byte[] UploadConfPackageFile(FileTransferArgs fileTransferArgs)
        {
            byte[] confPackageFileData = null;
            try
            {
                var transferOk = false;
                string transferFailureMessage = null;

                object[] obj = null;
                UploadFileExecutionCompleted = false;
                // Cleared so that a timeout flagged during an earlier upload does not trigger the
                // interruption screen.
                timeoutOccured = false;

                obj = UploadFile(fileTransferArgs);

                UploadFileExecutionCompleted = true;
                if (obj != null && obj.Length > 2)
                {
                    // Parsing the text form accepts both a boxed bool and a "True"/"False" string;
                    // anything else leaves transferOk false.
                    bool.TryParse(obj[0].ToString(), out transferOk);
                    if (transferOk)
                    {
                        confPackageFileData = obj[1] as byte[];
                    }
                    else
                    {
                        transferFailureMessage = obj[2] as string;
                    }
                }

                // Shows the interruption screen when the link timed out during the transfer or was
                // already in timeout before it.
                if ((ProtocolsManager?.IsInTimeout() ?? false) || timeoutOccured)
                {
                    DisplayModalDialogBox("TransferInterruptionDangerScreen", false, null);
                }

                if (!transferOk)
                {
                    // A null or empty message displays nothing.
                    DisplayFileNotTransferredError(transferFailureMessage);
                }

            }
            catch (Exception ex)
            {

            }
            return confPackageFileData;
        }

        private void DisplayFileNotTransferredError(string errorMessage)
        {
            if (!string.IsNullOrEmpty(errorMessage))
            {
                CultureInfo cultureInfo = DeviceBrickInstance?.Kernel?.ServicesManager?.GetUICulture();
                if (cultureInfo != null)
                {
                    // Resources.Culture is shared, so this also affects every later resource
                    // lookup.
                    Resources.Culture = cultureInfo;
                }
                var msgConfig = new RENLAVO.FM.MsgConf(RENLAVO.FM.MsgIco.Warning, RENLAVO.FM.MsgStyle.Standard, RENLAVO.FM.MsgBt.OK, Resources.Message_Title_Upload_Status);
                var lines = new List<string> { errorMessage };
                (this.DeviceBrickInstance as DeviceBrick)?.functionManager.DisplayMessageDialogBox(msgConfig, lines);
            }
        }

        private object[] UploadFile(FileTransferArgs fileTransferArgs)
        {
            object[] result = null;
            // A null ProtocolsManager makes this comparison false, so it is handled like a
            // timeout.
            if (this.ProtocolsManager?.IsInTimeout() == false)
            {
                result = ProtocolsManager?.ExecuteCommunicationService("UploadFile", fileTransferArgs);
            }
            else
            {
                result = null;
                timeoutOccured = true;
            }
            return result;
        }

        private bool UpdateCurrentOperationAttribute(string valueString)
        {
            // Returns false when the attribute is missing or the change is not applied.
            var operationAttribute = this.SystemDeviceBrick?.ExtraDataParametersManager?.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentDtmOperation")
                as IAttribute;

            return operationAttribute != null && operationAttribute.ChangeFrom(this, valueString, true);
        }

        /// <summary>
        /// True only when a non-empty signature read now equals the stored one; a missing earlier
        /// signature gives false.
        /// </summary>
        protected bool ValidateDriveSignatureAfterUpload()
        {
            bool result = false;
            try
            {
                string driveSignatureAfterUpload = DeviceConfigStateCounterUtility.GetSignatureFromDrive(DeviceBrickInstance);
                if (!string.IsNullOrEmpty(driveSignatureAfterUpload))
                {
                    result = driveSignatureAfterUpload.Equals(_driveSignatureBeforeUpload);
                }
            }
            catch (Exception ex)
            {

            }
            return result;
        }

        /// <summary>
        /// Raise the Event OnProgress
        /// </summary>
        /// <param name="title">Equal null to hide the progress bar</param>
        /// <param name="total">Zero to hide the progress bar</param>
        /// <param name="current">100% considered if currnet is greater or equal to total</param>
        protected void NotifyProgress(string title, uint total, uint current)
        {
            ushort progressValue = 0;
            // Only this exact combination means "hide": it sends an empty title with 0 percent.
            if (title == null && total == 0 && current == 0)
            {
                title = "";
            }
            else
            {
                // Also covers total 0 with a non-zero current, which avoids dividing by zero.
                // Example: total 200 and current 50 give 5000 / 200 = 25.
                if (current >= total)
                {
                    progressValue = 100;
                }
                else
                {
                    progressValue = (ushort)((current * 100) / total);
                }
            }

            // Only a changed percent is sent, so a new title with the same percent is not
            // published.
            if (ProgressValue != progressValue)
            {
                if (this.kernel?.ServicesManager != null)
                {
                    // ProgressValue is not updated here, so a later call retries once the document
                    // exists.
                    if (_onProgressElement?.Attributes != null)
                    {
                        ProgressValue = progressValue;
                        _onProgressElement.Attributes["title"].Value = title;
                        _onProgressElement.Attributes["percent"].Value = progressValue.ToString(CultureInfo.InvariantCulture);
                        // Sends markup such as <OnProgress title="..." percent="25" />.
                        kernel.ServicesManager.NotifyEvent("OnProgress", _progressDocument.InnerXml);
                    }
                }
            }
        }

        protected void UpdateProgressDocument()
        {
            // Built once, after which later calls only reuse the same element and attributes.
            if (_progressDocument == null)
            {
                _progressDocument = new XmlDocument();
                _onProgressElement = _progressDocument.CreateElement("OnProgress");


                if (_onProgressElement != null)
                {
                    _progressDocument.AppendChild(_onProgressElement);
                    XmlAttribute titleAttribute = _progressDocument.CreateAttribute("title");
                    _onProgressElement.Attributes.Append(titleAttribute);
                    XmlAttribute progressAttribute = _progressDocument.CreateAttribute("percent");
                    _onProgressElement.Attributes.Append(progressAttribute);
                }
            }
        }

        /// <summary>
        /// Keys entries by the text after the last '/', so "cfg/a.xml" becomes "a.xml". Folders are
        /// skipped, and the first entry with a given name wins. Errors from reading the archive
        /// itself propagate to the caller.
        /// </summary>
        protected void UnZipTheConfPackageFile(byte[] confPackageFileData)
        {
            //UnCompress the conf.pck file contents
            using (var reader = new ZipInputStream(new MemoryStream(confPackageFileData)))
            {
                DictionaryOfUploadedFilesAndData = new Dictionary<string, byte[]>();
                ZipEntry zipEntry;
                while ((zipEntry = reader.GetNextEntry()) != null)
                {
                    if (!zipEntry.IsDirectory && zipEntry.FileName != null)
                    {
                        var indexPos = zipEntry.FileName.LastIndexOf("/", StringComparison.Ordinal);
                        var fileName = zipEntry.FileName;
                        if (indexPos != -1)
                        {
                            indexPos += 1;
                            fileName = zipEntry.FileName.Substring(indexPos, zipEntry.FileName.Length - indexPos);
                        }
                        // A failure on one entry skips only that entry.
                        try
                        {
                            if (!DictionaryOfUploadedFilesAndData.ContainsKey(fileName))
                            {
                                using (var entryContent = new MemoryStream())
                                {
                                    // Copies only the current entry's uncompressed content from
                                    // the stream.
                                    reader.CopyTo(entryContent);
                                    var result = entryContent.ToArray();
                                    DictionaryOfUploadedFilesAndData.Add(fileName, result);
                                }
                            }
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                }
            }
        }
        /// <summary>
        /// Initialize the dictionary of supported file names and their versions
        /// </summary>
        protected void InitializeDictOfFileNamesAndTheirVersions()
        {
            try
            {
                // Loaded only while null or empty, so once filled it is never reloaded.
                if (DictionaryOfFileNamesAndTheirVersion == null || DictionaryOfFileNamesAndTheirVersion.Count == 0)
                {
                    DeviceParameterModel = this.DtmParameterManagerPort?.GetModel("DeviceParameters");
                    if (DeviceParameterModel != null)
                    {
                        DictionaryOfFileNamesAndTheirVersion = DeviceParameterModel.GetSupportedFileDetails();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Copies the name assembled from the RAM configuration into the environment model; false
        /// when the handler cannot be built or the change is not applied.
        /// </summary>
        protected bool UpdateDeviceNameToEnvModel()
        {
            DeviceNameDataHandler deviceNameHandler = null;
            try
            {
                deviceNameHandler = new DeviceNameDataHandler(SystemDeviceBrick);
            }
            catch (Exception ex)
            {

            }
            return deviceNameHandler?.UpdateDeviceNameToEnvModel(deviceNameHandler?.GetDeviceNameFromModel()) ?? false;
        }

        /// <summary>
        /// Order matters: the parameter port must be set before the model is fetched, and the root
        /// brick before the CurrentUC attribute is looked up.
        /// </summary>
        private void InitializeMembers()
        {
            DtmParameterManagerPort = this.DeviceBrickInstance?.ParametersManager as ParametersManagerPort;
            ProtocolsManager = this.DeviceBrickInstance?.ProtocolsManager;
            DeviceParameterModel = this.DtmParameterManagerPort?.GetModel("DeviceParameters");
            SystemDeviceBrick = DeviceBrickInstance?.GetRootDevice() as SystemDeviceBrick;
            CurrentUcAttribute = (this.SystemDeviceBrick?.ExtraDataParametersManager?.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentUC")) as IAttribute;
        }

        private int? DisplayModalDialogBox(string panelId, bool showBorder, params object[] userData)
        {
            int? modalResult = null;
            try
            {
                // showBorder selects the bordered or the borderless dialog variant.
                var infoFdtModalResult = showBorder ?
                    (object[])this.SystemDeviceBrick?.FunctionManager?.DisplayComplexDialogBox(panelId, userData) :
                    (object[])this.SystemDeviceBrick?.FunctionManager?.DisplayComplexDialogBoxNoBorder(panelId, userData);

                if (infoFdtModalResult != null)
                {
                    // Modal result
                    modalResult = Convert.ToInt32(infoFdtModalResult[0]);
                }
            }
            catch (Exception ex)
            {

            }
            return modalResult;
        }
    }
}
