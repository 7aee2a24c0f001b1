using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ATS48PlusDtm.Kernel;
using AtsBasicDtm.Kernel;
using CyberSecurityCodeSignVerifier;
using Dtm.Tests.Parts;
using GUILibraryInterfaces.HMIControlForm;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using TechnologicalKernel.DtmCore;
using TechnologicalKernel.Functions;
using Xunit;
using static Dtm.Tests.Kernel.FrameStartTests;

namespace Dtm.Tests.Kernel
{
    /// <summary>
    /// The online jobs, as the frame runs them against the drive stand-in on a free loopback port,
    /// behind the code-signature check: each test sets the verifier stand-in to accept, and resets it.
    /// </summary>
    [Collection("TechnoLayer.config.xml")]
    public sealed class OnlineJobsTests : IDisposable
    {
        private readonly global::Frame.Frame frame = new global::Frame.Frame();

        public OnlineJobsTests()
        {
            CyberSecuritySignVerifier.AcceptedByTest = true;
        }

        public void Dispose()
        {
            CyberSecuritySignVerifier.AcceptedByTest = false;
        }

        /// <summary>The kernel started by the frame, with the drive of its topology.</summary>
        private DtmWrapper DtmWithItsDrive(Type kernelType)
        {
            return FrameDataTests.DtmWithItsDrive(frame, (DtmWrapper)Activator.CreateInstance(kernelType));
        }

        /// <summary>
        /// Runs the call while the user acknowledges each dialog and message box it opens (OK, Yes),
        /// on the thread that shows it (the transfers show theirs from their own thread); each title answered goes to the titles given,
        /// and what the user chooses on a dialog's panel before OK is the choice given.
        /// </summary>
        internal static T Answering<T>(Func<T> call, ICollection<string> titles = null, Action<Control> choice = null)
        {
            using (new System.Threading.Timer(state =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    Control answers = form is DialogBoxForm dialog ? dialog.Panel : form;
                    Button ok = answers?.Controls.Find("buttonOk", true).OfType<Button>().FirstOrDefault()
                        ?? Buttons(form).FirstOrDefault(b => b.Text.Replace("&", string.Empty) == "OK" || b.Text.Replace("&", string.Empty) == "Yes");
                    if (ok != null && form.IsHandleCreated && form.Visible)
                    {
                        titles?.Add(form.Text);
                        form.BeginInvoke(new Action(() => { choice?.Invoke(answers); ok.PerformClick(); }));
                    }
                }
            }, null, 100, 100))
            {
                return call();
            }
        }

        private static IEnumerable<Button> Buttons(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => (c is Button button ? new[] { button } : Enumerable.Empty<Button>()).Concat(Buttons(c)));
        }

        /// <summary>The DTM's communication set to the device at the port (the frame's --device), as the frame sets it.</summary>
        internal static bool SetDevice(DtmWrapper kernel, int port)
        {
            return Answering(() => kernel.SetCommunication(new global::Frame.FrameCommunication("127.0.0.1", port)));
        }

        private static IAttribute Environment(DtmWrapper kernel, string path)
        {
            return KernelOf(kernel).ElementsProvider.GetElement<ParametersManagerBrick>(KernelOf(kernel).DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel")
                .parameterManagerPort.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|" + path);
        }

        private static string ConnexionStatus(DtmWrapper kernel)
        {
            return KernelOf(kernel).ElementsProvider.GetElement<ParametersManagerBrick>(KernelOf(kernel).DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel")
                .parameterManagerPort.GetAttribute("MDL#Environment|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value").AsString();
        }

        /// <summary>The drive stand-in with these registers, in a state (its status word, object 257) that lets the transfers go.</summary>
        private static DriveProcess Drive(string registers)
        {
            return new DriveProcess("<Drive><Object id='257' hex='0000000000000000'/>" + registers + "</Drive>");
        }

        /// <summary>Whether the condition holds within ten seconds (the connected mode's services end on their own thread).</summary>
        private static bool Eventually(Func<bool> condition)
        {
            for (int wait = 0; wait < 200 && !condition(); wait++)
            {
                System.Threading.Thread.Sleep(50);
            }
            return condition();
        }

        /// <summary>A new DTM whose drive's AGS has the value, downloaded to the drive.</summary>
        private DtmWrapper Downloaded(Type kernelType, DriveProcess drive, string ags)
        {
            DtmWrapper kernel = DtmWithItsDrive(kernelType);
            Assert.True(DriveParameter(kernel, "AGS").ChangeFromString(this, ags, true));
            Assert.True(Answering(() => frame.RunOnline(kernel, Device(drive, "download"))));
            return kernel;
        }

        /// <summary>The DTM taken online to the drive and into connected mode by the Connect function.</summary>
        private void Connected(DtmWrapper kernel, DriveProcess drive)
        {
            Assert.True(SetDevice(kernel, drive.Port));
            Assert.True(frame.InvokeFunction(kernel, global::Frame.Frame.FindFunction(kernel, "Connect")));
        }

        private static Dictionary<string, string> Device(DriveProcess drive, string job)
        {
            return new Dictionary<string, string> { { "device", "127.0.0.1:" + drive.Port }, { "online", job } };
        }

        [Theory]
        [InlineData(typeof(ATS48PlusDtmKernel))]
        [InlineData(typeof(AtsBasicDtmKernel))]
        public void Connect_GoesOnlineInConnectedMode(Type kernelType)
        {
            using (var drive = Drive(string.Empty))
            {
                DtmWrapper kernel = DtmWithItsDrive(kernelType);
                Assert.True(SetDevice(kernel, drive.Port));

                Assert.True(frame.InvokeFunction(kernel, global::Frame.Frame.FindFunction(kernel, "Connect")));

                Assert.Equal("ONLINE", ConnexionStatus(kernel));
                Assert.Equal("SYNCING", Environment(kernel, "PRM#DtmSynchronized|ATB#value").AsString());
                Assert.Equal("YES", Environment(kernel, "PRM#Synchronized|ATB#value").AsString());
                Assert.True(KernelOf(kernel).ServicesManager.IsRunning("StatesSynchro"));
                kernel.PrepareToReleaseCommunication();
                kernel.ReleaseCommunication();
            }
        }

        [Theory]
        [InlineData(typeof(ATS48PlusDtmKernel))]
        [InlineData(typeof(AtsBasicDtmKernel))]
        public void ReleaseOfTheCommunication_AfterConnect_GoesOffline(Type kernelType)
        {
            using (var drive = Drive(string.Empty))
            {
                DtmWrapper kernel = DtmWithItsDrive(kernelType);

                Assert.True(Answering(() => frame.RunOnline(kernel, Device(drive, "connect"))));

                // The connected mode's end (NOCON) comes once all its loops have stopped, after the connection's status.
                Assert.True(Eventually(() => !KernelOf(kernel).ServicesManager.IsRunning("StatesSynchro") && ConnexionStatus(kernel) == "OFFLINE" && Environment(kernel, "PRM#DtmSynchronized|ATB#value").AsString() == "NOCON"),
                    "StatesSynchro running " + KernelOf(kernel).ServicesManager.IsRunning("StatesSynchro") + ", connexion status " + ConnexionStatus(kernel) + ", synchronized " + Environment(kernel, "PRM#DtmSynchronized|ATB#value").AsString() + ", monitoring running " + KernelOf(kernel).ServicesManager.IsRunning("Monitoring") + ", presence " + KernelOf(kernel).ServicesManager.IsRunning("CheckForDrivePresence"));
            }
        }

        private static bool DisconnectEnabled(DtmWrapper kernel)
        {
            return global::Frame.Frame.FindFunction(kernel, "Disconnect")["Status"].GetAttribute("enabled") == "true";
        }

        /// <summary>The Disconnect function, disabled offline and enabled in connected mode, ends that mode and closes the connection.</summary>
        [Theory]
        [InlineData(typeof(ATS48PlusDtmKernel))]
        [InlineData(typeof(AtsBasicDtmKernel))]
        public void Disconnect_EnabledInConnectedMode_GoesOffline(Type kernelType)
        {
            using (var drive = Drive(string.Empty))
            {
                DtmWrapper kernel = DtmWithItsDrive(kernelType);
                Assert.False(DisconnectEnabled(kernel));
                Connected(kernel, drive);
                Assert.True(Eventually(() => DisconnectEnabled(kernel)));

                Assert.True(frame.InvokeFunction(kernel, global::Frame.Frame.FindFunction(kernel, "Disconnect")));

                Assert.True(Eventually(() => !KernelOf(kernel).ServicesManager.IsRunning("StatesSynchro") && ConnexionStatus(kernel) == "OFFLINE" && Environment(kernel, "PRM#DtmSynchronized|ATB#value").AsString() == "NOCON"));
                Assert.False(DisconnectEnabled(kernel));
                kernel.PrepareToReleaseCommunication();
                kernel.ReleaseCommunication();
            }
        }

        /// <summary>
        /// Connecting an ATS48Plus DTM whose drive has its Ethernet option card (O1CT ADV): the card's Ethernet signature
        /// check runs its steps, and the DTM reports no error to the frame.
        /// </summary>
        [Fact]
        public void Connect_WithTheEthernetOptionCard_ReportsNoError()
        {
            using (var drive = Drive(string.Empty))
            {
                DtmWrapper kernel = ConfigurationPackageTests.DtmWithItsDrive(frame, typeof(ATS48PlusDtmKernel));
                var services = KernelOf(kernel).ServicesManager;
                System.IO.TextWriter error = Console.Error;
                var said = new System.IO.StringWriter();
                Console.SetError(said);
                try
                {
                    Connected(kernel, drive);
                    Assert.True(Eventually(() => services.IsRunning("EthernetConfigSignatureService")), said.ToString());
                    using (var step = new System.Threading.ManualResetEvent(false))
                    {
                        services.Continue("EthernetConfigSignatureService", step);
                        Assert.True(step.WaitOne(10000));
                    }
                    Assert.True(services.IsRunning("EthernetConfigSignatureService"));
                }
                finally
                {
                    Console.SetError(error);
                }
                Assert.DoesNotContain("DTM error", said.ToString());
                kernel.PrepareToReleaseCommunication();
                kernel.ReleaseCommunication();
            }
        }

        /// <summary>The device view's Diagnostics tab, chosen by the user in connected mode, shows the last error (LFT) the drive holds.</summary>
        [Fact]
        public void DiagnosticsTab_InConnectedMode_ShowsTheDrivesLastError()
        {
            using (var drive = Drive("<Register address='3401' value='3'/>"))
            {
                DtmWrapper kernel = DtmWithItsDrive(typeof(ATS48PlusDtmKernel));
                Connected(kernel, drive);
                using (Form form = new Form())
                using (HMIActiveX view = EditTopologyTests.ShownDeviceView(frame, kernel, form))
                {
                    TabControl tabs = DeviceViewTests.Tabs(view.Screen);
                    tabs.SelectedTab = tabs.TabPages["DiagnosticTabPage"];

                    Func<string> lastError = () => tabs.SelectedTab.Controls.Find("ucLastFault", true).OfType<GUILibrary.Utility.SummaryLabelValueControl>().SingleOrDefault()?.LabelValue;
                    Assert.True(CommandPanelZonesTests.Eventually(() => lastError()?.Contains("[3]") == true), "Last error " + lastError());
                }
                kernel.PrepareToReleaseCommunication();
                kernel.ReleaseCommunication();
            }
        }

        [Fact]
        public void Connect_ToAPortWhereNoDriveListens_FailsWithNoConnection()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            DtmWrapper kernel = DtmWithItsDrive(typeof(ATS48PlusDtmKernel));

            Assert.False(SetDevice(kernel, port));
        }

        /// <summary>The package the drive holds after the download carries the model's parameter file, with its AGS of 9.</summary>
        [Theory]
        [InlineData(typeof(ATS48PlusDtmKernel))]
        [InlineData(typeof(AtsBasicDtmKernel))]
        public void Download_WritesTheModelsConfigurationPackageToTheDrive(Type kernelType)
        {
            using (var drive = Drive(string.Empty))
            {
                DtmWrapper kernel = DtmWithItsDrive(kernelType);
                Assert.True(DriveParameter(kernel, "AGS").ChangeFromString(this, "9", true));

                Assert.True(Answering(() => frame.RunOnline(kernel, Device(drive, "download"))));

                Assert.True(SetDevice(kernel, drive.Port));
                var protocols = KernelOf(kernel).ElementsProvider.GetElement<RENLAVO.ProtMgr.Architecture.ProtocolsManagerBrick>(KernelOf(kernel).DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ProtocolsManager").protocolsManagerPort;
                string file = System.IO.Path.GetTempFileName();
                System.IO.File.WriteAllBytes(file, new CommonDtmShared.UploadFileUtility(protocols).UploadConfPackageFile("User:/Drive/Conf/ConfPackage.cfg"));
                Dictionary<string, byte[]> package = ConfigurationPackageTests.Package(file);
                System.IO.File.Delete(file);
                Assert.Equal(ConfigurationPackageTests.DriveModel(kernel).GetFileContent("CfgCommonPrm", "V1"), package.Single(entry => entry.Key.EndsWith("/Custom/ConfCmn/CfgCommonPrm.cfg", StringComparison.Ordinal)).Value);
                kernel.PrepareToReleaseCommunication();
                kernel.ReleaseCommunication();
            }
        }

        /// <summary>
        /// What each drive holds that the connection checks read: its compatibility object (0x0090: type,
        /// version of the parameters, card type), reference (object 1) and firmware (object 2).
        /// </summary>
        private static readonly Dictionary<Type, string> Identification = new Dictionary<Type, string>
        {
            { typeof(AtsBasicDtmKernel), "<Object id='0x0090' hex='415453340000000000000000000000010000004200000000000000000000'/><Object id='1' hex='4154533433304431375336'/><Object id='2' hex='30313031'/>" },
            { typeof(ATS48PlusDtmKernel), "<Object id='0x0090' hex='415448360000000000000000000000000000004d0000000000000000000000000000'/><Object id='1' hex='415453343843313151'/><Object id='2' hex='30313031'/>" },
        };

        /// <summary>A drive that holds the configuration package of a DTM whose AGS is 9 (downloaded to it), uploaded by a new DTM.</summary>
        [Theory]
        [InlineData(typeof(ATS48PlusDtmKernel))]
        [InlineData(typeof(AtsBasicDtmKernel))]
        public void Upload_BringsTheDrivesValuesIntoTheModel(Type kernelType)
        {
            using (var drive = Drive(Identification[kernelType]))
            {
                Downloaded(kernelType, drive, "9");
                DtmWrapper kernel = DtmWithItsDrive(kernelType);

                Assert.True(Answering(() => frame.RunOnline(kernel, Device(drive, "upload"))));

                Assert.Equal("9", DriveParameter(kernel, "AGS").AsString());
            }
        }

        /// <summary>
        /// A drive to which a DTM with AGS 9 was downloaded: a DTM holding the same data, connected, finds no difference in its online
        /// compare; once another DTM has downloaded its configuration with AGS 5 to that drive, a DTM with AGS 9 reports a difference.
        /// </summary>
        [Theory]
        [InlineData(typeof(ATS48PlusDtmKernel))]
        [InlineData(typeof(AtsBasicDtmKernel))]
        public void OnlineCompare_ReportsAValueChangedOnTheDriveAndNoneWhenNothingChanged(Type kernelType)
        {
            using (var drive = Drive(Identification[kernelType]))
            {
                Downloaded(kernelType, drive, "9");
                Assert.Contains("statusFlag=\"identical\"", ComparedOnline(kernelType, drive, "9"));

                Downloaded(kernelType, drive, "5");
                Assert.Contains("statusFlag=\"different\"", ComparedOnline(kernelType, drive, "9"));
            }
        }

        /// <summary>A new DTM whose drive's AGS has the value, connected to the drive.</summary>
        private DtmWrapper ConnectedWithAgs(Type kernelType, DriveProcess drive, string ags)
        {
            DtmWrapper kernel = DtmWithItsDrive(kernelType);
            Assert.True(DriveParameter(kernel, "AGS").ChangeFromString(this, ags, true));
            Connected(kernel, drive);
            return kernel;
        }

        /// <summary>The online compare of a new DTM whose drive's AGS has the value, connected to the drive, then released.</summary>
        private string ComparedOnline(Type kernelType, DriveProcess drive, string ags)
        {
            DtmWrapper kernel = ConnectedWithAgs(kernelType, drive, ags);
            string compared = Answering(kernel.Compare);
            kernel.PrepareToReleaseCommunication();
            kernel.ReleaseCommunication();
            return compared;
        }

        /// <summary>
        /// A drive to which a DTM with AGS 5 was downloaded: a DTM with AGS 9, connected, compares online (which enables
        /// "Refresh configuration"), and the function, invoked, reads the drive's configuration into the model.
        /// </summary>
        [Theory]
        [InlineData(typeof(ATS48PlusDtmKernel))]
        [InlineData(typeof(AtsBasicDtmKernel))]
        public void RefreshConfiguration_AfterAnOnlineCompare_BringsTheDrivesValueIntoTheModel(Type kernelType)
        {
            using (var drive = Drive(Identification[kernelType]))
            {
                Downloaded(kernelType, drive, "5");
                DtmWrapper kernel = ConnectedWithAgs(kernelType, drive, "9");
                Assert.Contains("statusFlag=\"different\"", Answering(kernel.Compare));

                Assert.True(Answering(() => frame.InvokeFunction(kernel, global::Frame.Frame.FindFunction(kernel, "Refresh configuration"))));

                Assert.Equal("5", DriveParameter(kernel, "AGS").AsString());
                kernel.PrepareToReleaseCommunication();
                kernel.ReleaseCommunication();
            }
        }

        /// <summary>The holding register of the drive stand-in, read as another Modbus TCP client reads it.</summary>
        internal static int ReadRegister(DriveProcess drive, int address)
        {
            using (var client = new System.Net.Sockets.TcpClient("127.0.0.1", drive.Port))
            {
                var stream = client.GetStream();
                byte[] request = { 0, 1, 0, 0, 0, 6, 255, 3, (byte)(address >> 8), (byte)address, 0, 1 };
                stream.Write(request, 0, request.Length);
                var answer = new byte[11];
                for (int read = 0; read < answer.Length;)
                {
                    read += stream.Read(answer, read, answer.Length - read);
                }
                return (answer[9] << 8) | answer[10];
            }
        }

        [Theory]
        [InlineData(typeof(ATS48PlusDtmKernel), "NSM", 3410)]
        [InlineData(typeof(AtsBasicDtmKernel), "R1", 3201)]
        public void ItemWrittenOnline_ChangesTheDrivesRegister(Type kernelType, string mnemonic, int address)
        {
            using (var drive = Drive("<Register address='" + address + "' value='1'/>"))
            {
                DtmWrapper kernel = DtmWithItsDrive(kernelType);
                var options = Device(drive, "connect");
                options["write"] = "Drive." + mnemonic + "=2";

                Assert.True(Answering(() => frame.RunOnline(kernel, options)));

                Assert.Equal(2, ReadRegister(drive, address));
            }
        }

        /// <summary>
        /// Reboot the device asks on its warning (RestartDeviceWarningDialog): No writes nothing, Yes
        /// writes the restart value to the drive's restart parameter (MODE on ATS48Plus, RP on AtsBasic, both at 3012).
        /// </summary>
        [Theory]
        [InlineData(typeof(ATS48PlusDtmKernel), 21072)]
        [InlineData(typeof(AtsBasicDtmKernel), 1)]
        public void RebootTheDevice_Online_AfterNoWritesNothing_AfterYesWritesTheRestartValue(Type kernelType, int restart)
        {
            // 8504 (two words): the drive's configuration counter, which the drives' parameter write sets with its values.
            using (var drive = Drive("<Register address='3012' value='0'/><Register address='8504' value='0'/><Register address='8505' value='0'/>"))
            {
                DtmWrapper kernel = DtmWithItsDrive(kernelType);
                Connected(kernel, drive);

                Assert.True(DeviceFunctionDialogsTests.Invoked(frame, kernel, "Reboot the device", panel => DeviceFunctionDialogsTests.Click(panel, "buttonCancel")));
                Assert.Equal(0, ReadRegister(drive, 3012));
                Assert.True(DeviceFunctionDialogsTests.Invoked(frame, kernel, "Reboot the device", panel =>
                {
                    Assert.IsType<CommonDtmPanels.DeviceReboot.RestartDeviceWarningDialog>(panel);
                    DeviceFunctionDialogsTests.Click(panel, "buttonOK");
                }));
                Assert.Equal(restart, ReadRegister(drive, 3012));
                kernel.PrepareToReleaseCommunication();
                kernel.ReleaseCommunication();
            }
        }

        /// <summary>
        /// The frame with --load of the bag its Edit topology saved, --device and --online connect: the device view's
        /// Monitoring tab shows the value of the monitored R1 that the drive holds (3201).
        /// </summary>
        [Theory]
        [InlineData(typeof(ATS48PlusDtmKernel))]
        [InlineData(typeof(AtsBasicDtmKernel))]
        public void FramesLoadConnected_MonitoringTabShowsTheDrivesMonitoredValue(Type kernelType)
        {
            string bag = System.IO.Path.GetTempFileName();
            EditTopologyTests.SavedByTheFrame(kernelType, bag);
            bool shown = false;
            using (var drive = Drive("<Register address='3201' value='2'/>"))
                Answering(() =>
                {
                    EditTopologyTests.RunTheFrame<DeviceView.DeviceViewPanel>(new[] { kernelType.Name, "--seconds", "0", "--load", bag, "--device", "127.0.0.1:" + drive.Port, "--online", "connect" }, view =>
                    {
                        TabControl tabs = DeviceViewTests.Tabs(view.Screen);
                        tabs.SelectedTab = tabs.TabPages["MonitoringTabPage"];
                        DataGridView grid = (DataGridView)tabs.SelectedTab.Controls.Find("dataGridView1", true).Single();
                        Func<string> r1 = () => ((string)grid.Rows.Cast<DataGridViewRow>().Single(row => (string)row.Cells[0].Value == "R1").Cells["CurrentValue"].Value).Trim();
                        shown = CommandPanelZonesTests.Eventually(() => r1() == "2");
                    });
                    return true;
                });
            System.IO.File.Delete(bag);
            Assert.True(shown);
        }

        [Theory]
        [InlineData(typeof(ATS48PlusDtmKernel))]
        [InlineData(typeof(AtsBasicDtmKernel))]
        public void Monitoring_InConnectedMode_ReadsAChangingRegister(Type kernelType)
        {
            using (var drive = Drive("<Register address='3400' value='1' increment='1'/>"))
            {
                DtmWrapper kernel = DtmWithItsDrive(kernelType);
                Connected(kernel, drive);

                Assert.True(Eventually(() => DriveParameter(kernel, "HMIS").AsString() != "0"));
                string first = DriveParameter(kernel, "HMIS").AsString();
                Assert.True(Eventually(() => DriveParameter(kernel, "HMIS").AsString() != first));
                kernel.PrepareToReleaseCommunication();
                kernel.ReleaseCommunication();
            }
        }
    }
}
