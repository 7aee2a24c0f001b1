using System.Collections.Generic;
using System.Linq;
using ArchitectureLayer.Kernel;
using AtsBasicDtm.Kernel;
using AtsBasicSketchViewBusiness.SettingsPanel;
using Dtm.Tests.Kernel;
using GUIManager.Architecture;
using GUIManager.Common;
using KernelInterfaces.Techno;
using Operate.Common;
using OperateV2.HMI;
using ParametersManager.Architecture;
using RENLAVO.SysDev.Architecture;
using UIMessagesLibrary.UISpecificMessages;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>
    /// The AtsBasic settings presenter (142) on the operate settings screen (160) in the AtsBasic
    /// kernel the example frame starts, its drive loaded: which settings the user may edit.
    /// </summary>
    [Collection("TechnoLayer.config.xml")]
    public class AtsBasicSketchViewBusinessSettinTests
    {
        private static string Setting(string code, string mutableValue) =>
            "<Parameter id='" + code + "' template='device parameter' class='CommonParameterTemplates.DeviceParameter'>" +
            "<Attribute id='Value' type='UInt16' value='0'/><Attribute id='Mnemo' type='String' value='" + code + "'/>" +
            (mutableValue == null ? "" : "<Attribute id='MutableValue' type='String' value='" + mutableValue + "'/>") + "</Parameter>";

        [Fact]
        public void SettingsPanel_EnablesASettingAsItsMutableValueAllows()
        {
            ArchitectureKernel kernel = FrameStartTests.KernelOf(FrameStartTests.StartedKernel(new AtsBasicDtmKernel()));
            kernel.ElementsProvider.GetElement<SystemDeviceBrick>("AtsBasic#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice").ApplyTopology(true);
            var settings = new Dictionary<string, string> { { "NONE", null }, { "ALW", "Always" }, { "NEV", "Never" }, { "INT", "Internal" }, { "GOF", "GatingOff" }, { "LOW", "always" } };
            kernel.ElementsProvider.GetElement<ParametersManagerBrick>("AtsBasic#DEV#Drive#DeviceModule.CD.ParameterModel").parameterManagerPort.LoadModelFromResource(
                "<Model id='Rules'><Configuration id='RAM'>" + string.Concat(settings.Select(s => Setting(s.Key, s.Value))) + "</Configuration>" +
                "<Group id='All'>" + string.Concat(settings.Keys.Select(code => "<ParameterRef path='CFG#RAM|PRM#" + code + "'/>")) + "</Group></Model>", null);
            GUIManagerBrick guiManager = kernel.ElementsProvider.GetElement<GUIManagerBrick>("AtsBasic#GUIModule#GUIModule.CD.GUIManager");
            guiManager.RegisterPanel(new PanelData("OperateSettings", typeof(SettingsPanel), typeof(AtsBasicSettingBusinessPresenter),
                "<Settings><SelectedParameters dataSource='MDL#Rules|GRP#All'/></Settings>"));

            var response = (GetInfoRsp)guiManager.SendMessages(new UiRequestMessage[] { new GetInfoRqst("OperateSettings") { InfoId = "GetSelectedParametersControlInfo" } })[0];

            Dictionary<string, bool> enabled = ((IEnumerable<SettingParamControlInfo>)response.Value).ToDictionary(info => info.Code, info => info.ValueControlEnabled);
            // None and Always: editable; Never and Internal: locked; GatingOff: editable while the
            // drive is offline (no gating off can have happened); another spelling is left as the
            // base settings presenter leaves it.
            Assert.Equal(new[] { true, true, false, false, true, false },
                new[] { enabled["NONE"], enabled["ALW"], enabled["NEV"], enabled["INT"], enabled["GOF"], enabled["LOW"] });
        }
    }
}
