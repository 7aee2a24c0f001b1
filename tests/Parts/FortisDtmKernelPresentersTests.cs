using System;
using System.IO;
using System.Xml;
using ArchitectureLayer.Kernel;
using CommonTools.IO;
using FortisDtmKernelPresenters.MyDevice;
using UIMessagesLibrary.UISpecificMessages;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The Fortis "My device" business presenter (115) answering its panel in a kernel of the Fortis domain.</summary>
    [Collection("ArchitectureKernel")]
    public class FortisDtmKernelPresentersTests
    {
        /// <summary>Whether the presenter tells its panel that the project's drive is of an MCE family.</summary>
        private static object IsMceFamily(string family)
        {
            string folder = Path.Combine(Path.GetTempPath(), "fortis-presenters-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "topology.xml"), "<Model id='Topology'><Configuration id='Drive_Current'><Parameter id='Drive_Identification'>" +
                "<Attribute id='Drive_Family' value='" + family + "'/></Parameter></Configuration></Model>");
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
                var presenter = new FortisDeviceBusinessPresenter();
                presenter.SetKernel(kernel);
                presenter.InitializePresenter("MyDevice");
                return ((GetInfoRsp)presenter.TreatCurrentRequest(new GetInfoRqst("MyDevice") { InfoId = "IsMCEFamily" })).Value;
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
    }
}
