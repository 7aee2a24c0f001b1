using ArchitectureLayer.Kernel;
using ATS48PlusDtm.Kernel;
using ATS48PlusSketchViewBusiness.FDR;
using ATS48PlusSketchViewBusiness.IpMaster;
using ATS48PlusSketchViewBusiness.SaveAndRestore;
using GUILibraryInterfaces.UIPresenter;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;
using UIMessagesLibrary.UISpecificMessages;
using Xunit;

namespace Dtm.Tests.Parts
{
    /// <summary>The ATS48Plus sketch view pages' business presenters (015) on the drive of a started ATS48Plus kernel.</summary>
    [Collection("TechnoLayer.config.xml")]
    public class ATS48PlusSketchViewBusinessTests
    {
        private readonly ArchitectureKernel kernel;

        public ATS48PlusSketchViewBusinessTests()
        {
            kernel = Kernel.FrameStartTests.KernelOf(Kernel.FrameStartTests.StartedKernel(new ATS48PlusDtmKernel()));
            kernel.ElementsProvider.GetElement<SystemDeviceBrick>("ATS48Plus#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice").ApplyTopology(true);
        }

        private IAttribute DriveValue(string mnemonic)
        {
            return kernel.ElementsProvider.GetElement<ParametersManagerBrick>("ATS48Plus#DEV#Drive#DeviceModule.CD.ParameterModel")
                .parameterManagerPort.GetAttribute("MDL#DeviceParameters|CFG#RAM|PRM#" + mnemonic + "|ATB#Value");
        }

        private T Presenter<T>() where T : BusinessPresenter, new()
        {
            var presenter = new T();
            presenter.SetKernel(kernel);
            Assert.True(presenter.InitializePresenter(typeof(T).Name));
            return presenter;
        }

        private static object Perform(BusinessPresenter presenter, string actionId, object arguments)
        {
            return ((PerformActionRspExt)presenter.TreatCurrentRequest(new PerformActionRqst(presenter.PanelId) { ActionId = actionId, Arguments = arguments })).Result;
        }

        private static object Info(BusinessPresenter presenter, string infoId)
        {
            return ((GetInfoRsp)presenter.TreatCurrentRequest(new GetInfoRqst(presenter.PanelId) { InfoId = infoId })).Value;
        }

        [Fact]
        public void RestoreConfiguration_BringsBackTheSavedValues_ButThoseItsGroupExcludes()
        {
            Assert.True(DriveValue("NCD").ChangeFrom(this, (ushort)3, true));
            Assert.True(DriveValue("ADRC").ChangeFrom(this, (ushort)3, true));
            var restore = Presenter<ATS48PlusRestoreConfigurationPresenter>();

            Assert.Equal(false, Perform(restore, "RestoreConfiguration", null));
            Assert.Equal(true, Perform(restore, "RestoreConfiguration", "FactoryValue"));

            Assert.Equal("0", DriveValue("NCD").AsString());
            Assert.Equal("3", DriveValue("ADRC").AsString());
        }

        [Fact]
        public void IpMasterAndFdrPages_AnswerTheirPanels_AndOfflineNoFdrActionRuns()
        {
            var ipMaster = Presenter<IpMasterBusinessPresenter>();
            Assert.Equal("Modbus TCP server Settings", Info(ipMaster, "SketchViewHeader"));
            Assert.Equal(false, Info(ipMaster, "HttpWebServerVisibility"));

            var fdr = Presenter<AdvancedFDRBusinessPresenter>();
            Assert.Equal(true, Info(fdr, "PushRestoreAlwaysEnabled"));
            Assert.Equal(false, Perform(fdr, "PushConfiguration", null));
        }
    }
}
