namespace AppLogger
{
    public interface ILogger
    {
        void Log(LogLevel logLevel, string componentName, string message, string detailMessage = "", string PublicKey = "", int? randumNo = null);
        void ActionLog(string componentName, string message, string detailMessage="");
    }
    public enum LogLevel
    {
        None,
        Trace,
        Debug,
        Warning,
        Information,
        Error,
        Critical
    }
    public enum LoggerType
    {
        TextLog,
        XmlLog,
        DatabaseLog,
        DataEncryptionLog,
        Json,
        None
    }
}
