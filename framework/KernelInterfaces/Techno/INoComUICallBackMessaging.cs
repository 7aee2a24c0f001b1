namespace KernelInterfaces.Techno
{
    /// <summary>A screen side registered on an INoComUIMessaging: receives its events and asynchronous responses.</summary>
    public interface INoComUICallBackMessaging
    {
        /// <summary>Key of the registration.</summary>
        string Id { get; }

        void DtmNoComEventOccured(UiEventMessage[] eventMessages);

        void DtmAsynchronousResponseOccured(UIDtmNoCOMAsyncResponseEvent eventMessages);
    }
}
