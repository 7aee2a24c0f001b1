using System.Collections.Generic;
using System.Linq;

using UIMessagesLibrary.UISpecificMessages;
using KernelInterfaces.Techno;
using UIMessagesLibrary;
using HMIDeviceLibrary.TopologyPanel;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibrary;

namespace FortisDtmKernelPanels.TopologyPanel
{
    /// <summary>
    /// The HMI presenter provides access to services served by the dts kernel
    /// for the dtm user interface.
    /// </summary>
    public class FortisTopologyHMIPresenter : TopologyHMIPresenter
    {
        #region Constants

        /// <summary>
        /// Info-id of the filtering values
        /// </summary>
        const string REFERENCE_FILTERING_CONTENT = "referenceFilteringContent";

        /// <summary>
        /// Info-Id of send previous selection
        /// </summary>
        const string SEND_PREVIOUS_SELECTION = "SEND_PREVIOUS_SELECTION";

        /// <summary>
        /// Info-Id of combo option
        /// </summary>
        const string COMBO_OPTION_BOARD1 = "comboBoxOptionBoard1";
        /// <summary>
        /// Info-Id of combo option
        /// </summary>
        const string COMBO_OPTION_BOARD2 = "comboBoxOptionBoard2";

        /// <summary>
        /// Info-Id of combo option
        /// </summary>
        const string COMBO_OPTION_BOARD3 = "comboBoxOptionBoard3";

        #endregion

        #region Fields
        /// <summary>
        /// A link to the panel.
        /// </summary>
        readonly FortisTopology _fortisTopologyPanel;
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor. Note that the panel id is usually set to the name of
        /// the persnterimplementatiom class.
        /// </summary>
        /// <param name="panelId">The panel id</param>
        public FortisTopologyHMIPresenter(string panelId, FortisTopology _fortisTopologyPanel)
            : base(panelId,_fortisTopologyPanel)
        {
            this._fortisTopologyPanel = _fortisTopologyPanel;
        }

        #endregion

        /// <summary>
        /// this method process each and every event message in a loop
        /// </summary>
        /// <param name="eventMessages"></param>
        public override void SetMessagesFromExternal(UiEventMessage[] eventMessages)
        {
            // A null or empty array is dropped entirely, and the base class never sees it.
            if (eventMessages != null && eventMessages.Length != 0)
            {

                foreach (UiEventMessage uiEventMessage in eventMessages)
                {
                    EventInfo eventInfoMessage = uiEventMessage as EventInfo;
                    if (eventInfoMessage != null)
                    {
                        // Only EventInfo messages get panel-specific handling here. Every other
                        // message type is left to the base class.
                        SetEventInfoIdValue(eventInfoMessage.InfoId, eventInfoMessage.Value);
                    }
                }
                // The base class still receives the whole array, including messages already
                // handled above.
                base.SetMessagesFromExternal(eventMessages);
            }
        }

        /// <summary>
        /// here based on event info id, its value will be extracted and updated with panel
        /// </summary>
        /// <param name="infoId">info id from where value will be evulated by switch condition </param>
        /// <param name="value">value which updated with panel</param>
        private void SetEventInfoIdValue(string infoId, object value)
        {
            ///This keyword indicates that we are getting all reference objects via infoId- eventInfo of hmidevicedll
            if (infoId == REFERENCE_FILTERING_CONTENT)
            {
              
                // The value is expected to be a string. Any other type reaches the panel as null.
                _fortisTopologyPanel.BuildReferenceFilteringObjects(value as string);
            }

            ///This keyword indicates that we are getting families by infoId
            else if (infoId == COMBO_OPTION_BOARD1 || infoId == COMBO_OPTION_BOARD2 || infoId == COMBO_OPTION_BOARD3)
            {
                // Only a List<string> updates a combo box; other value types are silently ignored.
                // The info id is passed along so the panel knows which of the three option-board
                // combos to fill.
                List<string> itemsList = value as List<string>;
                if (itemsList != null)
                {
                _fortisTopologyPanel.ChangeComboItems(infoId, itemsList);
            }
        }
        }

        /// <summary>
        /// This method will create set info request using the following InfoId and object and mandatory panelId of the DTMPanel
        /// </summary>
        /// <param name="infoId">specifies the corresponding infoId</param>
        /// <param name="arguments">specifies the corresponding argument</param>
        /// <returns></returns>
        public object SendSetInfoRequest(string infoId, object arguments)
        {
            // Every request carries this presenter's panel id.
            SetInfoRqst setInfoRequest = new SetInfoRqst(panelId) { InfoId = infoId };

            // With null arguments, Value stays unset on the request.
            if (arguments != null)
            {
                setInfoRequest.Value = arguments;
            }
            // Blocks until the response array comes back.
            UiResponseMessage[] responseMessagesArray = SendRequestsSync(new UiRequestMessage[] { setInfoRequest });

            if (responseMessagesArray != null && responseMessagesArray.Length > 0)
            {
                // Only the first response is examined.
                SetInfoRsp setInfoResponse = responseMessagesArray[0] as SetInfoRsp;
                if ((setInfoResponse) != null)
                {
                    return setInfoResponse.Success;
                }
            }
            // Null means there was no response, or the first one was not a SetInfoRsp. Callers
            // must tell this apart from a boxed false Success.
            return null;

        }

        /// <summary>
        /// This method create Get info request using the following InfoId and object and mandatory panelId of the DTMPanel
        /// </summary>
        /// <param name="infoId">specifies the corresponding infoId</param>
        /// <returns></returns>
        public object SendGetInfoRequest(string infoId)
        {
            GetInfoRqst getInfoRequest = new GetInfoRqst(panelId) { InfoId = infoId };
            UiResponseMessage[] responseMessagesArray = SendRequestsSync(new UiRequestMessage[] { getInfoRequest });
            if (responseMessagesArray != null && responseMessagesArray.Length > 0)
            {
                // A direct cast, so a first response of another type throws InvalidCastException
                // instead of yielding null as the set path does.
                GetInfoRsp getInfoResponse = (GetInfoRsp)responseMessagesArray[0];
                return getInfoResponse.Value;
            }
            // Null here cannot be told apart from a response whose Value is itself null.
            return null;
        }
    }
}
