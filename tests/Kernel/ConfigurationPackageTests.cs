using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ATS48PlusDtm.Kernel;
using AtsBasicDtm.Kernel;
using GUILibraryInterfaces.HMIControlForm;
using RENLAVO.SysDev.Architecture;
using TechnologicalKernel.DtmCore;
using Xunit;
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
                        forms = Application.OpenForms.Cast<Form>().Where(f => f.Visible && !(f is DialogBoxForm)).ToArray();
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

        internal static DtmWrapper DtmWithItsDrive(global::Frame.Frame frame, DtmWrapper kernel)
        {
            Assert.NotNull(frame.StartDtm(kernel));
            ArchitectureLayer.Kernel.ArchitectureKernel architecture = KernelOf(kernel);
            architecture.ElementsProvider.GetElement<SystemDeviceBrick>(architecture.DomainId + "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice").ApplyTopology(true);
            return kernel;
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

        [Theory]
        [InlineData("SaveFileDialog", "package.cfg")]
        [InlineData("OpenFileDialog", null)]
        public void FileDialog_HandsBackTheFileTheUserChose_OrCancel(string dialogId, string name)
        {
            string folder = Path.GetTempPath();
            string file = name == null ? null : Path.Combine(folder, Guid.NewGuid().ToString("N") + name);
            object[] result;
            using (new User(file))
            {
                result = ConversionDialogsTests.Functions().DisplayFileDialogBox(new GUILibraryInterfaces.DialogBox.FileDialogSettings(dialogId, folder, string.Empty, ".cfg", false));
            }

            if (file == null)
            {
                Assert.Equal(new object[] { GUILibraryInterfaces.DialogBox.DialogBoxResult.Cancel }, result);
                return;
            }
            Assert.Equal(GUILibraryInterfaces.DialogBox.DialogBoxResult.OK, result[0]);
            Assert.Equal(file, ((GUILibraryInterfaces.DialogBox.FileDialogSettings)result[1]).SelectedFile);
        }
    }
}
