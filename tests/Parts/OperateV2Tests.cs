using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ArchitectureLayer;
using ArchitectureLayer.Kernel;
using ATS48PlusDtm.Kernel;
using GUIManager.Architecture;
using GUIManager.Common;
using KernelInterfaces.Techno;
using Operate.Common;
using Operate.HMIControls;
using OperateV2.HMI;
using OperateV2.Model;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;
using TechnologicalKernel.DtmCore;
using UIMessagesLibrary.UISpecificMessages;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>
    /// The operate screens (160) and their presenters (161) in the ATS48Plus kernel the example frame
    /// starts, its drive loaded: the settings panel registered in its GUI manager as the GUI context does.
    /// </summary>
    [Collection("TechnoLayer.config.xml")]
    public class OperateV2Tests
    {
        private const string SettingsConfiguration =
            "<Settings><Title label='Drive settings'/><SelectedParameters dataSource='MDL#DeviceParameters|GRP#SaveRestoreExcludedParams'/></Settings>";

        private readonly ArchitectureKernel kernel;
        private readonly GUIManagerBrick guiManager;

        public OperateV2Tests()
        {
            ATS48PlusDtmKernel dtm = new ATS48PlusDtmKernel();
            Assert.NotNull(new global::Frame.Frame().StartDtm(dtm));
            kernel = ((ArchiLayer)typeof(DtmWrapper).GetField("archiLayer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dtm)).Kernel;
            kernel.ElementsProvider.GetElement<SystemDeviceBrick>("ATS48Plus#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice").ApplyTopology(true);
            guiManager = kernel.ElementsProvider.GetElement<GUIManagerBrick>("ATS48Plus#GUIModule#GUIModule.CD.GUIManager");
            guiManager.RegisterPanel(new PanelData("OperateSettings", typeof(SettingsPanel), typeof(SettingBusinessPresenter), SettingsConfiguration));
        }

        private IAttribute Adrc => kernel.ElementsProvider.GetElement<ParametersManagerBrick>("ATS48Plus#DEV#Drive#DeviceModule.CD.ParameterModel")
            .parameterManagerPort.GetAttribute("MDL#DeviceParameters|CFG#RAM|PRM#ADRC|ATB#Value");

        private UiResponseMessage Send(UiRequestMessage request)
        {
            return guiManager.SendMessages(new[] { request })[0];
        }

        private object Perform(string actionId, object arguments)
        {
            return ((PerformActionRspExt)Send(new PerformActionRqst("OperateSettings") { ActionId = actionId, Arguments = arguments })).Result;
        }

        [Fact]
        public void SettingsPanel_ShowsItsGroupsParameters_AndAValueTheUserEntersIsWrittenToTheDrive()
        {
            using (SettingsPanel panel = (SettingsPanel)guiManager.CreatePanel("OperateSettings"))
            {
                panel.BuildLayout(string.Empty);

                SettingParameterControl control = Assert.Single(Controls<SettingParameterControl>(panel));
                Assert.Equal("ADRC", control.Code);
                Assert.Equal(ValueControlType.NumericUpDown, control.ValueControlType);
                Assert.Contains(Controls<System.Windows.Forms.Label>(panel), label => label.Text == "Drive settings");

                control.Value = "7";

                Assert.Equal("7", Adrc.AsString());
                Assert.Equal("7", control.Value);
            }
        }

        [Fact]
        public void WriteEditModeValue_WritesOnlyAControlInfoAndFlagPairOfARegisteredCode()
        {
            Send(new GetInfoRqst("OperateSettings") { InfoId = "GetSelectedParametersControlInfo" });
            string before = Adrc.AsString();

            Assert.Null(Perform("WriteEditModeValue", new object[] { new SettingParamControlInfo { Code = "ADRC", Value = "9" } }));
            Assert.Null(Perform("WriteEditModeValue", new object[] { new SettingParamControlInfo { Code = "NCD", Value = "9" }, false }));
            Assert.Equal(before, Adrc.AsString());

            Assert.Equal("9", Perform("WriteEditModeValue", new object[] { new SettingParamControlInfo { Code = "ADRC", Value = "9" }, false }));
            Assert.Equal("9", Adrc.AsString());
            // The edit value of a code the panel shows; none for one it does not.
            Assert.Equal("9", Perform("GetEditModeValue", new SettingParamControlInfo { Code = "ADRC" }));
            Assert.Null(Perform("GetEditModeValue", new SettingParamControlInfo { Code = "NCD" }));
        }

        [Fact]
        public void SetInfo_IsAcceptedOnlyForAKnownInfoWithASettingControlInfo()
        {
            Assert.False(((SetInfoRsp)Send(new SetInfoRqst("OperateSettings") { InfoId = "MarkParameterValidatedStatusChanged", Value = "ADRC" })).Success);
            Assert.False(((SetInfoRsp)Send(new SetInfoRqst("OperateSettings") { InfoId = "Unknown", Value = new SettingParamControlInfo() })).Success);
            Assert.True(((SetInfoRsp)Send(new SetInfoRqst("OperateSettings") { InfoId = "MarkParameterValidatedStatusChanged", Value = new SettingParamControlInfo { Code = "ADRC" } })).Success);
        }

        [Fact]
        public void OperateTab_LayoutDefaultsMissingSizesToAutoAndSpansToOne()
        {
            guiManager.RegisterPanel(new PanelData("OperateTab", null, typeof(OperatePanelBusinessPresenterV2),
                "<Operate><Model name='Tab'/><ColumnDefinition Width='30*'/><ColumnDefinition/><RowDefinition Height=''/>" +
                "<OperateSubPanel panelId='OperateSettings' row='0' column='1' rowSpan='2'/></Operate>"));

            OperateTabLayoutModel layout = (OperateTabLayoutModel)((GetInfoRsp)Send(new GetInfoRqst("OperateTab") { InfoId = "GetPanelStructure" })).Value;

            Assert.Equal(new[] { "30*", "Auto" }, layout.ColumnList);
            Assert.Equal(new[] { "Auto" }, layout.RowList);
            OperateSubPanels subPanel = Assert.Single(layout.OperateSubPanelsList);
            Assert.Equal(new[] { 0, 1, 1, 2 }, new[] { subPanel.Row, subPanel.Column, subPanel.ColumnSpan, subPanel.RowSpan });
            // Any other request is not answered.
            Assert.Null(Send(new GetInfoRqst("OperateTab") { InfoId = "GetPanelHeader" }));
        }

        private static IEnumerable<T> Controls<T>(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T found)
                {
                    yield return found;
                }
                foreach (T inner in Controls<T>(child))
                {
                    yield return inner;
                }
            }
        }
    }
}
