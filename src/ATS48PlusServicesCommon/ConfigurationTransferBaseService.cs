using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using CommonDtmShared;
using CommonDtmShared.Ethernet;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using RENLAVO.ProtMgr.Architecture;
using CommonParameterTemplates;
using ArchitectureLayer.Services;
using Ats48PlusParameterManager;
using Ats48PlusSystemServices;
using FMP.FileTransfert;
using ATS48PlusServicesCommon.Properties;
using CommonDtmShared.Common;
using CommonDtmServices.BaseTransferService.ServicesHandlers;
using RENLAVO.FM;
using Ionic.Zip;
using KernelInterfaces.Techno;
using System.IO;
using System.Security.Cryptography;
using CommonDtmShared.DeviceConfigurationCountersImpl;
using DD;
using ParametersManager.Services;
using System.Globalization;

namespace ATS48PlusServicesCommon
{
    /// <summary>
    /// Class that has the basic methods for the configuration upload services
    /// </summary>
    /// 
    public abstract class ConfigurationTransferBaseService : SynchronousService
    {
        private const string UploadStarted = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#UploadStarted";
        protected readonly IDeviceBrick DeviceBrickInstance;

        /// <summary>
        /// The system device object
        /// </summary>
        protected SystemDeviceBrick SystemDeviceBrick;

        /// <summary>
        /// The parameter manager object
        /// </summary>
        protected AtlasParametersManagerPort Ats48PlusParameterManagerPort;

        /// <summary>
        /// The protocol manager object
        /// </summary>
        protected IProtocolsManagerPort ProtocolsManager;

        /// <summary>
        /// The device parameter model
        /// </summary>
        protected IModel DeviceParameterModel;

        /// <summary>
        /// Object holding relevant Ethernet information
        /// </summary>
        protected EthernetInfoHandler EtherNetInfoHandlerObject;

        /// <summary>
        /// Object to handle the UC(Use Case) related
        /// </summary>
        protected UploadCompatibilityHandler UploadCompatibilityHandlerObject;

        /// <summary>
        /// Cache of allowed to upload file names and their current indices that get uploaded for comparison & progress bar update
        /// </summary>
        protected Dictionary<string, string> DictionaryOfFileNamesAndTheirVersion;

        /// <summary>
        /// Cache of files that get uploaded after extracting the .zip package
        /// </summary>
        protected Dictionary<string, byte[]> DictionaryOfUploadedFilesAndData;

        /// <summary>
        /// Dictionary containing the path and the data of the files parsed from the ConfPackageFileData.
        /// </summary>
        protected SortedDictionary<string, byte[]> DictionaryOfFileNameAndData;

        #region Protected

        /// <summary>
        /// Flag to determine when UploadFileMethod completes execution
        /// </summary>
        protected bool UploadFileExecutionCompleted;

        /// <summary>
        /// Flag to determine when failed while reading filePath in decoding stage
        /// </summary>
        protected bool FailedReadingFilePath;

        /// <summary>
        /// Represents the UC attribute.
        /// </summary>
        protected IAttribute CurrentUcAttribute;

        /// <summary>
        /// Denotes the overall loading progress of the upload service multiplied by 100
        /// </summary>
        protected ushort ProgressValue = 1;

        /// <summary>
        /// Document that has the progress that actually gets notified further
        /// </summary>
        private XmlDocument _progressDocument;

        /// <summary>
        /// Element for inner Xml
        /// </summary>
        private XmlElement _onProgressElement;

        /// <summary>
        /// Signature of the drive before upload
        /// </summary>
        private string _driveSignatureBeforeUpload;

        /// <summary>
        /// Project ethernet information object
        /// </summary>
        private EthernetInfo _projectEthernetInfo;

        /// <summary>
        /// Option ethernet information object
        /// </summary>
        private EthernetInfo _deviceOptionEthernetInfo;

        #endregion Protected

        #region Private

        #endregion Private

        

        #region CTOR

        /// <summary>
        /// Constructor to initialize the service message Id and device brick instance
        /// </summary>
        /// <param name="serviceId">Represents the service message Id</param>
        /// <param name="serviceOwner">Represents the device brick instance</param>
        protected ConfigurationTransferBaseService(string serviceId, IDeviceBrick serviceOwner) : base(serviceId, serviceOwner)
        {
            DeviceBrickInstance = serviceOwner;
        }

        #endregion CTOR

        #region Methods

        /// <summary>
        /// Initialize the configuration ethernet information . 
        /// Start by querying the current ethernet information
        /// </summary>
        /// <returns> Returns the success status</returns>
        public override bool BeforeExecute()
        {
            bool beforeExecute = false;
            try
            {
                // The members must be set up before the file list, because
                // InitializeDictOfFileNamesAndTheirVersions uses the parameter manager port.
                InitializeMembers();
                InitializeDictOfFileNamesAndTheirVersions();
                IAttribute uploadStarted = SystemDeviceBrick?.ExtraDataParametersManager?.GetAttribute(UploadStarted);
                // The upload-started flag is raised before the base check. EndExecute clears it,
                // so the flag can stay set if BeforeExecute returns false and EndExecute never
                // runs.
                if (uploadStarted != null) uploadStarted.ChangeFrom(this, true);
                // Without a list of supported files, the base BeforeExecute is not called and the
                // service does not start.
                if (DictionaryOfFileNamesAndTheirVersion != null)
                {
                    beforeExecute = base.BeforeExecute();
                }
            }
            catch (Exception)
            {
                //ignore
            }

            return beforeExecute;
        }

        /// <summary>
        /// Execute the upload service
        /// </summary>
        /// <param name="arguments">Represents the arguments passed to the service</param>
        /// <returns>Returns the execution status</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Derived services do the real work. The base returns only a true result.
            return new object[] { true };

        }

        /// <summary>
        /// Restore the basic UI elements and remove the service from the available synchronous service list
        /// </summary> 
        public override void EndExecute()
        {
            try
            {
                // The current operation is cleared before the upload flag drops, so listeners
                // never see a finished upload that still shows an operation.
                UpdateCurrentOperationAttribute(string.Empty);
                IAttribute uploadStarted = SystemDeviceBrick?.ExtraDataParametersManager?.GetAttribute(UploadStarted);
                if (uploadStarted != null) uploadStarted.ChangeFrom(this, false);
            }
            catch (Exception)
            {
                //ignore
            }
            finally
            {
                // Mandatory in all cases.
                base.EndExecute();
            }
        }

        /// <summary>
        /// Updates the CurrentOperation label
        /// </summary>
        /// <param name="currentOperation"></param>
        protected void UpdateCurrentOperationLabel(string currentOperation)
        {
            try
            {
                StringAttribute currentOperationLabelAtt = SystemDeviceBrick?.ExtraDataParametersManager?.GetAttribute("MDL#Environment|CFG#DTMStatusBar|PRM#CurrentOperation_Area|ATB#label.Text") as StringAttribute;
                // Exceptions are swallowed, so a missing status bar attribute never disrupts the
                // upload.
                currentOperationLabelAtt?.ChangeFrom(this, currentOperation);
            }
            catch (Exception)
            {
                //ignore 
            }
        }

        /// <summary>
        /// This method handles the IP info update if it is corrupted. It normally happens when the previous
        /// download interrupted after the firmware download and before the config download.
        /// </summary>
        protected void CheckIpRelatedInfoAfterUpload()
        {
            try
            {
                // An attribute that does not exist is passed on as null, and AddObjectToString
                // then skips the refresh toggle.
                IAttribute ipInfoRefreshAtt = SystemDeviceBrick.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ApplicativeStates|ATB#RefreshIpInfo");
                bool cardExists = IsCommunicationCardExists();
                IConfiguration currConfig = DeviceParameterModel.GetConfiguration("RAM");
                if (cardExists)
                {
                    _deviceOptionEthernetInfo = EtherNetInfoHandlerObject.GetOptionEthernetInfoFromDevice(DeviceBrickInstance, currConfig);
                }
                
                //handle only if setup is ATV Controller
                if (DeviceBrickInstance.Kernel.IsControlInterfacePlus)
                {
                    //check only if communication option card exists
                    if (cardExists)
                    {
                        IAttribute projectIpInfoAttrib = SystemDeviceBrick.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ApplicativeStates|ATB#ProjectOptionIpInfo");
                        IAttribute deviceIpInfoAttrib = SystemDeviceBrick.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ApplicativeStates|ATB#DeviceOptionIpInfo");
                        
                        // A mismatch is flagged only when project info was captured before the
                        // upload by ReadIpRelatedInfoBeforeUpload. A null device-side value counts
                        // as different from any project value.
                        if (_projectEthernetInfo != null && !_projectEthernetInfo.Equals(_deviceOptionEthernetInfo))
                        {
                            AddObjectToString(projectIpInfoAttrib, deviceIpInfoAttrib, ipInfoRefreshAtt);
                            // When the tool name contains "Unity", the dialog gets a last argument
                            // of true instead of false. A null tool attribute throws here, the
                            // outer catch ends the method, and the model update further down is
                            // skipped.
                            if (!GetFdtIdentification().AsString().Contains("Unity"))
                            {
                                (DeviceBrickInstance as DeviceBrick)?.FunctionManager.DisplayComplexDialogBox("UploadEthernetWarningDialog", _projectEthernetInfo, _deviceOptionEthernetInfo, true, false);
                            }
                            else
                            {
                                (DeviceBrickInstance as DeviceBrick)?.FunctionManager.DisplayComplexDialogBox("UploadEthernetWarningDialog", _projectEthernetInfo, _deviceOptionEthernetInfo, true, true);
                            }
                            
                            // Reset the configuration state to default
                            GetDeviceConfigStateParam()?.ResetToDefaultValue();
                        }
                    }
                }
                //always do this
                if (cardExists)
                {
                    UpdateIpInModelOption(_deviceOptionEthernetInfo);
                }
            }
            catch (Exception)
            {
                //ignore
            }
        }
        
        /// <summary>
        /// Returns the FDT toolname
        /// </summary>
        /// <returns></returns>
        protected IAttribute GetFdtIdentification()
        {
            IAttribute fdttoolName = null;
            try
            {
                fdttoolName = SystemDeviceBrick.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#FdtToolIdentification|ATB#Name");
            }
            catch (Exception)
            {
                //ignore
            }

            return fdttoolName;
        }
        
        /// <summary>
        /// This method updates the timestamp of operatesettingpanel in Environment model
        /// </summary>
        /// <returns></returns>
        protected void UpdateOperateTimeStampAttribute()
        {
            try
            {
                (SystemDeviceBrick.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#OperateSettingPanelTimeStamp|ATB#value") as StringAttribute)?.ChangeFrom(this, DateTime.Now.ToString("d MMMM yyyy hh:mm:ss tt"));
            }
            catch (Exception)
            {
                //ignore
            }
            
        }

        /// <summary>
        /// Read the device/option card IP info before DTM upload starts
        /// </summary>
        protected void ReadIpRelatedInfoBeforeUpload()
        {
            try
            {
                // Project IP info is captured only for Control Interface Plus setups that have the
                // card. Otherwise the field keeps its earlier value, which is null on a fresh
                // instance.
                if (DeviceBrickInstance != null && DeviceBrickInstance.Kernel.IsControlInterfacePlus)
                {
                    if (IsCommunicationCardExists())
                    {
                        // Read the project ip related information
                        IConfiguration currentConfig = DeviceParameterModel?.GetConfiguration("RAM");
                        _projectEthernetInfo = EtherNetInfoHandlerObject.GetOptionEthernetInfoFromProject(currentConfig);
                    }
                }
            }
            catch (Exception)
            {
                //ignore
            }
        }

        protected DeviceConfigStateParameters GetDeviceConfigStateParam()
        {
            DeviceConfigStateParameters deviceConfigStateParam = null;
            try
            {
                deviceConfigStateParam = DeviceParameterModel?.GetConfiguration("DeviceConfigStateManagement")?.GetParameter("DeviceConfigStatePrm") as DeviceConfigStateParameters;
            }
            catch (Exception)
            {
                //ignore
            }
            return deviceConfigStateParam;
        }

        /// <summary>
        /// Reads the drive signature prior to Upload
        /// </summary>
        protected void ReadSignatureBeforeUpload()
        {
            try
            {
                // This signature must be read before anything changes the drive, because
                // ValidateDriveSignatureAfterUpload compares against it.
                _driveSignatureBeforeUpload = DeviceConfigStateCounterUtility.GetSignatureFromDrive(DeviceBrickInstance);
                // The refresh service is started on sub-devices only. Its result is ignored here.
                BeforeExecuteEthernetService("UploadRefreshEthernetService", null);
            }
            catch (Exception)
            {
                //ignore
            }
            
        }

        /// <summary>
        /// Decodes the package file and the de-serializes the data to get all the file data in sorted fashion in <see cref="DictionaryOfFileNameAndData"/>.
        /// The values should be saved based on the keyNames
        /// 1. ConfigCrcFile
        /// 2. ConfigPackageCrcFile
        /// 3. ConfigPackageFile
        /// <remarks>This method has to be used before any further operations</remarks>
        /// </summary>
        protected void DecodeThePckAndCompatibilityFiles()
        {
            try
            {
                // A new SortedDictionary is created on every call, so results from a previous run
                // never mix with this one. The sorted order puts the keys in ordinal path order.
                DictionaryOfFileNameAndData = new SortedDictionary<string, byte[]>();

                // Decoding runs only when at least three extracted files are present. Otherwise
                // the freshly created dictionary stays empty, which discards any earlier results.
                if (DictionaryOfUploadedFilesAndData != null && DictionaryOfUploadedFilesAndData.Count >= 3)
                {
                    foreach (KeyValuePair<string, byte[]> fileInfo in DictionaryOfUploadedFilesAndData)
                    {
                        //Decode the Pck file and add it to the dictionary.
                        if (fileInfo.Key.Equals("Conf.pck"))
                        {
                            //Decode begins------------
                            byte[] confData = fileInfo.Value;
                            // Conf.pck is a flat run of records with no header: one length byte,
                            // that many ASCII bytes of path, a 4-byte big-endian data length, then
                            // the data bytes. The loop reads records until the cursor reaches the
                            // end of the buffer.
                            int position = 0;
                            while (position < confData.Length)
                            {
                                // A path length is one byte, so a path holds at most 255
                                // characters. A length byte of 0 gives an empty path, and the
                                // record still consumes its length field and data.
                                byte stringLength = (byte)confData[position];
                                byte[] filePathByte = new byte[stringLength];
                                position++;
                                // The flag stays true only while the path bytes are being copied.
                                // If the record runs past the end of the buffer, Array.Copy
                                // throws, the catch below swallows it, and the flag remains set
                                // for callers to inspect.
                                FailedReadingFilePath = true;
                                Array.Copy(confData, position, filePathByte, 0, filePathByte.Length);
                                string filePath = Encoding.ASCII.GetString(filePathByte);
                                // The cursor moves past the path before the 4-byte length field is
                                // read. Moving it in any other order would misalign every record
                                // that follows.
                                position += stringLength;
                                FailedReadingFilePath = false;

                                byte[] dataLengthByte = new byte[4];
                                Array.Copy(confData, position, dataLengthByte, 0, dataLengthByte.Length);
                                // The length is stored most-significant byte first, and
                                // BitConverter reads in machine order, so the bytes are reversed
                                // first. Example: 00 00 01 2C becomes 2C 01 00 00, which reads as
                                // 300 on a little-endian machine.
                                Array.Reverse(dataLengthByte);
                                uint dataLength = BitConverter.ToUInt32(dataLengthByte, 0);
                                position += dataLengthByte.Length;

                                // dataLength is a uint taken straight from the package. If it
                                // reaches past the buffer, the copy below throws and decoding
                                // stops, leaving only the records added so far.
                                byte[] vData = new byte[dataLength];
                                Array.Copy(confData, position, vData, 0, vData.Length);
                                position += vData.Length;
                                // Padding NULs and a leading '/' are stripped so keys look like
                                // "Modules/Conf/...". Example: "/Modules/x\0\0" becomes
                                // "Modules/x".
                                filePath = filePath.Trim('\0');
                                filePath = filePath.TrimStart('/');

                                // When a path repeats, the first occurrence wins and later records
                                // with the same path are dropped silently.
                                if (!DictionaryOfFileNameAndData.ContainsKey(filePath))
                                {
                                    DictionaryOfFileNameAndData.Add(filePath, vData);
                                }
                            }
                            //---------------------- End
                        }
                        else if (!DictionaryOfFileNameAndData.ContainsKey(fileInfo.Key))
                        {
                            DictionaryOfFileNameAndData.Add(fileInfo.Key, fileInfo.Value);
                        }
                    }
                }   
            }
            catch (Exception)
            {
                //ignore
            }
        }

        /// <summary>
        /// This method to validates Modification if there is a change in DTM parameters.
        /// </summary>
        /// <param name="userCancelled"> Has a value indicating if the user has cancelled the upload process</param>
        /// <returns></returns>
        protected bool ValidateUploadRefresh(out bool userCancelled)
        {
            userCancelled = false;
            bool modificationValidated= false;
            try
            {
                if (DeviceBrickInstance.Kernel.IsControlInterfacePlus)
                {
                    TypeOfDatasetChange typeOfDataSetChange = TypeOfDatasetChange.NO_CHANGE;

                    if (IsCommunicationCardExists())
                    {
                        //Check IP related changes
                        IConfiguration config = DeviceParameterModel.GetConfiguration("EtherNetFileRelatedParameters");
                        string[] fileInfo = EtherNetInfoHandlerObject.GetAdvEthernetFilesInfo(config);

                        // Index 0 is the path on the device and index 1 is the file name in the
                        // model. Fewer than three entries skips the IP file check.
                        if (fileInfo != null && fileInfo.Length >= 3)
                        {
                            string devicePath = fileInfo[0];
                            string fileName = fileInfo[1];
                            if (!string.IsNullOrEmpty(devicePath) && !string.IsNullOrEmpty(fileName))
                            {
                                FileTransferArgs fileTransferArgs = new FileTransferArgs
                                {
                                    FileOpenMode = "r",
                                    FilePath = devicePath,
                                    OperationAborted = false
                                };
                                // read ip info from DTM project
                                byte[] ipInfoDataFromDtm = UploadConfPackageFile(fileTransferArgs);
                                if (ipInfoDataFromDtm != null)
                                {
                                    // The comparison uses the label "V1" and an empty final
                                    // argument. Its result is the change type passed to
                                    // ValidateModification.
                                    typeOfDataSetChange = DeviceParameterModel.ValidateFileContent(fileName, "V1", ipInfoDataFromDtm, string.Empty);
                                }
                            }
                        }
                        
                    }
                    // Check all other DTM parameter changes
                    userCancelled = !ValidateModification(typeOfDataSetChange);
                    //set result
                    modificationValidated = !userCancelled;
                }
                else
                {
                    modificationValidated = true;
                }
            }
            catch (Exception)
            {
                //ignore
            }
            return modificationValidated;
        }
        
        /// <summary>
        /// Validates is modification on Parameter values .
        /// If typeOfDataSetChange is no-change , no modification validation  is required.
        /// DisplayModificationValidationScreen is called only if typeOfDataSetChange value is not TypeOfDatasetChange.NO_CHANGE.
        /// </summary>
        /// <param name="typeOfDataSetChange">indicates the type of change on parameters when swapping the drive</param>
        /// <returns>Returns false if the command executed is null or it is user cancelled</returns>
        protected bool ValidateModification(TypeOfDatasetChange typeOfDataSetChange)
        {
            bool isModificationValid = false;
            try
            {
                // NO_CHANGE returns true. A missing service or a non-bool result returns false,
                // and callers cannot tell these cases apart from a refusal by the user.
                isModificationValid = typeOfDataSetChange == TypeOfDatasetChange.NO_CHANGE;
                if (typeOfDataSetChange != TypeOfDatasetChange.NO_CHANGE)
                {
                    const string serviceId = "ParametersManagerServices";
                    if (DeviceBrickInstance.Kernel.ServicesManager.SynchronousServiceRegistered(serviceId))
                    {
                        object[] parameters = { PMServicesType.VALIDATE_MODIFICATIONS, typeOfDataSetChange };
                        object[] validationCommandResult = DeviceBrickInstance.Kernel.ServicesManager.ExecuteInternalService(serviceId, parameters);

                        if (validationCommandResult != null && validationCommandResult.Length > 0)
                        {
                            if (validationCommandResult[0] is bool)
                            {
                                isModificationValid = (bool)validationCommandResult[0];
                            }
                        }
                    }
                    
                }
            }
            catch (Exception)
            {
                //ignore
            }
            
            return isModificationValid;
        }

        /// <summary>
        /// Upload the conf package file
        /// </summary>
        /// <param name="fileTransferArgs"></param>
        protected byte[] UploadConfPackageFile(FileTransferArgs fileTransferArgs)
        {
            // Read the file
            byte[] result = null;
            try
            {
                bool fileReadSuccess = false;
                string failureMessage = null;
                bool transferInterruption = false;
                object[] fileCache = null;
                UploadFileExecutionCompleted = false;
                IProtocolsManagerPort protocol = ProtocolsManager;
                // The comparison with false fails for a null protocol as well as for a timeout.
                // Both cases count as an interruption, and no transfer is attempted.
                if (protocol?.IsInTimeout() == false)
                {
                    fileCache = protocol?.ExecuteCommunicationService("UploadFile", fileTransferArgs);
                }
                else
                {
                    transferInterruption = true;
                }
                // Callers can poll this flag to know when the communication call has returned,
                // whether it succeeded or not.
                UploadFileExecutionCompleted = true;

                // The result array is read positionally: [0] is a success flag parsed from text,
                // [1] holds the bytes on success, and [2] holds the failure message. Arrays with
                // fewer than three items are ignored.
                if (fileCache != null && fileCache.Length > 2)
                {
                    bool.TryParse(fileCache[0].ToString(), out fileReadSuccess);
                    if (fileReadSuccess)
                    {
                        result = fileCache[1] as byte[];
                    }
                    else
                    {
                        failureMessage = fileCache[2] as string;
                    }
                }

                // The non-short-circuit '|' evaluates both sides. The danger screen appears if the
                // protocol reports a timeout now, or if the transfer was skipped before.
                if (((protocol?.IsInTimeout()) ?? false) | transferInterruption)
                {
                    UploadCompatibilityHandlerObject?.DisplayModalDialogBox("TransferInterruptionDangerScreen", false, null);
                }

                // A failure without any message shows no dialog. In that case the caller only sees
                // a null result.
                if (!fileReadSuccess && !string.IsNullOrEmpty(failureMessage) )
                {
                    // The resource culture is switched to the UI culture before the title is read,
                    // so the message box title appears in the tool's language. Resource.Culture is
                    // shared, so the change lasts beyond this call.
                    CultureInfo cultureInfo = DeviceBrickInstance.Kernel.ServicesManager.GetUICulture();
                    if (cultureInfo != null)
                    {
                        Resource.Culture = cultureInfo;
                    }
                    // Show Messagebox to the user
                    MsgConf msgConf = new MsgConf(MsgIco.MsgIcoInfo, MsgStyle.ModalApplication, MsgBt.MsgButtonOK, Resource.Message_Title_Upload_Status);
                    List<string> messages = new List<string> { failureMessage };
                    
                    (DeviceBrickInstance as DeviceBrick)?.functionManager.DisplayMessageDialogBox(msgConf, messages);
                }
            }
            catch (Exception)
            {
                //ignore
            }
            return result;
        }

        /// <summary>
        /// Validates the signature if it has changed after the upload of _conf.pck_ file.
        /// </summary>
        /// <returns>Returns true if the comparison of drive signature prior to upload matches the one after upload,
        /// otherwise false</returns>
        protected bool ValidateDriveSignatureAfterUpload()
        {
            bool validationResult = false;
            try
            {
                string signatureAfterUpload = DeviceConfigStateCounterUtility.GetSignatureFromDrive(DeviceBrickInstance);
                // Equals throws if the drive returns a null signature, and the catch then reports
                // false. A missing signature from before the upload also gives false, so an
                // unknown state is never treated as a match.
                validationResult = signatureAfterUpload.Equals(_driveSignatureBeforeUpload);
            }
            catch (Exception)
            {
                //ignore
            }
            return validationResult;
        }
        
        /// <summary>
        /// Notifying progress with a given title to ScreenManager
        /// </summary>
        /// <param name="title">Progress title to notify</param>
        /// <param name="total">Total value for calculating progress</param>
        /// <param name="current">Current value for calculating progress</param>
        protected void NotifyProgress(string title, uint total, uint current)
        {
            ushort notifyValue = 0;
            // Passing null, 0 and 0 is the reset call: it sends an empty title at 0%. Any other
            // combination with total 0 and current 0 takes the branch below and reports 100%.
            if (title == null && total == 0 && current == 0)
            {
                title = string.Empty;
            }
            else
            {
                // The percentage is current*100/total in unsigned integer math, so it rounds down.
                // Example: current 7 of total 9 gives 700/9 = 77. Whenever current is at least
                // total, the result is 100, which also covers total 0 so that no division by zero
                // happens.
                notifyValue = (current >= total) ? (ushort)100 : (ushort)(current * 100 / total);
            }
            // An event is raised only when the percentage changes, so repeated calls with the same
            // value stay silent. ProgressValue starts at 1 so that a first report of 0% is still
            // sent.
            if (ProgressValue != notifyValue)
            {
                ProgressValue = notifyValue;
                // UpdateProgressDocument must have run before this point. Otherwise
                // _onProgressElement is null and this line throws, because nothing here catches
                // it.
                _onProgressElement.Attributes["title"].Value = title;
                _onProgressElement.Attributes["percent"].Value = notifyValue.ToString(CultureInfo.InvariantCulture);
                kernel.ServicesManager.NotifyEvent("OnProgress", _progressDocument.InnerXml);

            }
        }

        /// <summary>
        /// Update the  progress statistics information in xml
        /// </summary>
        protected void UpdateProgressDocument()
        {
            // The XML document is built only once and then reused. NotifyProgress changes just the
            // title and percent attributes and sends the whole document as text.
            if (_progressDocument == null)
            {
                _progressDocument = new XmlDocument();
                _onProgressElement = _progressDocument.CreateElement("OnProgress");
                _progressDocument.AppendChild(_onProgressElement);
                XmlAttribute titleAtt = _progressDocument.CreateAttribute("title");
                _onProgressElement.Attributes.Append(titleAtt);

                XmlAttribute percentAtt = _progressDocument.CreateAttribute("percent");
                _onProgressElement.Attributes.Append(percentAtt);
            }
        }

        /// <summary>
        /// From the underlying device, executes the Ethernet service with the specified service Id.
        /// </summary>
        /// <param name="serviceId">Service Id</param>
        /// <param name="args">Arguments for the service</param>
        /// <returns>True if successful, otherwise false</returns>
        protected bool BeforeExecuteEthernetService(string serviceId, object[] args)
        {
            bool beforeExecuted = true;

            try
            {
                if (DeviceBrickInstance != null)
                {
                    foreach (IDeviceBrick subDevice in DeviceBrickInstance.SubDevices.Values)
                    {
                        // If several sub-devices offer the service, only the last one's result is
                        // returned, so an earlier failure can be hidden. With no matching
                        // sub-device the result stays true.
                        if (subDevice.SynchronousServiceExists(serviceId))
                        {
                            beforeExecuted = subDevice.InitSynchronousDeviceService(serviceId, args);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // An exception counts as failure, unlike the other helpers here, which swallow
                // errors silently.
                beforeExecuted = false;
            }

            return beforeExecuted;
        }
        
        /// <summary>
        /// From the underlying device, executes the Ethernet service with the specified service Id.
        /// </summary>
        /// <param name="serviceId">Service Id</param>
        /// <param name="args">Arguments for the service</param>
        protected void ExecuteEtherNetService(string serviceId, object[] args)
        {
            try
            {
                if (DeviceBrickInstance != null)
                {
                    foreach (IDeviceBrick subDevice in DeviceBrickInstance.SubDevices.Values)
                    {
                        if (subDevice.SynchronousServiceExists(serviceId))
                        {
                            subDevice.ExecuteSynchronousDeviceService(serviceId, args);
                        }
                    }
                }
            }
            catch (Exception)
            {
                //ignore
            }
        }

        protected void ExecuteSecurityService(string serviceId)
        {
            try
            {
                if (DeviceBrickInstance != null && DeviceBrickInstance.SynchronousServiceExists(serviceId))
                {
                    // pause the security monitoring service and restore it after validating the upload.
                    PauseSecurityWatchDogService("ATS48PlusSecurityMonitoringService");

                    // Parameters missing from the security policy configuration are added as null
                    // entries, so the list always has one item per name, in the order the names
                    // are given.
                    List<CALSecurityPolicyParameters> customParameters = GetSecurityPolicyCustomParameters();
                    DeviceBrickInstance.ExecuteSynchronousDeviceService(serviceId, customParameters);
                }
            }
            catch (Exception)
            {
                // The transfer that called this reports the failure; monitoring resumes first.
                ResumeSecurityWatchDogService("ATS48PlusSecurityMonitoringService");
                throw;
            }
        }

        private List<CALSecurityPolicyParameters> GetSecurityPolicyCustomParameters()
        {
            List<CALSecurityPolicyParameters> securityParams = new List<CALSecurityPolicyParameters>();

            foreach (string securityParamName in Ats48PlusParameterManagerPort.GetSecurityParams)
            {
                CALSecurityPolicyParameters customParameters = DeviceParameterModel.GetConfiguration("SecurityPolicyConfiguration")?.GetParameter(securityParamName) as CALSecurityPolicyParameters;
                securityParams.Add(customParameters);
            }

            return securityParams;
        }
        
        private void PauseSecurityWatchDogService(string serviceId)
        {
            // The watchdog is paused only when it is registered and running. Resume checks
            // registration only, so it calls Continue even on a watchdog that was not paused here.
            if (kernel.ServicesManager.AsynchronousServiceRegistered(serviceId) && kernel.ServicesManager.IsRunning(serviceId))
            {
                kernel.ServicesManager.Pause(serviceId);
            }
        }

        private void ResumeSecurityWatchDogService(string serviceId)
        {
            if (kernel.ServicesManager.AsynchronousServiceRegistered(serviceId))
            {
                kernel.ServicesManager.Continue(serviceId);
            }
        }

        /// <summary>
        /// From the underlying device, executes the Ethernet service with the specified service Id.
        /// </summary>
        /// <param name="serviceId">Service Id</param>
        /// <param name="args">Arguments for the service</param>
        protected void EndExecuteEtherNetService(string serviceId, object[] args)
        {
            try
            {
                if (DeviceBrickInstance != null)
                {
                    foreach (IDeviceBrick subDevice in DeviceBrickInstance.SubDevices.Values)
                    {
                        if (subDevice.SynchronousServiceExists(serviceId))
                        {
                            subDevice.EndSynchronousDeviceService(serviceId, args);
                        }
                    }
                }
            }
            catch (Exception)
            {
                //ignore
            }
        }

        protected void EndExecuteSecurityService(string serviceId, params object[] args)
        {
            try
            {
                if (DeviceBrickInstance != null && DeviceBrickInstance.SynchronousServiceExists(serviceId))
                {
                    // The policy service is ended before monitoring resumes, so the watchdog never
                    // observes the policy while it is still being applied.
                    DeviceBrickInstance.EndSynchronousDeviceService(serviceId, args);
                    ResumeSecurityWatchDogService("ATS48PlusSecurityMonitoringService");
                }
            }
            catch (Exception)
            {
                // A failed end still resumes monitoring.
                ResumeSecurityWatchDogService("ATS48PlusSecurityMonitoringService");
            }
        }

        /// <summary>
        /// Unzips The Confpackage file.
        /// Handles null and invalid FilePath byte values
        /// </summary>
        /// <param name="confPackageFileData"></param>
        protected void UnZipTheConfPackageFile(byte[] confPackageFileData)
        {
            // Exceptions from opening or walking the archive are not caught here and reach the
            // caller. Each call replaces the dictionary of extracted files.
            using (ZipInputStream zipStream = new ZipInputStream(new MemoryStream(confPackageFileData)))
            {
                DictionaryOfUploadedFilesAndData = new Dictionary<string, byte[]>();
                ZipEntry entry;

                while ((entry = zipStream.GetNextEntry()) != null)
                {
                    if (!entry.IsDirectory && entry.FileName != null)
                    {
                        // Only the part after the last '/' is kept, so entries in different
                        // folders that share a file name collide. The first one read is kept.
                        // Example: "a/b/Conf.pck" becomes "Conf.pck".
                        int fileNameIndex = entry.FileName.LastIndexOf("/", StringComparison.Ordinal);
                        string fileName = entry.FileName;
                        if (fileNameIndex != -1)
                        {
                            fileNameIndex++;
                            fileName = entry.FileName.Substring(fileNameIndex, entry.FileName.Length - fileNameIndex);
                        }
                        try
                        {
                            if (!DictionaryOfUploadedFilesAndData.ContainsKey(fileName))
                            {
                                // The buffer is sized from the size recorded in the zip entry. The
                                // loop keeps reading because Read may return fewer bytes than
                                // requested. If the stream ends early, the remaining bytes stay
                                // zero.
                                byte[] unzippedByteArray = new byte[entry.UncompressedSize];
                                int offset = 0;
                                int read;
                                while (offset < unzippedByteArray.Length && (read = zipStream.Read(unzippedByteArray, offset, unzippedByteArray.Length - offset)) > 0)
                                {
                                    offset += read;
                                }
                                DictionaryOfUploadedFilesAndData.Add(fileName, unzippedByteArray);
                            }
                        }
                        catch (Exception)
                        {
                            // Any failure while reading an entry ends the whole unzip, keeping the
                            // files already added. Entries after the failing one are never read.
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// To initialize the supported file names and their current version from the parameter manager
        /// </summary>
        protected void InitializeDictOfFileNamesAndTheirVersions()
        {
            try
            {
                // The list is loaded only once per instance. A failed load leaves it null, and it
                // is retried on the next call.
                if (DictionaryOfFileNamesAndTheirVersion == null)
                {
                    DeviceParameterModel = Ats48PlusParameterManagerPort.GetModel("DeviceParameters");
                    if (DeviceParameterModel != null)
                    {
                        DictionaryOfFileNamesAndTheirVersion = DeviceParameterModel.GetSupportedFileDetails();
                    }
                }
            }
            catch (Exception)
            {
                //ignore
            }
        }
        
        /// <summary>
        /// To check whether communication card exists.
        /// </summary>
        /// <returns></returns>
        protected bool IsCommunicationCardExists()
        {
            bool cardExists = false;
            try
            {
                if (DeviceParameterModel != null)
                {
                    IParameter parameter = DeviceParameterModel.GetConfiguration("RAM")?.GetParameter("O1CT");
                    // The card counts as present only when O1CT reads exactly "ADV". A missing
                    // model, configuration, parameter or attribute all give false.
                    cardExists = parameter?.GetAttribute("Value")?.AsString() == "ADV";
                }
            }
            catch (Exception)
            {
                //ignore
            }
            return cardExists;
        }
        
        /// <summary>
        /// This method returns the MD5 signature of the opteethernetconfig file
        /// </summary>
        /// <returns>bytearray containing first 16 bytes of the Md5 signature of OptEthernetCongfig.eth file</returns>
        protected byte[] GetOptEthernetConfSignature()
        {
            byte[] config = null;
            try
            {
                // The key is looked up without a leading '/', matching the paths decoded from
                // Conf.pck, which have that slash removed.
                if (DictionaryOfFileNameAndData != null && DictionaryOfFileNameAndData.ContainsKey("Modules/Conf/A/ADV/IPCL/Config.eth"))
                {
                    byte[] optethernetConfigData = DictionaryOfFileNameAndData["Modules/Conf/A/ADV/IPCL/Config.eth"];
                    // The hash is MD5, which always yields 16 bytes. The result stays null when
                    // the file is absent or hashing throws.
                    config = MD5.Create().ComputeHash(optethernetConfigData);
                }
            }
            catch (Exception)
            {
                //ignore
            }
            return config;
        }

        /// <summary>
        /// Updates the device name in the Environment model.
        /// </summary>
        /// <returns></returns>
        protected bool UpdateDeviceNameToEnvModel()
        {
            DeviceNameDataHandler deviceNameDataHandler = new DeviceNameDataHandler(SystemDeviceBrick);
            // A new handler is created here, so the '?.' checks never see null. The result is
            // false only when the handler reports failure.
            return deviceNameDataHandler?.UpdateDeviceNameToEnvModel(deviceNameDataHandler?.GetDeviceNameFromModel()) ?? false;
        }

        #region Private Methods

        private void InitializeMembers()
        {
            Ats48PlusParameterManagerPort = DeviceBrickInstance?.ParametersManager as AtlasParametersManagerPort;
            ProtocolsManager = DeviceBrickInstance?.ProtocolsManager;
            DeviceParameterModel = Ats48PlusParameterManagerPort?.GetModel("DeviceParameters");
            // The root device must be a SystemDeviceBrick. Otherwise every Environment attribute
            // lookup here sees null.
            SystemDeviceBrick = DeviceBrickInstance?.GetRootDevice() as SystemDeviceBrick;
            EtherNetInfoHandlerObject = new EthernetInfoHandler(SystemDeviceBrick);
            UploadCompatibilityHandlerObject = new UploadCompatibilityHandler(SystemDeviceBrick, Ats48PlusParameterManagerPort);
            CurrentUcAttribute = SystemDeviceBrick?.ExtraDataParametersManager?.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentUC") as IAttribute;
        }

        /// <summary>
        /// Update IP  - RAM/OP - in DTM
        /// </summary>
        /// <param name="ethernetInfo"> Use the current Option Ethernet Information and update IP, subnet mask and gateway</param>
        private void UpdateIpInModelOption(EthernetInfo ethernetInfo)
        {
            if (DeviceParameterModel != null)
            {
                IConfiguration currConfig = DeviceParameterModel.GetConfiguration("RAM");
                object ram310Value = currConfig?.GetParameter("IM10")?.GetAttribute("Value")?.AsObject();
                // The IP fields are updated only when IM10 is non-zero and all three strings are
                // present. The unboxing cast expects a boxed short, and any other type throws to
                // the caller's catch.
                if (ram310Value != null && (short)ram310Value != 0 && ethernetInfo?.IPAddess != null && ethernetInfo.SubnetMask != null && ethernetInfo.Gateway != null)
                {
                    // Each of the three addresses is parsed on its own, so an invalid mask leaves
                    // the old mask in place while the IP and gateway are still written.
                    if (IPAddress.TryParse(ethernetInfo.IPAddess, out IPAddress ipAddress))
                    {
                        byte[] ipArr = ipAddress.GetAddressBytes();
                        IExtendedAttribute ram311Value = currConfig.GetParameter("IC11").GetAttribute("Value");
                        IExtendedAttribute ram312Value = currConfig.GetParameter("IC12").GetAttribute("Value");
                        IExtendedAttribute ram313Value = currConfig.GetParameter("IC13").GetAttribute("Value");
                        IExtendedAttribute ram314Value = currConfig.GetParameter("IC14").GetAttribute("Value");

                        ram311Value.ChangeFrom(this, ipArr[0]);
                        ram312Value.ChangeFrom(this, ipArr[1]);
                        ram313Value.ChangeFrom(this, ipArr[2]);
                        ram314Value.ChangeFrom(this, ipArr[3]);
                    }
                    if (IPAddress.TryParse(ethernetInfo.SubnetMask, out IPAddress subnetMask))
                    {
                        byte[] subnetArr = subnetMask.GetAddressBytes();
                        IExtendedAttribute ram315Value = currConfig.GetParameter("IM11").GetAttribute("Value");
                        IExtendedAttribute ram316Value = currConfig.GetParameter("IM12").GetAttribute("Value");
                        IExtendedAttribute ram317Value = currConfig.GetParameter("IM13").GetAttribute("Value");
                        IExtendedAttribute ram318Value = currConfig.GetParameter("IM14").GetAttribute("Value");

                        ram315Value.ChangeFrom(this, subnetArr[0]);
                        ram316Value.ChangeFrom(this, subnetArr[1]);
                        ram317Value.ChangeFrom(this, subnetArr[2]);
                        ram318Value.ChangeFrom(this, subnetArr[3]);
                    }
                    if (IPAddress.TryParse(ethernetInfo.Gateway, out IPAddress gatewayIp))
                    {
                        byte[] gatewayArr = gatewayIp.GetAddressBytes();
                        IExtendedAttribute ram319Value = currConfig.GetParameter("IG11").GetAttribute("Value");
                        IExtendedAttribute ram31AValue = currConfig.GetParameter(
                            "IG12").GetAttribute("Value");
                        IExtendedAttribute ram31BValue = currConfig.GetParameter("IG13").GetAttribute("Value");
                        IExtendedAttribute ram31CValue = currConfig.GetParameter(
                            "IG14").GetAttribute("Value");

                        ram319Value.ChangeFrom(this, gatewayArr[0]);
                        ram31AValue.ChangeFrom(this, gatewayArr[1]);
                        ram31BValue.ChangeFrom(this, gatewayArr[2]);
                        ram31CValue.ChangeFrom(this, gatewayArr[3]);
                    }
                }
            }
        }
        

        /// <summary>
        /// Store 2 XML strings  into to 2 String Attribute .
        /// AttributeProjectEthernetInfo  --> Get written with <see cref="EthernetInfo"/> , that contains IP information from Drive 
        /// AttributeDeviceEthernetInfo  --> Get written with <see cref="EthernetInfo"/> , that contains IP information from Ethernet Card
        /// <param name="projectIpInfoAttrib">Name of attribute -  AttributeProjectEthernetInfo</param>
        /// <param name="deviceIpInfoAttrib">Name of attribute -  AttributeDeviceEthernetInfo</param>
        /// <param name="refreshIpInfoAttrib">Name of the attribute used to refresh multiple instance of DTM</param>
        /// </summary>
        private void AddObjectToString(IAttribute projectIpInfoAttrib, IAttribute deviceIpInfoAttrib, IAttribute refreshIpInfoAttrib)
        {
            try
            {
                // Both strings are written only when the project info exists. A null device info
                // is serialized as an empty element rather than skipped.
                if (projectIpInfoAttrib != null && deviceIpInfoAttrib != null && _projectEthernetInfo != null)
                {
                    StringBuilder builder = new StringBuilder();
                    using (StringWriter writer = new StringWriter(builder))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(EthernetInfo));
                        serializer.Serialize(writer, _projectEthernetInfo);
                    }
                    projectIpInfoAttrib.ChangeFrom(this, builder.ToString());

                    builder = new StringBuilder();
                    using (StringWriter writer = new StringWriter(builder))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(EthernetInfo));
                        serializer.Serialize(writer, _deviceOptionEthernetInfo);

                    }
                    deviceIpInfoAttrib.ChangeFrom(this, builder.ToString());

                    // Attribute Ip info is not null -- This is the case in ATV6 
                    if (refreshIpInfoAttrib != null)
                    {
                        // The value is flipped rather than set, so every call counts as a change.
                        // Listeners react to the change itself, not to a particular value.
                        refreshIpInfoAttrib.ChangeFrom(this, !refreshIpInfoAttrib.AsBoolean());
                    }
                }
            }
            catch (Exception)
            {
                //ignore
            }
        }
        
        /// <summary>
        /// Updates the Current operation in the Environment model by passing empty string
        /// </summary>
        /// <param name="valueString"></param>
        /// <returns></returns>
        private bool UpdateCurrentOperationAttribute(string valueString)
        {
            IAttribute currentOperationString = SystemDeviceBrick?.ExtraDataParametersManager?.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentDtmOperation") as IAttribute;
            // This returns false when the attribute is missing and does not throw.
            return currentOperationString != null && currentOperationString.ChangeFrom(this, valueString);
        }

        #endregion Private Methods

        #endregion Methods
    }
}
