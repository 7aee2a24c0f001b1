/*
 * Shows the Ethernet diagnostic values of the opened device on a panel. Initialization finds the
 * device brick from the kernel's domain, maps panel keys to parameter names, and registers one
 * link per entry, so value changes come back through NotificationLinkedDataHasChanged and go on to
 * the HMI as EventInfo messages. A GetInfoRqst for "GenericEthernetDiagnosticInfo" returns a
 * snapshot read from the DiagAdvancedNetworkData configuration. A "ResetCounters"
 * PerformActionRqst asks the protocols manager to delete the file named by the virtual
 * GetFilePath. ReleasePresenter removes the links, so InitializePresenter must run first, since it
 * fills the map that linking and loading walk.
 */
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using FMP.FileTransfert;
using GUIDeviceLibrary.SketchView;
using GUIManager.Architecture;
using KernelInterfaces.Techno;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using UIMessagesLibrary.UISpecificMessages;

namespace ValdaDor.Diagnostic
{
    /// <summary>
    /// Presenter of the generic Ethernet diagnostic panel.
    /// </summary>
    public class GenericEthernetPresenter : SketchViewBaseBusinessPresenter
    {
        #region Fields

        /// <summary>
        /// Category of the device in the domain device directory.
        /// </summary>
        private const string DeviceBrickPath = "DEV#Drive#DeviceModule.DD.Device";

        /// <summary>
        /// The device brick object of the currently opened device.
        /// </summary>
        private RENLAVO.SysDev.Architecture.IDeviceBrick deviceBrick;

        /// <summary>
        /// Dictionary containing the parameter ID and linked panel ID
        /// </summary>
        private Dictionary<string, string> paramerIdList;

        private IAttribute activeTab;

        private IAttribute activeNode;

        /// <summary>
        /// Connected status attribute in the domain
        /// </summary>
        private IAttribute connectedAtt;

        /// <summary>
        /// Synchronized status attribute in the domain
        /// </summary>
        private IAttribute synchronizedAttribute;

        /// <summary>
        /// Protocols manager of the device brick, read once during initialization; DeleteFile skips
        /// the service call when it is null or reports a timeout.
        /// </summary>
        private IProtocolsManagerPort _protocolsManager;

        /// <summary>
        /// Last receive counter parsed from the linked parameter or from LoadConfiguration; 0 when
        /// the text is not a valid uint.
        /// </summary>
        private uint frameRecieved;

        /// <summary>
        /// Last transmit counter, set the same way as the receive counter.
        /// </summary>
        private uint frameTransmitted;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Write-only setter that just stores the parsed value; unlike the Modbus presenter it
        /// triggers no calculation or event.
        /// </summary>
        private uint FrameRecieved
        {
            set
            {
                frameRecieved = value;
            }
        }

        private uint FrameTransmitted
        {
            set
            {
                frameTransmitted = value;
            }
        }

        #endregion Properties

        #region IPresenter methods

        /// <summary>
        /// Initializes the presenter
        /// </summary>        
        public override bool InitializePresenter(string id)
        {
            // The domain id prefixes the brick path, e.g. domain "D1" gives
            // "D1#DEV#Drive#DeviceModule.DD.Device".
            var domainId = kernel.DomainId;
            this.panelId = id;
            this.deviceBrick = kernel.ElementsProvider.GetElement<RENLAVO.SysDev.Architecture.DeviceBrick>(domainId + "#" + DeviceBrickPath);
            // deviceBrick is used without a null check, so the element must exist in the domain
            // when the panel opens.
            _protocolsManager = this.deviceBrick.ProtocolsManager;

            // Keys are the ids the panel sees: link ids, EventInfo.InfoId and the GetInfoRsp
            // dictionary keys. Values are parameter names inside DiagAdvancedNetworkData.
            this.paramerIdList = new Dictionary<string, string>(6);
            //General information
            this.paramerIdList.Add("macaddress", "DiagMacAddress");

            //Diagnositics Information
            this.paramerIdList.Add("ethernetframesrxok", "DiagEtherRecOk");
            this.paramerIdList.Add("ethernetframestxok", "DiagEtherTransOk");

            // Runs after the map is filled because LinkParameters registers one link per map
            // entry.
            LinkParameters(true);
            return base.InitializePresenter(id);
        }

        /// <summary>
        /// Releases the presenter
        /// </summary>
        public override bool ReleasePresenter()
        {
            // Unlinking clears every link held by the Linker, not only the ones this presenter
            // added.
            LinkParameters(false);
            return base.ReleasePresenter();
        }

        /// <summary>
        /// Transmit the received request to the current panel business logic.
        /// </summary>
        /// <param name="request">Request sent to the current business logic.</param>
        /// <returns>Response from the current panel business logic.</returns>
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            GetInfoRqst getInfoRqst = request as GetInfoRqst;
            if (getInfoRqst != null)
            {
                // Only this info id is answered here; any other GetInfoRqst goes to the base
                // presenter.
                if (getInfoRqst.InfoId == "GenericEthernetDiagnosticInfo")
                {
                    // LoadConfiguration reads fresh values on each request and refreshes the
                    // stored counters as it goes.
                    UiResponseMessage temp = new GetInfoRsp(this.panelId) { Value = LoadConfiguration() };
                    return temp;
                }
                else
                    return base.TreatCurrentRequest(request);
            }
            else
            {
                PerformActionRqst setInfoRqst = request as PerformActionRqst;
                // The action id is matched with an exact, case-sensitive comparison.
                if (setInfoRqst != null && "ResetCounters".Equals(setInfoRqst.ActionId))
                {
                    // The path comes from the virtual GetFilePath, so derived presenters reset a
                    // different file with the same logic.
                    var modbusTCPFilePath = GetFilePath();
                    var responseModbusTCPFile = DeleteFile(modbusTCPFilePath);

                    return responseModbusTCPFile;
                }
                else if (request is SetInfoRqst)
                    return base.TreatCurrentRequest(request);
                else
                    return base.TreatCurrentRequest(request);
            }
        }

        /// <summary>
        /// Device-side file deleted by "ResetCounters"; OptionGenericEthernetPresenter overrides
        /// it.
        /// </summary>
        protected virtual string GetFilePath()
        {
            return "Proc:/Mod/Diag/1/ADV/IPCL/DiagBasic0.bin";
        }

        /// <summary>
        /// Receives a data changed notification from the panel linker.
        /// </summary>
        /// <param name="objectId">Id of the object with data changed.</param>
        /// <param name="newValue">New value of the attribute.</param>
        public override void NotificationLinkedDataHasChanged(object objectId, object newValue)
        {
            string id = objectId as string;
            // Ids not in the map, and non-string ids, are ignored without any event.
            if (this.paramerIdList != null && id != null && this.paramerIdList.ContainsKey(id))
            {
                if (id == "ethernetframesrxok")
                {
                    uint result = 0;
                    // newValue must be non-null because ToString is called on it. "1234" gives
                    // 1234. "abc", "-1" and "4294967296" all fail to parse and leave 0.
                    uint.TryParse(newValue.ToString(), out result);
                    FrameRecieved = result;
                }
                else if (id == "ethernetframestxok")
                {
                    uint result = 0;
                    uint.TryParse(newValue.ToString(), out result);
                    FrameTransmitted = result;
                }

                // The raw newValue is forwarded under the same key, not the parsed counter.
                EventInfo evt = new EventInfo(this.panelId)
                {
                    InfoId = id,
                    Value = newValue
                };

                this.NotifyHMIEventOccured(evt);
            }
        }

        #endregion IPresenter methods

        #region Private methods

        /// <summary>
        /// Links or unlinks parameters.
        /// </summary>
        /// <param name="link">If true the parameters are linked else they are unlinked.</param>
        private void LinkParameters(bool link)
        {
            var domainId = kernel.DomainId;
            if (link)
            {
                foreach (KeyValuePair<string, string> keyValuePair in this.paramerIdList)
                {
                    // Example: domain "D1" and value "DiagMacAddress" give
                    // "D1#DEV#Drive#DeviceModule.CD.ParameterModel|MDL#DeviceParameters|CFG#DiagAdvancedNetworkData|PRM#DiagMacAddress|ATB#Value".
                    var path = string.Format("{0}#DEV#Drive#DeviceModule.CD.ParameterModel|MDL#DeviceParameters|CFG#DiagAdvancedNetworkData|PRM#{1}|ATB#Value", domainId, keyValuePair.Value);
                    // The panel key is the link id, so change notifications arrive with that key
                    // as objectId.
                    Linker.RegisterLink(keyValuePair.Key, path);
                }
            }
            else
                Linker.UnRegisterAllLinks();
        }

        /// <summary>
        /// Loads the configuration of device brick.
        /// </summary>
        private Dictionary<string, string> LoadConfiguration()
        {
            Dictionary<string, string> configuration = new Dictionary<string, string>();
            // Each step of this lookup chain is dereferenced without a null check.
            IConfiguration diagBasicNwDataConfiguration = deviceBrick.ParametersManager.GetModel("DeviceParameters").GetConfiguration("DiagAdvancedNetworkData");
            foreach (KeyValuePair<string, string> keyValuePair in this.paramerIdList)
            {
                IParameter param = diagBasicNwDataConfiguration.GetParameter(keyValuePair.Value);
                // A missing parameter still adds its key, with an empty value, so the result
                // always holds every map key.
                string val = String.Empty;
                if (param != null)
                {
                    val = param.GetAttribute("Value").AsString();
                    if (keyValuePair.Key.Equals("ethernetframesrxok"))
                    {
                        uint result = 0;
                        uint.TryParse(val, out result);
                        FrameRecieved = result;
                    }
                    else if (keyValuePair.Key.Equals("ethernetframestxok"))
                    {
                        uint result = 0;
                        uint.TryParse(val, out result);
                        FrameTransmitted = result;
                    }
                }

                // The indexer overwrites, so repeated calls never throw on existing keys.
                configuration[keyValuePair.Key] = val;
            }
            return configuration;
        }

        private UiResponseMessage DeleteFile(string filePath)
        {
            PerformActionRsp actionRsp = new PerformActionRsp(this.panelId);

            // Stays false unless the service ran and returned a first element that parses as a
            // boolean true.
            bool res = false;

            // No service call is made without a manager, during a manager timeout, or for an empty
            // path; the response then reports failure.
            if (_protocolsManager != null && !_protocolsManager.IsInTimeout() && !string.IsNullOrEmpty(filePath))
            {
                FileTransferArgs fileArgs = new FileTransferArgs();
                fileArgs.FileOpenMode = "r";
                fileArgs.FilePath = filePath;
                fileArgs.OperationAborted = true;

                // Runs the "DeleteFile" communication service with these arguments and returns its
                // results as an object array.
                object[] op = _protocolsManager.ExecuteCommunicationService("DeleteFile", fileArgs);

                if (op != null && op.Length > 0)
                {
                    // Parsing is case-insensitive: a boxed true becomes "True" and parses to true,
                    // while "1" parses to false.
                    bool.TryParse(op[0].ToString(), out res);
                    if (res && op.Length > 1)
                    {
                        object content = op[1];
                    }
                }
            }

            // The caller only learns success or failure; any further result elements are not
            // returned.
            actionRsp.Success = res;
            return actionRsp;
        }

        #endregion Private methods
    }
}
