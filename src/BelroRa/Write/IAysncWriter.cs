/*
 * Declares a generic writer contract: write one T2 argument for a T1 result, count, fetch or write
 * pending T2 messages, and close.
 */
using System.Collections.Generic;
using ArchitectureLayer;

namespace BelroRa.Write
{
    public interface IAysncWriter<T1, T2>
    {
        T1 WriteParametersToDrive(T2 args);
        void WritePendingParameters();
        int PendingWriteMessageCount { get; }
        List<T2> GetPendingMessages();
        void Close();
    }
}
