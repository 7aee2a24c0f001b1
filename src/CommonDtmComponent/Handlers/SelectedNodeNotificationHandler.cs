/*
 * Shows a dialog box when the selected tree node attribute changes to a value that has a message
 * in the subclass's MessageDictionary. InitializeHandler finds the SelectedTreeNode attribute
 * through the extra-data parameter manager port, takes the functions manager brick, and subscribes
 * to ValueChanged; ReleaseHandler unsubscribes. Subclasses supply the dictionary and can override
 * which messages show, how the dialog is configured and what happens after display. By default a
 * once-only message is flagged as shown and is then suppressed. Every public entry swallows
 * exceptions, so failures show up only as missing dialogs.
 */
using System;
using System.Collections.Generic;
using CommonDtmInterfaces;
using CommonDtmShared.ParameterList;
using RENLAVO.FM;
using RENLAVO.FM.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace CommonDtmComponent.Handlers
{
    public abstract class SelectedNodeNotificationHandler : IHandler
    {
        /// <summary>
        /// Full path of the attribute whose string value is used both as the dictionary key and as
        /// the source of the dialog title.
        /// </summary>
        private const string SelectedTreeNodeAttributePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#SelectedTreeNode";
        
        private IAttribute selectedNodeAttribute;
        private readonly IBaseHandlerManager _baseHandlerManager;
        private FunctionsManagerBrick _functionsManagerBrick;

        protected SelectedNodeNotificationHandler(IBaseHandlerManager baseHandlerManager)
        {
            _baseHandlerManager = baseHandlerManager;
        }


        protected IBaseHandlerManager BaseHandlerManager => _baseHandlerManager;

        /// <summary>
        /// SetMessages edits whatever this property returns in place, so it must hand back the same
        /// mutable instance each time for those edits to reach the change handler. Returning null
        /// prevents subscription.
        /// </summary>
        protected abstract Dictionary<string, NodeNotificationMessageModel> MessageDictionary { get; }

        public void InitializeHandler()
        {
            try
            {
                selectedNodeAttribute = GetAttributeFromExtraDataPm(SelectedTreeNodeAttributePath);
                _functionsManagerBrick = _baseHandlerManager.GetFunctionsManagerBrick();
                // Runs only after both lookups. If the attribute is missing, nothing subscribes;
                // if GetFunctionsManagerBrick throws, subscription is skipped as well.
                SubscribeToEventIfReady();
            }
            catch (Exception)
            {
            }
        }

        public void ReleaseHandler()
        {
            try
            {
                if (selectedNodeAttribute != null)
                {
                    selectedNodeAttribute.ValueChanged -= SelectedNodeAttribute_ValueChanged;
                }
            }
            catch (Exception)
            {
            }
        }

        private IAttribute GetAttributeFromExtraDataPm(string attributePath)
        {
            IAttribute attribute = null;

            try
            {
                if (!string.IsNullOrEmpty(attributePath))
                {
                    var extraDataPmPort = this.BaseHandlerManager.GetExtraDataParameterManagerPort();
                    if (extraDataPmPort != null)
                    {
                        attribute = extraDataPmPort.GetAttribute(attributePath);
                    }
                }
            }
            catch (Exception)
            {
            }

            return attribute;
        }

        private void SubscribeToEventIfReady()
        {
            try
            {
                if (selectedNodeAttribute != null && this.MessageDictionary != null)
                {
                    // Removing the handler first keeps a single subscription when
                    // InitializeHandler runs more than once.
                    selectedNodeAttribute.ValueChanged -= SelectedNodeAttribute_ValueChanged;
                    selectedNodeAttribute.ValueChanged += SelectedNodeAttribute_ValueChanged;
                }
            }
            catch (Exception)
            {
            }
        }

        private void SelectedNodeAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            try
            {
                // Every condition must hold: a string attribute, a key present in the dictionary,
                // a non-null model with non-empty text, and the consent of ShouldShowMessage. A
                // null value makes TryGetValue throw, and the catch absorbs it.
                if (attribute is StringAttribute stringAttribute 
                    && this.MessageDictionary != null 
                    && MessageDictionary.TryGetValue(stringAttribute.Value, out var messageModel) 
                    && messageModel != null
                    && !string.IsNullOrEmpty(messageModel.Message)
                    && ShouldShowMessage(stringAttribute.Value, messageModel))
                {
                    var confMsg = GetMessageConfiguration(stringAttribute.Value, messageModel);
                    // The dialog's result is not used. With no functions manager no dialog
                    // appears, yet OnMessageShown still runs.
                    _functionsManagerBrick?.DisplayMessageDialogBox(confMsg, new List<string> { messageModel.Message});
                    
                    OnMessageShown(stringAttribute.Value, messageModel);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds or replaces each entry by key. A null argument or a null MessageDictionary leaves
        /// everything unchanged. Null values are stored but later skipped by the change handler.
        /// </summary>
        public void SetMessages(Dictionary<string,NodeNotificationMessageModel> messages)
        {
            try
            {
                if (messages != null && this.MessageDictionary != null)
                {
                    foreach (var message in messages)
                    {
                        if (this.MessageDictionary.ContainsKey(message.Key))
                        {
                            this.MessageDictionary[message.Key] = message.Value;
                        }
                        else
                        {
                            this.MessageDictionary.Add(message.Key,message.Value);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The default rule shows the message unless the model is null, or the message is once-only
        /// and has already been shown.
        /// </summary>
        protected virtual bool ShouldShowMessage(string nodeValue, NodeNotificationMessageModel messageModel)
        {
            bool result = true;

            if (messageModel == null)
            {
                result = false;
            }
            else if (messageModel.ShowMessageOnlyOnce && messageModel.IsMessageShown)
            {
                result = false;
            }

            return result;
        }

        protected virtual MsgConf GetMessageConfiguration(string nodeFullPath, NodeNotificationMessageModel messageModel)
        {
            string nodeName = GetNodeNameFromFullPath(nodeFullPath);
            
            return new MsgConf
            {
                defaultResultButton = MsgBt.MsgBt_Ok,
                buttonsList = MsgStyle.MsgStyle_YesNo,
                iconType = MsgIco.MsgIco_Question,
                title = nodeName
            };
        }

        /// <summary>
        /// Returns the text after the last backslash: for example, Drives\ATV\Motor gives Motor.
        /// With no backslash it returns the whole string, and with a trailing backslash an empty
        /// title.
        /// </summary>
        private string GetNodeNameFromFullPath(string fullPath)
        {
            const int pathSeparatorOffset = 1;
            
            int lastSeparatorIndex = fullPath.LastIndexOf('\\');
            if (lastSeparatorIndex < 0)
            {
                return fullPath;
            }

            return fullPath.Substring(lastSeparatorIndex + pathSeparatorOffset);
        }

        /// <summary>
        /// Sets the flag that ShouldShowMessage checks for once-only messages; an override that
        /// skips this base call loses that suppression.
        /// </summary>
        protected virtual void OnMessageShown(string nodeValue, NodeNotificationMessageModel messageModel)
        {
            if (messageModel != null)
            {
                messageModel.IsMessageShown = true;
            }
        }
    }
}
