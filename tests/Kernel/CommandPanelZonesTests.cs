using System;
using System.Linq;
using System.Windows.Forms;
using DeviceView;
using CyberSecurityCodeSignVerifier;
using DeviceView.ControlPanel.ATVZones;
using Dtm.Tests.Parts;
using GUIDeviceLibrary.SafetyPopup;
using GUILibraryInterfaces.BaseClassContainer;
using ParametersManager.Architecture;
using TechnologicalKernel.DtmCore;
using TechnologicalKernel.Functions;
using Xunit;

namespace Dtm.Tests.Kernel
{
    /// <summary>The zones of the device view's command panel, as the frame shows them with the kernel's drive.</summary>
    [Collection("TechnoLayer.config.xml")]
    public class CommandPanelZonesTests
    {
        /// <summary>Opens the device view (after goOnline, if given) with the command panel shown and hands its zones to the check.</summary>
        internal static void WithZones(DtmWrapper kernel, Action<Control[]> check, global::Frame.Frame frame = null, Action goOnline = null)
        {
            frame = frame ?? new global::Frame.Frame();
            FrameDataTests.DtmWithItsDrive(frame, kernel);
            goOnline?.Invoke();
            using (Form form = new Form())
            using (HMIActiveX control = frame.OpenFunction(kernel, "Device view"))
            {
                form.Controls.Add(control);
                form.Show();
                Assert.True(kernel.InvokeFunctionRequest("invoke-show", FrameScreenTests.FunctionCall(kernel, "Command panel")));
                ReferencedPanelContainer commandPanel = DeviceViewTests.Area(control.Screen, DeviceViewPanel.CommandPanelId);
                for (int wait = 0; wait < 100 && !commandPanel.Visible; wait++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }
                Assert.True(commandPanel.Visible);
                check(Zones(commandPanel));
            }
        }

        /// <summary>The zones of the device view's command panel area, from top to bottom.</summary>
        internal static Control[] Zones(ReferencedPanelContainer commandPanel) =>
            Assert.IsType<CommandPanel>(commandPanel.Controls.Cast<Control>().Single()).Controls.OfType<ReferencedPanelContainer>().Reverse().Select(zone => zone.Controls.Cast<Control>().Single()).ToArray();

        [Theory]
        [InlineData(typeof(ATS48PlusDtm.Kernel.ATS48PlusDtmKernel), new[] { typeof(ATVStateZone), typeof(ATVActivateZone), typeof(ATVRunZone) })]
        [InlineData(typeof(AtsBasicDtm.Kernel.AtsBasicDtmKernel), new[] { typeof(ATVStateZone) })]
        public void Offline_TheCommandPanelShowsItsZonesAndTheRunZonesCommandsAreDisabled(Type kernelType, Type[] zoneTypes)
        {
            WithZones((DtmWrapper)Activator.CreateInstance(kernelType), zones =>
            {
                Assert.Equal(zoneTypes, zones.Select(zone => zone.GetType()));
                Assert.All(zones.OfType<ATVActivateZone>(), activateZone => Assert.False(activateZone.Enabled));
                foreach (Control runZone in zones.OfType<ATVRunZone>())
                {
                    Assert.True(runZone.Visible);
                    Assert.False(runZone.Controls.Find("btnRun", true).Single().Enabled);
                    Assert.False(runZone.Controls.Find("btnStop", true).Single().Enabled);
                }
            });
        }

        [Fact]
        public void LocalStop_TheRunZoneShowsTheLocalStopWarningScreen()
        {
            DtmWrapper kernel = new ATS48PlusDtm.Kernel.ATS48PlusDtmKernel();
            WithZones(kernel, zones =>
            {
                // The drive's control panel status handler writes this state when the drive is stopped locally.
                var localStop = FrameStartTests.KernelOf(kernel).ElementsProvider.GetElement<ParametersManagerBrick>("ATS48Plus#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel")
                    .parameterManagerPort.GetAttribute("MDL#Environment|CFG#ATVCommandState|PRM#State_LocalStopActive|ATB#command.state");
                Control screen = null;
                ConversionDialogsTests.Answer(() => new object[] { localStop.ChangeFrom(this, true, true) }, "buttonOk", panel => screen = panel);

                Assert.Equal("The motor was stopped by a stop command on the drive itself.", Assert.IsType<LocalStopWarningScreen>(screen).StatementOfHazard);
            });
        }
    
        /// <summary>Whether the condition holds within ten seconds, the screen's events handled meanwhile.</summary>
        internal static bool Eventually(Func<bool> condition)
        {
            for (int wait = 0; wait < 200 && !condition(); wait++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            return condition();
        }

        [Theory]
        [InlineData(typeof(ATS48PlusDtm.Kernel.ATS48PlusDtmKernel), "ACC")]
        [InlineData(typeof(AtsBasicDtm.Kernel.AtsBasicDtmKernel), "ACC")]
        public void Online_TheStateZoneShowsTheDrivesStateReadFromItsRegister(Type kernelType, string state)
        {
            CyberSecuritySignVerifier.AcceptedByTest = true;
            try
            {
                using (var drive = new DriveProcess("<Drive><Register address='3400' value='5'/></Drive>"))
                {
                    var frame = new global::Frame.Frame();
                    var kernel = (DtmWrapper)Activator.CreateInstance(kernelType);
                    WithZones(kernel, zones =>
                    {
                        Assert.True(OnlineJobsTests.SetDevice(kernel, drive.Port));
                        Assert.True(frame.InvokeFunction(kernel, global::Frame.Frame.FindFunction(kernel, "Connect")));

                        Control label = zones.OfType<ATVStateZone>().Single().Controls.Find("lblStatus", true).Single();
                        Assert.True(Eventually(() => label.Text == state), label.Text);
                        kernel.PrepareToReleaseCommunication();
                        kernel.ReleaseCommunication();
                    }, frame);
                }
            }
            finally
            {
                CyberSecuritySignVerifier.AcceptedByTest = false;
            }
        }
    }
}
