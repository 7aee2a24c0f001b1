using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Kernel;
using ArchitectureLayer.Services;
using AtsBasicDtm.Kernel;
using AtsBasicDtm.ServiceModule.Services;
using Dtm.Tests.Kernel;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>
    /// The AtsBasic diagnostic services (130) on the services device the AtsBasic kernel loads
    /// under the drive: once the services password is accepted, the services tab is shown and
    /// activated and the session counts as authenticated until that tab is removed.
    /// </summary>
    [Collection("TechnoLayer.config.xml")]
    public class AtsBasicDtmServiceModuleServicesTests
    {
        /// <summary>The step the password dialog leads to once accepted.</summary>
        private class AcceptedDiagnosticServices : AtsBasicDiagnosticServices
        {
            public AcceptedDiagnosticServices(IArchitectureElement device) : base(device) { }
            public void PasswordAccepted() => ActivateTabPages();
        }

        /// <summary>The device view's tabs panel service, which records its calls.</summary>
        private class TabsPanelService : SynchronousService
        {
            private readonly List<string> calls;
            public TabsPanelService(string id, List<string> calls, IServiceOwner owner) : base(id, owner) { this.calls = calls; }
            protected override object[] DoExecute(params object[] arguments)
            {
                calls.Add(Id + ":" + string.Join(",", arguments));
                return new object[] { true };
            }
        }

        [Fact]
        public void TheServicesTabIsShownAndAuthenticatedUntilItIsRemoved()
        {
            ArchitectureKernel kernel = FrameStartTests.KernelOf(FrameStartTests.StartedKernel(new AtsBasicDtmKernel()));
            SystemDeviceBrick system = kernel.ElementsProvider.GetElement<SystemDeviceBrick>("AtsBasic#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice");
            system.ParametersManager.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_VGP").ChangeFromString(this, "1", true);
            system.ExecuteSynchronousDeviceService("GetDevicesModulesToLoad");
            system.ApplyTopology(true);
            DeviceBrick services = kernel.ElementsProvider.GetElement<DeviceBrick>("AtsBasic#DEV#Drive$DEV#Services#ServiceModule.DD.Device");
            Assert.True(services.SynchronousServiceExists("DisplayCustomTabService"));
            var calls = new List<string>();
            // In the place of the system device's tab services.
            kernel.ServicesManager.RegisterService(new TabsPanelService("DeviceView.TabsPanel.ChangeVisibilityOfTab", calls, system));
            kernel.ServicesManager.RegisterService(new TabsPanelService("DeviceView.TabsPanel.ActivateTab", calls, system));
            IAttribute authenticated = services.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ApplicativeStates|PRM#IsServiceAuthenticate_State|ATB#value");
            IAttribute lastRemovedTab = services.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#LastRemovedTab");

            new AcceptedDiagnosticServices(services).PasswordAccepted();

            Assert.Equal(new[] { "DeviceView.TabsPanel.ChangeVisibilityOfTab:DEV#Drive$DEV#Services,ServicesTabPage,True", "DeviceView.TabsPanel.ActivateTab:DEV#Drive$DEV#Services,ServicesTabPage" }, calls);
            Assert.True(authenticated.AsBoolean());

            // Another tab removed leaves the session authenticated.
            lastRemovedTab.ChangeFromString(this, "ParametersTabPage", true);
            Assert.True(authenticated.AsBoolean());

            // The services tab removed ends it, and the next removal of the tab is told again.
            lastRemovedTab.ChangeFromString(this, "ServicesTabPage", true);
            Assert.False(authenticated.AsBoolean());
            Assert.Equal(string.Empty, lastRemovedTab.AsString());
        }
    }
}
