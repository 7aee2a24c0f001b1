/*
 * Declares a writer that sends parameters to the drive and tracks pending messages.
 */
using System.Collections.Generic;

namespace AtsOptimumProtocolServices.Write
{
    internal interface IAysncWriter<T1,T2>
    {
        T1 WriteParametersToDrive(T2 args);
        void WritePendingParameters();

        int PendingWriteMessageCount { get; }

        List<T2> GetPendingMessages();
        void Close();
    }
}
