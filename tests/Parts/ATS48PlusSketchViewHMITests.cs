using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ArchitectureLayer.Kernel;
using ATS48PlusDtm.Kernel;
using ATS48PlusSketchViewBusiness.ProtocolAndDriveProfile;
using ATS48PlusSketchViewHMI;
using GUIManager.Architecture;
using GUIManager.Common;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;
using UIMessagesLibrary.UISpecificMessages;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The ATS48Plus sketch view panels (016) with their business presenters (015), registered in a started ATS48Plus kernel's GUI manager.</summary>
    [Collection("TechnoLayer.config.xml")]
    public class ATS48PlusSketchViewHMITests
    {
        private readonly ArchitectureKernel kernel;
        private readonly GUIManagerBrick guiManager;

        public ATS48PlusSketchViewHMITests()
        {
            kernel = Kernel.FrameStartTests.KernelOf(Kernel.FrameStartTests.StartedKernel(new ATS48PlusDtmKernel()));
            kernel.ElementsProvider.GetElement<SystemDeviceBrick>("ATS48Plus#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice").ApplyTopology(true);
            guiManager = kernel.ElementsProvider.GetElement<GUIManagerBrick>("ATS48Plus#GUIModule#GUIModule.CD.GUIManager");
            guiManager.RegisterPanel(new PanelData("DriveIOProfile", typeof(ATS480DriveIOProfilePanel), typeof(Ats480DriveIOProfilePresenter), null));
            guiManager.RegisterPanel(new PanelData("ProtocolsDriveProfiles", typeof(ATS480ProtocolsDriveProfilesBasePanel), typeof(AdvancedProtocolsDriveProfilesBusinessPresenter), null));
        }

        private IAttribute ScanningValue(string parameter)
        {
            return kernel.ElementsProvider.GetElement<ParametersManagerBrick>("ATS48Plus#DEV#Drive#DeviceModule.CD.ParameterModel")
                .parameterManagerPort.GetAttribute("MDL#DeviceParameters|CFG#IOScanningConfiguration|PRM#" + parameter + "|ATB#Value");
        }

        private static List<string> Texts(Control panel)
        {
            return panel.Controls.Cast<Control>().SelectMany(control => new[] { control.Text }.Concat(Texts(control))).ToList();
        }

        [Fact]
        public void DriveIOProfilePanel_ShowsTheDrivesProfileByItsPresetName_AndFollowsIt()
        {
            using (var panel = (ATS480DriveIOProfilePanel)guiManager.CreatePanel("DriveIOProfile"))
            {
                panel.BuildLayout(string.Empty);
                Assert.Contains("Communication inputs", Texts(panel));
                Assert.Contains("Default", Texts(panel));

                // The ATS48Plus names profile 101's preset values after the 100/101 solution.
                Assert.True(ScanningValue("EthernetProfilePath").ChangeFrom(this, "101"));
                Assert.Contains("100/101ATS480solution", Texts(panel));
            }
        }

        [Fact]
        public void ProtocolsDriveProfiles_TakeTheDefaultAndCustomProfilesWithoutAsking_AndSetTheirParameters()
        {
            using (var panel = (ATS480ProtocolsDriveProfilesBasePanel)guiManager.CreatePanel("ProtocolsDriveProfiles"))
            {
                panel.BuildLayout(string.Empty);
                Assert.Contains("Protocol and device profile", Texts(panel));
            }
            object Perform(string profile) => ((PerformActionRspExt)guiManager.SendMessages(new[] { new PerformActionRqst("ProtocolsDriveProfiles") { ActionId = profile } })[0]).Result;
            Assert.Equal(true, Perform("Default"));
            Assert.Equal(true, Perform("Custom"));

            var set = (SetInfoRsp)guiManager.SendMessages(new[] { new SetInfoRqst("ProtocolsDriveProfiles") { InfoId = "EthernetProfile", Value = "101" } })[0];
            Assert.True(set.Success);
            Assert.Equal("101", ScanningValue("EthernetProfilePath").AsString());
            Assert.Equal("101", ((GetInfoRsp)guiManager.SendMessages(new[] { new GetInfoRqst("ProtocolsDriveProfiles") { InfoId = "EthernetProfile" } })[0]).Value);
        }
    }
}
