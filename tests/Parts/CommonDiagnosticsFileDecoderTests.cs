using System.Collections.Generic;
using System.IO;
using CommonDiagnosticsFileDecoder;
using Xunit;

namespace Dtm.Tests.Parts
{
    public class CommonDiagnosticsFileDecoderTests
    {
        private static EthernetDiagFileTemplate Template()
        {
            string path = Path.GetTempFileName();
            System.IO.File.WriteAllText(path,
                "<FileStructure><File><FileName>fdr</FileName><ParametersCollection>" +
                "<ParameterDataStructure><Code>IP</Code><Index>0</Index><NumberOfBytes>4</NumberOfBytes><CustomDataType>IPAddress</CustomDataType></ParameterDataStructure>" +
                "<ParameterDataStructure><Code>ERR</Code><Index>4</Index><NumberOfBytes>1</NumberOfBytes><CustomDataType>FDRError</CustomDataType></ParameterDataStructure>" +
                "<ParameterDataStructure><Code>ST</Code><Index>5</Index><NumberOfBytes>1</NumberOfBytes><CustomDataType>FDRStatus</CustomDataType></ParameterDataStructure>" +
                "</ParametersCollection></File></FileStructure>");
            var template = new EthernetDiagFileTemplate();
            template.CreateFileStructureTemplate(path);
            System.IO.File.Delete(path);
            return template;
        }

        [Fact]
        public void FdrFieldsTakeTheDeviceParametersOfEachDecoder()
        {
            string system = DriveModuleKernel.DeviceParameters("FDR1=value='System error'", "FDS1=value='System status'");
            string device = DriveModuleKernel.DeviceParameters("FDR1=value='Read fail'", "FDS1=value='Operational'",
                "FDR0=value='No file'", "FDS0=value='Idle'");
            byte[] file = { 10, 0, 0, 7, 9, 9 };
            using (var kernel = new DriveModuleKernel(system, device, string.Empty, string.Empty))
            {
                Dictionary<string, object> fdr = new FdrFileDecoder(Template(), file, kernel.Drive).DecodeFileData();
                Assert.Equal("10.0.0.7", fdr["IP"]);
                Assert.Equal("Read fail", fdr["ERR"]);
                Assert.Equal("Operational", fdr["ST"]);

                Dictionary<string, object> embedded = new EmbeddedFdrFileDecoder(Template(), file, kernel.Drive).DecodeFileData();
                Assert.Equal("No file", embedded["ERR"]);
                Assert.Equal("Idle", embedded["ST"]);

                // The advanced board's decoder reads the parameters of the device's parent.
                Dictionary<string, object> advanced = new AdvanceFdrFileDecoder(Template(), file, kernel.Drive).DecodeFileData();
                Assert.Equal("System error", advanced["ERR"]);
                Assert.Equal("System status", advanced["ST"]);
            }

            // Without a device the FDR fields are left out and the file fields still decode.
            Dictionary<string, object> alone = new FdrFileDecoder(Template(), file, null).DecodeFileData();
            Assert.Equal(new[] { "IP" }, alone.Keys);
        }
    }
}
