using GUILibraryInterfaces.BaseClassContainer;
using HMIDeviceLibrary.SketchView;
using KernelInterfaces.Techno;
using System;
using System.Data;
using System.Windows.Forms;
using UIMessagesLibrary.UISpecificMessages;

namespace AtsBasicDrivePanels.Display
{
    /// <summary>
    /// Monitoring parameter grid HMIPresenter.
    /// Inherited from HMIPresenter, and handles information exchange with its model.
    /// </summary>
    internal class MonitoringParamGridPresenter : SketchViewBasePresenter
    {
        #region members

        /// <summary>
        /// field value corresponding to the fieldId : GetMonitoringParamList
        /// </summary> 
        private const string GetMonitoringParamList = "GetMonitoringParamList";

        /// <summary>
        /// field value corresponding to Selected Node
        /// </summary>
        private string _currentSelectedNode = string.Empty;
        /// <summary>
        /// The owning grid, refreshed when the selected node changes or a new table arrives.
        /// </summary>
        private readonly MonitoringParameterGridUC _monitoringParameterGrid;
        #endregion members

        /// <summary>
        /// The constructor of the presenter
        /// </summary>
        /// <param name="panelId">The panel Id</param>
        /// <param name="panelContainer">The panel container</param>
        public MonitoringParamGridPresenter(string panelId, MonitoringParameterGridUC panelContainer)
            : base(panelId, panelContainer)
        {
            _monitoringParameterGrid = panelContainer;
        }

        #region public methods

        /// <summary>
        /// Send set request
        /// </summary>
        /// <param name="infoId">The infoId</param>
        /// <param name="arguments">The arguments</param>
        /// <returns>The retuned value</returns>
        public object SendSetInfoRequest(string infoId, object arguments)
        {
            // Stays null when the send fails or the reply is not a SetInfoRsp. Otherwise it holds
            // the Success value.
            object setRetuenedValue = null;
            try
            {
                SetInfoRqst setRqst = new SetInfoRqst(this.panelId);
                setRqst.InfoId = infoId;
                setRqst.Value = arguments;

                // Blocks until the model answers. Only the first response is read.
                UiResponseMessage[] rspMsgs = base.SendRequestsSync(new UiRequestMessage[] { setRqst });
                if (rspMsgs != null && rspMsgs.Length > 0)
                {
                    SetInfoRsp rspSetInfo = rspMsgs[0] as SetInfoRsp;

                    if (rspSetInfo != null)
                    {
                        setRetuenedValue = rspSetInfo.Success;
                    }
                }
            }
            catch (Exception)
            {
            }

            return setRetuenedValue;
        }

        /// <summary>
        /// Retrieves the info id value from the model
        /// </summary>
        /// <param name="infoId">The infoId</param>
        /// <returns>Null if info is not available; else retrieved object</returns>
        public object SendGetInfoRequest(string infoId)
        {
            object infoValue = null;
            try
            {
                // A null or empty id returns null without contacting the model.
                if (!string.IsNullOrEmpty(infoId))
                {
                    GetInfoRqst getRqst = new GetInfoRqst(panelId);
                    getRqst.InfoId = infoId;

                    UiResponseMessage[] rspMsgs = base.SendRequestsSync(new UiRequestMessage[] { getRqst });

                    if (rspMsgs != null && rspMsgs.Length > 0)
                    {
                        // A reply of any other type gives null, the same as "not available".
                        GetInfoRsp getRsp = rspMsgs[0] as GetInfoRsp;

                        if (getRsp != null)
                        {
                            infoValue = getRsp.Value;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return infoValue;
        }

        /// <summary>
        /// Gets the real time data updated to grid
        /// </summary>
        public DataTable GetMonitoringDataTable()
        {
            DataTable dataTable = null;
            try
            {
                // Any value that is not a DataTable is treated like no data, and the result is
                // null.
                var dataFromModel = SendGetInfoRequest(GetMonitoringParamList);
                if (dataFromModel != null)
                {
                    DataTable table = dataFromModel as DataTable;
                    if (table != null)
                    {
                        dataTable = table;
                    }
                }
            }
            catch (Exception)
            {
            }

            return dataTable;
        }

        /// <summary>
        /// Gets and Sets Selected Node
        /// </summary>
        public string CurrentSelectedNode
        {
            get
            {
                return _currentSelectedNode;
            }

            set
            {
                // The field is set before the request, so the model receives the new node.
                _currentSelectedNode = value;
                // The model is told the new node first, so the table fetched next belongs to that
                // node.
                SendSetInfoRequest("CurrentSelectedNode", this.CurrentSelectedNode);
            
                //Refresh grid from the callback(which is cached from the model)
                _monitoringParameterGrid.RefreshGridData();
            }
        }

        /// <summary>
        /// Update the presentation layer with new events messages from the model
        /// </summary>
        /// <param name="eventMessages">Array of UiEventMessage objects</param>
        public override void SetMessagesFromExternal(UiEventMessage[] eventMessages)
        {
            try
            {
                // The base handles the messages before this class reads monitoring updates.
                base.SetMessagesFromExternal(eventMessages);
                if (eventMessages != null && eventMessages.Length > 0)
                {
                    for (int i = 0; i < eventMessages.Length; i++)
                    {
                        EventInfo evenInfo = eventMessages[i] as EventInfo;
                        if (evenInfo != null)
                        {
                            // Only monitoring list events are used here. Every other event is
                            // ignored.
                            if (evenInfo.InfoId == GetMonitoringParamList)
                            {
                                //Get the updated DataSource from the model
                                if (evenInfo.Value != null)
                                {
                                    if (evenInfo.Value is DataTable)
                                    {
                                        DataTable dt = evenInfo.Value as DataTable;
                                        // This can run off the UI thread. The grid's DataSource
                                        // setter marshals the update.
                                        _monitoringParameterGrid.RefreshGridData(dt);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion public methods
    }
}
