using System;

namespace AppLogger
{
    public sealed class JsonLogger : ILogger
    {
        private readonly string _logFilePath;


        public JsonLogger(string logFilePath = "applog.json")
        {
            _logFilePath = logFilePath;
        }

        private void WriteLog(object logEntry) { }

        public void ActionLog(string componentName, string message, string detailMessage = "")
        {
            var logEntry = new
            {
                Timestamp = DateTime.UtcNow,
                LogLevel = "Action",
                ComponentName = componentName,
                Message = message,
                DetailMessage = detailMessage
            };
            WriteLog(logEntry);
        }

        public void Log(LogLevel logLevel, string componentName, string message, string detailMessage = "", string PublicKey = "", int? randumNo = null)
        {
            var logEntry = new
            {
                Timestamp = DateTime.UtcNow,
                LogLevel = logLevel.ToString(),
                ComponentName = componentName,
                Message = message,
                DetailMessage = detailMessage,
                PublicKey,
                randumNo
            };
            WriteLog(logEntry);
        }
    }
}
