using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace AppLogger
{
    public class Logger
    {
        TextLogger textLogger;
        JsonLogger jsonLogger;
        XmlLogger xmlLogger;
        EncryptionLogger encryptionLogger;

        private class ScreenshotRequest
        {
            public ScreenshotRequest(string componentName, string actionName)
            {
                ComponentName = componentName;
                ActionName = actionName;
            }

            public string ComponentName { get; }
            public string ActionName { get; }
        }

        private int _screenshotQueueCount = 0;
        private System.Windows.Forms.Timer _timer;
        private Thread _screenshotWorkerThread;
        private bool _screenshotWorkerRunning = false;

        private static string PrivateKey
        {
            get
            {
                return Environment.GetEnvironmentVariable("APP_ENCRYPTION_SECRET_KEY")
                       ?? "YOUR_ENCRYPTION_SECRET_KEY";
            }
        }

        string cFolder = Path.GetPathRoot(Environment.SystemDirectory);
        public string LogPath { get; set; } = Path.Combine(Path.GetPathRoot(Environment.SystemDirectory), "Logs");
        private readonly Queue<ScreenshotRequest> _screenshotQueue = new Queue<ScreenshotRequest>();
        private readonly object _queueLock = new object();
        JsonLogger _jsonLogger;



        public Logger()
        {

        }

        public ILogger CreateLogger(string type)
        {
            switch (type)
            {
                case "TextLog":
                    return SetTextLogger();
                case "XmlLog":
                    return SetXmlLogger();
                case "DataEncryptionLog":
                    return SetDataEncryptionLogger();
                case "Json":
                    return SetJsonLogger();
            }
            return null;
        }

        ILogger SetTextLogger()
        {
            if (textLogger == null)
                textLogger = new TextLogger(LogPath);
            return textLogger;
        }
        ILogger SetXmlLogger()
        {
            if (xmlLogger == null)
                xmlLogger = new XmlLogger(LogPath);
            return xmlLogger;
        }
        ILogger SetDataEncryptionLogger()
        {
            if (encryptionLogger == null)
                encryptionLogger = new EncryptionLogger(LogPath);
            return encryptionLogger;
        }
        ILogger SetJsonLogger()
        {
            if (_jsonLogger == null)
                _jsonLogger = new JsonLogger(LogPath);
            return _jsonLogger;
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

                    string timestamp = DateTime.Now.ToString("yyyy-MM-dd_HH.mm.ss.ffff");
                    string filename = timestamp + "-" + componentName + "-" + actionName + ".png";

                    var d = Path.GetDirectoryName(LogPath);

                    string path = Path.Combine(cFolder + "Logs" + "\\", "ScreenCapture");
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

        public string AesDecrypt(string Text, string publicKey = "")
        {
            try
            {
                using (Aes aesAlg = Aes.Create())
                {
                    aesAlg.Mode = CipherMode.CBC;
                    byte[] keyBytes = Encoding.UTF8.GetBytes(PrivateKey);
                    aesAlg.Key = keyBytes.Length == 32 ? keyBytes : SHA256.Create().ComputeHash(keyBytes);
                    aesAlg.IV = Convert.FromBase64String(string.IsNullOrEmpty(publicKey) ? "D+/XsdTzdne6L2NR7HLk5g==" : publicKey);

                    using (var msEncrypt = new MemoryStream(Convert.FromBase64String(Text)))
                    using (var csEncrypt = new CryptoStream(msEncrypt, aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV), CryptoStreamMode.Read))
                    using (var swEncrypt = new StreamReader(csEncrypt))
                    {
                        var text = swEncrypt.ReadToEnd();
                        return text;
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        public void CaptureExceptionScreen(string componentName, string actionName, Type type, Exception ex)
        {
            var captureThread = new Thread(() =>
            {
            });

            captureThread.SetApartmentState(ApartmentState.STA);
            captureThread.Start();
            Thread.Sleep(500);
            CaptureScreen(componentName, actionName);
            captureThread.Join();
        }

        public void CaptureScreen(string componentName, string actionName)
        {
            DeleteOldestFolderIfLimitExceeded();
            EnqueueScreenshot(componentName, actionName);
        }
        private void Timer_Tick(object sender, EventArgs e)
        {

        }
        public void StopTimer()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
            }
        }

        public Bitmap CaptureScreenToMemory()
        {
            Rectangle screenBounds = Screen.PrimaryScreen.Bounds;
            Bitmap bitmap = new Bitmap(screenBounds.Width, screenBounds.Height, PixelFormat.Format32bppArgb);

            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.CopyFromScreen(screenBounds.Left, screenBounds.Top, 0, 0, screenBounds.Size);
            }

            return bitmap;
        }
        public void DeleteCapturedFiles()
        {
            try
            {
                var d = Path.GetDirectoryName(LogPath);

                string path = Path.Combine(cFolder + "Logs" + "\\", "ScreenCapture");
                if (Directory.Exists(path))
                {
                    string[] files = Directory.GetFiles(path);
                    foreach (string file in files)
                    {
                        File.Delete(file);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred while deleting captured files: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public void EnqueueScreenshot(string componentName, string actionName)
        {
            lock (_queueLock)
            {
                _screenshotQueue.Enqueue(new ScreenshotRequest(componentName, actionName));
                if (!_screenshotWorkerRunning)
                {
                    StartScreenshotWorker();
                }
            }
        }

        private void StartScreenshotWorker()
        {
            _screenshotWorkerRunning = true;
            _screenshotWorkerThread = new Thread(ProcessScreenshotQueue);
            _screenshotWorkerThread.IsBackground = true;
            _screenshotWorkerThread.Start();
        }

        private void ProcessScreenshotQueue()
        {
            _screenshotQueueCount = _screenshotQueueCount + 1;
            while (true)
            {
                ScreenshotRequest request;
                lock (_queueLock)
                {
                    if (_screenshotQueueCount > 10)
                    {
                        ScreenshotRequest request1 = _screenshotQueue.Peek();
                        var d = Path.GetDirectoryName(LogPath);
                        string path = Path.Combine(cFolder + "Logs" + "\\", "ScreenCapture");
                        string pattern = "*-" + request1.ComponentName + "-" + request1.ActionName + ".png";
                        if (Directory.Exists(path))
                        {
                            string[] files = Directory.GetFiles(path, pattern);
                            if (files.Length > 10)
                            {
                                string oldestFile = files.OrderBy(f => File.GetCreationTimeUtc(f)).First();
                                try
                                {
                                    File.Delete(oldestFile);
                                }
                                catch { }
                                _screenshotQueueCount = _screenshotQueueCount - 1;

                            }
                        }
                    }

                    if (_screenshotQueueCount == 0)
                    {
                        _screenshotWorkerRunning = false;
                        break;
                    }
                    request = _screenshotQueue.Peek(); // Do NOT dequeue yet
                }

                try
                {
                    // Only capture if the current process has focus
                    if (IsActiveWindowOfCurrentProcess())
                    {
                        using (var bitmap = CaptureScreenToMemory())
                            SaveScreenshot(bitmap, request.ComponentName, request.ActionName);
                        _screenshotQueueCount = _screenshotQueueCount - 1;
                    }
                    Thread.Sleep(5000);
                }
                catch { }
            }
        }

        private bool IsActiveWindowOfCurrentProcess()
        {
            IntPtr hwnd = NativeMethods.GetForegroundWindow();
            uint foregroundProcId;
            NativeMethods.GetWindowThreadProcessId(hwnd, out foregroundProcId);
            return foregroundProcId == (uint)Process.GetCurrentProcess().Id;
        }

        private static class NativeMethods
        {
            [DllImport("user32.dll")]
            public static extern IntPtr GetForegroundWindow();
            [DllImport("user32.dll")]
            public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);
        }

        private void CaptureMyScreen1(Queue<ScreenshotRequest> screenshotQueue)
        {
            ScreenshotRequest screenshotReq = screenshotQueue.Dequeue();
            CaptureMyScreen(screenshotReq.ComponentName, screenshotReq.ActionName);
        }

        public void SaveScreenshot(Bitmap screenshot, string componentName, string actionName)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                screenshot.Save(memoryStream, ImageFormat.Png);
                memoryStream.ToArray();
            }

            string timestamp = DateTime.Now.ToString("yyyy-MM-dd_HH.mm.ss.ffff");
            string filename = timestamp + "-" + componentName + "-" + actionName + ".png";

            var d = Path.GetDirectoryName(LogPath);
            string path = Path.Combine(cFolder + "Logs" + "\\", "ScreenCapture");
            string filepath = Path.Combine(path, filename);

            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            screenshot.Save(filepath, ImageFormat.Png);
        }
        public void EnsureFolderAndFile(string folderName, string fileName)
        {
            try
            {
                var d = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                string path = Path.Combine(cFolder + "Logs" + "\\", folderName);
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                string filepath = Path.Combine(path, fileName);
                if (!File.Exists(filepath))
                {
                    using (File.Create(filepath)) { }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error ensuring folder and file: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        public void CopyCapturedFilesToFolder(int randomNum)
        {
            try
            {
                string cFolder = Path.GetPathRoot(Environment.SystemDirectory) + "Logs"+ "\\";
                string folderName = Path.Combine(cFolder, randomNum.ToString());
                var d = Path.GetDirectoryName(LogPath);

                string sourceFolderPath = Path.Combine(cFolder, "ScreenCapture");
                if (!Directory.Exists(folderName))
                    Directory.CreateDirectory(folderName);

                string[] files = Directory.GetFiles(sourceFolderPath);
                foreach (string file in files)
                {
                    string destFile = Path.Combine(folderName, Path.GetFileName(file));
                    File.Copy(file, destFile, true);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred while copying captured files: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        public void DeleteFilesInDirectory()
        {
            try
            {
                string sourceFolderPath = Path.Combine(cFolder + "Logs" + "\\", "ScreenCapture");
                if (Directory.Exists(sourceFolderPath))
                {
                    string[] files = Directory.GetFiles(sourceFolderPath);
                    foreach (string file in files)
                    {
                        File.Delete(file);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred while deleting files: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public void DeleteOldestFolderIfLimitExceeded(int maxFolders = 10)
        {
            try
            {
                string folder = cFolder + "Logs" + "\\";
                if (Directory.Exists(folder))
                {
                    string[] subfolders = Directory.GetDirectories(folder)
                        .Where(f => !string.Equals(Path.GetFileName(f), "ScreenCapture", StringComparison.OrdinalIgnoreCase))
                        .ToArray();
                    if (subfolders.Length > maxFolders)
                    {
                        var oldest = subfolders
                            .OrderBy(f => Directory.GetCreationTimeUtc(f))
                            .First();
                        Directory.Delete(oldest, true);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred while deleting oldest folder: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


    }
}
