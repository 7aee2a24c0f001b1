using System;
using System.IO;
using System.Xml;
using ArchitectureLayer.Kernel;
using CommonDtmShared.PanelBuilder;
using CommonPresenterHelper;
using CommonTools.IO;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The APM registration record (025): read from the environment's registration text, and written back with the drive status.</summary>
    public class CommonPresenterHelperTests : IDisposable
    {
        private const string RegistrationPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#RegistrationTxtData";
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ApmRegistration" + Guid.NewGuid().ToString("N"));
        private ArchitectureKernel kernel;

        private ParametersManagerBrick LoadEnvironment(string registration)
        {
            Directory.CreateDirectory(folder);
            var model = new XmlDocument();
            // The registration text spans lines, which the free-text range does not match: its range is not checked.
            model.LoadXml("<Model id='Environment'><Configuration id='States'><Configuration id='ApplicativeStates'>" +
                          "<Attribute id='RegistrationTxtData' value='' checkRange='false'/><Attribute id='UID' value=''/><Attribute id='Unique4Dig' value=''/></Configuration></Configuration></Model>");
            model.SelectSingleNode("//Attribute[@id='RegistrationTxtData']/@value").Value = registration;
            model.Save(Path.Combine(folder, "environment.xml"));
            var modules = new XmlDocument();
            modules.LoadXml("<Modules><Module id='SystemDeviceModule'><Brick id='SystemDeviceModule.CD.ExtraData.ParameterModel' type='ParametersManager.Architecture.ParametersManagerBrick'>" +
                            "<BrickDefinition><Model file='" + Path.Combine(folder, "environment.xml") + "'/></BrickDefinition></Brick></Module></Modules>");
            kernel = new ArchitectureKernel("Apm", folder, new FilesManager("ApmRegistrationTests", new object[] { false }));
            kernel.LoadModules(modules);
            kernel.Start();
            return kernel.ElementsProvider.GetElement<ParametersManagerBrick>("Apm#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
        }

        private static string Fields(params string[] fields) => string.Join("§", fields);

        [Fact]
        public void RegistrationText_IsReadIntoTheModelAndWrittenBackWithTheDriveStatus()
        {
            string device = Fields("SN12345678901234", "APM", "Brand", "REF1", "2", "1.2", "2024", "Drive", "Lyon", "ACME", "Rhone", "France", "1 rue", "69000", "U1", "4242", "True", "Pump", "Water", "APMLowHarmonic", "IND1");
            string bricks = Fields("PB-REF|PB1: 111|AFE-REF|AFE1", "PB-REF|SN:222");
            ParametersManagerBrick environment = LoadEnvironment(device + Environment.NewLine + bricks + Environment.NewLine + "BU-REF|BU1|BUPM|S1|S2");
            IAttribute registration = environment.parameterManagerPort.GetAttribute(RegistrationPath);
            var manager = new ApmRegistrationManager(null, null, null, null, environment, (IExtendedAttribute)registration, false);

            ApmInfoModel model = manager.PopulateApmModel();

            ApmDeviceInfo info = model.RegistrationInfo.DeviceInfo;
            Assert.Equal("SN12345678901234", info.SerialNo);
            Assert.Equal("IND1", info.IndusSerialNo);
            Assert.Equal("ACME", model.RegistrationInfo.OemIntegratorInfo.CustomerName);
            Assert.True(model.RegistrationInfo.WarantyExtended);
            // Brick serials lose the prefix of their position; the low-harmonic family reads the AFE module.
            Assert.Equal(new[] { "111", "222" }, info.BrickInfoList.ConvertAll(b => b.BrickSerialNo));
            Assert.Equal("AFE1", info.BrickInfoList[0].AfeModule.SerialNo);
            Assert.True(info.IsBURequired);
            Assert.Equal(new[] { "S1", "S2" }, info.BuModuleInfo.BuPowerModuleSerialNo);

            // No protocols manager: nothing is sent, the stored text takes the encoded record.
            Assert.True(manager.UpdateDeviceRegistrationTextFile(model, DeviceStatusDrive.Normal));
            string[] written = registration.AsString().Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            Assert.Equal("DeviceStatus§Normal", written[0]);
            Assert.Equal(device, written[2]);
            Assert.Equal("BrickData", written[3]);
            Assert.Equal("PB-REF|111|AFE-REF|AFE1§PB-REF|222", written[4]);
            Assert.Equal(new[] { "BUOData", "BU-REF|BU1|BUPM|S1|S2" }, new[] { written[5], written[6] });
            Assert.Equal(device + "\r\nPB-REF|111|AFE-REF|AFE1§PB-REF|222\r\nBU-REF|BU1|BUPM|S1|S2", manager.RegistrationData.ToString());
        }

        [Fact]
        public void SerialNumberOfAWrongLength_OrAStatusNoDriveHas_WritesNothing()
        {
            ParametersManagerBrick environment = LoadEnvironment(Fields("SHORT", "APM", "B", "R", "1", "1.0", "2024", "D", "", "", "", "", "", "", "", "", "False", "", "", "") + Environment.NewLine);
            IAttribute registration = environment.parameterManagerPort.GetAttribute(RegistrationPath);
            var manager = new ApmRegistrationManager(null, null, null, null, environment, (IExtendedAttribute)registration, false);
            ApmInfoModel model = manager.PopulateApmModel();
            string before = registration.AsString();

            Assert.Equal("APMStandard", model.RegistrationInfo.DeviceInfo.Family);
            Assert.Null(model.RegistrationInfo.DeviceInfo.BrickInfoList);
            Assert.False(manager.UpdateDeviceRegistrationTextFile(model, DeviceStatusDrive.Normal));
            model.RegistrationInfo.DeviceInfo.SerialNo = "SN12345678901234";
            Assert.False(manager.UpdateDeviceRegistrationTextFile(model, (DeviceStatusDrive)99));
            Assert.Equal(before, registration.AsString());
        }

        public void Dispose()
        {
            kernel?.Release();
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
