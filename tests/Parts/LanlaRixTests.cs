using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using LanlaRix.Service;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>
    /// The Fortis custom tab service (112): for an APM drive whose fitted module matches its family,
    /// it marks the module loaded in the topology and shows and activates the module's tab.
    /// </summary>
    [Collection("ArchitectureKernel")]
    public class LanlaRixTests
    {
        /// <summary>The service with the password dialog accepted: the family is read, then the module is loaded.</summary>
        private class AcceptedCustomTab : LanratraDisplayCustomTab
        {
            public AcceptedCustomTab(IArchitectureElement drive) : base(drive) { }
            protected override bool IsServiceSupported() => false;
            public bool PasswordAccepted()
            {
                DoExecute();
                return LoadAPMSeModule();
            }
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

        private const string Loaded = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#APMSEModule_Temp|PRM#APMSEModule_Identification|ATB#APMSEModule_APMSEModuleLoaded";

        private static string Topology(string family) =>
            "<Model id='Topology'><Configuration id='System_New'><Configuration id='Drive_New'><Parameter id='Drive_Identification'>" +
            "<Attribute id='Drive_Family' value='" + family + "'/></Parameter></Configuration></Configuration>" +
            "<Configuration id='System_Temp'><Configuration id='Drive_Temp'><Configuration id='APMSEModule_Temp'><Parameter id='APMSEModule_Identification'>" +
            "<Attribute id='APMSEModule_APMSEModuleLoaded' value=''/></Parameter></Configuration></Configuration></Configuration></Model>";

        private static List<string> Run(string family, string fittedModule, bool loads)
        {
            using (var kernel = new DriveModuleKernel(Topology(family), DriveModuleKernel.DeviceParameters("PWT=value='" + fittedModule + "'"), string.Empty, string.Empty))
            {
                var calls = new List<string>();
                var services = (ServicesManager)kernel.Kernel.ServicesManager;
                services.RegisterService(new TabsPanelService("DeviceView.TabsPanel.ChangeVisibilityOfTab", calls));
                services.RegisterService(new TabsPanelService("DeviceView.TabsPanel.ActivateTab", calls));

                Assert.Equal(loads, new AcceptedCustomTab(kernel.Drive).PasswordAccepted());
                Assert.Equal(loads ? "YES" : string.Empty, kernel.SystemDevice.ParametersManager.GetAttribute(Loaded).AsString());
                return calls;
            }
        }

        /// <summary>An APM standard drive with its module (PWT 27) gets the module loaded and the panel-builder tab shown.</summary>
        [Fact]
        public void TheApmModuleIsLoadedAndItsTabShownWhenTheFittedModuleMatchesTheFamily()
        {
            Assert.Equal(new[] { "DeviceView.TabsPanel.ChangeVisibilityOfTab:DEV#Drive$DEV#MCE,PanelBuilderTab,True", "DeviceView.TabsPanel.ActivateTab:DEV#Drive$DEV#MCE,PanelBuilderTab" },
                Run("APMStandard", "27", true));
        }

        /// <summary>A fitted module of another family loads nothing and shows no tab.</summary>
        [Fact]
        public void AModuleOfAnotherFamilyLoadsNothing()
        {
            Assert.Empty(Run("APMStandard", "28", false));
        }
    }
}
