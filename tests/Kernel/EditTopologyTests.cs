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
            using (HMIActiveX deviceView = frame.OpenFunction(kernel, "Device view"))
            {
                form.Controls.Add(deviceView);
                form.Show();
                EditTopology(deviceView, Step(panel => reference = Choose(panel, reference), "psButtonOK"));
            }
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
            var timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                Control panel = Application.OpenForms.OfType<DialogBoxForm>().Select(f => (Control)f.Panel).LastOrDefault();
                if (panel == null || next == steps.Length || !steps[next].Item1.IsInstanceOfType(panel))
                    return;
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
            using (timer)
            {
                timer.Start();
                Button edit = (Button)TopologyTab(deviceView).Controls.Find("editTopologyButton", true).Single();
                edit.PerformClick();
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

        [Theory]
        [InlineData(typeof(ATS48PlusDtm.Kernel.ATS48PlusDtmKernel))]
        [InlineData(typeof(AtsBasicDtm.Kernel.AtsBasicDtmKernel))]
        public void EditTopology_ChoosingAReferenceAndOk_ClosesTheDialogAndLoadsTheDrive(Type kernelType)
        {
            global::Frame.Frame frame = new global::Frame.Frame();
            DtmWrapper kernel = (DtmWrapper)Activator.CreateInstance(kernelType);
            Assert.NotNull(frame.StartDtm(kernel));
            Assert.Null(DriveParameters(kernel));

            string reference = ChooseDrive(frame, kernel);

            Assert.NotNull(DriveParameters(kernel));
            Assert.Equal(reference, KernelOf(kernel).ElementsProvider.GetElement<ParametersManagerBrick>(KernelOf(kernel).DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel")
                .parameterManagerPort.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Reference").AsString());
        }
    }
}
