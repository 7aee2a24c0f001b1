using System.Linq;
using System.Windows.Forms;
using ATVK2SystemServices.Common;
using ATVK2SystemServices.Download;
using RENLAVO.FM.Architecture;
using Xunit;

namespace Dtm.Tests.Parts
{
    public class ATVK2SystemServicesTests
    {
        // The drive's current fault (LFT) at its Modbus address, as the status handler reads it.
        private const string SystemModel =
            "<Model id='DeviceParameters'><Configuration id='RAM'>" +
            "<Parameter id='LFT'><Attribute id='Value' type='UInt16' value='0'/><Attribute id='mbAddress' type='UInt16' value='7121'/></Parameter>" +
            "</Configuration></Model>";

        private const byte ReadParamsNonCons = 0x01;
        private const byte ReadObjects = 0x03;
        private const byte GetSessionInfo = 0x08;

        /// <summary>
        /// A drive answering the status word (object 257: motor stopped), the fault given
        /// (LFT) and the session info given (session 1, may modify or not).
        /// </summary>
        private static DriveModuleKernel Kernel(bool statusReadable, byte fault, bool mayModify)
        {
            return new DriveModuleKernel(SystemModel, DriveModuleKernel.DeviceParameters(), DriveModuleKernel.Services(typeof(Atvk2CheckOperationAllowed)), string.Empty,
                frame =>
                {
                    switch (frame[0])
                    {
                        case ReadObjects: return statusReadable ? new byte[] { ReadObjects, 0, 1, 0, 4, 0, 0, 0, 0 } : null;
                        case ReadParamsNonCons: return new byte[] { ReadParamsNonCons, 0, 1, 0, 0, fault };
                        case GetSessionInfo: return new byte[] { GetSessionInfo, 0, 1, (byte)(mayModify ? 1 : 0) };
                        default: return null;
                    }
                });
        }

        private static bool Allowed(DriveModuleKernel kernel, string operation)
        {
            return (bool)kernel.SystemDevice.ExecuteSynchronousDeviceService("CheckOperationAllowed", operation)[0];
        }

        /// <summary>The system device's CheckOperationAllowed lets an upload and a download go on with a drive in no fault.</summary>
        [Fact]
        public void OperationsGoOnWithADriveInNoFault()
        {
            using (var kernel = Kernel(true, 0, true))
            {
                Assert.True(Allowed(kernel, "Upload"));
                Assert.True(Allowed(kernel, "Download"));
            }
        }

        /// <summary>
        /// A drive whose status can't be read, or in the second configuration fault (CFF2), stops
        /// an upload; a second session may not download; other operations are never checked.
        /// </summary>
        [Theory]
        [InlineData(false, 0, true, "Upload", false)]
        [InlineData(true, 219, true, "Connect", false)]
        [InlineData(true, 0, false, "Download", false)]
        [InlineData(true, 0, false, "Upload", true)]
        [InlineData(false, 219, false, "Compare", true)]
        public void TheDriveStatusDecidesWhetherAnOperationGoesOn(bool statusReadable, byte fault, bool mayModify, string operation, bool allowed)
        {
            using (var kernel = Kernel(statusReadable, fault, mayModify))
            {
                Assert.Equal(allowed, Allowed(kernel, operation));
            }
        }

        /// <summary>The system's download warns first in an OK/Cancel box: OK starts the download, Cancel doesn't.</summary>
        [Theory]
        [InlineData("OK", true)]
        [InlineData("Cancel", false)]
        public void TheDownloadGoesOnOnlyWhenItsWarningIsAnsweredOk(string button, bool started)
        {
            Assert.Equal(started, DownloadStarted(typeof(Atvk2DownloadProduct), button));
        }

        /// <summary>The system's instance data holds each drive that answers with its own Topology group.</summary>
        [Fact]
        public void TheInstanceDataHoldsEachDriveWithItsOwnTopology()
        {
            BriraTixTests.EachDeviceHoldsItsOwnTopology("ATVK2SystemServices.Compare.ATVK2GetCurrentInstanceData");
        }

        /// <summary>Starts the system's download of the given product, answering its warning box with the button of that text.</summary>
        internal static bool DownloadStarted(System.Type product, string button)
        {
            string environment = DriveModuleKernel.EnvironmentModel.Replace("</Configuration></Configuration>",
                "<Parameter id='FdtToolIdentification'><Attribute id='Name' value='Frame'/></Parameter></Configuration></Configuration>");
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), DriveModuleKernel.DeviceParameters(),
                       DriveModuleKernel.Services(product), string.Empty, null, environment))
            using (var answer = new Timer { Interval = 50 })
            {
                kernel.SystemDevice.functionManager = new RENLAVO.FM.FunctionsManager.FunctionsManager(new FunctionsManagerBrick());
                answer.Tick += (sender, e) => Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.OfType<Button>()).FirstOrDefault(b => b.Text == button)?.PerformClick();
                answer.Start();
                return kernel.SystemDevice.ExecuteAsynchronousDeviceService("DownloadSystem", null);
            }
        }
    }
}
