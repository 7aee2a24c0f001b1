using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GUILibraryInterfaces.BaseClassContainer;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UIGenericMessage;
using UIMessagesLibrary.UISpecificMessages;

namespace GUILibraryInterfaces.UIPresenter
{
    /// <summary>
    /// The view side of a panel: sends the panel's requests through the UI messaging that the
    /// kernel serves, hands asynchronous answers to NotifyAsyncRequestFinish and the events meant
    /// for the panel to SetMessagesFromExternal, both on the panel's thread.
    /// </summary>
    public abstract class HMIPresenter
    {
        protected string panelId;
        protected PanelContainer panelContainer;
        private IAKUIMessaging uiMessaging;

        protected HMIPresenter(string panelId, PanelContainer panelContainer)
        {
            this.panelId = panelId;
            this.panelContainer = panelContainer;
        }

        public string PanelId => panelId;

        /// <summary>
        /// The messaging the requests go through; events of the messaging that name this panel
        /// reach SetMessagesFromExternal while it is set.
        /// </summary>
        public IAKUIMessaging UIMessaging
        {
            get { return uiMessaging; }
            set
            {
                if (uiMessaging != null)
                    uiMessaging.DtmSpecificEventOccured -= OnEventsOccured;
                uiMessaging = value;
                if (uiMessaging != null)
                    uiMessaging.DtmSpecificEventOccured += OnEventsOccured;
            }
        }

        /// <summary>Sends the requests and waits for their responses, showing the wait cursor.</summary>
        protected UiResponseMessage[] SendRequestsSync(UiRequestMessage[] requests)
        {
            return SendRequestsSync(requests, true);
        }

        /// <summary>
        /// Sends the requests and waits for their responses; null when no messaging is set.
        /// </summary>
        protected UiResponseMessage[] SendRequestsSync(UiRequestMessage[] requests, bool showWaitCursor)
        {
            if (uiMessaging == null)
                return null;
            Cursor previous = Cursor.Current;
            if (showWaitCursor)
                Cursor.Current = Cursors.WaitCursor;
            try
            {
                return uiMessaging.SendMessages(requests);
            }
            finally
            {
                if (showWaitCursor)
                    Cursor.Current = previous;
            }
        }

        /// <summary>Sends the requests and waits for their responses.</summary>
        protected UiResponseMessage[] SendRequestsSync(bool showWaitCursor, params UiRequestMessage[] requests)
        {
            return SendRequestsSync(requests, showWaitCursor);
        }

        /// <summary>
        /// Sends the requests without waiting; their responses come to NotifyAsyncRequestFinish.
        /// </summary>
        protected void SendRequestAsync(UiRequestMessage[] requests)
        {
            IAKUIMessaging messaging = uiMessaging;
            messaging?.BeginSendMessages(requests, new AsyncCallback(asyncResult => OnAsyncRequestFinished(messaging, asyncResult)), null);
        }

        /// <summary>Asks the business side for an information; null when nothing answers it.</summary>
        public object GetInfo(string infoId)
        {
            UiResponseMessage[] responses = SendRequestsSync(new UiRequestMessage[] { new GetInfoRqst(panelId) { InfoId = infoId } });
            return responses != null && responses.Length > 0 ? (responses[0] as GetInfoRsp)?.Value : null;
        }

        /// <summary>Gives the business side a new value of an information; true when it accepted it.</summary>
        public bool SetInfo(string infoId, object value)
        {
            UiResponseMessage[] responses = SendRequestsSync(new UiRequestMessage[] { new SetInfoRqst(panelId) { InfoId = infoId, Value = value } });
            return responses != null && responses.Length > 0 && (responses[0] as SetInfoRsp)?.Success == true;
        }

        /// <summary>Asks the business side to perform an action; returns the action's result.</summary>
        public object PerformAction(string actionId, object arguments)
        {
            UiResponseMessage[] responses = SendRequestsSync(new UiRequestMessage[] { new PerformActionRqst(panelId) { ActionId = actionId, Arguments = arguments } });
            return responses != null && responses.Length > 0 ? (responses[0] as PerformActionRspExt)?.Result : null;
        }

        /// <summary>
        /// Asks the business side to show the help of a key ("ShowHelp"); true when it did, so
        /// that the default help is not shown.
        /// </summary>
        public bool ShowHelp2(string helpKey)
        {
            return SetInfo(ShowHelpInfo, helpKey);
        }

        /// <summary>Asks the business side to show the help of the given context.</summary>
        public void ShowHelp(string helpContext)
        {
            ShowHelp2(helpContext);
        }

        /// <summary>The kind of change the panel's pending modification makes to the dataset.</summary>
        public TypeOfDatasetChange ModifiedDataType { get; protected set; }

        /// <summary>Records that the pending modification changes parameter values (called before a dialog validates).</summary>
        public virtual void UpdateModifiedDataType()
        {
            ModifiedDataType = TypeOfDatasetChange.ParameterValue;
        }

        /// <summary>The information a panel's help request sets on its business side.</summary>
        public const string ShowHelpInfo = "ShowHelp";

        /// <summary>Called with the responses of the requests sent by SendRequestAsync.</summary>
        protected abstract void NotifyAsyncRequestFinish(UiResponseMessage[] responseMessages);

        /// <summary>
        /// Receives the events meant for this panel; a linked property change updates the panel's
        /// property of that name.
        /// </summary>
        public virtual void SetMessagesFromExternal(UiEventMessage[] eventMessages)
        {
            if (eventMessages == null)
                return;
            foreach (UiEventMessage eventMessage in eventMessages)
            {
                if (eventMessage is NotificationLinkedPropertyChanged changed)
                    panelContainer?.UpdatePropertyValue(changed.PropertyName, changed.PropertyValue);
            }
        }

        private void OnAsyncRequestFinished(IAKUIMessaging messaging, IAsyncResult asyncResult)
        {
            UiResponseMessage[] responseMessages = messaging.EndSendMessages(asyncResult);
            RunOnPanelThread(() => NotifyAsyncRequestFinish(responseMessages));
        }

        private void OnEventsOccured(UiEventMessage[] eventMessages)
        {
            var mine = new List<UiEventMessage>();
            foreach (UiEventMessage eventMessage in eventMessages)
            {
                if (!(eventMessage is PanelEvent panelEvent) || panelEvent.PanelId == panelId)
                    mine.Add(eventMessage);
            }
            if (mine.Count > 0)
                RunOnPanelThread(() => SetMessagesFromExternal(mine.ToArray()));
        }

        private void RunOnPanelThread(Action action)
        {
            if (panelContainer != null && panelContainer.IsHandleCreated && panelContainer.InvokeRequired)
                panelContainer.BeginInvoke(action);
            else
                action();
        }
    }
}
