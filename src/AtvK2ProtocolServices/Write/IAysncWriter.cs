#region Imports

using System.Collections.Generic;

#endregion


namespace AtvK2ProtocolServices.Write
{
    /// <summary>
    /// Interface to send write messages asynchronous to the Hardware
    /// </summary>
    /// <typeparam name="T1">T1 is return type</typeparam>
    /// <typeparam name="T2">T2 is Input type</typeparam>
    internal interface IAysncWriter<T1, T2>
    {
        #region Public Methods

        /// <summary>
        /// This method writes the given set of parameters to the drive
        /// by using protocols infrastructure service.
        /// </summary>
        /// <param name="args">Arguments used to write services</param>
        /// <returns>The return type</returns>
        T1 WriteParametersToDrive(T2 args);

        /// <summary>
        /// Method to request to write the messages and perform the operation 
        /// </summary>
        void WritePendingParameters();

        /// <summary>
        /// Method to get message count to write asynchronously to HardwAre
        /// </summary>
        int PendingWriteMessageCount { get; }

        /// <summary>
        /// Returns the messages that are queued but not yet written.
        /// </summary>
        List<T2> GetPendingMessages();

        /// <summary>
        /// Method to stop write operation, in case drive is disconnected
        /// in the middle of write operation.
        /// </summary>
        void Close();
        #endregion
    }
}
