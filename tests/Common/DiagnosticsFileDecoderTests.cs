using System.Collections.Generic;
using System.IO;
using DiagnosticsFileDecoder;
using Xunit;

namespace Dtm.Tests.Common
{
    public class DiagnosticsFileDecoderTests
    {
        private static EthernetDiagFileTemplate Template(string parameters, uint dynamicMapping = 0)
        {
            string path = Path.GetTempFileName();
            System.IO.File.WriteAllText(path,
                "<FileStructure><File><FileName>diag</FileName><DynamicMapping>" + dynamicMapping +
                "</DynamicMapping><ParametersCollection>" + parameters + "</ParametersCollection></File></FileStructure>");
            var template = new EthernetDiagFileTemplate();
            template.CreateFileStructureTemplate(path);
            System.IO.File.Delete(path);
            return template;
        }

        private static string Param(string code, uint index, uint length, DataType type, uint order = 0) =>
            "<ParameterDataStructure><Code>" + code + "</Code><Index>" + index + "</Index><NumberOfBytes>" + length +
            "</NumberOfBytes><CustomDataType>" + type + "</CustomDataType><Order>" + order + "</Order></ParameterDataStructure>";

        [Fact]
        public void DecodesEachTemplateFieldFromTheFileBytes()
        {
            var template = Template(
                Param("MAC", 0, 3, DataType.MACAddress) + Param("IP", 3, 4, DataType.IPAddress) +
                Param("U32", 7, 4, DataType.UInt32) + Param("U16", 11, 2, DataType.UInt16) +
                Param("NAME", 13, 4, DataType.AsciiString));
            byte[] data = { 0x00, 0x1A, 0x2B, 192, 168, 0, 7, 0, 0, 1, 2, 0x01, 0x00, (byte)'A', (byte)'B', 0, (byte)' ' };

            Dictionary<string, object> result = new FileDecoder(template, data).DecodeFileData();

            Assert.Equal("00-1A-2B", result["MAC"]);
            Assert.Equal("192.168.0.7", result["IP"]);
            Assert.Equal(258u, result["U32"]);
            Assert.Equal((ushort)256, result["U16"]);
            Assert.Equal("AB", result["NAME"]);
        }

        [Fact]
        public void FieldPastTheEndOfAShortFileIsSkipped()
        {
            var template = Template(Param("A", 0, 2, DataType.UInt16) + Param("B", 2, 4, DataType.UInt32));

            var result = new FileDecoder(template, new byte[] { 0, 5, 1 }).DecodeFileData();

            Assert.Equal((ushort)5, result["A"]);
            Assert.False(result.ContainsKey("B"));
        }

        [Fact]
        public void TemplateNotLoadedDecodesNothing()
        {
            Assert.Empty(new FileDecoder(new EthernetDiagFileTemplate(), new byte[8]).DecodeFileData());
        }

        [Fact]
        public void DynamicMappingPacksTheFlaggedFieldsAfterTheHeader()
        {
            // Header bytes 2 and 3 give the flags: bit string 0110... flags orders 1 and 2.
            var template = Template(Param("IP", 40, 4, DataType.IPAddress, 1) + Param("U16", 50, 2, DataType.UInt16, 2), 1);
            byte[] data = { 0, 0, 0x60, 0x00, 10, 0, 0, 1, 0x12, 0x34 };

            var result = new FileDecoder(template, data).DecodeFileData();

            Assert.Equal("10.0.0.1", result["IP"]);
            Assert.Equal((ushort)0x1234, result["U16"]);
        }

        [Fact]
        public void ASecondFileReadsItsUnflaggedFieldsAtTheTemplateIndex()
        {
            var template = Template(Param("IP", 6, 4, DataType.IPAddress, 1) + Param("U16", 10, 2, DataType.UInt16, 2), 1);
            new FileDecoder(template, new byte[] { 0, 0, 0x60, 0x00, 10, 0, 0, 1, 0x12, 0x34 }).DecodeFileData();

            // Only order 2 is flagged now: U16 moves to byte 4 and IP stays at its template index 6.
            var result = new FileDecoder(template, new byte[] { 0, 0, 0x20, 0x00, 0x56, 0x78, 192, 168, 1, 2 }).DecodeFileData();

            Assert.Equal((ushort)0x5678, result["U16"]);
            Assert.Equal("192.168.1.2", result["IP"]);
        }

        [Fact]
        public void FdrCodesAreShownAsTheirResourceText()
        {
            var template = Template(Param("ERR", 0, 2, DataType.FDRError) + Param("ST", 2, 2, DataType.FDRStatus) +
                                    Param("UNK", 4, 2, DataType.FDRStatus));

            var result = new FdrFileDecoder(template, new byte[] { 0, 12, 0, 2, 0, 3 }).DecodeFileData();

            Assert.Equal("Failed to read config file", result["ERR"]);
            Assert.Equal("Connected", result["ST"]);
            Assert.Null(result["UNK"]);
        }
    }
}
