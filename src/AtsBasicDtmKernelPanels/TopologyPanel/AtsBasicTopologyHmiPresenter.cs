using System.Linq;
using System.Windows.Forms;
using HMIDeviceLibrary.TopologyPanel;
using KernelInterfaces.Techno;
using AtsBasicDtmModel;

namespace AtsBasicDtmKernelPanels.TopologyPanel
{
    /// <summary>
    ///     Presenter class for ATS430 basic platform related methods and messages .
    /// </summary>
    public class AtsBasicTopologyHMIPresenter : TopologyHMIPresenter
    {
        #region Panel Instance
        private readonly AtsBasicTopologyPanel _ats430TopologyPanel;

        #endregion

        #region Constructors

        /// <summary>
        ///     Panel Initialization.
        /// </summary>
        public AtsBasicTopologyHMIPresenter(string panelId, AtsBasicTopologyPanel ats430TopologyPanel) : base(panelId, ats430TopologyPanel)
        {
            // Kept as the concrete panel type so ATS-specific update methods can be called without
            // casting.
            _ats430TopologyPanel = ats430TopologyPanel;
        }

        #endregion

        #region Protected / Public Methods



        /// <summary>
        /// set values to hmi
        /// </summary>
        /// <param name="eventMessages">messages from kernels</param>

        public override void SetMessagesFromExternal(UiEventMessage[] eventMessages)
        {
            // Null or empty input skips local handling but is still passed on to the base
            // presenter below.
            if ((eventMessages != null) && (eventMessages.Length > 0))
            {
                foreach (var uiEventMessage in eventMessages)
                {
                    // Only EventInfo messages are handled here; every other message type is left
                    // to the base presenter.
                    var eventInfo = uiEventMessage as UIMessagesLibrary.UISpecificMessages.EventInfo;
                    if (eventInfo != null)
                    {
                        SetEventInfoIdValue(eventInfo.InfoId, eventInfo.Value);
                    }
                }
            }

            // Runs after the local handling, so the panel is updated from this presenter's
            // messages before the base presenter processes the same array.
            base.SetMessagesFromExternal(eventMessages);
        }

        /// <summary>
        /// Sets the value of the EventInfo
        /// </summary>
        /// <param name="infoId">InfoId</param>
        /// <param name="value">Value of the InfoId</param>
        private void SetEventInfoIdValue(string infoId, object value)
        {
           // Info ids not listed here are ignored without notice.
           switch (infoId)
            {
                // All these rule contexts answer with a full topology, so each one repopulates the
                // whole panel; a value that is not a TopologyModel reaches the panel as null.
                case "ResetTopologyRuleContext":
                case "ReferenceRuleContext":
                case "FirmwareVersionRuleContext":
                case "SearchReferenceRuleContext":
                case "MaxCurrentRuleContext":
                    TopologyModel deviceTopology = value as TopologyModel;
                    _ats430TopologyPanel.PopulateTopologyData(deviceTopology);
                    break;
                case "GetDeviceName":
                     _ats430TopologyPanel.UpdateDeviceName(value as string);
                    break;
                
                case "ControlParameterStatus":
                    // Unboxes directly, so this message must carry a bool; null or another type
                    // throws.
                    _ats430TopologyPanel.UpdateControlParamStatus((bool)value);
                    break;
                case "UpdateLabelForModifyTopology":
                    _ats430TopologyPanel.UpdateCurrentReferenceLabel(value as string);
                    break;
               
            }
        }

        /// <summary>
        /// Method which is to send Set Info Request messages
        /// </summary>
        /// <param name="infoId">Info id</param>
        /// <param name="arguments">arguments to pass as an object</param>
        /// <returns>returns whether the changes is applied or success</returns>
        public object SendSetInfoRequest(string infoId, object arguments)
        {
            // Stays null when there is no response or the first one is not a SetInfoRsp; otherwise
            // it holds the boxed Success flag.
            object result = null;
            var reqMsg = new UIMessagesLibrary.UISpecificMessages.SetInfoRqst(panelId) { InfoId = infoId };
            // With null arguments the request goes out with Value left unset, which is how
            // UpdateValueToModel sends a request with no payload.
            if(arguments != null)
            reqMsg.Value = arguments;
            
            // Only one request is sent, so only the first response is read.
            var responseMessages = SendRequestsSync(new UiRequestMessage[] { reqMsg }, false);
            if ((responseMessages != null) && (responseMessages.Length > 0))
            {
                var rsp = responseMessages[0] as UIMessagesLibrary.UISpecificMessages.SetInfoRsp;
                if (rsp != null)
                {
                    result = rsp.Success;
                }
            }
            return result;
        }

       

        /// <summary>
        /// Method which is to send Get Info Request messages
        /// </summary>
        /// <param name="infoId">Info id</param>
        /// <returns>returns status of the get info request as an object</returns>
        public object SendGetInfoRequest(string infoId)
        {
            object result = null;
            var reqMsg = new UIMessagesLibrary.UISpecificMessages.GetInfoRqst(panelId) { InfoId = infoId };
            var responseMessages = SendRequestsSync(new UiRequestMessage[] { reqMsg }, false);
            if ((responseMessages != null) && (responseMessages.Length > 0))
            {
                // Casts directly, so a first response that is not a GetInfoRsp throws
                // InvalidCastException rather than yielding null as SendSetInfoRequest does.
                result = ((UIMessagesLibrary.UISpecificMessages.GetInfoRsp)responseMessages[0]).Value;
            }
            return result;
        }

        /// <summary>
        /// Method which is to execute rule context on selected value change
        /// </summary>
        /// <param name="ruleContext">rule context</param>
        /// <param name="selectedValue">selected value changed value</param>
        public void ExecuteRuleContext(string ruleContext, string selectedValue)
        {
            // The kernel's success flag is discarded; callers get no feedback on whether the rule
            // was applied.
            SendSetInfoRequest(ruleContext, selectedValue);
        }
        
        /// <summary>
        /// Method to enable/disable the create topo button.
        /// </summary>
        public void SetTopologyButtonState(bool btnState)
        {
            SendSetInfoRequest("CreateTopologyBtnStateMgmt", btnState);
        }


        /// <summary>
        /// Send message to kernel to update the values to the device model
        /// </summary>
        public void UpdateValueToModel()
        {
            SendSetInfoRequest("UpdateValueToModel",null);
        }

        /// <summary>
        /// Show common safety check dialogue for second reverse id and partial factory setting
        /// </summary>
        /// <returns>result of safety check dialogue</returns>
        public bool ShowPartialFactorySettingSafetyDialogue(bool isFirmwareModified)
        {
            // Unboxes the result of SendSetInfoRequest, which is null when no response or no
            // SetInfoRsp comes back; that case throws instead of returning false.
            return (bool)SendSetInfoRequest("ShowPartialFactorySettingSafetyDialogue", isFirmwareModified);
        }
        #endregion
    }
}
