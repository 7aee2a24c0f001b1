namespace ATS48PlusDrivePanels.Display
{
    using HMIDeviceLibrary.SketchView;
    using KernelInterfaces.Techno;
    using System.Data;
    using UIMessagesLibrary.UISpecificMessages;

    /// <summary>
    /// Monitoring parameter grid presenter
    /// </summary>
    internal class MonitoringParamGridPresenter : SketchViewBasePresenter
    {
        /// <summary>
        /// Monitoring Parameter Grid object
        /// </summary>
        private readonly MonitoringParameterGridUC _monitoringParameterGrid;

        /// <summary>
        /// string for currently selected node
        /// </summary>
        private string _currentSelectedNode = string.Empty;

        /// <summary>
        ///  Initializes a new instance of the MonitoringParamGridPresenter.
        /// </summary>
        /// <param name="panelId">Monitoring Param GridPresenter Panel Id</param>
        /// <param name="panelContainer">Monitoring Grid Container object.</param>
        public MonitoringParamGridPresenter(string panelId, MonitoringParameterGridUC panelContainer)
            : base(panelId, panelContainer)
        {
            this._monitoringParameterGrid = panelContainer;
        }

        /// <summary>
        /// Set current selected node.
        /// </summary>
        public string CurrentSelectedNode
        {
            get
            {
                return this._currentSelectedNode;
            }

            set
            {
                // The order matters: the node is sent to the control engine first and
                // synchronously, so the GetMonitoringParamList fetch in the refresh comes after
                // it. The set result is not checked, so the refresh runs even if the set failed,
                // and setting the same node again repeats both requests.
                this._currentSelectedNode = value;
                this.SendSetInfoRequest("CurrentSelectedNode", CurrentSelectedNode);
                this._monitoringParameterGrid.RefreshGridData();
            }
        }

        /// <summary>
        /// Set Messages From External.
        /// </summary>
        /// <param name="eventMessages">Event Messages.</param>
        public override void SetMessagesFromExternal(UiEventMessage[] eventMessages)
        {
            // Only EventInfo messages with InfoId "GetMonitoringParamList" and a DataTable value
            // refresh the grid. Each match refreshes in turn, so the last one stays shown, and
            // other messages are left to the base class.
            base.SetMessagesFromExternal(eventMessages);
            if (eventMessages != null && eventMessages.Length > 0)
            {
                for (int events = 0; events < eventMessages.Length; events++)
                {
                    var eventInfo = eventMessages[events] as EventInfo;
                    if (eventInfo != null && eventInfo.InfoId == "GetMonitoringParamList"
                             && eventInfo.Value != null
                             && eventInfo.Value is DataTable)
                    {
                        DataTable dataSource = eventInfo.Value as DataTable;

                        // Refreshes the grid data.
                        this._monitoringParameterGrid.RefreshGridData(dataSource);
                    }
                }
            }
        }

        /// <summary>
        /// Method to send the setinfo request to control engine
        /// </summary>
        /// <param name="infoId">Id of the setinfo request</param>
        /// <param name="arguments">value</param>
        /// <returns>set info response from control engine</returns>
        public object SendSetInfoRequest(string infoId, object arguments)
        {
            // This blocks until the engine answers. It returns the boxed Success of the first
            // response, or null when there is no response or the first one is not a SetInfoRsp.
            SetInfoRqst setInfoRequest = new SetInfoRqst(this.panelId) { InfoId = infoId, Value = arguments };
            UiResponseMessage[] response = this.SendRequestsSync(new UiRequestMessage[] { setInfoRequest });
            if (response != null && response.Length > 0)
            {
                SetInfoRsp respMsg = response[0] as SetInfoRsp;
                if (respMsg != null)
                {
                    return respMsg.Success;
                }
            }

            return null;
        }

        /// <summary>
        /// Method to send the GetInfo request to control engine
        /// </summary>
        /// <param name="infoId">Id of the getinfo request</param>
        /// <returns>getinfo from control engine</returns>
        public object SendGetInfoRequest(string infoId)
        {
            // A null or empty id returns null without sending anything.
            if (!string.IsNullOrEmpty(infoId))
            {
                GetInfoRqst getInfoRequest = new GetInfoRqst(this.panelId) { InfoId = infoId };
                UiResponseMessage[] response = this.SendRequestsSync(new UiRequestMessage[] { getInfoRequest });
                if (response != null && response.Length > 0)
                {
                    GetInfoRsp respMsg = response[0] as GetInfoRsp;

                    if (respMsg != null)
                    {
                        return respMsg.Value;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets Monitoring DataTable from the control engine.
        /// </summary>
        /// <returns>Returns DataTable object</returns>
        public DataTable GetMonitoringDataTable()
        {
            // This stays null when the engine returns nothing or returns a value that is not a
            // DataTable.
            DataTable monitoringDataTable = null;
            object data = this.SendGetInfoRequest("GetMonitoringParamList");
            if (data != null)
            {
                DataTable dt = data as DataTable;
                if (dt != null)
                {
                    monitoringDataTable = dt;
                }
            }

            return monitoringDataTable;
        }
    }
}
