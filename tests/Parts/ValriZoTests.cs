using System;
using System.Linq;
using System.Xml;
using RENLAVO.SysDev.Architecture;
using ValriZo.DeviceConfigurationStateService;
using ValriZo.Operate;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The Fortis parameter table to print (111) on the printing base.</summary>
    [Collection("ArchitectureKernel")]
    public class ValriZoTests
    {
        private const string Device =
            "<Model id='DeviceParameters'><Configuration id='RAM'>" +
            "<Parameter id='ACC'><Attribute id='Code' value='ACC'/><Attribute id='LongLabel' value='Acceleration'/><Attribute id='CurrentValue' type='UInt16' value='30'/></Parameter></Configuration>" +
            "<Group id='ParametersListDataSources'><ParameterRef path='CFG#RAM|PRM#ACC'/></Group>" +
            "<Group id='Other'><ParameterRef path='CFG#RAM|PRM#ACC'/></Group></Model>";

        private static XmlDocument Print(string path)
        {
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), Device, string.Empty, "<Service type='ValriZo.Print.FortisGetParameterTableToPrint'/>"))
            {
                var table = new XmlDocument();
                table.LoadXml((string)kernel.Drive.ExecuteSynchronousDeviceService("GetParameterTableToPrint", path, "Settings")[0]);
                return table;
            }
        }

        [Fact]
        public void OnlyTheParameterListDataSourcesArePrintedWithTheFortisColumns()
        {
            XmlDocument table = Print("MDL#DeviceParameters|GRP#ParametersListDataSources");
            Assert.Equal(new[] { "CODE=Code", "DESCRIPTION=LongLabel", "FRIENDLY_SET=CurrentValue", "MIN=MinValue", "MAX=MaxValue", "DEFAULT=Modified" },
                table.SelectNodes("//FdtMapping").Cast<XmlElement>().Select(m => m.GetAttribute("fdtId") + "=" + m.GetAttribute("id")));
            Assert.Equal("30", ((XmlElement)table.SelectSingleNode("/ParameterTable/Parameter[@id='ACC']/Attribute[@colId='CurrentValue']")).GetAttribute("value"));

            Assert.Empty(Print("MDL#DeviceParameters|GRP#Other").SelectNodes("//FdtMapping|//ColumnHeader"));
        }

        /// <summary>Steps of the Ethernet signature loop on the test's thread, the one the simulated drive answers.</summary>
        private sealed class SignatureSteps : EthernetConfigSignatureService
        {
            public SignatureSteps(IDeviceBrick drive) : base(drive)
            {
                BeforeRun();
            }

            public void Step()
            {
                DoOneStep();
            }
        }

        /// <summary>On the drive's firmware that the loop checks, its second step reads the embedded port's signature file from the drive.</summary>
        [Fact]
        public void TheSignatureLoopReadsTheEmbeddedPortsSignatureFromTheDrive()
        {
            string topology = "<Model id='Topology'><Configuration id='System_Current'><Configuration id='Drive_Current'><Parameter id='Drive_Identification'>" +
                              "<Attribute id='Drive_Firmware Version' type='String' value='V1.1IEXX'/></Parameter></Configuration></Configuration></Model>";
            string device = "<Model id='DeviceParameters'><Configuration id='DeviceConfigStateManagement'>" +
                            "<Parameter id='DeviceConfigStatePrm' class='CommonParameterTemplates.DeviceConfigStateParameters'/></Configuration></Model>";
            using (var kernel = new DriveModuleKernel(topology, device, string.Empty, string.Empty))
            {
                var steps = new SignatureSteps(kernel.Drive);
                steps.Step();
                int sent = kernel.Frames.Count;
                steps.Step();
                Assert.True(kernel.Frames.Count > sent);
            }
        }

        /// <summary>Steps of the Fortis operate monitoring on the test's thread, the one the simulated drive answers.</summary>
        private sealed class MonitoringSteps : FortisOperateMonitoringService
        {
            public MonitoringSteps(IDeviceBrick drive) : base(drive)
            {
                BeforeRun();
            }

            public void Step()
            {
                DoOneStep();
            }
        }

        /// <summary>An analog entry whose id no parameter maps is stepped over, so the entry after it is still shown.</summary>
        [Fact]
        public void AnAnalogEntryOfAnUnmappedIdDoesNotHideTheNextOne()
        {
            string device = "<Model id='DeviceParameters'><Configuration id='RAM'><Parameter id='AI1A'><Attribute id='AnalogValue' type='String' value=''/></Parameter></Configuration>" +
                            "<Group id='OperateIOAnalogParameters'><ParameterRef path='CFG#RAM|PRM#AI1A'/></Group></Model>";
            // Object 513: id 9, which no parameter maps, then AI1A (id 0) at 10 V; each with no codes.
            byte[] analog = { 2, 9, 0, 0, 0, 0, 0, 1, (byte)'V', 0, 0, 0, 10, 0, 0, 1, (byte)'V' };
            Func<byte[], byte[]> drive = frame => frame[0] == 0x03 && frame[frame.Length - 2] == 0x02 && frame[frame.Length - 1] == 0x01
                ? new byte[] { 0x03, 0, 1, 0, (byte)analog.Length }.Concat(analog).ToArray() : null;
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), device, string.Empty, string.Empty, drive))
            {
                new MonitoringSteps(kernel.Drive).Step();
                Assert.Equal("10V", kernel.Drive.ParametersManager.GetModel("DeviceParameters").GetConfiguration("RAM").GetParameter("AI1A").GetAttribute("AnalogValue").AsString());
            }
        }
    }
}
