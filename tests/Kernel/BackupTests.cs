using System;
using System.Collections.Generic;
using System.IO;
using ATS48PlusDtm.Kernel;
using CyberSecurityCodeSignVerifier;
using Dtm.Tests.Parts;
using TechnologicalKernel.DtmCore;
using Xunit;

namespace Dtm.Tests.Kernel
{
    /// <summary>
    /// Save backup as the frame invokes it online against the drive stand-in, behind the
    /// code-signature check (the test sets the verifier stand-in to accept, and resets it).
    /// </summary>
    [Collection("TechnoLayer.config.xml")]
    public sealed class BackupTests : IDisposable
    {
        public BackupTests()
        {
            CyberSecuritySignVerifier.AcceptedByTest = true;
        }

        public void Dispose()
        {
            CyberSecuritySignVerifier.AcceptedByTest = false;
        }

        [Fact]
        public void SaveBackup_OfflineIsRefused_OnlineWritesTheDrivesBackupFileToTheChosenFile()
        {
            byte[] image = { 0x42, 0x4B, 0x49, 0x01, 0x02, 0x03 };
            // Where the ATS48Plus drive model's BackupFilePathConfiguration has the drive's backup file.
            using (var drive = new DriveProcess("<Drive><Object id='257' hex='0000000000000000'/><File path='/Backup/ConfigurationImage.bki' hex='" + BitConverter.ToString(image).Replace("-", string.Empty) + "'/></Drive>"))
            {
                var frame = new global::Frame.Frame();
                DtmWrapper kernel = FrameDataTests.DtmWithItsDrive(frame, new ATS48PlusDtmKernel());
                string saved = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bki");
                Assert.False(frame.InvokeFunction(kernel, global::Frame.Frame.FindFunction(kernel, "Save backup")));
                Assert.True(OnlineJobsTests.SetDevice(kernel, drive.Port));
                Assert.True(frame.InvokeFunction(kernel, global::Frame.Frame.FindFunction(kernel, "Connect")));

                Assert.True(ConfigurationPackageTests.Invoke(frame, kernel, "Save backup", saved));

                Assert.Equal(image, File.ReadAllBytes(saved));
                File.Delete(saved);
                kernel.PrepareToReleaseCommunication();
                kernel.ReleaseCommunication();
            }
        }

        [Fact]
        public void RestoreBackup_Online_AfterYesToItsWarning_SendsTheChosenFileToTheDrivesBackupFile()
        {
            byte[] image = { 0x42, 0x4B, 0x49, 0x07, 0x08 };
            using (var drive = new DriveProcess("<Drive><Object id='257' hex='0000000000000000'/><File path='/Backup/ConfigurationImage.bki' hex='00'/></Drive>"))
            {
                var frame = new global::Frame.Frame();
                DtmWrapper kernel = FrameDataTests.DtmWithItsDrive(frame, new ATS48PlusDtmKernel());
                string chosen = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bki");
                File.WriteAllBytes(chosen, image);
                Assert.True(OnlineJobsTests.SetDevice(kernel, drive.Port));
                Assert.True(frame.InvokeFunction(kernel, global::Frame.Frame.FindFunction(kernel, "Connect")));
                var messages = new List<string>();

                Assert.True(ConfigurationPackageTests.Invoke(frame, kernel, "Restore backup", chosen, messages));

                // The warning, then the success message.
                Assert.Equal(new[] { "Restore", "Restore Configuration" }, messages);
                string saved = chosen + ".saved.bki";
                Assert.True(ConfigurationPackageTests.Invoke(frame, kernel, "Save backup", saved));
                Assert.Equal(image, File.ReadAllBytes(saved));
                File.Delete(chosen);
                File.Delete(saved);
                kernel.PrepareToReleaseCommunication();
                kernel.ReleaseCommunication();
            }
        }
    }
}
