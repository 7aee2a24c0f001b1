using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ATS48PlusDtm.Kernel;
using CyberSecurityCodeSignVerifier;
using Dtm.Tests.Parts;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.HMIControlForm;
using GUIManager.Architecture;
using RENLAVO.FM.Architecture;
using ParametersManager.Valorizations.Attributes;
using TechnologicalKernel.DtmCore;
using Xunit;
using static Dtm.Tests.Kernel.FrameStartTests;

namespace Dtm.Tests.Kernel
{
    /// <summary>The device functions the frame invokes that open a dialog of their own: Units, Save and Restore configuration, Parameter visibility mode.</summary>
    [Collection("TechnoLayer.config.xml")]
    public class DeviceFunctionDialogsTests
    {
        /// <summary>
        /// Invokes the function of that label through the frame and answers the dialogs it opens, in
        /// turn, on their own thread (each answer gets the dialog's panel); the frame's outcome.
        /// </summary>
        internal static bool Invoked(global::Frame.Frame frame, DtmWrapper kernel, string label, params Action<Control>[] answers)
        {
            Task<bool> invoked = Task.Run(() => frame.InvokeFunction(kernel, global::Frame.Frame.FindFunction(kernel, label)));
            var answered = new HashSet<Form>();
            int next = 0;
            while (!invoked.Wait(50))
            {
                DialogBoxForm form = Application.OpenForms.OfType<DialogBoxForm>().LastOrDefault(f => f.IsHandleCreated && f.Visible && !answered.Contains(f));
                if (form != null && next < answers.Length)
                {
                    answered.Add(form);
                    Action<Control> answer = answers[next++];
                    form.Invoke(new Action(() => answer(form.Panel)));
                }
            }
            Assert.Equal(answers.Length, next);
            return invoked.Result;
        }

        internal static void Click(Control panel, string button) => ((Button)panel.Controls.Find(button, true).Single()).PerformClick();

        [Fact]
        public void Units_ShowsTheTwoUnitParametersEachBesideItsLabel_AndOkWritesTheChosenUnitToTheModel()
        {
            global::Frame.Frame frame = new global::Frame.Frame();
            DtmWrapper kernel = FrameDataTests.DtmWithItsDrive(frame, new ATS48PlusDtmKernel());
            string[] shown = null;

            Assert.True(Invoked(frame, kernel, "Units", panel =>
            {
                ComboBox[] units = panel.Controls.Find("SUTP", true).Concat(panel.Controls.Find("SUCU", true)).Cast<ComboBox>().ToArray();
                shown = units.Select(unit => unit.Name + "=" + unit.SelectedItem).ToArray();
                // Each unit's label stands left of its list, in its row.
                foreach (ComboBox unit in units)
                {
                    Label label = unit.Parent.Controls.OfType<Label>().Single(l => l.Text == unit.Name);
                    Assert.True(label.Right <= unit.Left && label.Top < unit.Bottom && unit.Top < label.Bottom, unit.Name + ": " + label.Bounds + " beside " + unit.Bounds);
                }
                units[0].SelectedItem = "°F";
                Click(panel, "buttonOK");
            }));

            Assert.Equal(new[] { "SUTP=°C", "SUCU=EUR" }, shown);
            Assert.Equal("DEGF", DriveParameter(kernel, "SUTP").AsString());
            Assert.Equal("EUR", DriveParameter(kernel, "SUCU").AsString());
        }

        [Fact]
        public void ParameterVisibilityMode_SwitchesTheModeAndTheParametersTabFollowsIt()
        {
            global::Frame.Frame frame = new global::Frame.Frame();
            DtmWrapper kernel = FrameDataTests.DtmWithItsDrive(frame, new AtsBasicDtm.Kernel.AtsBasicDtmKernel());
            IAttribute mode = EnvironmentAttribute(kernel, "CFG#States|CFG#AdditionnalStates|CFG#ParameterVisibilityState|ATB#ParameterVisibilityModeOn");
            using (Form form = new Form())
            using (PanelContainer parameters = KernelOf(kernel).ElementsProvider.GetElements<GUIManagerBrick>().Single().CreatePanel("OperateSettings"))
            {
                parameters.BuildLayout("OperateSettings");
                form.Controls.Add(parameters);
                form.Show();
                // The engine hides VGP: it shows only while the mode is on.
                foreach (bool on in new[] { false, true, false })
                {
                    if (on != mode.AsBoolean())
                        Assert.True(frame.InvokeFunction(kernel, global::Frame.Frame.FindFunction(kernel, "Parameter visibility mode")));
                    Control vgp = parameters.Controls.Find("Setting_VGP", true).Single();
                    for (int wait = 0; wait < 100 && vgp.Visible != on; wait++)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(50);
                    }
                    Assert.Equal(on, mode.AsBoolean());
                    Assert.Equal(on, vgp.Visible);
                }
            }
        }

        /// <summary>The AtsBasic DTM started by the frame with its drive, online in connected mode with the drive stand-in of these registers.</summary>
        private static DtmWrapper OnlineAtsBasic(global::Frame.Frame frame, DriveProcess drive)
        {
            DtmWrapper kernel = FrameDataTests.DtmWithItsDrive(frame, new AtsBasicDtm.Kernel.AtsBasicDtmKernel());
            Assert.False(frame.InvokeFunction(kernel, global::Frame.Frame.FindFunction(kernel, "Save configuration")));
            Assert.False(frame.InvokeFunction(kernel, global::Frame.Frame.FindFunction(kernel, "Restore configuration")));
            Assert.True(OnlineJobsTests.SetDevice(kernel, drive.Port));
            Assert.True(frame.InvokeFunction(kernel, global::Frame.Frame.FindFunction(kernel, "Connect")));
            return kernel;
        }

        /// <summary>The drive stand-in in a state that lets the DTM go online, with R1 (3201), its configuration save (SCS, 8001) and its factory settings mode (CGTY, 8003).</summary>
        private static DriveProcess Drive(int factorySettingsMode) =>
            new DriveProcess("<Drive><Object id='257' hex='0000000000000000'/><Register address='3201' value='0'/><Register address='8001' value='0'/><Register address='8003' value='" + factorySettingsMode + "'/></Drive>");

        [Fact]
        public void SaveAndRestoreConfiguration_OfflineAreRefused_OnlineOpenTheirScreens_ACancelledOneChangingNothing_SaveHasTheDriveSaveIt_AndRestoreInALaterRunOfTheSavedBagWritesTheSavedValueToTheDrive_ItsExportPacksTheSavedConfiguration()
        {
            CyberSecuritySignVerifier.AcceptedByTest = true;
            string bag = System.IO.Path.GetTempFileName(), package = bag + ".cfg";
            try
            {
                using (DriveProcess drive = Drive(0))
                {
                    global::Frame.Frame frame = new global::Frame.Frame();
                    DtmWrapper kernel = OnlineAtsBasic(frame, drive);
                    IAttribute saved = EnvironmentAttribute(kernel, "CFG#States|CFG#DeviceStates|PRM#CusConf2Value|ATB#value");
                    Assert.True(DriveParameter(kernel, "R1").ChangeFromString(this, "2", true));
                    Action<Control> second = panel => ((ListBox)panel.Controls.Find("configurations", true).Single()).SelectedIndex = 1;
                    Assert.False(Invoked(frame, kernel, "Save configuration", panel => { second(panel); Click(panel, "buttonCancel"); }));
                    Assert.False(saved.AsBoolean());
                    Assert.Equal(0, OnlineJobsTests.ReadRegister(drive, 8001));
                    Assert.True(Invoked(frame, kernel, "Save configuration", panel => { second(panel); Click(panel, "buttonOK"); }));
                    Assert.True(saved.AsBoolean());
                    Assert.Equal(3, OnlineJobsTests.ReadRegister(drive, 8001));

                    Assert.True(DriveParameter(kernel, "R1").ChangeFromString(this, "1", true));
                    Assert.False(Invoked(frame, kernel, "Restore configuration", panel => { second(panel); Click(panel, "buttonCancel"); }));
                    Assert.Equal("1", DriveParameter(kernel, "R1").AsString());
                    Assert.NotEqual(2, OnlineJobsTests.ReadRegister(drive, 3201));
                    kernel.PrepareToReleaseCommunication();
                    kernel.ReleaseCommunication();
                    global::Frame.Frame.SaveDtm(kernel).SaveTo(bag);

                    // A later run of the frame, as a user runs it: --load of the bag, online; Restore configuration of the second
                    // configuration, OK, then the user closes the window (after a minute without the dialog, too).
                    bool chosen = false;
                    var waited = System.Diagnostics.Stopwatch.StartNew();
                    using (var user = new Timer { Interval = 100 })
                    {
                        user.Tick += (sender, e) =>
                        {
                            if ((!chosen && waited.Elapsed.TotalMinutes < 1) || Application.OpenForms.OfType<DialogBoxForm>().Any(form => form.Visible))
                                return;
                            user.Stop();
                            Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Controls.OfType<TechnologicalKernel.Functions.HMIActiveX>().Any())?.Close();
                        };
                        user.Start();
                        Assert.Equal(0, OnlineJobsTests.Answering(() => global::Frame.Frame.Main(new[] { "AtsBasicDtmKernel", "--seconds", "0", "--load", bag, "--device", "127.0.0.1:" + drive.Port, "--online", "connect", "--function", "Restore configuration" }),
                            null, panel => { if (panel.Controls.Find("configurations", true).Any()) { second(panel); chosen = true; } }));
                    }
                    Assert.Equal(2, OnlineJobsTests.ReadRegister(drive, 3201));

                    // The DTM loaded from the bag knows the configuration saved: its Export packs it.
                    DtmWrapper loaded = new AtsBasicDtm.Kernel.AtsBasicDtmKernel();
                    Assert.NotNull(frame.LoadDtm(loaded, global::Frame.FilePropertyBag.LoadFrom(bag)));
                    Assert.True(ConfigurationPackageTests.Invoke(frame, loaded, "Export", package));
                    Assert.Contains("/Custom/Conf2/Consistent.log", ConfigurationPackageTests.Package(package).Keys);
                }
            }
            finally
            {
                CyberSecuritySignVerifier.AcceptedByTest = false;
                System.IO.File.Delete(bag);
                System.IO.File.Delete(package);
            }
        }

        [Fact]
        public void SaveAndRestoreConfiguration_WhileTheDriveIsInAFactorySettingsMode_OnlyTellSoInTheConfirmationBox()
        {
            CyberSecuritySignVerifier.AcceptedByTest = true;
            try
            {
                using (DriveProcess drive = Drive(10))
                {
                    global::Frame.Frame frame = new global::Frame.Frame();
                    DtmWrapper kernel = OnlineAtsBasic(frame, drive);
                    foreach (string function in new[] { "Save configuration", "Restore configuration" })
                    {
                        string shown = null;
                        Assert.False(Invoked(frame, kernel, function, panel => { shown = panel.Controls.Find("message", true).Single().Text; Click(panel, "buttonOk"); }));
                        Assert.Equal(new System.Resources.ResourceManager("CommonDtmFunctions.Properties.Resource", typeof(CommonDtmFunctions.SaveRestoreConfig.SaveConfigurationService).Assembly)
                            .GetString(function == "Save configuration" ? "LBL_SAVE_CONFIG_FAIL_CURRENT_ST" : "LBL_RESTORE_CONFIG_FAIL"), shown);
                    }
                    kernel.PrepareToReleaseCommunication();
                    kernel.ReleaseCommunication();
                }
            }
            finally
            {
                CyberSecuritySignVerifier.AcceptedByTest = false;
            }
        }
    }
}
