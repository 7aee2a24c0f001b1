// Stand-in for the FDT frame program (the host that loads DTMs): it does the host's part of a
// DTM's start and no more. It creates the kernel named on its command line, calls InitNew,
// Environment with itself as the container, SetLanguage, InitNew(deviceType) and Config, prints the
// functions GetFunctions returns, and opens the kernel's main control in a window (or, with
// --function, the screen of the function of that label or name; a function without a screen is
// invoked while the main control shows; a disabled function it neither opens nor invokes). It opens the controls the DTM asks
// for (OpenActiveXControlRequest, OpenDialogActiveXControlRequest) in windows too. It keeps a DTM's
// saved data in a property bag file, and hands Import and Export a stream over a file:
//
//   Frame.exe ATS48PlusDtmKernel|AtsBasicDtmKernel [--seconds N] [--function NAME] [--load FILE] [--import FILE] [--save FILE] [--export FILE] [--compare FILE]
//             [--documentation FILE] [--device HOST:PORT [--online connect|upload|download|compare] [--write ITEM=VALUE]]
//
// --load starts the DTM from a property bag file (instead of InitNew), --import imports a file into
// the new DTM, --save writes the DTM's property bag to a file, --export exports its data set, and
// --compare loads a second DTM of the same kind from a property bag file and compares the two;
// --documentation writes the DTM's documentation (GetDocumentation) to a file. These four are done once the windows close.
// --device sets the DTM's communication (a Modbus TCP channel to the device at HOST:PORT), which
// takes it online; --online then runs the Connect function, an upload, a download or an online
// compare, --write writes an item of the DTM's item list, the windows show, and the communication is released after they close.
// The window closes after N seconds (3 by default; 0 keeps it open until it is closed).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
using System.Xml;
using ATS48PlusDtm.Kernel;
using AtsBasicDtm.Kernel;
using Jigfdt.Fdt100;
using TechnologicalKernel.DtmCore;
using TechnologicalKernel.Functions;

namespace Frame
{
    public class Frame : IFdtContainer, IDtmEvents, IFdtTopology, IFdtActiveX, IFdtActiveX2
    {
        private const string SystemTagPrefix = "Frame#";

        /// <summary>The DTMs of the frame's project, by the system tag the frame gave each.</summary>
        private readonly Dictionary<string, IDtm> dtms = new Dictionary<string, IDtm>();
        private const string FunctionsNamespace = "x-schema:DTMFunctionsSchema.xml";
        private const string UserInformation = "<FDT><FDTUserInformation userLevel=\"Engineer\" /></FDT>";

        [STAThread]
        public static int Main(string[] args)
        {
            Dictionary<string, string> options = new Dictionary<string, string>();
            for (int index = 1; index + 1 < args.Length && args[index].StartsWith("--", StringComparison.Ordinal); index += 2)
            {
                options[args[index].Substring(2)] = args[index + 1];
            }
            int seconds = 3;
            if (args.Length < 1 || args.Length != 1 + 2 * options.Count || options.Keys.Except(new[] { "seconds", "function", "load", "import", "save", "export", "compare", "documentation", "device", "online", "write" }).Any()
                || (options.ContainsKey("seconds") && !int.TryParse(options["seconds"], out seconds)))
            {
                Console.Error.WriteLine("Usage: Frame.exe ATS48PlusDtmKernel|AtsBasicDtmKernel [--seconds N] [--function NAME] [--load FILE] [--import FILE] [--save FILE] [--export FILE] [--compare FILE] [--documentation FILE] [--device HOST:PORT [--online connect|upload|download|compare] [--write ITEM=VALUE]]");
                return 2;
            }
            DtmWrapper kernel = CreateKernel(args[0]);
            if (kernel == null)
            {
                Console.Error.WriteLine("Unknown kernel '" + args[0] + "'.");
                return 2;
            }
            return new Frame().Start(kernel, seconds, options);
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
            if (!kernel.Environment(NewSystemTag(kernel), this))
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
            kernel.Config(UserInformation);
            return kernel.GetFunctions("<FDT/>");
        }

        /// <summary>Starts a DTM from the property bag the frame kept for it (instead of InitNew).</summary>
        public string LoadDtm(DtmWrapper kernel, FilePropertyBag bag)
        {
            kernel.Load(bag, null);
            if (!kernel.Environment(NewSystemTag(kernel), this) || !kernel.SetLanguage(CultureInfo.CurrentUICulture.LCID))
            {
                Console.Error.WriteLine("The DTM refused its saved data.");
                return null;
            }
            kernel.Config(UserInformation);
            return kernel.GetFunctions("<FDT/>");
        }

        private string NewSystemTag(DtmWrapper kernel)
        {
            string systemTag = SystemTagPrefix + (dtms.Count + 1);
            dtms[systemTag] = kernel;
            return systemTag;
        }

        public string SystemTagOf(DtmWrapper kernel) => dtms.First(d => d.Value == kernel).Key;

        /// <summary>Compares the DTM with another of the project (InitCompare, Compare, Verify, ReleaseCompare): whether their data are the same, and whether the other's fit this one.</summary>
        public bool[] CompareDtms(DtmWrapper kernel, DtmWrapper other)
        {
            IDtmDiagnosis diagnosis = kernel;
            if (!diagnosis.InitCompare(SystemTagOf(other)))
            {
                return null;
            }
            bool[] results = { diagnosis.Compare(), diagnosis.Verify() };
            diagnosis.ReleaseCompare();
            return results;
        }

        public IDtm GetDtmForSystemTag(string systemTag) => dtms.TryGetValue(systemTag, out IDtm dtm) ? dtm : null;

        public void ReleaseDtmForSystemTag(string systemTag)
        {
        }

        /// <summary>The DTM's property bag, as the frame keeps it in its project.</summary>
        public static FilePropertyBag SaveDtm(DtmWrapper kernel)
        {
            FilePropertyBag bag = new FilePropertyBag();
            kernel.Save(bag, true, true);
            return bag;
        }

        public static bool ImportFile(DtmWrapper kernel, string file)
        {
            using (FileComStream stream = new FileComStream(file, false))
            {
                return kernel.Import(stream);
            }
        }

        public static bool ExportFile(DtmWrapper kernel, string file)
        {
            using (FileComStream stream = new FileComStream(file, true))
            {
                return kernel.Export(stream);
            }
        }

        /// <summary>Writes the DTM's documentation, as the frame prints it, to a file; false when the DTM gives none.</summary>
        public static bool WriteDocumentation(DtmWrapper kernel, string file)
        {
            string documentation = kernel.GetDocumentation(string.Empty);
            File.WriteAllText(file, documentation ?? string.Empty);
            return !string.IsNullOrEmpty(documentation);
        }

        private int Start(DtmWrapper kernel, int seconds, Dictionary<string, string> options)
        {
            this.seconds = seconds;
            string functions = options.ContainsKey("load") ? LoadDtm(kernel, FilePropertyBag.LoadFrom(options["load"])) : StartDtm(kernel);
            if (functions == null)
            {
                return 1;
            }
            if (options.ContainsKey("import") && !Report("Import of " + options["import"], ImportFile(kernel, options["import"])))
            {
                return 1;
            }
            // As a host: the screens show while the communication is held, and the DTM's data are written after they close.
            int shown = 1;
            if (!options.ContainsKey("device"))
            {
                shown = ShowScreens(kernel, functions, options);
            }
            else if (!RunOnline(kernel, options, () => shown = ShowScreens(kernel, functions, options)))
            {
                return 1;
            }
            if (options.ContainsKey("save"))
            {
                SaveDtm(kernel).SaveTo(options["save"]);
                Console.WriteLine("Saved to " + options["save"]);
            }
            if (options.ContainsKey("compare"))
            {
                DtmWrapper other = CreateKernel(kernel.GetType().Name);
                bool[] compared = LoadDtm(other, FilePropertyBag.LoadFrom(options["compare"])) != null ? CompareDtms(kernel, other) : null;
                Console.WriteLine(compared == null ? "Compare refused." : "Compare with " + options["compare"] + ": " + (compared[0] ? "same data" : "the data differ") + (compared[1] ? "" : "; its data do not fit this DTM"));
            }
            if (options.ContainsKey("export") && !Report("Export to " + options["export"], ExportFile(kernel, options["export"])))
            {
                return 1;
            }
            if (options.ContainsKey("documentation") && !Report("Documentation to " + options["documentation"], WriteDocumentation(kernel, options["documentation"])))
            {
                return 1;
            }
            return shown;
        }

        /// <summary>Prints the functions and shows the function's screen (invokes a function without one) or the main control; 0 when it showed or ran.</summary>
        private int ShowScreens(DtmWrapper kernel, string functions, Dictionary<string, string> options)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(functions);
            XmlElement[] functionElements = document.GetElementsByTagName("Function").Cast<XmlElement>().ToArray();
            Console.WriteLine("Functions:");
            foreach (XmlElement function in functionElements)
            {
                Console.WriteLine("  " + function.GetAttribute("functionId") + "  " + function.GetAttribute("label") + (function.GetAttribute("hasGUI") == "true" ? "  (screen)" : string.Empty));
            }
            if (options.ContainsKey("function"))
            {
                XmlElement function = FindFunction(kernel, options["function"]);
                if (function == null || IsDisabled(function))
                {
                    return 1;
                }
                if (function.GetAttribute("hasGUI") != "true")
                {
                    // As from a host's menu: the function is invoked while the main control shows, where the DTM has one.
                    bool invoked = false;
                    var invoke = new Timer { Interval = 1 };
                    invoke.Tick += (sender, e) => { invoke.Stop(); invoked = InvokeFunction(kernel, function); };
                    invoke.Start();
                    if (!ShowMainControl(kernel, functionElements))
                    {
                        invoke.Stop();
                        invoked = InvokeFunction(kernel, function);
                    }
                    return invoked ? 0 : 1;
                }
                return ShowControl(OpenFunction(kernel, options["function"]), true) ? 0 : 1;
            }
            ShowMainControl(kernel, functionElements);
            return 0;
        }

        /// <summary>Shows the kernel's main control (its first function with a screen) until the frame's seconds elapse; false when it has none.</summary>
        private bool ShowMainControl(DtmWrapper kernel, XmlElement[] functionElements)
        {
            XmlElement main = functionElements.FirstOrDefault(f => f.GetAttribute("hasGUI") == "true");
            if (main != null)
            {
                ShowControl(CreateControl(kernel, kernel.GetActiveXProgId(), FunctionCall(main.GetAttribute("functionId"))), true);
            }
            return main != null;
        }

        /// <summary>
        /// Sets the DTM's communication to the device (it goes online), runs the online job and the
        /// item write asked for, then what is to be done online, and releases the communication; false when one of them fails.
        /// </summary>
        public bool RunOnline(DtmWrapper kernel, Dictionary<string, string> options, Action whileOnline = null)
        {
            string[] address = options["device"].Split(':');
            if (!Report("Connect to " + options["device"], kernel.SetCommunication(new FrameCommunication(address[0], int.Parse(address[1], CultureInfo.InvariantCulture)))))
            {
                return false;
            }
            bool done = true;
            switch (options.ContainsKey("online") ? options["online"] : null)
            {
                case "connect":
                    done = InvokeFunction(kernel, FindFunction(kernel, "Connect"));
                    break;
                case "upload":
                    done = Report("Upload", Finished("upload", () => kernel.UploadRequest("upload", string.Empty)));
                    break;
                case "download":
                    done = Report("Download", Finished("download", () => kernel.DownloadRequest("download", string.Empty)));
                    break;
                case "compare":
                    done = InvokeFunction(kernel, FindFunction(kernel, "Connect"));
                    Console.WriteLine("Online compare: " + (done ? kernel.Compare() : "not connected"));
                    break;
            }
            if (done && options.ContainsKey("write"))
            {
                string[] item = options["write"].Split(new[] { '=' }, 2);
                Console.WriteLine("Written: " + kernel.Write("<DtmItemList><DtmItem idRef=\"" + SecurityElement.Escape(item[0]) + "\" value=\"" + SecurityElement.Escape(item[1]) + "\" /></DtmItemList>"));
            }
            if (done)
            {
                whileOnline?.Invoke();
            }
            kernel.PrepareToReleaseCommunication();
            return Report("Release of the communication", kernel.ReleaseCommunication()) && done;
        }

        /// <summary>The outcomes the DTM reported of the frame's invoked jobs, by invoke id.</summary>
        private readonly Dictionary<string, bool> finished = new Dictionary<string, bool>();

        /// <summary>
        /// Asks the DTM for the job and waits for it to report the job's end: as long as a window opened since the job was asked for
        /// (more than the forms open then) shows, a dialog of the DTM's that the user answers, and a minute more at most; true when it accepted and succeeded.
        /// </summary>
        private bool Finished(string invokeId, Func<bool> request)
        {
            int forms = Application.OpenForms.Count;
            if (!request())
            {
                return false;
            }
            lock (finished)
            {
                while (!finished.ContainsKey(invokeId) && (System.Threading.Monitor.Wait(finished, 60000) || Application.OpenForms.Count > forms))
                {
                }
                return finished.TryGetValue(invokeId, out bool success) && finished.Remove(invokeId) && success;
            }
        }

        private void OnFinished(string invokeId, bool success)
        {
            lock (finished)
            {
                finished[invokeId] = success;
                System.Threading.Monitor.PulseAll(finished);
            }
        }

        private static bool Report(string job, bool done)
        {
            (done ? Console.Out : Console.Error).WriteLine(job + (done ? " done." : " refused by the DTM."));
            return done;
        }

        private static string FunctionCall(string functionId)
        {
            return "<FDT><FDTFunctionCall xmlns:func=\"" + FunctionsNamespace + "\" func:functionId=\"" + SecurityElement.Escape(functionId) + "\" /></FDT>";
        }

        /// <summary>The seconds after which a window the frame opens closes (0 keeps it open until it is closed).</summary>
        private int seconds = 3;

        /// <summary>The windows of the controls the frame opened, by invoke id.</summary>
        private readonly Dictionary<string, Form> windows = new Dictionary<string, Form>();

        /// <summary>Creates the control of the ProgId (its class in the kernel's assembly) and initialises it for the function call; null when no class has that ProgId.</summary>
        public HMIActiveX CreateControl(DtmWrapper kernel, string progId, string functionCall)
        {
            Type controlType = kernel.GetType().Assembly.GetTypes().FirstOrDefault(t => typeof(HMIActiveX).IsAssignableFrom(t) && Marshal.GenerateProgIdForType(t) == progId);
            if (controlType == null)
            {
                Console.Error.WriteLine("No control has the ProgId '" + progId + "'.");
                return null;
            }
            HMIActiveX control = (HMIActiveX)Activator.CreateInstance(controlType);
            string functionId = kernel.DecodeFunctionCall(functionCall).functionId;
            bool screenFound = control.Init("invoke-" + functionId, functionCall, kernel);
            Console.WriteLine("Control " + controlType.Name + " opened for " + functionId + (screenFound ? ", panel " + control.PanelId : ", no panel serves it"));
            return control;
        }

        /// <summary>The function of that label or name in the list GetFunctions gives; null when the DTM has no such function.</summary>
        public static XmlElement FindFunction(DtmWrapper kernel, string name)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(kernel.GetFunctions("<FDT/>"));
            XmlElement function = document.GetElementsByTagName("Function").Cast<XmlElement>()
                .FirstOrDefault(f => f.GetAttribute("label") == name || f.Attributes.Cast<XmlAttribute>().Any(a => a.LocalName == "name" && a.Value == name));
            if (function == null)
            {
                Console.Error.WriteLine("The DTM has no function '" + name + "'.");
            }
            return function;
        }

        /// <summary>
        /// Invokes a function that has no screen (InvokeFunctionRequest with its id) and waits for the
        /// DTM to report it finished; true when it ran and succeeded. A disabled function is not invoked: the frame says so.
        /// </summary>
        public bool InvokeFunction(DtmWrapper kernel, XmlElement function)
        {
            if (function == null || IsDisabled(function))
            {
                return false;
            }
            string functionId = function.GetAttribute("functionId");
            string invokeId = "invoke-" + functionId;
            return Report("Function " + function.GetAttribute("label"), Finished(invokeId, () => kernel.InvokeFunctionRequest(invokeId, FunctionCall(functionId))));
        }

        /// <summary>Whether the function is disabled in the list GetFunctions gave; the frame then says so.</summary>
        private bool IsDisabled(XmlElement function)
        {
            bool disabled = function["Status"]?.GetAttribute("enabled") == "false";
            if (disabled)
            {
                Console.Error.WriteLine("Function " + function.GetAttribute("label") + " is disabled" + (online ? "." : "; the DTM is offline."));
            }
            return disabled;
        }

        /// <summary>The control of the function of that label or name, opened for the function's call as the frame invokes it; null when the DTM has no such function or no control for it.</summary>
        public HMIActiveX OpenFunction(DtmWrapper kernel, string name)
        {
            XmlElement function = FindFunction(kernel, name);
            if (function == null)
            {
                return null;
            }
            string functionCall = FunctionCall(function.GetAttribute("functionId"));
            return CreateControl(kernel, kernel.GetActiveXProgId(functionCall), functionCall);
        }

        /// <summary>The control of the dialog the function call names (its panel id, a key of the DTM's panel map).</summary>
        public HMIActiveX OpenDialogControl(DtmWrapper kernel, string functionCall)
        {
            return CreateControl(kernel, kernel.GetActiveXProgIdForPanel(kernel.DecodeFunctionCall(functionCall).functionId), functionCall);
        }

        /// <summary>Shows the control in a window of its own, modal or not, that closes after the frame's seconds; true when the control shows a screen.</summary>
        private bool ShowControl(HMIActiveX control, bool modal)
        {
            if (control == null)
            {
                return false;
            }
            bool shown = control.Screen != null;
            Form window = new Form { Text = control.GetType().Name + " - " + control.FunctionId, Width = 800, Height = 600 };
            control.Dock = DockStyle.Fill;
            window.Controls.Add(control);
            windows[control.InvokeId] = window;
            window.FormClosed += (sender, e) => windows.Remove(control.InvokeId);
            if (seconds > 0)
            {
                Timer timer = new Timer { Interval = seconds * 1000 };
                timer.Tick += (sender, e) => { timer.Stop(); window.Close(); };
                timer.Start();
            }
            if (modal)
            {
                using (window)
                {
                    window.ShowDialog();
                }
            }
            else
            {
                window.FormClosed += (sender, e) => window.Dispose();
                window.Show();
            }
            return shown;
        }

        #region IFdtActiveX, IFdtActiveX2

        public bool OpenActiveXControlRequest(string systemTag, string functionCall)
        {
            DtmWrapper kernel = (DtmWrapper)dtms[systemTag];
            return ShowControl(CreateControl(kernel, kernel.GetActiveXProgId(functionCall), functionCall), false);
        }

        public void CloseActiveXControlRequest(string invokeId)
        {
            if (windows.TryGetValue(invokeId, out Form window))
            {
                window.Close();
            }
        }

        public bool OpenDialogActiveXControlRequest(string systemTag, string functionCall)
        {
            return ShowControl(OpenDialogControl((DtmWrapper)dtms[systemTag], functionCall), true);
        }

        #endregion

        #region IFdtContainer, IDtmEvents

        public bool LockDataSet(string systemTag) => true;

        public bool UnlockDataSet(string systemTag) => true;

        public void SaveRequest(string systemTag)
        {
        }

        /// <summary>Whether the DTM reported itself online last.</summary>
        private bool online;

        public void OnOnlineStateChanged(string systemTag, bool online) => Console.WriteLine("Online: " + (this.online = online));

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

        public void OnInvokedFunctionFinished(string invokeId, bool success) => OnFinished(invokeId, success);

        public void OnApplicationClosed(string invokeId)
        {
        }

        public void OnUploadFinished(string invokeId, bool success) => OnFinished(invokeId, success);

        public void OnDownloadFinished(string invokeId, bool success) => OnFinished(invokeId, success);

        #endregion
    }
}
