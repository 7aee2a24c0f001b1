using System.Linq;
using System.Xml.Linq;
using ATS48PlusServicesCommon;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using Xunit;

namespace Dtm.Tests.Parts
{
    public class ATS48PlusServicesCommonTests
    {
        private const string DeviceModel =
            "<Model id='DeviceParameters'><Configuration id='RAM'>" +
            "<Parameter id='LCR'><Attribute id='Value' type='UInt16' value='7'/><Attribute id='mbAddress' type='UInt16' value='4062'/></Parameter>" +
            "<Parameter id='HMIS'><Attribute id='Value' type='UInt16' value='2'/><Attribute id='mbAddress' type='UInt16' value='3240'/></Parameter>" +
            "</Configuration></Model>";

        /// <summary>
        /// The monitoring loop's read group asks the drive for all its parameters at their Modbus
        /// addresses in one request; a value the drive refuses keeps its old value.
        /// </summary>
        [Fact]
        public void TheMonitoringGroupReadsItsParametersInOneRequestAndKeepsRefusedValues()
        {
            // ReadParamsNonCons (0x01): LCR read as 300, HMIS refused (code 3).
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), DeviceModel, string.Empty, string.Empty,
                       frame => frame[0] == 0x01 ? new byte[] { 0x01, 0, 2, 0, 0x01, 0x2C, 3, 0, 0 } : null))
            {
                IConfiguration ram = kernel.Drive.ParametersManager.GetModel("DeviceParameters").GetConfiguration("RAM");
                var group = new UpdateReadGroup(kernel.SystemDevice.ProtocolsManager, kernel.Drive);
                // As the monitoring loop does, the enumerator stands on the first parameter.
                var parameters = new[] { ram.GetParameter("LCR"), ram.GetParameter("HMIS") }.AsEnumerable().GetEnumerator();
                parameters.MoveNext();
                group.Fill(parameters);

                Assert.Equal(RefreshResult.Success, group.PerformOnUpdateStep());

                byte[] request = kernel.Frames.Single(f => f[0] == 0x01);
                Assert.Equal(new byte[] { 2, 0x0F, 0xDE, 0x0C, 0xA8 }, request.Skip(request.Length - 5));
                Assert.Equal("300", ram.GetParameter("LCR").GetAttribute("Value").AsString());
                Assert.Equal("2", ram.GetParameter("HMIS").GetAttribute("Value").AsString());
            }
        }

        private static string Topology(string optionBoardName)
        {
            return "<Model id='Topology'><Configuration id='System_Current'><Configuration id='Drive_Current'><Configuration id='OB1_Current'>" +
                   "<Parameter id='OB1_Identification'>" + new XElement("Attribute", new XAttribute("id", "OB1_Name"), new XAttribute("value", optionBoardName)) +
                   "</Parameter></Configuration></Configuration></Configuration></Model>";
        }

        /// <summary>
        /// The advanced Ethernet features are on only while the topology names an EtherNet/IP -
        /// ModbusTCP option board fitted to the drive.
        /// </summary>
        [Theory]
        [InlineData("EtherNet/IP - ModbusTCP VW3A3720", true)]
        [InlineData("PROFINET", false)]
        public void TheEthernetOptionCardIsPresentOnlyWhenTheTopologyNamesIt(string optionBoardName, bool present)
        {
            using (var kernel = new DriveModuleKernel(Topology(optionBoardName), DeviceModel, string.Empty, string.Empty))
            {
                Assert.Equal(present, new AdvanceEthernetDataHandler(kernel.SystemDevice).IsEthernetOptionCardPresent());
            }
        }
    }
}
