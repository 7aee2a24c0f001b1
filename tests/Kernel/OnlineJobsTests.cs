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

        /// <summary>Runs the call while the user acknowledges each dialog it opens (OK).</summary>
        internal static T Answering<T>(Func<T> call)
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                foreach (DialogBoxForm form in Application.OpenForms.OfType<DialogBoxForm>().ToArray())
                {
                    ((Button)form.Panel.Controls.Find("buttonOk", true).Single()).PerformClick();
                }
            };
            timer.Start();
            using (timer)
                return call();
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

        /// <summary>Whether the condition holds within ten seconds (the connected mode's services end on their own thread).</summary>
        private static bool Eventually(Func<bool> condition)
        {
            for (int wait = 0; wait < 200 && !condition(); wait++)
            {
                System.Threading.Thread.Sleep(50);
            }
            return condition();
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
            using (var drive = new DriveProcess("<Drive><Register address='3100' value='150'/></Drive>"))
            {
                DtmWrapper kernel = DtmWithItsDrive(kernelType);
                Assert.True(SetDevice(kernel, drive.Port));

                Assert.True(frame.InvokeFunction(kernel, global::Frame.Frame.FindFunction(kernel, "Connect")));

                Assert.Equal("1", ConnexionStatus(kernel));
                Assert.Equal("SYNCING", Environment(kernel, "PRM#DtmSynchronized|ATB#value").AsString());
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
            using (var drive = new DriveProcess("<Drive><Register address='3100' value='150'/></Drive>"))
            {
                DtmWrapper kernel = DtmWithItsDrive(kernelType);

                Assert.True(Answering(() => frame.RunOnline(kernel, Device(drive, "connect"))));

                Assert.True(Eventually(() => !KernelOf(kernel).ServicesManager.IsRunning("StatesSynchro") && ConnexionStatus(kernel) == "0"));
                Assert.Equal("NOCON", Environment(kernel, "PRM#DtmSynchronized|ATB#value").AsString());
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
    }
}
