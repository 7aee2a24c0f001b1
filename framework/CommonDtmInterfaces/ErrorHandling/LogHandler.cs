using System;

namespace CommonDtmInterfaces.ErrorHandling
{
    /// <summary>
    /// Logs the errors that the handlers catch through their kernel's logger.
    /// </summary>
    public static class LogHandler
    {
        public static class ErrorLogHandlerConstants
        {
            /// <summary>Exception type, message and stack trace.</summary>
            public const string ERROR_LOG_MESSAGE_FORMAT = "{0}: {1}{2}{3}";
        }

        public static void LoggerError(this IBaseHandler handler, string format, Exception exception)
        {
            handler?.KernelInstance?.KernelLogger.DefaultLogger.Error(handler.GetType(),
                string.Format(format, exception.GetType().Name, exception.Message, Environment.NewLine, exception.StackTrace));
        }
    }
}
