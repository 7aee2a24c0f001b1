using System;
using System.IO;
using System.Xml;
using ArchitectureLayer.Kernel;
using CommonTools.IO;
using FortisDtmKernelPresenters.Helpers;
using FortisDtmKernelPresenters.MyDevice;
using FortisDtmKernelPresenters.TopologyPanel;
using GUILibraryInterfaces.UIPresenter;
using UIMessagesLibrary.UISpecificMessages;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The Fortis "My device" and topology business presenters (115) answering their panels in a kernel of the Fortis domain.</summary>
    [Collection("ArchitectureKernel")]
    public class FortisDtmKernelPresentersTests
    {
        /// <summary>Whether the presenter tells its panel that the project's drive is of an MCE family.</summary>
        private static object IsMceFamily(string family) =>
            ((GetInfoRsp)Answer(new FortisDeviceBusinessPresenter(), "MyDevice", "<Configuration id='Drive_Current'><Parameter id='Drive_Identification'>" +
                "<Attribute id='Drive_Family' value='" + family + "'/></Parameter></Configuration>", new GetInfoRqst("MyDevice") { InfoId = "IsMCEFamily" })).Value;

        /// <summary>The presenter's answer to a request of its panel, in a kernel whose topology model holds the given configurations.</summary>
        private static object Answer(FunctionalBusinessPresenter presenter, string panel, string topology, KernelInterfaces.Techno.UiRequestMessage request)
        {
            string folder = Path.Combine(Path.GetTempPath(), "fortis-presenters-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "topology.xml"), "<Model id='Topology'>" + topology + "</Model>");
            var kernel = new ArchitectureKernel("FORTIS", folder, new FilesManager("FortisDtmKernelPresentersTests", null));
            try
            {
                var modules = new XmlDocument();
                modules.LoadXml(
                    "<Modules><Module id='FunctionModule'><Brick id='FunctionModule.DD.UserFunctions' type='RENLAVO.FM.Architecture.FunctionsManagerBrick'><Context>" +
                    "<FunctionsManagerDatas><DatasModelDatas modelId='FunctionsDatas'/><UseContext userProfilePath='UserProfile' operationPhasePath='OperationPhase'/></FunctionsManagerDatas>" +
                    "</Context></Brick><Brick id='DependenciesEngine' type='DependenciesEngine.DependenciesEngineBrick'/></Module><Module id='SystemDeviceModule'><Brick id='SystemDeviceModule.CD.ParameterModel' type='ParametersManager.Architecture.ParametersManagerBrick'>" +
                    "<BrickDefinition><Model file='" + Path.Combine(folder, "topology.xml") + "'/></BrickDefinition></Brick>" +
                    "<Brick id='SystemDeviceModule.DD.SystemDevice' type='RENLAVO.SysDev.Architecture.SystemDeviceBrick'>" +
                    "<ConsumedPort id='ParametersManager' provider='SystemDeviceModule#SystemDeviceModule.CD.ParameterModel'/></Brick></Module></Modules>");
                kernel.LoadModules(modules, null);
                presenter.SetKernel(kernel);
                presenter.InitializePresenter(panel);
                return presenter.TreatCurrentRequest(request);
            }
            finally
            {
                kernel.Release();
                Directory.Delete(folder, true);
            }
        }

        /// <summary>Only the "Standard" family is no MCE drive; any other family is.</summary>
        [Fact]
        public void OnlyTheStandardFamilyIsNoMceDrive()
        {
            Assert.Equal(false, IsMceFamily("Standard"));
            Assert.Equal(true, IsMceFamily("APMStandard"));
        }

        /// <summary>A reference chosen on the topology screen without a firmware version updates the model without failing.</summary>
        [Fact]
        public void AReferenceWithoutAFirmwareVersionUpdatesTheModel()
        {
            var request = new SetInfoRqst("Topology") { InfoId = "updateValueToModel", Value = new SelectedReferenceData { Reference = "ATV-REF-1" } };
            Assert.True(((SetInfoRsp)Answer(new FortisTopologyBusinessPresenter(), "Topology", "<Configuration id='System_Temp'><Configuration id='Drive_Temp'>" +
                "<Parameter id='Drive_Identification'><Attribute id='Drive_Reference' type='String' value=''/><Attribute id='Drive_IsCALPolicySupported' type='String' value='NO'/>" +
                "</Parameter></Configuration></Configuration>", request)).Success);
        }
    }
}
