using System;
using System.Linq;
using HMIDeviceLibrary.TopologyPanel;
using KernelInterfaces.Techno;
using GUILibraryInterfaces.BaseClassContainer;
using UIMessagesLibrary.UISpecificMessages;
using AtsOptimumDtmModel;

namespace AtsOptimumDtmKernelPanels.TopologyPanel
{
    public class AtsOptimumTopologyHmiPresenter : TopologyHMIPresenter
    {
        #region Local variables

        private readonly AtsOptimumTopology _atsOptimumTopologyPanel;

        #endregion

        #region Constructors

        public AtsOptimumTopologyHmiPresenter(string panelId, AtsOptimumTopology atsOptimumTopologyPanel)
            : base(panelId, atsOptimumTopologyPanel)
        {
            _atsOptimumTopologyPanel = atsOptimumTopologyPanel;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Method invoked by communication network with received event messages from UI.
        /// </summary>
        public override void SetMessagesFromExternal(UiEventMessage[] eventMessages)
        {
            // A null or empty batch is dropped entirely and never reaches the base handler.
            if (eventMessages != null && eventMessages.Length > 0)
            {
                foreach (UiEventMessage eventMessage in eventMessages)
                {
                    var eventInfo = eventMessage as EventInfo;
                    // Only EventInfo messages are routed to the panel here; every message,
                    // including these, is still passed to the base class afterwards.
                    if (eventInfo != null)
                    {
                        SetEventInfoIdValue(eventInfo.InfoId, eventInfo.Value);
                    }
                }
                // Runs after the panel-specific handling, so the base class sees the batch once
                // the panel fields are updated.
                base.SetMessagesFromExternal(eventMessages);
            }
        }

        /// <summary>
        /// Sets the UI corresponding property using info identifier and value.
        /// </summary>
        /// <param name="infoId">The info identifier.</param>
        /// <param name="value">The value.</param>
        private void SetEventInfoIdValue(string infoId, object value)
        {
            // Unknown info identifiers are ignored.
            switch (infoId)
            {
                case "GetDeviceName":
                    _atsOptimumTopologyPanel.UpdateDeviceName(value as string);
                    break;

                // All of these rule contexts carry a topology model; a value of another type
                // reaches the panel as null.
                case "OptionBoardRuleContext":
                case "MaxCurrentRuleContext":
                case "ReferenceRuleContext":
                case "SearchReferenceRuleContext":
                case "FirmwareVersionRuleContext":
                case "ResetTopologyRuleContext":
                    var atsOptimumTopologyModel = value as AtsOptimumDtmTopologyModel;
                    _atsOptimumTopologyPanel.PopulateTopologyData(atsOptimumTopologyModel);
                    break;

                case "ControlParameterStatus":
                    // Direct cast: a null or non-bool value throws InvalidCastException or
                    // NullReferenceException out of SetMessagesFromExternal, and the rest of the
                    // batch is skipped.
                    var status = (bool)value;
                    _atsOptimumTopologyPanel.UpdateControlParamStatus(status);
                    break;

                case "UpdateLabelForModifyTopology":
                    _atsOptimumTopologyPanel.UpdateCurrentReferenceLabel(value as string);
                    break;
            }
        }

        /// <summary>
        /// Sends the set information request to communication manager.
        /// </summary>
        /// <param name="infoId">The information identifier.</param>
        /// <param name="arguments">The arguments.</param>
        public object SendSetInfoRequest(string infoId, object arguments)
        {
            // Stays null unless the first response is a SetInfoRsp, so callers get null for an
            // exception, an empty reply or an unexpected response type; otherwise it holds the
            // boxed Success value.
            object ret = null;
            try
            {
                SetInfoRqst setInfoRqst = new SetInfoRqst(this.panelId) { InfoId = infoId };
                // With null arguments the request goes out without setting Value, as
                // UpdateValueToModel relies on.
                if (arguments != null)
                {
                    setInfoRqst.Value = arguments;
                }
                UiResponseMessage[] responseMsgList = base.SendRequestsSync(new UiRequestMessage[] { setInfoRqst });
                if (responseMsgList != null && responseMsgList.Length > 0)
                {
                    // Only the first response is read, since exactly one request is sent.
                    var responseMsg = responseMsgList[0] as SetInfoRsp;
                    if (responseMsg != null)
                    {
                        ret = responseMsg.Success;
                    }
                }
            }
            catch (System.Exception)
            {

            }
            return ret;
        }

        /// <summary>
        /// Triggers the get info request.
        /// </summary>
        /// <param name="infoId">The information identifier.</param>
        public object SendGetInfoRequest(string infoId)
        {
            // Null here means the request failed or the first reply was not a GetInfoRsp; a
            // successful reply may also carry a null Value, and callers cannot tell the two apart.
            object ret = null;
            try
            {
                GetInfoRqst getInfoRqst = new GetInfoRqst(this.panelId) { InfoId = infoId };
                UiResponseMessage[] responseMsgList = base.SendRequestsSync(new UiRequestMessage[] { getInfoRqst });
                if (responseMsgList != null && responseMsgList.Length > 0)
                {
                    var responseMsg = responseMsgList[0] as GetInfoRsp;
                    if (responseMsg != null)
                    {
                        ret = responseMsg.Value;
                    }
                }
            }
            catch (System.Exception)
            {

            }
            return ret;
        }

        /// <summary>
        /// Executes the rule context.
        /// </summary>
        /// <param name="ruleContext">The rule context.</param>
        public void ExecuteRuleContext(string ruleContext, string selectedValue)
        {
            // SendSetInfoRequest already swallows exceptions and the result is discarded, so the
            // outcome of the rule is not reported.
            try
            {
                SendSetInfoRequest(ruleContext, selectedValue);
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// To enable or disable create topology button.
        /// </summary>
        /// <param name="btnState">Enable or disable.</param>
        public void SetTopologyButtonState(bool btnState)
        {
            try
            {
                SendSetInfoRequest("CreateTopologyBtnStateMgmt", btnState);
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Method to update values to Model
        /// </summary>        
        public void UpdateValueToModel()
        {
            try
            {
                SendSetInfoRequest("UpdateValueToModel", null);
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Show partial factory setting safety dialogue
        /// </summary>
        public bool ShowPartialFactorySettingSafetyDialogue(bool isFirmwareModified)
        {
            bool dialogResult = false;
            try
            {
                // SendSetInfoRequest returns null on any failure or non-SetInfoRsp reply; the cast
                // then throws and the catch leaves dialogResult false, so a lost request reads as
                // the dialog being declined.
                dialogResult = (bool)SendSetInfoRequest("ShowPartialFactorySettingSafetyDialogue", isFirmwareModified);
            }
            catch (System.Exception)
            {

            }
            return dialogResult;
        }

        /// <summary>
        /// Gets the single entry point current status.
        /// </summary>
        public bool GetSingleEntryPointStatus()
        {
            bool enabled = false;
            try
            {
                // A null or non-bool reply makes the cast throw, so any failure reports the single
                // entry point as disabled.
                enabled = (bool)SendGetInfoRequest("GetSingleEntryPointStatus");
            }
            catch (System.Exception)
            {

            }
            return enabled;
        }

        /// <summary>
        /// Check if Communication Protocol panel exists
        /// </summary>
        public bool IsCommunicationProtocolExists()
        {
            // A failed or unanswered request returns null, which is reported as false.
            return SendGetInfoRequest("IsCommunicationProtocolExists") as bool? ?? false;
        }

        /// <summary>
        /// Gets the control parameter status.
        /// </summary>
        public bool GetControlParameterStatus()
        {
            // Same as above: a null result from SendGetInfoRequest is reported as false.
            return SendGetInfoRequest("GetControlParameterStatus") as bool? ?? false;
        }
        #endregion
    }
}
