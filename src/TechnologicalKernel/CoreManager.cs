/*
 * Bridges an FDT frame container and a device's internal services. Most FDT-facing calls build an
 * XML argument buffer, send it by service id through the inherited services provider, and then
 * either read an accept or success attribute from the XML reply or convert the reply into an
 * FDT/DTM document with the core data convertor. Device, help, data version, language and protocol
 * replies are fetched on first need and cached in fields, then combined with the software and FDT
 * version strings set from outside. Kernel events enter through OnEvent and go either to the
 * container or to the wrapper's storage state. Compare and Verify only do work after InitCompare
 * has found the other DTM, and ReleaseCompare gives that DTM back to the topology.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using Jigfdt.Fdt100;
using TechnologicalKernel.DtmCore;
using KernelInterfaces.Techno;
using TechnologicalKernel.Shared;
using CommonTools.IO;
using Tools.Xml;
using System.Diagnostics;
using KernelInterfaces.Architecture;
using Tools;

namespace TechnologicalKernel
{
    /// <summary>
    /// Manager the IDtm interface of the DTM and converts values 
    /// between Fdt/Dtm values types and DTM values types.
    /// </summary>
    internal class CoreManager : FdtDtmInterfaceManager
    {
        #region Attributes
        /// <summary>
        /// Set only through SetSupportedFdtDtmVersion and passed last in the DtmInfo list built by
        /// GetInformation; it stays null until set.
        /// </summary>
        private string supportedFdtVersion;
        /// <summary>
        /// Set only through SetSoftwareVersion; it is the first item of the DtmInfo list and the
        /// second item of the documentation list.
        /// </summary>
        private string softwareVersion;
        /// <summary>
        /// Cached raw reply of GetDeviceInfo; null means not fetched yet, so SetDtmDeviceType asks
        /// the service again on its next call.
        /// </summary>
        private string currentDeviceInfo;
        /// <summary>
        /// Cached raw reply of GetHelpInfo, fetched lazily under the same null rule as the device
        /// info.
        /// </summary>
        private string currentHelpInfo;
        /// <summary>
        /// Cached raw reply of GetSupportedDataVersion, fetched lazily under the same null rule.
        /// </summary>
        private string currentSupportedDataVersion;
        /// <summary>
        /// Cached raw reply of GetSupportedLanguages, fetched lazily under the same null rule.
        /// </summary>
        private string currentSupportedLanguages;
        /// <summary>
        /// Cached raw reply of GetSupportedProtocols, fetched lazily under the same null rule.
        /// </summary>
        private string currentSupportedProtocols;

        /// <summary>
        /// Becomes true when a SaveRequest event arrives with saveNow false; in this class only the
        /// constructor sets it back to false.
        /// </summary>
        private bool saveBeforeRelease;
        /// <summary>
        /// Attribute name that carries the format id on both the ImportArg and the ExportArg
        /// buffers.
        /// </summary>
        private const string IMPORT_EXPORT_FORMATID_ARGS="formatId";
        #endregion

        #region Constructor

        /// <summary>
        /// The base stores the container, tag, version and files manager; the core convertor is
        /// built from the same files manager and system tag.
        /// </summary>
        public CoreManager(IFdtContainer fdt, string systemTag, FdtDtmVersion fdtVersion,  FilesManager filesManagerToUse, DtmWrapper dtmWrapper) 
            : base(fdt, systemTag, fdtVersion, filesManagerToUse)
        {
            this.fdtDtmDataConvertor = new CoreDtmDataConvertor(filesManagerToUse, systemTag);
            SaveBeforeRelease = false;
            this.wrapper = dtmWrapper;
        }

        #endregion
        /// <summary>
        /// Owner of the storage state, of the uploading and translating flags and of the
        /// pending-save flag, which the SaveRequest and OnParameterChanged events read and change.
        /// </summary>
        DtmWrapper wrapper;

        public bool SaveBeforeRelease
        {
            get { return this.saveBeforeRelease; }
            set { this.saveBeforeRelease = value; }

        }


        /// <summary>
        /// Set by InitCompare and cleared by ReleaseCompare; while it is null, Compare returns
        /// false and Verify returns true.
        /// </summary>
        IDtm dtmToCompare;
        /// <summary>
        /// Kept so that ReleaseCompare can release the same DTM in the topology that InitCompare
        /// obtained.
        /// </summary>
        string dtmToCompareSystemTag;

        private IFdtTopology fdtTopology;
        /// <summary>
        /// The container is cast to IFdtTopology on first access. If it does not implement the
        /// interface, the field stays null and the cast is tried again on every access.
        /// </summary>
        private IFdtTopology FdtTopology
        {
            get
            {
                if (this.fdtTopology == null)
                {
                    this.fdtTopology = this.fdt as IFdtTopology;
                }
                return this.fdtTopology;
            }
        }

        #region IDtmInitialize Members

        /// <summary>
        /// Wraps the device type into a DeviceInfo buffer, sends SetDeviceInfo and returns the
        /// accepted attribute of SetDeviceInfoRet, which is read against the schema under the data
        /// folder. Without a services provider it returns false without sending anything. Any
        /// exception from the conversion, the service or the parsing is caught and gives false;
        /// this includes a missing accepted attribute, which makes bool.Parse throw.
        /// </summary>
        public bool InitNew(string deviceType)
        {
            bool result;

            if (this.servicesProvider != null)
            {
                List<string> inputList = new List<string>();
                inputList.Add(deviceType);

                try
                {
                    // FromFdtDtmToPS3 returns null both when no DeviceInfo delegate is registered
                    // and when the delegate throws, so either case takes the else branch.
                    string ps3Args = this.fdtDtmDataConvertor.FromFdtDtmToPS3(inputList, CoreFormatId.DeviceInfo);

                    if (!String.IsNullOrEmpty(ps3Args))
                    {
                        string serviceResult = SendInternalService("SetDeviceInfo", ps3Args);

                        // bool.Parse accepts "true" or "false" in any letter case; any other
                        // value, or null, throws and lands in the catch below.
                        result = bool.Parse(Shared.CommonTools.GetAttributeValueOfFollowing(
                            this.filesManager, serviceResult,
                            Path.Combine(this.filesManager.DataFolderAbsolutePath,
                                "./data/Schemas/DtmFmk/Interface_DD_TL/DDTechnoInt/Services/Internal/App/SetDeviceInfoRet.xsd"),
                            "SetDeviceInfoRet", "accepted"));
                    }
                    else
                    {
                        _ThrowError(2, "Cannot parse the return value of the 'SetDeviceInfo'");
                        result = false;
                    }
                }
                catch (Exception)
                {
                    _ThrowError(2, "Cannot parse the return value of the 'SetDeviceInfo'");
                    result = false;
                }
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Follows the same path as InitNew, using the UserInfo format, the SetUserInfo service and
        /// the successed attribute of SetUserInfoRet. Unlike InitNew, an empty converted buffer or
        /// an empty reply only leaves the result at false.
        /// </summary>
        public bool Config(string userInfo)
        {
            bool result = false;

            if (this.servicesProvider != null)
            {

                string ps3Args;

                List<string> inputList = new List<string>();
                inputList.Add(userInfo);

                try
                {
                    ps3Args = this.fdtDtmDataConvertor.FromFdtDtmToPS3(inputList, CoreFormatId.UserInfo);

                    if (!String.IsNullOrEmpty(ps3Args))
                    {
                        string serviceResult = SendInternalService("SetUserInfo", ps3Args);

                        if (!String.IsNullOrEmpty(serviceResult))
                        {
                            result = bool.Parse(Shared.CommonTools.GetAttributeValueOfFollowing(
                                this.filesManager, serviceResult,
                                Path.Combine(this.filesManager.DataFolderAbsolutePath,
                                    "./data/Schemas/DtmFmk/Interface_DD_TL/DDTechnoInt/Services/Internal/App/SetUserInfoRet.xsd"),
                                "SetUserInfoRet", "successed"));
                        }
                    }
                }
                catch (Exception)
                {
                    _ThrowError(2, "Cannot parse the return value of the 'SetDeviceInfo'");
                    result = false;
                }
            }

            return result;
        }
       

        #endregion

        #region IDtmCommunication Members

        /// <summary>
        /// The cast sits outside the try, so a container that does not implement IDtmEvents raises
        /// InvalidCastException here. Any exception thrown by the container's notification is
        /// swallowed, so the release goes on.
        /// </summary>
        public void PrepareToRelease()
        {
            IDtmEvents fdtEvents = (IDtmEvents)this.fdt;

            try
            {
                fdtEvents.OnPreparedToRelease(this.systemTag);
            }
            catch (ExecutionEngineException)
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Deletion is never refused.
        /// </summary>
        public bool PrepareToDelete()
        {
            return true;
        }

        #endregion

        #region IDtmServicesSupport Members

        /// <summary>
        /// Builds a single ErrorOccuredArgs element with the numeric level and the message, then
        /// routes it through OnEvent. The KI_ErrorOccured case there extracts the message again
        /// with GetErrorMessage, and only the message reaches the container; the level is dropped.
        /// </summary>
        public void NotifyError(ErrorLevel errorLevel, string errorMessage)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement argument = doc.CreateElement("ErrorOccuredArgs");

            doc.AppendChild(argument);

            argument.SetAttribute("level", ((int)errorLevel).ToString());
            argument.SetAttribute("message", errorMessage);

            OnEvent("KI_ErrorOccured", doc.InnerXml);
        }

        /// <summary>
        /// Sends the service through SendInternalService and scans the reply for an Error element.
        /// If one is found, it throws ServiceExecutionException with the element's type attribute.
        /// Malformed XML is rethrown as an XmlException that names the service. A null or empty
        /// reply is returned unchanged.
        /// </summary>
        private string ExecuteInternalService(string serviceId, string arguments, bool canReturnNull)
        {
            string argumentsToReturn = SendInternalService(serviceId, arguments);

            try
            {
                if (!String.IsNullOrEmpty(argumentsToReturn))
                {
                    using (XmlReader reader = Shared.CommonTools.CreateXmlReader(this.filesManager, argumentsToReturn, true, true, true))
                    {
                        if (reader.ReadToFollowing("Error"))
                        {
                            string errorType = reader.GetAttribute("type");
                            // This exception is not an XmlException, so the catch below lets it
                            // pass to the caller.
                            throw new ServiceExecutionException("Error type = " + errorType + "' while executing the service '" + serviceId + "'.");
                        }
                    }
                }
            }
            catch (XmlException e)
            {
                throw new XmlException("The service '" + serviceId + "' returned value is not consistent. Details : \"" + e.Message + "\".");
            } 

            return argumentsToReturn;
        }

        /// <summary>
        /// Same Error scan and XmlException wrapping as ExecuteInternalService, but the call goes
        /// straight to servicesProvider instead of through SendInternalService. GetDocumentation,
        /// Import and GetImportFormat use this path.
        /// </summary>
        private string ExecuteInternalServiceInThreadOfFDT(string serviceId, string arguments, bool canReturnNull)
        {
            string argumentsToReturn = servicesProvider.ExecuteInternalService(serviceId,arguments);

            try
            {
                if (!String.IsNullOrEmpty(argumentsToReturn))
                {
                    using (XmlReader reader = Shared.CommonTools.CreateXmlReader(this.filesManager, argumentsToReturn, true, true, true))
                    {
                        if (reader.ReadToFollowing("Error"))
                        {
                            string errorType = reader.GetAttribute("type");
                            throw new ServiceExecutionException("Error type = " + errorType + "' while executing the service '" + serviceId + "'.");
                        }
                    }
                }
            }
            catch (XmlException e)
            {
                throw new XmlException("The service '" + serviceId + "' returned value is not consistent. Details : \"" + e.Message + "\".");
            }

            return argumentsToReturn;
        }

        /// <summary>
        /// Fetches each of the five cached replies only while its field is null, so a service that
        /// replies null is asked again on every later call. A ServiceExecutionException or
        /// XmlException from one service stops the remaining fetches and propagates to the caller.
        /// </summary>
        private void SetDtmDeviceType()
        {
            if (this.currentDeviceInfo == null)
                this.currentDeviceInfo = ExecuteInternalService("GetDeviceInfo", null, false);

            if (this.currentHelpInfo == null)
            this.currentHelpInfo = ExecuteInternalService("GetHelpInfo", null, false);
            if (this.currentSupportedDataVersion == null)
                this.currentSupportedDataVersion = ExecuteInternalService("GetSupportedDataVersion", null, false);
            if (this.currentSupportedLanguages == null)
                this.currentSupportedLanguages = ExecuteInternalService("GetSupportedLanguages", null, false);
            if (this.currentSupportedProtocols == null)
                this.currentSupportedProtocols = ExecuteInternalService("GetSupportedProtocols", null, false);
            
        }

        /// <summary>
        /// Returns the DtmInfo document built from the cached replies plus the two version strings.
        /// A service or XML error from SetDtmDeviceType leaves the empty string as the result, and
        /// a failed conversion returns null.
        /// </summary>
        public string GetInformation()
        {
            String result = string.Empty;

            try
            {
                SetDtmDeviceType();
                List<string> outputList = new List<string>();
                // The list is passed in this fixed order, so the order must match what the DtmInfo
                // conversion reads.
                outputList.AddRange(new String[] { 
                        this.softwareVersion, 
                        this.currentDeviceInfo, 
                        this.currentHelpInfo, 
                        this.currentSupportedDataVersion,
                        this.currentSupportedLanguages, 
                        this.currentSupportedProtocols, 
                        this.supportedFdtVersion
                });

                result = this.fdtDtmDataConvertor.FromPS3ToFdtDtm(outputList, CoreFormatId.DtmInfo);
            }
            catch (ServiceExecutionException e)
            {
                _ThrowError(2, e.Message);
            }
            catch (XmlException e)
            {
                _ThrowError(2, e.Message);
            }

            return result;
        }

        /// <summary>
        /// Uses the params overload of the convertor. Any exception, including one from the
        /// conversion, leaves the empty string as the result.
        /// </summary>
        public string GetParameters()
        {
            String result = string.Empty;

            try
            {
                SetDtmDeviceType();
                result = this.fdtDtmDataConvertor.FromPS3ToFdtDtm(CoreFormatId.Parameters,
                    new String[] { 
                        this.currentDeviceInfo, 
                        this.currentSupportedLanguages,
                        this.currentSupportedProtocols,              
                        this.currentDeviceInfo
                    });
            }
            catch (Exception e)
            {
                _ThrowError(2, e.Message);
            }

            return result;
        }

        /// <summary>
        /// The downcast holds because the constructor always stores a CoreDtmDataConvertor. Unlike
        /// GetParameters, exceptions from SetDtmDeviceType are not caught here.
        /// </summary>
        public string AppendParametersBuffer(XmlWriter outputWriter)
        {
        
            CoreDtmDataConvertor convertor = (CoreDtmDataConvertor)this.fdtDtmDataConvertor;
            this.SetDtmDeviceType();

            return convertor.AppendFdtDtmParameters(outputWriter, this.currentDeviceInfo,  this.currentSupportedLanguages,
                this.currentSupportedProtocols, this.currentHelpInfo,this.currentDeviceInfo);

        }

        #endregion

        #region IDtmServicesProvider Members

        public override string ExecuteExternalService(string serviceId, string serviceArgs)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IDtmEvents Members

        /// <summary>
        /// Dispatches on the event id, and any id not listed throws NotImplementedException. The
        /// cast to IDtmEvents runs before the switch, so it happens for every event, even those
        /// that never use it.
        /// </summary>
        public override void OnEvent(string eventId, string eventArgs)
        {

            IDtmEvents fdtEvents = (IDtmEvents)this.fdt;

            switch (eventId)
            {
                case "OnProgress":
                    #region OnProgress
                    XmlReader progressReader = Reading.CreateXmlReader(eventArgs, true, true, true);
                    progressReader.ReadToFollowing("OnProgress");

                    // The percent attribute is optional. If it is missing or empty, percent is 0
                    // and indeterminate is false. For example, "40" gives 40 with indeterminate
                    // true, and "100" gives 100 with false. short.Parse throws on non-numeric text
                    // or on values above 32767, and that exception is not caught here.
                    string percentString = progressReader.GetAttribute("percent");
                    short percent = 0;
                    bool indeterminate = false;

                    if (!String.IsNullOrEmpty(percentString))
                    {
                        percent = short.Parse(percentString);

                        if (percent != 100)
                        {
                            indeterminate = true;
                        }
                    }

                    string title = progressReader.GetAttribute("title");

                    try
                    {
                        fdtEvents.OnProgress(this.systemTag, title, percent, indeterminate);
                    }
                    catch (ExecutionEngineException)
                    {
                    }
                    catch (Exception)
                    {
                    }

                    break;
                #endregion

                // Asks the container to save this DTM and ignores any failure.
                case "AutoSaveRequest":
                    #region AutoSaveRequest
                    try
                    {
                        this.fdt.SaveRequest(this.systemTag);
                    }
                    catch (Exception)
                    {
                    }
                    break;
                #endregion

                // The saveNow attribute is required; if it is missing, bool.Parse throws. When
                // saveNow is true and the wrapper is neither uploading nor translating and its
                // state is persistent, the state becomes transient and the parameter change is
                // reported. Otherwise saveRequestNeeded is set so the save can be handled later.
                // When saveNow is false, the request is only recorded in SaveBeforeRelease.
                case "SaveRequest":
                    #region SaveRequest
                    using (XmlReader reader = Reading.CreateXmlReader(eventArgs, true, true, true))
                    {
                        reader.ReadToFollowing("SaveRequest");
                        if (bool.Parse(reader.GetAttribute("saveNow")))
                        {
                            if (!wrapper.uploading && !wrapper.translating && wrapper.CurrentStorageState == StorageState.Persistent)
                            {
                                wrapper.CurrentStorageState = StorageState.Transient;
                                wrapper.CallOnParameterChanged();
                            }
                            else
                                wrapper.saveRequestNeeded = true;
                        }
                        else
                        {
                            SaveBeforeRelease = true;
                        }
                    }
                    break;
                #endregion

                // Ignored while the wrapper is in prepare-to-release communication. Otherwise the
                // state is set to transient and the change is reported, whatever the previous
                // state was.
                case "OnParameterChanged":
                    #region OnParameterChanged
                    if (wrapper.IsInPrepareToReleaseCommunication)
                        break;

                        wrapper.CurrentStorageState = StorageState.Transient;
                        wrapper.CallOnParameterChanged();
                    break;
                #endregion

                case "KI_ErrorOccured":
                    #region KI_ErrorOccured
                    // The message can be null when the element or attribute is missing; it is
                    // forwarded anyway.
                    string errorMessage = GetErrorMessage(eventArgs);

                    try
                    {
                        fdtEvents.OnErrorMessage(this.systemTag, errorMessage);
                    }
                    catch (ExecutionEngineException)
                    {
                    }
                    catch (Exception)
                    {
                    }

                    break;
                #endregion

                default:
                    throw new NotImplementedException("The '" + eventId + "' is not managed.");
            }
        }

        /// <summary>
        /// Returns the message attribute of the first ErrorOccuredArgs element. It returns null if
        /// that element or attribute is absent.
        /// </summary>
        private string GetErrorMessage(string xmlError)
        {
            string result = null;

            using (XmlReader reader = Reading.CreateXmlReader(xmlError, true, true, true))
            {
                if (reader.ReadToFollowing("ErrorOccuredArgs"))
                {
                    result = reader.GetAttribute("message");
                }
            }

            return result;
        }
        #endregion

        public static void _ThrowError(int errorLevel, string message)
        {
        }

        /// <summary>
        /// Converts the enum to its integer value and delegates to the int overload.
        /// </summary>
        public static void _ThrowError(ErrorLevel errorLevel, string message) { _ThrowError((int)errorLevel, message); }


        public void SetSupportedFdtDtmVersion(String fdtVersion)
        {
            this.supportedFdtVersion = fdtVersion;
        }

        public void SetSoftwareVersion(String versionInformation)
        {
            this.softwareVersion = versionInformation;
        }


        /// <summary>
        /// Builds the documentation list from the title, the software version and the reply of
        /// GetDocumentation, which is called with an empty argument string. Service or XML errors
        /// leave the empty string as the result.
        /// </summary>
        public string GetDocumentation(string documentationTitle)
        {
            String result = string.Empty;

            try
            {
                List<string> outputList = new List<string>();
                outputList.AddRange(new String[] { 
                        documentationTitle,
                        this.softwareVersion,
                        ExecuteInternalServiceInThreadOfFDT("GetDocumentation",  string.Empty,  false)
                });

                result = this.fdtDtmDataConvertor.FromPS3ToFdtDtm(outputList, CoreFormatId.DtmDocumentation);
            }
            catch (ServiceExecutionException e)
            {
                _ThrowError(2, e.Message);
            }
            catch (XmlException e)
            {
                _ThrowError(2, e.Message);
            }

            return result;
        }

        /// <summary>
        /// The input must be well-formed XML, because LoadXml throws XmlException and nothing
        /// catches it here. A root other than ImportArg is wrapped in an ImportArg buffer that
        /// carries importFormat as formatId. A root that is already ImportArg is sent as is, and
        /// importFormat is ignored. The method returns the success attribute of ImportRet, and an
        /// empty reply, a missing element or a missing attribute give false.
        /// </summary>
        public bool Import( string dataToImport,  string importFormat)
        {
            string attrValue = dataToImport;
            StringBuilder xmlArgumentBuffer = new StringBuilder();
            XmlDocument doc = new XmlDocument();
            
            doc.LoadXml(attrValue);

            if (doc.DocumentElement != null)
            {
                if (doc.DocumentElement.Name != "ImportArg")
                {
                    using (XmlWriter inputWriter = Writing.CreateXmlWriter(true, true, xmlArgumentBuffer))
                    {
                        Writing.StartBuffer(inputWriter, "ImportArg", null);
                        inputWriter.WriteAttributeString(IMPORT_EXPORT_FORMATID_ARGS, importFormat);
                        inputWriter.WriteRaw(doc.DocumentElement.OuterXml);
                        Writing.CloseBuffer(inputWriter);
                    }
                }
                else
                {
                    xmlArgumentBuffer = new StringBuilder(attrValue);
                }
            }

            attrValue = ExecuteInternalServiceInThreadOfFDT("Import", xmlArgumentBuffer.ToString(), false);

            if (string.IsNullOrEmpty(attrValue))
                return false;

            using (XmlReader reader = Reading.CreateXmlReader(attrValue, true, true, true))
            {
                if (reader.ReadToFollowing("ImportRet"))
                {
                    string accepted = reader.GetAttribute("success");

                    if (!string.IsNullOrEmpty(accepted))
                    {
                        return bool.Parse(accepted);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Reads the stream as UTF-8 text and wraps it the same way as Import. It then asks
        /// GetImportExportFormat for the format and writes the answer into importFormat. The return
        /// value is the raw stream text, not the wrapped buffer.
        /// </summary>
        public string GetImportFormat(UCOMIStream stream, ref string importFormat)
        {
            string attrValue = GetDataToImport(stream, importFormat);
            StringBuilder xmlArgumentBuffer = new StringBuilder();
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(attrValue);

            if (doc.DocumentElement != null)
            {
                if (doc.DocumentElement.Name != "ImportArg")
                {
                    using (XmlWriter inputWriter = Writing.CreateXmlWriter(true, true, xmlArgumentBuffer))
                    {
                        Writing.StartBuffer(inputWriter, "ImportArg", null);
                        inputWriter.WriteAttributeString(IMPORT_EXPORT_FORMATID_ARGS, importFormat);
                        inputWriter.WriteRaw(doc.DocumentElement.OuterXml);
                        Writing.CloseBuffer(inputWriter);
                    }
                }
                else
                {
                    xmlArgumentBuffer = new StringBuilder(attrValue);
                }

                // The test looks at the first child of the parsed root. A root with no child nodes
                // makes FirstChild null and throws. When the test matches, the whole buffer,
                // including any ImportArg wrapper just written, is passed to
                // FilesManager.Decompress.
                if (doc.DocumentElement.FirstChild.Name == "ZippedSavedData")
                {

                    xmlArgumentBuffer = new StringBuilder(FilesManager.Decompress(xmlArgumentBuffer.ToString()));
                }
            }

            using (XmlReader reader = Reading.CreateXmlReader(ExecuteInternalServiceInThreadOfFDT("GetImportExportFormat",
                xmlArgumentBuffer.ToString(), false), true, true, true))
            {
                // The result of ReadToFollowing is not checked, so a reply without an ImportFormat
                // element leaves importFormat null.
                reader.ReadToFollowing("ImportFormat");
                importFormat = reader.GetAttribute("success");
            }

            return attrValue;
        }

        /// <summary>
        /// Sizes a byte array to the stream length reported by Stat and fills it with a single Read
        /// from the stream's current position, then decodes the bytes as UTF-8.
        /// </summary>
        public static unsafe string GetDataToImport( UCOMIStream stream,  string importFormat)
        {
            Byte[] content;
            System.Runtime.InteropServices.STATSTG statstg;

            // Flag 1 is STATFLAG_NONAME, so Stat does not return the stream name; only cbSize is
            // used.
            stream.Stat(out statstg, 1);
            long filesize = statstg.cbSize;


            content = new Byte[filesize];
            unsafe
            {
                UInt64 read = 0;
                // IStream.Read writes the number of bytes read through this pointer into the local
                // variable; the pointer is only valid inside this block.
                UInt64* pbytesRead = &read;

                System.IntPtr ptr = new System.IntPtr(pbytesRead);

                
                stream.Read(content, (int)filesize, ptr);
            }

            string s = System.Text.Encoding.UTF8.GetString(content);
            
            return s;
        }

        

        /// <summary>
        /// Sends an ExportArg buffer that carries the format id to the Export service. When
        /// ExportRet reports success, its inner content goes to the stream. GraphicalTerminal
        /// content is base64-decoded into raw bytes, and any other format is written as UTF-8 text.
        /// An empty reply or a success value that is not true gives false, but an unparsable
        /// success value makes bool.Parse throw out of the method.
        /// </summary>
        public bool Export( UCOMIStream stream,  String fileFormat)
        {
            StringBuilder formatIdArg = new StringBuilder();

            using (XmlWriter inputWriter = Writing.CreateXmlWriter(true, true, formatIdArg))
            {
                Writing.StartBuffer(inputWriter, "ExportArg", null);
                inputWriter.WriteAttributeString(IMPORT_EXPORT_FORMATID_ARGS, fileFormat);
                Writing.CloseBuffer(inputWriter);
            }

            string  outputAttValue = ExecuteInternalService("Export", formatIdArg.ToString(), false);

            if (string.IsNullOrEmpty(outputAttValue))
                return false;

            using (XmlReader reader = Reading.CreateXmlReader(outputAttValue, true, true, true))
            {
                // If ExportRet is absent, GetAttribute yields null and the method returns false.
                reader.ReadToFollowing("ExportRet");

                // Reads the answer
                string accepted = reader.GetAttribute("success");

                if (accepted != null && bool.Parse(accepted))
                {
                    // ReadInnerXml returns the child markup as a string, so for non-graphical
                    // formats any child elements are written out as markup text.
                    string content = reader.ReadInnerXml();

                    try
                    {
                        byte[] buffer;

                        if ("GraphicalTerminal".Equals(fileFormat))
                        {
                            buffer = Convert.FromBase64String(content);
                        }
                        else
                        {
                            buffer = Encoding.UTF8.GetBytes(content);
                        }
                        // A write or decoding failure makes the export return false.
                        stream.Write(buffer, buffer.Length, System.IntPtr.Zero);
                    }
                    catch (Exception)
                    {
                        return false;
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }
        }




        /// <summary>
        /// An Error element in the reply throws ServiceExecutionException out of this method. A
        /// reply without an accepted attribute makes bool.Parse throw; neither case is caught here.
        /// </summary>
        public bool SetLanguage(int languageId)
        {
            // Calls Set current language service
            bool result = false;
            StringBuilder xmlCurrentLanguage = new StringBuilder();
            // Creates input XML buffer
            using (XmlWriter writer = Writing.CreateXmlWriter(true, true, xmlCurrentLanguage))
            {
                Writing.StartBuffer(writer, "SetCurrentLanguageArgs", null);
                writer.WriteAttributeString("languageId", languageId.ToString());
                Writing.CloseBuffer(writer);
            }

            // Calls service
            string setAccepted = ExecuteInternalService("SetCurrentLanguage", xmlCurrentLanguage.ToString(), false);
            // Reads output buffer
            if (!String.IsNullOrEmpty(setAccepted))
            {
                using (XmlReader reader = Reading.CreateXmlReader(setAccepted, true, true, true))
                {
                    Reading.ReadToMandatoryElement(reader, "SetCurrentLanguageRet");
                    // Reads the answer
                    result = bool.Parse(reader.GetAttribute("accepted"));
                }
            }

            return result;
        }

        


        #region IDtmSupportMaintenance Members

        /// <summary>
        /// Succeeds only when the container is a topology that returns a DTM for the tag, and the
        /// tag is stored only in that case.
        /// </summary>
        public bool InitCompare(string toCompareSystemTag)
        {
            bool result = false;

            if (this.fdt != null)
            {
                IFdtTopology fdtTopology = this.FdtTopology;
                if (fdtTopology != null)
                {
                    dtmToCompare = fdtTopology.GetDtmForSystemTag(toCompareSystemTag);
                    if (dtmToCompare != null)
                    {
                        this.dtmToCompareSystemTag = toCompareSystemTag;
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The other DTM must implement IComparableDtm. Its data is sent to CompareInstanceData,
        /// and TryParse turns any reply that is not a boolean into false.
        /// </summary>
        public bool Compare()
        {
            bool result = false;

            if (this.dtmToCompare != null)
            {
                IComparableDtm comparableDtm = this.dtmToCompare as IComparableDtm;
                if (comparableDtm != null)
                {
                    string data = comparableDtm.GetDataToCompare();
                    bool.TryParse(this.servicesProvider.ExecuteInternalService("CompareInstanceData", data), out result);
                }
            }

            return result;
        }

        /// <summary>
        /// Starts at true, so the method returns true when there is no DTM to compare or it is not
        /// comparable. TryParse overwrites the result with false on a reply that is not a boolean;
        /// for example, "yes" gives false.
        /// </summary>
        public bool Verify()
        {
            bool result = true;

            if (this.dtmToCompare != null)
            {
                IComparableDtm comparableDtm = this.dtmToCompare as IComparableDtm;
                if (comparableDtm != null)
                {
                    string data = comparableDtm.GetDataToCompare();
                    bool.TryParse(this.servicesProvider.ExecuteInternalService("VerifyInstanceData", data), out result);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns true only when a compared DTM was held and the topology is available. It
        /// releases the DTM by the stored tag and clears the reference, but the tag field keeps its
        /// value.
        /// </summary>
        public bool ReleaseCompare()
        {
            bool result = false;

            if (this.dtmToCompare != null)
            {
                IFdtTopology fdtTopology = this.FdtTopology;
                if (fdtTopology != null)
                {
                    result = true;
                    fdtTopology.ReleaseDtmForSystemTag(this.dtmToCompareSystemTag);
                    this.dtmToCompare = null;
                }
            }

            return result;
        }

        #endregion

        #region IDtmSupportSaving Members

        /// <summary>
        /// A single TypeOfDatasetChange argument replaces the default InternalParameterChange. For
        /// example, passing ConfigurationParameterChange alone reports only that flag. Otherwise
        /// IsProcessDataModified is asked. A true reply adds the I/O variable layout, process image
        /// size and process image layout flags to InternalParameterChange, and a false or
        /// unparsable reply leaves only InternalParameterChange.
        /// </summary>
        public string GetLastModification(params object[] arguments)
        {
            TypeOfDatasetChange typeOfChange = TypeOfDatasetChange.InternalParameterChange;


            // si des paramètres ont été transmis on les considerent ramenont sur les dataset impactés
            if (arguments != null && arguments.Length == 1 && arguments[0] is TypeOfDatasetChange)
            {
                typeOfChange = (TypeOfDatasetChange)arguments[0];
            }
            else
                if (this.servicesProvider != null)
                {
                    bool modifiedProcessData;
                    bool.TryParse(this.servicesProvider.ExecuteInternalService("IsProcessDataModified", ""), out modifiedProcessData);
                    
                    // on initialise le type de modif a partir de ce que remonte le kernel
                    if (modifiedProcessData)
                        typeOfChange |= TypeOfDatasetChange.IoVariableLayoutChange
                            | TypeOfDatasetChange.ProcessImagesizeChange
                            | TypeOfDatasetChange.ProcessImageLayoutChange;
                }
                else
                    Trace.WriteLine("TK::getlastmodification, servicesprovider null");

            return this.CerateLastModificationXml(typeOfChange);
        }

        /// <summary>
        /// Methode de gestion des notifications
        /// </summary>
        /// <param name="typeOfDatasetChange"></param>
        /// <returns></returns>
        private string CerateLastModificationXml(TypeOfDatasetChange typeOfDatasetChange)
        {

            StringBuilder argumentsBuffer = new StringBuilder();
            XmlWriter writer = Writing.CreateXmlWriter(false, true, argumentsBuffer);

            Writing.StartBuffer(writer, "CetControlModificationNotification", null);

            // Each flag becomes a child of Modificationtype with the value "true" or "false". A
            // flag counts only when all of its bits are set in the mask. For example, the
            // modified-process-data case gives true for the four added or default flags and false
            // for IoVariableTagRename and ConfigurationParameterChange.
            writer.WriteStartElement("Modificationtype");
            writer.WriteAttributeString("dtmId", this.systemTag);

            writer.WriteStartElement("IoVariableTagRename");
            writer.WriteAttributeString("value", ((typeOfDatasetChange & TypeOfDatasetChange.IoVariableTagRename) == TypeOfDatasetChange.IoVariableTagRename ? "true" : "false"));
            writer.WriteEndElement();

            writer.WriteStartElement("IoVariableLayoutChange");
            writer.WriteAttributeString("value", ((typeOfDatasetChange & TypeOfDatasetChange.IoVariableLayoutChange) == TypeOfDatasetChange.IoVariableLayoutChange ? "true" : "false"));
            writer.WriteEndElement();

            writer.WriteStartElement("ProcessImagesizeChange");
            writer.WriteAttributeString("value", ((typeOfDatasetChange & TypeOfDatasetChange.ProcessImagesizeChange) == TypeOfDatasetChange.ProcessImagesizeChange ? "true" : "false"));
            writer.WriteEndElement();

            writer.WriteStartElement("ProcessImageLayoutChange");
            writer.WriteAttributeString("value", ((typeOfDatasetChange & TypeOfDatasetChange.ProcessImageLayoutChange) == TypeOfDatasetChange.ProcessImageLayoutChange ? "true" : "false"));
            writer.WriteEndElement();

            writer.WriteStartElement("ConfigurationParameterChange");
            writer.WriteAttributeString("value", ((typeOfDatasetChange & TypeOfDatasetChange.ConfigurationParameterChange) == TypeOfDatasetChange.ConfigurationParameterChange ? "true" : "false"));
            writer.WriteEndElement();

            writer.WriteStartElement("InternalParameterChange");
            writer.WriteAttributeString("value", ((typeOfDatasetChange & TypeOfDatasetChange.InternalParameterChange) == TypeOfDatasetChange.InternalParameterChange ? "true" : "false"));
            writer.WriteEndElement();

            // Ends Modificationtype, the only element opened directly on this writer.
            writer.WriteEndElement();


            Writing.CloseBuffer(writer);

            return argumentsBuffer.ToString();

        }
        #endregion

    }
}
