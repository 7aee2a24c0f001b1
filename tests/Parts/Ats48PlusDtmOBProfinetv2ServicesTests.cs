using System.Linq;
using Ats48PlusDtm.OB.Profinet.v2.Services;
using RENLAVO.SysDev.Architecture;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The ATS48Plus PROFINET option board's monitoring (122), a sub-device of the drive.</summary>
    [Collection("ArchitectureKernel")]
    public class Ats48PlusDtmOBProfinetv2ServicesTests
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

        private const string OptionBoard =
            "<Module id='DEV#Drive$OB'><Brick id='Device' type='RENLAVO.SysDev.Architecture.DeviceBrick'>" +
            "<ConsumedPort id='ParametersManager' provider='DEV#Drive#DeviceModule.CD.ParameterModel'/></Brick></Module>";

        /// <summary>One step of the board's monitoring loop, run on the test's thread, the one the simulated drive answers.</summary>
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

        /// <summary>While the PROFINET panel is the active node, the loop reads the board's monitoring group from the drive; on another node it asks nothing.</summary>
        [Fact]
        public void TheBoardsMonitoringGroupIsReadOnlyWhileItsPanelIsTheActiveNode()
        {
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), DeviceModel, string.Empty, string.Empty,
                       frame => frame[0] == 0x01 ? new byte[] { 0x01, 0, 1, 0, 0x01, 0x2C } : null,
                       Environment("ParametersListDataSources.TVMenu.ProfinetPanel"), OptionBoard))
            {
                new MonitoringStep(kernel.Drive.SubDevices.Values.Single()).Step();
                Assert.Equal("300", kernel.Drive.ParametersManager.GetAttribute("MDL#DeviceParameters|CFG#RAM|PRM#PNST|ATB#Value").AsString());
            }
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), DeviceModel, string.Empty, string.Empty,
                       null, Environment("Drive"), OptionBoard))
            {
                new MonitoringStep(kernel.Drive.SubDevices.Values.Single()).Step();
                Assert.DoesNotContain(kernel.Frames, f => f[0] == 0x01);
            }
        }

        /// <summary>A board whose model lacks a parameter the print table reads prints the empty table.</summary>
        [Fact]
        public void AMissingParameterGivesTheEmptyPrintTable()
        {
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), DeviceModel, string.Empty, string.Empty, null, null,
                       OptionBoard.Replace("</Brick>", DriveModuleKernel.Services(typeof(ProfinetCustomPrintService)) + "</Brick>")))
            {
                Assert.Contains("id=\"Empty\"", (string)kernel.Drive.SubDevices.Values.Single().ExecuteSynchronousDeviceService("CustomDataToPrint", false, "Profinet", "ProfinetCustomPrintData")[0]);
            }
        }
    }
}
