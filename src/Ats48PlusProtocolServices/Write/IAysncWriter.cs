namespace Ats48PlusProtocolServices.Write
{
    using System.Collections.Generic;

    /// <summary>
    /// T1 is the result of one write and T2 is the message type that is queued while writes are
    /// pending.
    /// </summary>
    internal interface IAysncWriter<T1, T2>
    {
        /// <summary>
        /// Writes to drive
        /// </summary>
        T1 WriteParametersToDrive(T2 args);

        /// <summary>
        /// Writes the next Parameters in the Queue
        /// </summary>
        void WritePendingParameters();

        /// <summary>
        /// Gets the Messages count pending for Write
        /// </summary>
        int PendingWriteMessageCount { get; }

        /// <summary>
        /// Gets the pending messages
        /// </summary>
        List<T2> GetPendingMessages();

        /// <summary>
        /// Closes the writer
        /// </summary>
        void Close();
    }
}
