using System.IO;
using System.Xml;
using AppLogger;
using Xunit;

namespace Dtm.Tests.Common
{
    public class AppLoggerTests
    {
        private static string TempLog(string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            return Path.Combine(dir, name);
        }

        [Fact]
        public void TextLoggerWritesAnEntryThatReadsBack()
        {
            // Logger's own constructor reads the Windows system folder, so the loggers are made directly.
            string path = TempLog("app.log");

            new TextLogger(path).Log(LogLevel.Error, "Kernel", "start failed", "detail", randumNo: 7);

            string line = File.ReadAllText(path).Trim();
            Assert.StartsWith("7 | ", line);
            Assert.EndsWith(" | Error | Kernel | start failed | detail", line);
        }

        [Fact]
        public void EncryptedEntryLoggedWithItsOwnKeyReadsBackWithThatKey()
        {
            string path = TempLog("app.enc");
            string publicKey = System.Convert.ToBase64String(EncryptionLogger.GenerateRandomPublicKey());

            new EncryptionLogger(path).Log(LogLevel.Error, "Kernel", "start failed", "detail", publicKey, 7);

            string entry = EncryptionLogger.AesDecrypt(File.ReadAllText(path).Trim(), publicKey);
            Assert.Matches(@"^7\d\d/\d\d/\d{4} ", entry);
            Assert.EndsWith(" | Error | Kernel | start failed | detail", entry);
        }

        [Fact]
        public void XmlLoggerAppendsEachEntryUnderOneRoot()
        {
            string path = TempLog("app.xml");
            ILogger xml = new XmlLogger(path);

            xml.Log(LogLevel.Warning, "A", "first");
            xml.Log(LogLevel.Information, "B", "second");

            var doc = new XmlDocument();
            doc.Load(path);
            XmlNodeList entries = doc.SelectNodes("/LogCollection/LogModel");
            Assert.Equal(2, entries.Count);
            Assert.Equal("second", entries[1]["Message"].InnerText);
            Assert.Equal("Information", entries[1]["LogLevel"].InnerText);
        }
    }
}
