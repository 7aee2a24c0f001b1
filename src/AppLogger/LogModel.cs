using System;

namespace AppLogger
{
    [Serializable]
    public class LogModel : NotifyChange
    {
        private string _logLevel;
        private string _logDateTime;
        private string _componentName;
        private string _message;
        private string _detailMessage;

        public string LogLevel
        {
            get { return _logLevel; }
            set
            {
                if (_logLevel != value)
                {
                    _logLevel = value;
                    onPropertyChanged("LogLevel");
                }
            }
        }

        public string LogDateTime
        {
            get { return _logDateTime; }
            set
            {
                if (_logDateTime != value)
                {
                    _logDateTime = value;
                    onPropertyChanged("LogDateTime");
                }
            }
        }

        public string ComponentName
        {
            get { return _componentName; }
            set
            {
                if (_componentName != value)
                {
                    _componentName = value;
                    onPropertyChanged("ComponentName");
                }
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    onPropertyChanged("Message");
                }
            }
        }

        public string DetailMessage
        {
            get { return _detailMessage; }
            set
            {
                if (_detailMessage != value)
                {
                    _detailMessage = value;
                    onPropertyChanged("DetailMessage");
                }
            }
        }
    }
}
