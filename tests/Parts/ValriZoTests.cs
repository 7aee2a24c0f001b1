using System.Linq;
using System.Xml;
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
    }
}
