using System;
using System.Diagnostics;

namespace PluginsKernel.Logger
{
    /// <summary>
    /// Writes the errors of the DTM's classes to the trace listeners.
    /// </summary>
    public class ErrorLogger
    {
        public void Error(Type source, string message)
        {
            Trace.TraceError("{0}: {1}", source?.FullName, message);
        }
    }
}
