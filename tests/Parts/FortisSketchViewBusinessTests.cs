using System;
using System.IO;
using System.Xml;
using ArchitectureLayer.Kernel;
using CommonTools.IO;
using FortisSketchViewBusiness.DpacTreeNode;
using ParametersManager.Architecture;
using UIMessagesLibrary.UISpecificMessages;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The Fortis parameter list screen's presenter (118) keeping the environment's selected tree node.</summary>
    [Collection("ArchitectureKernel")]
    public class FortisSketchViewBusinessTests
    {
        private const string SelectedNode = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#SelectedTreeNode";

        [Fact]
        public void TheSelectedNodeGoesToTheEnvironmentOnlyWhenItIsText()
        {
            string folder = Path.Combine(Path.GetTempPath(), "fortis-sv-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string environment = Path.Combine(folder, "environment.xml");
            File.WriteAllText(environment, "<Model id='Environment'><Configuration id='States'><Configuration id='ApplicativeStates'>" +
                "<Attribute id='SelectedTreeNode' type='String' value=''/></Configuration></Configuration></Model>");
            var kernel = new ArchitectureKernel("FORTIS", folder, new FilesManager("FortisSketchViewBusinessTests", null));
            try
            {
                var modules = new XmlDocument();
                modules.LoadXml("<Modules><Module id='SystemDeviceModule'><Brick id='SystemDeviceModule.CD.ExtraData.ParameterModel' type='ParametersManager.Architecture.ParametersManagerBrick'>" +
                    "<BrickDefinition><Model file='" + environment + "'/></BrickDefinition></Brick></Module></Modules>");
                kernel.LoadModules(modules, null);
                var presenter = new FortisParameterListBuisnessPreseneter();
                presenter.SetKernel(kernel);
                presenter.InitializePresenter("ParameterList");
                var node = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("FORTIS#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel").parameterManagerPort.GetAttribute(SelectedNode);

                var response = presenter.TreatCurrentRequest(new SetInfoRqst("ParameterList") { InfoId = "UpdateSelectedNodeToAttribute", Value = "Ramps" });
                Assert.Equal("UpdateSelectedNodeToAttribute", Assert.IsType<SetInfoRsp>(response).InfoId);
                Assert.Equal("Ramps", node.AsString());

                presenter.TreatCurrentRequest(new SetInfoRqst("ParameterList") { InfoId = "UpdateSelectedNodeToAttribute", Value = 3 });
                Assert.Equal("Ramps", node.AsString());

                // Once released, the presenter no longer follows the node.
                Assert.True(presenter.ReleasePresenter());
                presenter.TreatCurrentRequest(new SetInfoRqst("ParameterList") { InfoId = "UpdateSelectedNodeToAttribute", Value = "Motor" });
                Assert.Equal("Ramps", node.AsString());
            }
            finally
            {
                kernel.Release();
                Directory.Delete(folder, true);
            }
        }
    }
}
