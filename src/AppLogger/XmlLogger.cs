using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;

namespace AppLogger
{
    public sealed class XmlLogger : ILogger
    {
        private readonly string _LogFilePath;

        private static string PrivateKey
        {
            get
            {
                string fallback = "YOUR_ENCRYPTION_SECRET_KEY";
                return Environment.GetEnvironmentVariable("APP_ENCRYPTION_SECRET_KEY") ?? fallback;
            }
        }
        private readonly ObservableCollection<LogModel> _logCollCollection;

        public XmlLogger(string logFileName)
        {
            _LogFilePath = logFileName;
            var directory = new FileInfo(_LogFilePath).Directory;
            if (directory != null && !directory.Exists)
            {
                Directory.CreateDirectory(directory.FullName);
            }
            _logCollCollection = new ObservableCollection<LogModel>();
        }

        public void Log(LogLevel logType, string componentName, string message, string detailMessage = "", string publicKey = "", int? randumNo = null)
        {
            try
            {
                lock (_logCollCollection)
                {
                    DateTime currentDateTime = DateTime.Now;
                    string logDateTime = currentDateTime.ToString("MM/dd/yy HH:mm:ss.ffffff");

                    if (!File.Exists(_LogFilePath))
                    {
                        // File doesn't exist — create it with the required root element
                        XmlWriterSettings xmllogfileSetting = new XmlWriterSettings() { Indent = true, NewLineOnAttributes = false };
                        using (XmlWriter writer = XmlWriter.Create(_LogFilePath, xmllogfileSetting))
                        {
                            writer.WriteStartDocument();
                            writer.WriteStartElement("LogCollection");
                            WriteLogModel(writer, logType, logDateTime, componentName, message, detailMessage);
                            writer.WriteEndElement();
                            writer.WriteEndDocument();
                        }
                    }
                    else
                    {
                        // File exists — load it and append to the existing root
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.Load(_LogFilePath);

                        XmlElement? root = doc.DocumentElement;
                        if (root == null)
                        {
                            root = doc.CreateElement("LogCollection");
                            doc.AppendChild(root);
                        }

                        // Build new LogModel element and append it as the last child of the root
                        XmlElement newLog = doc.CreateElement("LogModel");
                        AppendElement(doc, newLog, "LogLevel", logType.ToString());
                        AppendElement(doc, newLog, "LogDateTime", logDateTime);
                        AppendElement(doc, newLog, "ComponentName", componentName);
                        AppendElement(doc, newLog, "Message", message);
                        AppendElement(doc, newLog, "DetailMessage", detailMessage);
                        root.AppendChild(newLog);

                        doc.Save(_LogFilePath);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes all child elements of a LogModel node to the XmlWriter.
        /// </summary>
        private static void WriteLogModel(XmlWriter writer, LogLevel logType, string logDateTime,
            string componentName, string message, string detailMessage)
        {
            writer.WriteStartElement("LogModel");
            writer.WriteElementString("LogLevel", logType.ToString());
            writer.WriteElementString("LogDateTime", logDateTime);
            writer.WriteElementString("ComponentName", componentName);
            writer.WriteElementString("Message", message);
            writer.WriteElementString("DetailMessage", detailMessage);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Helper to create and append a text element to a parent XmlElement.
        /// </summary>
        private static void AppendElement(XmlDocument doc, XmlElement parent, string name, string value)
        {
            XmlElement el = doc.CreateElement(name);
            el.InnerText = value;
            parent.AppendChild(el);
        }

        public void GetDeserializedLogs()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(_LogFilePath);

                XmlElement? root = doc.DocumentElement;
                if (root == null) return;

                XmlNodeList? logNodes = root.SelectNodes("LogModel");
                if (logNodes == null) return;

                foreach (XmlNode node in logNodes)
                {
                    _logCollCollection.Add(new LogModel
                    {
                        LogLevel       = node["LogLevel"]?.InnerText ?? "",
                        LogDateTime    = node["LogDateTime"]?.InnerText ?? "",
                        ComponentName  = node["ComponentName"]?.InnerText ?? "",
                        Message        = node["Message"]?.InnerText ?? "",
                        DetailMessage  = node["DetailMessage"]?.InnerText ?? ""
                    });
                }
            }
            catch
            {
            }
        }

        public void ActionLog(string componentName, string message, string detailMessage = "")
        {
        }
    }
}
