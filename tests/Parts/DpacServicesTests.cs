using System.Xml;
using Xunit;

namespace Dtm.Tests.Parts
{
    public class DpacServicesTests
    {
        /// <summary>
        /// The dPAC print service, held by the drive of a kernel without its parameters model:
        /// the EtherNet/IP custom table keeps its title and its two labelled columns, and any
        /// other call gives the empty table.
        /// </summary>
        [Fact]
        public void CustomTableToPrintCarriesItsTitleAndColumns()
        {
            string service = "<Service type='ZenbeLio.OB.dPAC.ServicesV1.CustomDataToPrint'/>";
            using (SafetyModuleKernel kernel = new SafetyModuleKernel("1234", string.Empty, service))
            {
                XmlDocument table = new XmlDocument();
                table.LoadXml((string)kernel.Run("CustomDataToPrint", false, "EtherNet/IP Modbus TCP Custom", "EtherNetIPModbusTCPCustom", "#Fieldbus", null)[0]);
                Assert.Equal("EtherNet/IP Modbus TCP Custom", table.DocumentElement.GetAttribute("label"));
                Assert.Equal("LongLabel", ((XmlElement)table.SelectSingleNode("//FdtMapping[@fdtId='descriptor']")).GetAttribute("id"));
                Assert.Equal("Current value ", ((XmlElement)table.SelectSingleNode("//ColumnHeader[@id='CurrentValue']")).GetAttribute("label"));

                table.LoadXml((string)kernel.Run("CustomDataToPrint", false, "Title")[0]);
                Assert.Equal("Empty", table.DocumentElement.GetAttribute("id"));
            }
        }
    }
}
