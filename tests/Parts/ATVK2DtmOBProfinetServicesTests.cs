using System.Linq;
using ATVK2Dtm.OB.Profinet.Services.src.Monitoring;
using RENLAVO.SysDev.Architecture;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The PROFINET option board's monitoring (085), a sub-device of the drive.</summary>
    [Collection("ArchitectureKernel")]
    public class ATVK2DtmOBProfinetServicesTests
    {
        private const string DeviceModel =
            "<Model id='DeviceParameters'><Configuration id='RAM'>" +
            "<Parameter id='PNST'><Attribute id='Value' type='UInt16' value='7'/><Attribute id='mbAddress' type='UInt16' value='4062'/></Parameter>" +
            "</Configuration><Group id='ProfinetMonitoringParametersList'><ParameterRef path='CFG#RAM|PRM#PNST'/></Group></Model>";

        private static string Environment(string activeNode)
        {
            return "<Model id='Environment'><Configuration id='States'><Configuration id='ApplicativeStates'>" +
                   "<Attribute id='ActiveNode' value='" + activeNode + "'/></Configuration></Configuration></Model>";
        }

        private static string OptionBoard()
        {
            return "<Module id='DEV#Drive$OB'><Brick id='Device' type='RENLAVO.SysDev.Architecture.DeviceBrick'>" +
                   "<ConsumedPort id='ParametersManager' provider='DEV#Drive#DeviceModule.CD.ParameterModel'/></Brick></Module>";
        }

        /// <summary>
        /// One step of the board's monitoring loop, run on the test's thread, the one the
        /// simulated drive answers.
        /// </summary>
        private sealed class MonitoringStep : ProfinetParametersMonitoringService
        {
            public MonitoringStep(IDeviceBrick board) : base(board)
            {
                BeforeRun();
            }

            public void Step()
            {
                DoOneStep();
            }
        }

        /// <summary>
        /// While the PROFINET board is the active node, its monitoring loop reads the board's
        /// monitoring group from the drive into the drive's model.
        /// </summary>
        [Fact]
        public void TheBoardsMonitoringGroupIsReadFromTheDriveWhileTheBoardIsTheActiveNode()
        {
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), DeviceModel, string.Empty, string.Empty,
                       frame => frame[0] == 0x01 ? new byte[] { 0x01, 0, 1, 0, 0x01, 0x2C } : null,
                       Environment("Slot A - PROFINET (VW3A3647)"), OptionBoard()))
            {
                new MonitoringStep(kernel.Drive.SubDevices.Values.Single()).Step();

                Assert.Equal("300", kernel.Drive.ParametersManager.GetAttribute("MDL#DeviceParameters|CFG#RAM|PRM#PNST|ATB#Value").AsString());
            }
        }

        /// <summary>Another node shown leaves the drive unasked.</summary>
        [Fact]
        public void NothingIsReadWhileAnotherNodeIsActive()
        {
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), DeviceModel, string.Empty, string.Empty,
                       null, Environment("Drive"), OptionBoard()))
            {
                new MonitoringStep(kernel.Drive.SubDevices.Values.Single()).Step();
                Assert.DoesNotContain(kernel.Frames, f => f[0] == 0x01);
            }
        }
    }
}
