using System.Xml;
using Xunit;

namespace Dtm.Tests.Parts
{
    public class ZenbeLioOBProfinetCALV2ServicesTests
    {
        private const string ServiceType = "ZenbeLio.OB.Profinet.CAL.V2.ServicesV1.Print.CustomDataToPrint";

        private static string Value(XmlDocument table, string parameterId)
        {
            return ((XmlElement)table.SelectSingleNode("/ParameterTable/NestedTable/Parameter[@id='" + parameterId + "']/Attribute[@colId='CurrentValue']")).GetAttribute("value");
        }

        [Fact]
        public void ProfinetPrintDataListsTheDriveAddressesOfItsAssignmentMode()
        {
            string device = DriveModuleKernel.DeviceParameters(
                "IPM=type='UInt16' value='0'", "IPC1=value='192'", "IPC2=value='168'", "IPC3=value='1'", "IPC4=value='5'",
                "IPM1=value='255'", "IPM2=value='255'", "IPM3=value='255'", "IPM4=value='0'",
                "IPG1=value='192'", "IPG2=value='168'", "IPG3=value='1'", "IPG4=value='1'",
                "IPAT=value='2'", "IPAV=value='No'", "IPAS=value='Yes'", "ICFG=value='No'", "IPAF=value='Yes'", "IPAE=value='0'",
                "TWOP=value='HIGH'", "IPAM=value='1'", "IPAD=value='0'", "PRFL=value='PPO1'",
                "MAC1=type='UInt16' value='32768'", "MAC2=type='UInt16' value='500'", "MAC3=type='UInt16' value='770'");
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), device, string.Empty, "<Service type='" + ServiceType + "'/>"))
            {
                var table = new XmlDocument();
                table.LoadXml((string)kernel.Drive.ExecuteSynchronousDeviceService("CustomDataToPrint", true, "Profinet", "ProfinetPrintData", "Print", null)[0]);

                Assert.Equal("Profinet", table.DocumentElement.GetAttribute("id"));
                Assert.Equal("192.168.1.5", Value(table, "ipaddress"));
                Assert.Equal("255.255.255.0", Value(table, "subnetmask"));
                Assert.Equal("192.168.1.1", Value(table, "gatewayaddress"));
                Assert.Equal("False", Value(table, "iparservice"));
                Assert.Equal("True", Value(table, "autoservice"));
                // Each two-byte parameter gives two bytes of the address, low byte first.
                Assert.Equal("00-80-F4-01-02-03", Value(table, "macAddress"));
                Assert.Equal(string.Empty, Value(table, "etherneterrorcode"));

                // Another data source gives the empty table.
                table.LoadXml((string)kernel.Drive.ExecuteSynchronousDeviceService("CustomDataToPrint", true, "Profinet", "Other", "Print", null)[0]);
                Assert.Equal("Empty", table.DocumentElement.GetAttribute("id"));
                Assert.Null(table.SelectSingleNode("//Parameter"));
            }
        }
    }
}
