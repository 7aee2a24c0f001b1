using System.Collections.Generic;

namespace AtsBasicProtocolServices.Write
{
    interface IAysncWriter<T1, T2>
    {
        /// <summary>
        /// This method is used to write the parameters to the file. It will create a separate file.
        /// </summary>
        /// <param name="args">Arguments.</param>
        /// <returns>An object.</returns>
        T1 WriteParametersToDrive(T2 args);

        /// <summary>
        /// Sends the writes still waiting in the queue.
        /// </summary>
        void WritePendingParameters();

        /// <summary>
        /// Number of writes queued and not yet sent to the drive.
        /// </summary>
        int PendingWriteMessageCount { get; }

        List<T2> GetPendingMessages();

        void Close();
    }
}
