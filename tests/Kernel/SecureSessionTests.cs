using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GUILibraryInterfaces.HMIControlForm;
using ArchitectureLayer.Kernel;
using ArchitectureLayer.SecureCommunication;
using ATS48PlusDtm.Kernel;
using AtsBasicDtm.Kernel;
using CyberSecurityCodeSignVerifier;
using DriveTransportServices.DriveTransportTypes;
using Dtm.Tests.Parts;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using TechnologicalKernel.DtmCore;
using Xunit;
using static Dtm.Tests.Kernel.FrameStartTests;

namespace Dtm.Tests.Kernel
{
    /// <summary>
    /// The secure session of 053's secure connection service, 058's requests and 120's security
    /// manager with the drive stand-in, behind the signature check (the verifier member set by
    /// the test): the kernel is online on the frame's channel to the drive, which requires a
    /// secured session for its parameters when its channel policy is enabled.
    /// </summary>
    public class SecureSessionTests
    {
        private const string Password = "Adm1n!pass";
        private const string SecuredDrive = "<Drive><Register address='3100' value='150'/>"
            + "<Security enabled='1' withPassword='0x3E' passwordRules='000000000008'><Channel uid='1' slot='1' model='ATS48P' protocol='ModbusTCP'/>"
            + "<User login='ADMIN' password='" + Password + "' role='255'/></Security></Drive>";

        /// <summary>A kernel (ATS48Plus unless given) started by the frame, on the frame's channel to a drive stand-in.</summary>
        private sealed class OnlineKernel : IDisposable
        {
            private readonly DriveProcess drive;

            /// <summary>
            /// With passwords, the frame takes the kernel online behind the signature check: the user
            /// acknowledges the first activation popup and answers each CAL login dialog with the
            /// next password.
            /// </summary>
            public OnlineKernel(string configuration, Type kernelType = null, params string[] passwords)
            {
                drive = new DriveProcess(configuration);
                Dtm = FrameDataTests.DtmWithItsDrive(Frame, (DtmWrapper)Activator.CreateInstance(kernelType ?? typeof(ATS48PlusDtmKernel)));
                Kernel = KernelOf(Dtm);
                Protocols = Kernel.ElementsProvider.GetElement<ProtocolsManagerBrick>(Kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ProtocolsManager").protocolsManagerPort;
                if (passwords.Length == 0)
                    Dtm.SetCommunication(new global::Frame.FrameCommunication("127.0.0.1", drive.Port));
                else
                    Assert.True(Connect(new[] { Tuple.Create<string, Action<Control>>("buttonOk", null) }.Concat(LoginAnswers(passwords)).ToArray()));
            }

            /// <summary>The frame's channel set to the drive (which connects), behind the signature check, while the user answers the dialogs.</summary>
            public bool Connect(params Tuple<string, Action<Control>>[] answers)
            {
                return Behind(() => (bool)AnswerInTurn(() => new object[] { Dtm.SetCommunication(new global::Frame.FrameCommunication("127.0.0.1", drive.Port)) }, answers)[0]);
            }

            /// <summary>The frame releases its channel (the DTS disconnect), behind the signature check.</summary>
            public void Release()
            {
                Behind(() =>
                {
                    Dtm.PrepareToReleaseCommunication();
                    return Dtm.ReleaseCommunication();
                });
            }

            public global::Frame.Frame Frame { get; } = new global::Frame.Frame();

            public DtmWrapper Dtm { get; }

            public ArchitectureKernel Kernel { get; }

            public IProtocolsManagerPort Protocols { get; }

            /// <summary>The drive's parameter 3100 read with DTS; null when the drive refuses it.</summary>
            public uint? ReadParameter()
            {
                object[] read = Protocols.ExecuteCommunicationService("ReadParamsNonCons", (ushort)3100);
                return read != null && (bool)read[0] ? ((ReadParamResult[])read[1])[0].value : null;
            }

            /// <summary>A subcommand of 053's secure connection service, behind the signature check.</summary>
            public object Secure(string subcommand)
            {
                return Behind(() => Kernel.ServicesManager.ExecuteInternalService("SecureConnectManagerService", subcommand)?[0]);
            }

            /// <summary>Runs the call behind the signature check, which the test lets pass for this call alone.</summary>
            public static T Behind<T>(Func<T> call)
            {
                try
                {
                    CyberSecuritySignVerifier.AcceptedByTest = true;
                    return call();
                }
                finally
                {
                    CyberSecuritySignVerifier.AcceptedByTest = false;
                }
            }

            /// <summary>For each CAL login dialog shown, the error of a refused login that it showed (null for none).</summary>
            public readonly List<string> ErrorShown = new List<string>();

            /// <summary>For each CAL login dialog shown, the user name it showed.</summary>
            public readonly List<string> NameShown = new List<string>();

            /// <summary>The answers to the CAL login dialogs: each password in turn, typed for the user name shown.</summary>
            public Tuple<string, Action<Control>>[] LoginAnswers(params string[] passwords)
            {
                return passwords.Select(password => Tuple.Create<string, Action<Control>>("btnLogin", panel =>
                {
                    ErrorShown.Add(panel.Controls.Find("pnIInvalidUsernameOrPwd", true).Single().Visible
                        ? Kernel.ElementsProvider.GetElement<LoginCredentialInfoCollection>("CALLoginCredentials").GetLoginCredentialInfo().ErrorDescription : null);
                    NameShown.Add(panel.Controls.Find("txtUserName", true).Single().Text);
                    Type(panel, "txtPassword", password);
                })).ToArray();
            }

            /// <summary>The dialogs handed to Shown, and their texts and buttons that did not show whole within their window.</summary>
            public readonly List<string> Dialogs = new List<string>(), OffWindow = new List<string>();

            /// <summary>Notes the dialog, and its shown buttons, labels and text boxes that are not whole within its window, where a user can't click or read them.</summary>
            public void Shown(Control panel)
            {
                Dialogs.Add(panel.Name);
                IEnumerable<Control> shown(Control parent) => parent.Controls.Cast<Control>().Where(c => c.Visible).SelectMany(c => new[] { c }.Concat(shown(c)));
                bool within(Control c) => c is Form || (c.Width > 0 && c.Height > 0 && c.Parent.ClientRectangle.Contains(c.Bounds) && within(c.Parent));
                OffWindow.AddRange(shown(panel).Where(c => (c is ButtonBase || c is Label || c is TextBoxBase) && !within(c)).Select(c => panel.Name + "." + c.Name));
            }

            public void Dispose()
            {
                drive.Dispose();
            }
        }

        [Theory]
        [InlineData(typeof(AtsBasicDtmKernel))]
        [InlineData(typeof(ATS48PlusDtmKernel))]
        public void GoingOnlineToADriveThatRequiresSecurity_AsksForThePasswordOfTheDrivesUser_AndAParameterReadGoesThroughTheSecuredSession(Type kernelType)
        {
            using (var online = new OnlineKernel(SecuredDrive, kernelType, Password))
            {
                Assert.Equal(new string[] { null }, online.ErrorShown);
                Assert.Equal(new[] { "ADMIN" }, online.NameShown);
                Assert.Equal(150u, online.ReadParameter());
            }
        }

        [Fact]
        public void EscapeOnTheLoginDialog_ShowsTheCancelBox_AndTheConnectionIsRefused()
        {
            using (var online = new OnlineKernel(SecuredDrive, typeof(AtsBasicDtmKernel), Password))
            {
                online.Release();
                string message = null;
                Assert.False(online.Connect(
                    Tuple.Create<string, Action<Control>>(null, panel =>
                    {
                        // Escape pressed in the password box (WM_KEYDOWN).
                        Control box = panel.Controls.Find("txtPassword", true).Single();
                        var escape = Message.Create(box.Handle, 0x100, (IntPtr)Keys.Escape, IntPtr.Zero);
                        box.PreProcessMessage(ref escape);
                    }),
                    Tuple.Create<string, Action<Control>>("btnOK", panel => message = panel.Controls.Find("lblPasswordChangeMsg", true).Single().Text)));
                Assert.Equal("Message Authentication", message);
                Assert.Null(online.ReadParameter());
            }
        }

        [Fact]
        public void WrongPassword_IsRefusedWithTheCodesError_AndTheLoginDialogAsksAgain()
        {
            using (var online = new OnlineKernel(SecuredDrive, typeof(AtsBasicDtmKernel), "wrong", Password))
            {
                Assert.Equal(new[] { null, "MODBUS_CODE_SECURITY_PASSWORD_VERIFICATION_FAILED" }, online.ErrorShown);
                Assert.Equal(150u, online.ReadParameter());
            }
        }

        /// <summary>
        /// Answers the dialogs the call opens in turn, on whichever thread shows them: each step
        /// fills the newest dialog's panel and clicks its button of that name (if it names one).
        /// </summary>
        private static object[] AnswerInTurn(Func<object[]> call, params Tuple<string, Action<Control>>[] steps)
        {
            using (var done = new ManualResetEventSlim())
            {
                var answering = new Thread(() =>
                {
                    Form answered = null;
                    for (int step = 0; step < steps.Length && !done.Wait(50);)
                    {
                        DialogBoxForm form = Application.OpenForms.OfType<DialogBoxForm>().LastOrDefault();
                        if (form == null || form == answered || !form.IsHandleCreated)
                            continue;
                        answered = form;
                        Tuple<string, Action<Control>> answer = steps[step++];
                        form.Invoke(() =>
                        {
                            answer.Item2?.Invoke(form.Panel);
                            if (answer.Item1 != null)
                                ((Button)form.Panel.Controls.Find(answer.Item1, true).Single()).PerformClick();
                        });
                    }
                }) { IsBackground = true };
                answering.Start();
                try
                {
                    return call();
                }
                finally
                {
                    done.Set();
                    answering.Join();
                }
            }
        }

        private static void Type(Control panel, string box, string text)
        {
            panel.Controls.Find(box, true).Single().Text = text;
        }

        [Fact]
        public void ChangePassword_EnabledByTheCodeInConnectedMode_InvokedAndAnsweredOnItsDialogs_ChangesTheDrivesPassword()
        {
            using (var online = new OnlineKernel(SecuredDrive, typeof(ATS48PlusDtmKernel), Password))
            {
                Assert.Equal("false", ChangePasswordFunction(online).GetAttribute("enabled"));
                Assert.True(OnlineKernel.Behind(() => online.Frame.InvokeFunction(online.Dtm, global::Frame.Frame.FindFunction(online.Dtm, "Connect"))));
                Assert.Equal("true", ChangePasswordFunction(online).GetAttribute("enabled"));

                ChangePassword(online);
            }
        }

        [Fact]
        public void ChangePassword_OnAtsBasic_InvokedAndAnsweredOnItsDialogs_ThenTheLoginTakesTheNewPassword()
        {
            using (var online = new OnlineKernel(SecuredDrive, typeof(AtsBasicDtmKernel), Password))
            {
                // No AtsBasic part enables the function (094's EnableDisableChangePasswordForCAL, which
                // would, is called by the Fortis parameters manager alone): the test enables it.
                online.Kernel.ElementsProvider.GetElement<SystemDeviceBrick>(online.Kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice").FunctionManager.EnableFunctions("CALChangePasswordService");
                ChangePassword(online);

                // After the secure disconnect, the full login (as 094's change of user runs them)
                // refuses the old password and logs in with the new one.
                Assert.Equal(true, online.Secure("SecureDisconnect"));
                Assert.Equal(true, AnswerInTurn(() => new object[] { online.Secure("FullLogin") }, online.LoginAnswers(Password, "N3w!password"))[0]);
                Assert.Equal(new[] { null, null, "MODBUS_CODE_SECURITY_PASSWORD_VERIFICATION_FAILED" }, online.ErrorShown);
                Assert.Equal(150u, online.ReadParameter());
            }
        }

        private static System.Xml.XmlElement ChangePasswordFunction(OnlineKernel online)
        {
            return (System.Xml.XmlElement)global::Frame.Frame.FindFunction(online.Dtm, "Change password").GetElementsByTagName("Status")[0];
        }

        /// <summary>Change password invoked from the frame and answered on its dialogs: the drive accepts the new password.</summary>
        private static void ChangePassword(OnlineKernel online)
        {
            object[] changed = AnswerInTurn(() => new object[] { OnlineKernel.Behind(() => online.Frame.InvokeFunction(online.Dtm, global::Frame.Frame.FindFunction(online.Dtm, "Change password"))) },
                ChangePasswordAnswers(online));
            Assert.Equal(true, changed[0]);
            Assert.Equal(new[] { "CALPasswordChangeConfirmation" }, online.Dialogs);
            Assert.Empty(online.OffWindow);
        }

        /// <summary>The answers to the password dialogs: the passwords typed, then OK on the confirmation.</summary>
        private static Tuple<string, Action<Control>>[] ChangePasswordAnswers(OnlineKernel online)
        {
            return new[]
            {
                Tuple.Create<string, Action<Control>>("btnChangePassword", panel =>
                {
                    Type(panel, "txtCurrentPassword", Password);
                    Type(panel, "txtNewPassword", "N3w!password");
                    Type(panel, "txtConfirmPassword", "N3w!password");
                }),
                Tuple.Create<string, Action<Control>>("btnOK", online.Shown)
            };
        }

        /// <summary>The confirmation shows once the drive has taken the new password.</summary>
        [Fact]
        public void DefaultPassword_AtLogin_WarnsOnItsDialog_WhoseChangePasswordChangesIt()
        {
            using (var online = new OnlineKernel(SecuredDrive.Replace("role='255'", "role='255' flags='2'"), typeof(AtsBasicDtmKernel)))
            {
                Assert.True(online.Connect(new[] { Tuple.Create<string, Action<Control>>("buttonOk", null) }.Concat(online.LoginAnswers(Password))
                    .Concat(new[] { Tuple.Create<string, Action<Control>>("btnChangePassword", online.Shown) }).Concat(ChangePasswordAnswers(online)).ToArray()));
                Assert.Equal(new[] { "DefaultPasswordChangeWarning", "CALPasswordChangeConfirmation" }, online.Dialogs);
                Assert.Empty(online.OffWindow);
            }
        }

        [Fact]
        public void DriveThatAllowsNoConnectionOfThisClient_SaysSoOnItsDialog_AndStaysOffline()
        {
            using (var online = new OnlineKernel(SecuredDrive.Replace("withPassword='0x3E'", "withPassword='0'"), typeof(AtsBasicDtmKernel)))
            {
                Assert.False(online.Connect(Tuple.Create<string, Action<Control>>("buttonOk", null), Tuple.Create<string, Action<Control>>("btnOk", online.Shown)));
                Assert.Equal(new[] { "ProfinetChannelPolicyChangeDialog" }, online.Dialogs);
                Assert.Empty(online.OffWindow);
                Assert.Null(online.ReadParameter());
            }
        }

        [Fact]
        public void Disconnect_LogsOut_SoTheNextConnectAsksForTheLoginAgain()
        {
            using (var online = new OnlineKernel(SecuredDrive, typeof(AtsBasicDtmKernel), Password))
            {
                online.Release();
                Assert.Null(online.ReadParameter());

                Assert.True(online.Connect(online.LoginAnswers(Password)));
                Assert.Equal(new string[] { null, null }, online.ErrorShown);
                Assert.Equal(150u, online.ReadParameter());
            }
        }

        [Fact]
        public void DriveWithoutSecurity_TakesTheUnsecuredPath()
        {
            using (var online = new OnlineKernel("<Drive><Register address='3100' value='150'/></Drive>"))
            {
                Assert.Equal(false, online.Secure("CheckSecureConnectionRequired"));
                Assert.Equal(150u, online.ReadParameter());
            }
        }
    }
}
