using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ArchitectureLayer.Kernel;
using CommonParameterTemplates;
using CommonTools.IO;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>
    /// The ATS48 Plus security upload (105) on a drive's parameter model; the drive answers through
    /// SecureConnectManagerProbe.
    /// </summary>
    [Collection("ArchitectureKernel")]
    public class Ats48PlusSecurityServicesTests
    {
        private const string Model =
            "<Model id='DeviceParameters'><Configuration id='RAM'/>" +
            "<Configuration id='SecurityPolicyConfiguration'><Parameter id='SecurityPolicyPrmMbSl' class='CommonParameterTemplates.CALSecurityPolicyParameters'/></Configuration>" +
            "<Configuration id='DeviceConfigStateManagement'><Parameter id='SecurityParameterStatePrm'><Attribute id='Value' type='Boolean' value='false'/></Parameter></Configuration>" +
            "</Model>";

        [Fact]
        public void WatchdogRunOnlyFlagsTheDriveChangeAndAnUploadTakesItIntoTheModel()
        {
            string modelFile = Path.Combine(Path.GetTempPath(), "ats48plus-security-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(modelFile, Model);
            var kernel = new ArchitectureKernel("DOM", ".", new FilesManager("Ats48PlusSecurityServicesTests", null));
            try
            {
                var modules = new XmlDocument();
                modules.LoadXml(
                    "<Modules><Module id='DEV#Drive'><Brick id='DeviceModule.CD.ParameterModel' type='ParametersManager.Architecture.ParametersManagerBrick'>" +
                    "<BrickDefinition><Model file='" + modelFile + "'/></BrickDefinition></Brick>" +
                    "<Brick id='DeviceModule.DD.Device' type='RENLAVO.SysDev.Architecture.DeviceBrick'>" +
                    "<ConsumedPort id='ParametersManager' provider='DEV#Drive#DeviceModule.CD.ParameterModel'/>" +
                    DriveModuleKernel.Services(typeof(Ats48PlusSecurityServices.Upload.UploadSecurityServices), typeof(SecureConnectManagerProbe)) +
                    "</Brick></Module></Modules>");
                kernel.LoadModules(modules, null);
                var drive = kernel.ElementsProvider.GetElement<DeviceBrick>("DOM#DEV#Drive#DeviceModule.DD.Device");
                var model = drive.ParametersManager.GetModel("DeviceParameters");
                var policy = (CALSecurityPolicyParameters)model.GetConfiguration("SecurityPolicyConfiguration").GetParameter("SecurityPolicyPrmMbSl");
                IAttribute outOfSync = model.GetConfiguration("DeviceConfigStateManagement").GetParameter("SecurityParameterStatePrm").GetAttribute("Value");
                var policies = new List<CALSecurityPolicyParameters> { policy };

                drive.ExecuteSynchronousDeviceService("UploadSecurityServices", policies, true);
                Assert.True(outOfSync.AsBoolean());
                Assert.Equal("True", policy.GetAttributeValue("SecurityEnabled"));

                drive.ExecuteSynchronousDeviceService("UploadSecurityServices", policies);
                // The flag is cleared when the caller ends the upload.
                Assert.True(drive.EndSynchronousDeviceService("UploadSecurityServices"));
                Assert.Equal("False", policy.GetAttributeValue("SecurityEnabled"));
                Assert.Equal("8", policy.GetAttributeValue("MinimumLength"));
                Assert.False(outOfSync.AsBoolean());
            }
            finally
            {
                kernel.Release();
                File.Delete(modelFile);
            }
        }
    }
}
