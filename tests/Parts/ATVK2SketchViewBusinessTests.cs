using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using ArchitectureLayer.Kernel;
using ATVK2SketchViewBusiness.ParameterLayout.PumpSetting.PumpMonitoring;
using CommonDtmPresenter.Common;
using CommonParameterTemplates;
using CommonTools.IO;
using GUILibraryInterfaces.BaseClassContainer;
using GUIManager.Architecture;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using UIMessagesLibrary.UISpecificMessages;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The ATVK2 pump monitoring page (150) served through the GUI manager: which of its pump protection parameters it shows.</summary>
    public class ATVK2SketchViewBusinessTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "Atvk2PumpMonitoring" + Guid.NewGuid().ToString("N"));
        private ArchitectureKernel kernel;

        private static string Protection(string code, bool hidden, string mutableValue) =>
            "<Parameter id='" + code + "' template='device parameter' class='CommonParameterTemplates.DeviceParameter'>" +
            "<Attribute id='Value' type='UInt16' value='0'/><Attribute id='Mnemo' type='String' value='" + code + "'/>" +
            "<Attribute id='Hidden' type='Boolean' value='" + (hidden ? "true" : "false") + "'/><Attribute id='MutableValue' type='String' value='" + mutableValue + "'/></Parameter>";

        private GUIManagerBrick Load(bool gatingOff)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "drive.xml"),
                "<Model id='DeviceParameters'><Configuration id='RAM'>" + Protection("CSP1", false, "Never") + Protection("CSP2", false, "Always") + Protection("CSP3", true, "Always") + "</Configuration>" +
                "<Configuration id='UIManagement'><Parameter id='GatingOffActivated'><Attribute id='Value' type='Boolean' value='" + (gatingOff ? "true" : "false") + "'/></Parameter></Configuration>" +
                "<Group id='CyclicStartProtect'><ParameterRef path='CFG#RAM|PRM#CSP1'/><ParameterRef path='CFG#RAM|PRM#CSP2'/><ParameterRef path='CFG#RAM|PRM#CSP3'/></Group></Model>");
            var modules = new XmlDocument();
            modules.LoadXml(
                "<Modules><Module id='DEV#Drive'>" +
                "<Brick id='DeviceModule.CD.ParameterModel' type='ParametersManager.Architecture.ParametersManagerBrick'><BrickDefinition><Model file='" + Path.Combine(folder, "drive.xml") + "'/></BrickDefinition></Brick>" +
                "</Module><Module id='GUIModule'><Brick id='GUIModule.CD.GUIManager' type='GUIManager.Architecture.GUIManagerBrick'><Context>" +
                "<Panel id='PumpMonitoring' type='" + typeof(PanelContainer).FullName + "' presenter='" + typeof(PumpMonitoringCommonBusinessPresenter).FullName + "'/>" +
                "</Context></Brick></Module></Modules>");
            kernel = new ArchitectureKernel("K2", folder, new FilesManager("Atvk2PumpMonitoringTests", new object[] { false }));
            kernel.LoadModules(modules);
            kernel.Start();
            // The drive's parameters manager names each parameter by its code.
            foreach (DeviceParameter parameter in kernel.ElementsProvider.GetElement<ParametersManagerBrick>("K2#DEV#Drive#DeviceModule.CD.ParameterModel")
                         .GetModel("DeviceParameters").GetConfiguration("RAM").GetParameters())
            {
                parameter.Mnemo = parameter.Id;
            }
            GUIManagerBrick guiManager = kernel.ElementsProvider.GetElement<GUIManagerBrick>("K2#" + GUIManagerHasToBeRemove.GUIManagerName + "#GUIModule.CD.GUIManager");
            var controls = new Dictionary<string, SketchviewControlInfo> { { "CSP1", new SketchviewControlInfo { Id = "CSP1", ParameterCode = "CSP1" } } };
            Assert.True(((SetInfoRsp)guiManager.SendMessages(new UiRequestMessage[] { new SetInfoRqst("PumpMonitoring") { InfoId = "Initialize", Value = controls } })[0]).Success);
            return guiManager;
        }

        private static object Visible(GUIManagerBrick guiManager, string code)
        {
            var response = (PerformActionRspExt)guiManager.SendMessages(new UiRequestMessage[] { new PerformActionRqst("PumpMonitoring") { ActionId = "GetVisibilityStatus", Arguments = code } })[0];
            return response.Result;
        }

        /// <summary>The page shows a protection parameter of its group while it is not hidden, and tells the panel when a shown control's parameter is hidden.</summary>
        [Fact]
        public void PumpMonitoring_ShowsItsParametersAsTheirHiddenStateChanges()
        {
            GUIManagerBrick guiManager = Load(false);
            var updates = new List<object[]>();
            guiManager.DtmSpecificEventOccured += events => updates.AddRange(events.OfType<EventInfo>().Where(e => e.InfoId == "UpdateParameterVisibility").Select(e => (object[])e.Value));

            Assert.Equal(true, Visible(guiManager, "csp1"));
            // The parameter hides itself, as the drive's parameters manager hides it.
            var csp1 = (DeviceParameter)kernel.ElementsProvider.GetElement<ParametersManagerBrick>("K2#DEV#Drive#DeviceModule.CD.ParameterModel")
                .GetModel("DeviceParameters").GetConfiguration("RAM").GetParameter("CSP1");
            csp1.GetAttribute("Hidden").ChangeFrom(csp1, true);

            Assert.Equal(new object[] { "CSP1", false }, updates.Single());
            Assert.Equal(false, Visible(guiManager, "CSP1"));
        }

        /// <summary>
        /// A hidden parameter or one outside the group is never shown; while gating off is
        /// active, only a parameter that may always be changed is.
        /// </summary>
        [Theory]
        [InlineData(false, "CSP1", true)]
        [InlineData(false, "CSP3", false)]
        [InlineData(false, "OTHER", false)]
        [InlineData(true, "CSP1", false)]
        [InlineData(true, "CSP2", true)]
        public void Visibility_FollowsHiddenAndGatingOff(bool gatingOff, string code, bool visible)
        {
            Assert.Equal(visible, Visible(Load(gatingOff), code));
        }

        public void Dispose()
        {
            kernel?.Release();
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
