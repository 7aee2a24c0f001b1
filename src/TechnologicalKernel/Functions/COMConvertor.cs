/*
 * Adapts a non-COM UI messaging manager to the IAKUIMessaging contract by forwarding synchronous
 * sends, async sends and event notifications to the wrapped instance. On construction the adapter
 * registers itself with that manager, so responses and events come back through it, and Dispose
 * undoes the registration. An async send that carries a completion delegate is tagged with a new
 * GUID string, which is passed as the async state and kept as a key in a dictionary. When the
 * manager reports a response with that id, the matching delegate is invoked with the responses and
 * the entry is dropped.
 */
using System;
using System.Collections.Generic;
using KernelInterfaces.Techno;
using CommonTools.IO;
using System.Runtime.InteropServices;
using TechnologicalKernel.Shared.TechnoEnums;


namespace TechnologicalKernel.Functions
{
    internal class COMConvertor : IAKUIMessaging, INoComUIMessaging, INoComUICallBackMessaging, IDisposable
    {
        private readonly INoComUIMessaging noComdtm;
        Dictionary<String, Delegate> callBackDico;
        /// <summary>
        /// Maps each generated GUID key to its completion delegate. An entry is removed only after
        /// its delegate runs, so keys for responses that never arrive stay in the map.
        /// </summary>
        Dictionary<String, Delegate> noCOMcallBackDico;

        public bool IsMultiProc { get; set; }
        public string Id { get; private set; }

        public COMConvertor(INoComUIMessaging dtm)
        {

            noComdtm = dtm;
            this.Id = System.Guid.NewGuid().ToString("D");
            noComdtm = dtm;
            // Registration happens at construction, so the wrapped manager can call
            // DtmAsynchronousResponseOccured and DtmNoComEventOccured on this instance from the
            // start.
            noComdtm.RegisterNoComUICallbackMessaging(this);

            IsMultiProc = false;
            callBackDico = new Dictionary<string, Delegate>();
            this.noCOMcallBackDico = new Dictionary<string, Delegate>();
        }

        #region IAKUIMessaging Members

        #region Methods
        public void RegisterNoComUICallbackMessaging(INoComUICallBackMessaging noComUICallBackMessaging)
        {
            this.noComdtm.RegisterNoComUICallbackMessaging(this);
        }

        public void UnregisterNoComUICallbackMessaging(INoComUICallBackMessaging noComUICallBackMessaging)
        {
            this.noComdtm.UnregisterNoComUICallbackMessaging(this);
        }


        public IAsyncResult BeginSendMessages(UiRequestMessage[] requests, Delegate callbackSendComplete, object asyncState)
        {
            return this.BeginSendNoComMessages(requests, callbackSendComplete, asyncState);
        }

        public void CancelSendMessages(IAsyncResult asyncResult)
        {
            throw new NotSupportedException();
        }

        public UiResponseMessage[] EndSendMessages(IAsyncResult asyncResult)
        {
            // The null-conditional yields null instead of throwing when there is no wrapped
            // manager.
            return noComdtm?.EndSendNoComMessages(asyncResult);
        }

        public IAsyncResult BeginSendNoComMessages(UiRequestMessage[] requests)
        {
            return this.noComdtm.BeginSendNoComMessages(requests);
        }

        public IAsyncResult BeginSendNoComMessages(UiRequestMessage[] requests, Object progress,
            bool callbackSendCompleteIsNeeded, Object asyncState)
        {
            throw new NotSupportedException();

        }

        public void DtmAsynchronousResponseOccured(UIDtmNoCOMAsyncResponseEvent eventMessages)
        {
            // The responses are wrapped in a one-element array so DynamicInvoke passes them as the
            // delegate's single argument. A delegate with any other signature makes DynamicInvoke
            // throw, and that exception is rethrown below.
            var paramArrayOfObjs = new object[] { eventMessages.Responses };
            try
            {
                if (noCOMcallBackDico.ContainsKey(eventMessages.AsyncResponseId))
                {
                    Delegate behavior = noCOMcallBackDico[eventMessages.AsyncResponseId];
                    if (behavior != null)
                    {
                        behavior.DynamicInvoke(paramArrayOfObjs);
                        // Removal comes after the invoke, so if the callback throws, its entry
                        // stays in the map.
                        noCOMcallBackDico.Remove(eventMessages.AsyncResponseId);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("DtmAsynchronousResponseOccured.Execute failed", ex);
            }

        }
        /// <summary>
        /// A new unique key is generated for each callback and sent as the async state, so the
        /// manager's response id must echo it back. Each send keeps its own entry.
        /// </summary>
        private IAsyncResult BeginSendNoComMessages(UiRequestMessage[] requests, Delegate callbackSendComplete,
            Object asyncState)
        {
            bool callbackSendCompleteIsNeeded = false;
            if (callbackSendComplete != null)
            {
                callbackSendCompleteIsNeeded = true;
                // When a callback is given, the caller's asyncState is replaced by the key.
                // Without a callback, asyncState passes through unchanged and the flag stays
                // false, so nothing is stored for it.
                asyncState = System.Guid.NewGuid().ToString("D");
                this.noCOMcallBackDico.Add((string)asyncState, callbackSendComplete);

            }

            // No progress object is passed. The flag tells the manager whether a completion
            // response is expected for this key.
            return this.noComdtm.BeginSendNoComMessages(requests, null, callbackSendCompleteIsNeeded, asyncState);
        }

        public UiResponseMessage[] EndSendNoComMessages(IAsyncResult asyncResult)
        {
            return this.noComdtm.EndSendNoComMessages(asyncResult);

        }
        #endregion

        #region Events
        public event DtmEventOccuredEventHandler DtmSpecificEventOccured;
        #endregion

        #endregion

        public void Dispose()
        {
            if (noComdtm != null)
                noComdtm.UnregisterNoComUICallbackMessaging(this);
        }
        public void DtmNoComEventOccured(UiEventMessage[] eventMessages)
        {
            if (eventMessages != null)
            {
                // The event is raised only for a non-null array and only when there is at least
                // one subscriber.
                if (DtmSpecificEventOccured != null)
                    this.DtmSpecificEventOccured(eventMessages);
            }
        }
        public UiResponseMessage[] SendMessages(UiRequestMessage[] requests)
        {

            if (noComdtm != null)
            {
                // The synchronous path goes straight to the wrapped manager and skips the async
                // callback bookkeeping.
                return SendNoComMessages(requests);
            }

            var asyncResult = BeginSendMessages(requests, null, null);
            return EndSendMessages(asyncResult);
        }

        public UiResponseMessage[] SendNoComMessages(UiRequestMessage[] requests)
        {

            if (noComdtm != null)
                return noComdtm.SendNoComMessages(requests);

            return null;
        }

    }
}
