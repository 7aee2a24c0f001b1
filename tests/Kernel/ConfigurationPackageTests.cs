using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ATS48PlusDtm.Kernel;
using AtsBasicDtm.Kernel;
using GUILibraryInterfaces.HMIControlForm;
using TechnologicalKernel.DtmCore;
using Xunit;
using static Dtm.Tests.Kernel.FrameDataTests;
using static Dtm.Tests.Kernel.FrameStartTests;

namespace Dtm.Tests.Kernel
{
    /// <summary>Export, Import, Save backup and Restore backup as the frame invokes them, with their file dialogs answered as a user answers them.</summary>
    [Collection("TechnoLayer.config.xml")]
    public class ConfigurationPackageTests
    {
        /// <summary>
        /// A user before the screen: types the file name into the platform's file dialog and opens or
        /// saves it (or cancels it when the name is null), and answers each message box with its
        /// first button, keeping their captions.
        /// </summary>
        internal sealed class User : IDisposable
        {
            private readonly string file;
            private readonly Thread thread;
            private volatile bool stopped;

            /// <summary>When each file dialog was first seen: Mono's dialog reads its folder on a worker thread that fails on a dialog closed before it is done, so a user answers it once it has shown its files.</summary>
            private readonly Dictionary<Form, DateTime> shown = new Dictionary<Form, DateTime>();

            public User(string file)
            {
                this.file = file;
                thread = new Thread(Watch) { IsBackground = true };
                thread.Start();
            }

            public List<string> Messages { get; } = new List<string>();

            private void Watch()
            {
                while (!stopped)
                {
                    Thread.Sleep(100);
                    Form[] forms;
                    try
                    {
                        // The frame's window, which holds the DTM's screen, is no dialog the user answers.
                        forms = Application.OpenForms.Cast<Form>().Where(f => f.Visible && !(f is DialogBoxForm) && !f.Controls.OfType<TechnologicalKernel.Functions.HMIActiveX>().Any()).ToArray();
                    }
                    catch (InvalidOperationException)
                    {
                        continue;
                    }
                    foreach (Form form in forms)
                    {
                        try
                        {
                            form.Invoke(new Action(() => Answer(form)));
                        }
                        catch (Exception e) when (e is ObjectDisposedException || e is InvalidOperationException)
                        {
                        }
                    }
                }
            }

            private static IEnumerable<Control> All(Control control) => control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

            private void Answer(Form form)
            {
                if (!form.Visible)
                    return;
                Button[] buttons = All(form).OfType<Button>().Where(b => b.Visible).ToArray();
                Button openOrSave = buttons.FirstOrDefault(b => b.Text.Replace("&", string.Empty) == "Open" || b.Text.Replace("&", string.Empty) == "Save");
                if (openOrSave != null)
                {
                    if (!shown.ContainsKey(form))
                        shown[form] = DateTime.Now;
                    if (DateTime.Now - shown[form] < TimeSpan.FromSeconds(0.5))
                        return;
                    if (file == null)
                    {
                        buttons.First(b => b.Text == "Cancel").PerformClick();
                        return;
                    }
                    All(form).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                    openOrSave.PerformClick();
                    return;
                }
                Messages.Add(form.Text);
                if (buttons.Length > 0)
                    buttons[0].PerformClick();
                else
                    form.Close();
            }

            public void Dispose()
            {
                stopped = true;
                thread.Join();
            }
        }

        internal static bool Invoke(global::Frame.Frame frame, DtmWrapper kernel, string function, string file, List<string> messages = null)
        {
            using (User user = new User(file))
            {
                bool done = frame.InvokeFunction(kernel, global::Frame.Frame.FindFunction(kernel, function));
                messages?.AddRange(user.Messages);
                return done;
            }
        }

        internal static global::ParametersManager.Valorizations.Model.IModel DriveModel(DtmWrapper kernel) =>
            KernelOf(kernel).ElementsProvider.GetElement<global::ParametersManager.Architecture.ParametersManagerBrick>(KernelOf(kernel).DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel").GetModel("DeviceParameters");

        /// <summary>The files of a package's Conf.pck, by path: each a length byte, the path ending in NUL, its size (4 bytes, most significant first) and its data.</summary>
        internal static Dictionary<string, byte[]> Package(string file)
        {
            byte[] pck;
            using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(file))
            using (MemoryStream stream = new MemoryStream())
            {
                Assert.Equal(new[] { "Conf.pck", "MANIFEST.MF", "PrdConfigPackCompat.cfg" }, zip.EntryFileNames.OrderBy(n => n, StringComparer.Ordinal));
                zip["Conf.pck"].Extract(stream);
                pck = stream.ToArray();
            }
            Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
            for (int index = 0; index < pck.Length;)
            {
                string path = System.Text.Encoding.ASCII.GetString(pck, index + 1, pck[index] - 1);
                index += 1 + pck[index];
                int size = (pck[index] << 24) | (pck[index + 1] << 16) | (pck[index + 2] << 8) | pck[index + 3];
                files[path] = pck.Skip(index + 4).Take(size).ToArray();
                index += 4 + size;
            }
            return files;
        }

        private static string NewFile(string extension) => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);

        private static global::ParametersManager.Valorizations.Attributes.IAttribute ComOption(DtmWrapper kernel) =>
            DriveModel(kernel).GetConfiguration("Files").GetParameter("ComOption").GetAttribute("Image");

        /// <summary>The option card's Ethernet configuration an ATS48Plus drive with its card (O1CT ADV) holds: 3046 bytes, the first 0x5A.</summary>
        private static readonly string OptionCardConfiguration = Convert.ToBase64String(new byte[3046].Select((b, i) => i == 0 ? (byte)0x5A : b).ToArray());

        /// <summary>A new DTM of that kind with its drive, on ATS48Plus a drive with its Ethernet option card (the topology's Drive_O1CT 1, O1CT ADV).</summary>
        internal static DtmWrapper DtmWithItsDrive(global::Frame.Frame frame, Type kernelType)
        {
            DtmWrapper kernel = FrameDataTests.DtmWithItsDrive(frame, (DtmWrapper)Activator.CreateInstance(kernelType));
            if (kernelType == typeof(ATS48PlusDtmKernel))
            {
                Assert.True(KernelOf(kernel).ElementsProvider.GetElement<global::ParametersManager.Architecture.ParametersManagerBrick>(KernelOf(kernel).DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel")
                    .parameterManagerPort.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_O1CT").ChangeFromString(frame, "1", true));
                KernelOf(kernel).ElementsProvider.GetElement<RENLAVO.SysDev.Architecture.SystemDeviceBrick>(KernelOf(kernel).DomainId + "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice").ApplyTopology(true);
                Assert.Equal("ADV", DriveParameter(kernel, "O1CT").AsString());
            }
            return kernel;
        }

        /// <summary>
        /// Exports, through the frame's Export, a package of a new DTM of that kind whose drive's AGS is 9, LALR 2 and AUBD 5,
        /// and on ATS48Plus whose option card has its Ethernet configuration, on AtsBasic whose SCAL is 7; the package's file.
        /// </summary>
        private string ExportedPackage(global::Frame.Frame frame, Type kernelType, List<string> messages, out DtmWrapper kernel)
        {
            kernel = DtmWithItsDrive(frame, kernelType);
            Assert.True(DriveParameter(kernel, "AGS").ChangeFromString(this, "9", true));
            Assert.True(DriveParameter(kernel, "LALR").ChangeFromString(this, "2", true));
            Assert.True(DriveParameter(kernel, "AUBD").ChangeFromString(this, "5", true));
            if (kernelType == typeof(ATS48PlusDtmKernel))
                Assert.True(ComOption(kernel).ChangeFrom(this, OptionCardConfiguration, true));
            else
                Assert.True(DriveParameter(kernel, "SCAL").ChangeFromString(this, "7", true));
            string file = NewFile(".cfg");
            Assert.True(Invoke(frame, kernel, "Export", file, messages));
            return file;
        }

        [Theory]
        [InlineData(typeof(ATS48PlusDtmKernel))]
        [InlineData(typeof(AtsBasicDtmKernel))]
        public void ExportedPackage_ImportedByANewDtmWithTheSameDrive_GivesItTheChangedValues(Type kernelType)
        {
            global::Frame.Frame frame = new global::Frame.Frame();
            List<string> messages = new List<string>();
            string file = ExportedPackage(frame, kernelType, messages, out DtmWrapper kernel);
            Dictionary<string, byte[]> package = Package(file);
            bool ats48Plus = kernelType == typeof(ATS48PlusDtmKernel);
            string driveFile = ats48Plus ? "/Modules/Conf/A/ADV/IPCL/Config.eth" : "/Custom/Conf0/CfgCheckCompatNotFactVar.cfg";
            Assert.Equal(new[] { "/Common/CfgBaseNotFactVar.cfg", "/Custom/Conf0/Consistent.log", "/Custom/ConfCmn/CfgCommonNotFactVar.cfg", "/Custom/ConfCmn/CfgCommonPrm.cfg", "/Custom/ConfCmn/CfgParametersProtectionVar.cfg", "/MANIFEST.MF", "/PrdConfigPackCompat.cfg", driveFile }.OrderBy(k => k, StringComparer.Ordinal), package.Keys.OrderBy(k => k, StringComparer.Ordinal));
            Assert.Equal(DriveModel(kernel).GetFileContent("CfgCommonPrm", "V1"), package["/Custom/ConfCmn/CfgCommonPrm.cfg"]);

            DtmWrapper imported = DtmWithItsDrive(frame, kernelType);
            Assert.True(Invoke(frame, imported, "Import", file, messages));
            File.Delete(file);

            Assert.Equal(new[] { "9", "2", "5" }, new[] { "AGS", "LALR", "AUBD" }.Select(mnemonic => DriveParameter(imported, mnemonic).AsString()));
            Assert.Equal(ats48Plus ? OptionCardConfiguration : "7", ats48Plus ? ComOption(imported).AsString() : DriveParameter(imported, "SCAL").AsString());
            Assert.Equal(2, messages.Count);
        }

        [Theory]
        [InlineData(typeof(ATS48PlusDtmKernel))]
        [InlineData(typeof(AtsBasicDtmKernel))]
        public void ImportOfAFileThatIsNoPackage_OrACancelledDialog_ChangesNothing(Type kernelType)
        {
            global::Frame.Frame frame = new global::Frame.Frame();
            string file = ExportedPackage(frame, kernelType, null, out DtmWrapper _);
            string renamed = Path.ChangeExtension(file, ".txt");
            File.Move(file, renamed);

            DtmWrapper other = DtmWithItsDrive(frame, kernelType);
            List<string> messages = new List<string>();
            Assert.True(Invoke(frame, other, "Import", renamed, messages));
            Assert.True(Invoke(frame, other, "Import", null, messages));
            File.Delete(renamed);

            Assert.Equal("0", DriveParameter(other, "AGS").AsString());
            Assert.Empty(messages);
        }

        [Fact]
        public void ImportStatusDialog_ShowsTheStatusAndClosesOnceTheImportIsCompleted()
        {
            CommonDtmShared.ImportStatusData status = new CommonDtmShared.ImportStatusData { Status = "Transferring" };
            string shown = null;
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                Control label = Application.OpenForms.OfType<DialogBoxForm>().SelectMany(f => f.Controls.Find("status", true)).FirstOrDefault();
                if (label != null && label.Text.Length > 0)
                {
                    shown = label.Text;
                    status.ImportCompleted = true;
                }
            };
            timer.Start();
            using (timer)
                ConversionDialogsTests.Functions().DisplayComplexDialogBox("ImportStatusDialog", new object[] { "ImportStatusDialog", status });

            Assert.Equal("Transferring", shown);
        }
    }
}
