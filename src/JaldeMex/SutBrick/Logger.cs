namespace JaldeMex.SutBrick
{
    /// <summary>
    /// this static class allows to do simple logging with four different log levels
    /// Caller must provide a matching method with the LogMethod signature
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Each level stays silent until the host assigns a delegate; nothing is buffered before
        /// that.
        /// </summary>
        public delegate void LogMethod(string msg);

        public static LogMethod WarnLogger;
        public static LogMethod ErrorLogger;
        public static LogMethod InfoLogger;
        public static LogMethod FatalLogger;

        /// <summary>
        /// The field is read twice, so a host that clears it from another thread between the check
        /// and the call can cause a NullReferenceException.
        /// </summary>
        internal static void Warn(string msg)
        {
            if (WarnLogger != null)
            {
                WarnLogger(msg);
            }
        }

        internal static void Error(string msg)
        {
            if (ErrorLogger != null)
            {
                ErrorLogger(msg);
            }
        }

        internal static void Info(string msg)
        {
            if (InfoLogger != null)
            {
                InfoLogger(msg);
            }
        }

        internal static void Fatal(string msg)
        {
            if (FatalLogger != null)
            {
                FatalLogger(msg);
            }
        }
    }
}
