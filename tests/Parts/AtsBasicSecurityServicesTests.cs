using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml;
using ArchitectureLayer.Kernel;
using ArchitectureLayer.SecureCommunication;
using ArchitectureLayer.Services;
using CommonParameterTemplates;
using CommonTools.IO;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;
using Tools.CyberSecurity;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The drive's secure connection manager, as the test sets it: the channel is not secured, passwords need 8 characters.</summary>
    public class SecureConnectManagerProbe : SynchronousService
    {
        public SecureConnectManagerProbe(IServiceOwner serviceOwner) : base("SecureConnectManagerService", serviceOwner) { }

        protected override object[] DoExecute(params object[] arguments)
        {
            switch ((string)arguments[0])
            {
                case "GetSecureChannelPolicy":
                    return new object[] { LoginCredentialInfo.SecurityState.Disabled };
                case "GetSecureUserPolicy":
                    return new object[] { new CredentialRules { MinimumLength = 8 } };
                default:
                    return new object[] { true };
            }
        }
    }

    /// <summary>
    /// The AtsBasic security services (140) on a drive whose parameters the AtsBasic parameters
    /// manager (138) holds: the watchdog compares the model's security policy with the drive's.
    /// </summary>
    [Collection("ArchitectureKernel")]
    public class AtsBasicSecurityServicesTests
    {
        private const string Model =
            "<Model id='DeviceParameters'><Configuration id='RAM'/>" +
            "<Configuration id='SecurityPolicyConfiguration'><Parameter id='SecurityPolicyPrmMbSl' class='CommonParameterTemplates.CALSecurityPolicyParameters'/></Configuration>" +
            "<Configuration id='DeviceConfigStateManagement'><Parameter id='SecurityParameterStatePrm'><Attribute id='Value' type='Boolean' value='false'/></Parameter></Configuration>" +
            "</Model>";

        [Fact]
        public void WatchdogFlagsAPolicyTheDriveChangedAndAnUploadTakesItIntoTheModel()
        {
            string modelFile = Path.Combine(Path.GetTempPath(), "atsbasic-security-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(modelFile, Model);
            var kernel = new ArchitectureKernel("DOM", ".", new FilesManager("AtsBasicSecurityServicesTests", null));
            try
            {
                string services = string.Empty;
                foreach (Type type in new[] { typeof(AtsBasicSecurityServices.Upload.UploadSecurityServices), typeof(AtsBasicSecurityServices.Monitoring.AtsBasicSecurityMonitoringService),
                                              typeof(AtsBasicSecurityServices.Monitoring.AtsBasicSecurityMonitoringServiceLauncher), typeof(SecureConnectManagerProbe) })
                {
                    services += "<Service type='" + type.FullName + "'/>";
                }
                var modules = new XmlDocument();
                modules.LoadXml(
                    "<Modules><Module id='DEV#Drive'><Brick id='DeviceModule.CD.ParameterModel' type='AtsBasicParameterManager.AtlasParameterManagerBrick'>" +
                    "<BrickDefinition><Model file='" + modelFile + "'/></BrickDefinition></Brick>" +
                    "<Brick id='DeviceModule.DD.Device' type='RENLAVO.SysDev.Architecture.DeviceBrick'>" +
                    "<ConsumedPort id='ParametersManager' provider='DEV#Drive#DeviceModule.CD.ParameterModel'/>" + services + "</Brick></Module></Modules>");
                kernel.LoadModules(modules, null);
                var drive = kernel.ElementsProvider.GetElement<DeviceBrick>("DOM#DEV#Drive#DeviceModule.DD.Device");
                var model = drive.ParametersManager.GetModel("DeviceParameters");
                var policy = (CALSecurityPolicyParameters)model.GetConfiguration("SecurityPolicyConfiguration").GetParameter("SecurityPolicyPrmMbSl");
                IAttribute outOfSync = model.GetConfiguration("DeviceConfigStateManagement").GetParameter("SecurityParameterStatePrm").GetAttribute("Value");

                Assert.True((bool)drive.ExecuteSynchronousDeviceService("AtsBasicSecurityMonitoringServiceLauncher")[0]);
                var watch = Stopwatch.StartNew();
                while (!outOfSync.AsBoolean() && watch.ElapsedMilliseconds < 5000)
                {
                    Thread.Sleep(20);
                }
                Assert.True(drive.EndSynchronousDeviceService("AtsBasicSecurityMonitoringServiceLauncher"));
                Assert.True(outOfSync.AsBoolean());
                Assert.Equal(SlotId.Mother_Board, policy.SlotId);
                Assert.Equal("True", policy.GetAttributeValue("SecurityEnabled"));

                drive.ExecuteSynchronousDeviceService("UploadSecurityServices", new List<CALSecurityPolicyParameters> { policy });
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
