using System;

namespace KernelInterfaces.Techno
{
    /// <summary>
    /// The UI messaging of the architecture layer: screens send their requests through it, in one
    /// call or begin/end, and receive the business side's events.
    /// </summary>
    public interface IAKUIMessaging
    {
        UiResponseMessage[] SendMessages(UiRequestMessage[] requests);

        /// <summary>Starts sending; callbackSendComplete (an AsyncCallback) is called with the finished IAsyncResult.</summary>
        IAsyncResult BeginSendMessages(UiRequestMessage[] requests, Delegate callbackSendComplete, object asyncState);

        UiResponseMessage[] EndSendMessages(IAsyncResult asyncResult);

        void CancelSendMessages(IAsyncResult asyncResult);

        event DtmEventOccuredEventHandler DtmSpecificEventOccured;
    }
}
