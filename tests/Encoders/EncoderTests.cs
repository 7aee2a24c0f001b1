using System;
using System.IO;
using System.Linq;
using System.Xml;
using ArchitectureLayer.Kernel;
using ArchitectureLayer.Services;
using CommonParameterTemplates;
using CommonTools.IO;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Services;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Files;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using Xunit;

namespace Dtm.Tests.Encoders
{
    /// <summary>The device parameters manager, owning the parameters manager services as a device brick does.</summary>
    public class EncoderTestBrick : ParametersManagerBrick, IServiceOwner
    {
    }

    /// <summary>
    /// A device whose parameter model (written by the test) declares its files and their encoders;
    /// the kernel loads it as the device parameters brick that the encoders look up.
    /// </summary>
    public sealed class Device : IDisposable
    {
        private const string FileHeader = "<Element path='CFG#Files|PRM#Size|ATB#value'/><Element path='CFG#Files|PRM#Id|ATB#value'/>";

        private readonly string modelFile = Path.Combine(Path.GetTempPath(), "encoders-" + Guid.NewGuid().ToString("N") + ".xml");

        public Device(int acc, int dec, int trm, string configurations = "")
        {
            string compare = "<Attribute id='CompareValue' value=''/><Attribute id='IsDifferentFromValue' type='Boolean' value='false'/>";
            File.WriteAllText(this.modelFile,
                "<Model id='DeviceParameters'>" +
                "  <Configuration id='Files'>" +
                "    <Parameter id='Size'><Attribute id='value' value='8'/></Parameter>" +
                "    <Parameter id='VarSize'><Attribute id='value' value='4'/></Parameter>" +
                "    <Parameter id='Id'><Attribute id='value' value='4660'/></Parameter>" +
                "    <Parameter id='Image'><Attribute id='value' value=''/></Parameter>" +
                "    <Parameter id='Conf'><Attribute id='value' value=''/></Parameter>" +
                "  </Configuration>" +
                "  <Configuration id='RAM'>" +
                "    <Parameter id='ACC'><Attribute id='value' type='UInt16' value='" + acc + "'/>" + compare + "</Parameter>" +
                "    <Parameter id='DEC'><Attribute id='value' type='Int32' value='" + dec + "'/>" + compare + "</Parameter>" +
                "    <Parameter id='TRM'><Attribute id='value' type='Int16' value='" + trm + "'/>" + compare + "</Parameter>" +
                "    <Parameter id='AUBD'><Attribute id='value' type='UInt16' value='" + acc + "'/></Parameter>" +
                "    <Parameter id='EUBD'><Attribute id='value' type='Int16' value='" + trm + "'/></Parameter>" +
                "    <Parameter id='PAN0'><Attribute id='Value' type='UInt16' value='" + acc + "'/></Parameter>" +
                "    <Parameter id='PAN1'><Attribute id='Value' type='UInt16' value='" + (acc + 1) + "'/></Parameter>" +
                "  </Configuration>" +
                StormProtection("GenericInformation") + StormProtection("GenericInformationAdvanced") + configurations +
                "  <Configuration id='Multi'>" +
                "    <Parameter id='M1' class='CommonParameterTemplates.DeviceParameter'><Attribute id='Value' type='Int32' value='0'/></Parameter>" +
                "    <Parameter id='M2' class='CommonParameterTemplates.DeviceParameter'><Attribute id='Value' type='UInt16' value='0'/></Parameter>" +
                "  </Configuration>" +
                "  <Configuration id='EmbeddedWhiteListConfiguration'>" +
                "    <Parameter id='IPAddress1'><Attribute id='Value' value='10.0.0.1'/></Parameter>" +
                "    <Parameter id='WhiteList_Access1'><Attribute id='Value' type='UInt16' value='1'/></Parameter>" +
                "  </Configuration>" +
                "  <Configuration id='SecurityPolicyConfiguration'>" +
                "    <Parameter id='SecurityPolicyPrm' class='CommonParameterTemplates.CALSecurityPolicyParameters'/>" +
                "  </Configuration>" +
                Params("Ats48Plus", "ATS48PlusFileEncoder") + Params("AtsBasic", "AtsBasicFileEncoder") +
                Multi("Ats48Plus", "ATS48PlusFileEncoder") + Multi("AtsBasic", "AtsBasicFileEncoder") +
                NotFact("Ats48Plus", "CfgCommonNotFactVarFileEncoder") + NotFact("AtsBasic", "AtsBasicCfgCommonNotFactVarFileEncoder") +
                NotFact("AtsOptimum", "AtsOptimumCfgCommonNotFactVarFileEncoder") +
                "  <File id='PrdConfigPackCompat' version='V1' encoder='PrdConfigPackCompatFileEncoder.PrdConfigPackCompatEncoder'>" + FileHeader + "<Element path='CFG#RAM|PRM#ACC|ATB#value'/></File>" +
                "  <File id='ComOption' version='V1' encoder='ComOptionEncoder'><Element path='CFG#Files|PRM#Conf|ATB#value'/></File>" +
                "  <File id='AdvancedEthernet' version='V1' encoder='AdvancedEthernetFileEncoder.AdvancedEtherNet'><Element path='CFG#Files|PRM#Conf|ATB#value'/></File>" +
                "  <File id='BasicEthernet' version='V1' encoder='BasicEthernet'><Element path='CFG#Files|PRM#Conf|ATB#value'/></File>" +
                "  <File id='SecurityPolicy' version='V1' encoder='SecurityFileEncoder.SecurityPolicyFileEncoder.SecurityPolicyFileEncoder'/>" +
                "</Model>");
            this.Kernel = new ArchitectureKernel("DOM", ".", new FilesManager("EncoderTests", null));
            XmlDocument modules = new XmlDocument();
            modules.LoadXml(
                "<Modules><Module id='DEV#Drive'>" +
                "<Brick id='DeviceModule.CD.ParameterModel' type='Dtm.Tests.Encoders.EncoderTestBrick'>" +
                "<BrickDefinition><Model file='" + this.modelFile + "'/></BrickDefinition></Brick></Module>" +
                "<Module id='SystemDeviceModule'><Brick id='SystemDeviceModule.CD.ExtraData.ParameterModel' type='Dtm.Tests.Encoders.EncoderTestBrick'/></Module>" +
                "</Modules>");
            this.Kernel.LoadModules(modules);
            EncoderTestBrick brick = this.Kernel.ElementsProvider.GetElement<EncoderTestBrick>("DOM#DEV#Drive#DeviceModule.CD.ParameterModel");
            this.Kernel.ServicesManager.RegisterService(new ParametersManagerServices(brick));
            this.Model = brick.GetModel("DeviceParameters");
        }

        public ArchitectureKernel Kernel { get; }

        public IModel Model { get; }

        public CALSecurityPolicyParameters Policy =>
            (CALSecurityPolicyParameters)this.Model.GetChild("CFG#SecurityPolicyConfiguration").GetChild("PRM#SecurityPolicyPrm");

        public IAttribute Conf => (IAttribute)this.Model.GetChild("CFG#Files").GetChild("PRM#Conf").GetChild("ATB#value");

        public IAttribute Attribute(string parameter, string attribute = "value") =>
            (IAttribute)this.Model.GetChild("CFG#RAM").GetChild("PRM#" + parameter).GetChild("ATB#" + attribute);

        private static string Params(string id, string encoder) =>
            "<File id='" + id + "' version='V1' encoder='" + encoder + "'>" + FileHeader +
            "<Element path='CFG#RAM|PRM#ACC|ATB#value'/><Element path='CFG#RAM|PRM#DEC|ATB#value'/><Element path='CFG#RAM|PRM#TRM|ATB#value'/></File>";

        private static string Multi(string id, string encoder) =>
            "<File id='" + id + "Multi' version='V1' encoder='" + encoder + "'>" + FileHeader +
            "<Element path='CFG#Multi|PRM#M1|ATB#Value'/><Element path='CFG#Multi|PRM#M2|ATB#Value'/></File>";

        private static string StormProtection(string configuration) =>
            "<Configuration id='" + configuration + "'><Parameter id='StormProtection'><Attribute id='Value' type='UInt16' value='0'/></Parameter></Configuration>";

        private static string NotFact(string id, string encoderNamespace) =>
            "<File id='NotFact" + id + "' version='V1' encoder='" + encoderNamespace + ".CfgCommonNotFactVarFileEncoder'>" +
            "<Element path='CFG#Files|PRM#VarSize|ATB#value'/><Element path='CFG#Files|PRM#Id|ATB#value'/><Element path='CFG#Files|PRM#Image|ATB#value'/>" +
            "<Element path='CFG#RAM|PRM#AUBD|ATB#value'/><Element path='CFG#RAM|PRM#EUBD|ATB#value'/></File>";

        public void Dispose()
        {
            this.Kernel.Release();
            File.Delete(this.modelFile);
        }
    }

    public class EncoderTests
    {
        [Theory]
        [InlineData("Ats48Plus")]
        [InlineData("AtsBasic")]
        public void ParameterFileRoundTripsThroughItsHeaderAndCrc(string file)
        {
            using (Device device = new Device(258, -2, -300))
            using (Device fresh = new Device(0, 0, 0))
            {
                byte[] data = device.Model.GetFileContent(file, "V1", "");
                // 8-byte header (version 1, object id, size + 2, 3 items), 8 data bytes most significant first, CRC.
                Assert.Equal(new byte[] { 0, 1, 0x12, 0x34, 0, 10, 0, 3, 1, 2, 0xFF, 0xFF, 0xFF, 0xFE, 0xFE, 0xD4 }, data.AsSpanPrefix(16));
                Assert.Equal(20, data.Length);

                Assert.True(fresh.Model.SetFileContent(file, "V1", data, "Custom/Conf0", "Upload"));
                Assert.Equal("258", fresh.Attribute("ACC").AsString());
                Assert.Equal("-2", fresh.Attribute("DEC").AsString());
                Assert.Equal("-300", fresh.Attribute("TRM").AsString());
            }
        }

        [Theory]
        [InlineData("Ats48Plus")]
        [InlineData("AtsBasic")]
        public void ParameterFileWithABadCrcIsRefused(string file)
        {
            using (Device device = new Device(258, -2, -300))
            using (Device fresh = new Device(0, 0, 0))
            {
                byte[] data = device.Model.GetFileContent(file, "V1", "");
                data[9] ^= 0x40;
                Assert.False(fresh.Model.SetFileContent(file, "V1", data, "Custom/Conf0", "Upload"));
                Assert.Equal("0", fresh.Attribute("ACC").AsString());
            }
        }

        [Theory]
        [InlineData("Ats48Plus")]
        [InlineData("AtsBasic")]
        public void OnlineCompareFlagsTheDifferenceAndKeepsTheModel(string file)
        {
            using (Device device = new Device(258, -2, -300))
            using (Device other = new Device(258, 7, -300))
            {
                byte[] data = device.Model.GetFileContent(file, "V1", "");
                Assert.True(other.Model.SetFileContent(file, "V1", data, "Custom/Conf0", "OnlineCompare"));
                Assert.Equal("7", other.Attribute("DEC").AsString());
                Assert.True(other.Attribute("DEC", "IsDifferentFromValue").AsBoolean());
                Assert.Equal("-2", other.Attribute("DEC", "CompareValue").AsString());
                Assert.False(other.Attribute("ACC", "IsDifferentFromValue").AsBoolean());
            }
        }

        [Theory]
        [InlineData("NotFactAts48Plus")]
        [InlineData("NotFactAtsBasic")]
        [InlineData("NotFactAtsOptimum")]
        public void VariableFileKeepsEachParameterAtItsEnumPosition(string file)
        {
            using (Device device = new Device(513, 0, -3))
            using (Device fresh = new Device(0, 0, 0))
            {
                byte[] data = device.Model.GetFileContent(file, "V1", "");
                Assert.Equal(new byte[] { 0, 1, 0x12, 0x34, 0, 6, 0, 2, 2, 1, 0xFF, 0xFD }, data.AsSpanPrefix(12));

                Assert.True(fresh.Model.SetFileContent(file, "V1", data, "Custom/Conf0", "Upload"));
                Assert.Equal("513", fresh.Attribute("AUBD").AsString());
                Assert.Equal("-3", fresh.Attribute("EUBD").AsString());
            }
        }

        /// <summary>A 16-bit value in a 4-byte slot keeps its value, most significant first and zero-filled.</summary>
        [Theory]
        [InlineData(typeof(global::CfgCommonNotFactVarFileEncoder.CfgCommonNotFactVarFileEncoder))]
        [InlineData(typeof(AtsBasicCfgCommonNotFactVarFileEncoder.CfgCommonNotFactVarFileEncoder))]
        [InlineData(typeof(AtsOptimumCfgCommonNotFactVarFileEncoder.CfgCommonNotFactVarFileEncoder))]
        [InlineData(typeof(AtsBasicCfgHmiPresenceTokenMenuVarFileEncoder.CfgHmiPresenceTokenMenuVarFileEncoder))]
        [InlineData(typeof(PrdConfigPackCompatFileEncoder.PrdConfigPackCompatEncoder))]
        public void SixteenBitValueInAFourByteSlotKeepsItsValue(Type encoder)
        {
            using (Device device = new Device(258, 0, 0))
            {
                object bytes = encoder.GetMethod("GetBytesOfAttribute").Invoke(Activator.CreateInstance(encoder), new object[] { device.Attribute("ACC"), 4 });
                Assert.Equal(new byte[] { 0, 0, 1, 2 }, bytes);
            }
        }

        /// <summary>In a configuration other than Conf0, a parameter with no value there keeps its slot (zero), so the next one stays where the decoder reads it.</summary>
        [Theory]
        [InlineData("Ats48Plus")]
        [InlineData("AtsBasic")]
        public void ParameterWithoutAValueInTheConfigurationKeepsItsSlot(string file)
        {
            using (Device device = new Device(0, 0, 0))
            {
                Assert.True(device.Model.GetConfiguration("Multi").GetParameter("M2").SetAttributeValue("CusConf1Value", "258"));
                byte[] data = device.Model.GetFileContent(file + "Multi", "V1", "/Custom/Conf1");
                Assert.Equal(new byte[] { 0, 0, 0, 0, 1, 2, 0, 0 }, data.Skip(8).Take(8));
            }
        }

        /// <summary>A parameter without a place in the compatibility file yields no file rather than a partly filled one.</summary>
        [Fact]
        public void CompatibilityFileWithAParameterWithoutAPlaceIsNotEncoded()
        {
            using (Device device = new Device(0, 0, 0))
            {
                Assert.Null(device.Model.GetFileContent("PrdConfigPackCompat", "V1", ""));
            }
        }

        [Fact]
        public void ComOptionFileOfTheConfigurationSizeRoundTripsAndOthersAreRefused()
        {
            using (Device device = new Device(0, 0, 0))
            {
                byte[] configuration = new byte[3046];
                configuration[0] = 0x5A;
                configuration[3045] = 0xA5;
                Assert.False(device.Model.SetFileContent("ComOption", "V1", new byte[100], "", "Upload"));
                Assert.True(device.Model.SetFileContent("ComOption", "V1", configuration, "", "OnlineCompare"));
                Assert.Equal(new byte[3046], device.Model.GetFileContent("ComOption", "V1", ""));

                Assert.True(device.Model.SetFileContent("ComOption", "V1", configuration, "", "Upload"));
                Assert.Equal(configuration, device.Model.GetFileContent("ComOption", "V1", ""));
                Assert.Equal(TypeOfDatasetChange.NoChange, device.Model.ValidateFileContent("ComOption", "V1", configuration, ""));
                configuration[1] = 1;
                Assert.Equal(TypeOfDatasetChange.ConfigurationChanged, device.Model.ValidateFileContent("ComOption", "V1", configuration, ""));
            }
        }

        [Theory]
        [InlineData("AdvancedEthernet", 3046)]
        [InlineData("BasicEthernet", 2440)]
        public void EthernetConfigurationCarriesTheDeviceNameAndTheCrcOfItsSections(string file, int size)
        {
            using (Device device = new Device(0x4142, 0, 0))
            using (Device fresh = new Device(0, 0, 0))
            {
                device.Conf.ChangeFrom(this, Convert.ToBase64String(new byte[size]), true);
                byte[] data = device.Model.GetFileContent(file, "V1", "");
                Assert.Equal(size, data.Length);
                byte[] sections = new byte[size - 56];
                Array.Copy(data, 56, sections, 0, sections.Length);
                Assert.Equal(CRC32.CalculateCRC(sections), BitConverter.ToUInt32(data, 24));

                Assert.False(fresh.Model.SetFileContent(file, "V1", new byte[size - 6], "", "Upload"));
                Assert.True(fresh.Model.SetFileContent(file, "V1", data, "", "OnlineCompare"));
                Assert.Equal("0", fresh.Attribute("PAN0", "Value").AsString());
                Assert.Equal("", fresh.Conf.AsString());

                Assert.True(fresh.Model.SetFileContent(file, "V1", data, "", "Upload"));
                Assert.Equal(0x4142.ToString(), fresh.Attribute("PAN0", "Value").AsString());
                Assert.Equal(0x4143.ToString(), fresh.Attribute("PAN1", "Value").AsString());
                Assert.Equal(Convert.ToBase64String(data), fresh.Conf.AsString());
            }
        }

        /// <summary>A device without an FDR configuration keeps the uploaded synchro cycle (offset 130 of its section) when it encodes.</summary>
        [Theory]
        [InlineData("AdvancedEthernet", 3046)]
        [InlineData("BasicEthernet", 2440)]
        public void EthernetConfigurationKeepsTheStoredSynchroCycle(string file, int size)
        {
            using (Device device = new Device(0, 0, 0))
            {
                EtherNet.EtherNetConfConstants constants = new EtherNet.EtherNetConfConstants();
                int cycle = (file == "BasicEthernet" ? constants.FDR_Basic_DataIndex : constants.FDR_Advanced_DataIndex) + 130;
                byte[] image = new byte[size];
                image[cycle] = 0x2C;
                image[cycle + 1] = 0x01;
                Assert.True(device.Model.SetFileContent(file, "V1", image, "", "Upload"));
                byte[] data = device.Model.GetFileContent(file, "V1", "");
                Assert.Equal(new byte[] { 0x2C, 0x01 }, data.Skip(cycle).Take(2));
            }
        }

        /// <summary>The FDR transfer configuration is bit 4 of the section's control word: what a device encodes, an upload reads back.</summary>
        [Theory]
        [InlineData("AdvancedEthernet", 3046, "AdvanceFDRConfiguration")]
        [InlineData("BasicEthernet", 2440, "BasicFDRConfiguration")]
        public void EthernetConfigurationCarriesTheFdrTransferConfiguration(string file, int size, string configuration)
        {
            string fdr = "<Configuration id='" + configuration + "'><Parameter id='TransferConfiguration'><Attribute id='Value' type='Int16' value='{0}'/></Parameter></Configuration>";
            using (Device device = new Device(0, 0, 0, string.Format(fdr, 1)))
            using (Device fresh = new Device(0, 0, 0, string.Format(fdr, 0)))
            {
                device.Conf.ChangeFrom(this, Convert.ToBase64String(new byte[size]), true);
                byte[] data = device.Model.GetFileContent(file, "V1", "");

                Assert.True(fresh.Model.SetFileContent(file, "V1", data, "", "Upload"));
                Assert.Equal("1", fresh.Model.GetConfiguration(configuration).GetParameter("TransferConfiguration").GetAttributeValue("Value"));
            }
        }

        /// <summary>A whitelisted address is written as its text, in swapped byte pairs; one longer than its 40 bytes fails the section and writes nothing.</summary>
        [Fact]
        public void WhiteListedAddressTooLongForItsFieldFailsTheSection()
        {
            using (Device device = new Device(0, 0, 0))
            {
                EtherNet.EtherNetConfConstants constants = new EtherNet.EtherNetConfConstants();
                var section = new EtherNet.BasicEtherNet.IPWhiteList(device.Model, constants);
                byte[] image = new byte[constants.IPWhiteList_Basic_DataIndex + 422];
                section.EncodeData(ref image);
                Assert.Equal(System.Text.Encoding.ASCII.GetBytes("010.0.1."), image.Skip(constants.IPWhiteList_Basic_DataIndex + 4).Take(8));

                IParameter address = device.Model.GetConfiguration("EmbeddedWhiteListConfiguration").GetParameter("IPAddress1");
                Assert.True(address.SetAttributeValue("Value", new string('1', 41)));
                byte[] before = (byte[])image.Clone();
                Assert.ThrowsAny<ArgumentException>(() => section.EncodeData(ref image));
                Assert.Equal(before, image);
            }
        }

        /// <summary>The storm protection setting is bits 0 to 2 of its section: an upload stores them as the value's low bits, whatever the value held before.</summary>
        [Theory]
        [InlineData("AdvancedEthernet", 3046, "GenericInformationAdvanced")]
        [InlineData("BasicEthernet", 2440, "GenericInformation")]
        public void EthernetConfigurationCarriesTheStormProtectionSetting(string file, int size, string configuration)
        {
            using (Device device = new Device(0, 0, 0))
            using (Device fresh = new Device(0, 0, 0))
            {
                device.Conf.ChangeFrom(this, Convert.ToBase64String(new byte[size]), true);
                device.Model.GetConfiguration(configuration).GetParameter("StormProtection").SetAttributeValue("Value", "2", true);
                fresh.Model.GetConfiguration(configuration).GetParameter("StormProtection").SetAttributeValue("Value", "1", true);
                byte[] data = device.Model.GetFileContent(file, "V1", "");

                Assert.True(fresh.Model.SetFileContent(file, "V1", data, "", "Upload"));
                Assert.Equal("2", fresh.Model.GetConfiguration(configuration).GetParameter("StormProtection").GetAttributeValue("Value"));
            }
        }

        [Fact]
        public void SecurityPolicyFileCarriesThePolicyOfTheDevice()
        {
            using (Device device = new Device(0, 0, 0))
            using (Device fresh = new Device(0, 0, 0))
            {
                CALSecurityPolicyParameters policy = device.Policy;
                policy.SetAttributeValue("PasswordHistory", "3");
                policy.SetAttributeValue("MinimumLength", "12");
                policy.ApplyAttributeChanges();
                byte[] data = device.Model.GetFileContent("SecurityPolicy", "V1", "");

                Assert.True(fresh.Model.SetFileContent("SecurityPolicy", "V1", data, "", "OnlineCompare"));
                Assert.NotEqual((byte)12, fresh.Policy.MinimumLength);
                Assert.True(fresh.Model.SetFileContent("SecurityPolicy", "V1", data, "", "Upload"));
                Assert.Equal((byte)3, fresh.Policy.PasswordHistory);
                Assert.Equal((byte)12, fresh.Policy.MinimumLength);
            }
        }
    }

    internal static class Bytes
    {
        public static byte[] AsSpanPrefix(this byte[] data, int count)
        {
            byte[] prefix = new byte[count];
            Array.Copy(data, prefix, count);
            return prefix;
        }
    }
}
