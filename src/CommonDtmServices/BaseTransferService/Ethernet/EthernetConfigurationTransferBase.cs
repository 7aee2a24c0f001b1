/*
 * Shared logic for transfer services that compare a device's Ethernet settings with the project's
 * and read Ethernet configuration files from the drive. Before an upload, the project settings are
 * cached in ProjectEthernetInfo. After the upload, IpValidationPostUpload compares them with the
 * device's, writes both as XML into applicative-state attributes, toggles a refresh flag and shows
 * a warning dialog. Before a download, CanDownloadEthernetConfiguration reads both sets live and
 * asks the user to confirm when they differ. Subclasses supply the project reading, the
 * identification object and the check hooks, while three helpers route begin, execute and end
 * service calls to the owner or its sub-devices.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using CommonParameterTemplates;
using CommonDtmShared.Common;
using CommonDtmShared.Ethernet;
using CommonDtmServices.BaseTransferService.ServicesHandlers;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices.DriveTransportTypes;
using FMP.FileTransfert;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;

namespace CommonDtmServices.BaseTransferService.Ethernet
{
    public abstract class EthernetConfigurationTransferBase : ConfigurationTransferBaseService
    {
        private const string ValueAttribute = "Value";
        private const string ProcModulePath = "Proc:/Mod";
        /// <summary>
        /// Attribute path holding the name of the DTM operation in progress; it is compared
        /// case-insensitively with DownloadOperation.
        /// </summary>
        private const string CurrentDtmOperation = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentDtmOperation";
        private const string DownloadOperation = "Download";
        /// <summary>
        /// Prefix joined with attribute IDs passed by callers; the refresh flag lives under the
        /// same prefix.
        /// </summary>
        private const string ApplicativeStatesPath = "MDL#Environment|CFG#ApplicativeStates|ATB#";
        private const string RefreshIpInfoPath = ApplicativeStatesPath + "RefreshIpInfo";

        /// <summary>
        /// Null when the root device is not a SystemDeviceBrick, because it is assigned with an as
        /// cast.
        /// </summary>
        protected readonly SystemDeviceBrick systemDeviceBrick;
        protected readonly DeviceNameDataHandler DeviceNameDataHandler;

        /// <summary>
        /// These three are filled by SetEthernetFilesInfo from the Ethernet file configuration and
        /// stay empty until then.
        /// </summary>
        protected string DriveFilePath = string.Empty;
        protected string DtmFileName = string.Empty;
        protected string DriveSignatureFileFullPath = string.Empty;
        /// <summary>
        /// Project-side settings cached by ReadIpRelatedInfoBeforeUpload. While null, the
        /// post-upload comparison does nothing.
        /// </summary>
        protected EthernetInfo ProjectEthernetInfo;
        /// <summary>
        /// Set only for the duration of the AddObjectToString call inside IpValidationPostUpload,
        /// so that the device attribute receives the uploaded values.
        /// </summary>
        private EthernetInfo uploadedDeviceEthernetInfo;
        /// <summary>
        /// Configuration last looked up by SetEthernetFilesInfo; null when the name given by
        /// EthernetFileConfiguration is not found.
        /// </summary>
        protected IConfiguration EtherNeConfig;
        /// <summary>
        /// Null unless overridden. GetEthernetInfoFromDevice dereferences it, and the resulting
        /// exception is caught there, so only the device name gets filled.
        /// </summary>
        protected virtual EthernetIdentificationInfo EthernetIdentificationInfo { get; }
        /// <summary>
        /// Name of the configuration that holds the file name, path and signature parameters;
        /// overridable per device.
        /// </summary>
        protected virtual string EthernetFileConfiguration
        {
            get { return "EtherNetFileRelatedParameters";}
        }

        protected EthernetConfigurationTransferBase(string serviceId, IDeviceBrick serviceOwner) : base(serviceId, serviceOwner)
        {
            this.systemDeviceBrick = serviceOwner.GetRootDevice() as SystemDeviceBrick;
            DeviceNameDataHandler = new DeviceNameDataHandler(systemDeviceBrick);
        }

        /// <summary>
        /// Initializes the named synchronous service on the owner when the owner provides it,
        /// otherwise on every sub-device that does, keeping the last sub-device's result. Returns
        /// true when no brick has the service or the owner is null, and false on any exception.
        /// </summary>
        public bool BeforeExecuteEthernetService(string serviceId, params object[] args)
        {
            var retVal = true;
            try
            {
                if (DeviceBrickInstance != null)
                {
                    if (DeviceBrickInstance.SynchronousServiceExists(serviceId))
                    {
                        retVal = DeviceBrickInstance.InitSynchronousDeviceService(serviceId, args);
                    }
                    else
                    {
                        foreach (IDeviceBrick deviceBrick in
                            DeviceBrickInstance.SubDevices.Values)
                        {
                            if (deviceBrick.SynchronousServiceExists(serviceId))
                            {
                                retVal = deviceBrick.InitSynchronousDeviceService(serviceId, args);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Uses the same routing as BeforeExecuteEthernetService but returns the service's result.
        /// The result is null when no brick provides the service, the owner is null or the call
        /// throws. When several sub-devices match, the last one's result is returned.
        /// </summary>
        public object[] ExecuteEtherNetService(string serviceId, params object[] args)
        {
            object[] retVal = null;
            try
            {
                if (DeviceBrickInstance != null)
                {
                    if (DeviceBrickInstance.SynchronousServiceExists(serviceId))
                    {
                        retVal = DeviceBrickInstance.ExecuteSynchronousDeviceService(serviceId, args);
                    }
                    else
                    {
                        foreach (IDeviceBrick deviceBrick in
                            DeviceBrickInstance.SubDevices.Values)
                        {
                            if (deviceBrick.SynchronousServiceExists(serviceId))
                            {
                                retVal = deviceBrick.ExecuteSynchronousDeviceService(serviceId, args);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            return retVal;
        }

        /// <summary>
        /// Ends the named service with the same routing; exceptions are caught and not reported to
        /// the caller.
        /// </summary>
        public void EndExecuteEtherNetService(string serviceId, object[] args)
        {
            try
            {
                if (DeviceBrickInstance != null)
                {
                    if (DeviceBrickInstance.SynchronousServiceExists(serviceId))
                    {
                        DeviceBrickInstance.EndSynchronousDeviceService(serviceId, args);
                    }
                    else
                    {
                        foreach (IDeviceBrick deviceBrick in
                            DeviceBrickInstance.SubDevices.Values)
                        {
                            if (deviceBrick.SynchronousServiceExists(serviceId))
                            {
                                deviceBrick.EndSynchronousDeviceService(serviceId, args);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Looks up the device configuration-state parameter through the parameter model. Returns
        /// null when the model, configuration or parameter is missing, when the parameter is of
        /// another type, or when a lookup throws.
        /// </summary>
        public DeviceConfigStateParameters GetDeviceConfigStateParam()
        {
            DeviceConfigStateParameters retVal=null;
            try
            {
               retVal=DeviceParameterModel?.GetConfiguration("DeviceConfigStateManagement")?.GetParameter("DeviceConfigStatePrm") as DeviceConfigStateParameters;
            }
            catch (Exception)
            {
                
            }
            return retVal;
        }
        /// <summary>
        /// Returns the 16-byte MD5 digest of the data, or null for null input or when hashing
        /// fails.
        /// </summary>
        protected byte[] GetSignature(byte[] fileData)
        {
            byte[] retVal = null;
            try
            {
                if (fileData != null)
                {
                    retVal = MD5.Create().ComputeHash(fileData);
                }
            }
            catch (Exception)
            {

            }
            return retVal;
        }
        /// <summary>
        /// True only when the RAM configuration's O1CT parameter value equals "ADV" exactly
        /// (case-sensitive). Any missing link in the lookup chain yields false.
        /// </summary>
        protected bool IsCommunicationCardExists()
        {
            bool retVal = false;
            try
            {
                if (DeviceParameterModel != null)
                {
                    string driveType =
                        DeviceParameterModel.GetConfiguration("RAM")?.GetParameter("O1CT")
                            ?.GetAttribute(ValueAttribute)?.AsString();
                    retVal = driveType == "ADV";

                }
            }
            catch (Exception)
            {

            }
            return retVal;
        }
        /// <summary>
        /// Does nothing unless both IP attributes and ProjectEthernetInfo are set. The project
        /// attribute receives ProjectEthernetInfo as XML, and the device attribute receives the
        /// uploaded info when present. The optional refresh flag is inverted rather than set.
        /// </summary>
        protected void AddObjectToString(IAttribute projectIpInfoAttribute, IAttribute deviceIpInfoAttribute,
            IAttribute refreshIpInfoAttribute)
        {
            try
            {
                if (projectIpInfoAttribute != null && deviceIpInfoAttribute != null &&
                    ProjectEthernetInfo != null)
                {
                    StringBuilder stringBuilder = new StringBuilder();
                    using (StringWriter stringWriter = new StringWriter(stringBuilder))
                    {
                        XmlSerializer xml = new XmlSerializer(typeof(EthernetInfo));
                        xml.Serialize(stringWriter, ProjectEthernetInfo);
                    }

                    projectIpInfoAttribute.ChangeFrom(this,stringBuilder.ToString());
                    stringBuilder = new StringBuilder();
                    using (StringWriter stringWriter = new StringWriter(stringBuilder))
                    {
                        // The device attribute is filled from the drive's settings when they
                        // are known, otherwise from ProjectEthernetInfo.
                        XmlSerializer xml = new XmlSerializer(typeof(EthernetInfo));
                        xml.Serialize(stringWriter, uploadedDeviceEthernetInfo ?? ProjectEthernetInfo);
                    }

                    deviceIpInfoAttribute.ChangeFrom(this,stringBuilder.ToString());

                    if (refreshIpInfoAttribute != null)
                    {
                        // Flipping the current value ensures the attribute changes on every call,
                        // even when identical XML was written again.
                        refreshIpInfoAttribute.ChangeFrom(this, !refreshIpInfoAttribute.AsBoolean());
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Runs after an upload. It fetches the refresh, project and device attributes under the
        /// applicative-states prefix and acts only when cached project settings exist and differ
        /// from the uploaded ones according to EthernetInfo.Equals.
        /// </summary>
        protected void IpValidationPostUpload(EthernetInfo ethernetInfo, string projectIpAttributeId,
            string deviceIpAttributeId)
        {
            const string targetDialogId = "UploadEthernetWarningDialog";
            try
            {
                // SystemDeviceBrick must be a DeviceBrick; otherwise the cast throws, the
                // exception is caught, and the method returns without acting.
                IAttribute refreshIpInfoAttribute = ((DeviceBrick)SystemDeviceBrick).ExtraDataParametersManager.GetAttribute(RefreshIpInfoPath);
                IAttribute projectIpInfoAttribute = ((DeviceBrick)SystemDeviceBrick).ExtraDataParametersManager.GetAttribute(ApplicativeStatesPath + projectIpAttributeId);
                IAttribute deviceIpInfoAttribute = ((DeviceBrick)SystemDeviceBrick).ExtraDataParametersManager.GetAttribute(ApplicativeStatesPath + deviceIpAttributeId);

                if (ProjectEthernetInfo != null && !ProjectEthernetInfo.Equals(ethernetInfo))
                {
                    // Set around the call so that AddObjectToString serializes the uploaded values
                    // into the device attribute, then cleared so later calls fall back to the
                    // project values.
                    uploadedDeviceEthernetInfo = ethernetInfo;
                    AddObjectToString(projectIpInfoAttribute, deviceIpInfoAttribute, refreshIpInfoAttribute);
                    uploadedDeviceEthernetInfo = null;
                    // Both branches pass the same first three dialog arguments. The fourth is
                    // false by default and true when the FDT identification string contains
                    // "Unity".
                    if (!GetFdtIdentification().AsString().Contains("Unity"))
                    {
                        (DeviceBrickInstance as DeviceBrick)?.FunctionManager.DisplayComplexDialogBox(targetDialogId,
                            new object[] { ProjectEthernetInfo, ethernetInfo, true, false });
                    }
                    else
                    {
                        (DeviceBrickInstance as DeviceBrick)?.FunctionManager.DisplayComplexDialogBox(targetDialogId,
                            new object[] { ProjectEthernetInfo, ethernetInfo, true, true });
                    }
                    // After the dialog, the device configuration-state parameter is reset to its
                    // default; this step is skipped when the parameter cannot be found.
                    GetDeviceConfigStateParam()?.ResetToDefaultValue();
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// MD5 of the file data stored under the given name; null when the dictionary is null or
        /// the name is absent.
        /// </summary>
        protected byte[] GetEthernetConfSignature(string fileName)
        {
            byte[] retVal = null;
            try
            {
                if (DictionaryOfFileNameAndData != null && DictionaryOfFileNameAndData.TryGetValue(fileName, out byte[] storedFileData))
                {
                    retVal = MD5.Create().ComputeHash(storedFileData);
                }
            }
            catch (Exception)
            {

            }
            return retVal;
        }
        /// <summary>
        /// Reads the three named parameters' Value attributes into DtmFileName, DriveFilePath and
        /// DriveSignatureFileFullPath, updating only the ones found. Returns true only when all
        /// three parameters exist. A missing Value attribute throws and yields false, possibly
        /// after some fields were already updated.
        /// </summary>
        protected bool SetEthernetFilesInfo(string encoderFileNameParameter,
            string encoderFilePathParameter, string encoderFileSignatureParameter)
        {
            bool retVal = false;

            try
            {
                EtherNeConfig = DeviceParameterModel.GetConfiguration(EthernetFileConfiguration);
                if (EtherNeConfig != null)
                {
                    var fileName = EtherNeConfig.GetParameter(encoderFileNameParameter);
                    if (fileName != null)
                    {
                        DtmFileName = fileName.GetAttribute(ValueAttribute).AsString();
                    }

                    var filePath = EtherNeConfig.GetParameter(encoderFilePathParameter);
                    if (filePath != null)
                    {
                        DriveFilePath = filePath.GetAttribute(ValueAttribute).AsString();
                    }

                    var fileSignature = EtherNeConfig.GetParameter(encoderFileSignatureParameter);
                    if (fileSignature != null)
                    {
                        DriveSignatureFileFullPath = fileSignature.GetAttribute(ValueAttribute).AsString();
                    }

                    retVal =fileName != null && filePath != null && fileSignature != null;
                }
            }
            catch (Exception)
            {
            }

            return retVal;
        }
        /// <summary>
        /// Acts only when the kernel is in control-interface-plus mode and all three file
        /// parameters resolve. It reads the file from the drive and asks the parameter model to
        /// validate its content against the DTM file name. A result of 0 is returned when any step
        /// is skipped or fails.
        /// </summary>
        protected TypeOfDatasetChange ValidateEthernetUploadRefresh(string encoderFileNameParameter,
            string encoderFilePathParameter, string encoderFileSignatureParameter)
        {
            TypeOfDatasetChange retVal = 0;
            try
            {
                if (DeviceBrickInstance?.Kernel != null && DeviceBrickInstance.Kernel.IsControlInterfacePlus && SetEthernetFilesInfo(encoderFileNameParameter,
                        encoderFilePathParameter, encoderFileSignatureParameter))
                {
                    // The prefix keeps this path non-empty even when DriveFilePath is empty. For
                    // example, a drive path "/eth.cfg" gives "Proc:/Mod/eth.cfg".
                    var path = ProcModulePath + DriveFilePath;
                    var fileName = DtmFileName;

                    if (!string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(fileName))
                    {
                        var fileTransferArgs = new FileTransferArgs
                        {
                            FileOpenMode = "r",
                            FilePath = path,
                            OperationAborted = false,
                        };
                        var driveFileData = UploadConfPackageFile(fileTransferArgs);
                        if (driveFileData != null)
                        {
                            retVal = DeviceParameterModel.ValidateFileContent(fileName,
                                "V1", driveFileData,
                                string.Empty);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return retVal;
        }
        protected string GetIpAddress(byte[] data, int ipAddressIndex)
        {
            var ipAddress = string.Empty;
            try
            {
                ushort ip1 = data[ipAddressIndex];
                ushort ip2 = data[ipAddressIndex + 1];
                ushort ip3 = data[ipAddressIndex + 2];
                ushort ip4 = data[ipAddressIndex + 3];
                ipAddress = ip1 + "." + ip2 + "." + ip3 + "." + ip4;
            }
            catch (Exception)
            {

            }
            return ipAddress;
        }
        /// <summary>
        /// Converts the raw mode byte to display text. It creates a temporary attribute with the
        /// related attribute's data type and range, assigns the byte, and reads the displayed
        /// value. Falls back to "Fixed address" when the attribute or its data type is missing or
        /// the conversion throws.
        /// </summary>
        protected string GetIpMode(byte data, IAttribute relatedAttribute)
        {
            var ipMode = "Fixed address";
            try
            {
                if (relatedAttribute != null)
                {
                    var relatedDataType = relatedAttribute.DataType as DataType;
                    if (relatedDataType != null)
                    {
                        var tempAttribute = relatedDataType.InstantiateAttribute("temp", false, relatedAttribute.AsString());
                        tempAttribute.UpdateRange(relatedDataType.GetRange());
                        tempAttribute.ChangeFrom(null, data);
                        ipMode = tempAttribute.AsDisplayedValue();
                    }
                }
            }
            catch (Exception)
            {

            }
            return ipMode;
        }

        /// <summary>
        /// Caches the project's Ethernet settings so IpValidationPostUpload has a baseline to
        /// compare against. Skipped unless the kernel is in control-interface-plus mode; a null
        /// kernel throws and the exception is caught.
        /// </summary>
        protected void ReadIpRelatedInfoBeforeUpload()
        {
            try
            {
                if (DeviceBrickInstance != null && DeviceBrickInstance.Kernel.IsControlInterfacePlus)
                {
                    var ramParamConfig=DeviceParameterModel?.GetConfiguration("RAM");
                    ProjectEthernetInfo = GetEthernetInfoFromProject(ramParamConfig);
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// The base version returns null, which makes the post-upload and pre-download comparisons
        /// do nothing.
        /// </summary>
        protected virtual EthernetInfo GetEthernetInfoFromProject(IConfiguration ramConfiguration)
        {
            return null;
        }

        /// <summary>
        /// Default hook that reports the post-upload IP check as passed.
        /// </summary>
        protected virtual bool CheckIpRelatedInfoAfterUpload()
        {
            return true;
        }

        /// <summary>
        /// Reads the identification object from the device through the protocols manager unless it
        /// is in timeout. The reply must hold a bool followed by an array of read results. The
        /// first result's bytes hold the mode at 0, the address at 1-4, the subnet mask at 5-8 and
        /// the gateway at 9-12. On failure, only the device name and possibly the mode are filled.
        /// </summary>
        protected virtual EthernetInfo GetEthernetInfoFromDevice(IDeviceBrick deviceBrick, IConfiguration ramConfiguration)
        {
            var deviceEthernetInfo = new EthernetInfo() { DeviceName = DeviceNameDataHandler.GetDeviceNameFromDevice() };
            try
            {
                if (deviceBrick.ProtocolsManager != null && !deviceBrick.ProtocolsManager.IsInTimeout())
                {
                    var id = EthernetIdentificationInfo.IdentificationObject;
                    var readObjArguments = new object[] { id };
                    var communicationResult = deviceBrick.ProtocolsManager.ExecuteCommunicationService("ReadObjects", readObjArguments);
                    if (communicationResult != null &&
                        communicationResult.Length >= 2 &&
                        communicationResult[0] is bool)
                    {
                        if (communicationResult[1] is ReadObjectResult[] readObjectResult)
                        {
                            if (readObjectResult.Length >= 1)
                            {
                                // The mode is taken from the first byte, or 0 when the value is
                                // null. An empty array throws, which leaves the remaining fields
                                // unset.
                                deviceEthernetInfo.IPMode = readObjectResult[0].value?[0] ?? 0;
                                var data = readObjectResult[0].value;
                                if (data != null)
                                {
                                    // Throws, skipping the address fields, when the RAM
                                    // configuration is null or lacks the parameter named by
                                    // EthernetIdentificationInfo.IpMode.
                                    deviceEthernetInfo.IPModeLabel = GetIpMode(data[0], ramConfiguration.GetParameter(EthernetIdentificationInfo.IpMode).GetAttribute(ValueAttribute));
                                    deviceEthernetInfo.IPAddess = GetIpAddress(data, 1);
                                    deviceEthernetInfo.SubnetMask = GetIpAddress(data, 5);
                                    deviceEthernetInfo.Gateway = GetIpAddress(data, 9);
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception)
            {
            } 
            return deviceEthernetInfo;
        }

        /// <summary>
        /// Default hook that accepts the upload refresh and reports no user cancellation.
        /// </summary>
        protected virtual bool ValidateUploadRefresh(out bool userCancelled)
        {
            userCancelled = false;
            return true;
        }
        /// <summary>
        /// Allows the download unless all of these hold: the current DTM operation is a download,
        /// the kernel is in control-interface-plus mode, the project settings differ from those
        /// read from the device, and the user answers anything but Yes. A missing or non-integer
        /// dialog result leaves the download allowed.
        /// </summary>
        protected virtual bool CanDownloadEthernetConfiguration()
        {
            var result = true;
            try
            {
                if (string.Equals((systemDeviceBrick?.extraDataParametersManager?.GetElement(CurrentDtmOperation) as IAttribute)?.AsString(), DownloadOperation, StringComparison.InvariantCultureIgnoreCase) && kernel != null && kernel.IsControlInterfacePlus)
                {

                    var ramParamConfig=DeviceParameterModel?.GetConfiguration("RAM");
                    var projectEthernetInfo =
                            GetEthernetInfoFromProject(ramParamConfig);
                        var deviceEthernetInfo =
                            GetEthernetInfoFromDevice(DeviceBrickInstance, ramParamConfig);

                        // A null project reading skips the dialog and leaves the download allowed.
                        if (projectEthernetInfo != null && !projectEthernetInfo.Equals(deviceEthernetInfo))
                        {
                            var dialogResult =((DeviceBrick)SystemDeviceBrick).FunctionManager.DisplayComplexDialogBox("DownloadEthernetWarningDialog",
                                new object[] { projectEthernetInfo, deviceEthernetInfo });
                            if (dialogResult != null && dialogResult.Length > 0 && dialogResult[0] is int message)
                            {
                                result = message == (int)DialogReturn.Yes;
                            }
                        }
                    }
            }
            catch (Exception)
            {
            }
            return result;
        }

    }
}
