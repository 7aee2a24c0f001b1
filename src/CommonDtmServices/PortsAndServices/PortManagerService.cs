/*
 * Dispatches three drive operations chosen by a string in arguments[0]: listing a channel's port
 * services, setting one port service, and reading an XML file from the drive into a model object.
 * The first two forward a request through the owning device's ProtocolsManager and unpack the
 * first element of its reply. ReadFile fetches the file through the UploadFile communication
 * service and saves the bytes under the system temp folder. It then deserialises them with
 * XmlSerializer into the requested type and deletes the copy. ReadPortsConfigurationService drives
 * it with GetAllServices and ReadFile. Exceptions are swallowed, and DoExecute returns null on
 * every failure path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using FMP.FileTransfert;
using Tools.CyberSecurity;

namespace CommonDtmServices.PortsAndServices
{
    public class PortManagerService : SynchronousService
    {
        private const string ServiceId = "PortManagerService";
        /// <summary>
        /// Null when the owner is not an IDeviceBrick; each operation checks it with ?. and reports
        /// failure instead of throwing.
        /// </summary>
        private readonly IDeviceBrick _ownerDeviceBrick;

        public PortManagerService(IServiceOwner serviceOwner) : base(ServiceId, serviceOwner)
        {
            _ownerDeviceBrick = serviceOwner as IDeviceBrick;
        }

        #region Service Invokation

        /// <summary>
        /// Expected arguments: "GetAllServices" with a boxed uint channel id, "SetService" with a
        /// ServiceDataModel, and "ReadFile" with file name, drive path and target Type at indices 1
        /// to 3.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            object[] result = null;

            try
            {
                // Fewer than two arguments, an unknown operation name or an argument of the wrong
                // type leaves result null.
                if (arguments != null && arguments.Length >= 2)
                {
                    var serviceType = arguments[0] as string;

                    if (!string.IsNullOrEmpty(serviceType))
                    {
                        switch (serviceType)
                        {
                            case "GetAllServices":
                                // The type test is exact: an int channel id such as 3 does not
                                // match uint, so the call returns null.
                                if (arguments.Length >= 2 && arguments[1] is uint)
                                {
                                    var channelId = (uint)arguments[1];
                                    result = new object[] { GetAllServices(channelId) };
                                }
                                break;
                            case "SetService":
                                if (arguments.Length >= 2)
                                {
                                    var serviceDataModel = arguments[1] as ServiceDataModel;
                                    if (serviceDataModel != null)
                                    {
                                        result = new object[] { SetService(serviceDataModel) };
                                    }
                                }
                                break;
                            case "ReadFile":
                                if (arguments.Length >= 3)
                                {
                                    var fileName = arguments[1] as string;
                                    if (fileName != null)
                                    {
                                        var filePath = arguments[2] as string;
                                        if (filePath != null)
                                        {
                                            var modelType = arguments[3] as Type;
                                            if (modelType != null)
                                            {
                                                result = new object[] { GetFileData(fileName, filePath, modelType) };
                                            }
                                        }
                                    }
                                }

                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                //empty block
            }

            return result;
        }

        #endregion

        #region Get Configurations

        /// <summary>
        /// Method to get all ports and its associated services
        /// </summary>
        /// <param name="channelId"> channel Id of the drive module  </param>
        /// <returns>List of ServiceDataModel </returns>
        private List<ServiceDataModel> GetAllServices(uint channelId)
        {
            // Stays null when there is no ProtocolsManager, the reply is empty, or its first
            // element is not a List<ServiceDataModel>.
            List<ServiceDataModel> data = null;
            if (_ownerDeviceBrick?.ProtocolsManager != null)
            {
                var response = _ownerDeviceBrick.ProtocolsManager.ExecuteCommunicationService("GetPortServicesRequest", channelId);
                if (response != null && response.Length > 0)
                {
                    if (response[0] is List<ServiceDataModel>)
                    {
                        data = response[0] as List<ServiceDataModel>;
                    }
                }
            }
            return data;
        }

        #endregion

        #region Assign Configurations

        /// <summary>
        /// Sets service using communication channel
        /// </summary>
        /// <param name="serviceDataModel"> ServiceDataModel to set </param>
        /// <returns> true, in case of success response; null if the response holds no value; false otherwise</returns>
        private bool? SetService(ServiceDataModel serviceDataModel)
        {
            // Starts as false, so a missing ProtocolsManager, an empty reply or a non-bool first
            // element reports failure.
            bool? status = false;
            if (_ownerDeviceBrick?.ProtocolsManager != null)
            {
                var response = _ownerDeviceBrick.ProtocolsManager.ExecuteCommunicationService("SetPortServiceRequest", serviceDataModel);
                if (response != null && response.Length > 0)
                {
                    if (response[0] is bool)
                    {
                        var resp = (bool)response[0];
                        status = resp;
                    }
                }
                // A null first element maps to null, which separates a reply with no value from an
                // explicit false; for example, {null} gives null and {"ok"} gives false.
                if (response != null && response.Length > 0 && response[0] == null)
                {
                    status = null;
                }
            }
            return status;
        }

        #endregion

        #region FileTransferUtility
        /// <summary>
        /// Method to read the file completely from the drive and de serialize the .xml file to corresponding model
        /// </summary>
        /// <param name="fileName">name of the file</param>
        /// <param name="filePath">file path of the file in drive</param>
        /// <param name="modelType">model type to deserialize</param>
        /// <returns>object of modelType if successfull; null otherwise</returns>
        private object GetFileData(string fileName, string filePath, Type modelType)
        {
            object fileData = null;
            // Normalised to end with a separator, so the prefix test below cannot match a sibling
            // folder whose name merely starts with the temp folder's name.
            var tempFolder = Path.GetFullPath(Path.GetTempPath());
            if (!tempFolder.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                tempFolder += Path.DirectorySeparatorChar;
            }

            var saveFilePath = Path.GetFullPath(Path.Combine(tempFolder, fileName));
            // The save path must resolve strictly below the temp folder. A name like "..\x.xml" or
            // an absolute path outside it fails the prefix test, and an empty name resolves to the
            // folder itself. Either case returns null before any transfer.
            if (!saveFilePath.StartsWith(tempFolder, StringComparison.OrdinalIgnoreCase) || saveFilePath.Length == tempFolder.Length)
            {
                return fileData;
            }

            if (UploadFile(filePath, saveFilePath))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(modelType);

                // The saved bytes are read back as text with UTF7Encoding, and XmlSerializer then
                // parses that text.
                using (StringReader reader = new StringReader(File.ReadAllText(saveFilePath, new UTF7Encoding())))
                {
                    fileData = xmlSerializer.Deserialize(reader);
                }

                // The temp copy is removed only after deserialisation has returned.
                File.Delete(saveFilePath);
            }

            return fileData;
        }

        private bool UploadFile(string filePath, string saveFilePath)
        {
            var isSuccessFul = false;
            // No transfer is attempted while the protocols manager reports a timeout, and the
            // result is then false.
            if (_ownerDeviceBrick?.ProtocolsManager != null && !_ownerDeviceBrick.ProtocolsManager.IsInTimeout())
            {
                // Mode "r" asks the drive to read the file at filePath; the reply goes to
                // SaveRequestedFile unchanged.
                FileTransferArgs fileTransfertMsg = new FileTransferArgs { FileOpenMode = "r", FilePath = filePath, OperationAborted = true };
                var readFileResponse = _ownerDeviceBrick.ProtocolsManager.ExecuteCommunicationService("UploadFile", fileTransfertMsg);

                isSuccessFul = SaveRequestedFile(readFileResponse, saveFilePath);
            }
            return isSuccessFul;
        }

        /// <summary>
        /// Verify requested file is uploaded successfully and stored in provided location
        /// </summary>
        /// <param name="fileObject">File downloaded from drive</param>
        /// <param name="saveFilePath">File path to store the downloaded file</param>
        /// <returns>true; if the file is downloaded successfully</returns>
        private bool SaveRequestedFile(object[] fileObject, string saveFilePath)
        {
            var isSuccessFul = false;

            if (fileObject != null && fileObject.Length > 0)
            {
                var errorMsg = string.Empty;
                // The first reply element is read as text; only a case-insensitive "true" counts
                // as success, and anything else leaves isOk false.
                bool.TryParse(fileObject[0].ToString(), out bool isOk);
                if (isOk)
                {
                    // On success the file bytes are expected at index 1; when they are absent,
                    // index 2 is read as the error text and the method returns false.
                    var fileData = fileObject[1] as byte[];

                    if (fileData == null)
                    {
                        isOk = false;
                        errorMsg = fileObject[2] as string;
                    }
                    else
                    {
                        // Overwrites any existing file at the save path; true is returned only
                        // after the write completes.
                        File.WriteAllBytes(saveFilePath, fileData);
                        isSuccessFul = true;
                    }
                }
            }
            return isSuccessFul;
        }

        #endregion
    }
}
