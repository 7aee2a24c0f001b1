using System;
using System.Threading;

namespace ArchitectureLayer.Messages
{
    /// <summary>
    /// The IAsyncResult of an asynchronous send of UI messages: Result holds the responses once
    /// the send completed, and the completion callback is called then.
    /// </summary>
    public class CustomAsyncResult : IAsyncResult
    {
        private readonly AsyncCallback callback;
        private readonly ManualResetEvent completedEvent = new ManualResetEvent(false);
        private volatile bool isCompleted;

        public CustomAsyncResult(AsyncCallback callback, object asyncState)
        {
            this.callback = callback;
            this.AsyncState = asyncState;
        }

        public object AsyncState { get; private set; }

        public WaitHandle AsyncWaitHandle
        {
            get { return this.completedEvent; }
        }

        public bool CompletedSynchronously { get; private set; }

        public bool IsCompleted
        {
            get { return this.isCompleted; }
        }

        /// <summary>The send's result, set on completion.</summary>
        public object Result { get; private set; }

        /// <summary>Stores the result, releases the waiters and calls the completion callback.</summary>
        public void SetCompleted(object result, bool completedSynchronously)
        {
            this.Result = result;
            this.CompletedSynchronously = completedSynchronously;
            this.isCompleted = true;
            this.completedEvent.Set();
            if (this.callback != null)
            {
                this.callback(this);
            }
        }
    }
}
