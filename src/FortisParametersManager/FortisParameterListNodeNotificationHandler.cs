/*
 * Supplies one-time notices for two parameter-list nodes whose names come from the resources. The
 * constructor fills the message dictionary, and the base handler reads it through
 * MessageDictionary. A notice for either node is shown only when the base check passes and the
 * device brick reports the validator service as registered; every other node gets none.
 */
using CommonDtmComponent.Handlers;
using CommonDtmInterfaces;
using CommonDtmInterfaces.CommonInterfaces;
using CommonDtmShared.ParameterList;
using FortisParametersManager.Properties;
using System;
using System.Collections.Generic;

namespace FortisParametersManager
{
    public class FortisParameterListNodeNotificationHandler : SelectedNodeNotificationHandler
    {
        /// <summary>
        /// Filled once in the constructor and keyed by node name, so lookups for the header and
        /// profile nodes find their models.
        /// </summary>
        private readonly Dictionary<string, NodeNotificationMessageModel> _messageDictionary;
        protected override Dictionary<string, NodeNotificationMessageModel> MessageDictionary { get { return _messageDictionary; } }
        public FortisParameterListNodeNotificationHandler(IBaseHandlerManager baseHandlerManager) : base(baseHandlerManager)
        {
            _messageDictionary = new Dictionary<string, NodeNotificationMessageModel>();
            InitializeMessages();
        }
        /// <summary>
        /// Static, so it is read from the resources once, before the first instance is built, which
        /// lets the constructor use it.
        /// </summary>
        private static readonly string DpacHeaderNodeName = Resources.DpacNode;
        private const string DpacModuleValidaterServiceName = "DpacModuleValidaterService";
        protected override bool ShouldShowMessage(string nodeValue, NodeNotificationMessageModel messageModel)
        {
            bool response = false;

            // The base decision is checked first; the service check runs only when the base
            // already allows the message.
            if (base.ShouldShowMessage(nodeValue, messageModel))
            {
                if (nodeValue == Resources.DpacNode)
                {
                    response = IsDpacModuleValidatorServiceRegistered();
                }
                else if (nodeValue == Resources.DpacProfileNode)
                {
                    response = IsDpacModuleValidatorServiceRegistered();
                }
                else
                {
                    response = false;
                }
            }

            return response;
        }
        private void InitializeMessages()
        {
            // Both models start unshown and are flagged to be shown only once.
            _messageDictionary[DpacHeaderNodeName] = new NodeNotificationMessageModel() { NodeId = DpacHeaderNodeName, Message = Resources.Dpac_Ethernet_Node_Message, ShowMessageOnlyOnce = true, IsMessageShown = false };
            _messageDictionary[Resources.DpacProfileNode] = new NodeNotificationMessageModel() { NodeId = Resources.DpacProfileNode, Message = Resources.Dpac_IOProfile_Node_Message, ShowMessageOnlyOnce = true, IsMessageShown = false };
        }

        private bool IsDpacModuleValidatorServiceRegistered()
        {
            bool response = false;

            try
            {
                // Any exception, such as a missing device brick, is treated as the service not
                // being registered.
                response = BaseHandlerManager.GetDtmDeviceBrick().SynchronousServiceExists(DpacModuleValidaterServiceName);
            }
            catch (Exception)
            {
                //do nothing
            }

            return response;
        }


    }
}
