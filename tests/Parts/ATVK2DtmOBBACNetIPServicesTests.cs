using System.Linq;
using System.Xml;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The BACnet/IP option board's print table (146), a sub-device of the drive, on the Ethernet print base (101).</summary>
    [Collection("ArchitectureKernel")]
    public class ATVK2DtmOBBACNetIPServicesTests
    {
        private static string Print(string assignmentMode, params object[] arguments)
        {
            // A null mode leaves the assignment mode (IPM) out of the model.
            string ram = (assignmentMode == null ? "NOIPM" : "IPM") + "=value='" + assignmentMode + "'";
            foreach (string prefix in new[] { "IPC", "IPM", "IPG", "IPA", "IPS", "IPT" })
            {
                for (int octet = 1; octet <= 4; octet++)
                {
                    ram += "|" + prefix + octet + "=value='" + (prefix == "IPC" ? 10 : prefix == "IPA" ? 172 : 0) + "'";
                }
            }
            string model = DriveModuleKernel.DeviceParameters((ram + "|BAIM=value='1'|BAXP=value='7'|BAIU=value='47808'|BATM=value='0'|APRI=value='3'").Split('|'))
                .Replace("</Configuration>", "<Parameter id='BATT' class='CommonParameterTemplates.DeviceParameter'/><Parameter id='APTI' class='CommonParameterTemplates.DeviceParameter'/>" +
                                             "<Parameter id='APSI' class='CommonParameterTemplates.DeviceParameter'/></Configuration>");
            string board = "<Module id='DEV#Drive$OB'><Brick id='Device' type='RENLAVO.SysDev.Architecture.DeviceBrick'>" +
                           "<ConsumedPort id='ParametersManager' provider='DEV#Drive#DeviceModule.CD.ParameterModel'/>" +
                           "<Service type='ATVK2Dtm.OB.BACNetIP.Services.CustomDataToPrint'/></Brick></Module>";
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), model, string.Empty, string.Empty, null, null, board))
            {
                return (string)kernel.Drive.SubDevices.Values.Single().ExecuteSynchronousDeviceService("CustomDataToPrint", arguments)[0];
            }
        }

        private static string Row(string xml, string row)
        {
            var table = new XmlDocument();
            table.LoadXml(xml);
            var parameter = (XmlElement)table.SelectSingleNode("/ParameterTable/NestedTable[@id='BACnet/IP']/Parameter[@id='" + row + "']");
            return parameter.SelectSingleNode("Attribute[@colId='LongLabel']/@value").Value + "=" + parameter.SelectSingleNode("Attribute[@colId='CurrentValue']/@value").Value;
        }

        [Fact]
        public void TheBoardsFixedAddressAndBACnetSettingsArePrintedUnderTheBoardsTable()
        {
            string xml = Print("0", false, "BACnet", "BACnetIPCustomPrintData");

            Assert.Equal("IP address=10.10.10.10", Row(xml, "ipaddress"));
            Assert.Equal("Bacnet/IP UDP port=47808", Row(xml, "BAIU"));
        }

        [Fact]
        public void AnAddressAssignedByTheNetworkIsPrintedFromTheDHCPParameters()
        {
            Assert.Equal("IPv4 Address DHCP=172.172.172.172", Row(Print("2", false, "BACnet", "BACnetIPCustomPrintData"), "ipaddress"));
        }

        [Fact]
        public void AnotherRequestNoTitleOrAMissingParameterGivesTheEmptyTable()
        {
            Assert.Contains("id=\"Empty\"", Print("0", false, "BACnet", "ProfinetCustomPrintData"));
            Assert.Contains("id=\"Empty\"", Print("0", false, null, "BACnetIPCustomPrintData"));
            Assert.Contains("id=\"Empty\"", Print(null, false, "BACnet", "BACnetIPCustomPrintData"));
        }
    }
}
