using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using ArchitectureLayer.Kernel;
using ArchitectureLayer.Services;
using AtsOptimumBaseProtocolService.Base;
using CommonParameterTemplates;
using CommonTools.IO;
using RENLAVO.SysDev.Architecture;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>A drive's security policy writer that keeps what it was handed.</summary>
    public class SecurityPolicyWriterProbe : SynchronousService
    {
        public static object[] Received;
        public static bool Fails;
        public static bool EndFails;

        public SecurityPolicyWriterProbe(IServiceOwner serviceOwner) : base("SecurityPolicyWriter", serviceOwner) { }

        protected override object[] DoExecute(params object[] arguments)
        {
            Received = arguments;
            if (Fails) throw new InvalidOperationException("The drive refused the policies.");
            return new object[] { true };
        }

        public override void EndExecute()
        {
            if (EndFails) throw new InvalidOperationException("The drive did not end the policy write.");
            base.EndExecute();
        }
    }

    /// <summary>The drive's security monitoring, counting its steps.</summary>
    public class SecurityMonitoringProbe : AsynchronousServiceLoop
    {
        public static int Steps;

        public SecurityMonitoringProbe(IServiceOwner serviceOwner) : base("AtsOptimumSecurityMonitoringService", serviceOwner) { }

        public override bool BeforeRun(params object[] arguments)
        {
            ChangeWaitTime(1);
            return true;
        }

        protected override void DoOneStep() => Interlocked.Increment(ref Steps);

        public override object[] AfterRun(bool interupted, params object[] arguments) => null;
    }

    /// <summary>The AtsOptimum transfer base (041) on a drive whose port is a device parameters manager port (138's).</summary>
    [Collection("ArchitectureKernel")]
    public class AtsOptimumBaseProtocolServiceTests
    {
        private sealed class SecurityTransfer : ConfigurationTransferAtlasService
        {
            public SecurityTransfer(IDeviceBrick drive) : base("SecurityTransfer", drive) { }

            public void Write(string serviceId) => ExecuteSecurityService(serviceId);

            public void End(string serviceId) => EndExecuteSecurityService(serviceId);
        }

        /// <summary>A transfer hands the drive's security service the model's security policy parameters, a failed write reaches the transfer, and a failed end resumes the security monitoring.</summary>
        [Fact]
        public void ATransferHandsTheSecurityServiceTheModelsSecurityPoliciesAndSeesItFail()
        {
            string modelFile = Path.Combine(Path.GetTempPath(), "atsoptimum-base-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(modelFile, "<Model id='DeviceParameters'><Configuration id='RAM'/><Configuration id='SecurityPolicyConfiguration'>" +
                "<Parameter id='SecurityPolicyPrmMbSl' class='CommonParameterTemplates.CALSecurityPolicyParameters'/>" +
                "<Parameter id='SecurityPolicyPrmEth' class='CommonParameterTemplates.CALSecurityPolicyParameters'/></Configuration></Model>");
            var kernel = new ArchitectureKernel("DOM", ".", new FilesManager("AtsOptimumBaseProtocolServiceTests", null));
            try
            {
                var modules = new XmlDocument();
                modules.LoadXml(
                    "<Modules><Module id='DEV#Drive'><Brick id='DeviceModule.CD.ParameterModel' type='AtsBasicParameterManager.AtlasParameterManagerBrick'>" +
                    "<BrickDefinition><Model file='" + modelFile + "'/></BrickDefinition></Brick>" +
                    "<Brick id='DeviceModule.DD.Device' type='RENLAVO.SysDev.Architecture.DeviceBrick'>" +
                    "<ConsumedPort id='ParametersManager' provider='DEV#Drive#DeviceModule.CD.ParameterModel'/>" +
                    "<Service type='" + typeof(SecurityPolicyWriterProbe).FullName + "'/><Service type='" + typeof(SecurityMonitoringProbe).FullName + "'/></Brick></Module></Modules>");
                kernel.LoadModules(modules, null);
                var drive = kernel.ElementsProvider.GetElement<DeviceBrick>("DOM#DEV#Drive#DeviceModule.DD.Device");
                SecurityPolicyWriterProbe.Received = null;
                var transfer = new SecurityTransfer(drive);

                transfer.Write("SecurityPolicyWriter");

                var policies = Assert.IsType<List<CALSecurityPolicyParameters>>(SecurityPolicyWriterProbe.Received.Single());
                Assert.Equal(new[] { "SecurityPolicyPrmEth", "SecurityPolicyPrmMbSl" }, policies.Select(p => p.Id).OrderBy(id => id));
                SecurityPolicyWriterProbe.Fails = true;
                Assert.Throws<InvalidOperationException>(() => transfer.Write("SecurityPolicyWriter"));

                SecurityPolicyWriterProbe.Fails = false;
                SecurityPolicyWriterProbe.EndFails = true;
                Assert.True(kernel.ServicesManager.Start("AtsOptimumSecurityMonitoringService", drive, null));
                transfer.Write("SecurityPolicyWriter");
                transfer.End("SecurityPolicyWriter");
                int steps = SecurityMonitoringProbe.Steps;
                Assert.True(SpinWait.SpinUntil(() => SecurityMonitoringProbe.Steps > steps + 2, 5000));
            }
            finally
            {
                SecurityPolicyWriterProbe.Fails = false;
                SecurityPolicyWriterProbe.EndFails = false;
                kernel.ServicesManager.Stop("AtsOptimumSecurityMonitoringService");
                kernel.Release();
                File.Delete(modelFile);
            }
        }
    }
}
