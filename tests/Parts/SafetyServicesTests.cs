using System;
using System.IO;
using System.Xml;
using ArchitectureLayer.Kernel;
using CommonTools.IO;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>
    /// A drive with a safety module (module DEV#Drive$DEV#OB3) holding the given services: the
    /// system device's topology with the DTM's safety password and its drive copy, the drive's
    /// safety password words (SafetyPwdConf) and the module's safety parameters in one section.
    /// </summary>
    public sealed class SafetyModuleKernel : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "SafetyModule" + Guid.NewGuid().ToString("N"));

        public SafetyModuleKernel(string dtmPassword, string safetyParameters, string services)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "topology.xml"),
                "<Model id='Topology'><Configuration id='System_Current'><Configuration id='Drive_Current'><Configuration id='OB3_Current'>" +
                "<Parameter id='OB3_Identification'><Attribute id='OB3_SM_DTM_PWD' value='" + dtmPassword + "'/>" +
                "<Attribute id='OB3_SM_DTM_DRV_PWD' value='9999'/></Parameter></Configuration></Configuration></Configuration></Model>");
            File.WriteAllText(Path.Combine(folder, "drive.xml"),
                "<Model id='DeviceParameters'><Configuration id='SafetyPwdConf'>" + Word("SFMPWDA") + Word("SFMPWDB") + Word("SFMPWDC") +
                "</Configuration></Model>");
            File.WriteAllText(Path.Combine(folder, "ob3.xml"),
                "<Model id='DeviceParameters'><Configuration id='SafetyParameters'>" + safetyParameters + "</Configuration>" +
                "<Group id='SectionsParamsList'><Group id='Section1'><ParameterRef path='CFG#SafetyParameters|PRM#SC29'/>" +
                "<ParameterRef path='CFG#SafetyParameters|PRM#SC27'/></Group></Group></Model>");
            XmlDocument modules = new XmlDocument();
            modules.LoadXml(
                "<Modules><Module id='SystemDeviceModule'>" + Device("SystemDeviceModule", "SystemDeviceBrick", "topology.xml", string.Empty) + "</Module>" +
                "<Module id='DEV#Drive'>" + Device("DEV#Drive", "DeviceBrick", "drive.xml", string.Empty) + "</Module>" +
                "<Module id='DEV#Drive$DEV#OB3'>" + Device("DEV#Drive$DEV#OB3", "DeviceBrick", "ob3.xml", services) + "</Module></Modules>");
            Kernel = new ArchitectureKernel("DOM", folder, new FilesManager("SafetyServicesTests", null));
            Kernel.LoadModules(modules);
            Module = Kernel.ElementsProvider.GetElement<DeviceBrick>("DOM#DEV#Drive$DEV#OB3#Device");
            Drive = Kernel.ElementsProvider.GetElement<DeviceBrick>("DOM#DEV#Drive#Device");
            SystemDevice = Kernel.ElementsProvider.GetElement<DeviceBrick>("DOM#SystemDeviceModule#Device");
        }

        public ArchitectureKernel Kernel { get; }

        public DeviceBrick Module { get; }

        public DeviceBrick Drive { get; }

        public DeviceBrick SystemDevice { get; }

        /// <summary>A safety parameter whose Value is writable or not, with the attributes the validation reads.</summary>
        public static string Parameter(string id, int value, bool mandatory, int warning, bool readOnly = false) =>
            "<Parameter id='" + id + "'><Attribute id='Value' type='UInt16' value='" + value + "'><Property id='ReadOnly' type='Boolean' value='" + Flag(readOnly) + "'/></Attribute>" +
            "<Attribute id='ParameterVisible' type='Boolean' value='true'/><Attribute id='ParameterMandatory' type='Boolean' value='" + Flag(mandatory) + "'/>" +
            "<Attribute id='WarningMessage' type='UInt16' value='" + warning + "'/></Parameter>";

        /// <summary>Initializes, runs and ends a service of the safety module, as the upload does.</summary>
        public object[] Run(string serviceId, params object[] arguments)
        {
            Assert.True(Module.SynchronousServiceExists(serviceId) && Module.InitSynchronousDeviceService(serviceId));
            object[] result = Module.ExecuteSynchronousDeviceService(serviceId, arguments);
            Module.EndSynchronousDeviceService(serviceId);
            return result;
        }

        public string DriveWord(string parameter) =>
            Drive.ParametersManager.GetAttribute("MDL#DeviceParameters|CFG#SafetyPwdConf|PRM#" + parameter + "|ATB#Value").AsString();

        public string DrivePasswordCopy =>
            SystemDevice.ParametersManager.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB3_Current|PRM#OB3_Identification|ATB#OB3_SM_DTM_DRV_PWD").AsString();

        public static string Services(params Type[] serviceTypes) =>
            string.Concat(Array.ConvertAll(serviceTypes, type => "<Service type='" + type.FullName + "'/>"));

        private static string Flag(bool value) => value ? "true" : "false";

        private static string Word(string id) => "<Parameter id='" + id + "'><Attribute id='Value' type='UInt16' value='7'/></Parameter>";

        private string Device(string module, string type, string model, string services) =>
            "<Brick id='PM' type='ParametersManager.Architecture.ParametersManagerBrick'><BrickDefinition><Model file='" + Path.Combine(folder, model) + "'/></BrickDefinition></Brick>" +
            "<Brick id='Device' type='RENLAVO.SysDev.Architecture." + type + "'><ConsumedPort id='ParametersManager' provider='" + module + "#PM'/>" + services + "</Brick>";

        public void Dispose()
        {
            Kernel.Release();
            Directory.Delete(folder, true);
        }
    }

    public class SafetyServicesTests
    {
        private static readonly string Sections =
            SafetyModuleKernel.Parameter("SC29", 1, false, 0) + SafetyModuleKernel.Parameter("SC27", 5, false, 0);

        [Theory]
        [InlineData(typeof(ZenbeLio.OB.ProfisafeServices.Services.LanratraSafetyPasswordManagerService))]
        [InlineData(typeof(ZenbeLio.OB.SafetyServices.Services.LanratraSafetyPasswordManagerService))]
        public void UploadFromDriveWritesTheDtmPasswordBackToTheDrive(Type service)
        {
            using (SafetyModuleKernel kernel = new SafetyModuleKernel("ab1", Sections, SafetyModuleKernel.Services(service)))
            {
                Assert.Equal(new object[] { true }, kernel.Run("SafetyPasswordManagerService", "UploadFromDrive"));
                // Two characters a word, high byte first: "ab" and "1".
                Assert.Equal(0x6162.ToString(), kernel.DriveWord("SFMPWDA"));
                Assert.Equal(0x3100.ToString(), kernel.DriveWord("SFMPWDB"));
                Assert.Equal("0", kernel.DriveWord("SFMPWDC"));
                Assert.Equal("ab1", kernel.DrivePasswordCopy);
            }
        }

        [Fact]
        public void PasswordTooLongForTheWordsOnlyUpdatesTheCopyAndNoPasswordChangesNothing()
        {
            Type service = typeof(ZenbeLio.OB.ProfisafeServices.Services.LanratraSafetyPasswordManagerService);
            using (SafetyModuleKernel kernel = new SafetyModuleKernel("1234567", Sections, SafetyModuleKernel.Services(service)))
            {
                kernel.Run("SafetyPasswordManagerService", "UploadFromDrive");
                Assert.Equal("7", kernel.DriveWord("SFMPWDA"));
                Assert.Equal("1234567", kernel.DrivePasswordCopy);
            }
            using (SafetyModuleKernel kernel = new SafetyModuleKernel("", Sections, SafetyModuleKernel.Services(service)))
            {
                Assert.Equal(new object[] { false }, kernel.Run("SafetyPasswordManagerService", "UploadFromDrive"));
                Assert.Equal("9999", kernel.DrivePasswordCopy);
            }
        }

        [Fact]
        public void ValidationNeedsSafetyOnThePasswordAndNoOpenMandatoryParameter()
        {
            string service = SafetyModuleKernel.Services(typeof(ZenbeLio.OB.SafetyServices.Services.LanratraValidateStatusService));
            using (SafetyModuleKernel kernel = new SafetyModuleKernel("1234", Sections, service))
            {
                Assert.Equal(new object[] { true }, kernel.Run("ValidateStatusService"));
            }
            using (SafetyModuleKernel kernel = new SafetyModuleKernel("", Sections, service))
            {
                Assert.Equal(new object[] { false }, kernel.Run("ValidateStatusService"));
            }
            // Safety off (SC29 = 0) refuses.
            using (SafetyModuleKernel kernel = new SafetyModuleKernel("1234", SafetyModuleKernel.Parameter("SC29", 0, false, 0) + SafetyModuleKernel.Parameter("SC27", 5, false, 0), service))
            {
                Assert.Equal(new object[] { false }, kernel.Run("ValidateStatusService"));
            }
            using (SafetyModuleKernel kernel = new SafetyModuleKernel("1234", SafetyModuleKernel.Parameter("SC29", 1, false, 0) + SafetyModuleKernel.Parameter("SC27", 5, true, 0), service))
            {
                Assert.Equal(new object[] { false }, kernel.Run("ValidateStatusService"));
            }
        }

        [Fact]
        public void ProfisafeValidationSkipsReadOnlyParametersButNotWarnings()
        {
            string service = SafetyModuleKernel.Services(typeof(ZenbeLio.OB.ProfisafeServices.Services.LanratraValidateStatusService));
            using (SafetyModuleKernel kernel = new SafetyModuleKernel("1234", SafetyModuleKernel.Parameter("SC29", 0, false, 0) + SafetyModuleKernel.Parameter("SC27", 5, true, 3, true), service))
            {
                Assert.Equal(new object[] { true }, kernel.Run("ValidateStatusService"));
            }
            using (SafetyModuleKernel kernel = new SafetyModuleKernel("1234", SafetyModuleKernel.Parameter("SC29", 0, false, 0) + SafetyModuleKernel.Parameter("SC27", 5, false, 3), service))
            {
                Assert.Equal(new object[] { false }, kernel.Run("ValidateStatusService"));
            }
        }

        [Fact]
        public void SafetyFilesServicesGiveEachModuleItsFileVariables()
        {
            string services = SafetyModuleKernel.Services(typeof(ZenbeLio.OB.ProfisafeServices.Services.SafetyFilesService));
            using (SafetyModuleKernel kernel = new SafetyModuleKernel("1234", Sections, services))
            {
                Assert.Equal(new object[] { 412 }, kernel.Run("SafetyFilesService", "CfgSafetyConfigurationVar"));
                Assert.Null(kernel.Run("SafetyFilesService", "Other"));
            }
            services = SafetyModuleKernel.Services(typeof(ZenbeLio.OB.SafetyServices.Services.SafetyFilesService));
            using (SafetyModuleKernel kernel = new SafetyModuleKernel("1234", Sections, services))
            {
                Assert.Equal(new object[] { 394 }, kernel.Run("SafetyFilesService", "CfgSafetyConfigurationVar"));
            }
        }
    }
}
