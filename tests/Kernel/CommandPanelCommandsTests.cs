using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;
using ATS48PlusDtm.Kernel;
using CyberSecurityCodeSignVerifier;
using DeviceView;
using DeviceView.ControlPanel.ATVZones;
using Dtm.Tests.Parts;
using GUIDeviceLibrary.SafetyPopup;
using GUILibraryInterfaces.BaseClassContainer;
using TechnologicalKernel.Functions;
using Xunit;
using static Dtm.Tests.Kernel.CommandPanelZonesTests;

namespace Dtm.Tests.Kernel
{
    /// <summary>
    /// The command panel's commands, as a user gives them with the panel shown, online to the drive
    /// stand-in behind the signature check that the test sets: the activate zone takes the control
    /// of the drive, then Run and Stop reach the drive's command register (through the frame's start).
    /// </summary>
    [Collection("TechnoLayer.config.xml")]
    public sealed class CommandPanelCommandsTests : IDisposable
    {
        private const ushort CommandRegister = 9001;
        private const ushort StateRegister = 3400;

        private readonly global::Frame.Frame frame = new global::Frame.Frame();
        private readonly ATS48PlusDtmKernel kernel = new ATS48PlusDtmKernel();

        public CommandPanelCommandsTests()
        {
            CyberSecuritySignVerifier.AcceptedByTest = true;
        }

        public void Dispose()
        {
            CyberSecuritySignVerifier.AcceptedByTest = false;
        }

        /// <summary>The reply PDU of the drive to a Modbus request PDU of a client of its own.</summary>
        private static byte[] Modbus(DriveProcess drive, params byte[] pdu)
        {
            using (var client = new TcpClient("127.0.0.1", drive.Port))
            using (NetworkStream stream = client.GetStream())
            {
                byte[] request = new byte[] { 0, 1, 0, 0, 0, (byte)(pdu.Length + 1), 1 }.Concat(pdu).ToArray();
                stream.Write(request, 0, request.Length);
                var reply = new byte[260];
                int length = stream.Read(reply, 0, reply.Length);
                return reply.Skip(7).Take(length - 7).ToArray();
            }
        }

        private static int Register(DriveProcess drive, ushort address)
        {
            byte[] reply = Modbus(drive, 0x03, (byte)(address >> 8), (byte)address, 0, 1);
            return (reply[2] << 8) | reply[3];
        }

        private static Button Button(Control[] zones, string name)
        {
            return (Button)zones.SelectMany(zone => zone.Controls.Find(name, true)).Single();
        }

        /// <summary>A drive in the state RDY whose command register is 9001.</summary>
        private static DriveProcess Drive() => new DriveProcess("<Drive><Register address='3400' value='2'/><Command register='9001'/></Drive>");

        /// <summary>Clicks the activate zone's control switch.</summary>
        private static void ClickSwitch(Control[] zones)
        {
            Control controlSwitch = zones.SelectMany(zone => zone.Controls.Find("pbControlSwitch", true)).Single();
            typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(controlSwitch, new object[] { EventArgs.Empty });
        }

        /// <summary>The zones show the drive's state RDY and offer the control; the user takes it in the activate zone (its button or its switch), and Run is offered.</summary>
        private static void TakeControl(Control[] zones, bool bySwitch = false)
        {
            Control state = zones.OfType<ATVStateZone>().Single().Controls.Find("lblStatus", true).Single();
            Control activateZone = zones.OfType<ATVActivateZone>().Single();
            Assert.True(Eventually(() => state.Text == "RDY" && activateZone.Enabled), state.Text);

            if (bySwitch)
                ClickSwitch(zones);
            else
                Button(zones, "btnActive").PerformClick();
            Button run = Button(zones, "btnRun");
            Assert.True(Eventually(() => run.Enabled && run.Parent.Enabled));
        }

        /// <summary>
        /// Online to the drive before the device view shows the command panel (a host's order), takes
        /// the control in the activate zone and hands the zones and the drive to the check once Run is offered.
        /// </summary>
        private void WithControlTaken(Action<Control[], DriveProcess> check, bool bySwitch = false)
        {
            using (var drive = Drive())
            {
                WithZones(kernel, zones =>
                {
                    TakeControl(zones, bySwitch);
                    check(zones, drive);
                    kernel.PrepareToReleaseCommunication();
                    kernel.ReleaseCommunication();
                }, frame, () =>
                {
                    Assert.True(OnlineJobsTests.SetDevice(kernel, drive.Port));
                    Assert.True(frame.InvokeFunction(kernel, global::Frame.Frame.FindFunction(kernel, "Connect")));
                });
            }
        }

        /// <summary>
        /// The frame as a user runs it, with the drive.bag that its Edit topology saved: --device, --online connect and
        /// --function "Command panel". In the window the user takes the control, clicks Run, then Stop once the motor
        /// runs, and closes the window; the frame then releases the communication.
        /// </summary>
        [Fact]
        public void FramesCommandPanelOnline_WithControlTaken_RunAndStopWriteTheirCommandsToTheDrivesCommandRegister()
        {
            string bag = System.IO.Path.GetTempFileName();
            EditTopologyTests.SavedByTheFrame(typeof(ATS48PlusDtmKernel), bag);
            Exception failure = null;
            bool stopped = false;
            using (var drive = Drive())
            using (var user = new Timer { Interval = 100 })
            {
                user.Tick += (sender, e) =>
                {
                    HMIActiveX view = Application.OpenForms.Cast<Form>().SelectMany(form => form.Controls.OfType<HMIActiveX>()).FirstOrDefault(control => control.Screen is DeviceViewPanel);
                    ReferencedPanelContainer commandPanel = view == null ? null : DeviceViewTests.Area(view.Screen, DeviceViewPanel.CommandPanelId);
                    if (commandPanel?.Visible != true)
                        return;
                    user.Stop();
                    try
                    {
                        Control[] zones = Zones(commandPanel);
                        TakeControl(zones);
                        Button(zones, "btnRun").PerformClick();
                        Assert.True(Eventually(() => Register(drive, CommandRegister) == 1));

                        // The motor accelerates: the drive's state shows it, and Stop is offered.
                        Modbus(drive, 0x06, StateRegister >> 8, StateRegister & 0xFF, 0, 5);
                        Button stop = Button(zones, "btnStop");
                        Assert.True(Eventually(() => stop.Enabled));
                        stop.PerformClick();
                        stopped = Eventually(() => Register(drive, CommandRegister) == 0);
                    }
                    catch (Exception exception)
                    {
                        failure = exception;
                    }
                    view.FindForm().Close();
                };
                user.Start();

                Assert.Equal(0, OnlineJobsTests.Answering(() => global::Frame.Frame.Main(new[] { "ATS48PlusDtmKernel", "--seconds", "0", "--load", bag, "--device", "127.0.0.1:" + drive.Port, "--online", "connect", "--function", "Command panel" })));
            }
            System.IO.File.Delete(bag);
            if (failure != null)
                throw failure;
            Assert.True(stopped);
        }

        [Fact]
        public void Online_ReleasingTheControl_ConfirmedOnTheDisableScreen_DisablesTheRunZone()
        {
            WithControlTaken((zones, drive) =>
            {
                Control screen = null;
                ConversionDialogsTests.Answer(() => { Button(zones, "btnInactive").PerformClick(); return null; }, "buttonOk", panel => screen = panel);
                Assert.IsType<ControlPanelDisableDangerScreen>(screen);
                Assert.True(Eventually(() => !zones.OfType<ATVRunZone>().Single().Enabled));
            });
        }

        [Fact]
        public void Online_ReleasingTheControlBySwitch_CancelledOnTheDisableScreen_TheSwitchOffersTheReleaseAgain()
        {
            WithControlTaken((zones, drive) =>
            {
                for (int attempt = 0; attempt < 2; attempt++)
                {
                    Control screen = null;
                    ConversionDialogsTests.Answer(() => { ClickSwitch(zones); return null; }, "buttonCancel", panel => screen = panel);
                    Assert.IsType<ControlPanelDisableDangerScreen>(screen);
                }
                Assert.True(Button(zones, "btnRun").Enabled);
            }, bySwitch: true);
        }

        [Fact]
        public void Online_WithControlTaken_DisconnectIsRefusedWithTheCodesMessage()
        {
            WithControlTaken((zones, drive) =>
            {
                var titles = new HashSet<string>();

                Assert.False(OnlineJobsTests.Answering(() => frame.InvokeFunction(kernel, global::Frame.Frame.FindFunction(kernel, "Disconnect")), titles));

                Assert.Equal(new[] { "Disconnection refused" }, titles);
                Assert.True(Button(zones, "btnRun").Enabled);
            });
        }
    }
}
