using System.Linq;
using AtsOptimumServicesCommon.BaseTransferService;
using Xunit;

namespace Dtm.Tests.Parts
{
    [Collection("ArchitectureKernel")]
    public class AtsOptimumServicesCommonTests
    {
        private static string NotFactFile(string id) =>
            "<File id='" + id + "' version='V1' encoder='AtsOptimumCfgCommonNotFactVarFileEncoder.CfgCommonNotFactVarFileEncoder'>" +
            "<Element path='CFG#Files|PRM#VarSize|ATB#value'/><Element path='CFG#Files|PRM#Id|ATB#value'/><Element path='CFG#Files|PRM#Image|ATB#value'/>" +
            "<Element path='CFG#RAM|PRM#AUBD|ATB#value'/></File>";

        private const string Files =
            "<Configuration id='Files'><Parameter id='VarSize'><Attribute id='value' value='2'/></Parameter>" +
            "<Parameter id='Id'><Attribute id='value' value='4660'/></Parameter><Parameter id='Image'><Attribute id='value' value=''/></Parameter></Configuration>" +
            "<Configuration id='RAM'><Parameter id='AUBD'><Attribute id='value' type='UInt16' value='5'/></Parameter></Configuration>";

        /// <summary>
        /// The data to download holds each file of the drive's model, a shared one under ConfCmn and
        /// the others under Conf0, beside the fixed files every package carries.
        /// </summary>
        [Fact]
        public void TheDownloadDataPlacesSharedFilesUnderConfCmnAndTheOthersUnderConf0()
        {
            string deviceModel = "<Model id='DeviceParameters'>" + Files + NotFactFile("CfgCommonNotFactVar") + NotFactFile("CfgDriveVar") + "</Model>";
            using (var kernel = new DriveModuleKernel(DriveModuleKernel.DeviceParameters(), deviceModel, string.Empty, string.Empty))
            {
                var data = new ConfigurationDataHandler(kernel.Drive).EncodeTheDataToDownload();

                Assert.Equal(new[] { "/Common/CfgBaseNotFactVar.cfg", "/Custom/Conf0/CfgDriveVar.cfg", "/Custom/Conf0/Consistent.log",
                                     "/Custom/ConfCmn/CfgCommonNotFactVar.cfg", "MANIFEST.MF" }, data.Keys.ToArray());
                Assert.NotEmpty(data["/Custom/ConfCmn/CfgCommonNotFactVar.cfg"]);
            }
        }
    }
}
