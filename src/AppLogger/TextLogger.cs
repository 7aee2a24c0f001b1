using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace AppLogger
{
    public sealed class TextLogger : ILogger
    {
        private readonly string _LogFilePath;
        private readonly object _lock = new object();
        private string _ActionLogPath;

        public TextLogger(string logPath)
        {
            _LogFilePath = logPath;
            var directory = new FileInfo(_LogFilePath).Directory;
            if (directory != null && !directory.Exists)
            {
                Directory.CreateDirectory(directory.FullName);
            }
            SetActionLogPath(logPath);
        }
        private void SetActionLogPath(string logPath)
        {
            var directory = Path.GetDirectoryName(logPath);
            var ext = Path.GetExtension(logPath);
            _ActionLogPath = Path.Combine(directory, "ActionLog" + ext);
        }

        public void ActionLog(string componentName, string message, string detailMessage = "")
        {
            lock (_lock)
            {
                try
                {
                    DateTime currentDateTime = DateTime.Now;
                    string logString = currentDateTime.ToString("dd/MM/yyyy HH:mm:ss.ffff") + " | " + componentName + " | " + message + " | " + detailMessage;

                    using (StreamWriter outputFile = new StreamWriter(_ActionLogPath, true))
                    {
                        outputFile.WriteLine(logString);
                    }
                    CaptureMyScreen(componentName, message);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }
        public void Log(LogLevel logType, string componentName, string message, string detailMessage = "", string PublicKey = "", int? randumNo = null)
        {
            lock (_lock)
            {
                try
                {
                    DateTime currentDateTime = DateTime.Now;
                    string logString = randumNo + " | " + currentDateTime.ToString("dd/MM/yyyy HH:mm:ss.ffff") + " | " + logType + " | " + componentName + " | " + message + " | " + detailMessage;

                    using (StreamWriter outputFile = new StreamWriter(_LogFilePath, true))
                    {
                        outputFile.WriteLine(logString);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }


        public void CaptureMyScreen(string componentName, string actionName)
        {
            try
            {
                Rectangle screenBounds = Screen.PrimaryScreen.Bounds;

                using (Bitmap bitmap = new Bitmap(screenBounds.Width, screenBounds.Height, PixelFormat.Format32bppArgb))
                {
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                    {
                        graphics.CopyFromScreen(screenBounds.Left, screenBounds.Top, 0, 0, screenBounds.Size);
                    }

                    string timestamp = DateTime.Now.ToString("dd-MM-yyyy_HH.mm.ss.ffff");
                    string filename = timestamp + "-" + componentName + "-" + actionName + ".png";

                    string path = Path.Combine(Path.GetDirectoryName(_LogFilePath), "ScreenCapture");
                    string filepath = Path.Combine(path, filename);

                    if (!Directory.Exists(path))
                        Directory.CreateDirectory(path);

                    bitmap.Save(filepath, ImageFormat.Png);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred while capturing the screen: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
