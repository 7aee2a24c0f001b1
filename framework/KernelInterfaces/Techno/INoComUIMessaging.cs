using System;

namespace KernelInterfaces.Techno
{
    /// <summary>
    /// The UI messaging a DTM offers without COM: screens register a callback for its events and
    /// send their requests in one call or begin/end.
    /// </summary>
    public interface INoComUIMessaging
    {
        void RegisterNoComUICallbackMessaging(INoComUICallBackMessaging noComUICallBackMessaging);

        void UnregisterNoComUICallbackMessaging(INoComUICallBackMessaging noComUICallBackMessaging);

        UiResponseMessage[] SendNoComMessages(UiRequestMessage[] requests);

        IAsyncResult BeginSendNoComMessages(UiRequestMessage[] requests);

        /// <summary>asyncState names the sender's callback; with callbackSendCompleteIsNeeded the registered callbacks get the responses.</summary>
        IAsyncResult BeginSendNoComMessages(UiRequestMessage[] requests, object progress, bool callbackSendCompleteIsNeeded, object asyncState);

        UiResponseMessage[] EndSendNoComMessages(IAsyncResult asyncResult);
    }
}
