using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml;
using ArchitectureLayer.Kernel;
using ArchitectureLayer.Services;
using CommonParameterTemplates;
using CommonTools.IO;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>A drive's secure connection manager that takes no new policy.</summary>
    public class RefusingSecureConnectManagerProbe : SynchronousService
    {
        public RefusingSecureConnectManagerProbe(IServiceOwner serviceOwner) : base("SecureConnectManagerService", serviceOwner) { }

        protected override object[] DoExecute(params object[] arguments) => new object[] { false };
    }

    /// <summary>
    /// The AtsOptimum security services (065) on a drive whose parameters manager port is a
    /// device parameters manager port (here the AtsBasic one, 138).
    /// </summary>
    [Collection("ArchitectureKernel")]
    public class AtsOptimumSecurityServicesTests
    {
        private const string Model =
            "<Model id='DeviceParameters'><Configuration id='RAM'/>" +
            "<Configuration id='SecurityPolicyConfiguration'><Parameter id='SecurityPolicyPrmMbSl' class='CommonParameterTemplates.CALSecurityPolicyParameters'/></Configuration>" +
            "<Configuration id='DeviceConfigStateManagement'><Parameter id='SecurityParameterStatePrm'><Attribute id='Value' type='Boolean' value='false'/></Parameter></Configuration>" +
            "</Model>";

        private static void WithDrive(Type secureConnectManager, Action<DeviceBrick> test)
        {
            string modelFile = Path.Combine(Path.GetTempPath(), "atsoptimum-security-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(modelFile, Model);
            var kernel = new ArchitectureKernel("DOM", ".", new FilesManager("AtsOptimumSecurityServicesTests", null));
            try
            {
                string services = string.Empty;
                foreach (Type type in new[] { typeof(AtsOptimumSecurityServices.Upload.UploadSecurityServices), typeof(AtsOptimumSecurityServices.Download.DownloadSecurityServices),
                                              typeof(AtsOptimumSecurityServices.Monitoring.AtsOptimumSecurityMonitoringService),
                                              typeof(AtsOptimumSecurityServices.Monitoring.AtsOptimumSecurityMonitoringServiceLauncher), secureConnectManager })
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
                test(kernel.ElementsProvider.GetElement<DeviceBrick>("DOM#DEV#Drive#DeviceModule.DD.Device"));
            }
            finally
            {
                kernel.Release();
                File.Delete(modelFile);
            }
        }

        private static CALSecurityPolicyParameters Policy(DeviceBrick drive) =>
            (CALSecurityPolicyParameters)drive.ParametersManager.GetModel("DeviceParameters").GetConfiguration("SecurityPolicyConfiguration").GetParameter("SecurityPolicyPrmMbSl");

        [Fact]
        public void WatchdogFlagsAPolicyTheDriveChangedAndAnUploadTakesItIntoTheModel()
        {
            WithDrive(typeof(SecureConnectManagerProbe), drive =>
            {
                var policy = Policy(drive);
                IAttribute outOfSync = drive.ParametersManager.GetModel("DeviceParameters").GetConfiguration("DeviceConfigStateManagement")
                    .GetParameter("SecurityParameterStatePrm").GetAttribute("Value");

                Assert.True((bool)drive.ExecuteSynchronousDeviceService("AtsOptimumSecurityMonitoringServiceLauncher")[0]);
                var watch = Stopwatch.StartNew();
                while (!outOfSync.AsBoolean() && watch.ElapsedMilliseconds < 5000)
                {
                    Thread.Sleep(20);
                }
                Assert.True(drive.EndSynchronousDeviceService("AtsOptimumSecurityMonitoringServiceLauncher"));
                Assert.True(outOfSync.AsBoolean());
                Assert.Equal("True", policy.GetAttributeValue("SecurityEnabled"));

                drive.ExecuteSynchronousDeviceService("UploadSecurityServices", new List<CALSecurityPolicyParameters> { policy });
                Assert.Equal("False", policy.GetAttributeValue("SecurityEnabled"));
                Assert.Equal("8", policy.GetAttributeValue("MinimumLength"));
                Assert.False(outOfSync.AsBoolean());
            });
        }

        [Fact]
        public void DownloadReportsFalseWhenTheDriveRefusesThePolicy()
        {
            WithDrive(typeof(RefusingSecureConnectManagerProbe), drive =>
                Assert.False((bool)drive.ExecuteSynchronousDeviceService("DownloadSecurityServices", new List<CALSecurityPolicyParameters> { Policy(drive) })[0]));
        }
    }
}
