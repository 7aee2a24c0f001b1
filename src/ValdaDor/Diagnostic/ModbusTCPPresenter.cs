/*
 * Shows Modbus TCP diagnostic counters of the opened device on a panel and derives a failure rate
 * from messages sent and received. Initialization finds the device brick, lists five parameter
 * names and links each one, so changes come back through NotificationLinkedDataHasChanged and go
 * on to the HMI as EventInfo messages under the same name. The MbMsgSent and MbMsgReceived values
 * also pass through the FrameTransmitted and FrameRecieved setters. Those setters recompute the
 * rate, and the rate is announced only when it changes. GetInfoRqst "ModbusTCPDiagnosticInfo"
 * returns a snapshot, and "ResetCounters" deletes the file named by the virtual GetFilePath.
 * ReleasePresenter removes every link.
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
    /// Presenter of the Modbus TCP diagnostic panel.
    /// </summary>
    public class ModbusTCPPresenter : SketchViewBaseBusinessPresenter
    {
        #region Fields

        /// <summary>
        /// Category of the device in the domain device directory.
        /// </summary>
        private const string DeviceBrickPath = "DEV#Drive#DeviceModule.DD.Device";

        /// <summary>
        /// Configuration read by LoadConfiguration; it must match the CFG# segment that
        /// LinkParameters spells out in its path format.
        /// </summary>
        private const string DIAG_ADVANCED_NETWORK_DATA_CONFIG = "DiagAdvancedNetworkData";

        /// <summary>
        /// The device brick object of the currently opened device.
        /// </summary>
        private RENLAVO.SysDev.Architecture.IDeviceBrick deviceBrick;

        /// <summary>
        /// List of composite attributes.
        /// </summary>
        List<IAttribute> attributes;

        /// <summary>
        /// Parameter Attributes.
        /// </summary>
        private IConfiguration diagBasicNwDataConfiguration;

        /// <summary>
        /// Connected status attribute in the domain
        /// </summary>
        private IAttribute connectedAtt;

        /// <summary>
        /// Synchronized status attribute in the domain
        /// </summary>
        private IAttribute synchronizedAttribute;

        /// <summary>
        /// Parameter names used as link ids, panel keys in GetInfoRsp, and EventInfo ids, all
        /// unchanged.
        /// </summary>
        private List<string> paramerIdList;

        /// <summary>
        /// Last announced failure rate in percent; it starts at 0, so a computed rate of 0 is never
        /// announced on its own.
        /// </summary>
        private uint failureRate;

        private uint frameRecieved;

        private uint frameTransmitted;

        /// <summary>
        /// Captured at initialization for DeleteFile, which does nothing when it is null or timed
        /// out.
        /// </summary>
        private IProtocolsManagerPort _protocolsManager;

        #endregion Fields

        #region Properties

        private uint FailureRate
        {
            set
            {
                // The change test suppresses duplicate events when the rate is recomputed to the
                // same value.
                if (failureRate != value)
                {
                    failureRate = value;

                    // Sent as text, e.g. 25 becomes "25%". "MbFailureRate" is also a linked
                    // parameter name, so the panel gets events with this id from both the device
                    // and this calculation.
                    EventInfo evt = new EventInfo(this.panelId)
                    {
                        InfoId = "MbFailureRate",
                        Value = failureRate.ToString() + "%"
                    };

                    NotifyHMIEventOccured(evt);
                }
            }
        }

        private uint FrameRecieved
        {
            set
            {
                frameRecieved = value;
                // Skipping the calculation while nothing has been sent avoids dividing by zero.
                if (frameTransmitted > 0)
                    CalculateFailureRate();
            }
        }

        private uint FrameTransmitted
        {
            set
            {
                frameTransmitted = value;
                // A transmit count of 0 leaves the last announced rate unchanged instead of
                // resetting it.
                if (frameTransmitted > 0)
                    CalculateFailureRate();
            }
        }

        #endregion Properties

        #region IPresenter methods

        /// <summary>
        /// Initializes the presenter
        /// </summary>        
        public override bool InitializePresenter(string id)
        {
            var domainId = kernel.DomainId;
            this.panelId = id;
            // Domain "D1" gives "D1#DEV#Drive#DeviceModule.DD.Device". The brick is dereferenced
            // next without a null check.
            this.deviceBrick = kernel.ElementsProvider.GetElement<RENLAVO.SysDev.Architecture.DeviceBrick>(domainId + "#" + DeviceBrickPath);
            _protocolsManager = this.deviceBrick.ProtocolsManager;

            // Insertion order matters for LoadConfiguration: MbMsgSent comes before MbMsgReceived,
            // so the rate is first computed from the new sent count and the old received count,
            // then recomputed.
            this.paramerIdList = new List<string>(6);

            //Transmissions
            this.paramerIdList.Add("MbOpenClientCon");
            this.paramerIdList.Add("MbErrMsgSent");

            this.paramerIdList.Add("MbMsgSent");
            this.paramerIdList.Add("MbFailureRate");

            //Receptions
            this.paramerIdList.Add("MbMsgReceived");

            // Links are registered after the list is filled because LinkParameters walks it.
            LinkParameters(true);
            return base.InitializePresenter(id);
        }

        /// <summary>
        /// Receives a data changed notification from the panel linker.
        /// </summary>
        /// <param name="objectId">Id of the object with data changed.</param>
        /// <param name="newValue">New value of the attribute.</param>
        public override void NotificationLinkedDataHasChanged(object objectId, object newValue)
        {
            string id = objectId as string;
            // Names outside the list, and non-string ids, are dropped with no event.
            if (this.paramerIdList != null && id != null && this.paramerIdList.Contains(id))
            {
                if (id == "MbMsgReceived")
                {
                    uint result = 0;
                    // newValue must be non-null. Text that is not a valid uint, such as "-5" or
                    // "4294967296", yields 0, which then enters the failure-rate calculation as
                    // zero received.
                    uint.TryParse(newValue.ToString(), out result);
                    FrameRecieved = result;
                }
                else if (id == "MbMsgSent")
                {
                    uint result = 0;
                    uint.TryParse(newValue.ToString(), out result);
                    FrameTransmitted = result;
                }

                // The raw value is forwarded after any failure-rate event raised by the setters
                // above.
                EventInfo evt = new EventInfo(this.panelId)
                {
                    InfoId = id,
                    Value = newValue
                };

                this.NotifyHMIEventOccured(evt);
            }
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
                // Other info ids go to the base presenter.
                if (getInfoRqst.InfoId == "ModbusTCPDiagnosticInfo")
                {
                    // Load ModbusTcp configuration
                    UiResponseMessage temp = new GetInfoRsp(this.panelId) { Value = LoadConfiguration() };
                    return temp;
                }
                else
                    return base.TreatCurrentRequest(request);
            }
            else
            {
                PerformActionRqst setInfoRqst = request as PerformActionRqst;
                // Exact, case-sensitive match on the action id.
                if (setInfoRqst != null && "ResetCounters".Equals(setInfoRqst.ActionId))
                {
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
        /// Device-side file deleted by "ResetCounters"; OptionModbusTCPPresenter returns another
        /// path.
        /// </summary>
        protected virtual string GetFilePath()
        {
            return "Proc:/Mod/Diag/1/ADV/IPCL/DiagBasic0.bin";
        }

        private UiResponseMessage DeleteFile(string filePath)
        {
            PerformActionRsp actionRsp = new PerformActionRsp(this.panelId);

            // Remains false unless the service ran and returned a first element that parses as
            // true.
            bool res = false;

            // No service call is made without a manager, during a timeout, or with an empty path;
            // the response then reports failure.
            if (_protocolsManager != null && !_protocolsManager.IsInTimeout() && !string.IsNullOrEmpty(filePath))
            {
                FileTransferArgs fileArgs = new FileTransferArgs();
                fileArgs.FileOpenMode = "w";
                fileArgs.FilePath = filePath;
                fileArgs.OperationAborted = true;

                object[] op = _protocolsManager.ExecuteCommunicationService("DeleteFile", fileArgs);

                if (op != null && op.Length > 0)
                {
                    // Case-insensitive parse, so "True" and "true" succeed while "1" gives false.
                    bool.TryParse(op[0].ToString(), out res);
                    if (res && op.Length > 1)
                    {
                        object content = op[1];
                    }
                }
            }

            actionRsp.Success = res;
            return actionRsp;
        }

        /// <summary>
        /// Releases the presenter
        /// </summary>
        public override bool ReleasePresenter()
        {
            // Clears all Linker links, including any not registered by this presenter.
            LinkParameters(false);
            return base.ReleasePresenter();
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
                foreach (string paramId in this.paramerIdList)
                {
                    // Domain "D1" with "MbMsgSent" gives
                    // "D1#DEV#Drive#DeviceModule.CD.ParameterModel|MDL#DeviceParameters|CFG#DiagAdvancedNetworkData|PRM#MbMsgSent|ATB#Value".
                    var path = string.Format("{0}#DEV#Drive#DeviceModule.CD.ParameterModel|MDL#DeviceParameters|CFG#DiagAdvancedNetworkData|PRM#{1}|ATB#Value", domainId, paramId);

                    Linker.RegisterLink(paramId, path);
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
            // This local shadows the field of the same name, so the field is not set here.
            IConfiguration diagBasicNwDataConfiguration = deviceBrick.ParametersManager.GetModel("DeviceParameters").GetConfiguration(DIAG_ADVANCED_NETWORK_DATA_CONFIG);
            foreach (string paramId in paramerIdList)
            {
                IParameter param = diagBasicNwDataConfiguration.GetParameter(paramId);
                // Missing parameters still appear in the result with an empty value.
                string val = String.Empty;
                if (param != null)
                {
                    val = param.GetAttribute("Value").AsString();
                    if (paramId.Equals("MbMsgReceived"))
                    {
                        uint result = 0;
                        uint.TryParse(val, out result);
                        FrameRecieved = result;
                    }
                    else if (paramId.Equals("MbMsgSent"))
                    {
                        uint result = 0;
                        uint.TryParse(val, out result);
                        FrameTransmitted = result;
                    }
                }

                // The indexer overwrites, so a repeated name would keep its last value rather than
                // throw.
                configuration[paramId] = val;
            }
            return configuration;
        }

        private void CalculateFailureRate()
        {
            // The rate is the percentage of sent messages with no matching reception, truncated
            // toward zero. Sent 100 and received 75 gives (1 − 0.75) × 100 = 25; sent 3 and
            // received 2 gives 33.33…, stored as 33.
            if (frameTransmitted > 0)
                FailureRate = (uint)((1 - ((double)frameRecieved / (double)frameTransmitted)) * 100);
        }

        #endregion Private methods
    }
}
