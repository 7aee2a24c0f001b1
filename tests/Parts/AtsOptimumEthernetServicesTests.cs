using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The AtsOptimum Ethernet print tables (101): the drive's embedded Ethernet settings as the printed table.</summary>
    [Collection("ArchitectureKernel")]
    public class AtsOptimumEthernetServicesTests
    {
        private static readonly string[] BasicParameters =
            { "IM00=0", "IC01=192", "IC02=168", "IC03=1", "IC04=10", "IM01=255", "IM02=255", "IM03=255", "IM04=0", "IG01=0", "IG02=0", "IG03=0", "IG04=0", "RDS1=Auto", "StormProtection=No" };

        /// <summary>
        /// The device name "ATS1" in PAN0 and PAN1, the embedded port's settings, the I/O scanner's
        /// channels P001..P082 (P051 on the status word's address 3201) and the scanner's group.
        /// </summary>
        private static string Device()
        {
            string ram = "<Parameter id='PAN0'><Attribute id='Value' type='UInt16' value='16724'/></Parameter>" +
                         "<Parameter id='PAN1'><Attribute id='Value' type='UInt16' value='21297'/></Parameter>" +
                         "<Parameter id='ETA'><Attribute id='Mnemo' value='ETA'/><Attribute id='LongLabel' value='Status word'/><Attribute id='mbAddress' value='3201'/></Parameter>";
            foreach (string parameter in BasicParameters.Concat(new[] { "TWOE=No", "TWOC=No", "TTOB=2", "ETHL=Freewheel" })
                         .Concat(Enumerable.Range(1, 82).Select(i => "P" + i.ToString("000") + "=" + (i == 51 ? "3201" : "0"))))
            {
                ram += "<Parameter id='" + parameter.Split('=')[0] + "'><Attribute id='Value' value='" + parameter.Split('=')[1] + "'/></Parameter>";
            }
            return "<Model id='DeviceParameters'><Configuration id='RAM'>" + ram + "</Configuration>" +
                   "<Group id='EthernetParameterBasicGroup'>" + string.Concat(BasicParameters.Select(p => "<ParameterRef path='CFG#RAM|PRM#" + p.Split('=')[0] + "'/>")) + "</Group>" +
                   "<Group id='IOScanParametersGroup'><ParameterRef path='CFG#RAM|PRM#ETA'/></Group></Model>";
        }

        private static string Print(params object[] arguments)
        {
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), Device(), string.Empty,
                       "<Service type='AtsOptimumEthernetServices.Print.CustomDataToPrint'/>"))
            {
                return (string)kernel.Drive.ExecuteSynchronousDeviceService("CustomDataToPrint", arguments)[0];
            }
        }

        private static string Value(XmlDocument table, string row)
        {
            return ((XmlElement)table.SelectSingleNode("//Parameter[@id='" + row + "']/Attribute[@colId='CurrentValue']")).GetAttribute("value");
        }

        [Fact]
        public void TheEmbeddedPortIsPrintedWithItsAddressesAndTheChannelsOfItsIOScanner()
        {
            var table = new XmlDocument();
            table.LoadXml(Print(false, "Ethernet", "EmbeddedEthernetCustomPrintData", "Table", null));

            Assert.Equal("Ethernet", table.DocumentElement.GetAttribute("label"));
            Assert.Equal(new[] { "descriptor=LongLabel", "display=CurrentValue" },
                table.SelectNodes("//FdtMapping").Cast<XmlElement>().Select(m => m.GetAttribute("fdtId") + "=" + m.GetAttribute("id")));
            // The name's words hold two characters each, the first in the high byte.
            Assert.Equal("ATS1", Value(table, "devicename"));
            Assert.Equal("192.168.1.10", Value(table, "ipaddress"));
            Assert.Equal("255.255.255.0", Value(table, "subnetmask"));
            // Only the channels on a scanned address are printed: P051 is input channel 1.
            Assert.Equal("ETA : Status word : 3201", Value(table, "51"));
            Assert.Single(table.SelectNodes("//NestedTable[@label='Inputs Drive to Controller: ']/Parameter"));
            Assert.Empty(table.SelectNodes("//NestedTable[@label='Outputs Controller to Drive: ']/Parameter"));
            // The report runs to its last section.
            Assert.NotNull(table.SelectSingleNode("//NestedTable[@id='IP Master']"));
        }

        /// <summary>
        /// A download packs the embedded port's configuration file, made from the drive's model,
        /// under the drive's path for it, with its MD5 as the signature file; a file already packed
        /// is left as it is.
        /// </summary>
        [Fact]
        public void ADownloadPacksTheEmbeddedPortsFileWithItsSignatureOnce()
        {
            string device = "<Model id='DeviceParameters'><Configuration id='EtherNetFileRelatedParameters'>" +
                            "<Parameter id='BASIC_BOARD_EncoderFile_Name'><Attribute id='Value' value='CommEmbeddedCfg'/></Parameter>" +
                            "<Parameter id='BASIC_BOARD_File_Path'><Attribute id='Value' value='/Conf/1/BAS/IPCL/Config.eth'/></Parameter>" +
                            "<Parameter id='BASIC_BOARD_Signature_File_Path'><Attribute id='Value' value='/Conf/1/BAS/IPCL/Config.sig'/></Parameter></Configuration>" +
                            "<Configuration id='Files'><Parameter id='Conf'><Attribute id='value' value='0102'/></Parameter></Configuration>" +
                            "<File id='CommEmbeddedCfg' version='V1' encoder='ComOptionEncoder'><Element path='CFG#Files|PRM#Conf|ATB#value'/></File></Model>";
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), device, string.Empty,
                       "<Service type='AtsOptimumEthernetServices.EmbeddedEthernetService'/>"))
            {
                var packed = new SortedDictionary<string, byte[]>();
                Assert.True(kernel.Drive.InitSynchronousDeviceService("EmbeddedEthernetService"));

                Assert.Equal(new object[] { true }, kernel.Drive.ExecuteSynchronousDeviceService("EmbeddedEthernetService", packed, "CommEmbeddedCfg", "V1"));
                Assert.Null(kernel.Drive.ExecuteSynchronousDeviceService("EmbeddedEthernetService", packed, "CommEmbeddedCfg", "V1"));

                Assert.Equal(new[] { "/Modules/Conf/1/BAS/IPCL/Config.eth", "/Modules/Conf/1/BAS/IPCL/Config.sig" }, packed.Keys);
                Assert.Equal(MD5.Create().ComputeHash(packed["/Modules/Conf/1/BAS/IPCL/Config.eth"]), packed["/Modules/Conf/1/BAS/IPCL/Config.sig"]);
            }
        }

        /// <summary>
        /// Each section of both reports closes the tables it opens, so the last section stands right
        /// under the table, in the advanced report of a drive without RSTP and generic advanced settings too.
        /// </summary>
        [Theory]
        [InlineData("EmbeddedEthernetCustomPrintData")]
        [InlineData("OptionEthernetCustomPrintData")]
        public void EachSectionOfTheReportStandsUnderTheTable(string dataSource)
        {
            var table = new XmlDocument();
            table.LoadXml(Print(false, "Ethernet", dataSource, "Table", null));

            Assert.Equal("ParameterTable", table.SelectSingleNode("//NestedTable[@id='IP Master']").ParentNode.Name);
        }

        [Fact]
        public void TooFewArgumentsOrAnotherDataSourceGiveTheEmptyTable()
        {
            Assert.Contains("id=\"Empty\"", Print(false, "Ethernet", "EmbeddedEthernetCustomPrintData", "Table"));
            Assert.Contains("id=\"Empty\"", Print(false, "Ethernet", "ProfinetCustomPrintData", "Table", null));
        }
    }
}
