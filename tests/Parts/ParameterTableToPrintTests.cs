using System.Linq;
using System.Xml;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The ATS48Plus parameter table to print (008) on the printing base: a group of the drive's parameter model as the printed table.</summary>
    [Collection("ArchitectureKernel")]
    public class ParameterTableToPrintTests
    {
        private const string Device =
            "<Model id='DeviceParameters'><Configuration id='RAM'>" +
            "<Parameter id='ACC'><Attribute id='Code' value='ACC'/><Attribute id='LongLabel' value='Acceleration'/><Attribute id='CurrentValue' type='UInt16' value='30'/></Parameter>" +
            "<Parameter id='DEC'><Attribute id='Code' value='DEC'/><Attribute id='LongLabel' value='Deceleration'/></Parameter></Configuration>" +
            "<Group id='ParametersListDataSources'><ParameterRef path='CFG#RAM|PRM#ACC'/><Group id='Ramps'><ParameterRef path='CFG#RAM|PRM#DEC'/></Group></Group>" +
            "<Group id='Other'><ParameterRef path='CFG#RAM|PRM#ACC'/></Group></Model>";

        private static XmlDocument Print(string path)
        {
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), Device, string.Empty, "<Service type='Ats48PlusDtmServices.Print.AtlasGetParameterTableToPrint'/>"))
            {
                var table = new XmlDocument();
                table.LoadXml((string)kernel.Drive.ExecuteSynchronousDeviceService("GetParameterTableToPrint", path, "Settings")[0]);
                return table;
            }
        }

        [Fact]
        public void TheDataSourceGroupIsPrintedWithTheColumnsTheDriveMapsAndItsSubgroupsNested()
        {
            XmlDocument table = Print("MDL#DeviceParameters|GRP#ParametersListDataSources");

            Assert.Equal("Settings", table.DocumentElement.GetAttribute("label"));
            Assert.Equal(new[] { "ParamCodeHeader=Code", "PASEcatLongLabel=LongLabel", "ParamValue=CurrentValue", "ParamStorageCat=MinValue", "ParamProtect=MaxValue", "APrtDateAndTime=Modified" },
                table.SelectNodes("//FdtMapping").Cast<XmlElement>().Select(m => m.GetAttribute("fdtId") + "=" + m.GetAttribute("id")));
            Assert.Equal(6, table.SelectNodes("/ParameterTable/TableHeader/ColumnHeader").Count);
            Assert.Equal("30", ((XmlElement)table.SelectSingleNode("/ParameterTable/Parameter[@id='ACC']/Attribute[@colId='CurrentValue']")).GetAttribute("value"));
            Assert.Equal("Deceleration", ((XmlElement)table.SelectSingleNode("/ParameterTable/NestedTable[@id='Ramps']/Parameter[@id='DEC']/Attribute[@colId='LongLabel']")).GetAttribute("value"));
        }

        [Fact]
        public void AGroupOutsideTheDataSourcesGetsNoColumns()
        {
            XmlDocument table = Print("MDL#DeviceParameters|GRP#Other");

            Assert.Empty(table.SelectNodes("//FdtMapping|//ColumnHeader"));
            Assert.NotNull(table.SelectSingleNode("/ParameterTable/Parameter[@id='ACC']"));
        }
    }
}
