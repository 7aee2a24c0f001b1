using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Kernel;
using ArchitectureLayer.Services;
using AtsOptimumDtm.ServiceModule.Services;
using CommonTools.IO;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>
    /// The AtsOptimum diagnostic services (054): once the services password is accepted, the
    /// services tab of the drive is shown and activated and the session counts as authenticated
    /// until the tab is removed.
    /// </summary>
    [Collection("ArchitectureKernel")]
    public class AtsOptimumDtmServiceModuleServicesTests
    {
        private const string ApplicativeStates = "MDL#Environment|CFG#ApplicativeStates|PRM#IsServiceAuthenticate_State|ATB#value";
        private const string LastRemovedTab = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#LastRemovedTab";

        /// <summary>The step the password dialog leads to once accepted.</summary>
        private class AcceptedDiagnosticServices : AtsOptimumDiagnosticServices
        {
            public AcceptedDiagnosticServices(IArchitectureElement drive) : base(drive) { }
            public void PasswordAccepted() => ActivateTabPages();
        }

        /// <summary>The device view's tabs panel service, which records its calls.</summary>
        private class TabsPanelService : SynchronousService
        {
            private readonly List<string> calls;
            public TabsPanelService(string id, List<string> calls) : base(id, null) { this.calls = calls; }
            protected override object[] DoExecute(params object[] arguments)
            {
                calls.Add(Id + ":" + string.Join(",", arguments));
                return new object[] { true };
            }
        }

        [Fact]
        public void TheServicesTabIsShownAndAuthenticatedUntilItIsRemoved()
        {
            string folder = Path.Combine(Path.GetTempPath(), "atsoptimum-diagnostic-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "environment.xml"),
                "<Model id='Environment'><Configuration id='ApplicativeStates'><Parameter id='IsServiceAuthenticate_State'><Attribute id='value' type='Boolean' value='false'/></Parameter></Configuration>" +
                "<Configuration id='States'><Configuration id='ApplicativeStates'><Attribute id='LastRemovedTab' value=''/></Configuration></Configuration></Model>");
            var modules = new XmlDocument();
            modules.LoadXml(
                "<Modules><Module id='SystemDeviceModule'>" +
                "<Brick id='SystemDeviceModule.CD.ExtraData.ParameterModel' type='ParametersManager.Architecture.ParametersManagerBrick'><BrickDefinition><Model file='" + Path.Combine(folder, "environment.xml") + "'/></BrickDefinition></Brick>" +
                "<Brick id='SystemDevice' type='RENLAVO.SysDev.Architecture.SystemDeviceBrick'>" +
                "<ConsumedPort id='ExtraDataParametersManager' provider='SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel' port='ParametersManager'/></Brick></Module>" +
                "<Module id='DEV#Drive'><Brick id='Device' type='RENLAVO.SysDev.Architecture.DeviceBrick'/></Module></Modules>");
            var kernel = new ArchitectureKernel("DOM", folder, new FilesManager("AtsOptimumDtmServiceModuleServicesTests", new object[] { false }));
            try
            {
                kernel.LoadModules(modules, null);
                var calls = new List<string>();
                var services = (ServicesManager)kernel.ServicesManager;
                services.RegisterService(new TabsPanelService("DeviceView.TabsPanel.ChangeVisibilityOfTab", calls));
                services.RegisterService(new TabsPanelService("DeviceView.TabsPanel.ActivateTab", calls));
                var environment = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("DOM#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel").parameterManagerPort;
                IAttribute authenticated = environment.GetAttribute(ApplicativeStates);
                IAttribute lastRemovedTab = environment.GetAttribute(LastRemovedTab);

                new AcceptedDiagnosticServices(kernel.ElementsProvider.GetElement<DeviceBrick>("DOM#DEV#Drive#Device")).PasswordAccepted();

                Assert.Equal(new[] { "DeviceView.TabsPanel.ChangeVisibilityOfTab:DEV#Drive$DEV#Services,ServicesTabPage,True", "DeviceView.TabsPanel.ActivateTab:DEV#Drive$DEV#Services,ServicesTabPage" }, calls);
                Assert.True(authenticated.AsBoolean());

                // Another tab removed leaves the session authenticated.
                Assert.True(lastRemovedTab.ChangeFrom(this, "ParametersTabPage"));
                Assert.True(authenticated.AsBoolean());

                // The services tab removed ends it, and the next removal of the tab is told again.
                Assert.True(lastRemovedTab.ChangeFrom(this, "ServicesTabPage"));
                Assert.False(authenticated.AsBoolean());
                Assert.Equal(string.Empty, lastRemovedTab.AsString());
            }
            finally
            {
                kernel.Release();
                Directory.Delete(folder, true);
            }
        }
    }
}
