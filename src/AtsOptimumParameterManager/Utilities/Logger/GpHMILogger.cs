using System.Diagnostics;

namespace AtsOptimumParameterManager.Utilities.Logger
{
    /// <summary>
    /// Writes the errors and warnings of the parameter value handlers to the trace listeners.
    /// </summary>
    public static class GpHMILogger
    {
        public static void LogError(string message)
        {
            Trace.TraceError(message);
        }

        public static void LogWarnning(string message)
        {
            Trace.TraceWarning(message);
        }
    }
}
