/*
 * Serves the FDT container's communication calls by routing them to protocol objects and to
 * internal services through one shared CommunicationDataConvertor. The constructor builds four
 * protocols, keys them by id and registers each one's converter with the convertor under the id
 * that protocol reports. SetCommunication picks the active protocol from the bus category the
 * communication DTM reports, once the SetCurrentProtocol service accepts it;
 * ExecuteExternalService needs that active protocol, and ReleaseCommunication clears it. Upload
 * and download are started as internal services and complete through OnEvent, which updates
 * dtmWrapper and notifies the container.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using CommonTools.IO;
using TechnologicalKernel.DtmCore;
using TechnologicalKernel.Communication.Protocols;


namespace TechnologicalKernel.Communication
{
    internal class CommunicationManager : FdtDtmInterfaceManager
    {
        #region Fields

        /// <summary>
        /// Null until SetCommunication succeeds and again after a successful ReleaseCommunication.
        /// </summary>
        private Protocol activeProtocol;
        /// <summary>
        /// Keyed by each protocol's GetProtocolId; lookups lowercase the bus category first, so a
        /// key that is not already lower case is never matched.
        /// </summary>
        private Dictionary<string, Protocol> protocols;

        #region Life Cycle

        /// <summary>
        /// Receives online-state and data-set changes and carries the uploading and
        /// saveRequestNeeded flags used by upload handling.
        /// </summary>
        private DtmWrapper dtmWrapper;

        #endregion Life Cycle

        #region Events

        /// <summary>
        /// Null when the container does not implement IDtmEvents2, since it is obtained with an
        /// as-cast.
        /// </summary>
        private Jigfdt.Fdt100.IDtmEvents2 dtmEvents;

        #endregion Events

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CommunicationManager"/> class.
        /// </summary>
        /// <param name="fdt">The FDT.</param>
        /// <param name="fdtVersion">The FDT version.</param>
        /// <param name="systemTag">The system tag.</param>
        /// <param name="filesManagerToUse">The FilesManager to use.</param>
        /// <param name="dtmWrapper">The Dtm Managed State Machine.</param>
        public CommunicationManager(Jigfdt.Fdt100.IFdtContainer fdt, string systemTag, FdtDtmVersion fdtVersion,
                                    FilesManager filesManagerToUse, DtmWrapper dtmWrapper)
            : base(fdt, systemTag, fdtVersion, filesManagerToUse)
        {
            // One convertor is shared by the base class, as fdtDtmDataConvertor, and by every
            // protocol, so the current protocol and tag set on it are seen by all of them.
            CommunicationDataConvertor tmpDataConvertor = new CommunicationDataConvertor(filesManagerToUse, systemTag);
            this.fdtDtmDataConvertor = tmpDataConvertor;

            this.protocols = new Dictionary<string, Protocol>();
            
            ModbusSerialProtocol modbus = new ModbusSerialProtocol(tmpDataConvertor, akMessenger, systemTag, this);
            CANopenProtocol canOpen = new CANopenProtocol(tmpDataConvertor, akMessenger, systemTag, this);
            ModbusTCPProtocol modbusTcp = new ModbusTCPProtocol(tmpDataConvertor, akMessenger, systemTag, this);
            EtherNetIPProtocol ethernetIp = new EtherNetIPProtocol(tmpDataConvertor, akMessenger, systemTag, this);
            this.protocols.Add(modbus.GetProtocolId(), modbus);
            this.protocols.Add(canOpen.GetProtocolId(), canOpen);
            this.protocols.Add(modbusTcp.GetProtocolId(), modbusTcp);
            this.protocols.Add(ethernetIp.GetProtocolId(), ethernetIp);

            // SetCommunication later selects a converter by the same key it used for protocols, so
            // each converter's managed id must equal its protocol's GetProtocolId or
            // SetCurrentProtocol throws KeyNotFoundException.
            tmpDataConvertor.AddProtocolConvertor(modbus.GetConvertor());
            tmpDataConvertor.AddProtocolConvertor(canOpen.GetConvertor());
            tmpDataConvertor.AddProtocolConvertor(modbusTcp.GetConvertor());
            tmpDataConvertor.AddProtocolConvertor(ethernetIp.GetConvertor());

            this.dtmWrapper = dtmWrapper;
            dtmEvents = fdt as Jigfdt.Fdt100.IDtmEvents2;
        }

        #endregion

        #region Fdt and Dtm methods

        #region FDT Communication

        /// <summary>
        /// Executes the supported services.
        /// </summary>
        /// <param name="serviceId">The service id.</param>
        /// <param name="serviceArgs">The service args.</param>
        /// <returns></returns>
        public override string ExecuteExternalService(string serviceId, string serviceArgs)
        {
            // serviceId is not consulted; every request goes to the active protocol, so
            // SetCommunication must have succeeded first.
            return activeProtocol.ExecuteComRequest(serviceArgs);
        }

        #endregion FDT Communication

        #region FDT DataSet

        public override void OnEvent(string eventId, string eventArgs)
        {
            // The cast is outside the try, so a container without IDtmEvents makes this method
            // throw InvalidCastException; exceptions raised inside the try are discarded, and
            // unknown event ids do nothing.
            Jigfdt.Fdt100.IDtmEvents fdtDtmInterface = (Jigfdt.Fdt100.IDtmEvents) fdt;

            try
            {
                switch (eventId)
                {
                    case "OnReadyToReleaseProtocol":
                        fdtDtmInterface.OnPreparedToReleaseCommunication(this.systemTag);
                        break;
                    case "OnUploadFinished":
                        OnUploadFinished(eventArgs);
                        // Cleared before CallOnParameterChanged, so a pending save request is
                        // raised once per completed upload.
                        if (dtmWrapper.saveRequestNeeded)
                        {
                            dtmWrapper.saveRequestNeeded = false;
                            dtmWrapper.CallOnParameterChanged();
                        }
                        break;
                    case "OnDownloadFinished":
                        OnDownloadFinished(eventArgs);

                        break;
                    case "OnTopologyChanged":
                        OnTopologyChanged(eventArgs);
                        break;
                }
            }
            catch (ExecutionEngineException)
            {
            }

            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads invokeId and success from the UploadFinished element; Boolean.Parse throws on a
        /// missing or non-boolean success value, which OnEvent swallows.
        /// </summary>
        private void OnUploadFinished(string eventArgs)
        {
            XmlReader r = Tools.Xml.Reading.CreateXmlReader(eventArgs, true, true, true);
            r.ReadToFollowing("UploadFinished");
            string invokeId = r.GetAttribute("invokeId");
            bool success = Boolean.Parse(r.GetAttribute("success"));

            Jigfdt.Fdt100.IDtmEvents nEvent = (Jigfdt.Fdt100.IDtmEvents) fdt;


            // Data-set and storage state change before the container is told, so it sees the new
            // state when notified; a failed upload leaves both as they were.
            if (success)
            {
                dtmWrapper.ApplyNewDataSetStateFromFunction(DtmFunctions.UploadRequest);
                dtmWrapper.CurrentStorageState = StorageState.Transient;
            }
            try
            {
                nEvent.OnUploadFinished(invokeId, success);
            }
            catch (ExecutionEngineException)
            {
            }
            catch (Exception)
            {
            }
            // Runs even if the notification threw, since that exception is caught above, so the
            // flag set by UploadRequest is cleared and pending parameter changes are flushed.
            dtmWrapper.uploading = false;
            dtmWrapper.FlushOnParameterChanged();
        }

        /// <summary>
        /// Same parsing as OnUploadFinished, but a download changes only the data-set state and
        /// touches neither storage state nor the uploading flag.
        /// </summary>
        private void OnDownloadFinished(string eventArgs)
        {
            Jigfdt.Fdt100.IDtmEvents nEvent = (Jigfdt.Fdt100.IDtmEvents) fdt;

            XmlReader r = Tools.Xml.Reading.CreateXmlReader(eventArgs, true, true, true);
            r.ReadToFollowing("DownloadFinished");
            string invokeId = r.GetAttribute("invokeId");
            bool success = Boolean.Parse(r.GetAttribute("success"));

            if (success)
            {
                dtmWrapper.ApplyNewDataSetStateFromFunction(DtmFunctions.DownloadRequest);
            }
            try
            {
                nEvent.OnDownloadFinished(invokeId, success);
            }
            catch (ExecutionEngineException)
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Validates the DTM's protocol list against DTMProtocolsSchema.xsd and uses the lowercased
        /// busCategory of the first BusCategory element. Returns false when there is none, when no
        /// protocol has that id, or when SetCurrentProtocol is refused; only on acceptance are the
        /// active protocol, its communication object and the convertor's current protocol updated.
        /// </summary>
        public bool SetCommunication(Jigfdt.Fdt100.IFdtCommunication communication)
        {
            bool returnValue = false;

            string protocols;
            string busCategory = null;

            protocols = communication.GetSupportedProtocols();

            using (XmlReader r = Shared.CommonTools.CreateXmlReader(true, protocols, true, true, true,
                                                                   Path.Combine(this.filesManager.DataFolderAbsolutePath,
                                                                                @"./Schemas/Interface_FDT_DTM/FdtDtmSpecification/DTMProtocolsSchema.xsd")))
            {
                while (r.Read())
                {
                    if (r.LocalName == "BusCategory")
                    {
                        busCategory = r.GetAttribute("busCategory");
                        busCategory = busCategory.ToLower();
                        // Only the first BusCategory counts.
                        break;
                    }
                }
            }

            if (busCategory == null)
            {
                returnValue = false;
            }
            else if (!this.protocols.ContainsKey(busCategory))
            {
                returnValue = false;
            }
            else if (returnValue = SetActiveProtocol(busCategory))
            {
                // Reached only when SetActiveProtocol returned true, the value assigned to
                // returnValue in the condition.
                this.activeProtocol = this.protocols[busCategory];
                this.activeProtocol.SetComDtm(communication);

                ((CommunicationDataConvertor) fdtDtmDataConvertor).SetCurrentProtocol(busCategory);
            }

            return returnValue;
        }

        /// <summary>
        /// Reads accepted from SetCurrentProtocolRet; TryParse leaves false for a missing or
        /// non-boolean value, so "True" or "true" accepts and "yes" refuses.
        /// </summary>
        private bool SetActiveProtocol(string protocolId)
        {
            string ps3ProtocolArg = fdtDtmDataConvertor.FromFdtDtmToPS3(CommunicationFormatId.SetSupportedProtocolsArgs,
                                                                        protocolId);

            string ret = SendInternalService("SetCurrentProtocol", ps3ProtocolArg);

            string accepted;
            
            using (XmlReader r = Shared.CommonTools.CreateXmlReader(filesManager, ret))
            {
                r.ReadToFollowing("SetCurrentProtocolRet");
                accepted = r.GetAttribute("accepted");
            }

            bool returnValue;
            Boolean.TryParse(accepted, out returnValue);
            return returnValue;
        }

        /// <summary>
        /// Returns false without contacting services when no protocol is active; otherwise the
        /// ready attribute decides, absent or invalid text giving false.
        /// </summary>
        public bool PrepareToReleaseCommunication()
        {
            bool returnValue = false;

            if (this.activeProtocol != null)
            {
                string ps3PrepareToRelease =
                    fdtDtmDataConvertor.FromFdtDtmToPS3(CommunicationFormatId.PrepareToReleaseCurrentProtocolArgs);
                // Goes to servicesProvider directly, while most other requests here use
                // SendInternalService.
                string ret = this.servicesProvider.ExecuteInternalService("PrepareToReleaseCurrentProtocol",
                                                                          ps3PrepareToRelease);

                string ready;
                using (XmlReader r = Shared.CommonTools.CreateXmlReader(this.filesManager, ret))
                {
                    Tools.Xml.Reading.ReadToMandatoryElement(r, "PrepareToReleaseCurrentProtocolRet");
                    ready = r.GetAttribute("ready");
                }

                Boolean.TryParse(ready, out returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Scans nodes until ReleaseCurrentProtocolRet and reads released; the protocol is detached
        /// and cleared only on true, so after a refusal it stays active and later calls still reach
        /// it.
        /// </summary>
        public bool ReleaseCommunication()
        {
            bool returnValue = false;

            if (this.activeProtocol != null)
            {
                string ps3Release = fdtDtmDataConvertor.FromFdtDtmToPS3(CommunicationFormatId.ReleaseCurrentProtocolArgs);
                string ret = SendInternalService("ReleaseCurrentProtocol", ps3Release);
                using (XmlReader r = Shared.CommonTools.CreateXmlReader(this.filesManager, ret))
                {
                    while (r.Read())
                    {
                        if (r.Name == "ReleaseCurrentProtocolRet")
                        {
                            Boolean.TryParse(r.GetAttribute("released"), out returnValue);
                            break;
                        }
                    }
                }
                if (returnValue)
                {
                    this.activeProtocol.SetComDtm(null);
                    this.activeProtocol = null;
                }
            }

            return returnValue;
        }

        #endregion FDT DataSet

        #region FDT Data Management

        /// <summary>
        /// Gets the device identification information.
        /// </summary>
        /// <param name="typeRequest">The type request used when only one protocol is supported.</param>
        /// <param name="protocolId">The id of the protocol used to connect to the device.</param>
        /// <returns></returns>
        public string GetDeviceIdentificationInformation(string typeRequest, string protocolId)
        {
            // The lowercased id is sent to GetSupporteddevices, then converted with the pair [id,
            // reply], the two-element form the SupportedDevices converter requires.
            List<string> args = new List<string>();
            protocolId = protocolId.ToLower();
            args.Add(protocolId);
            string ps3Arg = fdtDtmDataConvertor.FromFdtDtmToPS3(args, CommunicationFormatId.GetSupportedDevicesArgs);
            string ret = SendInternalService("GetSupporteddevices", ps3Arg);

            List<string> arg2 = new List<string>();
            arg2.Add(protocolId);
            arg2.Add(ret);
            return fdtDtmDataConvertor.FromPS3ToFdtDtm(arg2, CommunicationFormatId.SupportedDevices);
        }

        /// <summary>
        /// Launches the upload request of device parameters.
        /// </summary>
        /// <param name="invokeId">The id of the call.</param>
        /// <param name="parameterPath">The path of the parameters to record.</param>
        /// <returns>
        /// <c>True</c> if the request was accepted, <c>False</c> otherwise.
        /// </returns>
        public bool UploadRequest(string invokeId, string parameterPath)
        {
            bool returnValue = false;
            // The data set is locked before the upload starts; a refusal is reported as a fatal
            // error and returns false without contacting services.
            if (!fdt.LockDataSet(this.systemTag))
            {
                returnValue = false;
                dtmWrapper.NotifyError(ErrorLevel.FatalError, "UploadRequest, LockDataSet refused! => Upload Finished");
            }
            else
            {
                // Set before Upload is sent and cleared in OnUploadFinished when the
                // UploadFinished event arrives.
                dtmWrapper.uploading = true;

                List<string> arg = new List<string>();
                arg.Add(invokeId);

                string ps3Arg = fdtDtmDataConvertor.FromFdtDtmToPS3(arg, CommunicationFormatId.UploadRequest);
                string ret = servicesProvider.ExecuteInternalService("Upload", ps3Arg);
                returnValue = CheckIfUploadOrDownloadRequestNoError(ret, "UploadRet");
            }
            return returnValue;
        }

        /// <summary>
        /// Launches the download request of device parameters.
        /// </summary>
        /// <param name="invokeId">The id of the call.</param>
        /// <param name="parameterPath">The path of the parameters to write.</param>
        /// <returns>
        /// <c>True</c> if the request was accepted, <c>False</c> otherwise.
        /// </returns>
        public bool DownloadRequest(string invokeId, string parameterPath)
        {
            // Unlike UploadRequest, no data-set lock is taken and no flag is set before Download
            // is sent.
            List<string> arg = new List<string>();
            arg.Add(invokeId);

            string ps3Arg = fdtDtmDataConvertor.FromFdtDtmToPS3(arg, CommunicationFormatId.DownloadRequest);
            string ret = servicesProvider.ExecuteInternalService("Download", ps3Arg);
            return CheckIfUploadOrDownloadRequestNoError(ret, "DownloadRet");
        }

        /// <summary>
        /// An Error element of type cancelled counts as accepted and any other Error as refused;
        /// without Error, the started attribute of rootElement decides, and a missing rootElement
        /// gives false, so &lt;UploadRet started="true"/&gt; returns true.
        /// </summary>
        private bool CheckIfUploadOrDownloadRequestNoError(string response, string rootElement)
        {
            bool returnValue = false;

            using (XmlReader r = Tools.Xml.Reading.CreateXmlReader(response, true, true, true))
            {
                if (r.ReadToFollowing("Error"))
                {
                    if (r.GetAttribute("type") == "cancelled")
                    {
                        returnValue = true;
                    }
                }
                else
                {
                    // A second reader is needed because the failed search for Error has already
                    // run the first one to the end.
                    using (XmlReader r2 = Tools.Xml.Reading.CreateXmlReader(response, true, true, true))
                    {
                        if (r2.ReadToFollowing(rootElement))
                        {
                            // Boolean.Parse throws FormatException for a started value other than
                            // true or false.
                            returnValue = Boolean.Parse(r2.GetAttribute("started"));
                        }
                    }
                }
            }

            return returnValue;
        }

        public void AppendNeededConnectionInfo(XmlWriter writer, string dtmName)
        {
            // A non-empty tag from GetDtmTag replaces the given DTM name, which the convertor
            // still uses only when it has no tag yet.
            string ps3ConnectionInfo = SendInternalService("GetUserConnectionInfo", null);

            CommunicationDataConvertor converter = (CommunicationDataConvertor) fdtDtmDataConvertor;

            string newDtmTag = servicesProvider.ExecuteInternalService("GetDtmTag", "");
            if (!String.IsNullOrEmpty(newDtmTag))
            {
                dtmName = newDtmTag;
            }

            converter.AppendNeededConnectionInfo(writer, dtmName, ps3ConnectionInfo);
        }

        public bool SetParameters(string fdtBuffer, out bool raiseEvent)
        {
            bool returnValue = false;

            raiseEvent = false;

            // Proceeds only when the FDT has not locked the data set and the lock is granted;
            // finally always releases it, even if parsing throws.
            if (!dtmWrapper.DataSetLockedByFdt && fdt.LockDataSet(this.systemTag))
            {
                try
                {
                    using (XmlReader r = Shared.CommonTools.CreateXmlReader(filesManager, fdtBuffer))
                    {
                        string busCategory = null;

                        // Get the FDT element
                        r.ReadToFollowing("FDT");

                        // Do not need to check validity now, certainly done by FDT before passing the buffer
                        if (r.ReadToFollowing("DtmDevice"))
                        {
                            // Looked up by qualified name, so the buffer must use the fdt prefix
                            // literally.
                            string tag = r.GetAttribute("fdt:tag");
                            if (tag != null)
                            {
                                servicesProvider.ExecuteInternalService("SetDtmTag", tag);
                                // True only when the tag differs from the convertor's current tag.
                                raiseEvent = ((CommunicationDataConvertor)fdtDtmDataConvertor).SetNewTag(tag);
                            }

                            // Go after the mandatory element
                            while (r.Read())
                            {
                                // Every BusInformation after DtmDevice is handled; one with a
                                // known bus category makes the method return true, and any
                                // protocol reporting a change sets raiseEvent.
                                if (r.IsStartElement() && (r.Name == "BusInformation"))
                                {
                                    busCategory = r.GetAttribute("fdt:busCategory");
                                    busCategory = busCategory.ToLower();

                                    if (this.protocols.ContainsKey(busCategory))
                                    {
                                        // Ensures the reader is on the element node, which
                                        // ReadSubtree requires, so the protocol receives the whole
                                        // BusInformation element.
                                        r.MoveToElement();
                                        raiseEvent |= this.protocols[busCategory].SetParameters(r.ReadSubtree());
                                        returnValue = true;
                                    }
                                }
                            }
                        }

                        r.Close();
                    }
                }
                finally
                {
                    fdt.UnlockDataSet(this.systemTag);
                }
            }

            return returnValue;
        }

        #endregion

        #region DtmFunctions

        public void OnConnecting()
        {
            dtmWrapper.NotifyOnlineStateChanged(DtmFunctions.Connecting);
        }

        public void OnConnectSucceed()
        {
            dtmWrapper.NotifyOnlineStateChanged(DtmFunctions.ConnectSucceeded);
        }

        public void OnConnectFailed(string errorMessage)
        {
            dtmWrapper.NotifyOnlineStateChanged(DtmFunctions.ConnectFailed, errorMessage);
        }

        public void OnDisconnecting()
        {
            dtmWrapper.NotifyOnlineStateChanged(DtmFunctions.Disconnecting);
        }

        public void OnDisconnectSucceed()
        {
            dtmWrapper.NotifyOnlineStateChanged(DtmFunctions.DisconnectSucceeded);
        }

        /// <summary>
        /// Unlike the other failure callbacks, this applies the state through
        /// ApplyNewStateFromDtmFunction and does not pass errorMessage on.
        /// </summary>
        public void OnDisconnectFailed(string errorMessage)
        {
            dtmWrapper.ApplyNewStateFromDtmFunction(DtmFunctions.DisconnectFailed);
        }

        public void OnAbortCalled()
        {
            dtmWrapper.ApplyNewStateFromDtmFunction(DtmFunctions.OnAbort);
        }

        #endregion DtmFunctions

        #endregion

        /// <summary>
        /// Every protocol is notified, not only the active one, together with the data folder path.
        /// </summary>
        private void OnTopologyChanged(string eventArgs)
        {
            foreach (Protocol p in protocols.Values)
            {
                p.OnTopologyChanged(eventArgs, filesManager.DataFolderAbsolutePath);
            }
        }

        #region External properties

        /// <summary>
        /// Gets the files manager.
        /// </summary>
        /// <value>The files manager.</value>
        public FilesManager FilesManager
        {
            get { return filesManager; }
        }

        #endregion

        /// <summary>
        /// Gets the FdtChannelCollection
        /// </summary>
        /// <returns>The managed collection of IFdtChannel.</returns>
        public Jigfdt.Fdt100.IFdtChannelCollection GetChannels()
        {
            // Merges the channels of all protocols; a null result is skipped, and order follows
            // the dictionary's enumeration.
            ChannelCollection managedChannels = new ChannelCollection();

            // We then get the managed channels of each of our protocols
            foreach (Protocol p in protocols.Values)
            {
                IDictionary<string, Jigfdt.Fdt100.IFdtChannel> managedByProtocol = p.GetChannels();
                if (managedByProtocol != null)
                {
                    managedChannels.AddRange(managedByProtocol);
                }
            }

            return managedChannels;
        }

        /// <summary>
        /// Runs the online compare and converts its result to the FDT format.
        /// </summary>
        /// <returns></returns>
        public string OnlineCompare()
        {
            // The reply is wrapped as a one-element list, the form the CompareOnline converter
            // reads; a reply without OnlineCompareResult converts to an empty string.
            string compareRes = servicesProvider.ExecuteInternalService("OnlineCompare", "");
            List<string> l = new List<string>();
            l.Add(compareRes);
            return fdtDtmDataConvertor.FromPS3ToFdtDtm(l, CommunicationFormatId.CompareOnline);
        }

        private delegate string ServiceExecutor(string argument);
    }
}
