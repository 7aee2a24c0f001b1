// Stand-in for the FDT frame program (the host that loads DTMs): it does the host's part of a
// DTM's start and no more. It creates the kernel named on its command line, calls InitNew,
// Environment with itself as the container, SetLanguage and InitNew(deviceType), prints the
// functions GetFunctions returns, and opens the kernel's main control in a window.
//
//   Frame.exe ATS48PlusDtmKernel|AtsBasicDtmKernel [--seconds N]
//
// The window closes after N seconds (3 by default; 0 keeps it open until it is closed).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using ATS48PlusDtm.Kernel;
using AtsBasicDtm.Kernel;
using Jigfdt.Fdt100;
using TechnologicalKernel.DtmCore;
using TechnologicalKernel.Functions;

namespace Frame
{
    public class Frame : IFdtContainer, IDtmEvents
    {
        private const string SystemTag = "Frame#1";
        private const string FunctionsNamespace = "x-schema:DTMFunctionsSchema.xml";

        [STAThread]
        public static int Main(string[] args)
        {
            int seconds = 3;
            if (args.Length < 1 || (args.Length == 3 && (args[1] != "--seconds" || !int.TryParse(args[2], out seconds))) || (args.Length != 1 && args.Length != 3))
            {
                Console.Error.WriteLine("Usage: Frame.exe ATS48PlusDtmKernel|AtsBasicDtmKernel [--seconds N]");
                return 2;
            }
            DtmWrapper kernel = CreateKernel(args[0]);
            if (kernel == null)
            {
                Console.Error.WriteLine("Unknown kernel '" + args[0] + "'.");
                return 2;
            }
            return new Frame().Start(kernel, seconds);
        }

        public static DtmWrapper CreateKernel(string name)
        {
            switch (name)
            {
                case "ATS48PlusDtmKernel":
                    return new ATS48PlusDtmKernel();
                case "AtsBasicDtmKernel":
                    return new AtsBasicDtmKernel();
                default:
                    return null;
            }
        }

        /// <summary>The symbolic device type of the kernel: its ProgId's .dtm file in the frame's temporary folder.</summary>
        public static string DeviceTypeOf(DtmWrapper kernel)
        {
            return Path.Combine(Path.GetTempPath(), Marshal.GenerateProgIdForType(kernel.GetType()) + ".dtm");
        }

        /// <summary>The steps of the start up to the functions list; null when the DTM refuses one of them.</summary>
        public string StartDtm(DtmWrapper kernel)
        {
            kernel.InitNew();
            if (!kernel.Environment(SystemTag, this))
            {
                Console.Error.WriteLine("The DTM refused Environment.");
                return null;
            }
            if (!kernel.SetLanguage(CultureInfo.CurrentUICulture.LCID))
            {
                Console.Error.WriteLine("The DTM refused SetLanguage.");
                return null;
            }
            if (!kernel.InitNew(DeviceTypeOf(kernel)))
            {
                Console.Error.WriteLine("The DTM refused InitNew.");
                return null;
            }
            return kernel.GetFunctions("<FDT/>");
        }

        private int Start(DtmWrapper kernel, int seconds)
        {
            string functions = StartDtm(kernel);
            if (functions == null)
            {
                return 1;
            }
            XmlDocument document = new XmlDocument();
            document.LoadXml(functions);
            XmlElement[] functionElements = document.GetElementsByTagName("Function").Cast<XmlElement>().ToArray();
            Console.WriteLine("Functions:");
            foreach (XmlElement function in functionElements)
            {
                Console.WriteLine("  " + function.GetAttribute("functionId") + "  " + function.GetAttribute("label") + (function.GetAttribute("hasGUI") == "true" ? "  (screen)" : string.Empty));
            }
            XmlElement main = functionElements.FirstOrDefault(f => f.GetAttribute("hasGUI") == "true");
            if (main != null)
            {
                ShowMainControl(kernel, main.GetAttribute("functionId"), seconds);
            }
            return 0;
        }

        /// <summary>Creates the kernel's main control (the class of its ActiveX ProgId) for the function and shows it.</summary>
        private static void ShowMainControl(DtmWrapper kernel, string functionId, int seconds)
        {
            string progId = kernel.GetActiveXProgId();
            Type controlType = kernel.GetType().Assembly.GetTypes().First(t => typeof(HMIActiveX).IsAssignableFrom(t) && Marshal.GenerateProgIdForType(t) == progId);
            string functionCall = "<FDT><FDTFunctionCall xmlns:func=\"" + FunctionsNamespace + "\" func:functionId=\"" + functionId + "\" /></FDT>";
            using (HMIActiveX control = (HMIActiveX)Activator.CreateInstance(controlType))
            using (Form window = new Form { Text = progId + " - function " + functionId, Width = 800, Height = 600 })
            {
                bool screenFound = control.Init("invoke-" + functionId, functionCall, kernel);
                Console.WriteLine("Main control " + controlType.Name + " opened for function " + functionId + (screenFound ? ", panel " + control.PanelId : ", no panel serves it"));
                control.Dock = DockStyle.Fill;
                window.Controls.Add(control);
                if (seconds > 0)
                {
                    Timer timer = new Timer { Interval = seconds * 1000 };
                    timer.Tick += (sender, e) => { timer.Stop(); window.Close(); };
                    timer.Start();
                }
                Application.Run(window);
            }
        }

        #region IFdtContainer, IDtmEvents

        public bool LockDataSet(string systemTag) => true;

        public bool UnlockDataSet(string systemTag) => true;

        public void SaveRequest(string systemTag)
        {
        }

        public void OnOnlineStateChanged(string systemTag, bool online) => Console.WriteLine("Online: " + online);

        public void OnFunctionChanged(string systemTag) => Console.WriteLine("Functions changed.");

        public void OnErrorMessage(string systemTag, string errorMessage) => Console.Error.WriteLine("DTM error: " + errorMessage);

        public void OnParameterChanged(string systemTag, string parameter)
        {
        }

        public void OnPreparedToRelease(string systemTag)
        {
        }

        public void OnPreparedToReleaseCommunication(string systemTag)
        {
        }

        public void OnProgress(string systemTag, string title, short percent, bool indeterminate)
        {
        }

        public void OnInvokedFunctionFinished(string invokeId, bool success)
        {
        }

        public void OnApplicationClosed(string invokeId)
        {
        }

        public void OnUploadFinished(string invokeId, bool success)
        {
        }

        public void OnDownloadFinished(string invokeId, bool success)
        {
        }

        #endregion
    }
}
