using System.Linq;
using System.Xml;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The PROFINET option board's print table (085), a sub-device of the drive, on the Ethernet print base (101).</summary>
    [Collection("ArchitectureKernel")]
    public class ATVK2DtmOBProfinetPrintTests
    {
        /// <summary>The board's table, printed from a model without the parameter named missing (none when null).</summary>
        private static string Print(string missing, params object[] arguments)
        {
            string ram = "IPM=value='0'|PNU=value='1'|PRFL=value='PPO4'|MAC1=type='UInt16' value='32768'|MAC3=type='UInt16' value='513'";
            foreach (string prefix in new[] { "IPC", "IPM", "IPG" })
            {
                for (int octet = 1; octet <= 4; octet++)
                {
                    ram += "|" + prefix + octet + "=value='" + (prefix == "IPC" ? 10 : 0) + "'";
                }
            }
            string board = "<Module id='DEV#Drive$OB'><Brick id='Device' type='RENLAVO.SysDev.Architecture.DeviceBrick'>" +
                           "<ConsumedPort id='ParametersManager' provider='DEV#Drive#DeviceModule.CD.ParameterModel'/>" +
                           "<Service type='ATVK2Dtm.OB.Profinet.Services.src.Print.CustomDataToPrint'/></Brick></Module>";
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), DriveModuleKernel.DeviceParameters(ram.Split('|').Where(p => !p.StartsWith(missing + "=")).ToArray()),
                       string.Empty, string.Empty, null, null, board))
            {
                return (string)kernel.Drive.SubDevices.Values.Single().ExecuteSynchronousDeviceService("CustomDataToPrint", arguments)[0];
            }
        }

        [Fact]
        public void TheBoardsAddressProfileAndHardwareAddressArePrintedUnderTheBoardsTable()
        {
            var table = new XmlDocument();
            table.LoadXml(Print(null, false, "Profinet", "ProfinetCustomPrintData"));
            string[] rows = table.SelectNodes("/ParameterTable/NestedTable[@id='Profinet']/Parameter").Cast<XmlElement>()
                .Select(p => p.GetAttribute("id") + "=" + p.SelectSingleNode("Attribute[@colId='CurrentValue']/@value").Value).ToArray();

            Assert.Equal(new[] { "IPassignmentmode=0", "ipaddress=10.10.10.10", "subnetmask=0.0.0.0", "gatewayaddress=0.0.0.0", "pnu=1", "ppoprofile=PPO4", "macAddress=00-80-00-00-01-02" }, rows);
        }

        [Fact]
        public void AnotherRequestOrAMissingParameterGivesTheEmptyTable()
        {
            Assert.Contains("id=\"Empty\"", Print(null, false, "Profinet", "BACnetIPCustomPrintData"));
            Assert.Contains("id=\"Empty\"", Print("PRFL", false, "Profinet", "ProfinetCustomPrintData"));
        }
    }
}
