using System;
using System.IO;
using System.Linq;
using System.Xml;
using ArchitectureLayer.Kernel;
using CommonTools.IO;
using KernelInterfaces.Techno;
using ParametersManager.Valorizations.Files;
using ParametersManager.Valorizations.Model;
using RENLAVO.SysDev.Architecture;
using Xunit;
using SafetyFilesService = ZenbeLio.OB.SafetyV2Services.Services.SafetyFilesService;

namespace Dtm.Tests.Encoders
{
    /// <summary>
    /// A drive with its safety module: the drive's parameters, the module's safety parameters and
    /// CRCs with the safety file, the module's device (which tells the file's size) and the
    /// system device's topology with the safety passwords.
    /// </summary>
    public sealed class SafetyDevice : IDisposable
    {
        public const string File = "CfgSafetyCustomVar";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "safety-" + Guid.NewGuid().ToString("N"));

        public SafetyDevice(int sc29, int sc27, int sc28, int sc25)
        {
            Directory.CreateDirectory(this.folder);
            string drive = this.Write("drive.xml",
                "<Model id='DeviceParameters'><Configuration id='RAM'>" +
                "<Parameter id='O3SV'><Attribute id='Value' type='UInt16' value='258'/></Parameter>" +
                "<Parameter id='HMIS'><Attribute id='Value' type='UInt16' value='0'/></Parameter>" +
                "</Configuration></Model>");
            string safety = this.Write("safety.xml",
                "<Model id='DeviceParameters'>" +
                "<Configuration id='Files'>" +
                "<Parameter id='Size'><Attribute id='value' value='46'/></Parameter>" +
                "<Parameter id='Version'><Attribute id='value' value='3'/></Parameter>" +
                "<Parameter id='Content'><Attribute id='value' value='0'/></Parameter>" +
                "</Configuration>" +
                "<Configuration id='SafetyParameters'>" +
                Parameter("SC29", 100, "UInt16", sc29) + Parameter("SC27", 101, "Int16", sc27) +
                Parameter("SC28", 102, "UInt16", sc28) + Parameter("SC25", 103, "Int16", sc25) +
                "</Configuration>" +
                "<Configuration id='Safety_CRCs'>" +
                "<Parameter id='DataValidity'><Attribute id='Value' type='UInt16' value='0'/></Parameter>" +
                "<Parameter id='CRC1'><Attribute id='Value' type='UInt16' value='0'/></Parameter>" +
                "<Parameter id='CRC2'><Attribute id='Value' type='UInt16' value='0'/></Parameter>" +
                "</Configuration>" +
                "<File id='" + File + "' version='V1' encoder='CommonSafetyEncoder.SafetyConfigurationEncoder'>" +
                "<Element path='CFG#Files|PRM#Size|ATB#value'/><Element path='CFG#Files|PRM#Version|ATB#value'/>" +
                "<Element path='CFG#Files|PRM#Content|ATB#value'/></File>" +
                "</Model>");
            string topology = this.Write("topology.xml",
                "<Model id='Topology'><Configuration id='System_Current'><Configuration id='Drive_Current'><Configuration id='OB3_Current'>" +
                "<Parameter id='OB3_Identification'><Attribute id='OB3_CardType' value='136'/>" +
                "<Attribute id='OB3_SM_DTM_PWD' value='1234'/><Attribute id='OB3_SM_DTM_DRV_PWD' value='1234'/></Parameter>" +
                "</Configuration></Configuration></Configuration></Model>");
            this.Kernel = new ArchitectureKernel("DOM", ".", new FilesManager("SafetyEncoderTests", null));
            XmlDocument modules = new XmlDocument();
            modules.LoadXml(
                "<Modules>" +
                Brick("DEV#Drive", drive) +
                "<Module id='DEV#Drive$DEV#OB3'>" +
                "<Brick id='DeviceModule.CD.ParameterModel' type='Dtm.Tests.Encoders.EncoderTestBrick'><BrickDefinition><Model file='" + safety + "'/></BrickDefinition></Brick>" +
                "<Brick id='DeviceModule.DD.Device' type='RENLAVO.SysDev.Architecture.DeviceBrick'/></Module>" +
                "<Module id='SystemDeviceModule'>" +
                "<Brick id='SystemDeviceModule.CD.ParameterModel' type='Dtm.Tests.Encoders.EncoderTestBrick'><BrickDefinition><Model file='" + topology + "'/></BrickDefinition></Brick></Module>" +
                "</Modules>");
            this.Kernel.LoadModules(modules);
            DeviceBrick module = this.Kernel.ElementsProvider.GetElement<DeviceBrick>("DOM#DEV#Drive$DEV#OB3#DeviceModule.DD.Device");
            this.Kernel.ServicesManager.RegisterService(new SafetyFilesService(module));
            this.Model = this.Kernel.ElementsProvider.GetElement<EncoderTestBrick>("DOM#DEV#Drive$DEV#OB3#DeviceModule.CD.ParameterModel").GetModel("DeviceParameters");
        }

        public ArchitectureKernel Kernel { get; }

        public IModel Model { get; }

        public string Value(string configuration, string parameter) =>
            this.Model.GetConfiguration(configuration).GetParameter(parameter).GetAttributeValue("Value");

        public void SetValue(string configuration, string parameter, string value) =>
            this.Model.GetConfiguration(configuration).GetParameter(parameter).SetAttributeValue("Value", value, true);

        private static string Parameter(string id, int index, string type, int value) =>
            "<Parameter id='" + id + "'><Attribute id='Value' type='" + type + "' value='" + value + "'/>" +
            "<Attribute id='IndexA' type='UInt16' value='" + index + "'/></Parameter>";

        private static string Brick(string module, string model) =>
            "<Module id='" + module + "'><Brick id='DeviceModule.CD.ParameterModel' type='Dtm.Tests.Encoders.EncoderTestBrick'>" +
            "<BrickDefinition><Model file='" + model + "'/></BrickDefinition></Brick></Module>";

        private string Write(string name, string xml)
        {
            string path = Path.Combine(this.folder, name);
            System.IO.File.WriteAllText(path, xml);
            return path;
        }

        public void Dispose()
        {
            this.Kernel.Release();
            Directory.Delete(this.folder, true);
        }
    }

    public class SafetyEncoderTests
    {
        [Fact]
        public void SafetyConfigurationRoundTripsWithItsCrcs()
        {
            using (SafetyDevice device = new SafetyDevice(1, -5, 0x1234, 300))
            using (SafetyDevice fresh = new SafetyDevice(0, 0, 0, 0))
            {
                byte[] data = device.Model.GetFileContent(SafetyDevice.File, "V1", "");
                // 46 bytes of data (the size the module's files service gives) and 12 of header and CRCs.
                Assert.Equal(58, data.Length);
                Assert.Equal(new byte[] { 1, 0, 3, 0, 48, 0, 3, 0, 1, 0, 2, 0, 2, 1, 2, 0, 26, 0, 4, 0, 100, 0, 2, 1, 1, 0 }, data.AsSpanPrefix(26));
                byte[] values = { 1, 0, 0xFB, 0xFF, 0x34, 0x12, 0x2C, 0x01 };
                ushort crc16 = new CommonDtmShared.SafetyModule.Crc16(0xFFFF).ComputeChecksum(values);
                Assert.Equal(crc16.ToString(), device.Value("Safety_CRCs", "CRC1"));
                Assert.Equal(crc16, BitConverter.ToUInt16(data, 50));
                Assert.Equal(Enumerable.Reverse(CRC32.ComputeCRC(data)), data.Skip(54));

                Assert.True(fresh.Model.SetFileContent(SafetyDevice.File, "V1", data, "", "Upload"));
                Assert.Equal("1", fresh.Value("SafetyParameters", "SC29"));
                Assert.Equal("-5", fresh.Value("SafetyParameters", "SC27"));
                Assert.Equal(0x1234.ToString(), fresh.Value("SafetyParameters", "SC28"));
                Assert.Equal("300", fresh.Value("SafetyParameters", "SC25"));
                Assert.Equal("1", fresh.Value("Safety_CRCs", "DataValidity"));
            }
        }

        [Fact]
        public void CorruptedCrcIsRefused()
        {
            using (SafetyDevice device = new SafetyDevice(1, -5, 0x1234, 300))
            {
                byte[] data = device.Model.GetFileContent(SafetyDevice.File, "V1", "");
                Assert.Equal(TypeOfDatasetChange.NoChange, device.Model.ValidateFileContent(SafetyDevice.File, "V1", data, ""));
                data[data.Length - 1] ^= 0x01;
                Assert.Equal(TypeOfDatasetChange.ConfigurationChanged, device.Model.ValidateFileContent(SafetyDevice.File, "V1", data, ""));

                // Export needs the validated configuration's CRC1 to be the CRC of its parameters.
                device.SetValue("Safety_CRCs", "CRC2", "4660");
                Assert.Equal(new byte[] { 1 }, device.Model.GetFileContent(SafetyDevice.File, "V1", "ExportCFG"));
                device.SetValue("Safety_CRCs", "CRC1", (ushort.Parse(device.Value("Safety_CRCs", "CRC1")) ^ 0x0100).ToString());
                Assert.Equal(new byte[] { 0 }, device.Model.GetFileContent(SafetyDevice.File, "V1", "ExportCFG"));
            }
        }
    }
}
