using System;
using System.Linq;
using System.Windows.Forms;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.HMIControlForm;
using HMIDeviceLibrary.TopologyPanel;
using ParametersManager.Architecture;
using RENLAVO.SysDev.Architecture;
using TechnologicalKernel.DtmCore;
using TechnologicalKernel.Functions;
using Xunit;
using static Dtm.Tests.Kernel.FrameStartTests;

namespace Dtm.Tests.Kernel
{
    /// <summary>The drive chosen as a user chooses it: the device view's Edit topology, a reference of the dialog's list and OK.</summary>
    [Collection("TechnoLayer.config.xml")]
    public class EditTopologyTests
    {
        /// <summary>
        /// Opens the device view of the started kernel through the frame, clicks Edit topology on
        /// its topology tab, chooses the reference (the first of the list when null) and clicks OK;
        /// returns the reference chosen. Other tests use it to have a drive chosen.
        /// </summary>
        public static string ChooseDrive(global::Frame.Frame frame, DtmWrapper kernel, string reference = null)
        {
            using (Form form = new Form())
            using (HMIActiveX deviceView = ShownDeviceView(frame, kernel, form))
                EditTopology(deviceView, Step(panel => reference = Choose(panel, reference), "psButtonOK"));
            return reference;
        }

        /// <summary>A step of a dialog's answer: when the topmost dialog shows a panel of that type, the action, then a click on the panel's button of that name.</summary>
        internal static Tuple<Type, Action<Control>> Step(Action<TopologyHMIPanel> action, string button) => Step<TopologyHMIPanel>(action, button);

        internal static Tuple<Type, Action<Control>> Step<TPanel>(Action<TPanel> action, string button) where TPanel : Control =>
            Tuple.Create<Type, Action<Control>>(typeof(TPanel), panel =>
            {
                action((TPanel)panel);
                ((Button)panel.Controls.Find(button, true).Single()).PerformClick();
            });

        /// <summary>Clicks the device view's Edit topology and answers the dialogs it opens, step by step; fails when a step found no dialog.</summary>
        internal static void EditTopology(HMIActiveX deviceView, params Tuple<Type, Action<Control>>[] steps)
        {
            int next = 0;
            Exception failure = null;
            var timers = new System.Collections.Generic.List<Timer>();
            // A timer does not tick while its handler runs: a step that opens a dialog is answered by the next timer.
            Action arm = null;
            arm = () =>
            {
                var timer = new Timer { Interval = 50 };
                timers.Add(timer);
                timer.Tick += (sender, e) =>
                {
                    Control panel = Application.OpenForms.OfType<DialogBoxForm>().Select(f => (Control)f.Panel).LastOrDefault();
                    if (panel == null || next == steps.Length || !steps[next].Item1.IsInstanceOfType(panel))
                        return;
                    timer.Stop();
                    arm();
                    try
                    {
                        steps[next++].Item2(panel);
                    }
                    catch (Exception exception)
                    {
                        failure = failure ?? exception;
                        panel.FindForm().Close();
                    }
                };
                timer.Start();
            };
            arm();
            try
            {
                ((Button)TopologyTab(deviceView).Controls.Find("editTopologyButton", true).Single()).PerformClick();
            }
            finally
            {
                timers.ForEach(timer => timer.Dispose());
            }
            if (failure != null)
                throw failure;
            Assert.Equal(steps.Length, next);
        }

        private static PanelContainer TopologyTab(HMIActiveX deviceView)
        {
            TabControl tabs = deviceView.Screen.Controls.Find("TopologyTabPage", true).OfType<TabPage>().Single().Parent as TabControl;
            tabs.SelectedTab = tabs.TabPages["TopologyTabPage"];
            return (PanelContainer)tabs.SelectedTab.Controls[0].Controls.Cast<Control>().Single();
        }

        /// <summary>Selects the reference (the first when null) in the dialog's list, as a user clicks it.</summary>
        private static string Choose(TopologyHMIPanel panel, string reference)
        {
            ListBox references = (ListBox)panel.Controls.Find("referenceListBox", true).Single();
            reference = reference ?? references.Items.Cast<object>().First().ToString();
            references.SelectedItem = reference;
            return reference;
        }

        private static ParametersManagerBrick DriveParameters(DtmWrapper kernel) =>
            KernelOf(kernel).ElementsProvider.GetElement<ParametersManagerBrick>(KernelOf(kernel).DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel");

        private static string EditedReference(DtmWrapper kernel) =>
            KernelOf(kernel).ElementsProvider.GetElement<ParametersManagerBrick>(KernelOf(kernel).DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel")
                .parameterManagerPort.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Reference").AsString();

        /// <summary>The device view the frame opens, shown in the form, which it fills as in the frame's window.</summary>
        internal static HMIActiveX ShownDeviceView(global::Frame.Frame frame, DtmWrapper kernel, Form form)
        {
            HMIActiveX deviceView = frame.OpenFunction(kernel, "Device view");
            deviceView.Dock = DockStyle.Fill;
            form.Controls.Add(deviceView);
            form.Show();
            return deviceView;
        }

        [Theory]
        [InlineData(typeof(ATS48PlusDtm.Kernel.ATS48PlusDtmKernel))]
        [InlineData(typeof(AtsBasicDtm.Kernel.AtsBasicDtmKernel))]
        public void EditTopology_Cancel_ClosesTheDialogAndChangesNothing(Type kernelType)
        {
            global::Frame.Frame frame = new global::Frame.Frame();
            DtmWrapper kernel = Started(frame, kernelType);

            using (Form form = new Form())
            using (HMIActiveX deviceView = ShownDeviceView(frame, kernel, form))
                EditTopology(deviceView, Step(panel => Choose(panel, null), "psButtonCancel"));

            Assert.Null(DriveParameters(kernel));
            Assert.Equal(string.Empty, EditedReference(kernel));
            Assert.False(KernelOf(kernel).ElementsProvider.GetElement<SystemDeviceBrick>(KernelOf(kernel).DomainId + "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice").TopologyCreated);
        }

        [Theory]
        [InlineData(typeof(ATS48PlusDtm.Kernel.ATS48PlusDtmKernel))]
        [InlineData(typeof(AtsBasicDtm.Kernel.AtsBasicDtmKernel))]
        public void EditTopology_ReferenceAndOk_LoadTheDriveThatTheParametersTabOpenedBeforeListsAndEdits_AValueTypedInRangeKept_OutOfRangeOrLettersNot(Type kernelType)
        {
            global::Frame.Frame frame = new global::Frame.Frame();
            DtmWrapper kernel = Started(frame, kernelType);
            string export = System.IO.Path.GetTempFileName();
            try
            {
                using (Form form = new Form { Width = 800, Height = 600 })
                using (HMIActiveX deviceView = ShownDeviceView(frame, kernel, form))
                {
                    TabControl tabs = (TabControl)TopologyTab(deviceView).Parent.Parent.Parent;
                    tabs.SelectedTab = tabs.TabPages["ParametersListTabPage"];
                    Assert.Empty(tabs.SelectedTab.Controls.Find("flowLayoutPanel1", true).Single().Controls);

                    Assert.Null(DriveParameters(kernel));
                    string reference = null;
                    EditTopology(deviceView, Step(panel => reference = Choose(panel, null), "psButtonOK"));
                    Assert.NotNull(DriveParameters(kernel));
                    Assert.Equal(reference, EditedReference(kernel));

                    tabs.SelectedTab = tabs.TabPages["ParametersListTabPage"];
                    Control[] parameters = tabs.SelectedTab.Controls.Find("flowLayoutPanel1", true).Single().Controls.Cast<Control>().ToArray();
                    Assert.NotEmpty(parameters);
                    // One row a line, so that scrolled sideways no editor stands beside another row's code.
                    Assert.Single(parameters.Where(parameter => parameter.Visible).Select(parameter => parameter.Left).Distinct());

                    // HMIS takes 0 to 11 in the drive's engine; clicking the next row's editor validates what was typed.
                    foreach (string typed in new[] { "5", "50", "abc" })
                    {
                        Control editor = Click(tabs.SelectedTab, "Setting_HMIS");
                        editor.Text = typed;
                        Click(tabs.SelectedTab, "Setting_SCAL");
                        Assert.Equal("5", editor.Text);
                    }
                    Assert.True(global::Frame.Frame.ExportFile(kernel, export));
                    string exported = System.IO.File.ReadAllText(export);
                    Assert.All(parameters, parameter => Assert.Contains(parameter.Name.Substring("Setting_".Length), exported));
                    Assert.Contains("PRM#HMIS|ATB#Value\" value=\"5\"", exported);
                }
            }
            finally
            {
                System.IO.File.Delete(export);
            }
        }

        /// <summary>
        /// The frame's Edit topology with --save: the user chooses a reference, clicks OK and closes the window; the
        /// bag the frame saved starts a DTM (--load) with that drive, whose documentation names the reference.
        /// </summary>
        [Theory]
        [InlineData(typeof(ATS48PlusDtm.Kernel.ATS48PlusDtmKernel))]
        [InlineData(typeof(AtsBasicDtm.Kernel.AtsBasicDtmKernel))]
        public void FramesEditTopologyWithSave_ReferenceAndOk_SavesTheDriveAndItsReference(Type kernelType)
        {
            string bag = System.IO.Path.GetTempFileName(), documentation = System.IO.Path.GetTempFileName();
            string reference = SavedByTheFrame(kernelType, bag);

            DtmWrapper loaded = (DtmWrapper)Activator.CreateInstance(kernelType);
            Assert.NotNull(new global::Frame.Frame().LoadDtm(loaded, global::Frame.FilePropertyBag.LoadFrom(bag)));
            Assert.NotNull(DriveParameters(loaded));
            Assert.True(global::Frame.Frame.WriteDocumentation(loaded, documentation));
            Assert.Contains("value=\"" + reference + "\"", System.IO.File.ReadAllText(documentation));
            System.IO.File.Delete(bag);
            System.IO.File.Delete(documentation);
        }

        /// <summary>The frame run with --function "Edit topology" --save to the bag, as the README makes drive.bag: the user chooses the first reference, clicks OK and closes the window; returns the reference.</summary>
        internal static string SavedByTheFrame(Type kernelType, string bag)
        {
            string reference = null;
            RunTheFrame<TopologyHMIPanel>(new[] { kernelType.Name, "--seconds", "0", "--function", "Edit topology", "--save", bag }, control => Step(p => reference = Choose(p, null), "psButtonOK").Item2(control.Screen));
            return reference;
        }

        /// <summary>Runs the frame's Main with the arguments; once a window shows a control whose screen is of that type, the user acts on that control and closes the window.</summary>
        internal static void RunTheFrame<TScreen>(string[] args, Action<HMIActiveX> user)
        {
            Exception failure = null;
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    HMIActiveX control = Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.OfType<HMIActiveX>()).FirstOrDefault(c => c.Screen is TScreen);
                    if (control == null)
                        return;
                    timer.Stop();
                    Form window = control.FindForm();
                    try
                    {
                        user(control);
                    }
                    catch (Exception exception)
                    {
                        failure = exception;
                    }
                    if (!window.IsDisposed)
                        window.Close();
                };
                timer.Start();
                Assert.Equal(0, global::Frame.Frame.Main(args));
            }
            if (failure != null)
                throw failure;
        }

        /// <summary>
        /// The frame started with --load of the bag its Edit topology saved shows the drive as the run that chose it: the
        /// device view's Monitoring tab lists the drive group's codes with their values, and Edit topology shows the reference as the current one.
        /// </summary>
        [Theory]
        [InlineData(typeof(ATS48PlusDtm.Kernel.ATS48PlusDtmKernel), "STT R1 R2 R3 AO1 AI1A DO1 DO2 DLTS TH1V")]
        [InlineData(typeof(AtsBasicDtm.Kernel.AtsBasicDtmKernel), "STT R1 R2 DO1 DO2")]
        public void FramesLoad_OfTheBagItsEditTopologySaved_MonitoringTabListsTheDrivesGroup_EditTopologyShowsTheCurrentReference(Type kernelType, string codes)
        {
            string bag = System.IO.Path.GetTempFileName();
            string reference = SavedByTheFrame(kernelType, bag), shown = null;
            string[][] rows = null;

            RunTheFrame<DeviceView.DeviceViewPanel>(new[] { kernelType.Name, "--seconds", "0", "--load", bag }, view =>
            {
                TabControl tabs = DeviceViewTests.Tabs(view.Screen);
                tabs.SelectedTab = tabs.TabPages["MonitoringTabPage"];
                rows = ((DataGridView)tabs.SelectedTab.Controls.Find("dataGridView1", true).Single()).Rows.Cast<DataGridViewRow>()
                    .Select(row => new[] { (string)row.Cells[0].Value, (string)row.Cells["CurrentValue"].Value }).ToArray();
                EditTopology(view, Step(panel => shown = panel.Controls.Find("lblReferenceHighlight", true).Single().Text, "psButtonCancel"));
            });

            System.IO.File.Delete(bag);
            Assert.Equal(codes.Split(' '), rows.Select(row => row[0]));
            Assert.All(rows, row => Assert.Matches("^ *-?[0-9]", row[1]));
            Assert.Equal(reference, shown);
        }

        /// <summary>
        /// AtsBasic, from the bag the frame's Edit topology saved: the user types AGS 7 in the Parameters tab and the frame saves;
        /// started from that bag, the frame's Factory settings, OK, gives AGS its default in the bag the frame saves then.
        /// </summary>
        [Fact]
        public void FramesFactorySettings_OnTheDtmLoadedFromItsBag_ReturnsASavedAgsToItsDefault()
        {
            string bag = System.IO.Path.GetTempFileName();
            SavedByTheFrame(typeof(AtsBasicDtm.Kernel.AtsBasicDtmKernel), bag);
            RunTheFrame<DeviceView.DeviceViewPanel>(new[] { "AtsBasicDtmKernel", "--seconds", "0", "--load", bag, "--save", bag }, view =>
            {
                TabControl tabs = DeviceViewTests.Tabs(view.Screen);
                tabs.SelectedTab = tabs.TabPages["ParametersListTabPage"];
                Click(tabs.SelectedTab, "Setting_AGS").Text = "7";
                Click(tabs.SelectedTab, "Setting_SCAL");
            });
            Func<string> savedAgs = () =>
            {
                DtmWrapper loaded = new AtsBasicDtm.Kernel.AtsBasicDtmKernel();
                Assert.NotNull(new global::Frame.Frame().LoadDtm(loaded, global::Frame.FilePropertyBag.LoadFrom(bag)));
                return DriveParameter(loaded, "AGS").AsString();
            };
            Assert.Equal("7", savedAgs());

            RunTheFrame<AtsBasicDrivePanels.FactorySetting.FactorySettingsBasicMainPanel>(new[] { "AtsBasicDtmKernel", "--seconds", "0", "--load", bag, "--function", "Factory settings", "--save", bag },
                control => DeviceFunctionDialogsTests.Click(control.Screen, "buttonOK"));

            Assert.Equal("0", savedAgs());
            System.IO.File.Delete(bag);
        }

        [Theory]
        [InlineData(typeof(ATS48PlusDtm.Kernel.ATS48PlusDtmKernel), "STT R1 R2 R3 AO1 AI1A DO1 DO2 DLTS TH1V")]
        [InlineData(typeof(AtsBasicDtm.Kernel.AtsBasicDtmKernel), "STT R1 R2 DO1 DO2")]
        public void ChosenDrive_MonitoringTabOpenedBefore_ListsTheMonitoredParametersOfTheDrivesGroupWithTheirValues(Type kernelType, string codes)
        {
            global::Frame.Frame frame = new global::Frame.Frame();
            DtmWrapper kernel = Started(frame, kernelType);
            using (Form form = new Form())
            using (HMIActiveX deviceView = ShownDeviceView(frame, kernel, form))
            {
                TabControl tabs = (TabControl)TopologyTab(deviceView).Parent.Parent.Parent;
                tabs.SelectedTab = tabs.TabPages["MonitoringTabPage"];

                EditTopology(deviceView, Step(panel => Choose(panel, null), "psButtonOK"));

                tabs.SelectedTab = tabs.TabPages["MonitoringTabPage"];
                DataGridView rows = (DataGridView)tabs.SelectedTab.Controls.Find("dataGridView1", true).Single();
                Assert.Equal(codes.Split(' '), rows.Rows.Cast<DataGridViewRow>().Select(row => (string)row.Cells[0].Value));
                Assert.All(rows.Rows.Cast<DataGridViewRow>(), row => Assert.Equal(
                    DriveParameters(kernel).parameterManagerPort.GetAttribute("MDL#DeviceParameters|CFG#RAM|PRM#" + row.Cells[0].Value + "|ATB#Value").AsString(),
                    ((string)row.Cells["CurrentValue"].Value).Trim()));
            }
        }

        /// <summary>Clicks the middle of the value editor of a parameter's row, as a user sees it on the page; returns the control the click focused.</summary>
        private static Control Click(Control page, string parameter)
        {
            Control row = page.Controls.Find(parameter, true).Single();
            Control editor = row.Controls[0].Controls.Cast<Control>().Last();
            System.Drawing.Point point = editor.PointToScreen(new System.Drawing.Point(editor.Width / 2, editor.Height / 2));
            Control clicked = page;
            for (Control child; (child = clicked.GetChildAtPoint(clicked.PointToClient(point), GetChildAtPointSkip.Invisible)) != null;)
                clicked = child;
            clicked.Focus();
            Application.DoEvents();
            return clicked;
        }

        [Fact]
        public void EditTopology_DriveWhoseEngineFileChanged_IsRefusedByTheInterpretersChecksum()
        {
            string engine = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(DtmWrapper).Assembly.Location), "ATS_GP.dll");
            System.IO.File.Copy(engine, engine + ".testbackup", true);
            var shown = new System.Collections.Generic.List<string>();
            var closer = new Timer { Interval = 50 };
            closer.Tick += (sender, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    shown.Add(box.Text);
                    box.Close();
                }
            };
            try
            {
                System.IO.File.AppendAllText(engine, " ");
                global::Frame.Frame frame = new global::Frame.Frame();
                DtmWrapper kernel = Started(frame, typeof(AtsBasicDtm.Kernel.AtsBasicDtmKernel));
                closer.Start();

                ChooseDrive(frame, kernel);

                Assert.Equal(new[] { "Invalid File" }, shown);
            }
            finally
            {
                closer.Dispose();
                System.IO.File.Copy(engine + ".testbackup", engine, true);
                System.IO.File.Delete(engine + ".testbackup");
            }
        }

        [Fact]
        public void EditTopology_AnotherReferenceWhoseFactorySettingTheUserDeclines_KeepsTheDialogOpenAndTheDrive()
        {
            global::Frame.Frame frame = new global::Frame.Frame();
            DtmWrapper kernel = Started(frame, typeof(AtsBasicDtm.Kernel.AtsBasicDtmKernel));
            string first = ChooseDrive(frame, kernel, "ATS430D17S6");
            bool stillOpen = false;

            // ValidateDialog asks whether the new reference may reset the drive's settings; declined, OK does nothing.
            using (Form form = new Form())
            using (HMIActiveX deviceView = ShownDeviceView(frame, kernel, form))
                EditTopology(deviceView, Step(panel => Choose(panel, "ATS430D32S6"), "psButtonOK"),
                    Step<GUIDeviceLibrary.SafetyPopup.GenericSafetyDialogBox>(dialog => { }, "buttonCancel"),
                    Step(panel => stillOpen = panel.Visible, "psButtonCancel"));

            Assert.True(stillOpen);
            Assert.Equal(first, EditedReference(kernel));
            Assert.NotNull(DriveParameters(kernel));
        }
    }
}
