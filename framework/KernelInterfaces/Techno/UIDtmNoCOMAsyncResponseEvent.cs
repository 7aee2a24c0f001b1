namespace KernelInterfaces.Techno
{
    /// <summary>
    /// The responses of an asynchronous send, handed to the registered callbacks.
    /// AsyncResponseId is the asyncState the send was started with, the key of the sender's callback.
    /// </summary>
    public class UIDtmNoCOMAsyncResponseEvent
    {
        public UIDtmNoCOMAsyncResponseEvent(string progressId, string asyncResponseId, UiResponseMessage[] responses)
        {
            this.ProgressId = progressId;
            this.AsyncResponseId = asyncResponseId;
            this.Responses = responses;
        }

        public string ProgressId { get; private set; }

        public string AsyncResponseId { get; private set; }

        public UiResponseMessage[] Responses { get; private set; }
    }
}
